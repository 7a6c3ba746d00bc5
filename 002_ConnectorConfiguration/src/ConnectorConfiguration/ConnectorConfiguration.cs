/*
 * A Windows Forms editor that lets a user choose monitors and rules in a management group and, for
 * each one, a list of properties to modify, kept in a ConnectorConfigurationStorage keyed by
 * workflow id and saved to or loaded from an XML file. Connecting fills four id-keyed maps
 * (classes, monitors, rules, groups), and every later view reads from them. The tree lists target
 * classes, selecting a class fills the workflow list, and a context menu on that list adds,
 * replaces or removes entries in the storage. The second tab rebuilds its list from the storage
 * and resolves names through the same maps. When started with one alert id argument, the form
 * connects on first show and then selects the class and workflow behind that alert.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.Monitoring;
using Microsoft.EnterpriseManagement.Common;
using System.IO;
using Common;
using System.Drawing;

namespace ConnectorConfiguration
{
    public class ConnectorConfiguration : Form
    {
        /// <summary>
        /// Null until the connect dialog returns OK; every loader and the alert lookup call through
        /// it.
        /// </summary>
        private ManagementGroup m_managementGroup;
        /// <summary>
        /// Filled by LoadClasses and used as the source for both tree layouts and for resolving
        /// target names; it holds only classes accessible for authoring.
        /// </summary>
        private Dictionary<Guid, MonitoringClass> m_idToClassMap;
        private Dictionary<Guid, ManagementPackMonitor> m_idToMonitorMap;
        private Dictionary<Guid, MonitoringRule> m_idToRuleMap;
        /// <summary>
        /// Group objects keyed by id, handed to both properties views and to the specify-properties
        /// dialog.
        /// </summary>
        private Dictionary<Guid, PartialMonitoringObject> m_idToGroupMap;
        /// <summary>
        /// Starts empty and is replaced wholesale when a configuration file is loaded; both tabs
        /// read and write this instance.
        /// </summary>
        private ConnectorConfigurationStorage m_configStorage;
        private System.Windows.Forms.ContextMenuStrip m_specifyPropertiesMenuStrip;
        private System.Windows.Forms.ContextMenuStrip m_deleteAlertSourceMenuStrip;
        /// <summary>
        /// Holds a value only when the program got exactly one argument that parses as a Guid; it
        /// decides whether the Shown handler navigates to an alert source.
        /// </summary>
        private System.Nullable<Guid> m_alertId;

        /// <summary>
        /// The fields from here down are created and laid out in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.TreeView typeTreeView;
        private System.Windows.Forms.SplitContainer workflowsSplitContainer;
        private Common.SortableListView workflowListView;
        private System.Windows.Forms.ColumnHeader workflowNameColumn;
        private System.Windows.Forms.ColumnHeader managementPackColumn;
        private System.Windows.Forms.ColumnHeader descriptionColumn;
        private System.Windows.Forms.ColumnHeader workflowTypeColumn;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private PropertiesListView modifiedPropertiesListView;
        private System.Windows.Forms.ToolStripMenuItem saveConfigurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadConfigurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupTargetsByManagementPackToolStripMenuItem;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage availableTypesTabPage;
        private System.Windows.Forms.TabPage SelectedWorkflowsTabPage;
        private System.Windows.Forms.SplitContainer selectedWorkflowsSplitContainer;
        private Common.SortableListView alertSourceListView;
        private PropertiesListView modifiedPropertiesListView2;
        private System.Windows.Forms.ColumnHeader workflowNameColumnHeader;
        private System.Windows.Forms.ColumnHeader workflowTargetColumnHeader;
        private System.Windows.Forms.ColumnHeader typeColumnHeader;
        private System.Windows.Forms.ColumnHeader mpNameColumn;
        private System.Windows.Forms.ColumnHeader userNameColum;

        public ConnectorConfiguration(string[] args)
        {
            // The controls must exist before the handlers below are attached to them.
            InitializeComponent();
            workflowListView.MouseClick += new MouseEventHandler(workflowListView_MouseClick);
            alertSourceListView.MouseClick += new MouseEventHandler(alertSourceListView_MouseClick);
            Shown += new EventHandler(ConnectorConfiguration_Shown);
            m_configStorage = new ConnectorConfigurationStorage();
            // The menus are built before any click can reach the mouse handlers that show them.
            CreateContextMenu();
            SaveAlertGuid(args);
        }

        /// <summary>
        /// A single argument that is not a valid Guid makes the Guid constructor throw; the empty
        /// catch leaves m_alertId at its default of null, so the program opens without navigating.
        /// Zero or several arguments also give null.
        /// </summary>
        private void SaveAlertGuid(string[] args)
        {
            try
            {
                if (args.Length == 1)
                {
                    m_alertId = new Guid(args[0]);
                }
                else
                {
                    m_alertId = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The connect dialog opens as soon as the form first appears, so the maps are filled
        /// before any navigation to the alert's workflow is tried.
        /// </summary>
        private void ConnectorConfiguration_Shown(object sender, EventArgs e)
        {
            connectToolStripMenuItem_Click(this, null);

            if (m_alertId != null)
            {
                NavigateToCorrectWorkflowInUI();
            }
        }

        /// <summary>
        /// Any failure along the way, including a cancelled connect dialog that leaves
        /// m_managementGroup null, ends in one message box rather than stopping the program.
        /// </summary>
        private void NavigateToCorrectWorkflowInUI()
        {
            try
            {
                ManagementPackElement workflow;
                MonitoringClass monitoringClass;

                if (!RetrieveWorkflowFromAlertId(out workflow, out monitoringClass))
                    return;
                // Selecting the tree node raises AfterSelect, which fills the workflow list for
                // that class, so this must run before the workflow item is looked up.
                SelectTreeNodeForMonitoringClass(monitoringClass);
                SelectWorkflowThatGeneratedTheAlert(workflow);
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Failed to navigate to alert source {0}", e.Message));
            }
        }

        /// <summary>
        /// With no matching item, the list still receives focus but nothing is selected or
        /// scrolled.
        /// </summary>
        private void SelectWorkflowThatGeneratedTheAlert(ManagementPackElement workflow)
        {
            var itemToSelect = FindWorkflowItemToSelect(workflow);

            if (itemToSelect != null)
            {
                itemToSelect.Selected = true;
            }

            // Focus moves to the list so the selected row shows as the active selection.
            workflowListView.Select();
            if (itemToSelect != null)
            {
                // Scrolls the list so the selected row is visible even in a long list.
                workflowListView.EnsureVisible(itemToSelect.Index);
            }
        }

        /// <summary>
        /// A class not found in the tree yields null, which leaves no node selected.
        /// </summary>
        private void SelectTreeNodeForMonitoringClass(MonitoringClass monitoringClass)
        {
            TreeNode nodeToSelect = FindMonitoringClassTreeNode(monitoringClass);
            typeTreeView.SelectedNode = nodeToSelect;
            typeTreeView.Select();
        }

        /// <summary>
        /// The alert's MonitoringRuleId is first looked up as a rule; an ObjectNotFoundException
        /// means it may name a monitor, so the monitor lookup is tried next. When both lookups
        /// fail, workflow stays null and the method returns false. A target class missing from
        /// m_idToClassMap throws KeyNotFoundException, which is not caught here and reaches the
        /// caller's message box.
        /// </summary>
        private bool RetrieveWorkflowFromAlertId(out ManagementPackElement workflow, out MonitoringClass monitoringClass)
        {
            workflow = null;
            monitoringClass = null;
            MonitoringAlert monitoringAlert = m_managementGroup.GetMonitoringAlert(m_alertId.Value);
            try
            {
                workflow = m_managementGroup.GetMonitoringRule(monitoringAlert.MonitoringRuleId);
                monitoringClass = m_idToClassMap[((MonitoringRule)workflow).Target.Id];
            }
            catch (ObjectNotFoundException)
            {
                try
                {
                    workflow = m_managementGroup.GetMonitor(monitoringAlert.MonitoringRuleId);
                    monitoringClass = m_idToClassMap[((ManagementPackMonitor)workflow).Target.Id];
                }
                catch (ObjectNotFoundException)
                {
                }
            }

            return workflow != null;
        }

        /// <summary>
        /// Compares by Id because the tags hold elements loaded separately from the ones the alert
        /// lookup returns; yields null when the workflow is not in the current list.
        /// </summary>
        private ListViewItem FindWorkflowItemToSelect(ManagementPackElement workflow)
        {
            foreach (ListViewItem item in workflowListView.Items)
            {
                ManagementPackElement workflowCandidate = (ManagementPackElement)item.Tag;
                if (workflowCandidate.Id == workflow.Id)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Covers both tree layouts: in the flat layout the top-level nodes carry classes, and in
        /// the grouped layout they carry management packs with class nodes one level below. No
        /// deeper level is searched.
        /// </summary>
        private TreeNode FindMonitoringClassTreeNode(MonitoringClass monitoringClass)
        {
            foreach (TreeNode node in typeTreeView.Nodes)
            {
                if (node.Tag is MonitoringClass)
                {
                    MonitoringClass monitoringClassCandidate = (MonitoringClass)node.Tag;
                    if (monitoringClassCandidate.Id != monitoringClass.Id)
                    {
                        continue;
                    }

                    return node;
                }

                foreach (TreeNode childNode in node.Nodes)
                {
                    MonitoringClass childMonitoringClass = (MonitoringClass)childNode.Tag;
                    if (childMonitoringClass.Id == monitoringClass.Id)
                    {
                        return childNode;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The delete menu appears only for a right click with at least one alert source selected.
        /// </summary>
        private void alertSourceListView_MouseClick(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Right) && alertSourceListView.SelectedItems.Count > 0)
            {
                m_deleteAlertSourceMenuStrip.Show(alertSourceListView, e.Location);
            }
        }

        /// <summary>
        /// The menu is offered only when something is selected, so its handler always has at least
        /// one item to work on.
        /// </summary>
        private void workflowListView_MouseClick(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Right) && (workflowListView.SelectedItems.Count > 0))
            {
                m_specifyPropertiesMenuStrip.Show(workflowListView, e.Location);
            }
        }

        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Common.ConnectionDialog dialog = new Common.ConnectionDialog();
            // The last server connected to is remembered in the per-user registry and offered as
            // the default.
            dialog.PreferedRMSName = (string)Application.UserAppDataRegistry.GetValue("PreferedRMSName", "");
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                m_managementGroup = dialog.ManagementGroup;
                // Stored only after a successful connection, so a cancelled dialog leaves the
                // previous value in place.
                Application.UserAppDataRegistry.SetValue("PreferedRMSName", m_managementGroup.ConnectionSettings.ServerName);
                this.Cursor = Cursors.WaitCursor;
                // Classes are loaded before the tree is built because PopulateTree reads
                // m_idToClassMap; rules and monitors must exist before a class is selected.
                LoadClasses();
                LoadMonitors();
                LoadRules();
                LoadGroups();
                modifiedPropertiesListView2.SpecifyMonitoringObjectGroups(m_idToGroupMap);
                modifiedPropertiesListView.SpecifyMonitoringObjectGroups(m_idToGroupMap);
                // Each connection rebuilds the tree in the grouped layout, so the menu check is
                // reset to match it.
                PopulateTree(TypesTreeFormat.GroupByManagementPack);
                groupTargetsByManagementPackToolStripMenuItem.Checked = true;
                this.Cursor = Cursors.Default;
                // Loading a configuration stays disabled until now because its list resolves names
                // through the maps filled above.
                loadConfigurationToolStripMenuItem.Enabled = true;
                this.Text = string.Format("{0} - {1}", "Connector Configuration", m_managementGroup.Name);
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated id, so these loaders rely on the management group
        /// returning each object once.
        /// </summary>
        private void LoadGroups()
        {
            MonitoringClass groupClass = m_managementGroup.GetMonitoringClass(SystemMonitoringClass.Group);
            ReadOnlyCollection<PartialMonitoringObject> groupcCollection = m_managementGroup.GetPartialMonitoringObjects(groupClass);
            m_idToGroupMap = new Dictionary<Guid, PartialMonitoringObject>(groupcCollection.Count);
            foreach (PartialMonitoringObject group in groupcCollection)
            {
                m_idToGroupMap.Add(group.Id, group);
            }
        }

        private void LoadRules()
        {
            ReadOnlyCollection<MonitoringRule> rules = m_managementGroup.GetMonitoringRules();
            m_idToRuleMap = new Dictionary<Guid, MonitoringRule>(rules.Count);
            foreach (MonitoringRule rule in rules)
            {
                m_idToRuleMap.Add(rule.Id, rule);
            }
        }

        private void LoadMonitors()
        {
            ReadOnlyCollection<ManagementPackMonitor> monitors = m_managementGroup.GetMonitors();
            m_idToMonitorMap = new Dictionary<Guid, ManagementPackMonitor>(monitors.Count);
            foreach (ManagementPackMonitor monitor in monitors)
            {
                m_idToMonitorMap.Add(monitor.Id, monitor);
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Clearing the tree removes any selection, so the workflow list is emptied too. Grouped
        /// layout: classes are bucketed by the pack each belongs to, then one root node per pack
        /// gets one child per class. Flat layout: one top-level node per class, with its pack name
        /// as the tooltip. Sort() orders the nodes alphabetically by text.
        /// </summary>
        private void PopulateTree(TypesTreeFormat treeFormat)
        {
            typeTreeView.BeginUpdate();
            typeTreeView.Nodes.Clear();
            workflowListView.Items.Clear();
            if (treeFormat == TypesTreeFormat.GroupByManagementPack)
            {
                Dictionary<ManagementPack, List<MonitoringClass>> managmentPackToMonitoringClasses = new Dictionary<ManagementPack, List<MonitoringClass>>();
                foreach (MonitoringClass monitoringClass in m_idToClassMap.Values)
                {
                    ManagementPack mp = monitoringClass.GetManagementPack();
                    if (!managmentPackToMonitoringClasses.ContainsKey(mp))
                    {
                        managmentPackToMonitoringClasses.Add(mp, new List<MonitoringClass>());
                    }
                    managmentPackToMonitoringClasses[mp].Add(monitoringClass);
                }
                foreach (ManagementPack managementPack in managmentPackToMonitoringClasses.Keys)
                {
                    TreeNode MProotNode = new TreeNode();
                    MProotNode.Text = Utilities.GetBestManagementPackName(managementPack);
                    MProotNode.Tag = managementPack;
                    typeTreeView.Nodes.Add(MProotNode);
                    foreach (MonitoringClass monitoringClass in managmentPackToMonitoringClasses[managementPack])
                    {
                        TreeNode monitoringClassNode = new TreeNode();
                        monitoringClassNode.Text = Utilities.GetBestMPElementName(monitoringClass);
                        monitoringClassNode.Tag = monitoringClass;
                        MProotNode.Nodes.Add(monitoringClassNode);
                    }
                }
            }
            else if (treeFormat == TypesTreeFormat.Flat)
            {
                foreach (MonitoringClass monitoringClass in m_idToClassMap.Values)
                {
                    TreeNode node = new TreeNode();
                    string text = Utilities.GetBestMPElementName(monitoringClass);
                    string toolTipText = Utilities.GetBestManagementPackName(monitoringClass.GetManagementPack());
                    node.Text = text;
                    node.Tag = monitoringClass;
                    node.ToolTipText = toolTipText;
                    typeTreeView.Nodes.Add(node);
                }
                typeTreeView.EndUpdate();
                typeTreeView.Sort();
            }

            typeTreeView.EndUpdate();
            typeTreeView.Sort();
        }

        /// <summary>
        /// Only one instance of each menu exists; the mouse handlers reuse them at the click
        /// position.
        /// </summary>
        private void CreateContextMenu()
        {
            m_specifyPropertiesMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            m_deleteAlertSourceMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            m_specifyPropertiesMenuStrip.Items.Add("Specify properties to modify", null, specifyPropertiesToModify);
            m_deleteAlertSourceMenuStrip.Items.Add("Delete", null, deleteAlertSource);
        }

        /// <summary>
        /// The dialog is prefilled only when exactly one workflow is selected and it already has an
        /// entry; with several selected, it opens empty. On OK, each selected workflow's entry is
        /// removed and re-added with its own copy of the dialog's list. An empty list removes the
        /// entry and adds nothing, so clearing every property drops the workflow from the
        /// configuration. For example, with two workflows selected and three properties chosen,
        /// both get a fresh three-item entry, replacing whatever they had.
        /// </summary>
        private void specifyPropertiesToModify(object sender, EventArgs e)
        {
            List<PropertyToModify> properties = null;
            if (workflowListView.SelectedItems.Count == 1)
            {
                if (m_configStorage.IsAlertSourcePresent(((ManagementPackElement)workflowListView.SelectedItems[0].Tag).Id))
                {
                    properties = m_configStorage.GetAlertSource(((ManagementPackElement)workflowListView.SelectedItems[0].Tag).Id).PropertiesToModify;
                }
            }

            SpecifyPropertiesDialog dialog = new SpecifyPropertiesDialog(m_idToGroupMap, properties);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                foreach (ListViewItem item in workflowListView.SelectedItems)
                {
                    ManagementPackElement workflow = (ManagementPackElement)item.Tag;
                    if (m_configStorage.IsAlertSourcePresent(workflow.Id))
                    {
                        m_configStorage.RemoveAlertSource(workflow.Id);
                    }
                    if (dialog.Properties.Count != 0)
                    {
                        AlertSource source = new AlertSource(new List<PropertyToModify>(dialog.Properties), workflow);
                        m_configStorage.AddAlertSource(source);
                    }
                }
                // Calling the selection handler directly refreshes the lower pane with the
                // properties just stored.
                workflowListView_SelectedIndexChanged(this, null);
            }
        }

        /// <summary>
        /// Nothing changes unless the user answers Yes; each confirmed item leaves both the storage
        /// and the list.
        /// </summary>
        private void deleteAlertSource(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("Are you sure you want to delete the selected alert sources from the connector configuration?", "Delete alert sources", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                foreach (ListViewItem item in alertSourceListView.SelectedItems)
                {
                    AlertSource selectedAlertSource = (AlertSource)item.Tag;
                    m_configStorage.RemoveAlertSource(selectedAlertSource.Id);
                    alertSourceListView.Items.Remove(item);
                }
            }
        }

        /// <summary>
        /// Only classes accessible for authoring are loaded, so workflows targeting other classes
        /// cannot be reached through the tree.
        /// </summary>
        private void LoadClasses()
        {
            m_idToClassMap = new Dictionary<Guid, MonitoringClass>();
            ReadOnlyCollection<MonitoringClass> monitoringClasses = m_managementGroup.GetMonitoringClassesAccessibleForAuthoring();
            foreach (MonitoringClass monitoringClass in monitoringClasses)
            {
                m_idToClassMap.Add(monitoringClass.Id, monitoringClass);
            }
        }

        private void typeTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            workflowListView.Items.Clear();
            // Management pack nodes in the grouped layout have no workflows of their own, so the
            // list stays empty.
            if (e.Node.Tag is ManagementPack)
            {
                return;
            }
            this.Cursor = Cursors.WaitCursor;
            MonitoringClass monitoringClass = (MonitoringClass)e.Node.Tag;

            List<ManagementPackElement> workflows = GetApplicableWorkflows(monitoringClass);
            AddWorkflowsToListView(workflows);

            this.Cursor = Cursors.Default;
            // Sorts by the first column, the workflow name.
            workflowListView.SortByColumn(0);
            AdjustColumnSizes();
        }

        private void AdjustColumnSizes()
        {
            foreach (ColumnHeader c in workflowListView.Columns)
            {
                // HeaderSize sizes each column from its header text.
                c.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
            }
        }

        /// <summary>
        /// Sub-items are added in the order of the list's columns: name, workflow type, management
        /// pack, description. The element goes into Tag because the context menu and selection
        /// handlers cast it back to read its Id.
        /// </summary>
        private void AddWorkflowsToListView(List<ManagementPackElement> workflows)
        {
            foreach (ManagementPackElement workflowElement in workflows)
            {
                ListViewItem node = new ListViewItem();
                node.Text = Utilities.GetBestMPElementName(workflowElement);
                if (workflowElement is ManagementPackRule)
                {
                    node.SubItems.Add("Rule");
                }
                else
                {
                    node.SubItems.Add("Monitor");
                }
                node.SubItems.Add(Utilities.GetBestManagementPackName(workflowElement.GetManagementPack()));
                node.SubItems.Add(workflowElement.Description);
                node.Tag = workflowElement;
                workflowListView.Items.Add(node);
            }
            workflowListView.Sort();
        }

        /// <summary>
        /// Matches only workflows whose target is exactly this class; a linear scan over every
        /// loaded monitor and then every rule.
        /// </summary>
        private List<ManagementPackElement> GetApplicableWorkflows(MonitoringClass monitoringClass)
        {
            List<ManagementPackElement> workflows = new List<ManagementPackElement>();
            foreach (ManagementPackMonitor monitor in m_idToMonitorMap.Values)
            {
                if (monitor.Target.Id == monitoringClass.Id)
                {
                    workflows.Add(monitor);
                }
            }

            foreach (MonitoringRule rule in m_idToRuleMap.Values)
            {
                if (rule.Target.Id == monitoringClass.Id)
                {
                    workflows.Add(rule);
                }
            }

            return workflows;
        }

        /// <summary>
        /// The lower pane shows properties only when exactly one workflow is selected and it has an
        /// entry in the storage; otherwise it stays empty.
        /// </summary>
        private void workflowListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            modifiedPropertiesListView.Items.Clear();
            if (workflowListView.SelectedItems.Count != 1)
            {
                return;
            }
            Guid workflowId = ((ManagementPackElement)workflowListView.SelectedItems[0].Tag).Id;
            if (!m_configStorage.IsAlertSourcePresent(workflowId))
            {
                return;
            }
            AlertSource alertSource = m_configStorage.GetAlertSource(workflowId);
            modifiedPropertiesListView.AddProperties(alertSource.PropertiesToModify);
        }

        private void saveConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.AddExtension = true;
            dialog.CheckPathExists = true;
            dialog.DefaultExt = "txt";
            dialog.Filter = "XML files (*.xml)|*.xml";
            // The last folder used for saving or loading is kept in the registry, with C:\ as the
            // fallback.
            dialog.InitialDirectory = (string)Application.UserAppDataRegistry.GetValue("AlertUpdateConnectorConfig", "C:\\");

            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // An existing file at the target path is renamed first, so the save never overwrites
            // it.
            BackupPreviousFileIfExists(dialog.FileName);
            m_configStorage.SaveToFile(dialog.FileName);
            // The folder is remembered only after the save has run.
            Application.UserAppDataRegistry.SetValue("AlertUpdateConnectorConfig", Path.GetDirectoryName(dialog.FileName));
        }

        /// <summary>
        /// The old file is renamed to its base name plus the current time in the "f" format, with
        /// colons replaced by hyphens because they are not allowed in file names. For example,
        /// config.xml saved again at 10:30 becomes "config (&lt;date&gt; 10-30).xml"; if that name
        /// already exists, the suffixes " (2)", " (3)" and so on are tried in turn. The backup
        /// always ends in .xml whatever the original extension was.
        /// </summary>
        private void BackupPreviousFileIfExists(string filePath)
        {
            if (File.Exists(filePath))
            {
                string newFileName;
                DateTime currentTime = DateTime.Now;
                string currentTimeString = currentTime.ToLocalTime().ToString("f");
                currentTimeString = currentTimeString.Replace(":", "-");
                newFileName = Path.GetFileNameWithoutExtension(filePath);
                newFileName = Path.Combine(Path.GetDirectoryName(filePath), string.Format(@"{0} ({1}).xml", newFileName, currentTimeString));
                // A second save within the same minute gets the same name, so number it.
                for (int i = 2; File.Exists(newFileName); i++)
                {
                    newFileName = Path.Combine(Path.GetDirectoryName(filePath), string.Format(@"{0} ({1}) ({2}).xml", Path.GetFileNameWithoutExtension(filePath), currentTimeString, i));
                }
                File.Move(filePath, newFileName);
            }
        }

        private void loadConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.AddExtension = true;
            dialog.CheckPathExists = true;
            dialog.DefaultExt = "txt";
            dialog.Filter = "XML files (*.xml)|*.xml";
            dialog.InitialDirectory = (string)Application.UserAppDataRegistry.GetValue("AlertUpdateConnectorConfig", "C:\\");
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            try
            {
                // If reading the file throws, the previous storage stays in place; the new
                // instance replaces it only after it has been built.
                m_configStorage = new ConnectorConfigurationStorage(dialog.FileName);
                PopulateListOfAlertSources();
                // The folder is remembered only when the load and the list refresh both succeeded.
                Application.UserAppDataRegistry.SetValue("AlertUpdateConnectorConfig", Path.GetDirectoryName(dialog.FileName));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void groupTargetsByManagementPackToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // No targets are loaded until a connection is made.
            if (m_idToClassMap == null)
            {
                return;
            }
            // A checked item means the tree is grouped, so a click switches to the flat layout,
            // and the check is flipped afterwards to match.
            if (groupTargetsByManagementPackToolStripMenuItem.Checked)
            {
                PopulateTree(TypesTreeFormat.Flat);
            }
            else
            {
                PopulateTree(TypesTreeFormat.GroupByManagementPack);
            }
            groupTargetsByManagementPackToolStripMenuItem.Checked = !groupTargetsByManagementPackToolStripMenuItem.Checked;
        }

        /// <summary>
        /// The list is rebuilt every time the tab is entered, so entries added on the first tab
        /// appear here.
        /// </summary>
        private void SelectedWorkflowsTabPage_Enter(object sender, EventArgs e)
        {
            PopulateListOfAlertSources();
        }

        /// <summary>
        /// Each stored entry is shown through the map for its type; an entry of any other type
        /// throws and stops the refresh.
        /// </summary>
        private void PopulateListOfAlertSources()
        {
            Dictionary<Guid, AlertSource> idToAlertSourceMap = m_configStorage.AlertSources;
            alertSourceListView.Items.Clear();
            foreach (AlertSource alertSource in idToAlertSourceMap.Values)
            {
                ListViewItem item = new ListViewItem();

                if (alertSource.AlertSourceType == AlertSourceType.Rule)
                {
                    PopulateListViewItem<MonitoringRule>("Rule", m_idToRuleMap, alertSource, item);
                }
                else if (alertSource.AlertSourceType == AlertSourceType.Monitor)
                {
                    PopulateListViewItem<ManagementPackMonitor>("Monitor", m_idToMonitorMap, alertSource, item);
                }
                else
                {
                    throw new ApplicationException("Unknown alert source type");
                }

                alertSourceListView.Items.Add(item);
            }
            alertSourceListView.AdjustColumnSizes();
        }

        /// <summary>
        /// An id that is not in the map, as when the workflow is absent from the connected
        /// management group, shows the raw Guid as its name with empty target and pack columns.
        /// Sub-items follow the list's columns: target, workflow type, management pack, user name.
        /// The AlertSource goes into Tag so deletion and the properties pane can read it back.
        /// </summary>
        private void PopulateListViewItem<MPElementType>(string workflowType, Dictionary<Guid, MPElementType> idToMPElementMap, AlertSource alertSource, ListViewItem item) where MPElementType : ManagementPackElement
        {
            string mgmtPackName = string.Empty;
            string targetName = string.Empty;
            if (idToMPElementMap.ContainsKey(alertSource.Id))
            {
                ManagementPackElement alertsourceElement = idToMPElementMap[alertSource.Id];
                item.Text = Utilities.GetBestMPElementName(alertsourceElement);
                mgmtPackName = Utilities.GetBestManagementPackName(alertsourceElement.GetManagementPack());
                if (alertsourceElement is ManagementPackMonitor)
                {
                    // The target's name is read from m_idToClassMap, so a target class outside
                    // that map throws here.
                    targetName = Utilities.GetBestMPElementName(m_idToClassMap[((ManagementPackMonitor)alertsourceElement).Target.Id]);
                }
                else if (alertsourceElement is MonitoringRule)
                {
                    targetName = Utilities.GetBestMPElementName(m_idToClassMap[((MonitoringRule)alertsourceElement).Target.Id]);
                }
            }
            else
            {
                item.Text = alertSource.Id.ToString();
            }
            item.SubItems.Add(targetName);
            item.SubItems.Add(workflowType);
            item.SubItems.Add(mgmtPackName);
            item.SubItems.Add(alertSource.UserName);
            item.Tag = alertSource;
        }

        /// <summary>
        /// With several rows selected, the pane shows only the first selected entry's properties.
        /// </summary>
        private void alertSourceListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            modifiedPropertiesListView2.Items.Clear();
            if (alertSourceListView.SelectedItems.Count == 0)
            {
                return;
            }

            AlertSource alertSource = (AlertSource)alertSourceListView.SelectedItems[0].Tag;

            modifiedPropertiesListView2.AddProperties(alertSource.PropertiesToModify);
        }

        /// <summary>
        /// Disposes the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the form: a menu strip over a tab control with two pages. The first splits a
        /// class tree from a workflow list above its properties view; the second holds the alert
        /// source list above its own properties view. It also wires the selection, tab-enter and
        /// menu click handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.typeTreeView = new System.Windows.Forms.TreeView();
            this.workflowsSplitContainer = new System.Windows.Forms.SplitContainer();
            this.workflowNameColumn = new System.Windows.Forms.ColumnHeader();
            this.workflowTypeColumn = new System.Windows.Forms.ColumnHeader();
            this.managementPackColumn = new System.Windows.Forms.ColumnHeader();
            this.descriptionColumn = new System.Windows.Forms.ColumnHeader();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupTargetsByManagementPackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.availableTypesTabPage = new System.Windows.Forms.TabPage();
            this.SelectedWorkflowsTabPage = new System.Windows.Forms.TabPage();
            this.selectedWorkflowsSplitContainer = new System.Windows.Forms.SplitContainer();
            this.workflowNameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.workflowTargetColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.typeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.mpNameColumn = new System.Windows.Forms.ColumnHeader();
            this.userNameColum = new System.Windows.Forms.ColumnHeader();
            this.workflowListView = new Common.SortableListView();
            this.modifiedPropertiesListView = new PropertiesListView();
            this.alertSourceListView = new Common.SortableListView();
            this.modifiedPropertiesListView2 = new PropertiesListView();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.workflowsSplitContainer.Panel1.SuspendLayout();
            this.workflowsSplitContainer.Panel2.SuspendLayout();
            this.workflowsSplitContainer.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.availableTypesTabPage.SuspendLayout();
            this.SelectedWorkflowsTabPage.SuspendLayout();
            this.selectedWorkflowsSplitContainer.Panel1.SuspendLayout();
            this.selectedWorkflowsSplitContainer.Panel2.SuspendLayout();
            this.selectedWorkflowsSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(3, 3);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.typeTreeView);
            this.splitContainer.Panel2.Controls.Add(this.workflowsSplitContainer);
            this.splitContainer.Size = new System.Drawing.Size(1014, 634);
            this.splitContainer.SplitterDistance = 304;
            this.splitContainer.TabIndex = 0;
            // 
            // typeTreeView
            // 
            this.typeTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.typeTreeView.HideSelection = false;
            this.typeTreeView.Location = new System.Drawing.Point(0, 0);
            this.typeTreeView.Name = "typeTreeView";
            this.typeTreeView.Size = new System.Drawing.Size(304, 634);
            this.typeTreeView.TabIndex = 0;
            this.typeTreeView.ShowNodeToolTips = true;
            this.typeTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.typeTreeView_AfterSelect);
            // 
            // workflowsSplitContainer
            // 
            this.workflowsSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.workflowsSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.workflowsSplitContainer.Name = "workflowsSplitContainer";
            this.workflowsSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.workflowsSplitContainer.Panel1.Controls.Add(this.workflowListView);
            this.workflowsSplitContainer.Panel2.Controls.Add(this.modifiedPropertiesListView);
            this.workflowsSplitContainer.Size = new System.Drawing.Size(706, 634);
            this.workflowsSplitContainer.SplitterDistance = 426;
            this.workflowsSplitContainer.TabIndex = 0;
            // 
            // workflowListView
            // 
            this.workflowListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.workflowNameColumn,
            this.workflowTypeColumn,
            this.managementPackColumn,
            this.descriptionColumn});
            this.workflowListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.workflowListView.FullRowSelect = true;
            this.workflowListView.HideSelection = false;
            this.workflowListView.Location = new System.Drawing.Point(0, 0);
            this.workflowListView.Name = "workflowListView";
            this.workflowListView.Size = new System.Drawing.Size(706, 426);
            this.workflowListView.TabIndex = 0;
            this.workflowListView.UseCompatibleStateImageBehavior = false;
            this.workflowListView.View = System.Windows.Forms.View.Details;
            this.workflowListView.SelectedIndexChanged += new System.EventHandler(this.workflowListView_SelectedIndexChanged);
            // 
            // workflowNameColumn
            // 
            this.workflowNameColumn.Text = "Name";
            this.workflowNameColumn.Width = 206;
            // 
            // workflowTypeColumn
            // 
            this.workflowTypeColumn.Text = "Workflow Type";
            // 
            // managementPackColumn
            // 
            this.managementPackColumn.Text = "Management Pack";
            this.managementPackColumn.Width = 128;
            // 
            // descriptionColumn
            // 
            this.descriptionColumn.Text = "Description";
            // 
            // modifiedPropertiesListView
            // 
            this.modifiedPropertiesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.modifiedPropertiesListView.FullRowSelect = true;
            this.modifiedPropertiesListView.Location = new System.Drawing.Point(0, 0);
            this.modifiedPropertiesListView.Name = "modifiedPropertiesListView";
            this.modifiedPropertiesListView.Size = new System.Drawing.Size(706, 204);
            this.modifiedPropertiesListView.TabIndex = 0;
            this.modifiedPropertiesListView.UseCompatibleStateImageBehavior = false;
            this.modifiedPropertiesListView.View = System.Windows.Forms.View.Details;
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.viewToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(1028, 24);
            this.menuStrip.TabIndex = 1;
            this.menuStrip.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToolStripMenuItem,
            this.loadConfigurationToolStripMenuItem,
            this.saveConfigurationToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.connectToolStripMenuItem.Text = "Connect";
            this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
            // 
            // loadConfigurationToolStripMenuItem
            // 
            this.loadConfigurationToolStripMenuItem.Enabled = false;
            this.loadConfigurationToolStripMenuItem.Name = "loadConfigurationToolStripMenuItem";
            this.loadConfigurationToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.loadConfigurationToolStripMenuItem.Text = "Load Configuration";
            this.loadConfigurationToolStripMenuItem.Click += new System.EventHandler(this.loadConfigurationToolStripMenuItem_Click);
            // 
            // saveConfigurationToolStripMenuItem
            // 
            this.saveConfigurationToolStripMenuItem.Name = "saveConfigurationToolStripMenuItem";
            this.saveConfigurationToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.saveConfigurationToolStripMenuItem.Text = "Save Configuration";
            this.saveConfigurationToolStripMenuItem.Click += new System.EventHandler(this.saveConfigurationToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.groupTargetsByManagementPackToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.viewToolStripMenuItem.Text = "View";
            // 
            // groupTargetsByManagementPackToolStripMenuItem
            // 
            this.groupTargetsByManagementPackToolStripMenuItem.Checked = true;
            this.groupTargetsByManagementPackToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.groupTargetsByManagementPackToolStripMenuItem.Name = "groupTargetsByManagementPackToolStripMenuItem";
            this.groupTargetsByManagementPackToolStripMenuItem.Size = new System.Drawing.Size(257, 22);
            this.groupTargetsByManagementPackToolStripMenuItem.Text = "Group targets by management pack";
            this.groupTargetsByManagementPackToolStripMenuItem.Click += new System.EventHandler(this.groupTargetsByManagementPackToolStripMenuItem_Click);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.availableTypesTabPage);
            this.tabControl.Controls.Add(this.SelectedWorkflowsTabPage);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 24);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(1028, 666);
            this.tabControl.TabIndex = 2;
            // 
            // availableTypesTabPage
            // 
            this.availableTypesTabPage.Controls.Add(this.splitContainer);
            this.availableTypesTabPage.Location = new System.Drawing.Point(4, 22);
            this.availableTypesTabPage.Name = "availableTypesTabPage";
            this.availableTypesTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.availableTypesTabPage.Size = new System.Drawing.Size(1020, 640);
            this.availableTypesTabPage.TabIndex = 0;
            this.availableTypesTabPage.Text = "Available Targets";
            this.availableTypesTabPage.UseVisualStyleBackColor = true;
            // 
            // SelectedWorkflowsTabPage
            // 
            this.SelectedWorkflowsTabPage.Controls.Add(this.selectedWorkflowsSplitContainer);
            this.SelectedWorkflowsTabPage.Location = new System.Drawing.Point(4, 22);
            this.SelectedWorkflowsTabPage.Name = "SelectedWorkflowsTabPage";
            this.SelectedWorkflowsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.SelectedWorkflowsTabPage.Size = new System.Drawing.Size(1020, 640);
            this.SelectedWorkflowsTabPage.TabIndex = 1;
            this.SelectedWorkflowsTabPage.Text = "Selected Workflows";
            this.SelectedWorkflowsTabPage.UseVisualStyleBackColor = true;
            this.SelectedWorkflowsTabPage.Enter += new System.EventHandler(this.SelectedWorkflowsTabPage_Enter);
            // 
            // selectedWorkflowsSplitContainer
            // 
            this.selectedWorkflowsSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.selectedWorkflowsSplitContainer.Location = new System.Drawing.Point(3, 3);
            this.selectedWorkflowsSplitContainer.Name = "selectedWorkflowsSplitContainer";
            this.selectedWorkflowsSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.selectedWorkflowsSplitContainer.Panel1.Controls.Add(this.alertSourceListView);
            this.selectedWorkflowsSplitContainer.Panel2.Controls.Add(this.modifiedPropertiesListView2);
            this.selectedWorkflowsSplitContainer.Size = new System.Drawing.Size(1014, 634);
            this.selectedWorkflowsSplitContainer.SplitterDistance = 473;
            this.selectedWorkflowsSplitContainer.TabIndex = 0;
            // 
            // alertSourceListView
            // 
            this.alertSourceListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.workflowNameColumnHeader,
            this.workflowTargetColumnHeader,
            this.typeColumnHeader,
            this.mpNameColumn,
            this.userNameColum});
            this.alertSourceListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.alertSourceListView.FullRowSelect = true;
            this.alertSourceListView.HideSelection = false;
            this.alertSourceListView.Location = new System.Drawing.Point(0, 0);
            this.alertSourceListView.Name = "alertSourceListView";
            this.alertSourceListView.Size = new System.Drawing.Size(1014, 473);
            this.alertSourceListView.TabIndex = 0;
            this.alertSourceListView.UseCompatibleStateImageBehavior = false;
            this.alertSourceListView.View = System.Windows.Forms.View.Details;
            this.alertSourceListView.SelectedIndexChanged += new System.EventHandler(this.alertSourceListView_SelectedIndexChanged);
            // 
            // workflowNameColumnHeader
            // 
            this.workflowNameColumnHeader.Text = "Name";
            this.workflowNameColumnHeader.Width = 262;
            // 
            // workflowTargetColumnHeader
            // 
            this.workflowTargetColumnHeader.Text = "Target";
            this.workflowTargetColumnHeader.Width = 190;
            // 
            // typeColumnHeader
            // 
            this.typeColumnHeader.Text = "Workflow Type";
            this.typeColumnHeader.Width = 190;
            // 
            // mpNameColumn
            // 
            this.mpNameColumn.Text = "Management Pack";
            this.mpNameColumn.Width = 332;
            // 
            // modifiedPropertiesListView2
            // 
            this.modifiedPropertiesListView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.modifiedPropertiesListView2.FullRowSelect = true;
            this.modifiedPropertiesListView2.Location = new System.Drawing.Point(0, 0);
            this.modifiedPropertiesListView2.Name = "modifiedPropertiesListView2";
            this.modifiedPropertiesListView2.Size = new System.Drawing.Size(1014, 157);
            this.modifiedPropertiesListView2.TabIndex = 0;
            this.modifiedPropertiesListView2.UseCompatibleStateImageBehavior = false;
            this.modifiedPropertiesListView2.View = System.Windows.Forms.View.Details;
            // 
            // userNameColum
            // 
            this.userNameColum.Text = "User Name";
            // 
            // ConnectorConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1028, 690);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.menuStrip);
            this.Name = "ConnectorConfiguration";
            this.Text = "Connector Configuration";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.workflowsSplitContainer.Panel1.ResumeLayout(false);
            this.workflowsSplitContainer.Panel2.ResumeLayout(false);
            this.workflowsSplitContainer.ResumeLayout(false);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.availableTypesTabPage.ResumeLayout(false);
            this.SelectedWorkflowsTabPage.ResumeLayout(false);
            this.selectedWorkflowsSplitContainer.Panel1.ResumeLayout(false);
            this.selectedWorkflowsSplitContainer.Panel2.ResumeLayout(false);
            this.selectedWorkflowsSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
