/*
 * Describes one workflow whose alerts get property changes: its Id, whether it is a rule or a
 * monitor, a user name, and its list of PropertyToModify entries. It is built either from a
 * management pack workflow, when settings are created, or from an AlertSource XML element when
 * they are loaded. AddToXmlDocument writes the same layout that the XML constructor reads, so a
 * saved entry loads back unchanged.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Microsoft.EnterpriseManagement.Configuration;
using System.Security.Principal;

namespace Common
{
   internal class AlertSource
   {
      private Guid                      m_alertSourceId;
      private List<PropertyToModify>    m_propertiesToModify;
      private string                    m_workflowType;
      private string                    m_userName;

      internal AlertSource(List<PropertyToModify> propertiesToModify, ManagementPackElement workflow)
      {
         // This Id becomes the key of the storage map and is matched against each alert's
         // MonitoringRuleId.
         m_alertSourceId      = workflow.Id;
         m_propertiesToModify = propertiesToModify;

         // Any workflow that is not a ManagementPackRule is recorded as a monitor.
         if (workflow is ManagementPackRule)
         {
            m_workflowType = "Rule";            
         }
         else
         {
            m_workflowType = "Monitor";
         }

         // Records the Windows account that is running the code creating this entry.
         m_userName = WindowsIdentity.GetCurrent().Name;
      }

      internal AlertSource(XmlElement alertSourceElement)
      {
         // new Guid throws FormatException if the Id attribute is missing or malformed, which
         // fails the whole load.
         m_alertSourceId = new Guid(alertSourceElement.GetAttribute("Id"));
         m_workflowType = alertSourceElement.GetAttribute("Type");
         m_userName = alertSourceElement.GetAttribute("UserName");

         m_propertiesToModify = new List<PropertyToModify>();

         // The first child is read as the property list, matching AddToXmlDocument, which appends
         // PropertiesToModify first; an element with no children throws here, and each child must
         // be an element for the cast to succeed.
         foreach (XmlNode propertyNode in alertSourceElement.FirstChild.ChildNodes)
         {
            PropertyToModify propertyToModify = new PropertyToModify((XmlElement)propertyNode);
            m_propertiesToModify.Add(propertyToModify);
         }
      }

      internal void AddToXmlDocument(XmlElement parentElement)
      {
         XmlElement alertSourceElement = parentElement.OwnerDocument.CreateElement("AlertSource");
         XmlElement propertiesToModifyElement = parentElement.OwnerDocument.CreateElement("PropertiesToModify");

         alertSourceElement.SetAttribute("Id", m_alertSourceId.ToString());
         alertSourceElement.SetAttribute("Type", m_workflowType);
         alertSourceElement.SetAttribute("UserName", m_userName);

         alertSourceElement.AppendChild(propertiesToModifyElement);

         foreach (PropertyToModify propertyToModify in m_propertiesToModify)
         {
            propertyToModify.AddToXmlDocument(propertiesToModifyElement);
         }

         parentElement.AppendChild(alertSourceElement);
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

      /// <summary>
      /// Throws for any type string other than the two that the first constructor writes, for
      /// example a value edited by hand in the file.
      /// </summary>
      internal AlertSourceType AlertSourceType
      {
         get
         {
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

      internal String UserName
      {
         get
         {
            return m_userName;
         }
      }
      
   }
}
