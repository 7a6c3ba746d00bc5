/*
 * Holds one configured change: the alert property name, its new value, and an optional group Id
 * that limits the change to alerts about objects in that group. It converts to and from a Property
 * XML element with Name, NewValue and GroupIdFilter attributes, and its values cannot change after
 * construction.
 */
using System.Xml;

namespace Common
{
    internal class PropertyToModify
    {
        private string m_propertyName;
        private string m_newValue;
        private string m_groupIdFilter;

        internal PropertyToModify(string propertyName, string newValue, string groupIdFilter)
        {
            m_propertyName = propertyName;
            m_newValue = newValue;
            m_groupIdFilter = groupIdFilter;
        }

        /// <summary>
        /// GetAttribute returns an empty string for an absent attribute, so an element without
        /// GroupIdFilter loads as applying to all groups.
        /// </summary>
        internal PropertyToModify(XmlElement element)
        {
            m_propertyName = element.GetAttribute("Name");
            m_newValue = element.GetAttribute("NewValue");
            m_groupIdFilter = element.GetAttribute("GroupIdFilter");

        }

        internal void AddToXmlDocument(XmlElement parentElement)
        {
            XmlElement propertyNode = parentElement.OwnerDocument.CreateElement("Property");
            propertyNode.SetAttribute("Name", m_propertyName);
            propertyNode.SetAttribute("NewValue", m_newValue);
            // All three attributes are always written, the group filter even when it is empty, so
            // reloading gives back equal values.
            propertyNode.SetAttribute("GroupIdFilter", m_groupIdFilter);

            parentElement.AppendChild(propertyNode);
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
