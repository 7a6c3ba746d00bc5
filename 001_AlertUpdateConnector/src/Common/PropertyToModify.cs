/*
 * Holds one alert property change (name, new value and group filter) and converts it to and from a
 * Property XML element with matching attribute names, so AlertSource can read and write its list.
 */
using System.Xml;

namespace Common
{
    internal class PropertyToModify
    {
        private string m_propertyName;
        private string m_newValue;
        private string m_groupIdFilter;

        /// <summary>
        /// Used when settings are built in code; values are stored as given, with no check that the
        /// property name exists.
        /// </summary>
        internal PropertyToModify(string propertyName, string newValue, string groupIdFilter)
        {
            m_propertyName      = propertyName;
            m_newValue          = newValue;
            m_groupIdFilter     = groupIdFilter;
        }

        /// <summary>
        /// A missing attribute loads as an empty string rather than null, so an entry without
        /// GroupIdFilter still saves and loads again.
        /// </summary>
        internal PropertyToModify(XmlElement element)
        {
            m_propertyName      = element.GetAttribute("Name");
            m_newValue          = element.GetAttribute("NewValue");            
            m_groupIdFilter     = element.GetAttribute("GroupIdFilter");
        }

        /// <summary>
        /// The element is created in the parent's own document, so it ends up in the same
        /// XmlDocument that SaveToFile writes.
        /// </summary>
        internal void AddToXmlDocument(XmlElement parentElement)
        {
            XmlElement propertyElement = parentElement.OwnerDocument.CreateElement("Property");
            propertyElement.SetAttribute("Name", m_propertyName);
            propertyElement.SetAttribute("NewValue", m_newValue);            
            propertyElement.SetAttribute("GroupIdFilter", m_groupIdFilter);

            parentElement.AppendChild(propertyElement);
        }

        internal string Name
        {
            get
            {
                return m_propertyName;
            }
        }

        internal string NewValue
        {
            get
            {
                return m_newValue;
            }
        }

        internal string GroupIdFilter
        {
            get
            {
                return m_groupIdFilter;
            }
        }
    }
}
