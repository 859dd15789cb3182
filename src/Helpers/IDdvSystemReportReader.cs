using System.Xml.Linq;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Interface for services that read the DDV system report.
    /// </summary>
    public interface IDdvSystemReportReader
    {
        /// <summary>
        /// Get the value of the XML element.
        /// </summary>
        /// <param name="xelement">The current XML node.</param>
        /// <param name="name">The node name.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns>return value of the value attribute else return the default value.</returns>
        string GetValue(XElement xelement, string name, string defaultValue = null);
    }
}
