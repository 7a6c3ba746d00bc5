/*
 * Stand-in for the management server SDK (see ManagementGroup.cs): management packs and the
 * classes, rules and monitors they hold, read from the management group file. A class that stands
 * for a system class carries its name in the System attribute.
 */
using System;
using System.Xml.Linq;

namespace Microsoft.EnterpriseManagement.Configuration
{
    public enum SystemMonitoringClass
    {
        WindowsComputer,
        Group
    }

    public enum SystemMonitoringRelationshipClass
    {
        Hosting
    }

    public class ManagementPack
    {
        internal ManagementPack(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public string Name { get; private set; }

        public string DisplayName { get; private set; }
    }

    public class ManagementPackItem
    {
        public Guid Id { get; internal set; }
    }

    public abstract class ManagementPackElement : ManagementPackItem
    {
        private ManagementPack m_managementPack;

        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        public string Description { get; private set; }

        public ManagementPack GetManagementPack()
        {
            return m_managementPack;
        }

        internal virtual void ReadFrom(XElement element, ManagementPack managementPack)
        {
            Id = (Guid)element.Attribute("Id");
            Name = (string)element.Attribute("Name");
            DisplayName = (string)element.Attribute("DisplayName");
            Description = (string)element.Attribute("Description");
            m_managementPack = managementPack;
        }
    }

    public class MonitoringClass : ManagementPackElement
    {
    }

    /// <summary>
    /// A rule or monitor: Target holds the Id of the class that it runs for.
    /// </summary>
    public abstract class ManagementPackWorkflow : ManagementPackElement
    {
        public ManagementPackItem Target { get; private set; }

        internal override void ReadFrom(XElement element, ManagementPack managementPack)
        {
            base.ReadFrom(element, managementPack);
            Target = new ManagementPackItem { Id = (Guid)element.Attribute("Target") };
        }
    }

    public class ManagementPackRule : ManagementPackWorkflow
    {
    }

    public class MonitoringRule : ManagementPackRule
    {
    }

    public class ManagementPackMonitor : ManagementPackWorkflow
    {
    }

    public class MonitoringRelationshipClass
    {
        internal MonitoringRelationshipClass(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
