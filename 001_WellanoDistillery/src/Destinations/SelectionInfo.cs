namespace Wellano.Distillery.Destinations
{
    /// <summary>
    /// One selection value of a field, kept as the raw string.
    /// </summary>
    public readonly struct SelectionInfo
    {
        public string Value { get; }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public SelectionInfo( string value ) => Value = value;
    }
}
