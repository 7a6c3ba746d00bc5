/*
 * Modal dialog that asks for the name of the management server and connects to it. Connect makes
 * the ManagementGroup, hands it out through ManagementGroup and closes with DialogResult.OK; a
 * failure shows its message and keeps the dialog open. Cancel closes with DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;
using Microsoft.EnterpriseManagement;

namespace Common
{
    internal class ConnectionDialog : Form
    {
        private Label lblServerName;
        private TextBox txtServerName;
        private Button btnConnect;
        private Button btnCancel;
        /// <summary>
        /// Set only by a successful Connect, which also closes the dialog with OK. After Cancel it
        /// stays null.
        /// </summary>
        private ManagementGroup m_managementGroup;

        internal ConnectionDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Enter runs Connect through AcceptButton, and Escape closes with Cancel through
        /// CancelButton. The fixed border keeps the dialog's size.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblServerName = new System.Windows.Forms.Label();
            this.txtServerName = new System.Windows.Forms.TextBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblServerName
            // 
            this.lblServerName.AutoSize = true;
            this.lblServerName.Location = new System.Drawing.Point(12, 16);
            this.lblServerName.Name = "lblServerName";
            this.lblServerName.Text = "Server Name";
            // 
            // txtServerName
            // 
            this.txtServerName.Location = new System.Drawing.Point(100, 13);
            this.txtServerName.Name = "txtServerName";
            this.txtServerName.Size = new System.Drawing.Size(283, 20);
            this.txtServerName.TabIndex = 0;
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(227, 50);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(75, 23);
            this.btnConnect.TabIndex = 1;
            this.btnConnect.Text = "Connect";
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(308, 50);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // ConnectionDialog
            // 
            this.AcceptButton = this.btnConnect;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(395, 85);
            this.Controls.Add(this.lblServerName);
            this.Controls.Add(this.txtServerName);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ConnectionDialog";
            this.Text = "Connect to Server";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            try
            {
                // Connecting happens in the constructor. If it throws, the field and DialogResult
                // are unchanged, so the dialog stays open for another try.
                m_managementGroup = new ManagementGroup(txtServerName.Text);
                // Setting DialogResult on a modal form closes it.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Write-only: pre-fills the server name box, which the user can still edit.
        /// </summary>
        internal string PreferedRMSName
        {
            set
            {
                txtServerName.Text = value;
            }
        }

        internal ManagementGroup ManagementGroup
        {
            get
            {
                return m_managementGroup;
            }
        }
    }
}
