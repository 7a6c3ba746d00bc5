/*
 * Stand-in for the management server SDK, which can't be had here: not the real SDK, only the
 * members that this project calls, written from its callers. One management group is one XML
 * file, "<server name>.xml" in the current directory. Each call reads the file and each change
 * writes it back, so the setup commands, the service and the configuration tool share one state.
 * A missing file means the server can't be reached: the constructor and each call throw
 * ServerDisconnectedException until the file is back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.ConnectorFramework;
using Microsoft.EnterpriseManagement.Monitoring;

namespace Microsoft.EnterpriseManagement
{
    public class ManagementGroupConnectionSettings
    {
        public ManagementGroupConnectionSettings(string serverName)
        {
            ServerName = serverName;
        }

        public string ServerName { get; private set; }

        public CacheMode CacheMode { get; set; }
    }

    public class ManagementGroup
    {
        /// <summary>
        /// One ManagementPack object per pack for the life of this connection.
        /// </summary>
        private Dictionary<Guid, ManagementPack> m_managementPacks = new Dictionary<Guid, ManagementPack>();

        public ManagementGroup(string serverName) : this(new ManagementGroupConnectionSettings(serverName))
        {
        }

        public ManagementGroup(ManagementGroupConnectionSettings connectionSettings)
        {
            ConnectionSettings = connectionSettings;
            Read();
        }

        public ManagementGroupConnectionSettings ConnectionSettings { get; private set; }

        public string Name
        {
            get { return (string)Read().Attribute("Name"); }
        }

        public void Reconnect()
        {
            Read();
        }

        public bool IsUserAdministrator()
        {
            return Read().Elements("Administrator").Any(a => (string)a.Attribute("Name") == Environment.UserName);
        }

        public ConnectorFrameworkAdministration GetConnectorFrameworkAdministration()
        {
            Read();
            return new ConnectorFrameworkAdministration(this);
        }

        public MonitoringClass GetMonitoringClass(SystemMonitoringClass systemClass)
        {
            XElement element = Read().Descendants("Class").FirstOrDefault(c => (string)c.Attribute("System") == systemClass.ToString());
            if (element == null)
            {
                throw new ObjectNotFoundException("No class stands for " + systemClass + ".");
            }
            return CreateElement<MonitoringClass>(element);
        }

        public MonitoringRelationshipClass GetMonitoringRelationshipClass(SystemMonitoringRelationshipClass systemRelationshipClass)
        {
            Read();
            return new MonitoringRelationshipClass(systemRelationshipClass.ToString());
        }

        public ReadOnlyCollection<MonitoringClass> GetMonitoringClassesAccessibleForAuthoring()
        {
            return GetElements<MonitoringClass>("Class");
        }

        public ReadOnlyCollection<MonitoringRule> GetMonitoringRules()
        {
            return GetElements<MonitoringRule>("Rule");
        }

        public ReadOnlyCollection<ManagementPackMonitor> GetMonitors()
        {
            return GetElements<ManagementPackMonitor>("Monitor");
        }

        public MonitoringRule GetMonitoringRule(Guid id)
        {
            return CreateElement<MonitoringRule>(Find(Read().Descendants("Rule"), id));
        }

        public ManagementPackMonitor GetMonitor(Guid id)
        {
            return CreateElement<ManagementPackMonitor>(Find(Read().Descendants("Monitor"), id));
        }

        public ReadOnlyCollection<PartialMonitoringObject> GetPartialMonitoringObjects(MonitoringClass monitoringClass)
        {
            XElement root = Read();
            return root.Elements("Object").Where(o => (Guid)o.Attribute("Class") == monitoringClass.Id)
                       .Select(o => CreateObject(root, o)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Gives a PartialMonitoringObjectGroup when the object is of the Group class.
        /// </summary>
        public PartialMonitoringObject GetPartialMonitoringObject(Guid id)
        {
            XElement root = Read();
            return CreateObject(root, Find(root.Elements("Object"), id));
        }

        public MonitoringAlert GetMonitoringAlert(Guid id)
        {
            XElement element = Find(Read().Elements("Alert"), id);
            MonitoringAlert alert = new MonitoringAlert();
            alert.ReadFrom(element);
            return alert;
        }

        /// <summary>
        /// Stores each alert's fields and adds the comment to its history.
        /// </summary>
        public void UpdateMonitoringAlerts<T>(IList<T> alerts, string comment, MonitoringConnector connector) where T : MonitoringAlert
        {
            XElement root = Read();
            foreach (T alert in alerts)
            {
                XElement element = Find(root.Elements("Alert"), alert.Id);
                alert.WriteTo(element);
                element.Add(new XElement("Comment", comment));
            }
            Write(root);
        }

        private string FilePath
        {
            get { return Path.Combine(Environment.CurrentDirectory, ConnectionSettings.ServerName + ".xml"); }
        }

        internal XElement Read()
        {
            try
            {
                return XDocument.Load(FilePath).Root;
            }
            catch (IOException e)
            {
                throw new ServerDisconnectedException(string.Format("The management server {0} can't be reached. {1}", ConnectionSettings.ServerName, e.Message));
            }
        }

        /// <summary>
        /// Saves to a file beside the management group's and moves it into place, so that a reader
        /// sees the old file or the new one, whole.
        /// </summary>
        internal void Write(XElement root)
        {
            string temporaryPath = FilePath + "." + Guid.NewGuid().ToString("N") + ".tmp";
            root.Document.Save(temporaryPath);
            File.Replace(temporaryPath, FilePath, null);
        }

        /// <summary>
        /// The element of the given ones whose Id attribute is id; ObjectNotFoundException when none.
        /// </summary>
        internal static XElement Find(IEnumerable<XElement> elements, Guid id)
        {
            XElement element = elements.FirstOrDefault(e => (Guid)e.Attribute("Id") == id);
            if (element == null)
            {
                throw new ObjectNotFoundException("No object with Id " + id + " was found.");
            }
            return element;
        }

        private ReadOnlyCollection<T> GetElements<T>(string elementName) where T : ManagementPackElement, new()
        {
            return Read().Descendants(elementName).Select(e => CreateElement<T>(e)).ToList().AsReadOnly();
        }

        private T CreateElement<T>(XElement element) where T : ManagementPackElement, new()
        {
            XElement packElement = element.Parent;
            Guid packId = (Guid)packElement.Attribute("Id");
            if (!m_managementPacks.ContainsKey(packId))
            {
                m_managementPacks.Add(packId, new ManagementPack((string)packElement.Attribute("Name"), (string)packElement.Attribute("DisplayName")));
            }
            T item = new T();
            item.ReadFrom(element, m_managementPacks[packId]);
            return item;
        }

        private PartialMonitoringObject CreateObject(XElement root, XElement element)
        {
            Guid classId = (Guid)element.Attribute("Class");
            bool isGroup = root.Descendants("Class").Any(c => (Guid)c.Attribute("Id") == classId && (string)c.Attribute("System") == "Group");
            PartialMonitoringObject monitoringObject = isGroup ? new PartialMonitoringObjectGroup() : new PartialMonitoringObject();
            monitoringObject.ReadFrom(this, element);
            return monitoringObject;
        }
    }
}
