/*
 * Stand-in for the management server SDK (see ManagementGroup.cs): connectors and their
 * subscriptions, kept as Connector and Subscription elements of the management group file. An
 * alert is forwarded to a connector when its ConnectorId attribute holds the connector's Id, and
 * its Acknowledged attribute holds the Id of the connector that has received it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Microsoft.EnterpriseManagement.Monitoring;

namespace Microsoft.EnterpriseManagement.ConnectorFramework
{
    public class ConnectorInfo
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }
    }

    public class MonitoringConnectorSubscription
    {
        public Guid Id { get; internal set; }

        public Guid MonitoringConnectorId { get; internal set; }
    }

    public class ConnectorFrameworkAdministration
    {
        private ManagementGroup m_managementGroup;

        internal ConnectorFrameworkAdministration(ManagementGroup managementGroup)
        {
            m_managementGroup = managementGroup;
        }

        /// <summary>
        /// Fails for an Id that is already set up.
        /// </summary>
        public MonitoringConnector Setup(ConnectorInfo connectorInfo, Guid id)
        {
            XElement root = m_managementGroup.Read();
            if (root.Elements("Connector").Any(c => (Guid)c.Attribute("Id") == id))
            {
                throw new InvalidOperationException("A connector with Id " + id + " is already set up.");
            }
            root.Add(new XElement("Connector", new XAttribute("Id", id), new XAttribute("Name", connectorInfo.Name),
                                  new XAttribute("DisplayName", connectorInfo.DisplayName),
                                  new XAttribute("Description", connectorInfo.Description), new XAttribute("Initialized", false)));
            m_managementGroup.Write(root);
            return new MonitoringConnector(m_managementGroup, id, false);
        }

        public MonitoringConnector GetMonitoringConnector(Guid id)
        {
            XElement element = ManagementGroup.Find(m_managementGroup.Read().Elements("Connector"), id);
            return new MonitoringConnector(m_managementGroup, id, (bool)element.Attribute("Initialized"));
        }

        public ReadOnlyCollection<MonitoringConnectorSubscription> GetConnectorSubscriptions()
        {
            return m_managementGroup.Read().Elements("Subscription").Select(s => new MonitoringConnectorSubscription
            {
                Id = (Guid)s.Attribute("Id"),
                MonitoringConnectorId = (Guid)s.Attribute("ConnectorId")
            }).ToList().AsReadOnly();
        }

        public void DeleteConnectorSubscription(MonitoringConnectorSubscription subscription)
        {
            XElement root = m_managementGroup.Read();
            ManagementGroup.Find(root.Elements("Subscription"), subscription.Id).Remove();
            m_managementGroup.Write(root);
        }

        public void Cleanup(MonitoringConnector connector)
        {
            XElement root = m_managementGroup.Read();
            ManagementGroup.Find(root.Elements("Connector"), connector.Id).Remove();
            m_managementGroup.Write(root);
        }
    }

    public class MonitoringConnector
    {
        private ManagementGroup m_managementGroup;

        internal MonitoringConnector(ManagementGroup managementGroup, Guid id, bool initialized)
        {
            m_managementGroup = managementGroup;
            Id = id;
            Initialized = initialized;
        }

        public Guid Id { get; private set; }

        public bool Initialized { get; private set; }

        public void Initialize()
        {
            SetInitialized(true);
        }

        public void Uninitialize()
        {
            SetInitialized(false);
        }

        public void Reconnect(ManagementGroup managementGroup)
        {
            managementGroup.Read();
            m_managementGroup = managementGroup;
        }

        /// <summary>
        /// Up to maxAlerts of the alerts forwarded to this connector that it has not yet
        /// acknowledged.
        /// </summary>
        public ReadOnlyCollection<ConnectorMonitoringAlert> GetMonitoringAlerts(int maxAlerts)
        {
            return m_managementGroup.Read().Elements("Alert")
                .Where(a => (Guid?)a.Attribute("ConnectorId") == Id && (Guid?)a.Attribute("Acknowledged") != Id)
                .Take(maxAlerts).Select(a =>
                {
                    ConnectorMonitoringAlert alert = new ConnectorMonitoringAlert();
                    alert.ReadFrom(a);
                    return alert;
                }).ToList().AsReadOnly();
        }

        public void AcknowledgeMonitoringAlerts(IList<ConnectorMonitoringAlert> alerts)
        {
            XElement root = m_managementGroup.Read();
            foreach (ConnectorMonitoringAlert alert in alerts)
            {
                ManagementGroup.Find(root.Elements("Alert"), alert.Id).SetAttributeValue("Acknowledged", Id);
            }
            m_managementGroup.Write(root);
        }

        private void SetInitialized(bool initialized)
        {
            XElement root = m_managementGroup.Read();
            ManagementGroup.Find(root.Elements("Connector"), Id).SetAttributeValue("Initialized", initialized);
            m_managementGroup.Write(root);
            Initialized = initialized;
        }
    }
}
