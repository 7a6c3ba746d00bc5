/*
 * Checks the connector setup commands of Common against a fresh management group file per test.
 * Creating the connector a second time must change nothing, and removal must delete only this
 * connector's subscriptions before the connector itself. Each command's console output is captured
 * to check its message, and localhost.xml is read back to check what was stored.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace AlertUpdateConnector.Tests
{
    public class ConnectorSetupTests
    {
        /// <summary>
        /// Output goes to a StringWriter while the command runs. The finally puts the real console
        /// back even when the command throws, so later tests still print normally.
        /// </summary>
        private static string RunCommand(Action command)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                command();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void CreateConnectorSetsUpAnInitializedConnectorOnce()
        {
            Fixture.NewFolder();

            Assert.Contains("Connector installed successfully.", RunCommand(Common.CreateConnector));
            XElement connector = Fixture.Root().Elements("Connector").Single();
            Assert.Equal(Fixture.ConnectorId, (Guid)connector.Attribute("Id"));
            Assert.True((bool)connector.Attribute("Initialized"));

            // The file text is compared whole, so any change made by the second call fails the
            // test.
            string before = File.ReadAllText("localhost.xml");
            Assert.Contains("already set up", RunCommand(Common.CreateConnector));
            Assert.Equal(before, File.ReadAllText("localhost.xml"));
        }

        [Fact]
        public void RemoveConnectorDeletesOnlyItsOwnSubscriptionsThenTheConnector()
        {
            Guid otherConnector = Guid.NewGuid();
            Fixture.NewFolder(Fixture.Connector(true),
                new XElement("Subscription", new XAttribute("Id", Guid.NewGuid()), new XAttribute("ConnectorId", Fixture.ConnectorId)),
                new XElement("Subscription", new XAttribute("Id", Guid.NewGuid()), new XAttribute("ConnectorId", otherConnector)));

            Assert.Contains("Connector removed successfully.", RunCommand(Common.RemoveConnector));
            XElement root = Fixture.Root();
            Assert.Empty(root.Elements("Connector"));
            Assert.Equal(otherConnector, (Guid)root.Elements("Subscription").Single().Attribute("ConnectorId"));

            // With the connector gone, a second removal reports failure instead of succeeding
            // again.
            Assert.StartsWith("Failed to remove connector. ", RunCommand(Common.RemoveConnector));
        }
    }
}
