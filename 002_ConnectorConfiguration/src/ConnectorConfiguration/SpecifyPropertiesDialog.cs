/*
 * Modal dialog that shows the property changes for the selected workflows in a PropertiesListView,
 * whose menu adds and removes them. It edits a copy of the list it is given, so Cancel leaves that
 * list as it was; Properties hands back the edited copy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.EnterpriseManagement.Monitoring;
using Common;

namespace ConnectorConfiguration
{
    internal class SpecifyPropertiesDialog : Form
    {
        private PropertiesListView propertiesListView;
        private Button btnOK;
        private Button btnCancel;

        internal SpecifyPropertiesDialog(Dictionary<Guid, PartialMonitoringObject> groups, List<PropertyToModify> properties)
        {
            InitializeComponent();
            propertiesListView.SpecifyMonitoringObjectGroups(groups);
            // Only a non-null list is copied; a null list goes to AddProperties as it is.
            if (properties != null)
            {
                properties = new List<PropertyToModify>(properties);
            }
            propertiesListView.AddProperties(properties);
            propertiesListView.ShowMenu = true;
        }

        /// <summary>
        /// Both buttons carry a DialogResult, so a click closes the modal dialog without a handler,
        /// and Enter and Escape reach them through AcceptButton and CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.propertiesListView = new PropertiesListView();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // propertiesListView
            // 
            this.propertiesListView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.propertiesListView.FullRowSelect = true;
            this.propertiesListView.Location = new System.Drawing.Point(12, 12);
            this.propertiesListView.Name = "propertiesListView";
            this.propertiesListView.Size = new System.Drawing.Size(476, 247);
            this.propertiesListView.TabIndex = 0;
            this.propertiesListView.View = System.Windows.Forms.View.Details;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(332, 268);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(413, 268);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // SpecifyPropertiesDialog
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(500, 303);
            this.Controls.Add(this.propertiesListView);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Name = "SpecifyPropertiesDialog";
            this.Text = "Specify properties to modify";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Reads the view's list on every call, whatever DialogResult the dialog closed with, so
        /// callers must check for OK themselves before using it.
        /// </summary>
        internal List<PropertyToModify> Properties
        {
            get
            {
                return propertiesListView.Properties;
            }
        }
    }
}
