/*
 * Sets a result column's IsEncrypted flag to its selection state, so deselected columns are left
 * unencrypted.
 */
using Wellano.Distillery.Common;
using Wellano.Extractors.Common;

namespace Wellano.Distillery.Destinations
{
    public sealed class EncryptionTransform : ColumnTransformer
    {
        protected override void TransformColumn(in ResultColumn column, in bool isSelected)
        {
            column.IsEncrypted = isSelected;
        }
    }
}
