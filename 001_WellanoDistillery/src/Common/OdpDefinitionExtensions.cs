/*
 * Extension that flattens an ODP definition into a named list of field infos. It keeps the field
 * order and turns each field's selections into SelectionInfo objects that carry only the selection
 * value.
 */
using System.Collections.Generic;
using Wellano.Common;
using Wellano.Distillery.Destinations;
using Wellano.Extractors.Common;
using Wellano.Extractors.Odp;

namespace Wellano.Distillery.Common
{
    public static class OdpDefinitionExtensions
    {
        public static NamedList<FieldInfo> GetFieldInfos(this OdpDefinition odpDefinition)
        {
            IList<OdpField> odpFields = odpDefinition.Fields;
            int fieldCount = odpFields.Count;
            var fieldInfos = new NamedList<FieldInfo>(fieldCount);
            // One FieldInfo per ODP field. For example, two fields with 3 and 0 selections give
            // two entries holding 3 and 0 selection infos.
            for (int i = 0; fieldCount > i; ++i)
            {
                OdpField odpField = odpFields[i];
                IList<Selection> odpSelections = odpField.Selections;
                int selectionCount = odpSelections.Count;
                // A plain array is enough, because it is filled by index to its exact count.
                IList<SelectionInfo> selections = new SelectionInfo[selectionCount];
                for (int j = 0; selectionCount > j; ++j)
                {
                    selections[j] = new SelectionInfo(odpSelections[j].Value);
                }
                fieldInfos.Add(new FieldInfo(odpField.Name, selections));
            }
            return fieldInfos;
        }
    }
}
