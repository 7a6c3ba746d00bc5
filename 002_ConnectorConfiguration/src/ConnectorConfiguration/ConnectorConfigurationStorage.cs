/*
 * Holds the connector configuration in memory as a map from alert source Id to AlertSource, and
 * moves it to and from an XML file. Loading reads every AlertSource element into the map, then
 * reads the GlobalResolutionState attribute of the root. Saving builds a ConnectorConfig root
 * holding an AlertSources element and lets each AlertSource append its own element. The map is
 * handed out live through AlertSources, so callers edit the same objects that SaveToFile later
 * writes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Common;

namespace ConnectorConfiguration
{
    internal class ConnectorConfigurationStorage
    {
        private Dictionary<Guid, AlertSource> m_alertSourcesMap;
        private byte m_globalResolutionState = 251;

        /// <summary>
        /// Reads the file at once, so a missing or malformed file, or a bad attribute, throws from
        /// here and no instance is made.
        /// </summary>
        internal ConnectorConfigurationStorage(string filePath)
        {
            LoadFromFile(filePath);
        }

        /// <summary>
        /// Starts with an empty map for a new configuration, and m_globalResolutionState stays 251
        /// here.
        /// </summary>
        internal ConnectorConfigurationStorage()
        {
            m_alertSourcesMap = new Dictionary<Guid, AlertSource>();
        }

        internal void SaveToFile(string filePath)
        {
            XmlDocument xmlDocument = new XmlDocument();

            XmlElement rootElement = xmlDocument.CreateElement("ConnectorConfig");
            XmlElement alertSourcesRootElement = xmlDocument.CreateElement("AlertSources");

            xmlDocument.AppendChild(rootElement);
            rootElement.SetAttribute("GlobalResolutionState", m_globalResolutionState.ToString());
            rootElement.AppendChild(alertSourcesRootElement);

            foreach (AlertSource alertSource in m_alertSourcesMap.Values)
            {
                alertSource.AddToXmlDocument(alertSourcesRootElement);
            }

            xmlDocument.Save(filePath);
        }

        internal bool IsAlertSourcePresent(Guid alertSourceId)
        {
            return m_alertSourcesMap.ContainsKey(alertSourceId);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the Id is already present, so callers check
        /// IsAlertSourcePresent first or remove the old entry.
        /// </summary>
        internal void AddAlertSource(AlertSource alertSource)
        {
            m_alertSourcesMap.Add(alertSource.Id, alertSource);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown Id, whereas RemoveAlertSource silently does
        /// nothing for one.
        /// </summary>
        internal AlertSource GetAlertSource(Guid alertSourceId)
        {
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
                return m_alertSourcesMap;
            }
        }

        private void LoadFromFile(string filePath)
        {
            XmlDocument xmlDocument = new XmlDocument();

            xmlDocument.Load(filePath);
            LoadAlertSources(xmlDocument);
            XmlElement rootElement = (XmlElement)xmlDocument.SelectSingleNode("//ConnectorConfig");
            // Convert.ToByte throws for a missing, non-numeric or out-of-range value; for example
            // "300" overflows a byte.
            m_globalResolutionState = Convert.ToByte(rootElement.GetAttribute("GlobalResolutionState"));
        }

        private void LoadAlertSources(XmlDocument document)
        {
            // The descendant axes match AlertSource elements at any depth, and a file holding the
            // same Id twice throws at the Add below.
            XmlNodeList alertSources = document.SelectNodes("//ConnectorConfig//AlertSources//AlertSource");
            m_alertSourcesMap = new Dictionary<Guid, AlertSource>();
            AlertSource alertSource;

            foreach (XmlNode alertSourceNode in alertSources)
            {
                alertSource = new AlertSource((XmlElement)alertSourceNode);
                m_alertSourcesMap.Add(alertSource.Id, alertSource);
            }
        }

        internal byte GetGlobalResolutionState()
        {
            return m_globalResolutionState;
        }
    }
}
