/*
 * Wraps the name of a data source as an immutable value.
 */
namespace Wellano.Distillery.Destinations
{
    public readonly struct SourceInfo
    {
        public string Name { get; }

        public SourceInfo( string name ) => Name = name;
    }
}
