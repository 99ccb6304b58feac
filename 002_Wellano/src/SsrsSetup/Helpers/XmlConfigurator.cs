/*
 * Base class for editors of one XML file. The constructor reads and parses the file through
 * IFileHelper, subclasses change Document, and SaveDocumentAndCompleteOperation writes it back,
 * after which OperationNotCompleteOrError throws.
 */
using System;
using System.Text;
using System.Xml;

namespace SsrsSetup.Helpers
{
	internal class XmlConfigurator
	{
		protected readonly XmlDocument Document;
		protected readonly string Filename;

		private readonly IFileHelper fileSystem;

		private bool operationComplete;

		protected XmlConfigurator(IFileHelper fileSystem, string filename)
		{
			this.fileSystem = fileSystem;
			Filename = filename;

			Document = new XmlDocument();
			Document.LoadXml(fileSystem.ReadTextFile(filename));
		}

		protected void SaveDocumentAndCompleteOperation()
		{
			var writer = new StringBuilder();
			var xmlSettings = new XmlWriterSettings
							{
								OmitXmlDeclaration = true,
								Indent = true
							};

			Document.Save(XmlWriter.Create(writer, xmlSettings));

			fileSystem.WriteTextFile(Filename, writer.ToString());
			operationComplete = true;
		}

		/// <summary>
		/// Guard for subclasses to call before a change; it throws only after the document has been
		/// saved.
		/// </summary>
		protected void OperationNotCompleteOrError()
		{
			if (operationComplete)
			{
				throw new InvalidOperationException($"Can't modify {Filename} in the current state.");
			}
		}

		/// <summary>
		/// A missing attribute reads as null, so in that case the result is true only if value is
		/// also null.
		/// </summary>
		protected static bool NodeHasAttributeWithValue(XmlNode node, string name, string value)
		{
			return node.Attributes?[name]?.Value == value;
		}
	}
}
