/*
 * Tests that drive the configuration window the way the program runs it. The device dialog is
 * answered first, then controls are changed by their field names, and each test asserts what the
 * window shows and what the device or the saved files hold afterwards. Controls and private fields
 * such as m_device and m_commCfg are reached by field name through reflection-style lookups, so
 * renaming one of them in the form breaks these tests only at run time. Message boxes get queued
 * answers, and the texts they showed are compared as caption and text joined by a bar.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZentaZoConfig;

namespace ZentaZo.Tests
{
    /// <summary>
    /// What the ZentaZoConfig window does, one test a task, through ConfigForm and
    /// DeviceSelectionForm as the program joins them.
    /// </summary>
    public class ConfigFormTests
    {
        /// <summary>
        /// Dialog entries are named by their display text, in the order they are chosen.
        /// Virtual5104 takes the no-device entry and then a device type, while the adapter entries
        /// pick a listed board directly.
        /// </summary>
        private static readonly Action<Form> Virtual5104 = Ui.Choose("*** NO DEVICE ***", "5104 (Z16C32)");
        private static readonly Action<Form> Adapter0 = Ui.Choose("ZentaZo0 (5104)");
        private static readonly Action<Form> Adapter1 = Ui.Choose("ZentaZo1 (3612)");

        [Fact]
        public void NoDeviceOfATypeOpensAVirtualDevice()
        {
            Ui.Run(ui =>
            {
                ui.Open(dialog =>
                {
                    ComboBox devices = Ui.Field<ComboBox>(dialog, "m_comboBoxAvailableDevices");
                    ComboBox types = Ui.Field<ComboBox>(dialog, "m_comboBoxDeviceType");
                    Button ok = Ui.Field<Button>(dialog, "m_buttonOk");
                    Assert.Equal(new[] { "ZentaZo0 (5104)", "ZentaZo1 (3612)", "*** NO DEVICE ***" }, Ui.Items(devices));
                    Assert.False(types.Enabled);
                    // OK with no device selected must not close the dialog; it adds the first
                    // error to the expected texts below.
                    ok.PerformClick();

                    // Index 2 is the no-device entry, the last of the three asserted above, and
                    // only that choice enables the type combo.
                    devices.SelectedIndex = 2;
                    Assert.True(types.Enabled);
                    Assert.Contains("5104 (Z16C32)", Ui.Items(types));
                    Assert.Contains("5104e (Z16C32)", Ui.Items(types));
                    Assert.Contains("3612 (Z85233)", Ui.Items(types));
                    Assert.Contains("9038 (Z85230)", Ui.Items(types));
                    // The type list holds every DeviceSubtype value but one, so adding an enum
                    // member changes this expected count.
                    Assert.Equal(Enum.GetValues(typeof(ValneNia.DeviceSubtype)).Length - 1, types.Items.Count);
                    // A no-device choice without a type gives the second error and keeps the
                    // dialog open.
                    ok.PerformClick();

                    types.SelectedItem = "3612 (Z85233)";
                    ok.PerformClick();
                }, Ui.Press(DialogResult.OK), Ui.Press(DialogResult.OK));

                // Each OK click that fails adds one entry, so the order here follows the three
                // clicks above.
                Assert.Equal(new[] { "Please Select Device...|", "Error!!|Please select a device...", "Error!!|Please select a device type..." }, ui.Seen);
                Assert.Equal("ZentaZo Configuration Manager - Virtual Device (3612)", ui.Form.Text);
                Assert.Equal("3612 <Virtual Device>", ui.Get<TextBox>("m_textBoxDeviceSubtype").Text);
                // The 3612 virtual device takes the 14745600 Hz oscillator, the same value
                // VirtualDeviceTakesTheOscillatorOfItsSubtype checks.
                Assert.Equal("14745600", ui.Get<TextBox>("m_textBoxOscFreq").Text);
            });
        }

        [Fact]
        public void ClosingTheDeviceDialogEndsTheProgram()
        {
            Ui.Run(ui =>
            {
                // No answer is queued here; the test expects that leaving the dialog without a
                // choice leaves m_device null and the main window hidden.
                ui.Open();

                Assert.Null(Ui.Field<ValneNia>(ui.Form, "m_device"));
                Assert.False(ui.Form.Visible);
            });
        }

        [Fact]
        public void FramingFillsTheControlsWithItsDefaults()
        {
            Ui.Run(ui =>
            {
                ui.Open(Virtual5104);
                // Until a framing is chosen, the framing-dependent combos stay disabled.
                Assert.False(ui.Combo("m_comboBoxElecIntf").Enabled);

                // Choosing Sdlc loads that framing's defaults into the controls, which is what the
                // asserts below read back.
                ui.Pick("m_comboBoxFraming", "Sdlc");

                Assert.Equal("RS232", ui.Combo("m_comboBoxElecIntf").Text);
                Assert.Equal("None", ui.Combo("m_comboBoxClockEncoding").Text);
                Assert.Equal("Rset", ui.Combo("m_comboBoxRxTimingSrc").Text);
                Assert.Equal("Brg", ui.Combo("m_comboBoxTxTimingSrc").Text);
                Assert.Equal("Input", ui.Combo("m_comboBoxTsetDirection").Text);
                Assert.Equal("Internal Source", ui.Combo("m_comboBoxBrgSrc").Text);
                Assert.Equal("FromAny", ui.Combo("m_comboBoxSdlcAddrMode").Text);
                Assert.False(ui.Combo("m_comboBoxSdlcAddrChar").Enabled);
                Assert.Equal(new[] { "None", "Ccitt", "Crc16" }, Ui.Items(ui.Combo("m_comboBoxCrcPoly")));
                Assert.True(ui.Get<TextBox>("m_textBoxBitRate").Enabled);
                // 9600 snapped to what the 20 MHz oscillator divides to: 20e6 / 4 / 521.
                Assert.Equal("9596", ui.Get<TextBox>("m_textBoxBitRate").Text);
                Assert.False(ui.Combo("m_comboBoxParity").Enabled);
                Assert.False(ui.Get<CheckBox>("m_checkBoxAutoRts").Enabled);

                // AutoRts is enabled only once the interface is RS485. A nonzero pre-transmit
                // delay then checks it, and a delay of 0 clears it again.
                ui.Pick("m_comboBoxElecIntf", "RS485");
                Assert.True(ui.Get<CheckBox>("m_checkBoxAutoRts").Enabled);
                ui.Pick("m_comboBoxPreTxDelay", "5");
                Assert.True(ui.Get<CheckBox>("m_checkBoxAutoRts").Checked);
                ui.Pick("m_comboBoxPreTxDelay", "0");
                Assert.False(ui.Get<CheckBox>("m_checkBoxAutoRts").Checked);
            });
        }

        [Fact]
        public void FramingOnAnAdapterShowsTheBoardsValues()
        {
            Ui.Run(ui =>
            {
                // The board on port 1 gets an Async configuration before the window opens, so the
                // form has stored values to show instead of defaults.
                ValneNia board = new ValneNia(1, ValneNia.FileAccess.ReadWriteAccess, FileApi.CreationDisposition.OpenExisting);
                ValneNia.ComConfigV4 cfg = board.GetDefaultsForFramingType(ValneNia.Framing.Async);
                cfg.BitRate = 4800;
                // Parity 2 is expected to show as Even, and SettingsFileRoundTrip maps Odd to 1.
                cfg.Parity = 2;
                board.CommunicationConfiguration = cfg;

                ui.Open(Adapter1);
                Assert.Equal("ZentaZo Configuration Manager - ZentaZo1 (3612)", ui.Form.Text);
                Assert.Equal("3612", ui.Get<TextBox>("m_textBoxDeviceSubtype").Text);

                // Choosing the board's stored framing shows the stored bit rate and parity rather
                // than the framing's defaults.
                ui.Pick("m_comboBoxFraming", "Async");

                Assert.Equal("Even", ui.Combo("m_comboBoxParity").Text);
                Assert.Equal("4800", ui.Get<TextBox>("m_textBoxBitRate").Text);
                // Clock encoding is disabled under Async framing.
                Assert.False(ui.Combo("m_comboBoxClockEncoding").Enabled);
            });

            Ui.Run(ui =>
            {
                // The parameterless constructor reaches the same board the form opens as ZentaZo0,
                // which lets the preamble length written here show in the form.
                ValneNia board = new ValneNia();
                ValneNia.ComConfigV4 cfg = board.GetDefaultsForFramingType(ValneNia.Framing.Sdlc);
                cfg.PreambleLength = 4;
                board.CommunicationConfiguration = cfg;

                ui.Open(Adapter0);
                ui.Pick("m_comboBoxFraming", "Sdlc");

                Assert.Equal("4", ui.Combo("m_comboBoxPreambleLength").SelectedItem);
            });
        }

        [Fact]
        public void SetConfigurationWritesValidatesAndReadsBack()
        {
            Ui.Run(ui =>
            {
                ValneNia.ComConfigV4 cfg = new ValneNia().GetDefaultsForFramingType(ValneNia.Framing.Sdlc);
                // An Unspecified CRC is stored on purpose, so the first Set below fails validation
                // for Sdlc framing.
                cfg.CrcPolynomial = ValneNia.Crc.Unspecified;
                new ValneNia().CommunicationConfiguration = cfg;
                ui.Open(Adapter0);
                ui.Pick("m_comboBoxFraming", "Sdlc");
                ui.Pick("m_comboBoxElecIntf", "RS485");
                ui.Pick("m_comboBoxClockEncoding", "None");
                ui.Pick("m_comboBoxRxTimingSrc", "Rset");
                ui.Pick("m_comboBoxTxTimingSrc", "Brg");
                ui.Pick("m_comboBoxPostTxDelay", "3");
                ui.Get<TextBox>("m_textBoxBitRate").Text = "64000";

                // The first Set must show the invalid-settings message, move focus to the CRC
                // combo and leave the board unchanged. The board still reports RS232, the Sdlc
                // default, not the RS485 picked above.
                ui.Click("m_buttonSetConfig");

                Assert.Contains("|Invalid xml settings", ui.Seen);
                Assert.Same(ui.Combo("m_comboBoxCrcPoly"), ui.Form.ActiveControl);
                Assert.Equal(ValneNia.Electrical.RS232, new ValneNia().CommunicationConfiguration.Electrical);

                // With a CRC chosen, the same Set passes and writes the form's values to the
                // board.
                ui.Pick("m_comboBoxCrcPoly", "Ccitt");
                ui.Click("m_buttonSetConfig");
                ValneNia board = new ValneNia();
                Assert.Equal(ValneNia.Electrical.RS485, board.CommunicationConfiguration.Electrical);
                Assert.Equal(ValneNia.Framing.Sdlc, board.CommunicationConfiguration.Framing);
                Assert.Equal(3, board.CommunicationConfiguration.PostTxDelayTime);
                Assert.Equal(64000u, board.CommunicationConfiguration.BitRate);
                // A successful write also updates the DCB: its baud rate follows the bit rate, and
                // RtsControl becomes 3 with the RS485 and post-delay choice made above.
                Assert.Equal(64000u, board.Dcb.BaudRate);
                Assert.Equal((ushort)3, board.Dcb.RtsControl);
            });
        }

        [Fact]
        public void AdvancedModeLiftsTheRules()
        {
            Ui.Run(ui =>
            {
                // A virtual 5103 restricts the interface list to RS232 and leaves Nrzi out of the
                // encodings.
                ui.Open(Ui.Choose("*** NO DEVICE ***", "5103 (Z85230)"));
                Assert.Equal(new[] { "RS232" }, Ui.Items(ui.Combo("m_comboBoxElecIntf")));
                Assert.DoesNotContain("Nrzi", Ui.Items(ui.Combo("m_comboBoxClockEncoding")));

                // The first click turns advanced mode on, renames the menu item, shows the Save
                // button and widens the lists.
                ui.Click("m_toolStripMenuItemEnableAdvancedMode");

                Assert.Equal("Disable Advanced", ui.Get<ToolStripMenuItem>("m_toolStripMenuItemEnableAdvancedMode").Text);
                Assert.True(ui.Get<Button>("m_buttonSaveConfig").Visible);
                Assert.Equal(9, ui.Combo("m_comboBoxElecIntf").Items.Count);
                Assert.Contains("Nrzisz", Ui.Items(ui.Combo("m_comboBoxClockEncoding")));
                Assert.Equal(7, ui.Combo("m_comboBoxIdleMode").Items.Count);
                Assert.Equal(4, ui.Combo("m_comboBoxCrcPoly").Items.Count);
                // In advanced mode every combo and the bit rate box are enabled, even though no
                // framing has been chosen.
                foreach (Control control in ui.Form.Controls)
                {
                    if (control is ComboBox || control == ui.Get<TextBox>("m_textBoxBitRate"))
                    {
                        Assert.True(control.Enabled, control.Name);
                    }
                }

                // A second click turns advanced mode off again and restores the restricted list.
                ui.Click("m_toolStripMenuItemEnableAdvancedMode");
                Assert.Equal("Enable Advanced", ui.Get<ToolStripMenuItem>("m_toolStripMenuItemEnableAdvancedMode").Text);
                Assert.False(ui.Get<Button>("m_buttonSaveConfig").Visible);
                Assert.Equal(new[] { "RS232" }, Ui.Items(ui.Combo("m_comboBoxElecIntf")));
            });
        }

        [Fact]
        public void AdvancedModeKeepsItsFramingAndGivesTheBoxesBack()
        {
            Ui.Run(ui =>
            {
                ui.Open(Virtual5104);
                ui.Pick("m_comboBoxFraming", "Sdlc");
                // Turning advanced mode on and off keeps Sdlc and refills the boxes with its
                // values: character size 8 and delays of 0.
                ui.Click("m_toolStripMenuItemEnableAdvancedMode");
                ui.Click("m_toolStripMenuItemEnableAdvancedMode");

                Assert.Equal("8", ui.Combo("m_comboBoxCharSize").SelectedItem);
                Assert.Equal("0", ui.Combo("m_comboBoxPreTxDelay").SelectedItem);
                Assert.Equal("0", ui.Combo("m_comboBoxPostTxDelay").SelectedItem);

                ui.Click("m_toolStripMenuItemEnableAdvancedMode");
                ui.Pick("m_comboBoxFraming", "Async");
                // Every enabled box that is still empty gets its first item, so no blank field
                // makes the Set below fail validation.
                foreach (ComboBox box in ui.Form.Controls.OfType<ComboBox>().Where(box => box.Enabled && box.SelectedIndex == -1).ToList())
                {
                    box.SelectedIndex = 0;
                }
                ui.Click("m_buttonSetConfig");

                Assert.DoesNotContain("|Invalid xml settings", ui.Seen);
                // The framing combo holds Framing enum values, not strings, so its SelectedItem is
                // compared with the enum.
                Assert.Equal(ValneNia.Framing.Async, ui.Combo("m_comboBoxFraming").SelectedItem);
            });
        }

        [Fact]
        public void SaveConfigurationMakesTheFormsConfigurationTheBoardsDefault()
        {
            Ui.Run(ui =>
            {
                ui.Open(Adapter1);
                ui.Pick("m_comboBoxFraming", "CharacterSyncNAH");
                ui.Click("m_toolStripMenuItemEnableAdvancedMode");
                ui.Pick("m_comboBoxIdleMode", "Mark");
                ui.Get<TextBox>("m_textBoxBitRate").Text = "2400";

                // The Save confirmation is answered No first, so no ZentaZo1.cfg file may appear.
                // The Yes answer then writes it.
                ui.Then(Ui.Press(DialogResult.No));
                ui.Click("m_buttonSaveConfig");
                Assert.False(File.Exists(Path.Combine(Adapters.StateDir, "ZentaZo1.cfg")));

                ui.Then(Ui.Press(DialogResult.Yes));
                ui.Click("m_buttonSaveConfig");

                // The saved file must hold the framing, idle mode and bit rate as they stood in
                // the form.
                ValneNia.ComConfigV4 saved = Adapters.Saved(1);
                Assert.Equal(ValneNia.Framing.CharacterSyncNAH, saved.Framing);
                Assert.Equal(ValneNia.IdleMode.Mark, saved.IdleMode);
                Assert.Equal(2400u, saved.BitRate);
            });
        }

        [Fact]
        public void ResetReturnsToNoFraming()
        {
            Ui.Run(ui =>
            {
                ui.Open(Virtual5104);
                ui.Pick("m_comboBoxFraming", "Async");

                ui.Click("m_buttonReset");

                // Reset clears the framing selection, so the combo shows its "Select" prompt and
                // the dependent controls are empty and disabled again.
                Assert.Null(ui.Combo("m_comboBoxFraming").SelectedItem);
                Assert.Equal("Select", ui.Combo("m_comboBoxFraming").Text);
                Assert.Equal("", ui.Get<TextBox>("m_textBoxBitRate").Text);
                Assert.False(ui.Combo("m_comboBoxParity").Enabled);
                Assert.False(ui.Combo("m_comboBoxElecIntf").Enabled);
            });
        }

        [Fact]
        public void ResetToDefaultLoadsTheFramingsDefaults()
        {
            Ui.Run(ui =>
            {
                ui.Open(Adapter0);
                ui.Pick("m_comboBoxFraming", "Raw");
                ui.Pick("m_comboBoxElecIntf", "V35");

                // Reset to default keeps the chosen Raw framing but replaces the V35 pick with
                // Raw's defaults: RS232, sync character size 0 and 9600 bits per second.
                ui.Click("m_toolStripMenuItemResetToDefault");

                Assert.Equal("RS232", ui.Combo("m_comboBoxElecIntf").Text);
                Assert.Equal("0", ui.Combo("m_comboBoxSyncCharSize").Text);
                Assert.Equal(ValneNia.Framing.Raw, Ui.Field<ValneNia.ComConfigV4>(ui.Form, "m_commCfg").Framing);
                Assert.Equal(9600u, Ui.Field<ValneNia.ComConfigV4>(ui.Form, "m_commCfg").BitRate);
            });
        }

        [Fact]
        public void RestoreFactoryDefaultsShowsTheFactoryConfiguration()
        {
            Ui.Run(ui =>
            {
                ui.Open(Adapter0);
                ui.Pick("m_comboBoxFraming", "Async");

                // The Yes answer confirms the restore. The form, the board and the saved file must
                // all then hold the factory Sdlc configuration at 19200.
                ui.Then(Ui.Press(DialogResult.Yes));
                ui.Click("m_toolStripMenuItemRestoreFactoryDefaults");

                Assert.Equal("Sdlc", ui.Combo("m_comboBoxFraming").Text);
                Assert.Equal("HighZ", ui.Combo("m_comboBoxElecIntf").Text);
                Assert.Equal("Ccitt", ui.Combo("m_comboBoxCrcPoly").Text);
                Assert.Equal("19200", ui.Get<TextBox>("m_textBoxBitRate").Text);
                Assert.Equal(ValneNia.Framing.Sdlc, new ValneNia().CommunicationConfiguration.Framing);
                Assert.Equal(19200u, Adapters.Saved(0).BitRate);
            });
        }

        [Fact]
        public void ChangeDeviceSwitchesOnOkAndKeepsTheDeviceOtherwise()
        {
            Ui.Run(ui =>
            {
                ui.Open(Virtual5104);

                // OK on the dialog switches the window to ZentaZo1. Closing the dialog the second
                // time keeps that device and its title.
                ui.Then(Adapter1);
                ui.Click("m_toolStripMenuItemChangeDevice");
                Assert.Equal("ZentaZo Configuration Manager - ZentaZo1 (3612)", ui.Form.Text);
                Assert.Equal("3612", ui.Get<TextBox>("m_textBoxDeviceSubtype").Text);

                ui.Then(dialog => dialog.Close());
                ui.Click("m_toolStripMenuItemChangeDevice");
                Assert.Equal("ZentaZo Configuration Manager - ZentaZo1 (3612)", ui.Form.Text);
                Assert.Equal(ValneNia.DeviceSubtype.Subtype3612, Ui.Field<ValneNia>(ui.Form, "m_device").DeviceType);
            });
        }

        [Fact]
        public void SettingsFileRoundTrip()
        {
            string file = Path.Combine(Adapters.StateDir, "settings.xml");
            Ui.Run(ui =>
            {
                ui.Open(Virtual5104);
                ui.Pick("m_comboBoxFraming", "Bisync");
                ui.Pick("m_comboBoxPreTxDelay", "12");
                ui.Pick("m_comboBoxParity", "Odd");
                ui.Pick("m_comboBoxCharSize", "5");
                ui.Pick("m_comboBoxSdlcAddrChar", "3C");
                // The sync character text is taken as hex, and the saved value is checked below as
                // 0x3232; "3C" becomes 0x3C the same way.
                ui.Get<TextBox>("m_textBoxSyncChar").Text = "3232";
                ui.Call("SaveSettingsToXMLFile", file);

                string xml = File.ReadAllText(file);
                Assert.Contains("<ZentaZoConfiguration xmlns=\"http://www.norrotec.com/configSettings.xsd\">", xml);
                Assert.Contains("<CharacterSync Type=\"Bisync\" />", xml);
                Assert.Contains("<SyncCharacter>3232</SyncCharacter>", xml);
                Assert.Contains("<PreTxDelayTime>12</PreTxDelayTime>", xml);

                // Switching to Async before loading proves that opening the file restores the
                // framing.
                ui.Pick("m_comboBoxFraming", "Async");
                ui.Call("OpenSettingsFile", file);

                // Only the first recorded entry may exist, so neither the save nor the load may
                // show a message.
                Assert.Empty(ui.Seen.Skip(1));
                // The combo shows Bisync while m_commCfg.Framing is CharacterSync, and loading
                // also sets the sync character size to 16.
                Assert.Equal("Bisync", ui.Combo("m_comboBoxFraming").Text);
                Assert.Equal("16", ui.Combo("m_comboBoxSyncCharSize").Text);
                Assert.Equal("3232", ui.Get<TextBox>("m_textBoxSyncChar").Text);
                ValneNia.ComConfigV4 cfg = Ui.Field<ValneNia.ComConfigV4>(ui.Form, "m_commCfg");
                Assert.Equal(ValneNia.Framing.CharacterSync, cfg.Framing);
                Assert.Equal(12, cfg.PreTxDelayTime);
                Assert.Equal(1, cfg.Parity);
                Assert.Equal(5, cfg.CharacterSize);
                Assert.Equal(0x3232u, cfg.SyncCharacter);
                Assert.Equal(0x3C, cfg.SdlcAddress);
            });
        }

        [Fact]
        public void CopiesTheConfigurationAsCode()
        {
            Ui.Run(ui =>
            {
                ui.Open(Virtual5104);
                ui.Pick("m_comboBoxFraming", "Sdlc");
                ValneNia.ComConfigV4 cfg = Ui.Field<ValneNia.ComConfigV4>(ui.Form, "m_commCfg");

                ui.Click("m_toolStripMenuItemCopyConfigurationToClipboardCSharp");
                // The clipboard must hold exactly ComConfigV4.ToString with the matching format
                // string.
                Assert.Equal(cfg.ToString("C#"), Clipboard.GetText());

                ui.Click("m_toolStripMenuItemCopyConfigurationToClipboardCPlusPlus");
                Assert.Equal(cfg.ToString("C++"), Clipboard.GetText());
            });
        }

        [Fact]
        public void ExitClosesTheWindow()
        {
            Ui.Run(ui =>
            {
                ui.Open(Virtual5104);

                ui.Click("m_toolStripMenuItemExit");

                Assert.False(ui.Form.Visible);
            });
        }
    }
}
