using System;
using System.ComponentModel;
using System.Windows.Forms;
using ZentaZo;
using ZentaZoConfig.Properties;

namespace ZentaZoConfig
{
   public partial class DeviceSelectionForm : Form
   {
      /// <summary>
      /// Public constructor for this form...
      /// </summary>
      public DeviceSelectionForm()
      {
         // InitializeComponent must run first, because the combo boxes filled below are created
         // there.
         InitializeComponent();

         // Populate the form...
         PopulateDevicesComboBox();
         PopulateDeviceTypeComboBox();
      }

      /// <summary>
      /// Gets/Sets the port number selected on this form.
      /// </summary>
      public int PortNumber { get; set; }

      /// <summary>
      /// Gets/Sets the device type selected on this form.
      /// </summary>
      public ValneNia.DeviceSubtype DeviceSubType { get; set; }

      /// <summary>
      /// Gets/Sets the device information selected on this form.
      /// </summary>
      public ValneNia.DeviceInformation DeviceInfo;

      /// <summary>
      /// Method to populate the available devices in the combo box.
      /// </summary>
      private void PopulateDevicesComboBox()
      {
         m_comboBoxAvailableDevices.BeginUpdate();

         // Add in physical devices...
         foreach(ValneNia.DeviceInformation info in ValneNia.GetAvailableDevices())
         {
            m_comboBoxAvailableDevices.Items.Add(info);
         }

         // Also, add in the no device option...
         m_comboBoxAvailableDevices.Items.Add(Resources.NoDevice);

         m_comboBoxAvailableDevices.EndUpdate();

      }

      /// <summary>
      /// Method to populate the device type list.
      /// </summary>
      private void PopulateDeviceTypeComboBox()
      {
         m_comboBoxDeviceType.BeginUpdate();

         // Add all the available device subtype worth populating...
         foreach(ValneNia.DeviceSubtype type in Enum.GetValues(typeof(ValneNia.DeviceSubtype)))
         {
            // Unspecified is left out so a virtual device always gets a real board type.
            if(type == ValneNia.DeviceSubtype.Unspecified)
            {
               continue;  // Ignore this one...
            }

            string controller;
            switch(type)
            {
               case ValneNia.DeviceSubtype.Subtype5104:
               case ValneNia.DeviceSubtype.Subtype5104e:
               case ValneNia.DeviceSubtype.Subtype3514:
                  controller = "Z16C32";
                  break;

               case ValneNia.DeviceSubtype.Subtype3612:
                  controller = "Z85233";
                  break;

               default: // all others
                  controller = "Z85230";
                  break;
            }
            
            // Remove the Subtype text to use the remaining
            // text as the device name...
            string device = string.Format(
               "{0} ({1})",
               type.ToString().Substring(7, type.ToString().Length - 7),
               controller);

            // Each item reads like "5104 (Z16C32)". Substring(7) drops "Subtype", and the type
            // handler rebuilds "Subtype5104" from what is left. The name
            // part must contain no space.
            m_comboBoxDeviceType.Items.Add(device);
         }

         m_comboBoxDeviceType.EndUpdate();
      }

      private void m_comboBoxAvailableDevices_SelectedIndexChanged(
         object sender, EventArgs e)
      {
         // Physical entries are DeviceInformation objects, and only the no device entry is the
         // resource string itself.
         if(m_comboBoxAvailableDevices.SelectedItem.Equals(Resources.NoDevice))
         {
            // This is the special case where we only want to create an
            // app-level device...
            PortNumber = -1;
            m_comboBoxDeviceType.Text = Resources.Select;
            // Clearing the selection forces a fresh board type pick, since closing with OK is
            // refused while this box is enabled and empty.
            m_comboBoxDeviceType.SelectedItem = null;

            // Enable the device type selection to handle this condition...
            m_comboBoxDeviceType.Enabled = true;
         }
         else
         {
            // TrimStart strips any leading characters from the set in "ZentaZo", not the prefix as
            // a whole, so "ZentaZo12" gives 12. A remainder that isn't a number throws
            // FormatException.
            PortNumber = Convert.ToInt32(
               ((ValneNia.DeviceInformation)m_comboBoxAvailableDevices.SelectedItem).PortName.
                  TrimStart(ValneNia.DeviceClass.ToCharArray()));

            // This is the only case that this.DeviceInfo gets set. The other
            // cases must be set at the device type selection level...
            DeviceInfo = 
               (ValneNia.DeviceInformation)m_comboBoxAvailableDevices.SelectedItem;

            // Reset and disable the device type until after OK is pressed...
            m_comboBoxDeviceType.ResetText();
            m_comboBoxDeviceType.SelectedItem = null;
            // A disabled, empty box passes the closing check, and the type handler ignores a null
            // selection, so DeviceInfo keeps the physical device.
            m_comboBoxDeviceType.Enabled = false;
         }
      }

      private void m_comboBoxDeviceType_SelectedIndexChanged(
         object sender, EventArgs e)
      {
         // Only if/when it isn't null, set the device type.  It starts out
         // as null so the code can handle things appropriately.
         if(m_comboBoxDeviceType.SelectedItem != null)
         {
            // The first token is the subtype part, such as "5104". The controller in parentheses
            // is discarded.
            string[] split = 
               m_comboBoxDeviceType.SelectedItem.ToString().Split(' ');

            DeviceSubType = (ValneNia.DeviceSubtype)Enum.Parse(
               typeof(ValneNia.DeviceSubtype),
               string.Format("Subtype{0}", split[0]));  // Ignore the controller

            // Fill in the device info to match this type...
            DeviceInfo.Description = DeviceSubType.ToString().Substring(7);
            // Drops the first and last character of the Virtual resource, turning "<Virtual
            // Device>" into "Virtual Device".
            DeviceInfo.PortName = Resources.Virtual.Substring(
               1,
               Resources.Virtual.Length - 2);
         }
      }

      private void DeviceSelectionForm_FormClosing(
         object sender, FormClosingEventArgs e)
      {
         // Only OK is checked, so closing any other way skips these tests.
         if(this.DialogResult == DialogResult.OK)
         {
            // Test for bad combinations of selections...
            if(m_comboBoxAvailableDevices.SelectedItem == null)
            {
               MessageBox.Show(
                  "Please select a device...",
                  "Error!!",
                  MessageBoxButtons.OK);
               e.Cancel = true;  // Do not close this form
               m_comboBoxAvailableDevices.Focus();  // Set the focus...
            }
            else if(m_comboBoxDeviceType.SelectedItem == null && 
               m_comboBoxDeviceType.Enabled == true)
            {
               MessageBox.Show(
                  "Please select a device type...",
                  "Error!!",
                  MessageBoxButtons.OK);
               e.Cancel = true;  // Do not close this form
               m_comboBoxDeviceType.Focus();  // Set the focus...
            }
         }
      }
   }
}
