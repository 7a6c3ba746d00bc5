/*
 * Represents one alerting rule or monitor together with the list of property changes configured
 * for it, its kind and the Windows account that created the entry. It is built from a management
 * pack workflow when a new entry is made, or from an AlertSource XML element when a file is
 * loaded. AddToXmlDocument writes it back in the same shape that the XML constructor reads. The
 * property list is shared by reference, so changes made through PropertiesToModify reach the saved
 * file.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.Monitoring;
using System.Security.Principal;

namespace Common
{
    internal class AlertSource
    {
        private Guid m_alertSourceId;
        private List<PropertyToModify> m_propertiesToModify;
        private string m_workflowType;
        private string m_userName;

        internal AlertSource(List<PropertyToModify> propertiesToModify, ManagementPackElement workflow)
        {
            // Any workflow that is not a ManagementPackRule is recorded as a Monitor.
            m_alertSourceId = workflow.Id;
            m_propertiesToModify = propertiesToModify;
            if (workflow is ManagementPackRule)
            {
                m_workflowType = "Rule";
            }
            else
            {
                m_workflowType = "Monitor";
            }
            // Records the account running this tool at the moment the entry is created.
            m_userName = WindowsIdentity.GetCurrent().Name;
        }

        internal AlertSource(XmlElement alertSourceElement)
        {
            // Throws FormatException when the Id attribute is missing or is not a GUID.
            m_alertSourceId = new Guid(alertSourceElement.GetAttribute("Id"));
            m_workflowType = alertSourceElement.GetAttribute("Type");
            m_userName = alertSourceElement.GetAttribute("UserName");
            m_propertiesToModify = new List<PropertyToModify>();

            PropertyToModify propertyToModify;
            // Reads only the children of the first child, which relies on PropertiesToModify being
            // the first child, as AddToXmlDocument writes it; any non-element child there makes
            // the cast throw.
            foreach (XmlNode propertyNode in alertSourceElement.FirstChild.ChildNodes)
            {
                propertyToModify = new PropertyToModify((XmlElement)propertyNode);
                m_propertiesToModify.Add(propertyToModify);
            }
        }

        internal void AddToXmlDocument(XmlElement parentElement)
        {
            XmlElement alertSourceRoot = parentElement.OwnerDocument.CreateElement("AlertSource");
            XmlElement propertiesRoot = parentElement.OwnerDocument.CreateElement("PropertiesToModify");

            alertSourceRoot.SetAttribute("Id", m_alertSourceId.ToString());
            alertSourceRoot.SetAttribute("Type", m_workflowType);
            alertSourceRoot.SetAttribute("UserName", m_userName);
            alertSourceRoot.AppendChild(propertiesRoot);

            foreach (PropertyToModify propToModify in m_propertiesToModify)
            {
                propToModify.AddToXmlDocument(propertiesRoot);
            }

            parentElement.AppendChild(alertSourceRoot);
        }

        internal Guid Id
        {
            get
            {
                return m_alertSourceId;
            }
        }

        internal List<PropertyToModify> PropertiesToModify
        {
            get
            {
                return m_propertiesToModify;
            }
        }

        internal AlertSourceType AlertSourceType
        {
            get
            {
                // The comparison is case sensitive, so a Type such as "rule" read from a file
                // reaches the exception.
                if (m_workflowType == "Monitor")
                {
                    return AlertSourceType.Monitor;
                }
                else if (m_workflowType == "Rule")
                {
                    return AlertSourceType.Rule;
                }
                else
                {
                    throw new ApplicationException("Unknown workflow type " + m_workflowType);
                }
            }
        }

        internal string UserName
        {
            get
            {
                return m_userName;
            }
        }
    }
}
