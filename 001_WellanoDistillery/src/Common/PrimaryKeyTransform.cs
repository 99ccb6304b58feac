using Wellano.Extractors.Common;

namespace Wellano.Distillery.Common
{
    /// <summary>
    /// Used to apply specific primary keys to a copy of a result column.
    /// <p>Keep in mind that the result models are not designed for explicit
    /// transformation. This is just a step meanwhile...</p>
    /// </summary>
    public sealed class PrimaryKeyTransform : ColumnTransformer
    {
        /// <summary>
        /// Selected columns are marked as primary key and unselected ones are cleared, so earlier
        /// flags are overwritten.
        /// </summary>
        protected override void TransformColumn(in ResultColumn column, in bool isSelected)
            => column.IsPrimaryKey = isSelected;

        /// <summary>
        /// SelectedColumns is copied into a new set so the copy can be changed on its own; a null
        /// set stays null.
        /// </summary>
        public PrimaryKeyTransform CopyShallow()
        {
            var copy = new PrimaryKeyTransform();
            if (SelectedColumns != null)
            {
                copy.SelectedColumns = new System.Collections.Generic.HashSet<string>(SelectedColumns);
            }

            copy.IsSurrogateKeyEnabled = IsSurrogateKeyEnabled;
            return copy;
        }
    }
}
