namespace RalveZa.UI.Helpers
{
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Class provies methods to read system report ddv XML file
    /// </summary>
    public class DdvSystemReportReader : IDdvSystemReportReader
    {
        #region Public Methods

        /// <summary>
        /// Gets the value of the specified name, !!that is the first element returned!!
        /// </summary>
        /// <param name="xelement">Inital xml element used to search the descendents</param>
        /// <param name="name">Name of element by the to search</param>
        /// <param name="defaultValue">Default value if null</param>
        /// <returns>Value or null</returns>
        public string GetValue(XElement xelement, string name, string defaultValue = null)
        {
            // Searches all descendants, not only direct children, so the first match in document
            // order wins. A null element or no match returns defaultValue; an empty element
            // returns an empty string.
            return xelement?.Descendants(name).FirstOrDefault()?.Value ?? defaultValue;
        }

        #endregion
    }
}
