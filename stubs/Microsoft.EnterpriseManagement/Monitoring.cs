/*
 * Stand-in for the management server SDK (see ManagementGroup.cs): monitoring objects, groups and
 * alerts, read from the management group file. An Object element's Host attribute names the
 * object that hosts it; a group's Member elements name its members.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Microsoft.EnterpriseManagement.Configuration;

namespace Microsoft.EnterpriseManagement.Monitoring
{
    public class PartialMonitoringObject
    {
        private ManagementGroup m_managementGroup;
        private Guid m_classId;
        private Guid? m_hostId;

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        public bool IsInstanceOf(MonitoringClass monitoringClass)
        {
            // Only the object's own class counts in this stub, matched by Id; in the SDK an object
            // is also an instance of every class its class derives from.
            return m_classId == monitoringClass.Id;
        }

        /// <summary>
        /// The objects that stand as source of a relationship of the given class whose target is
        /// this object; the stand-in knows the Hosting relationship alone, so this is the host.
        /// </summary>
        public ReadOnlyCollection<PartialMonitoringObject> GetSourcePartialMonitoringObjects(MonitoringRelationshipClass relationshipClass)
        {
            if (relationshipClass.Name != SystemMonitoringRelationshipClass.Hosting.ToString() || m_hostId == null)
            {
                return new ReadOnlyCollection<PartialMonitoringObject>(new PartialMonitoringObject[0]);
            }
            return Array.AsReadOnly(new[] { m_managementGroup.GetPartialMonitoringObject(m_hostId.Value) });
        }

        internal ManagementGroup ManagementGroup
        {
            get { return m_managementGroup; }
        }

        internal virtual void ReadFrom(ManagementGroup managementGroup, XElement element)
        {
            m_managementGroup = managementGroup;
            Id = (Guid)element.Attribute("Id");
            Name = (string)element.Attribute("Name");
            DisplayName = (string)element.Attribute("DisplayName");
            m_classId = (Guid)element.Attribute("Class");
            m_hostId = (Guid?)element.Attribute("Host");
        }
    }

    public class PartialMonitoringObjectGroup : PartialMonitoringObject
    {
        private Guid[] m_memberIds;

        public ReadOnlyCollection<PartialMonitoringObject> GetGroupMembers()
        {
            return m_memberIds.Select(id => ManagementGroup.GetPartialMonitoringObject(id)).ToList().AsReadOnly();
        }

        public override string ToString()
        {
            return DisplayName;
        }

        internal override void ReadFrom(ManagementGroup managementGroup, XElement element)
        {
            base.ReadFrom(managementGroup, element);
            m_memberIds = element.Elements("Member").Select(m => (Guid)m.Attribute("Id")).ToArray();
        }
    }

    public class MonitoringAlert
    {
        private static readonly string[] TextFields = { "Owner", "TicketId", "CustomField1", "CustomField2", "CustomField3", "CustomField4",
                                                        "CustomField5", "CustomField6", "CustomField7", "CustomField8", "CustomField9", "CustomField10" };

        public Guid Id { get; private set; }

        public Guid MonitoringRuleId { get; private set; }

        public Guid MonitoringObjectId { get; private set; }

        public byte ResolutionState { get; set; }

        public Guid? ConnectorId { get; set; }

        public string Owner { get; set; }

        public string TicketId { get; set; }

        public string CustomField1 { get; set; }

        public string CustomField2 { get; set; }

        public string CustomField3 { get; set; }

        public string CustomField4 { get; set; }

        public string CustomField5 { get; set; }

        public string CustomField6 { get; set; }

        public string CustomField7 { get; set; }

        public string CustomField8 { get; set; }

        public string CustomField9 { get; set; }

        public string CustomField10 { get; set; }

        internal void ReadFrom(XElement element)
        {
            Id = (Guid)element.Attribute("Id");
            MonitoringRuleId = (Guid)element.Attribute("MonitoringRuleId");
            MonitoringObjectId = (Guid)element.Attribute("MonitoringObjectId");
            ResolutionState = (byte)(int)element.Attribute("ResolutionState");
            ConnectorId = (Guid?)element.Attribute("ConnectorId");
            foreach (string field in TextFields)
            {
                GetType().GetProperty(field).SetValue(this, (string)element.Attribute(field));
            }
        }

        internal void WriteTo(XElement element)
        {
            element.SetAttributeValue("ResolutionState", ResolutionState);
            element.SetAttributeValue("ConnectorId", ConnectorId);
            foreach (string field in TextFields)
            {
                element.SetAttributeValue(field, GetType().GetProperty(field).GetValue(this));
            }
        }
    }

    public class ConnectorMonitoringAlert : MonitoringAlert
    {
    }
}
