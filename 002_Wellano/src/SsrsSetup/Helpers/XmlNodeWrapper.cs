/*
 * Fluent builder for an element created by a given XmlDocument; the element is not inserted into
 * the document, so the caller must place Node.
 */
using System.Xml;

namespace SsrsSetup.Helpers
{
	internal class XmlNodeWrapper
	{
		public readonly XmlNode Node;
		private readonly XmlDocument document;

		private XmlNodeWrapper(XmlDocument document, string name)
		{
			this.document = document;
			Node = document.CreateElement(name);
		}

		public static XmlNodeWrapper CreateNode(XmlDocument document, string name)
		{
			return new XmlNodeWrapper(document, name);
		}

		/// <summary>
		/// Returns this for chaining; appending a name that is already present replaces the earlier
		/// attribute.
		/// </summary>
		public XmlNodeWrapper WithAttribute(string name, string value)
		{
			XmlAttribute attribute = document.CreateAttribute(name);
			attribute.Value = value;
			Node.Attributes.Append(attribute);
			return this;
		}
	}
}
