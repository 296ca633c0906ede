using System;
using System.Windows.Forms;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using ZentaZo;

namespace ZentaZoConfig
{
    /// <summary>
    /// Represents the ZentaZoConfig (Configuration Manager) Form.
    /// </summary>
    public partial class ConfigForm : Form
    {
        #region variables

        /// <summary>
        /// The open device, or a virtual one built from a subtype. It is null until configForm_Load
        /// gets an OK from the device dialog, and every other method depends on it being set.
        /// </summary>
        private ZentaZo.ValneNia m_device;
        /// <summary>
        /// Working copy of the communication configuration. Handlers write into it as controls
        /// change, SetConfig sends it to the device, and GetConfig, the defaults menu and factory
        /// restore reassign it as a whole.
        /// </summary>
        private ZentaZo.ValneNia.ComConfigV4 m_commCfg;
        /// <summary>
        /// Filled by GetConfig only for a physical device; for a virtual device the subtype is read
        /// from m_device instead.
        /// </summary>
        private ZentaZo.ValneNia.HardwareConfigurationV4 m_hwCfg;
        /// <summary>
        /// Device control block kept beside m_commCfg. The Auto RTS box writes RtsControl,
        /// ValidateBitRate writes BaudRate, import fills every field, and SetConfig writes it to
        /// the device.
        /// </summary>
        private ZentaZo.FileApi.Dcb m_dcb;

        /// <summary>
        /// The framing whose controls are currently configured; Monosync and Bisync are recorded as
        /// CharacterSync.
        /// </summary>
        private ZentaZo.ValneNia.Framing m_prevFraming;
        /// <summary>
        /// Set after the Monosync warning for a value above 0xFF has been shown, so later
        /// keystrokes in the same edit do not ask again. The Validated handler clears it when focus
        /// leaves the box.
        /// </summary>
        private bool m_syncCharTextBoxModified = false;
        /// <summary>
        /// True while the high bit rate warning may still be shown. ValidateBitRate clears it after
        /// asking and sets it again once a rate under 70000 is seen; SetDefaultSettings also sets
        /// it.
        /// </summary>
        private bool m_notWarnedBitRate = true;
        /// <summary>
        /// Last accepted oscillator frequency. The validating handler compares new text with it and
        /// restores it on bad input or a declined change.
        /// </summary>
        private uint m_prevOscillatorFrequency;
        /// <summary>
        /// Last accepted bit rate, restored when the user declines the high rate warning. It starts
        /// at 0, so declining before any rate was accepted writes 0.
        /// </summary>
        private uint m_prevBitRate = 0;
        /// <summary>
        /// Set by reset-to-default and factory restore just before a ConfigureFor call, to tell it
        /// that m_commCfg already holds defaults. The ConfigureFor method clears it and skips its
        /// own GetDefaultsForFramingType call but still pushes the values into the controls.
        /// </summary>
        private bool m_defaultFlag = false;

        /// <summary>
        /// When true, every list is filled in full and the handlers only store the selection,
        /// skipping the rules that enable, disable and preselect other controls.
        /// </summary>
        private bool m_advancedMode = false;
        /// <summary>
        /// Records which string entry was chosen while m_commCfg.Framing holds CharacterSync.
        /// </summary>
        private bool m_monoSync = false;
        /// <summary>
        /// Counterpart of m_monoSync for the Bisync entry; UnconfigureForCharacterSync clears both.
        /// </summary>
        private bool m_biSync = false;

        // Create the device selection form to be used.
        private DeviceSelectionForm m_formDeviceSelection;

		// contants for max delay, and default title
		readonly int m_maximumDelayTime = 10000;
		/// <summary>
		/// Caption prefix; a dash and the chosen device's description are appended once a device is
		/// chosen.
		/// </summary>
		readonly string m_defaultTitle = "ZentaZo Configuration Manager";

        // Assembly
        Assembly m_assembly;

        #endregion
        /// <summary>
        /// Only builds the controls. The device is opened later in configForm_Load, so no handler
        /// may rely on m_device before the form has loaded.
        /// </summary>
        public ConfigForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the working copies with the device's current values. It runs after load, after
        /// a device change and after every write, so later edits continue from what the device
        /// reports rather than from the edited copy.
        /// </summary>
        private void GetConfig()
        {
            m_dcb               = m_device.Dcb;
            m_commCfg           = m_device.CommunicationConfiguration;

            // A virtual device has no hardware configuration to read, so m_hwCfg keeps whatever it
            // held before.
            if( !m_device.IsVirtualDevice )
                m_hwCfg         = m_device.HardwareConfiguration;
        }

        /// <summary>
        /// Writes the DCB, then the communication configuration, both taken from the working copies
        /// the handlers edited. It does not read anything back; callers follow it with GetConfig.
        /// </summary>
        private void SetConfig()
        {
            m_device.Dcb                        = m_dcb;
            m_device.CommunicationConfiguration = m_commCfg; 
        }

        /// <summary>
        /// Returns the form to its state before any framing is chosen: version and subtype boxes
        /// filled, electrical and clock encoding lists refilled, framing showing the prompt, and
        /// every dependent box emptied and, outside advanced mode, disabled. It runs on Shown, from
        /// Reset, after a device change and when leaving advanced mode. It only changes controls;
        /// the handlers fired by the cleared boxes ignore an empty selection or empty text, so
        /// m_commCfg keeps its values.
        /// </summary>
        private void SetDefaultSettings()
        {
            // Set the version NOTE: If the device is a virtual device we will pull the version 
            // from the device itself since the comm (com) config has been modified for ZentaZo.
            if (m_device.IsVirtualDevice)
            {
                // Get the config version number from the Device Subtype.
                m_textBoxCommConfig.Text = m_device.CommConfigVersion.ToString();
                // ToString("X") gives uppercase hex without leading zeros, so a subtype value of
                // 255 would show as FF, followed by a space and the Virtual text.
                m_textBoxDeviceSubtype.Text = ((uint)m_device.DeviceType).ToString("X") + " " + global::ZentaZoConfig.Properties.Resources.Virtual;

                // Disable the options.
                m_comboBoxElecIntf.Enabled = false;
                // A virtual device leaves electrical interface and clock encoding blank and
                // disabled here; the ConfigureFor methods later select them from framing defaults
                // and, all but the async one, enable clock encoding again.
                m_comboBoxElecIntf.ResetText();

                m_comboBoxClockEncoding.Enabled = false;
                m_comboBoxClockEncoding.ResetText();
            }
            else
            {
                // A physical device shows the version from its configuration and the subtype in
                // hex from the hardware configuration.
                m_textBoxCommConfig.Text = m_commCfg.ConfigVersion.ToString();
                m_textBoxDeviceSubtype.Text = ((uint)m_hwCfg.DeviceSubtype).ToString("X");

                // Set the default elec intf and clock encoding.
                m_comboBoxElecIntf.SelectedItem = null;
                // The prompt is only text: with SelectedItem null the box still counts as
                // unchosen, so ValidateForm stops on it once it is enabled.
                m_comboBoxElecIntf.Text = global::ZentaZoConfig.Properties.Resources.Select;
                m_comboBoxElecIntf.Enabled = true;

                m_comboBoxClockEncoding.SelectedItem = null;
                m_comboBoxClockEncoding.Text = global::ZentaZoConfig.Properties.Resources.Select;
                m_comboBoxClockEncoding.Enabled = true;
            }

            // Lets the high bit rate warning appear again for the next configuration.
            m_notWarnedBitRate = true;
            // Clearing the framing fires its handler, which ignores a null selection, so
            // m_prevFraming still names the old framing and the next framing choice first runs
            // that framing's Unconfigure method.
            m_comboBoxFraming.SelectedItem = null;
            m_comboBoxFraming.Text = global::ZentaZoConfig.Properties.Resources.Select;

            // Populate the comboboxes for the clock encoding method.
            PopulateClockEncodingComboBox();

            // Populate the combox for the elec intf.
            PopulateElecIntfComboBox();

            // Disable the following text and combo boxes if not in advance mode.
            if (!m_advancedMode)
            {
                // Outside advanced mode every dependent control starts disabled; the framing's
                // ConfigureFor method and the cascading handlers enable only the ones that framing
                // and clocking use.
                m_textBoxSyncChar.Enabled = false;
                m_textBoxBitRate.Enabled = false;
                m_comboBoxSyncCharSize.Enabled = false;
                m_comboBoxStopBits.Enabled = false;
                m_comboBoxRxTimingSrc.Enabled = false;
                m_comboBoxTxTimingSrc.Enabled = false;
                m_comboBoxCharSize.Enabled = false;
                m_comboBoxParity.Enabled = false;
                m_comboBoxIdleMode.Enabled = false;
                m_comboBoxTsetDirection.Enabled = false;
                m_comboBoxIntLoopback.Enabled = false;
                m_comboBoxSdlcAddrMode.Enabled = false;
                m_comboBoxSdlcAddrChar.Enabled = false;
                m_comboBoxDpllSrc.Enabled = false;
                m_comboBoxPreTxDelay.Enabled = false;
                m_comboBoxPostTxDelay.Enabled = false;
                m_comboBoxSdlcShareFlags.Enabled = false;
                m_comboBoxCrcPreset.Enabled = false;
                m_comboBoxBrgSrc.Enabled = false;
                m_comboBoxCrcPoly.Enabled = false;
                m_comboBoxPreamblePattern.Enabled = false;
                m_comboBoxPreambleLength.Enabled = false;
                m_checkBoxAutoRts.Enabled = false;
            }
            // Emptying the sync text fires its TextChanged handler, which cannot parse an empty
            // string and so leaves SyncCharacter unchanged.
            m_textBoxSyncChar.ResetText();

            // The oscillator box is the only one filled and editable before a framing is chosen.
            // Its value comes from the device, and m_prevOscillatorFrequency is set to match so
            // the validating handler treats that text as unchanged.
            m_textBoxOscFreq.Enabled = true;
            m_textBoxOscFreq.Text = m_device.CommunicationConfiguration.Oscillator.ToString();
            m_prevOscillatorFrequency = m_device.CommunicationConfiguration.Oscillator;
            // Emptying the bit rate fires its TextChanged handler; ValidateBitRate ignores empty
            // text.
            m_textBoxBitRate.ResetText();

            // Each list below loses its selection and text but keeps its items; the handlers
            // return early on a null selection, so m_commCfg is not touched.
            m_comboBoxSyncCharSize.SelectedItem = null;
            m_comboBoxSyncCharSize.ResetText();

            m_comboBoxStopBits.SelectedItem = null;
            m_comboBoxStopBits.ResetText();

            m_comboBoxRxTimingSrc.SelectedItem = null;
            m_comboBoxRxTimingSrc.ResetText();

            m_comboBoxTxTimingSrc.SelectedItem = null;
            m_comboBoxTxTimingSrc.ResetText();

            m_comboBoxCharSize.SelectedItem = null;
            m_comboBoxCharSize.ResetText();

            m_comboBoxParity.SelectedItem = null;
            m_comboBoxParity.ResetText();

            m_comboBoxIdleMode.SelectedItem = null;
            m_comboBoxIdleMode.ResetText();

            m_comboBoxTsetDirection.SelectedItem = null;
            m_comboBoxTsetDirection.ResetText();

            m_comboBoxIntLoopback.SelectedItem = null;
            m_comboBoxIntLoopback.ResetText();

            m_comboBoxSdlcAddrMode.SelectedItem = null;
            m_comboBoxSdlcAddrMode.ResetText();

            m_comboBoxDpllSrc.SelectedItem = null;
            m_comboBoxDpllSrc.ResetText();

            m_comboBoxSdlcAddrChar.SelectedItem = null;
            m_comboBoxSdlcAddrChar.ResetText();

            m_comboBoxPreTxDelay.SelectedItem = null;
            m_comboBoxPreTxDelay.ResetText();

            m_comboBoxPostTxDelay.SelectedItem = null;
            m_comboBoxPostTxDelay.ResetText();

            m_comboBoxSdlcShareFlags.SelectedItem = null;
            m_comboBoxSdlcShareFlags.ResetText();

            m_comboBoxCrcPreset.SelectedItem = null;
            m_comboBoxCrcPreset.ResetText();

            m_comboBoxBrgSrc.SelectedItem = null;
            m_comboBoxBrgSrc.ResetText();

            m_comboBoxCrcPoly.SelectedItem = null;
            m_comboBoxCrcPoly.ResetText();

            m_comboBoxPreamblePattern.SelectedItem = null;
            m_comboBoxPreamblePattern.ResetText();

            m_comboBoxPreambleLength.SelectedItem = null;
            m_comboBoxPreambleLength.ResetText();
        }

        /// <summary>
        /// Refreshes the device's settings to be viewed by the user.
        /// </summary>
        public void RefreshSettings()
        {
            // In advanced mode every control is reselected from m_commCfg, which reruns each
            // handler and writes the same values back. Outside advanced mode the selections stay
            // as they are and only the oscillator and, when enabled, bit rate text follow
            // m_commCfg.
            if (m_advancedMode)
            {
                m_textBoxCommConfig.Text = m_commCfg.ConfigVersion.ToString();

                // Lists filled with enum values are selected with the enum; clock encoding,
                // address character, delays, character size, preamble and on/off lists hold
                // strings and need text that matches an item exactly.
                m_comboBoxElecIntf.SelectedItem = m_commCfg.Electrical;
                m_comboBoxClockEncoding.SelectedItem = m_commCfg.ClockEncoding.ToString();
                m_comboBoxFraming.SelectedItem = m_commCfg.Framing;
                m_comboBoxSdlcAddrMode.SelectedItem = m_commCfg.SdlcAddressMode;
                // X2 gives two uppercase hex digits, matching the 00 to FF items, so an address of
                // 10 selects "0A".
                m_comboBoxSdlcAddrChar.SelectedItem = m_commCfg.SdlcAddress.ToString("X2");
                m_comboBoxSdlcShareFlags.SelectedItem = m_commCfg.SdlcFlagsShareZero ? global::ZentaZoConfig.Properties.Resources.On : global::ZentaZoConfig.Properties.Resources.Off;
                // Setting the text fires TextChanged, which parses the hex straight back into
                // SyncCharacter.
                m_textBoxSyncChar.Text = m_commCfg.SyncCharacter.ToString("X");
                m_comboBoxRxTimingSrc.SelectedItem = m_commCfg.RsetSource;
                m_comboBoxTxTimingSrc.SelectedItem = m_commCfg.TsetSource;
                m_comboBoxTsetDirection.SelectedItem = m_commCfg.TsetFromHere ? global::ZentaZoConfig.Properties.Resources.Output : global::ZentaZoConfig.Properties.Resources.Input;
                m_comboBoxDpllSrc.SelectedItem = m_commCfg.DpllBaseFromRset ? global::ZentaZoConfig.Properties.Resources.ExternalRset : global::ZentaZoConfig.Properties.Resources.InternalBrg;
                m_comboBoxPreTxDelay.SelectedItem = m_commCfg.PreTxDelayTime.ToString();
                m_comboBoxPostTxDelay.SelectedItem = m_commCfg.PostTxDelayTime.ToString();
                m_comboBoxCrcPreset.SelectedItem = m_commCfg.CrcPresetOnes ? global::ZentaZoConfig.Properties.Resources.Ones : global::ZentaZoConfig.Properties.Resources.Zeroes;
                m_comboBoxCrcPoly.SelectedItem = m_commCfg.CrcPolynomial;

                // The sync size list holds boxed int items, so the byte is cast to int; a boxed
                // byte would not equal any item and nothing would be selected.
                m_comboBoxSyncCharSize.SelectedItem = (int)m_commCfg.SyncCharacterSize;

                // Stop bits and parity are stored as list positions 0, 1 or 2, so they are
                // selected by index; an index outside the list makes the ComboBox throw.
                m_comboBoxStopBits.SelectedIndex = m_commCfg.StopBits;

                m_comboBoxCharSize.SelectedItem = m_commCfg.CharacterSize.ToString();

                m_comboBoxParity.SelectedIndex = m_commCfg.Parity;

                m_comboBoxIdleMode.SelectedItem = m_commCfg.IdleMode;

                m_comboBoxPreambleLength.SelectedItem = m_commCfg.PreambleLength.ToString();

                m_comboBoxPreamblePattern.SelectedItem = m_commCfg.PreamblePattern.ToString();

                m_comboBoxIntLoopback.SelectedItem = m_commCfg.Loopback ? global::ZentaZoConfig.Properties.Resources.On : global::ZentaZoConfig.Properties.Resources.Off;

                m_textBoxOscFreq.Text = m_commCfg.Oscillator.ToString();

                m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();

                m_comboBoxBrgSrc.SelectedItem = m_commCfg.BrgSourceFromRset ? global::ZentaZoConfig.Properties.Resources.ExternalRset : global::ZentaZoConfig.Properties.Resources.InternalSource;
            }

            // Runs in both modes, so after a set or save the oscillator box shows
            // m_commCfg.Oscillator.
            m_textBoxOscFreq.Text = m_commCfg.Oscillator.ToString();

            // A disabled bit rate box was emptied by the timing rules because the current clocking
            // has no bit rate, so it stays empty.
            if (m_textBoxBitRate.Enabled)
            {
                m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();
            }
        }

        /// <summary>
        /// Validates the form and checks to make sure all comboboxes are selected.
        /// </summary>
        /// <returns>False when an enabled combo box has no selection.</returns>
        private bool ValidateForm()
        {
            // Walks only the form's direct children, so text boxes and the Auto RTS box inside the
            // group box are not checked. The first enabled combo box with no selection, including
            // one that only shows the prompt text, shows the message, takes focus and fails the
            // check. Disabled boxes pass even when empty.
            foreach (Control c in Controls)
            {
                // Check to see if the current control is a combobox.
                if (c is ComboBox)
                {
                    // Typecast that control to a ComboBox to access that
                    // control's properties.
                    ComboBox cb = (ComboBox)c;

                    // Check to see if a selection has not been made.
                    if (cb.SelectedIndex == -1 && cb.Enabled)
                    {
                        MessageBox.Show(global::ZentaZoConfig.Properties.Resources.ValidationError);
                        cb.Focus();
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the character size list for the current framing and parity. With no framing
        /// selected it returns without clearing, so the old list stays.
        /// </summary>
        private void PopulateCharSizeComboBox()
        {
            if (m_comboBoxFraming.SelectedItem != null)
            {
                m_comboBoxCharSize.Items.Clear();

                // CharacterSync outside advanced mode offers two sizes that depend on parity: 6 or 8
                // when parity is None, otherwise 5 or 7, including when no parity is selected yet.
                // The test needs the None resource to equal the designer item "None". With no
                // framing selected the list is left unchanged.
                if (m_commCfg.Framing == ValneNia.Framing.CharacterSync && !m_advancedMode)
                {
                    // SelectedItem.Equals compares the designer's string item with the resource
                    // string by value.
                    if (m_comboBoxParity.SelectedItem != null && m_comboBoxParity.SelectedItem.Equals(global::ZentaZoConfig.Properties.Resources.None))
                    {
                        m_comboBoxCharSize.Items.Add("6");
                        m_comboBoxCharSize.Items.Add("8");
                    } 
                    else
                    {
                        m_comboBoxCharSize.Items.Add("5");
                        m_comboBoxCharSize.Items.Add("7");
                    }
                }
                else
                {
                    // All other framings, and advanced mode, get 5 through 8 in ascending order,
                    // so the last index is always 8 in this branch.
                    m_comboBoxCharSize.BeginUpdate();
                    for (int i = 5; i <= 8; i++)
                    {
                        m_comboBoxCharSize.Items.Add(i.ToString());
                    }
                    m_comboBoxCharSize.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Items are boxed ints, not strings: the handler narrows them with Convert.ToByte and
        /// callers select with int values. Clearing first drops any earlier selection.
        /// </summary>
        private void PopulateSyncCharSizeComboBox()
        {
            m_comboBoxSyncCharSize.Items.Clear();
            
            if (!m_advancedMode)
            {
                // Outside advanced mode, a size of 0 is offered only for Raw and ExternalSync. The
                // raw and external sync configuration relies on that entry when it selects 0.
                if (m_commCfg.Framing == ValneNia.Framing.Raw || m_commCfg.Framing == ValneNia.Framing.ExternalSync)
                    m_comboBoxSyncCharSize.Items.Add(0);

                m_comboBoxSyncCharSize.Items.Add(16);
                m_comboBoxSyncCharSize.Items.Add(12);
                m_comboBoxSyncCharSize.Items.Add(8);
                m_comboBoxSyncCharSize.Items.Add(6);
            }
            else
            {
                // Advanced mode always offers 0, placed last, whatever the framing.
                m_comboBoxSyncCharSize.Items.Add(16);
                m_comboBoxSyncCharSize.Items.Add(12);
                m_comboBoxSyncCharSize.Items.Add(8);
                m_comboBoxSyncCharSize.Items.Add(6);
                m_comboBoxSyncCharSize.Items.Add(0);
            }
        }

        /// <summary>
        /// Populates the framing combobox.
        /// </summary>
        private void PopulateFramingComboBox()
        {
            // Framing values are added in declaration order without Unspecified, with the two
            // string entries inserted right after CharacterSync, so the list mixes Framing values
            // and strings. Code reading the selection must test the text for those two before
            // casting to Framing.
            m_comboBoxFraming.Items.Clear();

            m_comboBoxFraming.BeginUpdate();

            // CharacterSync is followed by two plain string entries, "Monosync" and "Bisync". The
            // framing handler, import and the advanced-mode switch identify them by text. Their
            // spelling must match those comparisons and the Monosync/Bisync resources.
            foreach (ValneNia.Framing f in Enum.GetValues(typeof(ValneNia.Framing)))
            {
                if (f != ValneNia.Framing.Unspecified)
                {
                    m_comboBoxFraming.Items.Add(f);
                }

                if (f == ValneNia.Framing.CharacterSync)
                {
                    m_comboBoxFraming.Items.Add("Monosync");
                    m_comboBoxFraming.Items.Add("Bisync");
                }
            }
            m_comboBoxFraming.Text = global::ZentaZoConfig.Properties.Resources.Select;
            m_comboBoxFraming.EndUpdate();
        }

        /// <summary>
        /// Populates the electrical interface combobox.
        /// </summary>
        private void PopulateElecIntfComboBox()
        {
            // Items are Electrical values, so RefreshSettings, the ConfigureFor methods and import
            // select them with the enum directly.
            m_comboBoxElecIntf.Items.Clear();

            m_comboBoxElecIntf.BeginUpdate();

            if (!m_advancedMode)
            {
                // Outside advanced mode these two subtypes are offered RS-232 only. Every other
                // subtype, and advanced mode, get all interfaces except Unspecified.
                if (m_device.DeviceType == ValneNia.DeviceSubtype.Subtype5103 || m_device.DeviceType == ValneNia.DeviceSubtype.Subtype5103e)
                {
                    m_comboBoxElecIntf.Items.Add(ValneNia.Electrical.RS232);
                }
                else
                {
                    foreach (ValneNia.Electrical e in Enum.GetValues(typeof(ValneNia.Electrical)))
                    {
                        if (e != ValneNia.Electrical.Unspecified)
                        {
                            m_comboBoxElecIntf.Items.Add(e);
                        }
                    }
                }
            }
            else
            {
                foreach (ValneNia.Electrical e in Enum.GetValues(typeof(ValneNia.Electrical)))
                {
                    if (e != ValneNia.Electrical.Unspecified)
                    {
                        m_comboBoxElecIntf.Items.Add(e);
                    }
                }
            }

            m_comboBoxElecIntf.EndUpdate();
        }

        /// <summary>
        /// Populates the clock encoding combobox.
        /// </summary>
        private void PopulateClockEncodingComboBox()
        {
            // Unlike the other enum lists this one holds names as strings, so every reader parses
            // the text back with Enum.Parse and every writer selects with ToString().
            m_comboBoxClockEncoding.Items.Clear();

            m_comboBoxClockEncoding.BeginUpdate();

            foreach (string c in Enum.GetNames(typeof(ValneNia.ClockEncodingMethod)))
            {
                // Unspecified is recognised by comparing names, because the loop walks strings
                // rather than values.
                if (c != Enum.GetName(typeof(ValneNia.ClockEncodingMethod), ValneNia.ClockEncodingMethod.Unspecified))
                {
                    // Nrzi and Nrzisz are the only names filtered by subtype; every other name
                    // except Unspecified is listed in both modes.
                    if (Enum.Parse(typeof(ValneNia.ClockEncodingMethod), c).Equals(ValneNia.ClockEncodingMethod.Nrzi) ||
                        Enum.Parse(typeof(ValneNia.ClockEncodingMethod), c).Equals(ValneNia.ClockEncodingMethod.Nrzisz))
                    {
                        if (!m_advancedMode)
                        {
                            // Only some devices support this encoding outside of advanced mode.
                            if (m_device.DeviceType == ValneNia.DeviceSubtype.Subtype3514 || m_device.DeviceType == ValneNia.DeviceSubtype.Subtype5104 || m_device.DeviceType == ValneNia.DeviceSubtype.Subtype5104e)
                            {
                                m_comboBoxClockEncoding.Items.Add(c);
                            }
                        }
                        else
                        {
                            m_comboBoxClockEncoding.Items.Add(c);
                        }
                    }
                    else
                    {
                        m_comboBoxClockEncoding.Items.Add(c);
                    }
                }
            }

            // Set the clock encoding method if the device is virtual.
            if (m_device.IsVirtualDevice)
            {
                // ConfigureForAdvanced enables the box again straight after this call, so in
                // advanced mode a virtual device can still choose an encoding.
                m_comboBoxClockEncoding.Enabled = false;
                m_comboBoxClockEncoding.ResetText();
            }
            else
            {
                // Filling does not select anything; the prompt text stays until the user or a
                // ConfigureFor method picks an encoding.
                m_comboBoxClockEncoding.Text = global::ZentaZoConfig.Properties.Resources.Select;
            }

            m_comboBoxClockEncoding.EndUpdate();
        }

        /// <summary>
        /// Populates the idle mode combobox.
        /// </summary>
        private void PopulateIdleModeComboBox()
        {
            // Items are IdleMode values, so callers select with the enum; a stored mode missing
            // from the short Sync and Mark list is simply not selected.
            m_comboBoxIdleMode.Items.Clear();

            m_comboBoxIdleMode.BeginUpdate();

            // The three listed subtypes and advanced mode get every idle mode; all others get only
            // Sync and Mark.
            if (m_device.DeviceType == ValneNia.DeviceSubtype.Subtype3514 || m_device.DeviceType == ValneNia.DeviceSubtype.Subtype5104 || m_device.DeviceType == ValneNia.DeviceSubtype.Subtype5104e || m_advancedMode)
            {
                foreach (ValneNia.IdleMode mode in Enum.GetValues(typeof(ValneNia.IdleMode)))
                {
                    if (mode != ValneNia.IdleMode.Unspecified)
                    {
                        m_comboBoxIdleMode.Items.Add(mode);
                    }
                }
            }
            else
            {
                m_comboBoxIdleMode.Items.Add(ValneNia.IdleMode.Sync);
                m_comboBoxIdleMode.Items.Add(ValneNia.IdleMode.Mark);
            }

            m_comboBoxIdleMode.EndUpdate();
        }

        /// <summary>
        /// Populates the sdlc address mode combobox.
        /// </summary>
        private void PopulateSdlcAddrModeComboBox()
        {
            // Lists every AddressMode except Unspecified in both modes; the address mode handler
            // decides whether the address character is usable.
            m_comboBoxSdlcAddrMode.Items.Clear();

            m_comboBoxSdlcAddrMode.BeginUpdate();

            foreach (ValneNia.AddressMode mode in Enum.GetValues(typeof(ValneNia.AddressMode)))
            {
                if (mode != ValneNia.AddressMode.Unspecified)
                {
                    m_comboBoxSdlcAddrMode.Items.Add(mode);
                }
            }

            m_comboBoxSdlcAddrMode.EndUpdate();
        }

        /// <summary>
        /// Populates the sdlc address character combobox.
        /// </summary>
        private void PopulateSdlcAddrCharComboBox()
        {
            // Builds 256 string items from 00 to FF. The handler parses the selected text as hex,
            // and selectors must use ToString("X2") to match, so 255 selects "FF".
            m_comboBoxSdlcAddrChar.Items.Clear();

            m_comboBoxSdlcAddrChar.BeginUpdate();

            // The counter is a ushort because a byte counter wraps from 0xFF to 0 and could never
            // reach 0x100, so the loop would not end.
            for (ushort i = 0x0; i < 0x100; i++)
            {
                m_comboBoxSdlcAddrChar.Items.Add(i.ToString("X2"));
            }

            m_comboBoxSdlcAddrChar.EndUpdate();
        }

        /// <summary>
        /// Populates the sdlc share flags combobox.
        /// </summary>
        private void PopulateSdlcShareFlagsComboBox()
        {
            // Index 0 is Off and 1 is On; UnconfigureForAdvanced and import select by those
            // indexes, so the order must stay.
            m_comboBoxSdlcShareFlags.Items.Clear();

            m_comboBoxSdlcShareFlags.Items.Add(global::ZentaZoConfig.Properties.Resources.Off);
            m_comboBoxSdlcShareFlags.Items.Add(global::ZentaZoConfig.Properties.Resources.On);
        }

        /// <summary>
        /// Populates the pre tx delay combobox.
        /// </summary>
        private void PopulatePreTxDelayComboBox()
        {
            // Fills 10001 string items, 0 through m_maximumDelayTime inclusive. Delays are
            // selected by decimal text, so a stored delay above the maximum matches no item and
            // does not become the selection.
            m_comboBoxPreTxDelay.Items.Clear();

            m_comboBoxPreTxDelay.BeginUpdate();

		    // BeginUpdate around the loop keeps ten thousand additions from redrawing the list one
		    // by one.
		    for (int i = 0; i <= m_maximumDelayTime; i++)
			    m_comboBoxPreTxDelay.Items.Add(i.ToString());

            m_comboBoxPreTxDelay.EndUpdate();

        }

        /// <summary>
        /// Populates the post tx delay combobox.
        /// </summary>
        private void PopulatePostTxDelayComboBox()
        {
            // Same 0 to m_maximumDelayTime string list as the pre-transmit delay; both are filled
            // once at load.
            m_comboBoxPostTxDelay.Items.Clear();

            m_comboBoxPostTxDelay.BeginUpdate();

		    for (int i = 0; i <= m_maximumDelayTime; i++)
			    m_comboBoxPostTxDelay.Items.Add(i.ToString());

            m_comboBoxPostTxDelay.EndUpdate();

        }

        /// <summary>
        /// Populates the Crc Polynomial combobox.
        /// </summary>
        private void PopulateCrcPolyComboBox()
        {
            // Items are Crc values. Outside advanced mode the list depends on the subtype and
            // m_commCfg.Framing, so it must be called after the framing is stored, and that branch
            // enables the box; callers that want it disabled set Enabled afterwards, as
            // ConfigureForAsync does.
            m_comboBoxCrcPoly.Items.Clear();

            m_comboBoxCrcPoly.BeginUpdate();

            if (!m_advancedMode)
            {
                if (m_device.DeviceType == ValneNia.DeviceSubtype.Subtype5104 || m_device.DeviceType == ValneNia.DeviceSubtype.Subtype5104e || m_device.DeviceType == ValneNia.DeviceSubtype.Subtype3514)
                {
                    foreach (ValneNia.Crc crc in Enum.GetValues(typeof(ValneNia.Crc)))
                    {
                        // The three listed subtypes get every polynomial except Unspecified, and also
                        // lose Crc32 when the framing is SDLC.
                        if (m_commCfg.Framing != ValneNia.Framing.Sdlc || crc != ValneNia.Crc.Crc32)
                        {
                            if (crc != ValneNia.Crc.Unspecified)
                            {
                                m_comboBoxCrcPoly.Items.Add(crc);
                            }
                        }
                    }
                }
                else
                {
                    if (m_commCfg.Framing == ValneNia.Framing.Sdlc)
                    {
                        m_comboBoxCrcPoly.Items.Add(ValneNia.Crc.Crc16);
                        m_comboBoxCrcPoly.Items.Add(ValneNia.Crc.Ccitt);
                        // Preselecting fires the polynomial handler, which enables the CRC preset
                        // because the choice is not Crc16. Framings not named here, such as async,
                        // Raw and ExternalSync, leave the list empty on these subtypes.
                        m_comboBoxCrcPoly.SelectedItem = ValneNia.Crc.Ccitt;
                    }                    
                    else if (m_commCfg.Framing == ValneNia.Framing.CharacterSync || m_commCfg.Framing == ValneNia.Framing.CharacterSyncNAH || 
                             m_commCfg.Framing == ValneNia.Framing.CharacterSyncISO1745 || m_commCfg.Framing == ValneNia.Framing.CharacterSyncISO2111)
                    {
                        // Character sync framings on the other subtypes get three polynomials with
                        // no preselection.
                        m_comboBoxCrcPoly.Items.Add(ValneNia.Crc.Crc16);
                        m_comboBoxCrcPoly.Items.Add(ValneNia.Crc.Crc32);
                        m_comboBoxCrcPoly.Items.Add(ValneNia.Crc.Ccitt);
                    }
                }

                m_comboBoxCrcPoly.Enabled = true;
            }
            else
            {
                // Advanced mode lists every polynomial except Unspecified and leaves Enabled to
                // the caller.
                foreach (ValneNia.Crc crc in Enum.GetValues(typeof(ValneNia.Crc)))
                {
                    if (crc != ValneNia.Crc.Unspecified)
                    {
                        m_comboBoxCrcPoly.Items.Add(crc);
                    }
                }
            }

            m_comboBoxCrcPoly.EndUpdate();
        }

        /// <summary>
        /// Holds pattern names as strings, like the clock encoding list; its handler parses the
        /// text back and callers select with ToString().
        /// </summary>
        private void PopulatePreamblePatternComboBox()
        {
            m_comboBoxPreamblePattern.Items.Clear();

            m_comboBoxPreamblePattern.BeginUpdate();

            foreach (string p in Enum.GetNames(typeof(ValneNia.PreamblePattern)))
            {
                if (!p.Equals(ValneNia.PreamblePattern.Unspecified.ToString()))
                {
                    m_comboBoxPreamblePattern.Items.Add(p);
                }
            }

            m_comboBoxPreamblePattern.EndUpdate();
        }


        /// <summary>
        /// Offers "0" and the powers of two 1, 2, 4 and 8. Math.Pow returns a double, and a whole
        /// double's ToString has no decimal point, so the items read "1", "2", "4" and "8" and
        /// match PreambleLength.ToString().
        /// </summary>
        private void PopulatePreambleLengthComboBox()
        {
            m_comboBoxPreambleLength.Items.Clear();

            m_comboBoxPreambleLength.BeginUpdate();

            m_comboBoxPreambleLength.Items.Add("0");
            for( int i = 0 ; i < 4 ; i++)
            {
                m_comboBoxPreambleLength.Items.Add(Math.Pow(2,i).ToString());
            }

            m_comboBoxPreambleLength.EndUpdate();
        }

        /// <summary>
        /// Index 0 is Zeroes and 1 is Ones; import and UnconfigureForAdvanced select by those
        /// indexes.
        /// </summary>
        private void PopulateCrcPresetComboBox()
        {
            m_comboBoxCrcPreset.Items.Clear();

            m_comboBoxCrcPreset.Items.Add(global::ZentaZoConfig.Properties.Resources.Zeroes);
            m_comboBoxCrcPreset.Items.Add(global::ZentaZoConfig.Properties.Resources.Ones);
        }

        /// <summary>
        /// Index 0 is Off and 1 is On; the loopback handler falls back to index 0 when the user
        /// declines, and import selects by index.
        /// </summary>
        private void PopulateIntLoopbackComboBox()
        {
            m_comboBoxIntLoopback.Items.Clear();

            m_comboBoxIntLoopback.Items.Add(global::ZentaZoConfig.Properties.Resources.Off);
            m_comboBoxIntLoopback.Items.Add(global::ZentaZoConfig.Properties.Resources.On);
        }

        /// <summary>
        /// Populates the rx timing source combobox.
        /// </summary>
        private void PopulateRxTimingSrcComboBox()
        {
            // Items are TimingSource values. Only the None-encoding branch outside advanced mode
            // enables the box; the DPLL branch preselects Dpll and leaves Enabled as it was, which
            // is disabled when called from the clock encoding handler.
            m_comboBoxRxTimingSrc.Items.Clear();

            // Async always offers BRG and the system clock. Other framings outside advanced mode
            // need a clock encoding selection, since its text is parsed below. None lets the
            // user choose the source; any other encoding forces DPLL.
            if (m_comboBoxFraming.SelectedItem != null && m_commCfg.Framing == ValneNia.Framing.Async)
            {
                m_comboBoxRxTimingSrc.Items.Add(ValneNia.TimingSource.Brg);
                m_comboBoxRxTimingSrc.Items.Add(ValneNia.TimingSource.SystemClock);
            }
            else
            {
                if (!m_advancedMode)
                {
                    if ((ValneNia.ClockEncodingMethod)Enum.Parse(typeof(ValneNia.ClockEncodingMethod), m_comboBoxClockEncoding.SelectedItem.ToString()) == ValneNia.ClockEncodingMethod.None)
                    {
                        m_comboBoxRxTimingSrc.Items.Add(ValneNia.TimingSource.SystemClock);
                        m_comboBoxRxTimingSrc.Items.Add(ValneNia.TimingSource.Brg);
                        m_comboBoxRxTimingSrc.Items.Add(ValneNia.TimingSource.Rset);

                        m_comboBoxRxTimingSrc.Text = global::ZentaZoConfig.Properties.Resources.Select;
                        m_comboBoxRxTimingSrc.Enabled = true;
                    }
                    else
                    {
                        m_comboBoxRxTimingSrc.Items.Add(ValneNia.TimingSource.Dpll);
                        // Selecting Dpll fires the Rx handler, which clears the dependent boxes
                        // and fills the Tx list for a DPLL receive clock.
                        m_comboBoxRxTimingSrc.SelectedItem = ValneNia.TimingSource.Dpll;
                    }
                }
                else
                {
                    // Advanced mode offers all four sources with no selection.
                    m_comboBoxRxTimingSrc.Items.Add(ValneNia.TimingSource.SystemClock);
                    m_comboBoxRxTimingSrc.Items.Add(ValneNia.TimingSource.Brg);
                    m_comboBoxRxTimingSrc.Items.Add(ValneNia.TimingSource.Rset);
                    m_comboBoxRxTimingSrc.Items.Add(ValneNia.TimingSource.Dpll);
                }
            }
        }

        /// <summary>
        /// Populates the tx timing source combobox.
        /// </summary>
        private void PopulateTxTimingSrcComboBox()
        {
            // Builds the Tx list from framing, clock encoding and the Rx selection. Outside
            // advanced mode and outside async it casts the Rx selection, so the Rx box needs one
            // first; the Rx handler calls this only after a selection is made.
            m_comboBoxTxTimingSrc.Items.Clear();

            if (m_comboBoxFraming.SelectedItem != null && m_commCfg.Framing == ValneNia.Framing.Async)
            {
                m_comboBoxTxTimingSrc.Items.Add(ValneNia.TimingSource.Brg);
                m_comboBoxTxTimingSrc.Items.Add(ValneNia.TimingSource.Tset);
            }
            else
            {
                if (!m_advancedMode)
                {
                    if ((ValneNia.ClockEncodingMethod)Enum.Parse(typeof(ValneNia.ClockEncodingMethod), m_comboBoxClockEncoding.SelectedItem.ToString()) == ValneNia.ClockEncodingMethod.None)
                    {
                        // Both branches add Tset, SystemClock and Brg in the same order, so with
                        // None encoding the Rx choice changes only the enable rule below, not the
                        // list.
                        if ((ValneNia.TimingSource)m_comboBoxRxTimingSrc.SelectedItem == ValneNia.TimingSource.SystemClock ||
                            (ValneNia.TimingSource)m_comboBoxRxTimingSrc.SelectedItem == ValneNia.TimingSource.Brg)
                        {
                            m_comboBoxTxTimingSrc.Items.Add(ValneNia.TimingSource.Tset);
                            m_comboBoxTxTimingSrc.Items.Add(ValneNia.TimingSource.SystemClock);
                            m_comboBoxTxTimingSrc.Items.Add(ValneNia.TimingSource.Brg);
                        }
                        else
                        {
                            m_comboBoxTxTimingSrc.Items.Add(ValneNia.TimingSource.Tset);
                            m_comboBoxTxTimingSrc.Items.Add(ValneNia.TimingSource.SystemClock);
                            m_comboBoxTxTimingSrc.Items.Add(ValneNia.TimingSource.Brg);
                        }
                    }
                    else
                    {
                        // With any encoding other than None the transmit clock is limited to Dpll
                        // or Brg.
                        m_comboBoxTxTimingSrc.Items.Add(ValneNia.TimingSource.Dpll);
                        m_comboBoxTxTimingSrc.Items.Add(ValneNia.TimingSource.Brg);
                    }

                    // A BRG receive clock fixes the transmit clock to BRG and locks the box;
                    // selecting it fires the Tx handler, which applies the timing rules for that
                    // pair.
                    if ((ValneNia.TimingSource)m_comboBoxRxTimingSrc.SelectedItem == ValneNia.TimingSource.Brg)
                    {
                        m_comboBoxTxTimingSrc.Enabled = false;
                        m_comboBoxTxTimingSrc.SelectedItem = ValneNia.TimingSource.Brg;
                    }
                    else
                    {
                        // Any other receive clock leaves the transmit clock to the user, showing
                        // only the prompt.
                        m_comboBoxTxTimingSrc.Enabled = true;
                        m_comboBoxTxTimingSrc.Text = global::ZentaZoConfig.Properties.Resources.Select;
                    }
                }
                else
                {
                    // Advanced mode offers all four sources with no selection.
                    m_comboBoxTxTimingSrc.Items.Add(ValneNia.TimingSource.SystemClock);
                    m_comboBoxTxTimingSrc.Items.Add(ValneNia.TimingSource.Brg);
                    m_comboBoxTxTimingSrc.Items.Add(ValneNia.TimingSource.Tset);
                    m_comboBoxTxTimingSrc.Items.Add(ValneNia.TimingSource.Dpll);
                }
            }
        }

        /// <summary>
        /// ValidateChildren raises Validating on the children first, which commits a pending
        /// oscillator or bit rate edit into m_commCfg; ValidateForm then checks the combo boxes. On
        /// success the copies are written, read back and shown.
        /// </summary>
        private void setConfigButton_Click(object sender, EventArgs e)
        {
            ValidateChildren();
            if (!ValidateForm())
                return;
            SetConfig();
            GetConfig();
            RefreshSettings();
        }

        /// <summary>
        /// Visible only in advanced mode. After a Yes it passes m_commCfg to
        /// SaveCommunicationConfiguration and reads the configuration back; it neither runs
        /// ValidateForm nor writes the DCB.
        /// </summary>
        private void saveConfigButton_Click(object sender, EventArgs e)
        {
            // If the "yes" button is clicked, save the settings.
            if (MessageBox.Show(global::ZentaZoConfig.Properties.Resources.FactoryWarning, global::ZentaZoConfig.Properties.Resources.Warning, 
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                m_device.SaveCommunicationConfiguration(m_commCfg);

                GetConfig();
                RefreshSettings();
            }
        }

        /// <summary>
        /// Asks for a device before the window appears. OK with a port number of zero or more opens
        /// that device for read and write; a negative port number builds a virtual device from the
        /// chosen subtype. Any other result ends the application and m_device stays null.
        /// </summary>
        private void configForm_Load(object sender, EventArgs e)
        {
            // Create the device selection form to be used.
            m_formDeviceSelection = new DeviceSelectionForm();

            // Kept for OpenSettingsFile, which reads the embedded schema from this assembly's
            // resources.
            m_assembly = Assembly.GetExecutingAssembly();

            // Open the device selection form and check the result.
            if (m_formDeviceSelection.ShowDialog() == DialogResult.OK)
            {
                // The user has chosen a com port to monitor.
                if (m_formDeviceSelection.PortNumber >= 0)
                {
                    // Open the selected ZentaZo device.
                    m_device = new ValneNia(m_formDeviceSelection.DeviceInfo, ValneNia.FileAccess.ReadWriteAccess, ZentaZo.FileApi.CreationDisposition.OpenExisting);
                }
                else
                {
                    // Create a virtual ZentaZo instance.
                    m_device = new ValneNia(m_formDeviceSelection.DeviceSubType);
                }

                // Reads the working copies now; the Shown handler then runs SetDefaultSettings,
                // which displays the version and subtype from them.
                GetConfig();

                // Populate the comboboxes.
                PopulateElecIntfComboBox();
                // These lists depend only on the device and mode. Framing-dependent lists are
                // filled later by the ConfigureFor methods.
                PopulateFramingComboBox();
                PopulateClockEncodingComboBox();
                // The delay lists are filled only here; later code only changes their selection,
                // which lets import route delays through them.
                PopulatePreTxDelayComboBox();
                PopulatePostTxDelayComboBox();
                PopulateSdlcAddrModeComboBox();
                PopulateSdlcAddrCharComboBox();

                // Show the selected device in the title.
                this.Text = m_defaultTitle + " - " + m_formDeviceSelection.DeviceInfo;
            }
                // Otherwise, close the application.
            else
                Application.Exit();
        }

        /// <summary>
        /// Runs after Load, so m_device and the working copies are in place when SetDefaultSettings
        /// reads them.
        /// </summary>
        private void ConfigForm_Shown(object sender, EventArgs e)
        {
            // Mono still raises Shown after Load has called Application.Exit without a device.
            if (m_device != null)
                SetDefaultSettings();
        }

        /// <summary>
        /// Closing writes nothing to the device; edits not applied with Set Configuration are
        /// dropped with the form.
        /// </summary>
        private void ConfigForm_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        #region Elements On Change Events

        /// <summary>
        /// Each edit is parsed as hex and written straight into m_commCfg.SyncCharacter. An empty
        /// box, or text that is not a hex number, leaves the stored character as it was.
        /// </summary>
        private void m_textBoxSyncChar_TextChanged(object sender, EventArgs e)
        {
            uint syncChar;
            if (uint.TryParse(m_textBoxSyncChar.Text, System.Globalization.NumberStyles.HexNumber, null, out syncChar))
            {
                // The warning applies only to Monosync and only once per edit, when the parsed
                // value exceeds 0xFF, for example text "1A2".
                if (!m_syncCharTextBoxModified && Convert.ToString(m_comboBoxFraming.SelectedItem) == global::ZentaZoConfig.Properties.Resources.Monosync &&
                    syncChar > 0xFF)
                {
                    if (MessageBox.Show(global::ZentaZoConfig.Properties.Resources.SyncCharWarning, global::ZentaZoConfig.Properties.Resources.Warning, 
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    {
                        // Declining puts back the low byte of the stored character, which
                        // BitConverter returns first on a little-endian machine, so a stored
                        // 0x1234 shows "34". Setting the text reenters this handler before the
                        // flag is set, and that nested call stores 0x34 without warning.
                        byte[] sync = BitConverter.GetBytes(m_commCfg.SyncCharacter);
                        m_textBoxSyncChar.Text = string.Format("{0:X}", sync[0]);
                    }
                    m_syncCharTextBoxModified = true;
                }
                // Parses the current text rather than syncChar, because the declined branch may
                // have replaced it.
                m_commCfg.SyncCharacter = uint.Parse(m_textBoxSyncChar.Text, System.Globalization.NumberStyles.HexNumber);
            }                           
        }

        /// <summary>
        /// Clears the once-per-edit flag so the next edit can warn again.
        /// </summary>
        private void m_textBoxSyncChar_Validated(object sender, EventArgs e)
        {
            m_syncCharTextBoxModified = false;
        }

        /// <summary>
        /// Items are boxed ints, and Convert.ToByte narrows them, so selecting 16 stores 16.
        /// </summary>
        private void syncCharSizeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxSyncCharSize.SelectedItem != null)
            {
                m_commCfg.SyncCharacterSize = Convert.ToByte(m_comboBoxSyncCharSize.SelectedItem);
            }
        }

        /// <summary>
        /// Maps the designer items to 0, 1 and 2. The comparisons use the One and OnePointFive
        /// resources, so those must equal "1" and "1.5"; anything else, including "2", stores 2.
        /// </summary>
        private void stopBitsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxStopBits.SelectedItem != null)
            {
                if (m_comboBoxStopBits.SelectedItem.Equals(global::ZentaZoConfig.Properties.Resources.One))
                {
                    m_commCfg.StopBits = 0;
                }
                else if (m_comboBoxStopBits.SelectedItem.Equals(global::ZentaZoConfig.Properties.Resources.OnePointFive))
                {
                    m_commCfg.StopBits = 1;
                }
                else
                {
                    m_commCfg.StopBits = 2;
                }
            }
        }

        private void elecIntfComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxElecIntf.SelectedItem != null)
            {
                ValneNia.Electrical elecIntf = (ValneNia.Electrical)m_comboBoxElecIntf.SelectedItem;

                if (!m_advancedMode)
                {
                    // Auto RTS is offered only for the two RS-485 interfaces; disabling the box
                    // does not change its checked state or m_dcb.RtsControl.
                    if (elecIntf == ValneNia.Electrical.RS485 || elecIntf == ValneNia.Electrical.RS485T)
                    {
                        m_checkBoxAutoRts.Enabled = true;
                    }
                    else
                    {
                        m_checkBoxAutoRts.Enabled = false;
                    }

                    // Warn the user before selecting a loopback interface.
                    if (elecIntf == ValneNia.Electrical.LoopDiff || elecIntf == ValneNia.Electrical.Loop )
                    {
                        if (MessageBox.Show(global::ZentaZoConfig.Properties.Resources.LoopWarning, global::ZentaZoConfig.Properties.Resources.Warning, 
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        {
                            // Declining reselects the stored interface, which reenters this
                            // handler with that value before the outer call continues.
                            m_comboBoxElecIntf.SelectedItem = m_commCfg.Electrical;
                        }

                    }
                }

                // Reads SelectedItem again rather than elecIntf, so after a declined loop choice
                // the reselected interface is what gets stored.
                m_commCfg.Electrical = (ValneNia.Electrical)m_comboBoxElecIntf.SelectedItem;
            }
        }

        private void rxTimingSrcComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxRxTimingSrc.SelectedItem != null)
            {
                if (!m_advancedMode)
                {
                    if (m_comboBoxFraming.SelectedItem != null && m_commCfg.Framing == ValneNia.Framing.Async)
                    {
                        // For async the Tx list is rebuilt and HandleAsyncTimingSrc sets the
                        // dependent boxes, then the handler returns.
                        PopulateTxTimingSrcComboBox();
                        HandleAsyncTimingSrc();
                        return;
                    }
                    else
                    {

                        // Other framings first clear TSET direction, DPLL source, BRG source and
                        // bit rate, then rebuild the Tx list for the new receive clock.
                        UnconfigureForTimingSrc();

                        PopulateTxTimingSrcComboBox();
                    }
                }

                m_commCfg.RsetSource = (ValneNia.TimingSource)m_comboBoxRxTimingSrc.SelectedItem;
            }
        }

        /// <summary>
        /// Items are strings such as "8", which Convert.ToByte parses.
        /// </summary>
        private void charSizeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxCharSize.SelectedItem != null)
            {
                m_commCfg.CharacterSize = Convert.ToByte(m_comboBoxCharSize.SelectedItem);
            }
        }

        /// <summary>
        /// Outside advanced mode a parity change rebuilds the size list, because CharacterSync ties
        /// the offered sizes to parity.
        /// </summary>
        private void parityComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxParity.SelectedItem != null)
            {
                if (!m_advancedMode)
                {
                    PopulateCharSizeComboBox();
                    // Picking the last item gives 8 bits without parity and 7 with parity for
                    // CharacterSync outside advanced mode. Other framings have the full 5–8 list, so 8
                    // is chosen.
                    m_comboBoxCharSize.SelectedIndex = m_comboBoxCharSize.Items.Count - 1;
                }

                // Parity is stored as its list position: None 0, Odd 1, Even 2.
                m_commCfg.Parity = (byte)m_comboBoxParity.SelectedIndex;
            }
        }

        /// <summary>
        /// Outside advanced mode a framing change first undoes the controls of the previous
        /// framing, held in m_prevFraming, and then configures for the new one. In advanced mode
        /// only the choice is stored in m_commCfg, and every control stays enabled.
        /// </summary>
        private void framingComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxFraming.SelectedItem != null && !m_advancedMode)
            {
                // Revert changes.
                switch (m_prevFraming)
                {
                    case ValneNia.Framing.Sdlc:
                        UnconfigureForSdlc();
                        break;
                    case ValneNia.Framing.Async:
                        UnconfigureForAsync();
                        break;
                    case ValneNia.Framing.CharacterSync:
                    case ValneNia.Framing.CharacterSyncNAH:
                    case ValneNia.Framing.CharacterSyncISO1745:                    
                    case ValneNia.Framing.CharacterSyncISO2111:
                        UnconfigureForCharacterSync();
                        break;
                    case ValneNia.Framing.Raw:
                        UnconfigureForRaw();
                        break;
                    case ValneNia.Framing.ExternalSync:
                        UnconfigureForExternalSync();
                        break;
                }

                // The two string entries cannot be cast to Framing, so the text is tested before
                // any cast.
                if (m_comboBoxFraming.SelectedItem.ToString() != "Monosync" && 
                    m_comboBoxFraming.SelectedItem.ToString() != "Bisync")
                {
                    m_prevFraming = (ValneNia.Framing)m_comboBoxFraming.SelectedItem;
                }
                else
                {
                    // Monosync and Bisync are remembered as CharacterSync. The next change then runs
                    // UnconfigureForCharacterSync, which also clears m_monoSync and m_biSync.
                    m_prevFraming = ValneNia.Framing.CharacterSync;
                }

                // Config
                if (m_comboBoxFraming.SelectedItem.ToString() != "Monosync" && 
                    m_comboBoxFraming.SelectedItem.ToString() != "Bisync")
                {
                    // The framing is stored before the ConfigureFor call because the Populate
                    // methods it calls read m_commCfg.Framing.
                    m_commCfg.Framing = (ValneNia.Framing)m_comboBoxFraming.SelectedItem;

                    switch ((ValneNia.Framing)m_comboBoxFraming.SelectedItem)
                    {
                        case ValneNia.Framing.Async:
                            ConfigureForAsync();
                            break;
                        case ValneNia.Framing.CharacterSync:                        
                        case ValneNia.Framing.CharacterSyncNAH:
                        case ValneNia.Framing.CharacterSyncISO1745:                       
                        case ValneNia.Framing.CharacterSyncISO2111:
                            // The selected Framing value is passed so a virtual device loads
                            // defaults for that exact variant.
                            ConfigureForCharacterSync((ZentaZo.ValneNia.Framing)m_comboBoxFraming.SelectedItem);
                            break;
                        case ValneNia.Framing.Raw:
                            ConfigureForRaw();
                            break;
                        case ValneNia.Framing.Sdlc:
                            ConfigureForSdlc();
                            break;
                        case ValneNia.Framing.ExternalSync:
                            ConfigureForExternalSync();
                            break;
                    }
                }
                else
                {
                    // The device only sees CharacterSync for Monosync and Bisync. m_monoSync or
                    // m_biSync records the real choice. That flag fixes the sync size in
                    // ConfigureForCharacterSync and adds the Type attribute on export.
                    m_commCfg.Framing = ValneNia.Framing.CharacterSync;

                    // Config
                    if (m_comboBoxFraming.SelectedItem.ToString() == "Monosync")
                    {
                        // Only the matching flag is set here; UnconfigureForCharacterSync clears
                        // both whenever a character sync framing is left.
                        m_monoSync = true;
                    }
                    else
                    {
                        m_biSync = true;
                    }
                    ConfigureForCharacterSync(ValneNia.Framing.CharacterSync);
                }
            }
            else if (m_comboBoxFraming.SelectedItem != null)
            {
                // Monosync and Bisync are CharacterSync to the device, and their flags record the choice.
                m_monoSync = m_comboBoxFraming.SelectedItem.ToString() == "Monosync";
                m_biSync = m_comboBoxFraming.SelectedItem.ToString() == "Bisync";
                m_commCfg.Framing = (m_monoSync || m_biSync) ? ValneNia.Framing.CharacterSync : (ValneNia.Framing)m_comboBoxFraming.SelectedItem;
            }

        }

        /// <summary>
        /// Stores the transmit clock; outside advanced mode it first resets and then sets the
        /// controls that depend on the receive and transmit pair.
        /// </summary>
        private void txTimingSrcComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxTxTimingSrc.SelectedItem != null)
            {
                if (!m_advancedMode)
                {
                    if (m_comboBoxFraming.SelectedItem != null && m_commCfg.Framing == ValneNia.Framing.Async)
                    {
                        // For async the shared rules in HandleAsyncTimingSrc set the dependent
                        // boxes and the handler returns.
                        HandleAsyncTimingSrc();
                        return;
                    }
                    else
                    {
                        // Reset the unneeded options.
                        UnconfigureForTimingSrc();

                        // With None encoding the outcomes are as follows. Rx system with Tx TSET
                        // gives TSET input and no bit rate. Rx system with any other Tx gives TSET
                        // output and the internal BRG. Rx BRG gives TSET output and the internal
                        // BRG. Rx RSET or DPLL with Tx system gives TSET input and no bit rate. Rx
                        // RSET or DPLL with any other Tx gives TSET input and the internal BRG.
                        if ((ValneNia.ClockEncodingMethod)Enum.Parse(typeof(ValneNia.ClockEncodingMethod), m_comboBoxClockEncoding.SelectedItem.ToString()) == ValneNia.ClockEncodingMethod.None)
                        {
                            // RXCLKSRC = SYSTEM
                            if ((ValneNia.TimingSource)m_comboBoxRxTimingSrc.SelectedItem == ValneNia.TimingSource.SystemClock)
                            {
                                // TXCLKSRC = TSET
                                if ((ValneNia.TimingSource)m_comboBoxTxTimingSrc.SelectedItem == ValneNia.TimingSource.Tset)
                                {
                                    // Selecting a TSET direction fires its handler, which writes
                                    // TsetFromHere at once.
                                    m_comboBoxTsetDirection.SelectedItem = global::ZentaZoConfig.Properties.Resources.Input;
                                    m_textBoxBitRate.ResetText();
                                    m_textBoxBitRate.Enabled = false;
                                    m_comboBoxBrgSrc.ResetText();
                                    m_comboBoxBrgSrc.SelectedItem = null;
                                    // SelectedItem null and SelectedIndex -1 are both set; the BRG
                                    // handler ignores the empty selection, so BrgSourceFromRset
                                    // keeps its value.
                                    m_comboBoxBrgSrc.SelectedIndex = -1;
                                }

                                // TXCLKSRC = SYSTEM || BRG || DPLL
                                else
                                {
                                    m_comboBoxTsetDirection.SelectedItem = global::ZentaZoConfig.Properties.Resources.Output;
                                    // Filling the bit rate from m_commCfg fires TextChanged; the
                                    // box is not focused, so ValidateBitRate snaps and stores the
                                    // value again.
                                    m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();
                                    m_textBoxBitRate.Enabled = true;
                                    // The BRG source is set to internal while its box stays
                                    // disabled from UnconfigureForTimingSrc, so the user cannot
                                    // change it in this case.
                                    m_comboBoxBrgSrc.SelectedItem = global::ZentaZoConfig.Properties.Resources.InternalSource;
                                }
                            }
                            // RXCLKSRC = BRG
                            else if ((ValneNia.TimingSource)m_comboBoxRxTimingSrc.SelectedItem == ValneNia.TimingSource.Brg)
                            {
                                m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();
                                m_textBoxBitRate.Enabled = true;
                                m_comboBoxBrgSrc.SelectedItem = global::ZentaZoConfig.Properties.Resources.InternalSource;
                                // With a BRG receive clock the BRG source box is enabled, so the
                                // user may choose the RSET entry instead.
                                m_comboBoxBrgSrc.Enabled = true;
                                m_comboBoxTsetDirection.SelectedItem = global::ZentaZoConfig.Properties.Resources.Output;
                            }
                            // RXCLKSRC = RSET || DPLL
                            else
                            {
                                // TXCLKSRC = SYSTEM
                                if ((ValneNia.TimingSource)m_comboBoxTxTimingSrc.SelectedItem == ValneNia.TimingSource.SystemClock)
                                {
                                    // An RSET or DPLL receive clock with a system transmit clock
                                    // uses no BRG, so TSET becomes Input and bit rate and BRG
                                    // source are emptied.
                                    m_comboBoxTsetDirection.SelectedItem = global::ZentaZoConfig.Properties.Resources.Input;
                                    m_textBoxBitRate.ResetText();
                                    m_textBoxBitRate.Enabled = false;
                                    m_comboBoxBrgSrc.ResetText();
                                    m_comboBoxBrgSrc.SelectedItem = null;
                                    m_comboBoxBrgSrc.SelectedIndex = -1;
                                }

                                // TXCLKSRC = TSET || BRG || DPLL
                                else
                                {
                                    m_comboBoxTsetDirection.SelectedItem = global::ZentaZoConfig.Properties.Resources.Input;
                                    m_comboBoxBrgSrc.SelectedItem = global::ZentaZoConfig.Properties.Resources.InternalSource;
                                    m_comboBoxBrgSrc.Enabled = true;
                                    m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();
                                    m_textBoxBitRate.Enabled = true;
                                }
                            }
                        }
                        else
                        {
                            // RXCLKSRC = DPLL
                            m_comboBoxDpllSrc.SelectedItem = global::ZentaZoConfig.Properties.Resources.InternalBrg;
                            // Selecting Internal BRG just above fires the DPLL handler, which
                            // clears BRG source and shows the stored bit rate; enabling lets the
                            // user switch the DPLL to RSET.
                            m_comboBoxDpllSrc.Enabled = true;

                            // With a non-None encoding, only a BRG transmit clock drives TSET
                            // out and needs a bit rate.
                            if ((ValneNia.TimingSource)m_comboBoxTxTimingSrc.SelectedItem == ValneNia.TimingSource.Brg)
                            {
                                m_comboBoxTsetDirection.SelectedItem = global::ZentaZoConfig.Properties.Resources.Output;
                                m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();
                                m_textBoxBitRate.Enabled = true;
                            }

                        }
                    }
                }

                // Outside async the transmit clock is stored last, after the dependent boxes have
                // been set.
                m_commCfg.TsetSource = (ValneNia.TimingSource)m_comboBoxTxTimingSrc.SelectedItem;
            }
        }

        /// <summary>
        /// Items are IdleMode values, so the selection is cast directly.
        /// </summary>
        private void idleModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxIdleMode.SelectedItem != null)
            {
                m_commCfg.IdleMode = (ValneNia.IdleMode)m_comboBoxIdleMode.SelectedItem;
            }
        }

        /// <summary>
        /// Outside advanced mode a new encoding empties and disables every timing control and
        /// rebuilds the Rx list; the Rx handler, fired by a preselected Dpll or by the user, then
        /// rebuilds the Tx list.
        /// </summary>
        private void clockEncodingComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxClockEncoding.SelectedItem != null)
            {
                if (!m_advancedMode)
                {
                    UnconfigureForClockEncoding();

                    PopulateRxTimingSrcComboBox();
                }

                // The list holds names, so the text is parsed back to the enum.
                m_commCfg.ClockEncoding = (ValneNia.ClockEncodingMethod)Enum.Parse(typeof(ValneNia.ClockEncodingMethod), m_comboBoxClockEncoding.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// Input is index 0 and Output index 1, the order import and UnconfigureForAdvanced use.
        /// </summary>
        private void tsetDirectionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxTsetDirection.SelectedItem == null)
            {
                return;
            }

            // TsetFromHere is true only for the Output entry.
            m_commCfg.TsetFromHere = m_comboBoxTsetDirection.SelectedItem.Equals(global::ZentaZoConfig.Properties.Resources.Output);
        }

        private void intLoopbackComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxIntLoopback.SelectedItem == null)
            {
                return;
            }

            // Choosing On asks first. No moves back to index 0, the Off entry, which reenters this
            // handler and stores false before this call stores the same.
            if (m_comboBoxIntLoopback.SelectedItem.Equals(global::ZentaZoConfig.Properties.Resources.On))
            {
                if (MessageBox.Show(global::ZentaZoConfig.Properties.Resources.LoopWarning, global::ZentaZoConfig.Properties.Resources.Warning, 
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    m_comboBoxIntLoopback.SelectedIndex = 0;
                }
            }

            m_commCfg.Loopback = m_comboBoxIntLoopback.SelectedItem.Equals(global::ZentaZoConfig.Properties.Resources.On);
        }

        private void sdlcAddrModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This runs before the null test below, so clearing the address mode also clears and
            // disables the address character.
            if (!m_advancedMode)
            {
                // Do not allow entrance into the address character if the 
                // mode is no addressing mode.
                if (m_comboBoxSdlcAddrMode.SelectedItem == null ||
                    ((ValneNia.AddressMode)m_comboBoxSdlcAddrMode.SelectedItem) == ValneNia.AddressMode.FromAny)
                {
                    m_comboBoxSdlcAddrChar.SelectedItem = null;
                    m_comboBoxSdlcAddrChar.ResetText();
                    m_comboBoxSdlcAddrChar.Enabled = false;
                }
                else
                {
                    // Any other mode refills the 256 entries and preselects "FF", which fires the
                    // character handler and stores 0xFF as SdlcAddress.
                    PopulateSdlcAddrCharComboBox();
                    m_comboBoxSdlcAddrChar.SelectedItem = (0xFF).ToString("X2");
                    m_comboBoxSdlcAddrChar.Enabled = true;
                }
            }

            if (m_comboBoxSdlcAddrMode.SelectedItem != null)
            {
                m_commCfg.SdlcAddressMode = (ValneNia.AddressMode)m_comboBoxSdlcAddrMode.SelectedItem;
            }
        }

        private void dpllSrcComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxDpllSrc.SelectedItem != null)
            {
                if (!m_advancedMode)
                {
                    // With RSET as the DPLL base, a BRG transmit clock still needs the BRG, so its
                    // source is set to internal; any other transmit clock needs no bit rate, so
                    // the box is emptied and disabled.
                    if (m_comboBoxDpllSrc.SelectedItem.Equals(global::ZentaZoConfig.Properties.Resources.ExternalRset))
                    {
                        m_commCfg.DpllBaseFromRset = true;

                        // If the transmit setting is BRG, use the internal BRG source.
                        if ((ValneNia.TimingSource)m_comboBoxTxTimingSrc.SelectedItem == ValneNia.TimingSource.Brg)
                        {
                            m_comboBoxBrgSrc.SelectedItem = global::ZentaZoConfig.Properties.Resources.InternalSource;
                        }
                        else
                        {
                            m_textBoxBitRate.ResetText();
                            m_textBoxBitRate.Enabled = false;
                        }
                    }
                    else
                    {
                        // An internal BRG base clears the BRG source box and shows the stored bit
                        // rate for editing.
                        m_commCfg.DpllBaseFromRset = false;

                        m_comboBoxBrgSrc.ResetText();
                        m_comboBoxBrgSrc.SelectedItem = null;

                        m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();
                        m_textBoxBitRate.Enabled = true;
                    }
                }
                else
                {
                    // In advanced mode only the flag is stored.
                    m_commCfg.DpllBaseFromRset = m_comboBoxDpllSrc.SelectedItem.Equals(global::ZentaZoConfig.Properties.Resources.ExternalRset);
                }
            }
        }

        /// <summary>
        /// Runs ValidateBitRate when focus leaves the box. It never sets e.Cancel, so focus always
        /// moves on even after an error message.
        /// </summary>
        private void m_textBoxBitRate_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ValidateBitRate(m_textBoxBitRate.Text);
        }

        private void m_textBoxOscFreq_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Any failed conversion, such as empty text, letters, "-1" or a value above
                // uint.MaxValue, shows the message, puts back the last accepted frequency and
                // cancels, keeping focus in the box.
                Convert.ToUInt32(m_textBoxOscFreq.Text);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Error: " + exc.Message, "Error...", MessageBoxButtons.OK);
                e.Cancel = true;
                m_textBoxOscFreq.Text = m_prevOscillatorFrequency.ToString();
                return;
            }

            // The comparison is on text, so with 100 accepted, "100" returns here while "0100"
            // counts as a change and reaches the prompt.
            if (m_textBoxOscFreq.Text.Equals(m_prevOscillatorFrequency.ToString()))
            {
                return;
            }


            // Once a frequency has been accepted, each change asks first; No restores the old text
            // and cancels.
            if (m_prevOscillatorFrequency != 0)
            {
                if (MessageBox.Show(global::ZentaZoConfig.Properties.Resources.OscillatorWarning, global::ZentaZoConfig.Properties.Resources.Warning, 
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    m_commCfg.Oscillator = Convert.ToUInt32(m_textBoxOscFreq.Text);
                    m_prevOscillatorFrequency = m_commCfg.Oscillator;
                    return;
                }
                else
                {
                    m_textBoxOscFreq.Text = m_prevOscillatorFrequency.ToString();
                    e.Cancel = true;
                    return;
                }
            }
            else // When the "previous" oscillator frequency has not been set yet
            {
                m_commCfg.Oscillator = Convert.ToUInt32(m_textBoxOscFreq.Text);
                m_prevOscillatorFrequency = m_commCfg.Oscillator;
                return;
            }
        }

        /// <summary>
        /// byte.Parse with HexNumber turns "0A" into 10.
        /// </summary>
        private void sdlcAddrCharComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxSdlcAddrChar.SelectedItem != null)
            {
                m_commCfg.SdlcAddress = byte.Parse(m_comboBoxSdlcAddrChar.SelectedItem.ToString(), System.Globalization.NumberStyles.HexNumber);
            }
        }

        /// <summary>
        /// A nonzero pre-transmit delay ticks Auto RTS; it is unticked only when both delays are
        /// zero. Each change of the tick fires the check box handler, which writes
        /// m_dcb.RtsControl.
        /// </summary>
        private void preTxDelayComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxPreTxDelay.SelectedItem != null)
            {
                m_commCfg.PreTxDelayTime = Int32.Parse(m_comboBoxPreTxDelay.SelectedItem.ToString());

                if (m_commCfg.PreTxDelayTime > 0)
                {
                    m_checkBoxAutoRts.Checked = true;
                }
                else if(m_commCfg.PostTxDelayTime == 0) // else -> PreTxDelay = 0
                {
                    m_checkBoxAutoRts.Checked = false;
                }
            }
        }

        /// <summary>
        /// Mirrors the pre-transmit handler with the two delays swapped.
        /// </summary>
        private void postTxDelayComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxPostTxDelay.SelectedItem != null)
            {
                m_commCfg.PostTxDelayTime = Int32.Parse(m_comboBoxPostTxDelay.SelectedItem.ToString());

                if (m_commCfg.PostTxDelayTime > 0)
                {
                    m_checkBoxAutoRts.Checked = true;
                }
                else if (m_commCfg.PreTxDelayTime == 0) // else -> PostTxDelay = 0
                {
                    m_checkBoxAutoRts.Checked = false;
                }
            }
        }

        /// <summary>
        /// Acts only on text set while the box lacks focus, such as a timing rule filling it from
        /// m_commCfg; typed text waits for Validating, so a partial entry like "96" on the way to
        /// 9600 is not snapped. ValidateBitRate writes its result back, which fires this handler
        /// again until the text stops changing.
        /// </summary>
        private void bitRateTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_textBoxBitRate.Focused)
            {
                ValidateBitRate(m_textBoxBitRate.Text);
            }
        }

        /// <summary>
        /// Compares the item text with the On resource; any other text stores false.
        /// </summary>
        private void sdlcShareFlagsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxSdlcShareFlags.SelectedItem == null)
            {
                return;
            }

            m_commCfg.SdlcFlagsShareZero = m_comboBoxSdlcShareFlags.SelectedItem.ToString().Equals(global::ZentaZoConfig.Properties.Resources.On);
        }

        /// <summary>
        /// Ones stores true; Zeroes, or any other text, stores false.
        /// </summary>
        private void crcPresetComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxCrcPreset.SelectedItem == null)
            {
                return;
            }

            m_commCfg.CrcPresetOnes = m_comboBoxCrcPreset.SelectedItem.ToString().Equals(global::ZentaZoConfig.Properties.Resources.Ones);
        }

        /// <summary>
        /// Only the ExternalRset entry sets BrgSourceFromRset; the internal entry stores false.
        /// </summary>
        private void brgSrcComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            
            if (m_comboBoxBrgSrc.SelectedItem == null)
            {
                return;
            }

            m_commCfg.BrgSourceFromRset = m_comboBoxBrgSrc.SelectedItem.ToString().Equals(global::ZentaZoConfig.Properties.Resources.ExternalRset);
        }

        private void crcPolyComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxCrcPoly.SelectedItem == null)
            {
                return;
            }

            if (!m_advancedMode)
            {
                // For SDLC outside advanced mode, Crc16 disables and clears the preset box. The
                // preset value in m_commCfg is kept, because the preset handler ignores an empty
                // selection.
                if (m_commCfg.Framing == ValneNia.Framing.Sdlc)
                {
                    if ((ValneNia.Crc)m_comboBoxCrcPoly.SelectedItem == ValneNia.Crc.Crc16)
                    {
                        m_comboBoxCrcPreset.ResetText();
                        m_comboBoxCrcPreset.SelectedItem = null;
                        m_comboBoxCrcPreset.Enabled = false;
                    }
                    else
                    {
                        // Any other polynomial restores the preset box from the stored flag, which
                        // fires the preset handler and writes the same value back.
                        m_comboBoxCrcPreset.SelectedItem = m_commCfg.CrcPresetOnes ? global::ZentaZoConfig.Properties.Resources.Ones : global::ZentaZoConfig.Properties.Resources.Zeroes;
                        m_comboBoxCrcPreset.Enabled = true;
                    }
                }
            }

            m_commCfg.CrcPolynomial = (ValneNia.Crc)m_comboBoxCrcPoly.SelectedItem;
        }

        /// <summary>
        /// The list holds names, which are parsed back to the enum.
        /// </summary>
        private void preamblePatternComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxPreamblePattern.SelectedItem != null)
            {
                m_commCfg.PreamblePattern = (ValneNia.PreamblePattern)Enum.Parse(typeof(ValneNia.PreamblePattern), m_comboBoxPreamblePattern.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// Items are strings such as "4", which Convert.ToByte stores as 4.
        /// </summary>
        private void preambleLengthComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_comboBoxPreambleLength.SelectedItem != null)
            {
                m_commCfg.PreambleLength = Convert.ToByte(m_comboBoxPreambleLength.SelectedItem.ToString());

                if (!m_advancedMode)
                {
                    // A preamble length of 0 clears and disables the pattern. A nonzero length on
                    // the three listed subtypes shows the stored pattern, or Flags while it is
                    // Unspecified.
                    if (m_commCfg.PreambleLength == 0)
                    {
                        m_comboBoxPreamblePattern.ResetText();
                        m_comboBoxPreamblePattern.SelectedItem = null;
                        m_comboBoxPreamblePattern.Enabled = false;
                    }
                    else
                    {
                        if (m_device.DeviceType == ValneNia.DeviceSubtype.Subtype5104 || m_device.DeviceType == ValneNia.DeviceSubtype.Subtype5104e || m_device.DeviceType == ValneNia.DeviceSubtype.Subtype3514)
                        {
                            if (m_commCfg.PreamblePattern == ValneNia.PreamblePattern.Unspecified)
                            {
                                // Selecting a pattern fires its handler, so an Unspecified pattern
                                // is also replaced by Flags in m_commCfg.
                                m_comboBoxPreamblePattern.SelectedItem = ValneNia.PreamblePattern.Flags.ToString();
                            }
                            else
                            {
                                m_comboBoxPreamblePattern.SelectedItem = m_commCfg.PreamblePattern.ToString();
                            }
                            m_comboBoxPreamblePattern.Enabled = true;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Replaces m_commCfg with the device's defaults for the current framing and reruns that
        /// framing's ConfigureFor method to show them. It does nothing until a framing is chosen
        /// and runs no Unconfigure step; m_monoSync and m_biSync are kept.
        /// </summary>
        private void m_toolStripMenuItemResetToDefault_Click(object sender, EventArgs e)
        {
            if (m_comboBoxFraming.SelectedItem != null)
            {
                // Monosync and Bisync are stored as CharacterSync, so they receive CharacterSync
                // defaults.
                m_commCfg = m_device.GetDefaultsForFramingType(m_commCfg.Framing);

                // Set after the defaults are loaded and before the switch; the ConfigureFor method
                // clears it and does not load defaults again.
                m_defaultFlag = true;

                switch (m_commCfg.Framing)
                {
                    case ValneNia.Framing.Async:
                        ConfigureForAsync();
                        break;
                    case ValneNia.Framing.CharacterSync:
                    case ValneNia.Framing.CharacterSyncNAH:
                    case ValneNia.Framing.CharacterSyncISO1745:
                    case ValneNia.Framing.CharacterSyncISO2111:
                        ConfigureForCharacterSync(m_commCfg.Framing);
                        break;
                    case ValneNia.Framing.Raw:
                        ConfigureForRaw();
                        break;
                    case ValneNia.Framing.Sdlc:
                        ConfigureForSdlc();
                        break;
                    case ValneNia.Framing.ExternalSync:
                        ConfigureForExternalSync();
                        break;
                }
            }
        }

        /// <summary>
        /// Ends the application without writing pending edits to the device.
        /// </summary>
        private void m_toolStripMenuItemExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Same choice as the load handler, but the form is reset in place with SetDefaultSettings.
        /// Cancelling keeps the current device. The framing, delay and address lists filled at load
        /// are not refilled; the electrical and clock encoding lists are, inside
        /// SetDefaultSettings.
        /// </summary>
        private void m_toolStripMenuItemChangeDevice_Click(object sender, EventArgs e)
        {
            // Open the device selection form and check the result.
            if (m_formDeviceSelection.ShowDialog() == DialogResult.OK)
            {
                // The user has chosen a com port to monitor.
                if (m_formDeviceSelection.PortNumber >= 0)
                {
                    // Open the selected ZentaZo device.
                    m_device = new ValneNia(m_formDeviceSelection.DeviceInfo, ValneNia.FileAccess.ReadWriteAccess, ZentaZo.FileApi.CreationDisposition.OpenExisting);
                }
                else
                {
                    // Create a virtual ZentaZo instance.
                    m_device = new ValneNia(m_formDeviceSelection.DeviceSubType);
                }

                // Reads the new device's configuration before SetDefaultSettings displays its
                // version and subtype.
                GetConfig();

                SetDefaultSettings();

                // Show the selected device in the title.
                this.Text = m_defaultTitle + " - " + m_formDeviceSelection.DeviceInfo;
            }
        }

        /// <summary>
        /// Formatting is done by ComConfigV4.ToString with the "C#" format string. It copies
        /// m_commCfg as edited, even before Set Configuration has written it.
        /// </summary>
        private void m_toolStripMenuItemCopyConfigurationToClipboardCSharp_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(m_commCfg.ToString("C#"));
        }

        /// <summary>
        /// Same as the C# copy, with the "C++" format string.
        /// </summary>
        private void m_toolStripMenuItemCopyConfigurationToClipboardCPlusPlus_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(m_commCfg.ToString("C++"));
        }

        /// <summary>
        /// Clears the controls to their starting state; values the handlers already wrote into
        /// m_commCfg stay until the next GetConfig.
        /// </summary>
        private void m_buttonReset_Click(object sender, EventArgs e)
        {
            SetDefaultSettings();
        }

        /// <summary>
        /// Finds the Settings item whose text is the enable or disable resource and swaps it. The
        /// test uses that text rather than m_advancedMode, so the menu text and the flag must stay
        /// in step. Entering shows the save-as-default button and opens every control; leaving
        /// hides it and rebuilds the restricted view from m_commCfg.
        /// </summary>
        private void m_toolStripMenuItemEnableAdvancedMode_Click(object sender, EventArgs e)
        {
            foreach (ToolStripItem item in m_toolStripMenuItemSettings.DropDownItems)
            {
                if (item.Text.Equals(global::ZentaZoConfig.Properties.Resources.EnableAdvanced))
                {
                    m_advancedMode = true;

                    item.Text = global::ZentaZoConfig.Properties.Resources.DisableAdvanced;

                    m_buttonSaveConfig.Enabled = true;
                    m_buttonSaveConfig.Visible = true;

                    // Runs after the flag is set, so every Populate call inside takes its advanced
                    // branch.
                    ConfigureForAdvanced();
                }
                else if (item.Text.Equals(global::ZentaZoConfig.Properties.Resources.DisableAdvanced))
                {
                    m_advancedMode = false;

                    item.Text = global::ZentaZoConfig.Properties.Resources.EnableAdvanced;

                    m_buttonSaveConfig.Enabled = false;
                    m_buttonSaveConfig.Visible = false;

                    // Runs after the flag is cleared, so SetDefaultSettings inside it disables the
                    // dependent controls.
                    UnconfigureForAdvanced();
                }
            }
        }

        private void m_checkBoxAutoRts_CheckedChanged(object sender, EventArgs e)
        {
            // Checked writes 3 and unchecked writes 1; UnconfigureForAdvanced and import treat 3
            // as checked.
            m_dcb.RtsControl = m_checkBoxAutoRts.Checked ? (ushort)3 : (ushort)1;
        }

        private void m_toolStripMenuItemSaveSettingsToFile_Click(object sender, EventArgs e)
        {
            // Moving focus to the button first takes it out of any text box, so a pending
            // oscillator or bit rate edit is validated into m_commCfg before it is written out.
            m_buttonSetConfig.Focus();

            // Lets the user choose a file to backup settings to.
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.AddExtension = true;
            saveFile.AutoUpgradeEnabled = true;
            saveFile.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            saveFile.FilterIndex = 0;


            if (saveFile.ShowDialog() == DialogResult.OK)
            {
                // The whole document is built in memory and saved in one call at the end of
                // SaveSettingsToXMLFile.
                SaveSettingsToXMLFile(saveFile.FileName);
            }
        }

        private void m_toolStripMenuItemImportSettings_Click(object sender, EventArgs e)
        {
            // Lets the user select a file to import settings from.
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.AddExtension = true;
            openFile.AutoUpgradeEnabled = true;
            openFile.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            openFile.FilterIndex = 0;

            if (openFile.ShowDialog() == DialogResult.OK)
            {
                // OpenSettingsFile returns without applying anything when the file is not
                // well-formed or fails the schema.
                OpenSettingsFile(openFile.FileName);
            }
        }

        public static void ConfigXmlValidationEventHandler(object sender, ValidationEventArgs args)
        {
            // Shows each schema message; the dialog result is ignored, so OK and Cancel both just
            // close it. XmlSchema.Read also reports errors in the embedded schema through this
            // method.
            MessageBox.Show(args.Message, global::ZentaZoConfig.Properties.Resources.InvalidXml, MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
        }

        private void m_toolStripMenuItemRestoreFactoryDefaults_Click(object sender, EventArgs e)
        {
            // Any answer other than No goes ahead.
            if(MessageBox.Show(global::ZentaZoConfig.Properties.Resources.FactoryDefaultsWarning, global::ZentaZoConfig.Properties.Resources.Warning, 
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.No)
            {
                m_device.RestoreFactoryDefaults();

                // Refresh
                m_commCfg = m_device.CommunicationConfiguration;
                // Selecting the restored framing fires the framing handler when it differs from
                // the current selection; outside advanced mode that handler runs the Unconfigure
                // and ConfigureFor steps. Only the communication configuration is read back; m_dcb
                // keeps the form's copy.
                m_comboBoxFraming.SelectedItem = m_commCfg.Framing;

                // The switch below runs the ConfigureFor method again with this flag set, so the
                // restored values are pushed into the controls even when the framing handler did
                // not run.
                m_defaultFlag = true;

                switch (m_commCfg.Framing)
                {
                    case ValneNia.Framing.Async:
                        ConfigureForAsync();
                        break;
                    case ValneNia.Framing.CharacterSync:
                    case ValneNia.Framing.CharacterSyncNAH:
                    case ValneNia.Framing.CharacterSyncISO1745:
                    case ValneNia.Framing.CharacterSyncISO2111:
                        ConfigureForCharacterSync(m_commCfg.Framing);
                        break;
                    case ValneNia.Framing.Raw:
                        ConfigureForRaw();
                        break;
                    case ValneNia.Framing.Sdlc:
                        ConfigureForSdlc();
                        break;
                    case ValneNia.Framing.ExternalSync:
                        ConfigureForExternalSync();
                        break;
                }
            }
        }

        /// <summary>
        /// Configures the GUI for the Advanced mode.
        /// </summary>
        private void ConfigureForAdvanced()
        {
            // ELECTRICAL INTERFACE
            PopulateElecIntfComboBox();
            // The electrical list is refilled without reselecting, so the box loses its choice
            // while m_commCfg.Electrical keeps it.
            m_comboBoxElecIntf.Enabled = true;

            // FRAMING           
            m_comboBoxFraming.Enabled = true;

            // CLOCK ENCODING
            bool wasSelected = m_comboBoxClockEncoding.SelectedItem != null;
            PopulateClockEncodingComboBox(); // To bypass types
            m_comboBoxClockEncoding.Enabled = true;
            // Refilling clears each box, so its earlier selection is recorded first and the value
            // is reselected from m_commCfg; reselecting fires the handler, which in advanced mode
            // only stores the value back.
            m_comboBoxClockEncoding.SelectedItem = wasSelected ? m_commCfg.ClockEncoding.ToString() : null;

            // SDLC
            wasSelected = m_comboBoxSdlcAddrMode.SelectedItem != null;
            PopulateSdlcAddrModeComboBox(); // To bypass types
            m_comboBoxSdlcAddrMode.Enabled = true;
            m_comboBoxSdlcAddrMode.SelectedItem = wasSelected ? m_commCfg.SdlcAddressMode : null;

            PopulateSdlcAddrCharComboBox(); // To bypass types
            m_comboBoxSdlcAddrChar.Enabled = true;

            PopulateSdlcShareFlagsComboBox(); // To bypass types
            m_comboBoxSdlcShareFlags.Enabled = true;

            // MONOSYNC, BISYNC, AND EXTENDED
            m_textBoxSyncChar.Enabled = true;

            // RSET SOURCE          
            wasSelected = m_comboBoxRxTimingSrc.SelectedItem != null;
            // Async framing still gets its two sources here, since the async test in
            // PopulateRxTimingSrcComboBox and PopulateTxTimingSrcComboBox comes before the
            // advanced test; other framings get all four.
            PopulateRxTimingSrcComboBox();
            m_comboBoxRxTimingSrc.Enabled = true;
            m_comboBoxRxTimingSrc.SelectedItem = wasSelected ? m_commCfg.RsetSource : null;

            // TSET SOURCE
            wasSelected = m_comboBoxTxTimingSrc.SelectedItem != null;
            PopulateTxTimingSrcComboBox();
            m_comboBoxTxTimingSrc.Enabled = true;
            m_comboBoxTxTimingSrc.SelectedItem = wasSelected ? m_commCfg.TsetSource : null;

            // TSET DIR
            m_comboBoxTsetDirection.Enabled = true;

            // DPLL SRCE
            m_comboBoxDpllSrc.Enabled = true;

            // PRETX
            m_comboBoxPreTxDelay.Enabled = true;

            // POSTTX
            m_comboBoxPostTxDelay.Enabled = true;

            // CRC PRESET
            wasSelected = m_comboBoxCrcPreset.SelectedItem != null;
            PopulateCrcPresetComboBox();
            m_comboBoxCrcPreset.Enabled = true;
            // The preset box is given a selection from CrcPresetOnes whether or not it had one
            // before.
            if (m_commCfg.CrcPresetOnes)
            {
                m_comboBoxCrcPreset.SelectedItem = global::ZentaZoConfig.Properties.Resources.Ones;
            }
            else
            {
                m_comboBoxCrcPreset.SelectedItem = global::ZentaZoConfig.Properties.Resources.Zeroes;
            }

            // CRC POLY
            wasSelected = m_comboBoxCrcPoly.SelectedItem != null;
            PopulateCrcPolyComboBox();
            m_comboBoxCrcPoly.Enabled = true;
            m_comboBoxCrcPoly.SelectedItem = wasSelected ? m_commCfg.CrcPolynomial : null;

            // SYNC CHAR
            wasSelected = m_comboBoxSyncCharSize.SelectedItem != null;
            PopulateSyncCharSizeComboBox();
            m_comboBoxSyncCharSize.Enabled = true;
			// The int conversion matches the boxed int items of the sync size list.
			if( wasSelected ) m_comboBoxSyncCharSize.SelectedItem = Convert.ToInt32(m_commCfg.SyncCharacterSize);

            // STOP BITS
            m_comboBoxStopBits.Enabled = true;

            // CHAR SIZE
            wasSelected = m_comboBoxCharSize.SelectedItem != null;
            // Takes the full 5 to 8 branch in advanced mode but still leaves the list unchanged
            // when no framing is selected.
            PopulateCharSizeComboBox();
            m_comboBoxCharSize.Enabled = true;
            if (wasSelected) m_comboBoxCharSize.SelectedItem = m_commCfg.CharacterSize.ToString();

            // PARITY
            m_comboBoxParity.Enabled = true;

            // IDLE MODE
            wasSelected = m_comboBoxIdleMode.SelectedItem != null;
            PopulateIdleModeComboBox();
            m_comboBoxIdleMode.Enabled = true;
            m_comboBoxIdleMode.SelectedItem = wasSelected ? m_commCfg.IdleMode : null;

            // INTERNAL LOOPBACK
            wasSelected = m_comboBoxIntLoopback.SelectedItem != null;
            PopulateIntLoopbackComboBox();
            m_comboBoxIntLoopback.Enabled = true;
            if (wasSelected)
            {
                if (m_commCfg.Loopback)
                {
                    // Index 1 is On and 0 is Off, as filled by PopulateIntLoopbackComboBox.
                    m_comboBoxIntLoopback.SelectedIndex = 1;
                }
                else
                {
                    m_comboBoxIntLoopback.SelectedIndex = 0;
                }
            }

            // BITRATE
            m_textBoxBitRate.Enabled = true;

            // BRGSRC
            m_comboBoxBrgSrc.Enabled = true;

            // PREAMBLE PATTERN
            wasSelected = m_comboBoxPreamblePattern.SelectedItem != null;
            PopulatePreamblePatternComboBox();
            m_comboBoxPreamblePattern.Enabled = true;
            m_comboBoxPreamblePattern.SelectedItem = wasSelected ? m_commCfg.PreamblePattern.ToString() : null;

            // PREAMBLE LENGTH
            wasSelected = m_comboBoxPreambleLength.SelectedItem != null;
            PopulatePreambleLengthComboBox();
            m_comboBoxPreambleLength.Enabled = true;
            if (wasSelected)
            {
                // The length text matches the "0", "1", "2", "4", "8" items.
                m_comboBoxPreambleLength.SelectedItem = m_commCfg.PreambleLength.ToString();
            }
        }

        /// <summary>
        /// Configures the GUI for Asynchronous configuration.
        /// </summary>
        private void ConfigureForAsync()
        {
            // Virtual devices load async defaults; after a reset or factory restore m_defaultFlag
            // says m_commCfg already holds them and is cleared instead. Physical devices otherwise
            // keep the board's values.
            if (m_device.IsVirtualDevice || m_defaultFlag)
            {
                if( m_defaultFlag ) m_defaultFlag = false;
                else m_commCfg = m_device.GetDefaultsForFramingType(ValneNia.Framing.Async);

                // ELEC INTF 
                m_comboBoxElecIntf.SelectedItem = null;
                // Clearing to null just before makes this assignment a change, so the electrical
                // handler runs even when the same interface was already selected, reapplying the
                // Auto RTS rule and the loop warning.
                m_comboBoxElecIntf.SelectedItem = m_commCfg.Electrical;
                m_comboBoxElecIntf.Enabled = true;

                // The oscillator comes from the device rather than the defaults; the box has no
                // TextChanged handler, so m_commCfg.Oscillator is not changed by this.
                m_textBoxOscFreq.Text = m_device.CommunicationConfiguration.Oscillator.ToString();
            }

            if (!m_advancedMode)
            {
                // CLOCK ENCODING
                m_comboBoxClockEncoding.Enabled = false;

                // POLY
                m_comboBoxCrcPoly.Enabled = false;
            }

            // CLOCK ENCODING
            m_comboBoxClockEncoding.Text = null;

            // PARITY
            m_comboBoxParity.SelectedIndex = m_commCfg.Parity;
            // When the index changes outside advanced mode, the parity handler rebuilds the size
            // list and selects its last entry, storing 8 as CharacterSize before the next lines
            // reselect from m_commCfg.
            m_comboBoxParity.Enabled = true;

            // CHAR SIZE
            PopulateCharSizeComboBox();
            m_comboBoxCharSize.SelectedItem = m_commCfg.CharacterSize.ToString();
            m_comboBoxCharSize.Enabled = true;

            //STOP BITS
            m_comboBoxStopBits.SelectedIndex = m_commCfg.StopBits;
            // Stop bits use the stored index 0, 1 or 2 directly.
            m_comboBoxStopBits.Enabled = true;

            // INTERNAL LOOPBACK
            PopulateIntLoopbackComboBox();
            m_comboBoxIntLoopback.SelectedItem = m_commCfg.Loopback ? global::ZentaZoConfig.Properties.Resources.On : global::ZentaZoConfig.Properties.Resources.Off;
            m_comboBoxIntLoopback.Enabled = true;

            // BITRATE
            m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();
            // The text is set while the box is unfocused, so TextChanged passes the stored rate
            // through ValidateBitRate.
            m_textBoxBitRate.Enabled = true;

            // BRGSRC
            m_comboBoxBrgSrc.SelectedItem = m_commCfg.BrgSourceFromRset ? global::ZentaZoConfig.Properties.Resources.ExternalRset : global::ZentaZoConfig.Properties.Resources.InternalSource;
            m_comboBoxBrgSrc.Enabled = true;

            // POLY
            PopulateCrcPolyComboBox();
            // The list is filled for async and then disabled, and Crc16 is written to m_commCfg
            // directly rather than through a selection.
            m_comboBoxCrcPoly.Enabled = false;
            m_commCfg.CrcPolynomial = ValneNia.Crc.Crc16;
        }

        /// <summary>
        /// Configures the GUI for Charcter sync configuration.
        /// </summary>
        private void ConfigureForCharacterSync(ValneNia.Framing framingType)
        {
            // Virtual devices load the defaults for the framing type passed in, which is CharacterSync
            // for Monosync and Bisync. Physical devices keep the board's values unless
            // m_defaultFlag is set.
            if (m_device.IsVirtualDevice || m_defaultFlag)
            {
                if( m_defaultFlag ) m_defaultFlag = false;
                else m_commCfg = m_device.GetDefaultsForFramingType(framingType);

                // ELEC INTF
                m_comboBoxElecIntf.SelectedItem = null;
                // Clearing to null first forces the electrical handler to run even when the
                // default equals the current selection.
                m_comboBoxElecIntf.SelectedItem = m_commCfg.Electrical;
                m_comboBoxElecIntf.Enabled = true;

                // CLOCK ENCODING
                m_comboBoxClockEncoding.SelectedItem = m_commCfg.ClockEncoding.ToString();
                // Selecting the encoding fires its handler, which clears the timing controls and
                // rebuilds the Rx list; the Rx selection below then rebuilds the Tx list before Tx
                // is selected, so this order must stay.
                m_comboBoxClockEncoding.Enabled = true;

                // RSET
                m_comboBoxRxTimingSrc.SelectedItem = m_commCfg.RsetSource;

                // TSET
                m_comboBoxTxTimingSrc.SelectedItem = m_commCfg.TsetSource;

                // BITRATE
                m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();

                // Get the value from the board instead of storing data for the virtual.
                m_textBoxOscFreq.Text = m_device.CommunicationConfiguration.Oscillator.ToString();
            }

                        // PARITY CHECK
            m_comboBoxParity.SelectedIndex = m_commCfg.Parity;
            // When the index changes outside advanced mode, the parity handler rebuilds the size
            // list and selects its last entry, so CharacterSize becomes 8, or 7 for plain
            // CharacterSync with parity, before the next line reselects it.
            m_comboBoxParity.Enabled = true;

            // CHAR SIZE
            m_comboBoxCharSize.SelectedItem = m_commCfg.CharacterSize.ToString();
            m_comboBoxCharSize.Enabled = true;

            // PRETX
            m_comboBoxPreTxDelay.SelectedItem = m_commCfg.PreTxDelayTime.ToString();
            // Setting both delays fires their handlers, which tick or untick Auto RTS from the two
            // values.
            m_comboBoxPreTxDelay.Enabled = true;

            // POSTTX
            m_comboBoxPostTxDelay.SelectedItem = m_commCfg.PostTxDelayTime.ToString();
            m_comboBoxPostTxDelay.Enabled = true;
            
            // SYNC
            PopulateSyncCharSizeComboBox();

            // Set since getting from radio buttons could be tedious.
            if (m_monoSync)
            {
                // Monosync keeps only the low byte of the stored character. Focus goes into the
                // box and back to the button, so the text is set while focused and leaving raises
                // Validated, which clears m_syncCharTextBoxModified.
                byte[] sync = BitConverter.GetBytes(m_commCfg.SyncCharacter);
                m_textBoxSyncChar.Focus();
                m_textBoxSyncChar.Text = string.Format("{0:X}", sync[0]);
                m_buttonSetConfig.Focus();
                // Sizes are selected as ints to match the boxed items: 8 for Monosync here and 16
                // for Bisync below, both locked.
                m_comboBoxSyncCharSize.SelectedItem = 0x8;
                m_comboBoxSyncCharSize.Enabled = false;
            }
            else if (m_biSync)
            {
                m_textBoxSyncChar.Text = m_commCfg.SyncCharacter.ToString("X");
                m_comboBoxSyncCharSize.SelectedItem = 0x10;
                m_comboBoxSyncCharSize.Enabled = false;
            }
            else
            {
                // Other character sync framings show the stored character in hex and leave the
                // size for the user.
                m_textBoxSyncChar.Text = m_commCfg.SyncCharacter.ToString("X");
                m_comboBoxSyncCharSize.SelectedItem = (int)m_commCfg.SyncCharacterSize;
                m_comboBoxSyncCharSize.Enabled = true;
            }

            m_textBoxSyncChar.Enabled = true;

            // IDLE MODE
            PopulateIdleModeComboBox();
            // The idle list depends on the subtype, so a stored mode outside the Sync and Mark
            // list is not selected.
            m_comboBoxIdleMode.SelectedItem = m_commCfg.IdleMode;
            m_comboBoxIdleMode.Enabled = true;

            // INT LOOP
            PopulateIntLoopbackComboBox();
            m_comboBoxIntLoopback.SelectedItem = m_commCfg.Loopback ? global::ZentaZoConfig.Properties.Resources.On : global::ZentaZoConfig.Properties.Resources.Off;
            m_comboBoxIntLoopback.Enabled = true;
        }

        /// <summary>
        /// Configures the GUI for Raw sync configuration.
        /// </summary>
        private void ConfigureForRaw()
        {
            // Same default handling as the async case, using Raw defaults.
            if (m_device.IsVirtualDevice || m_defaultFlag)
            {
                if (m_defaultFlag) m_defaultFlag = false;
                else
                    m_commCfg = m_device.GetDefaultsForFramingType(ValneNia.Framing.Raw);

                // ELEC INTF
                m_comboBoxElecIntf.SelectedItem = null;
                // Clearing to null first forces the electrical handler to run.
                m_comboBoxElecIntf.SelectedItem = m_commCfg.Electrical;
                m_comboBoxElecIntf.Enabled = true;

                // CLOCK ENCODING
                m_comboBoxClockEncoding.SelectedItem = m_commCfg.ClockEncoding.ToString();
                m_comboBoxClockEncoding.Enabled = true;

                // RSET
                m_comboBoxRxTimingSrc.SelectedItem = m_commCfg.RsetSource;

                // TSET
                m_comboBoxTxTimingSrc.SelectedItem = m_commCfg.TsetSource;

                // BITRATE
                m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();

                // Get the value from the board instead of storing data for the virtual.
                m_textBoxOscFreq.Text = m_device.CommunicationConfiguration.Oscillator.ToString();
            }

            // Outside advanced mode the sync size is locked at 0.
            if (!m_advancedMode)
            {
                // SYNC
                m_comboBoxSyncCharSize.Enabled = false;
            }
            PopulateSyncCharSizeComboBox();
            // 0 is an int entry that exists only in the Raw/ExternalSync list and the advanced
            // list.
            m_comboBoxSyncCharSize.SelectedItem = 0x0;

            // Merge frames, irrelevant in raw
            m_commCfg.MergeFrames = true;
        }

        /// <summary>
        /// Configures the GUI for external sync configuration.
        /// </summary>
        private void ConfigureForExternalSync()
        {
            // Same default handling as the async case, using ExternalSync defaults.
            if (m_device.IsVirtualDevice || m_defaultFlag)
            {
                if (m_defaultFlag) m_defaultFlag = false;
                else
                    m_commCfg = m_device.GetDefaultsForFramingType(ValneNia.Framing.ExternalSync);

                // ELEC INTF
                m_comboBoxElecIntf.SelectedItem = null;
                // Clearing to null first forces the electrical handler to run.
                m_comboBoxElecIntf.SelectedItem = m_commCfg.Electrical;
                m_comboBoxElecIntf.Enabled = true;

                // CLOCK ENCODING
                m_comboBoxClockEncoding.SelectedItem = m_commCfg.ClockEncoding.ToString();
                m_comboBoxClockEncoding.Enabled = true;

                // RSET
                m_comboBoxRxTimingSrc.SelectedItem = m_commCfg.RsetSource;

                // TSET
                m_comboBoxTxTimingSrc.SelectedItem = m_commCfg.TsetSource;

                // BITRATE
                m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();

                // Get the value from the board instead of storing data for the virtual.
                m_textBoxOscFreq.Text = m_device.CommunicationConfiguration.Oscillator.ToString();

            }

            // SYNC
            PopulateSyncCharSizeComboBox();
            // Unlike Raw, external sync selects the stored size, which must be one of the int
            // items; the box is then disabled and its text blanked.
            m_comboBoxSyncCharSize.SelectedItem = (int)m_commCfg.SyncCharacterSize;
            m_comboBoxSyncCharSize.Enabled = false;
            m_comboBoxSyncCharSize.Text = null;

            // Merge frames, irrelevant in externalsync
            m_commCfg.MergeFrames = true;
        }

        /// <summary>
        /// Configures the GUI for Sdlc sync configuration.
        /// </summary>
        private void ConfigureForSdlc()
        {
            // Same default handling as the async case, using SDLC defaults.
            if (m_device.IsVirtualDevice || m_defaultFlag)
            {
                if (m_defaultFlag) m_defaultFlag = false;
                else
                      m_commCfg = m_device.GetDefaultsForFramingType(ValneNia.Framing.Sdlc);

                // ELEC INTF
                m_comboBoxElecIntf.SelectedItem = null; // To update
                m_comboBoxElecIntf.SelectedItem = m_commCfg.Electrical;
                m_comboBoxElecIntf.Enabled = true;

                // CLOCK ENCODING
                m_comboBoxClockEncoding.SelectedItem = null; // To update
                m_comboBoxClockEncoding.SelectedItem = m_commCfg.ClockEncoding.ToString();
                m_comboBoxClockEncoding.Enabled = true;

                // RSET
                m_comboBoxRxTimingSrc.SelectedItem = m_commCfg.RsetSource;

                // TSET
                m_comboBoxTxTimingSrc.SelectedItem = m_commCfg.TsetSource;

                // Get the value from the board instead of storing data for the virtual.
                m_textBoxOscFreq.Text = m_device.CommunicationConfiguration.Oscillator.ToString();

                // BITRATE
                m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();
            }

            // SDLC ADDR MODE
            m_comboBoxSdlcAddrMode.SelectedItem = m_commCfg.SdlcAddressMode;
            // Selecting the address mode fires its handler, which outside advanced mode enables
            // the address character and preselects FF, or disables it for FromAny.
            m_comboBoxSdlcAddrMode.Enabled = true;

            // SDLC SHARE ZERO
            PopulateSdlcShareFlagsComboBox();
            m_comboBoxSdlcShareFlags.SelectedItem = m_commCfg.SdlcFlagsShareZero ? global::ZentaZoConfig.Properties.Resources.On : global::ZentaZoConfig.Properties.Resources.Off;
            m_comboBoxSdlcShareFlags.Enabled = true;

            // CHAR SIZE
            /* Must be set before pre/post tx delay */
            PopulateCharSizeComboBox();
            m_comboBoxCharSize.SelectedItem = m_commCfg.CharacterSize.ToString();
            m_comboBoxCharSize.Enabled = true;

            // PRETX
            m_comboBoxPreTxDelay.SelectedItem = m_commCfg.PreTxDelayTime.ToString();
            m_comboBoxPreTxDelay.Enabled = true;

            // POSTTX
            m_comboBoxPostTxDelay.SelectedItem = m_commCfg.PostTxDelayTime.ToString();
            m_comboBoxPostTxDelay.Enabled = true;

            // CRC PRESET
            PopulateCrcPresetComboBox();
            m_comboBoxCrcPreset.SelectedItem = m_commCfg.CrcPresetOnes ? global::ZentaZoConfig.Properties.Resources.Ones : global::ZentaZoConfig.Properties.Resources.Zeroes;
            // The preset starts enabled; the polynomial selection below may disable it again for
            // Crc16.
            m_comboBoxCrcPreset.Enabled = true;

            // CRC POLY
            PopulateCrcPolyComboBox();
            // The polynomial handler clears and disables the preset for Crc16 under SDLC. On
            // subtypes with the short SDLC list a stored Crc32 is not an item, so the Ccitt
            // preselected by PopulateCrcPolyComboBox stays, and its handler has already stored
            // Ccitt.
            m_comboBoxCrcPoly.SelectedItem = m_commCfg.CrcPolynomial;

            // IDLE MODE
            PopulateIdleModeComboBox();
            m_comboBoxIdleMode.SelectedItem = m_commCfg.IdleMode;
            m_comboBoxIdleMode.Enabled = true;

            // INTLOOP
            PopulateIntLoopbackComboBox();
            m_comboBoxIntLoopback.SelectedItem = m_commCfg.Loopback ? global::ZentaZoConfig.Properties.Resources.On : global::ZentaZoConfig.Properties.Resources.Off;
            m_comboBoxIntLoopback.Enabled = true;

            // PREAMBLELEN/PATTERN
            if (m_device.DeviceType == ValneNia.DeviceSubtype.Subtype5104 || m_device.DeviceType == ValneNia.DeviceSubtype.Subtype5104e || m_device.DeviceType == ValneNia.DeviceSubtype.Subtype3514)
            {
                // Only these three subtypes get a preamble length list.
                PopulatePreambleLengthComboBox();
                m_comboBoxPreambleLength.SelectedItem = m_commCfg.PreambleLength.ToString();
                m_comboBoxPreambleLength.Enabled = true;
            }
            // The pattern list is filled for every subtype but is neither selected nor enabled
            // here.
            PopulatePreamblePatternComboBox();

        }

        /// <summary>
        /// Unconfigures the GUI for Rx Timing Source and Tx Timing Source configuration.
        /// </summary>
        private void UnconfigureForTimingSrc()
        {
            // Empties and disables the four controls that depend on the Rx and Tx clocks. Each box
            // gets ResetText, a null SelectedItem and index -1; the handlers ignore the empty
            // selection, so TsetFromHere, DpllBaseFromRset and BrgSourceFromRset keep their
            // values.
            m_comboBoxTsetDirection.ResetText();
            m_comboBoxTsetDirection.SelectedItem = null;
            m_comboBoxTsetDirection.SelectedIndex = -1;
            m_comboBoxTsetDirection.Enabled = false;

            m_comboBoxDpllSrc.ResetText();
            m_comboBoxDpllSrc.SelectedItem = null;
            m_comboBoxDpllSrc.SelectedIndex = -1;
            m_comboBoxDpllSrc.Enabled = false;

            m_comboBoxBrgSrc.ResetText();
            m_comboBoxBrgSrc.SelectedItem = null;
            m_comboBoxBrgSrc.SelectedIndex = -1;
            m_comboBoxBrgSrc.Enabled = false;

            // Emptying the bit rate fires TextChanged, and ValidateBitRate ignores empty text, so
            // BitRate also keeps its value.
            m_textBoxBitRate.ResetText();
            m_textBoxBitRate.Enabled = false;
        }

        /// <summary>
        /// Unconfigures the GUI from Asynchronous configuration.
        /// </summary>
        private void UnconfigureForAsync()
        {
            // Outside advanced mode the async controls are disabled and clock encoding, which
            // async leaves disabled, is enabled again.
            if (!m_advancedMode)
            {
                m_comboBoxParity.Enabled = false;
                m_comboBoxCharSize.Enabled = false;
                m_comboBoxRxTimingSrc.Enabled = false;
                m_comboBoxTxTimingSrc.Enabled = false;
                m_comboBoxTsetDirection.Enabled = false;
                m_comboBoxStopBits.Enabled = false;
                m_comboBoxIntLoopback.Enabled = false;
                m_textBoxBitRate.Enabled = false;
                m_comboBoxBrgSrc.Enabled = false;
                m_comboBoxClockEncoding.Enabled = true;
            }

            // Selections are cleared in both modes; Rx, Tx, character size and loopback also lose
            // their items, so they must be refilled before anything can be selected.
            m_comboBoxParity.SelectedIndex = -1;
            m_comboBoxParity.ResetText();
            m_comboBoxParity.SelectedItem = null;

            // Set the items to empty and allow ValidateForm() to force a selection.
            m_comboBoxCharSize.Items.Clear();

            m_comboBoxCharSize.SelectedItem = null;
            m_comboBoxCharSize.ResetText();

            // Clear out the available items and make sure to set SelectedItem
            // to null since ResetText does not actually change the selection.
            m_comboBoxRxTimingSrc.Items.Clear();
            m_comboBoxRxTimingSrc.SelectedItem = null;
            m_comboBoxRxTimingSrc.SelectedIndex = -1;
            m_comboBoxRxTimingSrc.ResetText();

            // Clear out the available items and make sure to set SelectedItem
            // to null since ResetText does not actually change the selection.
            m_comboBoxTxTimingSrc.Items.Clear();
            m_comboBoxTxTimingSrc.SelectedItem = null;
            m_comboBoxTxTimingSrc.SelectedIndex = -1;
            m_comboBoxTxTimingSrc.ResetText();

            m_comboBoxTsetDirection.SelectedItem = null;
            m_comboBoxTsetDirection.SelectedIndex = -1;
            
            m_comboBoxStopBits.SelectedIndex = -1;
            m_comboBoxStopBits.SelectedItem = null;

            m_comboBoxIntLoopback.Items.Clear();
            m_comboBoxIntLoopback.SelectedItem = null;
            m_comboBoxIntLoopback.ResetText();

            m_textBoxBitRate.ResetText();

            m_comboBoxBrgSrc.SelectedIndex = -1;
            m_comboBoxBrgSrc.ResetText();
            m_comboBoxBrgSrc.SelectedItem = null;

            // Clock encoding is left with no selection and the prompt text, ready for the next
            // synchronous framing.
            m_comboBoxClockEncoding.SelectedIndex = -1;
            m_comboBoxClockEncoding.SelectedItem = null;
            m_comboBoxClockEncoding.Text = global::ZentaZoConfig.Properties.Resources.Select;
        }

        /// <summary>
        /// Unconfigures the GUI from Character Sync configuration.
        /// </summary>
        private void UnconfigureForCharacterSync()
        {
            // Undoes every control ConfigureForCharacterSync set, clearing selection, text and
            // Enabled; the delay lists keep their 0 to 10000 items.
            m_comboBoxParity.SelectedIndex = -1;
            m_comboBoxParity.ResetText();
            m_comboBoxParity.SelectedItem = null;
            m_comboBoxParity.Enabled = false;

            // Set the items to empty and allow ValidateForm() to force a selection.
            m_comboBoxCharSize.Items.Clear();

            m_comboBoxCharSize.SelectedItem = null;
            m_comboBoxCharSize.ResetText();
            m_comboBoxCharSize.Enabled = false;

            m_comboBoxPreTxDelay.SelectedItem = null;
            m_comboBoxPreTxDelay.ResetText();
            m_comboBoxPreTxDelay.Enabled = false;
            m_comboBoxPostTxDelay.SelectedItem = null;
            m_comboBoxPostTxDelay.ResetText();
            m_comboBoxPostTxDelay.Enabled = false;


            // Emptying the sync text fires TextChanged, which ignores text it cannot parse, so
            // SyncCharacter keeps its value.
            m_textBoxSyncChar.ResetText();
            m_textBoxSyncChar.Enabled = false;
            
            m_comboBoxSyncCharSize.SelectedItem = null;
            m_comboBoxSyncCharSize.ResetText();
            m_comboBoxSyncCharSize.Enabled = false;

            m_comboBoxIdleMode.Items.Clear();
            m_comboBoxIdleMode.SelectedItem = null;
            m_comboBoxIdleMode.ResetText();
            m_comboBoxIdleMode.Enabled = false;

            m_comboBoxIntLoopback.Items.Clear();
            m_comboBoxIntLoopback.SelectedItem = null;
            m_comboBoxIntLoopback.ResetText();
            m_comboBoxIntLoopback.Enabled = false;

            // Ends the Monosync or Bisync choice; the framing handler sets a flag again afterwards
            // if one of those entries was picked.
            m_monoSync = m_biSync = false;
        }

        /// <summary>
        /// Unconfigures the GUI from Raw configuration.
        /// </summary>
        private void UnconfigureForRaw()
        {
            // Raw changes only the sync size, so only it is cleared; the items stay for the next
            // Populate call.
            m_comboBoxSyncCharSize.SelectedItem = null;
            m_comboBoxSyncCharSize.SelectedIndex = -1;
            m_comboBoxSyncCharSize.Enabled = false;
        }

        /// <summary>
        /// Unconfigures the GUI from external sync configuration.
        /// </summary>
        private void UnconfigureForExternalSync()
        {
            // Same as the Raw undo.
            m_comboBoxSyncCharSize.SelectedItem = null;
            m_comboBoxSyncCharSize.SelectedIndex = -1;
            m_comboBoxSyncCharSize.Enabled = false;
        }

        /// <summary>
        /// Unconfigures the GUI from Sdlc sync configuration.
        /// </summary>
        private void UnconfigureForSdlc()
        {
            // Clearing the address mode fires its handler, which also clears and disables the
            // address character. Lists that ConfigureForSdlc refills lose their items; the address
            // mode and delay lists keep theirs.
            m_comboBoxSdlcAddrMode.SelectedIndex = -1;
            m_comboBoxSdlcAddrMode.ResetText();
            m_comboBoxSdlcAddrMode.SelectedItem = null;
            m_comboBoxSdlcAddrMode.Enabled = false;

            m_comboBoxSdlcShareFlags.Items.Clear();
            m_comboBoxSdlcShareFlags.ResetText();
            m_comboBoxSdlcShareFlags.Enabled = false;

            // Set the items to empty and allow ValidateForm() to force a selection.
            m_comboBoxCharSize.Items.Clear();

            m_comboBoxCharSize.SelectedItem = null;
            m_comboBoxCharSize.ResetText();
            m_comboBoxCharSize.Enabled = false;

            m_comboBoxPreTxDelay.SelectedItem = null;
            m_comboBoxPreTxDelay.ResetText();
            m_comboBoxPreTxDelay.Enabled = false;
            m_comboBoxPostTxDelay.SelectedItem = null;
            m_comboBoxPostTxDelay.ResetText();
            m_comboBoxPostTxDelay.Enabled = false;

            m_comboBoxCrcPreset.Items.Clear();
            m_comboBoxCrcPreset.SelectedItem = null;
            m_comboBoxCrcPreset.ResetText();
            m_comboBoxCrcPreset.Enabled = false;

            m_comboBoxCrcPoly.Items.Clear();
            m_comboBoxCrcPoly.SelectedItem = null;
            m_comboBoxCrcPoly.ResetText();
            m_comboBoxCrcPoly.Enabled = false;

            m_comboBoxIdleMode.Items.Clear();
            m_comboBoxIdleMode.SelectedItem = null;
            m_comboBoxIdleMode.ResetText();
            m_comboBoxIdleMode.Enabled = false;

            m_comboBoxIntLoopback.Items.Clear();
            m_comboBoxIntLoopback.SelectedItem = null;
            m_comboBoxIntLoopback.ResetText();
            m_comboBoxIntLoopback.Enabled = false;

            m_comboBoxPreambleLength.Items.Clear();
            m_comboBoxPreambleLength.SelectedIndex = -1;
            m_comboBoxPreambleLength.Enabled = false;
            m_comboBoxPreambleLength.ResetText();
            m_comboBoxPreamblePattern.Items.Clear();
            m_comboBoxPreamblePattern.SelectedItem = null;
            m_comboBoxPreamblePattern.SelectedIndex = -1;
            m_comboBoxPreamblePattern.Enabled = false;
            m_comboBoxPreamblePattern.ResetText();
        }

        /// <summary>
        /// Unconfigures the GUI from clock encoding.
        /// </summary>
        private void UnconfigureForClockEncoding()
        {
            // Clear out the available items and make sure to set SelectedItem
            // to null since ResetText does not actually change the selection.
            m_comboBoxRxTimingSrc.Items.Clear();
            // Starts the Rx list empty and disabled so PopulateRxTimingSrcComboBox, called right
            // after by the clock encoding handler, can decide whether to enable it.
            m_comboBoxRxTimingSrc.ResetText();
            m_comboBoxRxTimingSrc.SelectedItem = null;
            m_comboBoxRxTimingSrc.SelectedIndex = -1;
            m_comboBoxRxTimingSrc.Enabled = false;

            // Clear out the available items and make sure to set SelectedItem
            // to null since ResetText does not actually change the selection.
            m_comboBoxTxTimingSrc.Items.Clear();
            m_comboBoxTxTimingSrc.ResetText();
            m_comboBoxTxTimingSrc.SelectedItem = null;
            m_comboBoxTxTimingSrc.SelectedIndex = -1;
            m_comboBoxTxTimingSrc.Enabled = false;

            // Restore the Tset direction modification
            m_comboBoxTsetDirection.ResetText();
            m_comboBoxTsetDirection.SelectedItem = null;
            m_comboBoxTsetDirection.SelectedIndex = -1;
            m_comboBoxTsetDirection.Enabled = false;

            // Restore the Dpll source modification
            m_comboBoxDpllSrc.ResetText();
            m_comboBoxDpllSrc.SelectedItem = null;
            m_comboBoxDpllSrc.SelectedIndex = -1;
            m_comboBoxDpllSrc.Enabled = false;

            // Restore the BRG source modification
            m_comboBoxBrgSrc.ResetText();
            m_comboBoxBrgSrc.SelectedItem = null;
            m_comboBoxBrgSrc.SelectedIndex = -1;
            m_comboBoxBrgSrc.Enabled = false;

            // Restore the Bitrate modification
            m_textBoxBitRate.ResetText();
            // Bit rate is emptied last; its TextChanged call to ValidateBitRate ignores the empty
            // text.
            m_textBoxBitRate.Enabled = false;
        }

        /// <summary>
        /// Unconfigures the GUI from advanced mode.
        /// </summary>
        private void UnconfigureForAdvanced()
        {
            #region Saved Values

            // ELEC INTF
            bool elecIntfSelected = m_comboBoxElecIntf.SelectedItem != null;

            // FRAMING
            bool framingSelected = m_comboBoxFraming.SelectedItem != null;

            // CLOCK ENCODING
            bool clockEncodingSelected = m_comboBoxClockEncoding.SelectedItem != null;

            // PRETX
            bool preTxSelected = m_comboBoxPreTxDelay.SelectedItem != null;

            // POSTTX
            bool postTxSelected = m_comboBoxPostTxDelay.SelectedItem != null;

            // PARITY
            bool paritySelected = m_comboBoxParity.SelectedIndex != -1;

            // CHAR SIZE
            bool charSizeSelected = m_comboBoxCharSize.SelectedItem != null;

            // STOP BITS
            bool stopBitsSelected = m_comboBoxStopBits.SelectedIndex != -1;

            // INTERNAL LOOPBACK
            bool intLoopbackSelected = m_comboBoxIntLoopback.SelectedIndex != -1;

            // RSET SRC
            bool rsetSrcSelected = m_comboBoxRxTimingSrc.SelectedItem != null;

            // TSET SRC
            bool tsetSrcSelected = m_comboBoxTxTimingSrc.SelectedItem != null;

            // TSET DIRECTION
            bool tsetDirectionSelected = m_comboBoxTsetDirection.SelectedIndex != -1;

            // BRG SRC
            bool brgSrcSelected = m_comboBoxBrgSrc.SelectedIndex != -1;

            // CRC POLY
            bool crcPolySelected = m_comboBoxCrcPoly.SelectedItem != null;

            // CRC PRESET
            bool crcPresetSelected = m_comboBoxCrcPreset.SelectedIndex != -1;

            // IDLE MODE
            bool idleModeSelected = m_comboBoxIdleMode.SelectedItem != null;

            // SDLC ADDR MODE
            bool addrModeSelected = m_comboBoxSdlcAddrMode.SelectedItem != null;

            // SDLC ADDR CHAR
            bool addrCharSelected = m_comboBoxSdlcAddrChar.SelectedItem != null;

            // DPLL SRCE
            bool dpllSrcSelected = m_comboBoxDpllSrc.SelectedIndex != -1;

            // SYNC CHAR
            bool syncCharSizeSelected = m_comboBoxSyncCharSize.SelectedItem != null;

            // SDLC SHARE ZERO
            bool shareFlagsSelected = m_comboBoxSdlcShareFlags.SelectedIndex != -1;

            // PREAMBLE LENGTH
            bool preambleLengthSelected = m_comboBoxPreambleLength.SelectedItem != null;

            // PREAMBLE PATTERN
            bool preamblePatternSelected = m_comboBoxPreamblePattern.SelectedItem != null;

            #endregion

            // Defaults are set.
            SetDefaultSettings();

            // ELEC INTF
            m_comboBoxElecIntf.SelectedItem = elecIntfSelected ? m_commCfg.Electrical : null;

            // FRAMING
            if (m_monoSync)
            {
                // The flags keep their values through advanced mode, so Monosync and Bisync are
                // restored by their string entries; the Monosync and Bisync resources must equal
                // those entries. Selecting fires the framing handler, now outside advanced mode,
                // which configures that framing's controls.
                m_comboBoxFraming.SelectedItem = global::ZentaZoConfig.Properties.Resources.Monosync;
            }
            else if (m_biSync)
            {
                m_comboBoxFraming.SelectedItem = global::ZentaZoConfig.Properties.Resources.Bisync;
            }
            else
            {
                // Other framings are reselected only if one was chosen before; SetDefaultSettings
                // cleared the box, so this is a change and the framing handler runs the matching
                // ConfigureFor method.
                m_comboBoxFraming.SelectedItem = framingSelected ? m_commCfg.Framing : null;
            }

            // CLOCK ENCODING
            m_comboBoxClockEncoding.SelectedItem = clockEncodingSelected ? m_commCfg.ClockEncoding.ToString() : null;

            // PRETX
            m_comboBoxPreTxDelay.SelectedItem = preTxSelected ? m_commCfg.PreTxDelayTime.ToString() : null;

            // POSTTX
            m_comboBoxPostTxDelay.SelectedItem = postTxSelected ? m_commCfg.PostTxDelayTime.ToString() : null;

            // PARITY
            m_comboBoxParity.SelectedIndex = paritySelected ? m_commCfg.Parity : -1;

            // CHAR SIZE
            m_comboBoxCharSize.SelectedItem = charSizeSelected ? m_commCfg.CharacterSize.ToString() : null;

            // STOP BITS
            m_comboBoxStopBits.SelectedIndex = stopBitsSelected ? m_commCfg.StopBits : -1;

            // INTERNAL LOOPBACK
            if (intLoopbackSelected)
            {
                // Loopback, TSET direction, BRG source, CRC preset, DPLL source and share flags
                // are restored by index, relying on each list's Off/On, Input/Output or
                // Internal/External order.
                if (!m_commCfg.Loopback)
                {
                    m_comboBoxIntLoopback.SelectedIndex = 0;
                }
                else
                {
                    m_comboBoxIntLoopback.SelectedIndex = 1;
                }
            }

            // RSET SRC
            m_comboBoxRxTimingSrc.SelectedItem = (clockEncodingSelected && rsetSrcSelected) ? m_commCfg.RsetSource : null;

            // TSET SRC
            m_comboBoxTxTimingSrc.SelectedItem = (clockEncodingSelected && tsetSrcSelected) ? m_commCfg.TsetSource : null;

            // TSET DIRECTION
            if (tsetDirectionSelected)
            {
                if (!m_commCfg.TsetFromHere)
                {
                    m_comboBoxTsetDirection.SelectedIndex = 0;
                }
                else
                {
                    m_comboBoxTsetDirection.SelectedIndex = 1;
                }
            }

            // BITRATE
            m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();
            // The oscillator box has no TextChanged handler, so this only displays
            // m_commCfg.Oscillator.
            m_textBoxOscFreq.Text = m_commCfg.Oscillator.ToString();

            // BRG SRC
            if (brgSrcSelected)
            {
                // Index 0 is the internal entry and 1 is ExternalRset.
                if (!m_commCfg.BrgSourceFromRset)
                {
                    m_comboBoxBrgSrc.SelectedIndex = 0;
                }
                else
                {
                    m_comboBoxBrgSrc.SelectedIndex = 1;
                }
            }

            // CRC POLY
            m_comboBoxCrcPoly.SelectedItem = crcPolySelected ? m_commCfg.CrcPolynomial : null;

            // CRC PRESET
            if (crcPresetSelected)
            {
                // Index 0 is Zeroes and 1 is Ones.
                if (!m_commCfg.CrcPresetOnes)
                {
                    m_comboBoxCrcPreset.SelectedIndex = 0;
                }
                else
                {
                    m_comboBoxCrcPreset.SelectedIndex = 1;
                }
            }

            // IDLE MODE
            m_comboBoxIdleMode.SelectedItem = idleModeSelected ? m_commCfg.IdleMode : null;

            // SDLC ADRR MODE
            m_comboBoxSdlcAddrMode.SelectedItem = addrModeSelected ? m_commCfg.SdlcAddressMode : null;

            // SDLC ADDR CHAR
            m_comboBoxSdlcAddrChar.SelectedItem = addrCharSelected ? m_commCfg.SdlcAddress.ToString("X2") : null;

            // DPLL SRCE
            if (dpllSrcSelected)
            {
                // Index 0 is Internal BRG and 1 is ExternalRset, as in the designer list.
                if (!m_commCfg.DpllBaseFromRset)
                {
                    m_comboBoxDpllSrc.SelectedIndex = 0;
                }
                else
                {
                    m_comboBoxDpllSrc.SelectedIndex = 1;
                }
            }

            // SYNC CHAR
            m_comboBoxSyncCharSize.SelectedItem = syncCharSizeSelected ? (int)m_commCfg.SyncCharacterSize : null;

            // SDLC SHARE ZERO
            if (shareFlagsSelected)
            {
                // Index 0 is Off and 1 is On.
                if (!m_commCfg.SdlcFlagsShareZero)
                {
                    m_comboBoxSdlcShareFlags.SelectedIndex = 0;
                }
                else
                {
                    m_comboBoxSdlcShareFlags.SelectedIndex = 1;
                }
            }

            // PREAMBLE LENGTH
            m_comboBoxPreambleLength.SelectedItem = preambleLengthSelected ? m_commCfg.PreambleLength.ToString() : null;

            // PREAMBLE PATTERN
            m_comboBoxPreamblePattern.SelectedItem = preamblePatternSelected ? m_commCfg.PreamblePattern.ToString() : null;

            // TextChanged parses the hex back into SyncCharacter.
            m_textBoxSyncChar.Text = m_commCfg.SyncCharacter.ToString("X");

            // The tick follows m_dcb.RtsControl, with 3 meaning checked; the check box handler
            // then writes 3 or 1 back.
            if (m_dcb.RtsControl == 3)
            {
                m_checkBoxAutoRts.Checked = true;
            }
            else
            {
                m_checkBoxAutoRts.Checked = false;
            }

        }

        #region Support Methods

        /// <summary>
        /// Turns the bit rate text into m_commCfg.BitRate and m_dcb.BaudRate together. Empty text
        /// is ignored. Text that does not convert, or a rate that does not fit a uint once snapped,
        /// only shows the error, and both fields keep their values. For a virtual device the
        /// requested rate is first snapped to one the divider can produce. The result is then
        /// floored and written back to the box.
        /// </summary>
        private void ValidateBitRate(string bitRateString)
        {
            double bitRateDouble;

            // The text is read from the box rather than bitRateString, so both callers validate
            // what the box currently holds.
            if (m_textBoxBitRate.Text != "")
            {
                // Convert the string value to double to be validated.
                try
                {
                    bitRateDouble = Convert.ToDouble(m_textBoxBitRate.Text);
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Error: " + exc.Message, "Error...", MessageBoxButtons.OK);
                    return;
                }

                // Only virtual devices are snapped; for a physical device the typed rate is kept
                // apart from the later floor.
                if (m_device.IsVirtualDevice)
                {
                    double multiplier;
                    double divider;

                    if (m_device.DeviceType == ValneNia.DeviceSubtype.Subtype5104 ||
                        m_device.DeviceType == ValneNia.DeviceSubtype.Subtype5104e || m_device.DeviceType == ValneNia.DeviceSubtype.Subtype3514)
                    {
                        // On these three subtypes the multiplier is 16 for async, 1 for Divide1x,
                        // 8 for Divide8x and 4 for any other encoding.
                        if (m_commCfg.Framing == ValneNia.Framing.Async)
                        {
                            multiplier = 16.0;
                        }
                        else if (m_commCfg.ClockEncoding == ValneNia.ClockEncodingMethod.Divide1x)
                        {
                            multiplier = 1.0;
                        }
                        else if (m_commCfg.ClockEncoding == ValneNia.ClockEncodingMethod.Divide8x)
                        {
                            multiplier = 8.0;
                        }
                        else
                        {
                            multiplier = 4.0;
                        }

                        // Example: a 14745600 oscillator, async, request 9600 gives divider
                        // 14745600 / 153600 = 96 and a rate of 14745600 / 16 / 96 = 9600 exactly.
                        // A request of 10000 gives 92.16, rounded to 92, and a rate of about
                        // 10017.39.
                        divider = Convert.ToDouble(m_commCfg.Oscillator) / (bitRateDouble * multiplier);
                        bitRateDouble = Convert.ToDouble(m_commCfg.Oscillator) / multiplier / Math.Round(divider);

                    }
                    else
                    {
                        // Other subtypes use 16 for async, 1 for Divide1x, 32 for Divide8x and 16
                        // otherwise, and their divider is offset by 2.
                        if (m_commCfg.Framing == ValneNia.Framing.Async)
                        {
                            multiplier = 16.0;
                        }
                        else if (m_commCfg.ClockEncoding == ValneNia.ClockEncodingMethod.Divide1x)
                        {
                            multiplier = 1.0;
                        }
                        else if (m_commCfg.ClockEncoding == ValneNia.ClockEncodingMethod.Divide8x)
                        {
                            multiplier = 32.0;
                        }
                        else
                        {
                            multiplier = 16.0;
                        }

                        // Example: oscillator 14745600, async, request 10000 gives 14745600 /
                        // 320000 = 46.08, minus 2 is 44.08, rounded 44; the rate is 14745600 / (32
                        // * 46) = about 10017.39. A request of 9600 comes back as exactly 9600.
                        divider = Convert.ToDouble(m_commCfg.Oscillator) / (2.0 * multiplier * bitRateDouble) - 2.0;
                        bitRateDouble = Convert.ToDouble(m_commCfg.Oscillator) / (2.0 * multiplier * (Math.Round(divider) + 2.0));
                    }
                }

                // The high rate prompt is skipped for Subtype5104, Subtype5104e and Subtype3514.
                if (m_device.DeviceType != ValneNia.DeviceSubtype.Subtype5104 && m_device.DeviceType != ValneNia.DeviceSubtype.Subtype5104e)
                {
                    if (m_device.DeviceType != ValneNia.DeviceSubtype.Subtype3514)
                    {
                        // Every other subtype is asked once when the rate reaches 70000;
                        // m_notWarnedBitRate then stays false until a rate under 70000 is seen, so
                        // 80000 followed by 90000 asks only once.
                        if (m_notWarnedBitRate && bitRateDouble >= 70000)
                        {
                            DialogResult dr = MessageBox.Show(global::ZentaZoConfig.Properties.Resources.BitRateWarning, global::ZentaZoConfig.Properties.Resources.Warning, 
                                MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                            m_notWarnedBitRate = false;

                            if (dr == DialogResult.No)
                            {
                                // No puts the last accepted rate back into m_commCfg, m_dcb and
                                // the box.
                                m_commCfg.BitRate = m_prevBitRate;
                                m_dcb.BaudRate = m_prevBitRate;
                                m_textBoxBitRate.Text = m_prevBitRate.ToString();
                                return;
                            }
                        }

                        if (bitRateDouble < 70000)
                        {
                            m_notWarnedBitRate = true;
                        }
                    }
                }

                try
                {
                    // Floors before converting, so 10017.39 becomes 10017. A negative result, or
                    // one above uint.MaxValue such as 5000000000, raises OverflowException and
                    // both fields keep their values.
                    m_commCfg.BitRate = Convert.ToUInt32(Math.Floor(bitRateDouble));
                }
                catch (OverflowException exc)
                {
                    MessageBox.Show("Error: " + exc.Message, "Error...", MessageBoxButtons.OK);
                    return;
                }
                // The accepted rate becomes the fallback for a later refusal and is written to the
                // DCB baud rate too, so the two hold the same value.
                m_prevBitRate = m_commCfg.BitRate;
                m_dcb.BaudRate = m_commCfg.BitRate;

                m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();
            }
        }

        /// <summary>
        /// Applies the timing source rules for asynchronous framing.
        /// </summary>
        private void HandleAsyncTimingSrc()
        {
            // If RX IS BRG, THEN TX MUST BE BRG
            // AND TX -> INPUT
            // OTHERWISE RX MUST BE SYSTEM PCLOCK
            // AND TX -> OUTPUT

            m_comboBoxRxTimingSrc.Enabled = true;
            // All three boxes are enabled first; the branches below lock the ones that do not
            // apply.
            m_comboBoxTxTimingSrc.Enabled = true;
            m_comboBoxBrgSrc.Enabled = true;

            if ((ValneNia.TimingSource)m_comboBoxRxTimingSrc.SelectedItem == ValneNia.TimingSource.Brg)
            {
                m_comboBoxBrgSrc.SelectedItem = global::ZentaZoConfig.Properties.Resources.InternalSource;
                m_comboBoxTsetDirection.SelectedItem = global::ZentaZoConfig.Properties.Resources.Input;
                m_comboBoxTxTimingSrc.SelectedItem = ValneNia.TimingSource.Brg;
                m_comboBoxTxTimingSrc.Enabled = false;
                m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();
                m_textBoxBitRate.Enabled = true;
            }
            else if ((ValneNia.TimingSource)m_comboBoxTxTimingSrc.SelectedItem == ValneNia.TimingSource.Brg)
            {
                // A BRG transmit clock with another receive clock fixes the BRG source to internal
                // and locks it, sets TSET to Output and enables the bit rate.
                m_comboBoxBrgSrc.SelectedItem = global::ZentaZoConfig.Properties.Resources.InternalSource;
                m_comboBoxBrgSrc.Enabled = false;
                m_comboBoxTsetDirection.SelectedItem = global::ZentaZoConfig.Properties.Resources.Output;
                m_textBoxBitRate.Text = m_commCfg.BitRate.ToString();
                m_textBoxBitRate.Enabled = true;
            }
            else
            {
                // With neither clock on the BRG, TSET becomes Input and BRG source and bit rate
                // are emptied and disabled; their handlers ignore the empty values.
                m_comboBoxTsetDirection.SelectedItem = global::ZentaZoConfig.Properties.Resources.Input;
                m_comboBoxBrgSrc.SelectedItem = null;
                m_comboBoxBrgSrc.SelectedIndex = -1;
                m_comboBoxBrgSrc.ResetText();
                m_comboBoxBrgSrc.Enabled = false;

                m_textBoxBitRate.ResetText();
                m_textBoxBitRate.Enabled = false;
            }
        }

        /// <summary>
        /// Saves the settings of the ZentaZo device to an XML file that can be imported later.
        /// </summary>
        /// <param name="filename">The path of the XML file.</param>
        private void SaveSettingsToXMLFile(String filename)
        {
            // Builds the whole document in memory; nothing is written until the Save call at the
            // end.
            XmlDocument configFile = new XmlDocument();

            // Create a declaration tag <? ... ?> to identify the XML document.
            XmlDeclaration dec = configFile.CreateXmlDeclaration("1.0", "UTF-8", null);
            configFile.AppendChild(dec);

            // Creates the main element.
            XmlElement root = configFile.CreateElement("ZentaZoConfiguration", "http://www.norrotec.com/configSettings.xsd");
            // Only the root is created in the schema namespace. Child elements get no namespace,
            // which lets import's unprefixed XPath queries such as
            // CommunicationConfiguration//Electrical find them.
            configFile.AppendChild(root);

            // Create the elements for the COMM port configuration.
            XmlElement commConfigRoot = configFile.CreateElement("CommunicationConfiguration");
            // Two sections sit under the root: communication settings first, then DCB settings.
            root.AppendChild(commConfigRoot);

            // Create the elements for the device control block.
            XmlElement dcbRoot = configFile.CreateElement("DcbConfiguration");
            root.AppendChild(dcbRoot);

            // Scalar settings are element text; the placeholder passed to CreateTextNode is
            // replaced by setting Value before saving.
            XmlElement child = configFile.CreateElement("ConfigVersion");
            XmlText text = configFile.CreateTextNode("configVersionTextNode");
            text.Value = m_commCfg.ConfigVersion.ToString();
            commConfigRoot.AppendChild(child);
            child.AppendChild(text);

            child = configFile.CreateElement("Electrical");
            // Enum settings are stored as an empty child element named after the value, for
            // example <Electrical><RS232/></Electrical>. Import reads the element name back with
            // Enum.Parse, so renaming an enum member breaks existing files.
            XmlElement child2 = configFile.CreateElement(m_commCfg.Electrical.ToString());
            child.AppendChild(child2);
            commConfigRoot.AppendChild(child);

            child = configFile.CreateElement("Framing");
            child2 = configFile.CreateElement(m_commCfg.Framing.ToString());
            // Framing holds CharacterSync for Monosync and Bisync, so a Type attribute carries the
            // choice: <Framing><CharacterSync Type="Monosync"/></Framing>. Import selects the matching
            // string entry from that attribute.
            if (m_monoSync)
            {
                child2.SetAttribute("Type", "Monosync");
            }
            else if(m_biSync)
            {
                child2.SetAttribute("Type", "Bisync");
            }
            child.AppendChild(child2);
            commConfigRoot.AppendChild(child);

            XmlElement child3 = configFile.CreateElement("PreTxDelayTime");
            XmlText text3 = configFile.CreateTextNode("preTxDelayTimeTextNode");
            text3.Value = m_commCfg.PreTxDelayTime.ToString();
            commConfigRoot.AppendChild(child3);
            child3.AppendChild(text3);

            XmlElement child4 = configFile.CreateElement("PostTxDelayTime");
            XmlText text4 = configFile.CreateTextNode("postTxDelayTimeTextNode");
            text4.Value = m_commCfg.PostTxDelayTime.ToString();
            commConfigRoot.AppendChild(child4);
            child4.AppendChild(text4);

            XmlElement child5 = configFile.CreateElement("CharacterSize");
            XmlText text5 = configFile.CreateTextNode("characterSizeTextNode");
            text5.Value = m_commCfg.CharacterSize.ToString();
            commConfigRoot.AppendChild(child5);
            child5.AppendChild(text5);

            XmlElement child6 = configFile.CreateElement("StopBits");
            XmlText text6 = configFile.CreateTextNode("stopBitsTextNode");
            text6.Value = m_commCfg.StopBits.ToString();
            commConfigRoot.AppendChild(child6);
            child6.AppendChild(text6);

            XmlElement child7 = configFile.CreateElement("Parity");
            XmlText text7 = configFile.CreateTextNode("parityTextNode");
            text7.Value = m_commCfg.Parity.ToString();
            commConfigRoot.AppendChild(child7);
            child7.AppendChild(text7);

            XmlElement child8 = configFile.CreateElement("Loopback");
            XmlText text8 = configFile.CreateTextNode("loopbackTextNode");
            // Booleans are lowercased to "true" or "false"; import lowercases again and treats any
            // text other than "false" as true.
            text8.Value = m_commCfg.Loopback.ToString().ToLower();
            commConfigRoot.AppendChild(child8);
            child8.AppendChild(text8);

            XmlElement child9 = configFile.CreateElement("Echo");
            XmlText text9 = configFile.CreateTextNode("echoTextNode");
            text9.Value = m_commCfg.Echo.ToString().ToLower();
            commConfigRoot.AppendChild(child9);
            child9.AppendChild(text9);

            XmlElement child10 = configFile.CreateElement("MergeFrames");
            XmlText text10 = configFile.CreateTextNode("mergeFramesTextNode");
            text10.Value = m_commCfg.MergeFrames.ToString().ToLower();
            commConfigRoot.AppendChild(child10);
            child10.AppendChild(text10);

            child = configFile.CreateElement("RsetSource");
            child2 = configFile.CreateElement(m_commCfg.RsetSource.ToString());
            child.AppendChild(child2);
            commConfigRoot.AppendChild(child);

            child = configFile.CreateElement("TsetSource");
            child2 = configFile.CreateElement(m_commCfg.TsetSource.ToString());
            child.AppendChild(child2);
            commConfigRoot.AppendChild(child);

            XmlElement child11 = configFile.CreateElement("TsetFromHere");
            XmlText text11 = configFile.CreateTextNode("tsetFromHereTextNode");
            text11.Value = m_commCfg.TsetFromHere.ToString().ToLower();
            commConfigRoot.AppendChild(child11);
            child11.AppendChild(text11);

            XmlElement child12 = configFile.CreateElement("BitRate");
            XmlText text12 = configFile.CreateTextNode("bitRateTextNode");
            text12.Value = m_commCfg.BitRate.ToString();
            commConfigRoot.AppendChild(child12);
            child12.AppendChild(text12);

            XmlElement child13 = configFile.CreateElement("Oscillator");
            XmlText text13 = configFile.CreateTextNode("oscillatorTextNode");
            text13.Value = m_commCfg.Oscillator.ToString();
            commConfigRoot.AppendChild(child13);
            child13.AppendChild(text13);

            XmlElement child14 = configFile.CreateElement("BrgSourceFromRset");
            XmlText text14 = configFile.CreateTextNode("brgSourceFromRsetTextNode");
            text14.Value = m_commCfg.BrgSourceFromRset.ToString().ToLower();
            commConfigRoot.AppendChild(child14);
            child14.AppendChild(text14);

            child = configFile.CreateElement("CrcPolynomial");
            child2 = configFile.CreateElement(m_commCfg.CrcPolynomial.ToString());
            child.AppendChild(child2);
            commConfigRoot.AppendChild(child);

            XmlElement child15 = configFile.CreateElement("CrcPresetOnes");
            XmlText text15 = configFile.CreateTextNode("crcPresetOnesTextNode");
            text15.Value = m_commCfg.CrcPresetOnes.ToString().ToLower();
            commConfigRoot.AppendChild(child15);
            child15.AppendChild(text15);

            child = configFile.CreateElement("IdleMode");
            child2 = configFile.CreateElement(m_commCfg.IdleMode.ToString());
            child.AppendChild(child2);
            commConfigRoot.AppendChild(child);

            child = configFile.CreateElement("ClockEncoding");
            child2 = configFile.CreateElement(m_commCfg.ClockEncoding.ToString());
            child.AppendChild(child2);
            commConfigRoot.AppendChild(child);

            child = configFile.CreateElement("SdlcAddressMode");
            child2 = configFile.CreateElement(m_commCfg.SdlcAddressMode.ToString());
            child.AppendChild(child2);
            commConfigRoot.AppendChild(child);

            XmlElement child16 = configFile.CreateElement("SdlcAddress");
            XmlText text16 = configFile.CreateTextNode("sdlcAddressTextNode");
            // The SDLC address is written in hex without padding, so 10 becomes "A"; import with
            // the address list filled parses it back as hex.
            text16.Value = string.Format("{0:X}", m_commCfg.SdlcAddress);
            commConfigRoot.AppendChild(child16);
            child16.AppendChild(text16);

            XmlElement child17 = configFile.CreateElement("DpllBaseFromRset");
            XmlText text17 = configFile.CreateTextNode("dpllBaseFromRsetTextNode");
            text17.Value = m_commCfg.DpllBaseFromRset.ToString().ToLower();
            commConfigRoot.AppendChild(child17);
            child17.AppendChild(text17);

            XmlElement child18 = configFile.CreateElement("SdlcAutoRetransmit");
            XmlText text18 = configFile.CreateTextNode("sdlcAutoRetransmitTextNode");
            text18.Value = m_commCfg.SdlcAutoRetransmit.ToString().ToLower();
            commConfigRoot.AppendChild(child18);
            child18.AppendChild(text18);

            XmlElement child19 = configFile.CreateElement("SyncCharacterSize");
            XmlText text19 = configFile.CreateTextNode("syncCharacterSizeTextNode");
            text19.Value = m_commCfg.SyncCharacterSize.ToString();
            commConfigRoot.AppendChild(child19);
            child19.AppendChild(text19);

            XmlElement child20 = configFile.CreateElement("SdlcFlagsShareZero");
            XmlText text20 = configFile.CreateTextNode("sdlcFlagsShareZeroTextNode");
            text20.Value = m_commCfg.SdlcFlagsShareZero.ToString().ToLower();
            commConfigRoot.AppendChild(child20);
            child20.AppendChild(text20);

            XmlElement child21 = configFile.CreateElement("PreambleLength");
            XmlText text21 = configFile.CreateTextNode("preambleLengthTextNode");
            text21.Value = m_commCfg.PreambleLength.ToString();
            commConfigRoot.AppendChild(child21);
            child21.AppendChild(text21);

            child = configFile.CreateElement("PreamblePattern");
            child2 = configFile.CreateElement(m_commCfg.PreamblePattern.ToString());
            child.AppendChild(child2);
            commConfigRoot.AppendChild(child);

            XmlElement child22 = configFile.CreateElement("SyncCharacter");
            XmlText text22 = configFile.CreateTextNode("syncCharacterTextNode");
            // Also hex, so 0x7E7E is written "7E7E"; import puts it into the sync text box, whose
            // handler parses hex.
            text22.Value = string.Format("{0:X}", m_commCfg.SyncCharacter);
            commConfigRoot.AppendChild(child22);
            child22.AppendChild(text22);

            child = configFile.CreateElement("DirCon");
            child2 = configFile.CreateElement(m_commCfg.DirCon.ToString());
            child.AppendChild(child2);
            commConfigRoot.AppendChild(child);

            XmlElement child23 = configFile.CreateElement("CharacterSyncControl");
            XmlText text23 = configFile.CreateTextNode("characterSyncControlTextNode");
            text23.Value = m_commCfg.CharacterSyncControl.ToString();
            commConfigRoot.AppendChild(child23);
            child23.AppendChild(text23);

            XmlElement child24 = configFile.CreateElement("CharacterSyncMaxLength");
            XmlText text24 = configFile.CreateTextNode("characterSyncMaxLengthTextNode");
            text24.Value = m_commCfg.CharacterSyncMaxLength.ToString();
            commConfigRoot.AppendChild(child24);
            child24.AppendChild(text24);

            XmlElement child25 = configFile.CreateElement("RxTrigger");
            XmlText text25 = configFile.CreateTextNode("rxTriggerTextNode");
            text25.Value = m_commCfg.RxTrigger.ToString();
            commConfigRoot.AppendChild(child25);
            child25.AppendChild(text25);

            XmlElement child26 = configFile.CreateElement("TxTrigger");
            XmlText text26 = configFile.CreateTextNode("txTriggerTextNode");
            text26.Value = m_commCfg.TxTrigger.ToString();
            commConfigRoot.AppendChild(child26);
            child26.AppendChild(text26);

            XmlElement child27 = configFile.CreateElement("Tset485Ctrl");
            XmlText text27 = configFile.CreateTextNode("tset485CtrlTextNode");
            text27.Value = m_commCfg.Tset485Ctrl.ToString().ToLower();
            commConfigRoot.AppendChild(child27);
            child27.AppendChild(text27);

            XmlElement child28 = configFile.CreateElement("Configuration9038");
            XmlText text28 = configFile.CreateTextNode("configuration9038TextNode");
            text28.Value = m_commCfg.Configuration9038.ToString();
            commConfigRoot.AppendChild(child28);
            child28.AppendChild(text28);

            // The DCB section uses the same text conventions: decimal numbers and lowercased
            // booleans.
            XmlElement dcbSubchild1 = configFile.CreateElement("Binary");
            XmlText dcbSubchild1Text = configFile.CreateTextNode("binaryTextNode");
            dcbSubchild1Text.Value = m_dcb.Binary.ToString().ToLower();
            dcbRoot.AppendChild(dcbSubchild1);
            dcbSubchild1.AppendChild(dcbSubchild1Text);

            XmlElement dcbSubchild2 = configFile.CreateElement("ByteSize");
            XmlText dcbSubchild2Text = configFile.CreateTextNode("byteSizeTextNode");
            dcbSubchild2Text.Value = m_dcb.ByteSize.ToString();
            dcbRoot.AppendChild(dcbSubchild2);
            dcbSubchild2.AppendChild(dcbSubchild2Text);

            XmlElement dcbSubchild3 = configFile.CreateElement("CheckParity");
            XmlText dcbSubchild3Text = configFile.CreateTextNode("checkParityTextNode");
            dcbSubchild3Text.Value = m_dcb.CheckParity.ToString().ToLower();
            dcbRoot.AppendChild(dcbSubchild3);
            dcbSubchild3.AppendChild(dcbSubchild3Text);

            XmlElement dcbSubchild4 = configFile.CreateElement("Parity");
            XmlText dcbSubchild4Text = configFile.CreateTextNode("parityDcbTextNode");
            dcbSubchild4Text.Value = m_dcb.Parity.ToString();
            dcbRoot.AppendChild(dcbSubchild4);
            dcbSubchild4.AppendChild(dcbSubchild4Text);

            XmlElement dcbSubchild5 = configFile.CreateElement("OutXCtsFlow");
            XmlText dcbSubchild5Text = configFile.CreateTextNode("outXCtsFlowTextNode");
            dcbSubchild5Text.Value = m_dcb.OutXCtsFlow.ToString().ToLower();
            dcbRoot.AppendChild(dcbSubchild5);
            dcbSubchild5.AppendChild(dcbSubchild5Text);

            XmlElement dcbSubchild6 = configFile.CreateElement("OutXDsrFlow");
            XmlText dcbSubchild6Text = configFile.CreateTextNode("outXDsrFlowTextNode");
            dcbSubchild6Text.Value = m_dcb.OutXDsrFlow.ToString().ToLower();
            dcbRoot.AppendChild(dcbSubchild6);
            dcbSubchild6.AppendChild(dcbSubchild6Text);

            XmlElement dcbSubchild7 = configFile.CreateElement("DtrControl");
            XmlText dcbSubchild7Text = configFile.CreateTextNode("dtrControlTextNode");
            dcbSubchild7Text.Value = m_dcb.DtrControl.ToString();
            dcbRoot.AppendChild(dcbSubchild7);
            dcbSubchild7.AppendChild(dcbSubchild7Text);

            XmlElement dcbSubchild8 = configFile.CreateElement("DsrSensitivity");
            XmlText dcbSubchild8Text = configFile.CreateTextNode("dsrSensitivityTextNode");
            dcbSubchild8Text.Value = m_dcb.DsrSensitivity.ToString().ToLower();
            dcbRoot.AppendChild(dcbSubchild8);
            dcbSubchild8.AppendChild(dcbSubchild8Text);

            XmlElement dcbSubchild9 = configFile.CreateElement("TxContinueOnXOff");
            XmlText dcbSubchild9Text = configFile.CreateTextNode("txContinueOnXOffTextNode");
            dcbSubchild9Text.Value = m_dcb.TxContinueOnXOff.ToString().ToLower();
            dcbRoot.AppendChild(dcbSubchild9);
            dcbSubchild9.AppendChild(dcbSubchild9Text);

            XmlElement dcbSubchild10 = configFile.CreateElement("OutX");
            XmlText dcbSubchild10Text = configFile.CreateTextNode("outXTextNode");
            dcbSubchild10Text.Value = m_dcb.OutX.ToString().ToLower();
            dcbRoot.AppendChild(dcbSubchild10);
            dcbSubchild10.AppendChild(dcbSubchild10Text);

            XmlElement dcbSubchild11 = configFile.CreateElement("InX");
            XmlText dcbSubchild11Text = configFile.CreateTextNode("inXTextNode");
            dcbSubchild11Text.Value = m_dcb.InX.ToString().ToLower();
            dcbRoot.AppendChild(dcbSubchild11);
            dcbSubchild11.AppendChild(dcbSubchild11Text);

            XmlElement dcbSubchild12 = configFile.CreateElement("ReplaceErrorChar");
            XmlText dcbSubchild12Text = configFile.CreateTextNode("replaceErrorCharTextNode");
            dcbSubchild12Text.Value = m_dcb.ReplaceErrorChar.ToString().ToLower();
            dcbRoot.AppendChild(dcbSubchild12);
            dcbSubchild12.AppendChild(dcbSubchild12Text);

            XmlElement dcbSubchild13 = configFile.CreateElement("Null");
            XmlText dcbSubchild13Text = configFile.CreateTextNode("nullTextNode");
            dcbSubchild13Text.Value = m_dcb.Null.ToString().ToLower();
            dcbRoot.AppendChild(dcbSubchild13);
            dcbSubchild13.AppendChild(dcbSubchild13Text);

            XmlElement dcbSubchild14 = configFile.CreateElement("RtsControl");
            XmlText dcbSubchild14Text = configFile.CreateTextNode("rtsControlTextNode");
            // RtsControl keeps its numeric value; import ticks Auto RTS when it is 3.
            dcbSubchild14Text.Value = m_dcb.RtsControl.ToString();
            dcbRoot.AppendChild(dcbSubchild14);
            dcbSubchild14.AppendChild(dcbSubchild14Text);

            XmlElement dcbSubchild15 = configFile.CreateElement("AbortOnError");
            XmlText dcbSubchild15Text = configFile.CreateTextNode("abortOnErrorTextNode");
            dcbSubchild15Text.Value = m_dcb.AbortOnError.ToString().ToLower();
            dcbRoot.AppendChild(dcbSubchild15);
            dcbSubchild15.AppendChild(dcbSubchild15Text);

            XmlElement dcbSubchild16 = configFile.CreateElement("BaudRate");
            XmlText dcbSubchild16Text = configFile.CreateTextNode("baudRateTextNode");
            dcbSubchild16Text.Value = m_dcb.BaudRate.ToString();
            dcbRoot.AppendChild(dcbSubchild16);
            dcbSubchild16.AppendChild(dcbSubchild16Text);

            // Save replaces an existing file of the same name.
            configFile.Save(filename);
        }

        private void OpenSettingsFile(String filename)
        {
            // Loads the schema from the manifest resource; problems in the schema itself are also
            // shown through ConfigXmlValidationEventHandler.
            XmlSchema schemaFile = XmlSchema.Read(m_assembly.GetManifestResourceStream("ZentaZoConfig.resources.configSettings.xsd"), ConfigXmlValidationEventHandler);

            XmlDocument configFile = new XmlDocument();
            // With XmlResolver null, loading does not fetch external resources the file refers to.
            configFile.XmlResolver = null;
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            schemaSet.Add(schemaFile);
            configFile.Schemas = schemaSet;

            try
            {
                configFile.Load(filename);
            }
            catch (XmlException exc)
            {
                // A file that is not well-formed XML gets the same box as one the schema rejects.
                MessageBox.Show(exc.Message, global::ZentaZoConfig.Properties.Resources.InvalidXml, MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
                return;
            }

            // Let the parser know that this XML file should have a schema to follow.
            // ConfigXmlValidationEventHandler shows each problem, and a file with any is not
            // applied.
            bool valid = true;
            configFile.Validate((sender, args) => { ConfigXmlValidationEventHandler(sender, args); valid = false; });
            if (!valid)
                return;
            // A root element that the schema does not declare raises no event; its validity stays
            // NotKnown. Such a file gets the same box and is not applied either.
            if (configFile.DocumentElement.SchemaInfo.Validity != XmlSchemaValidity.Valid)
            {
                MessageBox.Show("Could not find schema information for the element '" + configFile.DocumentElement.Name + "'.", global::ZentaZoConfig.Properties.Resources.InvalidXml, MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
                return;
            }

            XmlElement rootNode = configFile.DocumentElement;

            // Set the values.
            XmlNode node = rootNode.SelectSingleNode("CommunicationConfiguration//Electrical");
            // Each value is found by a descendant search under its section, and the schema check
            // above is what guarantees every element exists with content. Enum values come from
            // the child element's name, scalars from its text. Electrical, framing and clock
            // encoding come first, so the framing handler has filled the lists the later values
            // select from.
            if (m_comboBoxElecIntf.Items.Count > 0)
                m_comboBoxElecIntf.SelectedItem = (ValneNia.Electrical)Enum.Parse(typeof(ValneNia.Electrical), node.FirstChild.Name);
            else
                m_commCfg.Electrical = (ValneNia.Electrical)Enum.Parse(typeof(ValneNia.Electrical), node.FirstChild.Name);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//Framing");
            if (m_comboBoxFraming.Items.Count > 0)
            {
                XmlNode node2 = node.FirstChild;

                // A Type attribute in first place marks a Monosync or Bisync entry, selected by
                // its text; a different first attribute selects nothing, and no attribute means
                // the element name is parsed as Framing.
                if (node2.Attributes.Count > 0)
                {
                    if (node2.Attributes[0].Name == "Type")
                    {
                        m_comboBoxFraming.SelectedItem = node2.Attributes[0].Value;
                    }
                }
                else
                {
                    // Selecting the framing fires its handler, which outside advanced mode fills
                    // the framing's controls from m_commCfg before the remaining file values
                    // overwrite them.
                    m_comboBoxFraming.SelectedItem = (ValneNia.Framing)Enum.Parse(typeof(ValneNia.Framing), node.FirstChild.Name);
                }
            }
            else
                m_commCfg.Framing = (ValneNia.Framing)Enum.Parse(typeof(ValneNia.Framing), node.FirstChild.Name);

            node = rootNode.SelectSingleNode("CommunicationConfiguration//ClockEncoding");
            // The list holds names, so the parsed value is turned back into its name; selecting
            // fires the handler, which rebuilds the Rx timing list.
            if (m_comboBoxClockEncoding.Items.Count > 0)
                m_comboBoxClockEncoding.SelectedItem = ((ValneNia.ClockEncodingMethod)Enum.Parse(typeof(ValneNia.ClockEncodingMethod), node.FirstChild.Name)).ToString();
            else
                m_commCfg.ClockEncoding = (ValneNia.ClockEncodingMethod)Enum.Parse(typeof(ValneNia.ClockEncodingMethod), node.FirstChild.Name);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//ConfigVersion");
            // ConfigVersion has no editable control and goes straight into m_commCfg; the version
            // box is not refreshed here.
            m_commCfg.ConfigVersion = Convert.ToUInt32(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//PreTxDelayTime");
            // Delays are selected by decimal text; the round trip through Convert.ToInt32 turns
            // text like "010" into "10" so it matches an item.
            if (m_comboBoxPreTxDelay.Items.Count > 0)
                m_comboBoxPreTxDelay.SelectedItem = Convert.ToInt32(node.FirstChild.Value).ToString();
            else
                m_commCfg.PreTxDelayTime = Convert.ToInt32(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//PostTxDelayTime");
            if (m_comboBoxPostTxDelay.Items.Count > 0)
                m_comboBoxPostTxDelay.SelectedItem = Convert.ToInt32(node.FirstChild.Value).ToString();
            else
                m_commCfg.PostTxDelayTime = Convert.ToInt32(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//Parity");
            // Parity and stop bits are list positions taken from the file. Parity comes before
            // character size, so the parity handler's rebuild and default pick happen first and
            // the file's size is selected after.
            if (m_comboBoxParity.Items.Count > 0)
                m_comboBoxParity.SelectedIndex = Convert.ToInt32(node.FirstChild.Value);
            else
                m_commCfg.Parity = Convert.ToByte(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//CharacterSize");
            if (m_comboBoxCharSize.Items.Count > 0)
                m_comboBoxCharSize.SelectedItem = Convert.ToInt32(node.FirstChild.Value).ToString();
            else
                m_commCfg.CharacterSize = Convert.ToByte(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//StopBits");
            if (m_comboBoxStopBits.Items.Count > 0)
                m_comboBoxStopBits.SelectedIndex = Convert.ToInt32(node.FirstChild.Value);
            else
                m_commCfg.StopBits = Convert.ToByte(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//Loopback");
            // With the list filled, a true value selects On, which brings up the loopback warning.
            if (m_comboBoxIntLoopback.Items.Count > 0)
            {
                if (node.FirstChild.Value.ToLower() == "false")
                {
                    m_comboBoxIntLoopback.SelectedIndex = 0;
                }
                else
                {
                    m_comboBoxIntLoopback.SelectedIndex = 1;
                }
            }
            else
            {
                if (node.FirstChild.Value.ToLower() == "false")
                {
                    m_commCfg.Loopback = false;
                }
                else
                {
                    m_commCfg.Loopback = true;
                }
            }

            node = rootNode.SelectSingleNode("CommunicationConfiguration//Echo");
            // Echo and MergeFrames have no controls and go straight into m_commCfg; any text other
            // than "false", in any case, counts as true.
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_commCfg.Echo = false;
            }
            else
            {
                m_commCfg.Echo = true;
            }

            node = rootNode.SelectSingleNode("CommunicationConfiguration//MergeFrames");
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_commCfg.MergeFrames = false;
            }
            else
            {
                m_commCfg.MergeFrames = true;
            }
            node = rootNode.SelectSingleNode("CommunicationConfiguration//RsetSource");
            // Rx is applied before Tx, so the Tx list has been rebuilt for the imported receive
            // clock by the time Tx is selected.
            if (m_comboBoxRxTimingSrc.Items.Count > 0)
                m_comboBoxRxTimingSrc.SelectedItem = (ValneNia.TimingSource)Enum.Parse(typeof(ValneNia.TimingSource), node.FirstChild.Name);
            else
                m_commCfg.RsetSource = (ValneNia.TimingSource)Enum.Parse(typeof(ValneNia.TimingSource), node.FirstChild.Name);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//TsetSource");
            if (m_comboBoxTxTimingSrc.Items.Count > 0)
                m_comboBoxTxTimingSrc.SelectedItem = (ValneNia.TimingSource)Enum.Parse(typeof(ValneNia.TimingSource), node.FirstChild.Name);
            else
                m_commCfg.TsetSource = (ValneNia.TimingSource)Enum.Parse(typeof(ValneNia.TimingSource), node.FirstChild.Name);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//TsetFromHere");
            // Index 0 is Input and 1 is Output.
            if (m_comboBoxTsetDirection.Items.Count > 0)
            {
                if (node.FirstChild.Value.ToLower() == "false")
                {
                    m_comboBoxTsetDirection.SelectedIndex = 0;
                }
                else
                {
                    m_comboBoxTsetDirection.SelectedIndex = 1;
                }
            }
            else
            {
                if (node.FirstChild.Value.ToLower() == "false")
                {
                    m_commCfg.TsetFromHere = false;
                }
                else
                {
                    m_commCfg.TsetFromHere = true;
                }
            }
            node = rootNode.SelectSingleNode("CommunicationConfiguration//BitRate");
            // The bit rate text goes through TextChanged, and through ValidateBitRate when the box
            // does not hold focus.
            m_textBoxBitRate.Text = node.FirstChild.Value;

            node = rootNode.SelectSingleNode("CommunicationConfiguration//Oscillator");
            // The oscillator text is only displayed; m_commCfg.Oscillator changes when the box is
            // next validated, after its change prompt.
            m_textBoxOscFreq.Text = node.FirstChild.Value;
            node = rootNode.SelectSingleNode("CommunicationConfiguration//BrgSourceFromRset");
            if (m_comboBoxBrgSrc.Items.Count > 0)
            {
                if (node.FirstChild.Value.ToLower() == "false")
                {
                    m_comboBoxBrgSrc.SelectedIndex = 0;
                }
                else

                {
                    m_comboBoxBrgSrc.SelectedIndex = 1;
                }
            }
            else
            {
                if (node.FirstChild.Value.ToLower() == "false")
                {
                    m_commCfg.BrgSourceFromRset = false;
                }
                else
                {
                    m_commCfg.BrgSourceFromRset = true;
                }
            }
            node = rootNode.SelectSingleNode("CommunicationConfiguration//CrcPolynomial");
            if (m_comboBoxCrcPoly.Items.Count > 0)
                m_comboBoxCrcPoly.SelectedItem = (ValneNia.Crc)Enum.Parse(typeof(ValneNia.Crc), node.FirstChild.Name);
            else
                m_commCfg.CrcPolynomial = (ValneNia.Crc)Enum.Parse(typeof(ValneNia.Crc), node.FirstChild.Name);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//CrcPresetOnes");
            if (m_comboBoxCrcPreset.Items.Count > 0)
            {
                if (node.FirstChild.Value.ToLower() == "false")
                {
                    m_comboBoxCrcPreset.SelectedIndex = 0;
                }
                else
                {
                    m_comboBoxCrcPreset.SelectedIndex = 1;
                }
            }
            else
            {
                if (node.FirstChild.Value.ToLower() == "false")
                {
                    m_commCfg.CrcPresetOnes = false;
                }
                else
                {
                    m_commCfg.CrcPresetOnes = true;
                }
            }
            node = rootNode.SelectSingleNode("CommunicationConfiguration//IdleMode");
            if (m_comboBoxIdleMode.Items.Count > 0)
                m_comboBoxIdleMode.SelectedItem = (ValneNia.IdleMode)Enum.Parse(typeof(ValneNia.IdleMode), node.FirstChild.Name);
            else
                m_commCfg.IdleMode = (ValneNia.IdleMode)Enum.Parse(typeof(ValneNia.IdleMode), node.FirstChild.Name);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//SdlcAddressMode");
            if (m_comboBoxSdlcAddrMode.Items.Count > 0)
                m_comboBoxSdlcAddrMode.SelectedItem = (ValneNia.AddressMode)Enum.Parse(typeof(ValneNia.AddressMode), node.FirstChild.Name);
            else
                m_commCfg.SdlcAddressMode = (ValneNia.AddressMode)Enum.Parse(typeof(ValneNia.AddressMode), node.FirstChild.Name);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//SdlcAddress");
            // With the list filled, the hex text is parsed and reformatted with X2, so "A" selects
            // "0A".
            if (m_comboBoxSdlcAddrChar.Items.Count > 0)
                m_comboBoxSdlcAddrChar.SelectedItem = int.Parse(node.FirstChild.Value,System.Globalization.NumberStyles.HexNumber).ToString("X2");
            else
                m_commCfg.SdlcAddress = Convert.ToByte(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//DpllBaseFromRset");
            // The DPLL Source box always has items, but its handler's rules (which clear BRG
            // Source) only belong to a clocking that uses the DPLL, and only then is it enabled.
            if (m_comboBoxDpllSrc.Enabled)
            {
                if (node.FirstChild.Value.ToLower() == "false")
                {
                    m_comboBoxDpllSrc.SelectedIndex = 0;
                }
                else
                {
                    m_comboBoxDpllSrc.SelectedIndex = 1;
                }
            }
            else
            {
                if (node.FirstChild.Value.ToLower() == "false")
                {
                    m_commCfg.DpllBaseFromRset = false;
                }
                else
                {
                    m_commCfg.DpllBaseFromRset = true;
                }
            }
            node = rootNode.SelectSingleNode("CommunicationConfiguration//SdlcAutoRetransmit");
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_commCfg.SdlcAutoRetransmit = false;
            }
            else
            {
                m_commCfg.SdlcAutoRetransmit = true;
            }
            node = rootNode.SelectSingleNode("CommunicationConfiguration//SyncCharacterSize");
            // Sync size items are boxed ints, so the text is converted with Convert.ToInt32 to
            // match.
            if (m_comboBoxSyncCharSize.Items.Count > 0)
                m_comboBoxSyncCharSize.SelectedItem = Convert.ToInt32(node.FirstChild.Value);
            else
                m_commCfg.SyncCharacterSize = Convert.ToByte(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//SdlcFlagsShareZero");
            if (m_comboBoxSdlcShareFlags.Items.Count > 0)
            {
                if (node.FirstChild.Value.ToLower() == "false")
                {
                    m_comboBoxSdlcShareFlags.SelectedIndex = 0;
                }
                else
                {
                    m_comboBoxSdlcShareFlags.SelectedIndex = 1;
                }
            }
            else
            {
                if (node.FirstChild.Value.ToLower() == "false")
                {
                    m_commCfg.SdlcFlagsShareZero = false;
                }
                else
                {
                    m_commCfg.SdlcFlagsShareZero = true;
                }
            }
            node = rootNode.SelectSingleNode("CommunicationConfiguration//PreambleLength");
            if (m_comboBoxPreambleLength.Items.Count > 0)
            {
                // The length text is used as it stands, so it must equal an item such as "4".
                m_comboBoxPreambleLength.SelectedItem = node.FirstChild.Value;
            }
            else
            {
                m_commCfg.PreambleLength = Convert.ToByte(node.FirstChild.Value);
            }
            node = rootNode.SelectSingleNode("CommunicationConfiguration//PreamblePattern");
            if( m_comboBoxPreamblePattern.Items.Count > 0)
                m_comboBoxPreamblePattern.SelectedItem = node.FirstChild.Name;
            else
                m_commCfg.PreamblePattern = (ValneNia.PreamblePattern)Enum.Parse(typeof(ValneNia.PreamblePattern),node.FirstChild.Name);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//SyncCharacter");
            // The file's hex text passes through unchanged, because a string ignores the X format;
            // TextChanged then parses it into SyncCharacter.
            m_textBoxSyncChar.Text = string.Format("{0:X}",node.FirstChild.Value);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//DirCon");
            // The remaining communication fields have no controls and are written straight into
            // m_commCfg.
            m_commCfg.DirCon = (ValneNia.Dircon)Enum.Parse(typeof(ValneNia.Dircon), node.FirstChild.Name);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//CharacterSyncControl");
            m_commCfg.CharacterSyncControl = Convert.ToUInt32(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//CharacterSyncMaxLength");
            m_commCfg.CharacterSyncMaxLength = Convert.ToUInt32(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//RxTrigger");
            m_commCfg.RxTrigger = Convert.ToUInt32(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//TxTrigger");
            m_commCfg.TxTrigger = Convert.ToUInt32(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("CommunicationConfiguration//Tset485Ctrl");
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_commCfg.Tset485Ctrl = false;
            }
            else
            {
                m_commCfg.Tset485Ctrl = true;
            }
            node = rootNode.SelectSingleNode("CommunicationConfiguration//Configuration9038");
            m_commCfg.Configuration9038 = Convert.ToUInt32(node.FirstChild.Value);

            // DCB
            node = rootNode.SelectSingleNode("DcbConfiguration//Binary");
            // The DCB section is written straight into m_dcb, with the same "false" test for
            // booleans.
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_dcb.Binary = false;
            }
            else
            {
                m_dcb.Binary = true;
            }
            node = rootNode.SelectSingleNode("DcbConfiguration//ByteSize");
            m_dcb.ByteSize = Convert.ToByte(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("DcbConfiguration//CheckParity");
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_dcb.CheckParity = false;
            }
            else
            {
                m_dcb.CheckParity = true;
            }
            node = rootNode.SelectSingleNode("DcbConfiguration//Parity");
            m_dcb.Parity = Convert.ToByte(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("DcbConfiguration//OutXCtsFlow");
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_dcb.OutXCtsFlow = false;
            }
            else
            {
                m_dcb.OutXCtsFlow = true;
            }
            node = rootNode.SelectSingleNode("DcbConfiguration//OutXDsrFlow");
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_dcb.OutXDsrFlow = false;
            }
            else
            {
                m_dcb.OutXDsrFlow = true;
            }
            node = rootNode.SelectSingleNode("DcbConfiguration//DtrControl");
            m_dcb.DtrControl = Convert.ToByte(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("DcbConfiguration//DsrSensitivity");
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_dcb.DsrSensitivity = false;
            }
            else
            {
                m_dcb.DsrSensitivity = true;
            }
            node = rootNode.SelectSingleNode("DcbConfiguration//TxContinueOnXOff");
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_dcb.TxContinueOnXOff = false;
            }
            else
            {
                m_dcb.TxContinueOnXOff = true;
            }
            node = rootNode.SelectSingleNode("DcbConfiguration//OutX");
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_dcb.OutX = false;
            }
            else
            {
                m_dcb.OutX = true;
            }
            node = rootNode.SelectSingleNode("DcbConfiguration//InX");
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_dcb.InX = false;
            }
            else
            {
                m_dcb.InX = true;
            }
            node = rootNode.SelectSingleNode("DcbConfiguration//ReplaceErrorChar");
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_dcb.ReplaceErrorChar = false;
            }
            else
            {
                m_dcb.ReplaceErrorChar = true;
            }
            node = rootNode.SelectSingleNode("DcbConfiguration//Null");
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_dcb.Null = false;
            }
            else
            {
                m_dcb.Null = true;
            }
            node = rootNode.SelectSingleNode("DcbConfiguration//RtsControl");
            // 3 ticks Auto RTS and anything else unticks it; the check box handler writes 3 or 1,
            // and the next line stores the file's exact value over that.
            if (Convert.ToUInt16(node.FirstChild.Value) == 3)
			{
                m_checkBoxAutoRts.Checked = true;
            }
            else
			{
                m_checkBoxAutoRts.Checked = false;
            }
            m_dcb.RtsControl = Convert.ToUInt16(node.FirstChild.Value);
            node = rootNode.SelectSingleNode("DcbConfiguration//AbortOnError");
            if (node.FirstChild.Value.ToLower() == "false")
            {
                m_dcb.AbortOnError = false;
            }
            else
            {
                m_dcb.AbortOnError = true;
            }
            node = rootNode.SelectSingleNode("DcbConfiguration//BaudRate");
            // The bit rate text earlier already set BaudRate through ValidateBitRate; this line
            // runs last, so the file's value is what remains.
            m_dcb.BaudRate = Convert.ToUInt32(node.FirstChild.Value);
        }

        #endregion


    }
}
