/*
 * Holds the connector's per-source settings and the resolution state given to processed alerts,
 * read from or written to an XML document whose root is ConnectorConfig and which holds an
 * AlertSources list. The file-path constructor parses the file: LoadAlertSources builds a map
 * keyed by each AlertSource's Id, then the root's GlobalResolutionState attribute is parsed as a
 * byte. The parameterless constructor starts with an empty map so settings can be built in memory,
 * and SaveToFile then serializes them by letting each AlertSource append its own element.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Common;

namespace ConnectorConfiguration
{
   internal class ConnectorConfigurationStorage
   {
      /// <summary>
      /// Keyed by alert source Id, and Add throws ArgumentException on a repeated key, so a file
      /// that lists the same source twice fails to load.
      /// </summary>
      private Dictionary<Guid, AlertSource> m_alertSourcesMap;
      /// <summary>
      /// Set only by LoadFromFile, so it stays 251 after the parameterless constructor.
      /// </summary>
      private byte                          m_globalResolutionState = 251;
      
      internal ConnectorConfigurationStorage(string filePath)
      {
         LoadFromFile(filePath);
      }

      internal ConnectorConfigurationStorage()
      {
         m_alertSourcesMap = new Dictionary<Guid, AlertSource>();
      }

      internal void SaveToFile(string filePath)
      {
         XmlDocument  document                  = new XmlDocument();
         XmlElement   connectorConfigurationTag = document.CreateElement("ConnectorConfig");
         XmlElement   alertSourcesElement       = document.CreateElement("AlertSources");

         document.AppendChild(connectorConfigurationTag);

         connectorConfigurationTag.SetAttribute("GlobalResolutionState", m_globalResolutionState.ToString());
         connectorConfigurationTag.AppendChild(alertSourcesElement);

         foreach (AlertSource alertSource in m_alertSourcesMap.Values)
         {
            alertSource.AddToXmlDocument(alertSourcesElement);
         }

         document.Save(filePath);
      }

      internal bool IsAlertSourcePresent(Guid alertSourceId)
      {
         return (m_alertSourcesMap.ContainsKey(alertSourceId));
      }

      internal void AddAlertSource(AlertSource alertSource)
      {
         // Throws if a source with the same Id is already stored, so check IsAlertSourcePresent
         // first.
         m_alertSourcesMap.Add(alertSource.Id, alertSource);
      }
      
      internal AlertSource GetAlertSource(Guid alertSourceId)
      {
         // Throws KeyNotFoundException for an Id that is not in the map.
         return m_alertSourcesMap[alertSourceId];
      }

      internal void RemoveAlertSource(Guid alertSourceId)
      {
         m_alertSourcesMap.Remove(alertSourceId);
      }

      internal Dictionary<Guid, AlertSource> AlertSources
      {
         get 
         {
            // Returns the live map, so changes a caller makes alter the stored settings.
            return m_alertSourcesMap;
         }
      }


      private void LoadFromFile(string filePath)
      {
         XmlDocument document = new XmlDocument();
         // With no resolver, Load does not fetch external resources that the XML refers to.
         document.XmlResolver = null;

         document.Load(filePath);

         LoadAlertSources(document);

         // If no ConnectorConfig element exists, the cast yields null and the attribute read below
         // throws NullReferenceException.
         XmlElement connectorConfigurationTag = 
            (XmlElement)document.SelectSingleNode("//ConnectorConfig");
         
         // A missing attribute or a value outside 0 to 255 makes Convert.ToByte throw, so the
         // whole load fails.
         m_globalResolutionState = Convert.ToByte(
            connectorConfigurationTag.GetAttribute("GlobalResolutionState"));
      }
      
      private void LoadAlertSources(XmlDocument document)
      {
         // The descendant axes find AlertSource elements at any depth below AlertSources, which
         // includes the flat layout that SaveToFile writes.
         XmlNodeList alertSourcesNodes = document.SelectNodes(
            "//ConnectorConfig//AlertSources//AlertSource");

         // A new map replaces the old one on each load, so sources removed from the file do not
         // linger.
         m_alertSourcesMap = new Dictionary<Guid, AlertSource>();

         foreach (XmlNode node in alertSourcesNodes)
         {
            AlertSource alertSource = new AlertSource((XmlElement)node);
            m_alertSourcesMap.Add(alertSource.Id, alertSource);
         }
      }

      internal byte GetGlobalResolutionState()
      {
         return m_globalResolutionState;
      }
   }
}
