/*
 * Runs the property action by itself over alerts read back through the connector. The tests check
 * that group filters match an object or its hosting computer, that entries apply in order, and
 * which event ids faulty entries log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.ConnectorFramework;
using Microsoft.EnterpriseManagement.Monitoring;
using Xunit;

namespace AlertUpdateConnector.Tests
{
    public class ProcessingActionTests
    {
        // Runs the action over each of the given alerts, forwarded to the connector in the file.
        private static List<ConnectorMonitoringAlert> Process(List<PropertyToModify> properties, params Guid[] monitoringObjects)
        {
            // Every alert gets a new Id, Fixture.Rule and resolution state 0, and is forwarded to
            // the connector.
            Fixture.NewFolder(Fixture.Connector(true), monitoringObjects.Select(o => Fixture.Alert(Guid.NewGuid(), Fixture.Rule, o, 0)));
            ManagementGroup managementGroup = new ManagementGroup("localhost");
            // The position-by-position Owner check below relies on these alerts coming back in the
            // order they were written.
            List<ConnectorMonitoringAlert> alerts = managementGroup.GetConnectorFrameworkAdministration()
                .GetMonitoringConnector(Fixture.ConnectorId).GetMonitoringAlerts(100).ToList();
            AlertPropertiesModificationProcessingAction action = new AlertPropertiesModificationProcessingAction();
            action.Initialize(properties);
            foreach (ConnectorMonitoringAlert alert in alerts)
            {
                action.ProcessAlert(alert, managementGroup, managementGroup.GetMonitoringClass(SystemMonitoringClass.WindowsComputer),
                                    managementGroup.GetMonitoringRelationshipClass(SystemMonitoringRelationshipClass.Hosting));
            }
            return alerts;
        }

        [Fact]
        public void AGroupFilterMatchesTheObjectOrTheComputerThatHostsIt()
        {
            // Expected Owner trace: Web01 is a direct member, and WebVolume climbs WebDisk to
            // Web01, also a member. DbDisk climbs to Db01, and Db01 is itself a computer; neither
            // is in the group. CustomField10 has no filter, so all four alerts get it.
            List<ConnectorMonitoringAlert> alerts = Process(new List<PropertyToModify>
            {
                new PropertyToModify("Owner", "web team", Fixture.WebGroup.ToString()),
                new PropertyToModify("CustomField10", "all", "")
            }, Fixture.Web01, Fixture.WebVolume, Fixture.DbDisk, Fixture.Db01);

            Assert.Equal(new[] { "web team", "web team", null, null }, alerts.Select(a => a.Owner));
            Assert.All(alerts, a => Assert.Equal("all", a.CustomField10));
        }

        [Fact]
        public void PropertiesApplyInOrderAndFaultyOnesAreLoggedAndSkipped()
        {
            Guid unknownObject = Guid.NewGuid();
            // Expected events: Severity logs 7. The filter that isn't a GUID, the unknown Guid and
            // Web01, which exists but isn't a group, each log 8. TicketId ends as 2 and
            // ResolutionState as 9.
            List<PropertyToModify> properties = new List<PropertyToModify>
            {
                new PropertyToModify("TicketId", "1", ""),
                new PropertyToModify("TicketId", "2", ""),
                new PropertyToModify("ResolutionState", "9", ""),
                new PropertyToModify("Severity", "x", ""),
                new PropertyToModify("CustomField1", "x", "not a guid"),
                new PropertyToModify("CustomField2", "x", Guid.NewGuid().ToString()),
                new PropertyToModify("CustomField3", "x", Fixture.Web01.ToString()),
            };
            ConnectorMonitoringAlert alert = Process(properties, Fixture.WebDisk).Single();

            Assert.Equal("2", alert.TicketId);
            Assert.Equal(9, alert.ResolutionState);
            Assert.Null(alert.CustomField1 ?? alert.CustomField2 ?? alert.CustomField3);
            Assert.Equal(new[] { 7, 8, 8, 8 }, Fixture.Events());

            properties.Add(new PropertyToModify("CustomField4", "x", Fixture.WebGroup.ToString()));
            // Skip(7) leaves only the CustomField4 entry. With an unknown object the membership
            // check fails and logs 9, and the new folder starts an empty event log.
            alert = Process(properties.Skip(7).ToList(), unknownObject).Single();
            Assert.Null(alert.CustomField4);
            Assert.Equal(new[] { 9 }, Fixture.Events());
        }
    }
}
