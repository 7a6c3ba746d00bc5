/*
 * List view that shows and edits the property changes of one alert source, one row per
 * PropertyToModify with its name, value and group. The caller first passes the group dictionary,
 * then the list to edit. The list is kept by reference, so adding and removing through the context
 * menu changes the caller's list directly. Adding goes through AddPropertiesDialog and an upsert
 * keyed on name and group, followed by a full redraw; removing deletes rows and list entries one
 * for one through each row's Tag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.EnterpriseManagement.Monitoring;
using Common;

namespace ConnectorConfiguration
{
    class PropertiesListView:Common.SortableListView
    {
        private Dictionary<Guid,PartialMonitoringObject> m_groups;
        private List<Common.PropertyToModify> m_properties;
        private ContextMenuStrip m_menuStrip;
        private bool m_showMenu;        

        #region Constructor

        internal PropertiesListView()        
        {            
            CreateColumns();
            CreateContextMenu();
            m_properties = new List<PropertyToModify>();
            m_showMenu = false;
        }
        #endregion              

        #region Public Methods
        /// <summary>
        /// Must be called before AddProperties or the Add menu item whenever any property has a
        /// group filter, since both read m_groups.
        /// </summary>
        internal void SpecifyMonitoringObjectGroups(Dictionary<Guid,PartialMonitoringObject> groups)
        {
            m_groups = groups;
        }

        internal void AddProperties(List<Common.PropertyToModify> properties)
        {
            // A null argument keeps the current list and only redraws it.
            if (properties != null)
            {
                m_properties = properties;
            }
            LoadProperties();
        }        
        
        private void LoadProperties()
        {
            ListViewItem item;

            Items.Clear();
            foreach (Common.PropertyToModify prop in m_properties)
            {
                item = new ListViewItem();
                item.Text = prop.Name;
                item.SubItems.Add(prop.NewValue);
                if (prop.GroupIdFilter == string.Empty)
                {
                    item.SubItems.Add(string.Empty);
                }
                else if (m_groups.ContainsKey(new Guid(prop.GroupIdFilter)))
                {
                    item.SubItems.Add(Utilities.GetBestMonitoringObjectName(m_groups[new Guid(prop.GroupIdFilter)]));
                }
                else
                {
                    // Falls back to the raw Id when the group is not among the known groups.
                    item.SubItems.Add(prop.GroupIdFilter);
                }
                // The Tag links each row to its entry, so RemoveProperty can delete the matching
                // list entry.
                item.Tag = prop;

                Items.Add(item);
            }
            AdjustColumnSizes();
        }

        internal List<Common.PropertyToModify> Properties
        {
            get
            {
                return m_properties;
            }
        }

        internal bool ShowMenu
        {
            set
            {
                m_showMenu = value;
            }
        }
        #endregion             
        
        #region Private Methods

        private void CreateContextMenu()
        {
            m_menuStrip = new ContextMenuStrip();
            m_menuStrip.Items.Add("Add Property", null, new EventHandler(AddProperty));
            m_menuStrip.Items.Add("Remove Property", null, new EventHandler(RemoveProperty));
        }

        private void AddProperty(object sender, EventArgs e)
        {
            AddPropertiesDialog addPropertiesDialog = new AddPropertiesDialog(m_groups);
            if (addPropertiesDialog.ShowDialog() == DialogResult.OK)
            {
                UpsertNewProperty(addPropertiesDialog.Property);
                LoadProperties();
                AdjustColumnSizes();
            }
            addPropertiesDialog.Dispose();
        }

        private void UpsertNewProperty(PropertyToModify propertyToModify)
        {
            for (int i=0 ; i < m_properties.Count ;i++)
            {
                // Name and group together form the key: Owner for no group replaces an earlier
                // Owner for no group, while Owner for one group is added beside it.
                if (propertyToModify.Name == m_properties[i].Name && propertyToModify.GroupIdFilter == m_properties[i].GroupIdFilter)
                {
                    m_properties[i] = propertyToModify;
                    return;
                }
            }
            m_properties.Add(propertyToModify);            
        }

        private void RemoveProperty(object sender, EventArgs e)
        {
            foreach (ListViewItem item in SelectedItems)
            {
                Items.Remove(item);
                m_properties.Remove((PropertyToModify)item.Tag);
            }
        }
        
        private void CreateColumns()
        {
            Columns.Clear();
            Columns.Add("Property Name");
            Columns.Add("Value");
            Columns.Add("Group Name");
            AdjustColumnSizes();
        }
        #endregion

        protected override void OnMouseDown(MouseEventArgs eventArguments)
        {
            base.OnMouseDown(eventArguments);
            // Index 1 is Remove Property, given the order in CreateContextMenu, and it is enabled
            // only while rows are selected.
            m_menuStrip.Items[1].Enabled = SelectedItems.Count > 0;
            // A right click opens the menu when rows are selected, or on empty space only if
            // ShowMenu was set to true.
            if (eventArguments.Button == MouseButtons.Right &&
                (SelectedItems.Count > 0 || m_showMenu))
            {
                m_menuStrip.Show(this, eventArguments.Location);
            }
        }
    }
}
