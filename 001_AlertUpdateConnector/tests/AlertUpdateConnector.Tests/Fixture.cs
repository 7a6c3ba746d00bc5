/*
 * Test helpers shared by every test class. They lay out the management group file, build alert and
 * connector elements, write the connector settings through the program's own storage, read back
 * logged event ids and poll for conditions. Parallel test runs are turned off for the assembly
 * because NewFolder changes the process's current directory and an environment variable, which
 * every test sees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Common;
using ConnectorConfiguration;
using Microsoft.EnterpriseManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlertUpdateConnector.Tests
{
    // A small management group file and settings per test, in a folder of its own that becomes the
    // current directory, with its own event log folder.
    internal static class Fixture
    {
        internal static readonly Guid ComputerClass = Guid.NewGuid(), GroupClass = Guid.NewGuid(), DiskClass = Guid.NewGuid();
        internal static readonly Guid Rule = Guid.NewGuid(), OtherRule = Guid.NewGuid();
        /// <summary>
        /// The Host attributes in NewFolder chain WebVolume to WebDisk to Web01, and DbDisk to
        /// Db01. WebGroup lists only Web01 as a member.
        /// </summary>
        internal static readonly Guid Web01 = Guid.NewGuid(), Db01 = Guid.NewGuid(), WebDisk = Guid.NewGuid(), WebVolume = Guid.NewGuid(), DbDisk = Guid.NewGuid();
        internal static readonly Guid WebGroup = Guid.NewGuid();
        /// <summary>
        /// Fixed rather than new: the connector that CreateConnector stores must carry this Id, as
        /// ConnectorSetupTests checks.
        /// </summary>
        internal static readonly Guid ConnectorId = new Guid("B7A64DEB-F7FF-440e-BC30-D08D340DFE8D");

        internal static void NewFolder(params object[] content)
        {
            // A new folder per call means each test starts with no settings file and no event log
            // files. The folders aren't deleted afterwards.
            string folder = Path.Combine(Path.GetTempPath(), "auc-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
            // Points Mono's local event log at files under the test folder, where Events reads
            // them back.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(folder, "events"));
            // The current user is listed as administrator; one service test removes that element
            // to see the service refuse to run. Extra content from the caller is appended after
            // the fixed objects.
            XElement group = new XElement("ManagementGroup", new XAttribute("Name", "Test"),
                new XElement("Administrator", new XAttribute("Name", Environment.UserName)),
                new XElement("ManagementPack", new XAttribute("Id", Guid.NewGuid()), new XAttribute("Name", "Test.Pack"),
                    Element("Class", ComputerClass, new XAttribute("System", "WindowsComputer")),
                    Element("Class", GroupClass, new XAttribute("System", "Group")),
                    Element("Class", DiskClass),
                    Element("Rule", Rule, new XAttribute("Target", DiskClass)),
                    Element("Rule", OtherRule, new XAttribute("Target", DiskClass))),
                Element("Object", Web01, new XAttribute("Class", ComputerClass)),
                Element("Object", Db01, new XAttribute("Class", ComputerClass)),
                Element("Object", WebDisk, new XAttribute("Class", DiskClass), new XAttribute("Host", Web01)),
                Element("Object", WebVolume, new XAttribute("Class", DiskClass), new XAttribute("Host", WebDisk)),
                Element("Object", DbDisk, new XAttribute("Class", DiskClass), new XAttribute("Host", Db01)),
                Element("Object", WebGroup, new XAttribute("Class", GroupClass), new XElement("Member", new XAttribute("Id", Web01))),
                content);
            group.Save("localhost.xml");
        }

        internal static XElement Element(string name, Guid id, params object[] content)
        {
            // Each name is the element name plus the Id, for example Class followed by the Guid,
            // so every name is unique.
            return new XElement(name, new XAttribute("Id", id), new XAttribute("Name", name + id), content);
        }

        internal static XElement Alert(Guid id, Guid rule, Guid monitoringObject, int resolutionState, bool forwarded = true)
        {
            // When forwarded is false, XElement skips the null content, so the alert has no
            // ConnectorId and isn't forwarded to the connector.
            return new XElement("Alert", new XAttribute("Id", id), new XAttribute("MonitoringRuleId", rule),
                new XAttribute("MonitoringObjectId", monitoringObject), new XAttribute("ResolutionState", resolutionState),
                forwarded ? new XAttribute("ConnectorId", ConnectorId) : null);
        }

        internal static XElement Connector(bool initialized)
        {
            return new XElement("Connector", new XAttribute("Id", ConnectorId), new XAttribute("Initialized", initialized));
        }

        internal static XElement Root()
        {
            return XElement.Load("localhost.xml");
        }

        internal static XElement StoredAlert(Guid id)
        {
            return Root().Elements("Alert").Single(a => (Guid)a.Attribute("Id") == id);
        }

        // Writes ConnectorConfig.xml through the program's own storage: a source per rule Id.
        internal static void Configure(Dictionary<Guid, PropertyToModify[]> sources)
        {
            ManagementGroup managementGroup = new ManagementGroup("localhost");
            ConnectorConfigurationStorage storage = new ConnectorConfigurationStorage();
            foreach (KeyValuePair<Guid, PropertyToModify[]> source in sources)
            {
                // Each key must be the Id of a rule in the file. Each key becomes one alert source
                // holding the given properties.
                storage.AddAlertSource(new AlertSource(source.Value.ToList(), managementGroup.GetMonitoringRule(source.Key)));
            }
            storage.SaveToFile("ConnectorConfig.xml");
        }

        internal static List<int> Events()
        {
            string folder = Path.Combine("events", "Application");
            if (!Directory.Exists(folder))
            {
                return new List<int>();
            }
            // Log files are ordered by the number in their name, so 10.log comes after 9.log,
            // where plain text order would put it first. The 12 characters skipped are the length
            // of "InstanceID: ".
            return Directory.GetFiles(folder, "*.log").OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f)))
                .SelectMany(File.ReadAllLines).Where(l => l.StartsWith("InstanceID: "))
                .Select(l => int.Parse(l.Substring(12))).ToList();
        }

        internal static void WaitFor(Func<bool> condition)
        {
            // Polls up to 1000 times, 50 ms apart, about 50 seconds in all. It then asserts once
            // more, so a condition that never holds fails the test.
            for (int i = 0; i < 1000 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        internal static bool Processed(Guid alertId)
        {
            // An alert counts as processed once it has a Comment. A file that can't be read, or an
            // alert not yet there, yields false, so WaitFor keeps polling.
            try
            {
                return StoredAlert(alertId).Element("Comment") != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
