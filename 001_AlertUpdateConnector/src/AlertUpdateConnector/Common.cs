/*
 * Shared helpers: fixed event-log IDs, the connector's fixed Guid, readers for two app settings,
 * and console routines that register or remove the connector. CreateConnector and RemoveConnector
 * each open their own management group connection from the RootManagementServerName setting. Both
 * print the outcome to the console and swallow any error after printing it, so a caller cannot
 * tell success from failure by an exception. RemoveConnector deletes this connector's
 * subscriptions first, then uninitializes the connector and cleans it up.
 */
using System;
using System.Configuration;
using System.Xml.XPath;
using System.Collections.ObjectModel;
using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.ConnectorFramework;
using Microsoft.EnterpriseManagement.Monitoring;
using System.Diagnostics;

namespace AlertUpdateConnector
{
    internal class Common
    {
        /// <summary>
        /// Each kind of message has its own ID, so entries in the event log can be filtered by ID.
        /// </summary>
        internal static readonly int    LoadingConfigurationEventId   = 1;
        internal static readonly int    FailedToLoadConfigurationEventId = 2;        
        internal static readonly int    SdkServiceConnectivityLostEventId = 3;
        internal static readonly int    SdkServiceConnectivityRestoredEventId = 4;
        internal static readonly int    SdkServiceReconnectionFailedEventId = 5;
        internal static readonly int    SdkServiceConnectionEstablishedEventId = 6;
        internal static readonly int    InvalidPropertyNameEventId = 7;
        internal static readonly int    FailedToPerformGroupLookupEventId = 8;
        internal static readonly int    FailedToPerformGroupMembershipCheckEventId = 9;
        internal static readonly int    ReloadingConfigurionEventId = 10;
        internal static readonly int    UnexpectedErrorEventId = 11;
        /// <summary>
        /// The service and both setup routines find the connector by this Guid, so changing it
        /// makes the service set up a new connector while the old one stays registered.
        /// </summary>
        internal static readonly Guid   ConnectorGuid = new Guid("B7A64DEB-F7FF-440e-BC30-D08D340DFE8D");   

        internal static void CreateConnector()
        {
            try
            {               
                //connect to the management group and get a connection to the connector framework
                ManagementGroup managementGroup = new ManagementGroup(GetRootManagementServerName());
                ConnectorFrameworkAdministration  connectorFrameworkAdmin = managementGroup.GetConnectorFrameworkAdministration();

                MonitoringConnector connector;
                                                
                //create a connector instance and establish a subscription to it
                ConnectorInfo connectorInfo = new ConnectorInfo();
                string description = "Alert update connector";
                connectorInfo.Description = description;
                connectorInfo.DisplayName = description;
                connectorInfo.Name = description;

                connector = connectorFrameworkAdmin.Setup(connectorInfo, ConnectorGuid);
                // Initialized here so that the service's InitializeConnector finds it ready and
                // skips its own Initialize call.
                connector.Initialize();

                Console.WriteLine("\nConnector installed successfully.\n");
                Console.WriteLine("Please do the following before starting the 'Alert Update Connector' service:\n");
                Console.WriteLine("1- Create a connector subscription before starting the service using the Operations Console.");
                Console.WriteLine("2- Configure the service to run under an account which is in the 'Operations Manager Administrators' role.");
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

        }

        internal static void RemoveConnector()
        {
            try
            {
                ManagementGroup managementGroup = new ManagementGroup(GetRootManagementServerName());
                ConnectorFrameworkAdministration connectorFrameworkAdmin = managementGroup.GetConnectorFrameworkAdministration();

                ReadOnlyCollection<MonitoringConnectorSubscription> subscriptions = connectorFrameworkAdmin.GetConnectorSubscriptions();
                foreach (MonitoringConnectorSubscription subscription in subscriptions)
                {
                    // Only subscriptions that point at this connector's Guid are deleted, and this
                    // happens before the connector itself is removed.
                    if (subscription.MonitoringConnectorId == ConnectorGuid)
                    {
                        //delete the subscription
                        connectorFrameworkAdmin.DeleteConnectorSubscription(subscription);
                    }
                }

                //uninitialize and remove the connector

                MonitoringConnector connector = connectorFrameworkAdmin.GetMonitoringConnector(ConnectorGuid);
                // GetMonitoringConnector throws when the connector is absent, which lands in the
                // catch below; Uninitialize runs only on an initialized connector before Cleanup
                // removes it.
                if (connector.Initialized)
                {
                    connector.Uninitialize();
                }
                connectorFrameworkAdmin.Cleanup(connector);

                Console.WriteLine("Connector removed successfully.\n\n");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to remove connector. " + e.Message);
            }
        }      

        internal static string GetRootManagementServerName()
        {
            // AppSettings returns null when the key is missing from the application config.
            return ConfigurationManager.AppSettings["RootManagementServerName"];
        }    
        
        internal static string GetConfigurationFilePath()
        {
            return ConfigurationManager.AppSettings["ConfigurationFilePath"];
        }

        internal static void LogEntryToEventLog(string eventMessage, int eventId, EventLogEntryType eventType)
        {
            // Writes under the event source "Alert Update Connector"; if that source is not
            // registered, WriteEntry tries to create it, which needs the right to do so.
            EventLog.WriteEntry("Alert Update Connector", eventMessage, eventType, eventId);
        }
    }
}
