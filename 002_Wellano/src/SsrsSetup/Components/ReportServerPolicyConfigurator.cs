using System;
using System.Xml;
using SsrsSetup.Helpers;

namespace SsrsSetup.Components
{
    internal class ReportServerPolicyConfigurator : XmlConfigurator
    {
        /// <summary>
        /// Every inserted group carries this name, and it is the only key used to find those groups
        /// again for removal.
        /// </summary>
        private const string CodeGroupName = "Xtract_Universal_Code_Group";
        /// <summary>
        /// One code group is created per entry, and each path is written verbatim as the Url
        /// attribute.
        /// </summary>
        private readonly string[] assemblyFilenames;

        public ReportServerPolicyConfigurator(IFileHelper fileSystem, string filename, string[] assemblyFilenames)
            : base(fileSystem, filename)
        {
            this.assemblyFilenames = assemblyFilenames;
        }

        public void AddDataExtension()
        {
            StartOperationAndRemoveEntryFromConfig();

            CreateDataExtensionEntry();

            SaveDocumentAndCompleteOperation();
        }

        public void RemoveDataExtension()
        {
            StartOperationAndRemoveEntryFromConfig();

            SaveDocumentAndCompleteOperation();
        }

        private void StartOperationAndRemoveEntryFromConfig()
        {
            OperationNotCompleteOrError();
            RemoveDataExtensionEntryFromConfigIfPresent();
        }

        private void CreateDataExtensionEntry()
        {
            // For example, three paths produce three sibling CodeGroup nodes, each holding a
            // single UrlMembershipCondition.
            foreach (var assemblyFilename in assemblyFilenames)
            {
                XmlNode codeGroupNode = CreateCodeGroupNode();

                codeGroupNode.AppendChild(CreateMembershipConditionNode(assemblyFilename));

                // The anchor lookup is repeated for each assembly, and a missing anchor throws
                // before the document is saved.
                FindCorrectSecurityGroupNode().AppendChild(codeGroupNode);
            }
        }

        private void RemoveDataExtensionEntryFromConfigIfPresent()
        {
            XmlNodeList nodes = Document.GetElementsByTagName("CodeGroup");
            // The list from GetElementsByTagName is live, so iterating from the end keeps the
            // remaining indices valid as nodes are removed.
            for (int index = nodes.Count - 1; index >= 0; index--)
            {
                XmlNode codeGroupNode = nodes[index];
                // Matches groups at any nesting depth, not only direct children of one parent.
                if (NodeHasAttributeWithValue(codeGroupNode, "Name", CodeGroupName))
                    codeGroupNode.ParentNode.RemoveChild(codeGroupNode);
            }
        }

        private XmlNode CreateMembershipConditionNode(string filename)
        {
            return XmlNodeWrapper.CreateNode(Document, "IMembershipCondition")
                .WithAttribute("class", "UrlMembershipCondition")
                .WithAttribute("version", "1")
                .WithAttribute("Url", filename)
                .Node;
        }

        private XmlNode CreateCodeGroupNode()
        {
            return XmlNodeWrapper.CreateNode(Document, "CodeGroup")
                .WithAttribute("class", "UnionCodeGroup")
                .WithAttribute("version", "1")
                .WithAttribute("PermissionSetName", "FullTrust")
                .WithAttribute("Name", CodeGroupName)
                .WithAttribute("Description", "Xtract Universal Data Extension")
                .WithAttribute("version", "1")
                .Node;
        }

        private XmlNode FindCorrectSecurityGroupNode()
        {
            foreach (XmlNode node in Document.GetElementsByTagName("CodeGroup"))
            {
                if (NodeHasAttributeWithValue(node, "class", "UnionCodeGroup") &&
                    NodeHasAttributeWithValue(node, "PermissionSetName", "FullTrust") &&
                    IsCodeGenMembershipConditionNode(node.FirstChild))
                    return node.ParentNode ?? throw new InvalidOperationException("Expected parent node not found in XML document " + Filename);
            }

            throw new InvalidOperationException("Expected parent node not found in XML document " + Filename);
        }

        private static bool IsCodeGenMembershipConditionNode(XmlNode node)
        {
            // All three comparisons are exact, case-sensitive string matches.
            return node.Name == "IMembershipCondition" &&
                NodeHasAttributeWithValue(node, "class", "UrlMembershipCondition") &&
                NodeHasAttributeWithValue(node, "Url", "$CodeGen$/*");
        }
    }
}
