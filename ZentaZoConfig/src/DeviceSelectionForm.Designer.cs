namespace ZentaZoConfig
{
   partial class DeviceSelectionForm
   {
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         // InitializeComponent never assigns components, so it stays null here and only
         // base.Dispose runs, which disposes the child controls.
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.m_labelCOMPort = new System.Windows.Forms.Label();
         this.m_comboBoxAvailableDevices = new System.Windows.Forms.ComboBox();
         this.m_buttonOk = new System.Windows.Forms.Button();
         this.m_comboBoxDeviceType = new System.Windows.Forms.ComboBox();
         this.m_labelDeviceType = new System.Windows.Forms.Label();
         this.SuspendLayout();
         // 
         // m_labelCOMPort
         // 
         this.m_labelCOMPort.AutoSize = true;
         this.m_labelCOMPort.Location = new System.Drawing.Point(12, 9);
         this.m_labelCOMPort.Name = "m_labelCOMPort";
         this.m_labelCOMPort.Size = new System.Drawing.Size(95, 13);
         this.m_labelCOMPort.TabIndex = 0;
         this.m_labelCOMPort.Text = "Available Devices:";
         // 
         // m_comboBoxAvailableDevices
         // 
         this.m_comboBoxAvailableDevices.FormattingEnabled = true;
         this.m_comboBoxAvailableDevices.Location = new System.Drawing.Point(113, 6);
         this.m_comboBoxAvailableDevices.Name = "m_comboBoxAvailableDevices";
         this.m_comboBoxAvailableDevices.Size = new System.Drawing.Size(184, 21);
         this.m_comboBoxAvailableDevices.TabIndex = 0;
         this.m_comboBoxAvailableDevices.Text = "Select...";
         this.m_comboBoxAvailableDevices.SelectedIndexChanged += new System.EventHandler(this.m_comboBoxAvailableDevices_SelectedIndexChanged);
         // 
         // m_buttonOk
         // 
         this.m_buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.m_buttonOk.Location = new System.Drawing.Point(232, 72);
         this.m_buttonOk.Name = "m_buttonOk";
         this.m_buttonOk.Size = new System.Drawing.Size(75, 23);
         this.m_buttonOk.TabIndex = 3;
         this.m_buttonOk.Text = "OK";
         this.m_buttonOk.UseVisualStyleBackColor = true;
         // 
         // m_comboBoxDeviceType
         // 
         this.m_comboBoxDeviceType.Enabled = false;
         this.m_comboBoxDeviceType.FormattingEnabled = true;
         this.m_comboBoxDeviceType.Location = new System.Drawing.Point(113, 33);
         this.m_comboBoxDeviceType.Name = "m_comboBoxDeviceType";
         this.m_comboBoxDeviceType.Size = new System.Drawing.Size(184, 21);
         this.m_comboBoxDeviceType.TabIndex = 1;
         this.m_comboBoxDeviceType.SelectedIndexChanged += new System.EventHandler(this.m_comboBoxDeviceType_SelectedIndexChanged);
         // 
         // m_labelDeviceType
         // 
         this.m_labelDeviceType.AutoSize = true;
         this.m_labelDeviceType.Location = new System.Drawing.Point(36, 36);
         this.m_labelDeviceType.Name = "m_labelDeviceType";
         this.m_labelDeviceType.Size = new System.Drawing.Size(71, 13);
         this.m_labelDeviceType.TabIndex = 4;
         this.m_labelDeviceType.Text = "Device Type:";
         // 
         // DeviceSelectionForm
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(319, 107);
         this.Controls.Add(this.m_labelDeviceType);
         this.Controls.Add(this.m_comboBoxDeviceType);
         this.Controls.Add(this.m_buttonOk);
         this.Controls.Add(this.m_comboBoxAvailableDevices);
         this.Controls.Add(this.m_labelCOMPort);
         this.Name = "DeviceSelectionForm";
         this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
         this.Text = "Please Select Device...";
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DeviceSelectionForm_FormClosing);
         this.ResumeLayout(false);
         this.PerformLayout();

      }

      #endregion

      private System.Windows.Forms.Label m_labelCOMPort;
      private System.Windows.Forms.ComboBox m_comboBoxAvailableDevices;
      private System.Windows.Forms.Button m_buttonOk;
      /// <summary>
      /// Starts disabled in InitializeComponent, and only choosing the no device entry enables it.
      /// </summary>
      private System.Windows.Forms.ComboBox m_comboBoxDeviceType;
      private System.Windows.Forms.Label m_labelDeviceType;
   }
}
