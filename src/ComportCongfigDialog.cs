/*
 * Builds a fixed dialog that lists the serial ports found on this machine and preselects the port
 * held in ComPortCongfig.Port. On OK it writes the choice back to that shared port and saves it to
 * disk. Cancel changes nothing.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace EvmGui
{
    /// <summary>
    /// Lets the user pick one of this machine's serial ports. OK stores and saves the choice.
    /// </summary>
    public class ComportCongfigDialog : Form
    {
        private System.Windows.Forms.Label LabelPort;
        private System.Windows.Forms.ComboBox ComboBoxPort;
        private System.Windows.Forms.Button ButtonOk;
        private System.Windows.Forms.Button ButtonCancel;

        public ComportCongfigDialog()
        {
            InitializeComponent();
            ComboBoxPort.Items.AddRange(SerialPort.GetPortNames());
            // If the stored name is not among the listed ports, the drop-down list shows no
            // selection.
            ComboBoxPort.SelectedItem = ComPortCongfig.Port.PortName;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.LabelPort = new System.Windows.Forms.Label();
            this.ComboBoxPort = new System.Windows.Forms.ComboBox();
            this.ButtonOk = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // LabelPort
            // 
            this.LabelPort.AutoSize = true;
            this.LabelPort.Location = new System.Drawing.Point(12, 15);
            this.LabelPort.Name = "LabelPort";
            this.LabelPort.Size = new System.Drawing.Size(29, 13);
            this.LabelPort.TabIndex = 0;
            this.LabelPort.Text = "Port:";
            // 
            // ComboBoxPort
            // 
            this.ComboBoxPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxPort.Location = new System.Drawing.Point(60, 12);
            this.ComboBoxPort.Name = "ComboBoxPort";
            this.ComboBoxPort.Size = new System.Drawing.Size(156, 21);
            this.ComboBoxPort.TabIndex = 1;
            // 
            // ButtonOk
            // 
            this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonOk.Location = new System.Drawing.Point(60, 48);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(75, 23);
            this.ButtonOk.TabIndex = 2;
            this.ButtonOk.Text = "OK";
            this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(141, 48);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.ButtonCancel.TabIndex = 3;
            this.ButtonCancel.Text = "Cancel";
            // 
            // ComportCongfigDialog
            // 
            this.AcceptButton = this.ButtonOk;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(230, 83);
            this.Controls.Add(this.LabelPort);
            this.Controls.Add(this.ComboBoxPort);
            this.Controls.Add(this.ButtonOk);
            this.Controls.Add(this.ButtonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ComportCongfigDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Serial Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            // With nothing selected the stored port stays as it is.
            if (ComboBoxPort.SelectedItem != null)
            {
                ComPortCongfig.Port.PortName = (string)ComboBoxPort.SelectedItem;
                ComPortCongfig.Save();
            }
        }
    }
}
