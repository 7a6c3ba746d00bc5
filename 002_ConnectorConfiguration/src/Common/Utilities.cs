/*
 * Picks the name to show for a management pack, a management pack element or a monitoring
 * object: its display name when it has one, else its name.
 */
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.Monitoring;

namespace Common
{
    internal static class Utilities
    {
        internal static string GetBestManagementPackName(ManagementPack managementPack)
        {
            return GetBestName(managementPack.DisplayName, managementPack.Name);
        }

        internal static string GetBestMPElementName(ManagementPackElement element)
        {
            return GetBestName(element.DisplayName, element.Name);
        }

        internal static string GetBestMonitoringObjectName(PartialMonitoringObject monitoringObject)
        {
            return GetBestName(monitoringObject.DisplayName, monitoringObject.Name);
        }

        private static string GetBestName(string displayName, string name)
        {
            if (string.IsNullOrEmpty(displayName))
            {
                return name;
            }
            return displayName;
        }
    }
}
