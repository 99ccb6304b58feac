using System.Windows.Forms;

namespace XUDataExtension
{
    /// <summary>
    /// The tool bar the report designer shows above the query designer; its commands live in the
    /// query designer control itself, so it holds no items.
    /// </summary>
    public class QueryDesignerToolbar : ToolStrip
    {
    }
}
