/*
 * Adds or removes an extension's Extension elements under /Configuration/Extensions/Data and, when
 * that section exists, /Configuration/Extensions/Designer. Each public call first runs the
 * inherited OperationNotCompleteOrError check and deletes any entry with the extension's name from
 * both sections. It then appends new entries if adding, and finishes with
 * SaveDocumentAndCompleteOperation.
 */
using System;
using System.Xml;

namespace SsrsSetup.Helpers
{
    internal class DataExtensionConfigurator : XmlConfigurator
    {
        public DataExtensionConfigurator(IFileHelper fileSystem, string filename) : base(fileSystem, filename)
        {
        }

        /// <summary>
        /// Because existing entries with this name are removed first, adding the same extension
        /// again replaces its entries instead of duplicating them.
        /// </summary>
        public void AddDataExtension(RsDataExtension extension)
        {
            StartOperationAndRemoveEntryFromConfig(extension);
            CreateDataExtensionEntry(extension);
            SaveDocumentAndCompleteOperation();
        }

        public void RemoveDataExtension(RsDataExtension extension)
        {
            StartOperationAndRemoveEntryFromConfig(extension);
            SaveDocumentAndCompleteOperation();
        }

        private void StartOperationAndRemoveEntryFromConfig(RsDataExtension extension)
        {
            OperationNotCompleteOrError();
            RemoveDataExtensionEntryFromConfigIfPresent(extension);
        }

        private void CreateDataExtensionEntry(RsDataExtension extension)
        {
            // The Data entry is required, while the Designer entry is skipped without error when
            // the config has no Designer section.
            DataExtensionNodeOrError.AppendChild(
                XmlNodeWrapper.CreateNode(Document, "Extension")
                   .WithAttribute("Name", extension.Name)
                   .WithAttribute("Type", DataTypeAttributeValue(extension))
                   .Node);

            DesignerExtensionNodeIfPresent?.AppendChild(
                XmlNodeWrapper.CreateNode(Document, "Extension")
                    .WithAttribute("Name", extension.Name)
                    .WithAttribute("Type", DesignerTypeAttributeValue(extension))
                    .Node);
        }

        private void RemoveDataExtensionEntryFromConfigIfPresent(RsDataExtension extension)
        {
            // Entries are matched by Name only, and SelectSingleNode returns just the first match,
            // so only one entry per section is removed per call.
            var extensionNode = DataExtensionNodeOrError.SelectSingleNode($"Extension[@Name='{extension.Name}']");

            if (extensionNode != null)
            {
                extensionNode.ParentNode?.RemoveChild(extensionNode);
            }

            extensionNode = DesignerExtensionNodeIfPresent?.SelectSingleNode($"Extension[@Name='{extension.Name}']");

            if (extensionNode != null)
            {
                extensionNode.ParentNode?.RemoveChild(extensionNode);
            }
        }

        private static string DataTypeAttributeValue(RsDataExtension extension)
        {
            return extension.DataExtensionType +
                   ", " + extension.AssemblyName +
                   ", Version=" + extension.Version +
                   ", Culture=neutral" +
                   ", PublicKeyToken=" + extension.PublicKeyToken;
        }

        private static string DesignerTypeAttributeValue(RsDataExtension extension)
        {
            return extension.DesignerExtensionType +
                   ", " + extension.AssemblyName +
                   ", Version=" + extension.Version +
                   ", Culture=neutral" +
                   ", PublicKeyToken=" + extension.PublicKeyToken;
        }

        /// <summary>
        /// This is queried again on each access, and it throws if the config lacks the Data
        /// section.
        /// </summary>
        private XmlNode DataExtensionNodeOrError =>
            Document.SelectSingleNode("/Configuration/Extensions/Data") ??
            throw new InvalidOperationException("Expected node /Configuration/Extensions/Data not found in XML document.");

        /// <summary>
        /// This is null when the Designer section is absent, which is why callers use ?. on it.
        /// </summary>
        private XmlNode DesignerExtensionNodeIfPresent => Document.SelectSingleNode("/Configuration/Extensions/Designer");
    }
}
