/*
 * End-to-end tests of Service run in the test process. Each starts it on a prepared folder, polls
 * until alerts carry the processing comment, stops it, then checks the stored alerts and the
 * logged event ids. They cover a full round, a reloaded settings file, a lost and returned server,
 * and the failures that stop the service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Common;
using ConnectorConfiguration;
using Xunit;

namespace AlertUpdateConnector.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Each test builds its own folder, so reusing these Ids across tests can't mix their
        /// alerts.
        /// </summary>
        private static readonly Guid First = Guid.NewGuid(), Second = Guid.NewGuid();

        private static void ConfigureCustomField1(string value)
        {
            Fixture.Configure(new Dictionary<Guid, PropertyToModify[]>
            {
                { Fixture.Rule, new[] { new PropertyToModify("CustomField1", value, "") } }
            });
        }

        /// <summary>
        /// Appends an alert on Fixture.Rule and WebDisk to the file, as if it were forwarded while
        /// the service runs.
        /// </summary>
        private static void Forward(Guid alertId)
        {
            XElement root = Fixture.Root();
            root.Add(Fixture.Alert(alertId, Fixture.Rule, Fixture.WebDisk, 0));
            root.Save("localhost.xml");
        }

        [Fact]
        public void EachRoundProcessesAllForwardedAlertsUntilStopped()
        {
            // 150 alerts, all of which must be done when Stop returns, even though WaitFor only
            // waits for the first.
            List<Guid> batch = Enumerable.Range(0, 150).Select(i => Guid.NewGuid()).ToList();
            // Besides the batch there are four alerts: one already at resolution state 254, one on
            // OtherRule whose source sets ResolutionState to 7, one on a rule with no source, and
            // one not forwarded to the connector.
            Guid excluded = Guid.NewGuid(), resolved = Guid.NewGuid(), unconfigured = Guid.NewGuid(), notForwarded = Guid.NewGuid();
            Fixture.NewFolder(batch.Select(id => Fixture.Alert(id, Fixture.Rule, Fixture.WebDisk, 0)),
                Fixture.Alert(excluded, Fixture.Rule, Fixture.WebDisk, 254),
                Fixture.Alert(resolved, Fixture.OtherRule, Fixture.WebDisk, 0),
                Fixture.Alert(unconfigured, Guid.NewGuid(), Fixture.WebDisk, 0),
                Fixture.Alert(notForwarded, Fixture.Rule, Fixture.WebDisk, 0, false));
            Fixture.Configure(new Dictionary<Guid, PropertyToModify[]>
            {
                { Fixture.Rule, new[] { new PropertyToModify("CustomField1", "disk", "") } },
                { Fixture.OtherRule, new[] { new PropertyToModify("ResolutionState", "7", "") } }
            });

            Service service = new Service();
            service.Start();
            Fixture.WaitFor(() => Fixture.Processed(batch[0]));
            // The round in progress finishes all its batches; no later round starts.
            service.Stop();

            XElement root = Fixture.Root();
            Assert.True((bool)root.Element("Connector").Attribute("Initialized"));
            foreach (Guid id in batch)
            {
                XElement alert = Fixture.StoredAlert(id);
                Assert.Equal("disk", (string)alert.Attribute("CustomField1"));
                // The configured CustomField1 is set, 251 replaces the resolution state, the alert
                // is no longer forwarded, and the comment marks it processed.
                Assert.Equal(251, (int)alert.Attribute("ResolutionState"));
                Assert.Null(alert.Attribute("ConnectorId"));
                Assert.Equal("Alert processed by Alert Update Connector", (string)alert.Element("Comment"));
            }
            // The alert at 254 keeps its state and gets no property, yet is still taken off the
            // connector. OtherRule's 7 takes the place of 251, and an alert with no source still
            // gets 251.
            Assert.Equal(254, (int)Fixture.StoredAlert(excluded).Attribute("ResolutionState"));
            Assert.Null(Fixture.StoredAlert(excluded).Attribute("CustomField1"));
            Assert.Null(Fixture.StoredAlert(excluded).Attribute("ConnectorId"));
            Assert.Equal(7, (int)Fixture.StoredAlert(resolved).Attribute("ResolutionState"));
            Assert.Equal(251, (int)Fixture.StoredAlert(unconfigured).Attribute("ResolutionState"));
            Assert.False(Fixture.Processed(notForwarded));

            // After Stop, an alert forwarded later stays untouched for 2.5 seconds.
            Forward(Second);
            Thread.Sleep(2500);
            Assert.False(Fixture.Processed(Second));
        }

        [Fact]
        public void ANewerSettingsFileIsReloadedForTheNextRound()
        {
            Fixture.NewFolder(Fixture.Alert(First, Fixture.Rule, Fixture.WebDisk, 0));
            ConfigureCustomField1("old");
            Service service = new Service();
            service.Start();
            Fixture.WaitFor(() => Fixture.Processed(First));

            ConfigureCustomField1("new");
            // The resolution state read from the file is the one saved again.
            File.WriteAllText("ConnectorConfig.xml", File.ReadAllText("ConnectorConfig.xml").Replace("\"251\"", "\"9\""));
            // Loading and saving through the storage class must keep the edited 9, which Second
            // then gets instead of 251.
            new ConnectorConfigurationStorage("ConnectorConfig.xml").SaveToFile("ConnectorConfig.xml");
            // Moves the write time a minute ahead so that this file is newer than the one the
            // first round loaded.
            File.SetLastWriteTime("ConnectorConfig.xml", DateTime.Now.AddMinutes(1));
            Forward(Second);
            Fixture.WaitFor(() => Fixture.Processed(Second));
            service.Stop();

            Assert.Equal("old", (string)Fixture.StoredAlert(First).Attribute("CustomField1"));
            Assert.Equal("new", (string)Fixture.StoredAlert(Second).Attribute("CustomField1"));
            Assert.Equal(9, (int)Fixture.StoredAlert(Second).Attribute("ResolutionState"));
            Assert.Contains(10, Fixture.Events());
        }

        [Fact]
        public void ALostServerIsRetriedUntilItIsBack()
        {
            Fixture.NewFolder(Fixture.Alert(First, Fixture.Rule, Fixture.WebDisk, 0));
            ConfigureCustomField1("value");
            Service service = new Service();
            service.Start();
            Fixture.WaitFor(() => Fixture.Processed(First));

            // The file's content is kept in memory before deleting it, so it can be restored with
            // one more alert.
            XElement root = Fixture.Root();
            File.Delete("localhost.xml");
            // With the file gone the test expects event ids 3 and 5. After the file returns,
            // Second gets processed and 4 is logged.
            Fixture.WaitFor(() => Fixture.Events().Contains(5));
            Assert.Contains(3, Fixture.Events());
            root.Add(Fixture.Alert(Second, Fixture.Rule, Fixture.WebDisk, 0));
            root.Save("localhost.xml");
            Fixture.WaitFor(() => Fixture.Processed(Second));
            service.Stop();

            Assert.Contains(4, Fixture.Events());
        }

        [Fact]
        public void BadSettingsOrAnAccountThatIsNoAdministratorStopTheService()
        {
            Fixture.NewFolder(Fixture.Alert(First, Fixture.Rule, Fixture.WebDisk, 0));
            // Truncated XML as settings: the test expects event 2 and no alert processed.
            File.WriteAllText("ConnectorConfig.xml", "<ConnectorConfig");
            Service service = new Service();
            service.Start();
            Fixture.WaitFor(() => Fixture.Events().Contains(2));
            Thread.Sleep(2500);
            Assert.False(Fixture.Processed(First));
            service.Stop();

            Fixture.NewFolder(Fixture.Alert(First, Fixture.Rule, Fixture.WebDisk, 0));
            ConfigureCustomField1("value");
            XElement root = Fixture.Root();
            // With the current user no longer an administrator, the test expects event 11 and
            // again no processing.
            root.Element("Administrator").Remove();
            root.Save("localhost.xml");
            service = new Service();
            service.Start();
            Fixture.WaitFor(() => Fixture.Events().Contains(11));
            Thread.Sleep(2500);
            Assert.False(Fixture.Processed(First));
            service.Stop();
        }
    }
}
