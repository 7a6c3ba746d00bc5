/*
 * Runs the connector as a Windows service whose work happens on one worker thread started in
 * OnStart. That thread loads settings, connects to the management group, finds or creates the
 * connector and initializes it, then loops: reload settings if the file is newer, drain the alerts
 * forwarded to the connector in batches, process each alert, acknowledge the batch and write it
 * back, and sleep for the polling interval. Stopping is signalled through a ManualResetEvent that
 * the loop polls, and OnStop waits up to about 50 seconds before aborting the thread. A lost
 * server connection leads into a retry loop that reconnects the management group first and then
 * the connector.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Diagnostics;
using System.Threading;
using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.ConnectorFramework;
using Microsoft.EnterpriseManagement.Monitoring;
using Common;

namespace AlertUpdateConnector
{
   public class Service : ServiceBase
   {

      /// <summary>
      /// Set once by OnStop and never reset, so once the worker is told to exit every later check
      /// sees it.
      /// </summary>
      private ManualResetEvent              m_stopWorkerThreadEvent;
      /// <summary>
      /// Created in the constructor but started only in OnStart, and a Thread can be started only
      /// once.
      /// </summary>
      private Thread                        m_workerThread;
      private MonitoringConnector           m_connector;
      private ManagementGroup               m_managementGroup;
      private ConnectorFrameworkAdministration   m_connectorFrameworkAdmin;
      /// <summary>
      /// Replaced with a whole new object on each successful reload, so ProcessAlert reads either
      /// the old settings or the new ones.
      /// </summary>
      private ConnectorConfiguration        m_connectorConfigurarion;
      /// <summary>
      /// One instance is reused for every alert; ProcessAlert calls Initialize with the matching
      /// source's property list before each ProcessAlert call.
      /// </summary>
      private AlertPropertiesModificationProcessingAction   m_alertProcessingAction;
      private MonitoringClass               m_windowsComputerClass;
      private MonitoringRelationshipClass   m_hostingRelationship;
      private System.ComponentModel.IContainer components;
       
      /// <summary>
      /// Native call that reports the start-pending and running states to the service control
      /// manager.
      /// </summary>
      [DllImport("advapi32.dll", EntryPoint = "SetServiceStatus")]
      private static extern bool SetServiceStatus(IntPtr hServiceStatus, 
                                                 ref SERVICE_STATUS lpServiceStatus);

      public Service()
      {
         InitializeComponent();

         m_stopWorkerThreadEvent = new ManualResetEvent(false);
         m_workerThread          = new Thread(new ThreadStart(WorkerThreadMethod));
      }

      /// <summary>
      /// Public route into the protected OnStart, so the service logic can be started outside the
      /// service framework.
      /// </summary>
      internal void Start()
      {
         OnStart(null);
      }

      protected override void OnStart(string[] args)
      {
         try
         {
            // Only currentState is set; the other fields keep their default values.
            SERVICE_STATUS serviceStatus = new SERVICE_STATUS();

            serviceStatus.currentState = SERVICE_STATUS_CURRENT_STATE.SERVICE_START_PENDING;
            SetServiceStatus(ServiceHandle, ref serviceStatus);

            // Start returns at once and the slow connection work runs on the worker, so the
            // service reports running before it has connected.
            m_workerThread.Start();

            serviceStatus.currentState = SERVICE_STATUS_CURRENT_STATE.SERVICE_RUNNING;
            SetServiceStatus(ServiceHandle, ref serviceStatus);
         }
         catch (Exception e)
         {
            Common.LogEntryToEventLog("Unexpected error occured. " + e.Message, Common.UnexpectedErrorEventId, 
                                      EventLogEntryType.Error);
            Stop();
         }
      }

      protected override void OnStop()
      {
         m_stopWorkerThreadEvent.Set();
         // Gives the worker up to 50 one-second checks to see the event and leave its loop.
         WaitForWorkerThreadToExit();

         //resort to threading abort if we are still running
         if (m_workerThread.IsAlive)
         {
            // Reached when the worker is still busy after the wait, for example inside a long
            // server call or the polling sleep, which does not watch the event.
            m_workerThread.Abort();
         }
      }

      private void WaitForWorkerThreadToExit()
      {
         // Example: with a polling interval of 60 seconds the worker can be mid-sleep for longer
         // than these 50 seconds, so OnStop goes on to Abort.
         int sleepTimes = 50;
         for (int i=0; m_workerThread.IsAlive && i < sleepTimes; i++)
         {
            Thread.Sleep(1000);
         }
      }

      /// <summary>
      /// The order matters: InitializeConnector needs the framework administration object that
      /// ConnectToManagementGroup sets, and ProcessAlerts needs both the settings and the
      /// processing action.
      /// </summary>
      private void WorkerThreadMethod()
      {
         try
         {
            LoadConfiguration();

            ConnectToManagementGroup();

            InitializeConnector();
            
            m_alertProcessingAction = new AlertPropertiesModificationProcessingAction();

            ProcessAlerts();
         }
         catch (Exception e)
         {
            Common.LogEntryToEventLog("Unexpected error occured. " + e.Message, Common.UnexpectedErrorEventId, 
                                      EventLogEntryType.Error);
            // Stop runs on a pool thread; called directly here, OnStop would wait for this same
            // worker thread to exit.
            StopDelegate stopDelegate = new StopDelegate(Stop);
            stopDelegate.BeginInvoke(null, null);
         }
      }

      /// <summary>
      /// On failure this logs, requests a stop and returns normally; on a failed reload the earlier
      /// settings object stays in use because the field is assigned only on success.
      /// </summary>
      private void LoadConfiguration()
      {
         Common.LogEntryToEventLog(String.Format("Loading connector configuration from {0}.", Common.GetConfigurationFilePath()), 
                                   Common.LoadingConfigurationEventId, EventLogEntryType.Information);
         try
         {            
            m_connectorConfigurarion = new ConnectorConfiguration();
         }
         catch (Exception e)
         {
            Common.LogEntryToEventLog(String.Format("Failed to load configuration. {0} The connector service is stopping.", e.Message), 
                                      Common.FailedToLoadConfigurationEventId, EventLogEntryType.Error);
            //we dont put the service on pending stop, so we directly call the Stop method asynchronously
            StopDelegate stopDelegate = new StopDelegate(Stop);            
            stopDelegate.BeginInvoke(null, null);            
         }
      }      

      private void ConnectToManagementGroup()
      {         
         //connect to the management group and get a connection to the connector framework
         ManagementGroupConnectionSettings connectionSettings = new ManagementGroupConnectionSettings(Common.GetRootManagementServerName());
         // With caching disabled, each SDK call reads the server's current data.
         connectionSettings.CacheMode = CacheMode.Disabled;               

         m_managementGroup = new ManagementGroup(connectionSettings);
         m_connectorFrameworkAdmin = m_managementGroup.GetConnectorFrameworkAdministration();

         // Throws ApplicationException, which WorkerThreadMethod logs before stopping the service.
         if (!m_managementGroup.IsUserAdministrator())
         {
            throw new ApplicationException("The service must using an account which is in " +
                                           "the Administrators user role in OpsMgr");
         }

         //get portions of the class and relationship configuration we will need later - this is to avoid going back to Ops
         m_windowsComputerClass = m_managementGroup.GetMonitoringClass(SystemMonitoringClass.WindowsComputer);
         m_hostingRelationship = m_managementGroup.GetMonitoringRelationshipClass(SystemMonitoringRelationshipClass.Hosting);

         Common.LogEntryToEventLog(String.Format("Successfully connected to the SDK service on {0}.", 
                                                 Common.GetRootManagementServerName()),
                                   Common.SdkServiceConnectionEstablishedEventId, EventLogEntryType.Information);         
      }

      private void InitializeConnector()
      {
         // IsConnectorPresent assigns m_connector when the connector is found, and CreateConnector
         // does so otherwise, so m_connector is set before the Initialized check.
         if (!IsConnectorPresent())
         {
            CreateConnector();
         }

         if (!m_connector.Initialized)
         {
            m_connector.Initialize();
         }
      }      

      private bool IsConnectorPresent()
      {
         try
         {
            // The lookup throws ObjectNotFoundException when no connector has this Guid; that is
            // swallowed and m_connector stays null.
            m_connector = m_connectorFrameworkAdmin.GetMonitoringConnector(Common.ConnectorGuid);
         }
         catch (ObjectNotFoundException)
         {
         }

         return (m_connector != null);
      }      

      private void CreateConnector()
      {
         ConnectorInfo connectorInfo = new ConnectorInfo();
         string description = "Alert update connector";
         connectorInfo.Description = description;
         connectorInfo.DisplayName = description;
         connectorInfo.Name = description;

         // Setup registers the connector under the fixed ConnectorGuid, so later runs find it
         // through IsConnectorPresent instead of creating another.
         m_connector = m_connectorFrameworkAdmin.Setup(connectorInfo, Common.ConnectorGuid);
      }      

      private void ProcessAlerts()
      {
         while(!ShouldWorkerThreadExit())
         {
            try
            {
               ReloadConfigurationIfNeeded();
               InternalProcessAlerts();

               //sleep unless we are exiting
               if (ShouldWorkerThreadExit())
               {
                  break;
               }
               // Plain Thread.Sleep, so a stop request made during this wait is seen only after it
               // ends.
               Thread.Sleep(m_connectorConfigurarion.PollingIntervalInSeconds * 1000);
            }
            catch (ServerDisconnectedException)
            {
               // Only ServerDisconnectedException is handled here; any other exception leaves the
               // loop and reaches WorkerThreadMethod, which logs it and stops the service.
               Common.LogEntryToEventLog("Connectivity to SDK Service on RMS lost, will try to reconnect.", Common.SdkServiceConnectivityLostEventId, EventLogEntryType.Error);
               AttemptToReconnectToManagementServer();
            }
         }
      }

      private void InternalProcessAlerts()
      {
         ReadOnlyCollection<ConnectorMonitoringAlert> alerts;
         // The loop repeats only while a full batch came back. Example: with 250 alerts waiting it
         // takes batches of 100, 100 and 50, and ends after the 50; with exactly 100 waiting, a
         // second call returns 0 and ends it.
         int maxAlertsToProcessPerBatch = 100; 
         do
         {
            alerts = m_connector.GetMonitoringAlerts(maxAlertsToProcessPerBatch);
            
            foreach (ConnectorMonitoringAlert alert in alerts)
            {
               ProcessAlert(alert);
            }

            if (alerts.Count > 0)
            {
               // Acknowledged first so the alerts count as received by the connector, then written
               // back with their changed properties and a history comment.
               m_connector.AcknowledgeMonitoringAlerts(alerts);
               // Every alert in the batch is written back, including excluded ones whose only
               // change is the cleared ConnectorId.
               m_managementGroup.UpdateMonitoringAlerts<ConnectorMonitoringAlert>(alerts, "Alert processed by Alert Update Connector", m_connector);
            }
         }
         while (alerts.Count >= maxAlertsToProcessPerBatch);
      }

      private void ReloadConfigurationIfNeeded()
      {
         // Compares the file's last-write time with the time recorded at the last load.
         if (m_connectorConfigurarion.IsConfigReloadRequired())
         {
            Common.LogEntryToEventLog("Reloading connector configuration file as the version on disk is newer than the version in memory", 
                                      Common.ReloadingConfigurionEventId, EventLogEntryType.Information);
            LoadConfiguration();
         }
      }

      private bool ShouldWorkerThreadExit()
      {
         // A 1 ms wait makes this an almost non-blocking check of the stop flag.
         return m_stopWorkerThreadEvent.WaitOne(1, false);
      }

      private void AttemptToReconnectToManagementServer()
      {
         // Retries every 30 seconds until a reconnect succeeds or a stop is requested, and the
         // stop is noticed only between attempts.
         int sleepTimeInMilliseconds = 30 * 1000; //30s
         while(!ShouldWorkerThreadExit())
         {            
            try
            {
               m_managementGroup.Reconnect();
               // The connector reconnects through the management group, so the group must be
               // reconnected first.
               m_connector.Reconnect(m_managementGroup);
               Common.LogEntryToEventLog("Connectivity to SDK Service on RMS restored.", Common.SdkServiceConnectivityRestoredEventId, EventLogEntryType.Information);
               break;
            }
            catch (Exception e)
            {
               Common.LogEntryToEventLog("Failed to reconnect to SDK service on RMS. " + e.Message, Common.SdkServiceReconnectionFailedEventId, EventLogEntryType.Error);
               Thread.Sleep(sleepTimeInMilliseconds);
            }
         }
      }

      private void ProcessAlert(ConnectorMonitoringAlert alert)
      {
         // Captured before processing so the check below can tell whether the action already
         // changed the resolution state.
         byte currentResolutionState = alert.ResolutionState;

         // Alerts in an excluded state get neither property changes nor a new resolution state,
         // but still fall through to clearing ConnectorId.
         if (!m_connectorConfigurarion.AreAlertsWithCurrentResolutionStateExcludedFromProcessing(alert.ResolutionState))
         {
            if (m_connectorConfigurarion.IsAlertSourcePresent(alert.MonitoringRuleId))
            {
               m_alertProcessingAction.Initialize(m_connectorConfigurarion.GetPropertiesForAlertSource(alert.MonitoringRuleId));
               m_alertProcessingAction.ProcessAlert(alert, m_managementGroup, m_windowsComputerClass, m_hostingRelationship);
            }

            // The configured processed state is applied only when processing left the state
            // unchanged. Example: an alert arrives in state 0 and the action leaves it at 0, so it
            // gets ProcessedAlertResolutionState; if the action set it to 255, it stays 255.
            if (currentResolutionState == alert.ResolutionState)
            {
               alert.ResolutionState = m_connectorConfigurarion.ProcessedAlertResolutionState;
            }
         }

         // Cleared for every alert, excluded or not, so the batch update saves each alert with no
         // connector set on it.
         alert.ConnectorId = null;
      }

      private bool DoesAlertMeetExclusionCriteria(ConnectorMonitoringAlert alert)
      {
         return false;
      }

      protected override void Dispose(bool disposing)
      {
         if(disposing && components != null)
            components.Dispose();

         base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
         components = new System.ComponentModel.Container();
         this.ServiceName = "Alert Update Connector";
      }

      /// <summary>
      /// Delegate type used to call Stop asynchronously through BeginInvoke.
      /// </summary>
      private delegate void StopDelegate();
   }
}
