/*
 * Combines the XML alert-source settings with app settings for the polling interval and the
 * excluded resolution states, and records the settings file's last-write time so the service can
 * tell when to build a new instance. The constructor runs the three loads in order, and any file
 * or parse error propagates to the caller; that is how the service's LoadConfiguration learns that
 * a load failed. Alert-source lookups and the processed resolution state are passed through to
 * ConnectorConfigurationStorage.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.IO;
using SECM = Microsoft.EnterpriseManagement.Common;
using Common;
using ConnectorConfiguration;

namespace AlertUpdateConnector
{
   internal class ConnectorConfiguration
   {
      private ConnectorConfigurationStorage   m_connectorConfigurationStorage;
      private int                             m_pollingFrequencyInSeconds;
      /// <summary>
      /// Read before the file is parsed, so an edit saved during parsing still leaves a newer time
      /// for the next check.
      /// </summary>
      private DateTime                        m_latestConfigDateTime;
      private List<byte>                      m_excludedResolutionStates;

      public ConnectorConfiguration()
      {
         LoadConnectorConfiguration();
      }

      private void LoadConnectorConfiguration()
      {
         LoadConfiguration();
         LoadPollingFrequencyInSeconds();
         LoadExcludedResolutionStates();
      }

      private void LoadPollingFrequencyInSeconds()
      {
         // A missing setting converts to 0 (Convert.ToInt32 of null), so the service's pause
         // between rounds becomes zero; text that is not a number throws FormatException.
         m_pollingFrequencyInSeconds = Convert.ToInt32(
             ConfigurationManager.AppSettings["PollingIntervalInSeconds"]);
      }

      private void LoadConfiguration()
      {
         string configFilePath = Common.GetConfigurationFilePath();

         m_latestConfigDateTime     = new FileInfo(configFilePath).LastWriteTime;
         m_connectorConfigurationStorage = new ConnectorConfigurationStorage(configFilePath);
      }

      internal bool IsAlertSourcePresent(Guid alertSourceId)
      {
         return m_connectorConfigurationStorage.IsAlertSourcePresent(alertSourceId);
      }

      internal List<PropertyToModify> GetPropertiesForAlertSource(Guid alertSourceId)
      {
         // Throws KeyNotFoundException for an unknown Id, so callers check IsAlertSourcePresent
         // first, as the service does.
         return m_connectorConfigurationStorage.GetAlertSource(alertSourceId).PropertiesToModify;
      }

      public byte ProcessedAlertResolutionState
      {
         get 
         {
            return m_connectorConfigurationStorage.GetGlobalResolutionState();
         }
      }

      internal int PollingIntervalInSeconds
      {
         get
         {
            return m_pollingFrequencyInSeconds;
         }
      }

      /// <summary>
      /// Reruns all three loads on this same object, replacing the storage, interval and exclusion
      /// list in place.
      /// </summary>
      internal void Reload()
      {
         LoadConnectorConfiguration();
      }

      internal bool IsConfigReloadRequired()
      {
         bool reloadConfigureation = false;
         try
         {
            DateTime currentConfigDateTime = new FileInfo(Common.GetConfigurationFilePath()).LastWriteTime;
            // Only a strictly newer time triggers a reload; errors such as a missing path setting
            // are swallowed and mean no reload.
            reloadConfigureation = (DateTime.Compare(currentConfigDateTime, m_latestConfigDateTime) > 0); 
         }
         catch (Exception)
         {
         }
         return reloadConfigureation;
      }

      private void LoadExcludedResolutionStates()
      {
         m_excludedResolutionStates = new List<byte>();
         string excludedResolutionStatesString;
         Char[] resolutionStateSeparator = {','};

         excludedResolutionStatesString = ConfigurationManager.AppSettings["ExcludedResolutionStates"];
         if (excludedResolutionStatesString != null && excludedResolutionStatesString.Length > 0)
         {
            // Example: "1, 255" gives the list 1 and 255, since Convert.ToByte accepts surrounding
            // spaces; an empty entry such as in "1,,2" throws FormatException, and a value above
            // 255 throws OverflowException.
            foreach (string resolutionState in excludedResolutionStatesString.Split(resolutionStateSeparator))
            {
               m_excludedResolutionStates.Add(Convert.ToByte(resolutionState));
            }
         }
      }

      internal bool AreAlertsWithCurrentResolutionStateExcludedFromProcessing(byte resolutionState)
      {
         bool retVal = false;

         // Linear scan, returning true at the first match.
         foreach (byte resolutionStateValue in m_excludedResolutionStates)
         {
            if (resolutionStateValue == resolutionState)
            {
               retVal = true;
               break;
            }
         }

         return retVal;
      }

      internal List<byte> ExcludedResolutionStates
      {
         get 
         {
            // Returns the live list, so changes a caller makes affect the exclusion check.
            return m_excludedResolutionStates;
         }
      }
   }
}
