// Stand-in for WinRT Windows.Data.Xml.Dom.XmlDocument: holds the toast XML (parsed with System.Xml.Linq).
using System.Xml.Linq;

namespace Windows.Data.Xml.Dom
{
    /// <summary>
    /// An XML document.
    /// </summary>
    public sealed class XmlDocument
    {
        private XDocument _Document = new XDocument();

        /// <summary>
        /// Loads the document from <paramref name="xml"/>; throws if it is not well-formed XML.
        /// </summary>
        public void LoadXml(string xml)
        {
            _Document = XDocument.Parse(xml, LoadOptions.PreserveWhitespace);
        }

        /// <summary>
        /// Gets the document as XML text.
        /// </summary>
        public string GetXml()
        {
            return _Document.ToString(SaveOptions.DisableFormatting);
        }
    }
}
