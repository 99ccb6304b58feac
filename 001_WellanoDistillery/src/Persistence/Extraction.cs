namespace Wellano.Persistence
{
    /// <summary>
    /// The stored settings of an extraction that run parameters can override.
    /// </summary>
    public sealed class Extraction
    {
        public bool IsPreview { get; set; }

        public ValidPath Source { get; set; }

        public ValidPath Destination { get; set; }
    }

    /// <summary>
    /// The stored settings of an SAP source that run parameters can override.
    /// </summary>
    public sealed class Source
    {
        public string Language { get; set; }
    }

    /// <summary>
    /// The path of a stored item (source, destination ...), named by its item name.
    /// </summary>
    public sealed class ValidPath
    {
        private ValidPath(string itemName) => ItemName = itemName;

        public string ItemName { get; }

        public static ValidPath FromRawName(string rawName) => new ValidPath(rawName);
    }

    public enum ExtractionType
    {
        Table
    }
}

// Named by usings in 001 (RunParameterList); none of their types is called.
namespace Wellano.Persistence.Properties { }
namespace Wellano.Persistence.Types { }
