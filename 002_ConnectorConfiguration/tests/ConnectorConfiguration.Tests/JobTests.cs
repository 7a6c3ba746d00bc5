/*
 * One test per job of the tool, run through the main form's own handlers against the test
 * management group.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common;
using Microsoft.EnterpriseManagement.Configuration;
using Xunit;

namespace ConnectorConfiguration.Tests
{
    public class JobTests : Ui
    {
        /// <summary>
        /// These properties read the form's private fields on every access, so they see a field
        /// that is replaced later, such as the storage after a load.
        /// </summary>
        TreeView Tree { get { return Get<TreeView>(Form, "typeTreeView"); } }
        SortableListView Workflows { get { return Get<SortableListView>(Form, "workflowListView"); } }
        ConnectorConfigurationStorage Storage { get { return Get<ConnectorConfigurationStorage>(Form, "m_configStorage"); } }

        [Fact]
        public void Start_CancelLeavesAnEmptyWindow_ConnectRetriesAWrongNameAndRemembersTheRightOne()
        {
            // Ui writes only test.xml, so the stored name "wrong" cannot be reached and the first
            // connect attempt fails.
            Application.UserAppDataRegistry.SetValue("PreferedRMSName", "wrong");
            Form = new ConnectorConfiguration(new string[0]);
            // At startup the connection dialog is filled from the stored name; Cancel leaves the
            // form unconnected.
            Modal(Form.Show, f => { Assert.Equal("wrong", Get<TextBox>(f, "txtServerName").Text); Press("Cancel")(f); });
            // Changing the grouping without a connection leaves the tree empty and raises no
            // error.
            Call(Form, "groupTargetsByManagementPackToolStripMenuItem_Click");
            Assert.Empty(Tree.Nodes);
            Assert.Equal("Connector Configuration", Form.Text);

            // The first Connect shows the message box, which the second answer (Says) closes. The
            // connection dialog then stays open for a retry with "test".
            Modal(() => Call(Form, "connectToolStripMenuItem_Click"), f =>
            {
                Press("Connect")(f);
                Assert.False(f.IsDisposed);
                Get<TextBox>(f, "txtServerName").Text = "test";
                Press("Connect")(f);
            }, Says("wrong can't be reached"));
            Assert.Equal("Connector Configuration - Test Group", Form.Text);
            // Packs are grouped under their display name, or under their Name when the display
            // name is empty, as with B.Pack.
            Assert.Equal(new[] { "Alpha", "B.Pack" }, Tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(new[] { "Disk", "Group" }, Tree.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text));
            // Only the name that connected is written back to the registry.
            Assert.Equal("test", Application.UserAppDataRegistry.GetValue("PreferedRMSName"));
        }

        /// <summary>
        /// Alert 9 comes from monitor 4 and alert a from rule 5. Both workflows target class 2
        /// (Disk), so the same tree node is selected either time.
        /// </summary>
        [Theory]
        [InlineData('9', '4')]
        [InlineData('a', '5')]
        public void StartWithAnAlertId_SelectsItsTargetAndWorkflow(char alert, char workflow)
        {
            Open(Id(alert).ToString());
            Assert.Equal(Id('2'), ((MonitoringClass)Tree.SelectedNode.Tag).Id);
            Assert.Equal(Id(workflow), ((ManagementPackElement)Workflows.SelectedItems.Cast<ListViewItem>().Single().Tag).Id);
        }

        [Fact]
        public void Browse_FlatOrGroupedTargets_ATargetsWorkflowsSortedByName()
        {
            Open();
            // The form opens grouped by pack, so one click lists the three classes flat.
            Call(Form, "groupTargetsByManagementPackToolStripMenuItem_Click");
            Assert.Equal(new[] { "Database", "Disk", "Group" }, Tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            // After reconnecting, the tree is grouped by pack again (two nodes), even though it
            // was flat before.
            Modal(() => Call(Form, "connectToolStripMenuItem_Click"), Press("Connect"));
            Assert.Equal(2, Tree.Nodes.Count);
            Call(Form, "groupTargetsByManagementPackToolStripMenuItem_Click");
            Assert.Equal(3, Tree.Nodes.Count);
            Call(Form, "groupTargetsByManagementPackToolStripMenuItem_Click");
            // The first child of B.Pack is Disk.
            Tree.SelectedNode = Tree.Nodes[1].Nodes[0];
            // The rule has an empty display name, so its Name is shown. Sorting by that text puts
            // "B.Errors" before "Free space".
            Assert.Equal(new[] { "B.Errors", "Free space" }, Texts(Workflows.Items));
            Assert.Equal(new[] { "Rule", "Monitor" }, Texts(Workflows.Items, 1));
        }

        [Fact]
        public void SpecifyProperties_StoredForEachSelectedWorkflow_CancelKeeps_EmptyListRemoves()
        {
            Open();
            Tree.SelectedNode = Tree.Nodes[1].Nodes[0];
            // Both of Disk's workflows are selected: Items[0] is rule 5 and Items[1] is monitor 4.
            Workflows.Items[0].Selected = Workflows.Items[1].Selected = true;
            // The edit opens the add dialog through the dialog's list, and Add answers it with the
            // group filter checked. Object 8 is the only group object, so it becomes the filter.
            Specify(f => Call(Get<PropertiesListView>(f, "propertiesListView"), "AddProperty"), "OK", Add("Owner", "ops", true));
            Assert.Equal(new[] { Id('4'), Id('5') }, Storage.AlertSources.Keys.OrderBy(k => k));
            Assert.Equal(Id('8').ToString(), Storage.GetAlertSource(Id('4')).PropertiesToModify.Single().GroupIdFilter);
            // Each selected workflow receives its own list object, so an edit to one does not
            // reach the other.
            Assert.NotSame(Storage.GetAlertSource(Id('4')).PropertiesToModify, Storage.GetAlertSource(Id('5')).PropertiesToModify);

            // Only monitor 4 stays selected, and its stored property is shown with the group by
            // display name.
            Workflows.Items[0].Selected = false;
            PropertiesListView shown = Get<PropertiesListView>(Form, "modifiedPropertiesListView");
            Assert.Equal(new[] { "Owner", "ops", "Web Servers" }, Enumerable.Range(0, 3).Select(c => Texts(shown.Items, c).Single()));
            // Cancel keeps source 4. OK with an empty list removes it, while rule 5 keeps its own
            // property.
            Specify(RemoveAll, "Cancel");
            Assert.True(Storage.IsAlertSourcePresent(Id('4')));
            Specify(RemoveAll, "OK");
            Assert.False(Storage.IsAlertSourcePresent(Id('4')));
            Assert.Single(Storage.GetAlertSource(Id('5')).PropertiesToModify);
            Assert.Empty(shown.Items);
        }

        [Fact]
        public void SelectedWorkflows_ShowsEditsAndDeletesConfiguredOnes()
        {
            Open();
            AddSources();
            // The second tab lists the configured sources in the order AddSources stored them.
            // Columns 1 to 3 hold the target, the type and the pack.
            Get<TabControl>(Form, "tabControl").SelectedIndex = 1;
            SortableListView sources = Get<SortableListView>(Form, "alertSourceListView");
            Assert.Equal(new[] { "Free space", "B.Errors" }, Texts(sources.Items));
            Assert.Equal(new[] { "Disk", "Monitor", "B.Pack" }, Enumerable.Range(1, 3).Select(c => Texts(sources.Items, c).First()));
            sources.Items[0].Selected = true;
            PropertiesListView properties = Get<PropertiesListView>(Form, "modifiedPropertiesListView2");
            // Edits made through this view change the stored source directly. The new TicketId is
            // added after Owner, so removing Items[0] leaves only TicketId.
            Modal(() => Call(properties, "AddProperty"), Add("TicketId", "7"));
            properties.Items[0].Selected = true;
            Call(properties, "RemoveProperty");
            Assert.Equal(new[] { "TicketId" }, Storage.GetAlertSource(Id('4')).PropertiesToModify.Select(p => p.Name));
            Assert.Equal(new[] { "TicketId" }, Texts(properties.Items));

            sources.Items[1].Selected = true;
            // Items[0] is still selected, so both sources are selected. "No" keeps both, and "Yes"
            // deletes both from the view and from storage.
            Modal(() => Call(Form, "deleteAlertSource"), Says("Are you sure", "No"));
            Assert.Equal(2, sources.Items.Count);
            Modal(() => Call(Form, "deleteAlertSource"), Says("Are you sure", "Yes"));
            Assert.Empty(sources.Items);
            Assert.Empty(Storage.AlertSources);
        }

        [Fact]
        public void SaveAndLoad_BacksUpTheOldFile_ReadsItBack_ShowsALoadError()
        {
            Open();
            AddSources();
            string path = Path.Combine(Dir, "saved.xml"), broken = Path.Combine(Dir, "broken.xml");
            // Backups left by earlier runs are removed first, so exactly one backup is found after
            // the save.
            Array.ForEach(Directory.GetFiles(Dir, "saved*"), File.Delete);
            File.WriteAllText(path, "old");
            File.WriteAllText(broken, "<ConnectorConfig>");
            // Saving over an existing file first moves the old content to a backup named "saved
            // (...).xml" that contains the year.
            Modal(() => Call(Form, "saveConfigurationToolStripMenuItem_Click"), Pick(path, "Save"), Press("OK"));
            string backup = Directory.GetFiles(Dir, "saved (*).xml").Single();
            Assert.Equal("old", File.ReadAllText(backup));
            Assert.Contains(DateTime.Now.ToString("yyyy"), backup);

            // A saved value is changed to 9, so the later save shows whether the loaded value was
            // kept or reset.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"251\"", "\"9\""));
            Modal(() => Call(Form, "loadConfigurationToolStripMenuItem_Click"), Pick(path, "Open"));
            ConnectorConfigurationStorage loaded = Storage;
            Assert.Equal(new[] { Id('4'), Id('5') }, loaded.AlertSources.Keys);
            Assert.Equal(2, Get<SortableListView>(Form, "alertSourceListView").Items.Count);
            // Saved again within the same minute: a second backup, and the loaded resolution state kept.
            Modal(() => Call(Form, "saveConfigurationToolStripMenuItem_Click"), Pick(path, "Save"), Press("OK"));
            Assert.Equal(2, Directory.GetFiles(Dir, "saved (*).xml").Length);
            Assert.Contains("GlobalResolutionState=\"9\"", File.ReadAllText(path));
            // The truncated file fails to parse. The error is shown, and the storage loaded before
            // stays in place.
            Modal(() => Call(Form, "loadConfigurationToolStripMenuItem_Click"), Pick(broken, "Open"), Says("Unexpected end of file"));
            Assert.Same(loaded, Storage);
        }

        [Fact]
        public void Exit_ClosesTheWindow()
        {
            Open();
            Call(Form, "exitToolStripMenuItem_Click");
            // Lets the pending close be processed so that the form is disposed before the check.
            Application.DoEvents();
            Assert.True(Form.IsDisposed);
        }

        /// <summary>
        /// The first answer goes to the specify dialog: it runs the edit, then presses the button.
        /// The "more" answers go to dialogs that the edit opens, in order.
        /// </summary>
        void Specify(Action<Form> edit, string button, params Action<Form>[] more)
        {
            Modal(() => Call(Form, "specifyPropertiesToModify"), new Action<Form>[] { f => { edit(f); Press(button)(f); } }.Concat(more).ToArray());
        }

        static void RemoveAll(Form dialog)
        {
            PropertiesListView properties = Get<PropertiesListView>(dialog, "propertiesListView");
            // The items are copied to a list before they are selected, and then one RemoveProperty
            // call drops them all.
            properties.Items.Cast<ListViewItem>().ToList().ForEach(i => i.Selected = true);
            Call(properties, "RemoveProperty");
        }

        /// <summary>
        /// Adds monitor 4 and rule 5 to storage directly, without using the dialogs, each with its
        /// own Owner property and no group filter.
        /// </summary>
        void AddSources()
        {
            foreach (ManagementPackElement workflow in new ManagementPackElement[] { Get<Dictionary<Guid, ManagementPackMonitor>>(Form, "m_idToMonitorMap")[Id('4')], Get<Dictionary<Guid, MonitoringRule>>(Form, "m_idToRuleMap")[Id('5')] })
            {
                Storage.AddAlertSource(new AlertSource(new List<PropertyToModify> { new PropertyToModify("Owner", "ops", "") }, workflow));
            }
        }
    }
}
