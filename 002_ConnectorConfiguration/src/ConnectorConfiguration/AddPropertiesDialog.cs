/*
 * Modal dialog that collects one property change: a property name from a fixed sorted list, a
 * value, and optionally a group from the dictionary given to the constructor. When OK is pressed
 * with a non-empty value, it builds a PropertyToModify, exposes it through Property and closes
 * with DialogResult.OK. Cancel leaves Property null. KeyDown and KeyPress on the value box work
 * together through validCharacterEntered to allow only digit keys and Backspace while TicketId or
 * ResolutionState is chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.EnterpriseManagement.Monitoring;


namespace ConnectorConfiguration
{
    public class AddPropertiesDialog:Form
    {
        private IContainer components = null;
        private Label lblPropertyName;
        private ComboBox cmbPropertyName;
        private Label lblPropertyValue;
        private TextBox txtPropertyValue;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblGroupName;
        private System.Windows.Forms.ComboBox cmbGroupName;
        private System.Windows.Forms.CheckBox chkEnableGroupFilterting;
        private Dictionary<Guid,PartialMonitoringObject> m_groups;
        private Common.PropertyToModify m_property;
        /// <summary>
        /// Set by KeyDown and read by the KeyPress that follows it for the same keystroke, so it
        /// always reflects the latest key.
        /// </summary>
        private bool validCharacterEntered;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblPropertyName = new System.Windows.Forms.Label();
            this.cmbPropertyName = new System.Windows.Forms.ComboBox();
            this.lblPropertyValue = new System.Windows.Forms.Label();
            this.txtPropertyValue = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblGroupName = new System.Windows.Forms.Label();
            this.cmbGroupName = new System.Windows.Forms.ComboBox();
            this.chkEnableGroupFilterting = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblPropertyName
            // 
            this.lblPropertyName.AutoSize = true;
            this.lblPropertyName.Location = new System.Drawing.Point(12, 16);
            this.lblPropertyName.Name = "lblPropertyName";
            this.lblPropertyName.Size = new System.Drawing.Size(80, 17);
            this.lblPropertyName.TabIndex = 0;
            this.lblPropertyName.Text = "Property Name";
            this.lblPropertyName.UseCompatibleTextRendering = true;
            // 
            // cmbPropertyName
            // 
            this.cmbPropertyName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPropertyName.FormattingEnabled = true;
            this.cmbPropertyName.Items.AddRange(new object[] {
            "CustomField1",
            "CustomField10",
            "CustomField2",
            "CustomField3",
            "CustomField4",
            "CustomField5",
            "CustomField6",
            "CustomField7",
            "CustomField8",
            "CustomField9",
            "Owner",
            "ResolutionState",
            "TicketId"});
            this.cmbPropertyName.Location = new System.Drawing.Point(100, 13);
            this.cmbPropertyName.Name = "cmbPropertyName";
            this.cmbPropertyName.Size = new System.Drawing.Size(283, 21);
            this.cmbPropertyName.Sorted = true;
            this.cmbPropertyName.TabIndex = 1;
            this.cmbPropertyName.SelectionChangeCommitted += new System.EventHandler(this.cmbPropertyName_SelectionChangeCommitted);
            // 
            // lblPropertyValue
            // 
            this.lblPropertyValue.AutoSize = true;
            this.lblPropertyValue.Location = new System.Drawing.Point(12, 56);
            this.lblPropertyValue.Name = "lblPropertyValue";
            this.lblPropertyValue.Size = new System.Drawing.Size(79, 17);
            this.lblPropertyValue.TabIndex = 2;
            this.lblPropertyValue.Text = "Property Value";
            this.lblPropertyValue.UseCompatibleTextRendering = true;
            // 
            // txtPropertyValue
            // 
            this.txtPropertyValue.Location = new System.Drawing.Point(100, 56);
            this.txtPropertyValue.Name = "txtPropertyValue";
            this.txtPropertyValue.Size = new System.Drawing.Size(283, 20);
            this.txtPropertyValue.TabIndex = 3;
            this.txtPropertyValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtPropertyValue_KeyPress);
            this.txtPropertyValue.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtPropertyValue_KeyDown);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(232, 216);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseCompatibleTextRendering = true;
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(313, 216);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseCompatibleTextRendering = true;
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lblGroupName
            // 
            this.lblGroupName.AutoSize = true;
            this.lblGroupName.Location = new System.Drawing.Point(12, 155);
            this.lblGroupName.Name = "lblGroupName";
            this.lblGroupName.Size = new System.Drawing.Size(69, 17);
            this.lblGroupName.TabIndex = 0;
            this.lblGroupName.Text = "Group Name";
            this.lblGroupName.UseCompatibleTextRendering = true;
            // 
            // cmbGroupName
            // 
            this.cmbGroupName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbGroupName.Enabled = false;
            this.cmbGroupName.FormattingEnabled = true;
            this.cmbGroupName.Location = new System.Drawing.Point(100, 151);
            this.cmbGroupName.Name = "cmbGroupName";
            this.cmbGroupName.Size = new System.Drawing.Size(283, 21);
            this.cmbGroupName.Sorted = true;
            this.cmbGroupName.TabIndex = 1;
            // 
            // chkEnableGroupFilterting
            // 
            this.chkEnableGroupFilterting.AutoSize = true;
            this.chkEnableGroupFilterting.Location = new System.Drawing.Point(12, 118);
            this.chkEnableGroupFilterting.Name = "chkEnableGroupFilterting";
            this.chkEnableGroupFilterting.Size = new System.Drawing.Size(255, 18);
            this.chkEnableGroupFilterting.TabIndex = 5;
            this.chkEnableGroupFilterting.Text = "Only if the alert is about an object in this group";
            this.chkEnableGroupFilterting.UseCompatibleTextRendering = true;
            this.chkEnableGroupFilterting.UseVisualStyleBackColor = true;
            this.chkEnableGroupFilterting.CheckedChanged += new System.EventHandler(this.chkEnableGroupFilterting_CheckedChanged);
            // 
            // AddPropertiesDialog
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(400, 251);
            this.ControlBox = false;
            this.Controls.Add(this.chkEnableGroupFilterting);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtPropertyValue);
            this.Controls.Add(this.lblPropertyValue);
            this.Controls.Add(this.cmbGroupName);
            this.Controls.Add(this.lblGroupName);
            this.Controls.Add(this.cmbPropertyName);
            this.Controls.Add(this.lblPropertyName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AddPropertiesDialog";
            this.Text = "Add Property";
            this.Load += new System.EventHandler(this.AddPropertiesDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Constructor

        /// <summary>
        /// The groups dictionary must be non-null, because the Load handler iterates its values and
        /// casts each one to PartialMonitoringObjectGroup.
        /// </summary>
        public AddPropertiesDialog(Dictionary<Guid, PartialMonitoringObject> groups)
        {
            InitializeComponent();
            m_groups = groups;            
        }
        #endregion

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (txtPropertyValue.Text == string.Empty)                
            {
                MessageBox.Show("Please enter a valid property value", "Invalid property value", MessageBoxButtons.OK);
                // Resetting DialogResult to None keeps the modal dialog open so the user can
                // correct the value.
                DialogResult = DialogResult.None;
                return;
            }

            m_property = new Common.PropertyToModify(PropertyName, PropertyValue, MonitoringGroup);
            // Assigning a result other than None closes the modal dialog and makes ShowDialog
            // return OK.
            DialogResult = DialogResult.OK;
        }

        internal Common.PropertyToModify Property
        {
            get
            {
                return m_property;
            }
        }

        internal string PropertyName
        {
            get
            {
                return (string)cmbPropertyName.SelectedItem;
            }
        }

        internal string PropertyValue
        {
            get
            {
                return txtPropertyValue.Text;
            }
        }

        /// <summary>
        /// Gives the selected group's Id as a string, or an empty string when filtering is off or
        /// nothing is selected; the empty string marks a property as applying to all groups.
        /// </summary>
        internal string MonitoringGroup
        {
            get
            {
                if (chkEnableGroupFilterting.Checked &&
                    cmbGroupName.SelectedItem is PartialMonitoringObject)
                {
                    return ((PartialMonitoringObjectGroup)cmbGroupName.SelectedItem).Id.ToString();
                }
                return string.Empty;
            }
        }

        private void AddPropertiesDialog_Load(object sender, EventArgs e)
        {
            // Because the combo box is sorted, index 0 is "CustomField1", so a property name is
            // always selected before OK can be pressed.
            cmbPropertyName.SelectedIndex = 0;
            LoadGroupsIntoComboBox();
        }

        private void LoadGroupsIntoComboBox()
        {
            PartialMonitoringObjectGroup partialGroup;

            foreach (PartialMonitoringObject group in m_groups.Values)
            {
                partialGroup = (PartialMonitoringObjectGroup)group;
                cmbGroupName.Items.Add(partialGroup);
            }
            if (cmbGroupName.Items.Count > 0)
            {
                cmbGroupName.SelectedIndex = 0;
            }
        }

        private void txtPropertyValue_KeyDown(object sender, KeyEventArgs e)
        {
            validCharacterEntered = false;
            // Any property other than the two numeric ones accepts every key.
            if (cmbPropertyName.Text == "TicketId" || cmbPropertyName.Text == "ResolutionState")
            {
                if ((e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9 && !e.Shift) || // Check 0-9 on numeric keyboard
                    (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9) || // Check 0-9 on number pad
                    e.KeyCode == Keys.Back)
                {
                    validCharacterEntered = true;
                }
            }
            else
            {
                validCharacterEntered = true;
            }
        }

        private void txtPropertyValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (validCharacterEntered == false)
            {
                // Marking the key press handled stops the character from reaching the text box.
                e.Handled = true;
            }
        }

        private void cmbPropertyName_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Text may still hold the previous item while this event runs; SelectedItem is the new one.
            if ((string)cmbPropertyName.SelectedItem == "TicketId" || (string)cmbPropertyName.SelectedItem == "ResolutionState")
            {
                // Clears text typed for another property, such as "abc" entered for Owner, so a
                // numeric property never starts with non-digits.
                txtPropertyValue.Text = string.Empty;
            }
        }

        private void chkEnableGroupFilterting_CheckedChanged(object sender, EventArgs e)
        {
            cmbGroupName.Enabled = chkEnableGroupFilterting.Checked;
        }
    }
}
