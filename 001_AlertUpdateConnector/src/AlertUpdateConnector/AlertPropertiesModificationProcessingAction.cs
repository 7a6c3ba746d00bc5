/*
 * Applies the property changes configured for one alert source to an alert. Initialize hands it
 * the source's list, and ProcessAlert goes through that list in order. A property with a group
 * filter applies only when that group holds the alert's monitoring object or the Windows computer
 * that hosts it. A property that can't be applied is logged as a warning and skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.Monitoring;
using Common;

namespace AlertUpdateConnector
{
   /// <summary>
   /// Keeps no state besides the list, so one instance can serve every alert of its source.
   /// Initialize must run before ProcessAlert, which otherwise has no list to walk.
   /// </summary>
   internal class AlertPropertiesModificationProcessingAction
   {
      private List<PropertyToModify>   m_propertiesToModify;

      internal void Initialize(List<PropertyToModify> propertiesToModify)
      {
         // Keeps the caller's list itself rather than a copy, so later changes to that list show
         // up in the next ProcessAlert.
         m_propertiesToModify = propertiesToModify;
      }

      internal void ProcessAlert(ConnectorMonitoringAlert alert, ManagementGroup managementGroup,
                                 MonitoringClass windowsComputerClass, MonitoringRelationshipClass hostingRelationship)
      {
         // Entries apply in list order, so when two name the same property the later one wins:
         // TicketId "1" then "2" leaves "2". Each entry runs its own group check. Nothing here
         // writes the alert back; the changes stay on the alert object passed in.
         foreach (PropertyToModify propertyToModify in m_propertiesToModify)
         {
            if (DoesPropertyApplyToAlert(propertyToModify, alert, managementGroup, windowsComputerClass, hostingRelationship))
            {
               SetAlertProperty(propertyToModify, alert);
            }
         }
      }

      private bool DoesPropertyApplyToAlert(PropertyToModify propertyToModify, ConnectorMonitoringAlert alert, ManagementGroup managementGroup,
                                            MonitoringClass windowsComputerClass, MonitoringRelationshipClass hostingRelationship)
      {
         // An empty filter means the property applies to every alert, with no group lookup.
         if (propertyToModify.GroupIdFilter == string.Empty)
         {
            return true;
         }

         PartialMonitoringObjectGroup group = null;
         try
         {
            // Three cases leave group null: text that isn't a GUID (FormatException), an Id with
            // no object (ObjectNotFoundException), and an object that exists but isn't a group,
            // where the as cast yields null. All three log a lookup warning and skip the property.
            group = managementGroup.GetPartialMonitoringObject(new Guid(propertyToModify.GroupIdFilter)) as PartialMonitoringObjectGroup;
         }
         catch (FormatException)
         {
         }
         catch (ObjectNotFoundException)
         {
         }

         if (group == null)
         {
            LogWarning(String.Format("Failed to find the group {0}.", propertyToModify.GroupIdFilter), propertyToModify, alert,
                       Common.FailedToPerformGroupLookupEventId);
            return false;
         }

         try
         {
            // The member Ids are gathered once and reused for both the alert's object and the
            // computer reached below.
            List<Guid> memberIds = group.GetGroupMembers().Select(member => member.Id).ToList();
            // An alert whose object can't be found throws here and lands in the catch below, so
            // the property is skipped with a membership-check warning.
            PartialMonitoringObject monitoringObject = managementGroup.GetPartialMonitoringObject(alert.MonitoringObjectId);
            if (memberIds.Contains(monitoringObject.Id))
            {
               return true;
            }

            // Follows the hosting relationship up to the Windows computer that hosts the object.
            while (!monitoringObject.IsInstanceOf(windowsComputerClass))
            {
               // Only the first host is followed at each step. For example, a volume hosted by a
               // disk that is hosted by computer C climbs volume, then disk, then C, and the
               // property applies if C is a member. An object whose chain runs out of hosts before
               // reaching a computer doesn't match.
               ReadOnlyCollection<PartialMonitoringObject> hosts = monitoringObject.GetSourcePartialMonitoringObjects(hostingRelationship);
               if (hosts.Count == 0)
               {
                  return false;
               }
               monitoringObject = hosts[0];
            }
            // Hosts passed on the way up are never checked against the group, only the starting
            // object and the computer the climb ends on, so a disk in the group doesn't make its
            // volume match.
            return memberIds.Contains(monitoringObject.Id);
         }
         catch (Exception e)
         {
            LogWarning(String.Format("Failed to check whether the alert's object is in the group {0}. {1}", propertyToModify.GroupIdFilter, e.Message),
                       propertyToModify, alert, Common.FailedToPerformGroupMembershipCheckEventId);
            return false;
         }
      }

      private void SetAlertProperty(PropertyToModify propertyToModify, ConnectorMonitoringAlert alert)
      {
         string value = propertyToModify.NewValue;
         // Names match exactly and case-sensitively, and the value is used as given for every
         // property but ResolutionState.
         switch (propertyToModify.Name)
         {
            // Convert.ToByte accepts 0 to 255. Text outside that range, or text that isn't a
            // number, throws; nothing catches it here, so the exception leaves ProcessAlert and
            // the entries after this one aren't applied to the alert.
            case "ResolutionState": alert.ResolutionState = Convert.ToByte(value); break;
            case "Owner":           alert.Owner = value;                          break;
            case "TicketId":        alert.TicketId = value;                       break;
            case "CustomField1":    alert.CustomField1 = value;                   break;
            case "CustomField2":    alert.CustomField2 = value;                   break;
            case "CustomField3":    alert.CustomField3 = value;                   break;
            case "CustomField4":    alert.CustomField4 = value;                   break;
            case "CustomField5":    alert.CustomField5 = value;                   break;
            case "CustomField6":    alert.CustomField6 = value;                   break;
            case "CustomField7":    alert.CustomField7 = value;                   break;
            case "CustomField8":    alert.CustomField8 = value;                   break;
            case "CustomField9":    alert.CustomField9 = value;                   break;
            case "CustomField10":   alert.CustomField10 = value;                  break;
            // Any other name, such as Severity, changes nothing and is logged.
            default:
               LogWarning("Invalid property name.", propertyToModify, alert, Common.InvalidPropertyNameEventId);
               break;
         }
      }

      private void LogWarning(string problem, PropertyToModify propertyToModify, ConnectorMonitoringAlert alert, int eventId)
      {
         // Gives for example "Invalid property name. The property Severity of alert X was not
         // modified.", with X the alert's Id.
         Common.LogEntryToEventLog(String.Format("{0} The property {1} of alert {2} was not modified.", problem, propertyToModify.Name, alert.Id),
                                   eventId, EventLogEntryType.Warning);
      }
   }
}
