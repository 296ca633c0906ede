/*
 * Drives ConfigForm through Ui.Run, opening each window on a virtual 5104 or 3612 chosen in the
 * device dialog. Each test checks how a pick in one combo box changes the items, selection and
 * enabled state of the others, and the form's private m_commCfg. Warnings are answered in order
 * from answers queued by Ui.Then before the change that raises them; a dialog with no queued
 * answer is closed. Every dialog is logged in Seen as caption|text, so counts of Seen show how
 * many dialogs a change opened.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZentaZo.Tests
{
    /// <summary>
    /// The rules of the guided configuration that the window's tasks rest on.
    /// </summary>
    public class ConfigFormRuleTests
    {
        /// <summary>
        /// The "*** NO DEVICE ***" entry makes the window run on a virtual device whose subtype
        /// comes from the type box; the two fields differ only in that subtype.
        /// </summary>
        private static readonly Action<Form> Virtual5104 = Ui.Choose("*** NO DEVICE ***", "5104 (Z16C32)");
        private static readonly Action<Form> Virtual3612 = Ui.Choose("*** NO DEVICE ***", "3612 (Z85233)");

        [Fact]
        public void ListsFollowTheSubtype()
        {
            // Each Ui.Run builds a fresh form on its own thread, so the 5104 checks below start
            // from that subtype's first state.
            Ui.Run(ui =>
            {
                ui.Open(Virtual3612);
                Assert.DoesNotContain("Nrzi", Ui.Items(ui.Combo("m_comboBoxClockEncoding")));
                Assert.DoesNotContain("Nrzisz", Ui.Items(ui.Combo("m_comboBoxClockEncoding")));

                ui.Pick("m_comboBoxFraming", "Sdlc");
                Assert.Equal(new[] { "Crc16", "Ccitt" }, Ui.Items(ui.Combo("m_comboBoxCrcPoly")));
                Assert.Equal(new[] { "Sync", "Mark" }, Ui.Items(ui.Combo("m_comboBoxIdleMode")));
                // No preamble lengths are offered on the 3612; compare the 5104 run below, where
                // the box is enabled.
                Assert.Empty(ui.Combo("m_comboBoxPreambleLength").Items);
                // CRC preset is enabled only for the Ccitt polynomial.
                ui.Pick("m_comboBoxCrcPoly", "Crc16");
                Assert.False(ui.Combo("m_comboBoxCrcPreset").Enabled);
                ui.Pick("m_comboBoxCrcPoly", "Ccitt");
                Assert.True(ui.Combo("m_comboBoxCrcPreset").Enabled);

                ui.Pick("m_comboBoxFraming", "CharacterSync");
                // Character sizes follow parity: 6 and 8 with none, 5 and 7 with even, and the
                // selection moves to 7 when parity changes to even.
                ui.Pick("m_comboBoxParity", "None");
                Assert.Equal(new[] { "6", "8" }, Ui.Items(ui.Combo("m_comboBoxCharSize")));
                ui.Pick("m_comboBoxParity", "Even");
                Assert.Equal(new[] { "5", "7" }, Ui.Items(ui.Combo("m_comboBoxCharSize")));
                Assert.Equal("7", ui.Combo("m_comboBoxCharSize").Text);
            });

            Ui.Run(ui =>
            {
                ui.Open(Virtual5104);
                Assert.Contains("Nrzisz", Ui.Items(ui.Combo("m_comboBoxClockEncoding")));

                ui.Pick("m_comboBoxFraming", "Sdlc");
                Assert.Equal(7, ui.Combo("m_comboBoxIdleMode").Items.Count);
                Assert.True(ui.Combo("m_comboBoxPreambleLength").Enabled);
                // The pattern box becomes enabled only once a preamble length is picked, and it
                // starts on Zeroes.
                Assert.False(ui.Combo("m_comboBoxPreamblePattern").Enabled);
                ui.Pick("m_comboBoxPreambleLength", "4");
                Assert.True(ui.Combo("m_comboBoxPreamblePattern").Enabled);
                Assert.Equal("Zeroes", ui.Combo("m_comboBoxPreamblePattern").Text);
            });
        }

        [Fact]
        public void TimingSourcesFollowTheClockEncoding()
        {
            Ui.Run(ui =>
            {
                ui.Open(Virtual5104);
                ui.Pick("m_comboBoxFraming", "Sdlc");

                // Nrzi leaves the DPLL as the only receive source, so it is also selected. Picking
                // Brg for transmit then sets the DPLL source and makes TSET an output.
                ui.Pick("m_comboBoxClockEncoding", "Nrzi");
                Assert.Equal(new[] { "Dpll" }, Ui.Items(ui.Combo("m_comboBoxRxTimingSrc")));
                Assert.Equal("Dpll", ui.Combo("m_comboBoxRxTimingSrc").Text);
                Assert.Equal(new[] { "Dpll", "Brg" }, Ui.Items(ui.Combo("m_comboBoxTxTimingSrc")));
                ui.Pick("m_comboBoxTxTimingSrc", "Brg");
                Assert.Equal("Internal Brg Edge", ui.Combo("m_comboBoxDpllSrc").Text);
                Assert.Equal("Output", ui.Combo("m_comboBoxTsetDirection").Text);
                Assert.True(ui.Get<TextBox>("m_textBoxBitRate").Enabled);

                // With no clock encoding the bit rate box starts disabled. It is enabled once the
                // BRG drives receive, which also fixes transmit to Brg and locks that box.
                ui.Pick("m_comboBoxClockEncoding", "None");
                Assert.Equal(new[] { "SystemClock", "Brg", "Rset" }, Ui.Items(ui.Combo("m_comboBoxRxTimingSrc")));
                Assert.False(ui.Get<TextBox>("m_textBoxBitRate").Enabled);
                ui.Pick("m_comboBoxRxTimingSrc", "Brg");
                Assert.Equal("Brg", ui.Combo("m_comboBoxTxTimingSrc").Text);
                Assert.False(ui.Combo("m_comboBoxTxTimingSrc").Enabled);
                Assert.True(ui.Get<TextBox>("m_textBoxBitRate").Enabled);

                // The receive pick is stored as RsetSource and the transmit pick as TsetSource.
                // With Tset as the transmit source, the direction turns to Input and the bit rate
                // box stays disabled.
                ui.Pick("m_comboBoxRxTimingSrc", "SystemClock");
                ui.Pick("m_comboBoxTxTimingSrc", "Tset");
                Assert.Equal("Input", ui.Combo("m_comboBoxTsetDirection").Text);
                Assert.False(ui.Get<TextBox>("m_textBoxBitRate").Enabled);
                Assert.Equal(ValneNia.TimingSource.SystemClock, Ui.Field<ValneNia.ComConfigV4>(ui.Form, "m_commCfg").RsetSource);
                Assert.Equal(ValneNia.TimingSource.Tset, Ui.Field<ValneNia.ComConfigV4>(ui.Form, "m_commCfg").TsetSource);
            });
        }

        [Fact]
        public void BitRateSnapsAndWarnsOnceAbove70000()
        {
            Ui.Run(ui =>
            {
                ui.Open(Virtual3612);
                ui.Pick("m_comboBoxFraming", "Async");
                TextBox bitRate = ui.Get<TextBox>("m_textBoxBitRate");

                // 14745600 / (2 * 16 * (44 + 2)).
                bitRate.Text = "10000";
                // The quotient is 10017.39, so the box shows 10017 in place of the typed 10000.
                Assert.Equal("10017", bitRate.Text);

                // Declining the warning for a rate above 70000 puts back the last accepted rate.
                ui.Then(Ui.Press(DialogResult.No));
                bitRate.Text = "115200";
                Assert.Equal("10017", bitRate.Text);

                // One Yes is queued for two changes. Only two warnings are logged in total, so
                // 230400 raised none after 115200 was accepted; a third dialog would also have
                // been logged.
                ui.Then(Ui.Press(DialogResult.Yes));
                bitRate.Text = "115200";
                bitRate.Text = "230400";
                Assert.Equal("230400", bitRate.Text);
                Assert.Equal(230400u, Ui.Field<ValneNia.ComConfigV4>(ui.Form, "m_commCfg").BitRate);
                // An accepted rate reaches both the synchronous configuration and the DCB baud
                // rate.
                Assert.Equal(230400u, Ui.Field<FileApi.Dcb>(ui.Form, "m_dcb").BaudRate);
                Assert.Equal(2, ui.Seen.Count(dialog => dialog.StartsWith("Warning|A ZentaZo bit rate")));

                // No answer is queued, so the harness closes the error dialog, and the stored rate
                // stays unchanged.
                bitRate.Text = "-9600";
                Assert.StartsWith("Error...|", ui.Seen.Last());
                Assert.Equal(230400u, Ui.Field<ValneNia.ComConfigV4>(ui.Form, "m_commCfg").BitRate);
            });
        }

        [Fact]
        public void WarningsCanBeDeclined()
        {
            Ui.Run(ui =>
            {
                ui.Open(Virtual5104);
                ui.Pick("m_comboBoxFraming", "Sdlc");

                // Answering No to the electrical warning reverts both the box and m_commCfg to
                // RS232.
                ui.Then(Ui.Press(DialogResult.No));
                ui.Pick("m_comboBoxElecIntf", "Loop");
                Assert.Equal("RS232", ui.Combo("m_comboBoxElecIntf").Text);
                Assert.Equal(ValneNia.Electrical.RS232, Ui.Field<ValneNia.ComConfigV4>(ui.Form, "m_commCfg").Electrical);

                ui.Then(Ui.Press(DialogResult.No));
                ui.Get<TextBox>("m_textBoxOscFreq").Text = "14745600";
                // ValidateChildren runs the box's validation, which raises the oscillator warning;
                // declining it puts back 20000000.
                ui.Form.ValidateChildren();
                Assert.Equal("20000000", ui.Get<TextBox>("m_textBoxOscFreq").Text);

                ui.Then(Ui.Press(DialogResult.Yes));
                ui.Get<TextBox>("m_textBoxOscFreq").Text = "14745600";
                ui.Form.ValidateChildren();
                Assert.Equal(14745600u, Ui.Field<ValneNia.ComConfigV4>(ui.Form, "m_commCfg").Oscillator);
                Assert.Equal(2, ui.Seen.Count(dialog => dialog.StartsWith("Warning|Oscillator Warning")));
            });
        }

        [Fact]
        public void MonosyncAndBisyncAreCharacterSyncWithFixedSizes()
        {
            Ui.Run(ui =>
            {
                ui.Open(Virtual5104);

                // Monosync is offered as a choice but stored as CharacterSync. Its sync character
                // size is fixed at 8 bits and the character is preset to hex 10.
                ui.Pick("m_comboBoxFraming", "Monosync");
                ValneNia.ComConfigV4 cfg = Ui.Field<ValneNia.ComConfigV4>(ui.Form, "m_commCfg");
                Assert.Equal(ValneNia.Framing.CharacterSync, cfg.Framing);
                Assert.Equal("8", ui.Combo("m_comboBoxSyncCharSize").Text);
                Assert.False(ui.Combo("m_comboBoxSyncCharSize").Enabled);
                Assert.Equal("10", ui.Get<TextBox>("m_textBoxSyncChar").Text);

                ui.Then(Ui.Press(DialogResult.No));
                // 1FF needs more than 8 bits. The warning is declined, so the text and the value
                // both stay at 0x10.
                ui.Get<TextBox>("m_textBoxSyncChar").Text = "1FF";
                Assert.Equal("10", ui.Get<TextBox>("m_textBoxSyncChar").Text);
                Assert.Equal(0x10u, Ui.Field<ValneNia.ComConfigV4>(ui.Form, "m_commCfg").SyncCharacter);
                Assert.StartsWith("Warning|External sync detection", ui.Seen.Last());
                // 1G is not a hex number, and the stored value is left unchanged.
                ui.Get<TextBox>("m_textBoxSyncChar").Text = "1G";
                Assert.Equal(0x10u, Ui.Field<ValneNia.ComConfigV4>(ui.Form, "m_commCfg").SyncCharacter);

                // Bisync fixes a 16-bit sync character, 1610, and the m_biSync and m_monoSync
                // flags record which variant is chosen.
                ui.Pick("m_comboBoxFraming", "Bisync");
                Assert.Equal("16", ui.Combo("m_comboBoxSyncCharSize").Text);
                Assert.False(ui.Combo("m_comboBoxSyncCharSize").Enabled);
                Assert.Equal("1610", ui.Get<TextBox>("m_textBoxSyncChar").Text);
                Assert.True(Ui.Field<bool>(ui.Form, "m_biSync"));
                Assert.False(Ui.Field<bool>(ui.Form, "m_monoSync"));

                // CharacterSyncISO1745 enables the size box again and clears m_biSync.
                ui.Pick("m_comboBoxFraming", "CharacterSyncISO1745");
                Assert.True(ui.Combo("m_comboBoxSyncCharSize").Enabled);
                Assert.False(Ui.Field<bool>(ui.Form, "m_biSync"));
            });
        }

        [Fact]
        public void ImportOfAFileTheSchemaRejectsIsReported()
        {
            string file = Path.Combine(Adapters.StateDir, "rejected.xml");
            Ui.Run(ui =>
            {
                ui.Open(Virtual5104);
                ui.Pick("m_comboBoxFraming", "Sdlc");
                // The saved SDLC file holds BitRate 9596, so the replace below makes only that
                // element invalid.
                ui.Call("SaveSettingsToXMLFile", file);
                File.WriteAllText(file, File.ReadAllText(file).Replace("<BitRate>9596</BitRate>", "<BitRate>fast</BitRate>"));
                // Framing is moved to Async, so an import that applied anything would show in the
                // framing box.
                ui.Pick("m_comboBoxFraming", "Async");

                ui.Call("OpenSettingsFile", file);

                Assert.Contains(ui.Seen, dialog => dialog.StartsWith("The specified xml file doesn't specify values that are within a valid range.|") && dialog.Contains("BitRate"));
                Assert.Equal("Async", ui.Combo("m_comboBoxFraming").Text);

                File.WriteAllText(file, "not xml");
                // Text that is not XML fails when parsed, and the dialog carries the parser's
                // message after the same caption.
                ui.Call("OpenSettingsFile", file);
                Assert.StartsWith("The specified xml file doesn't specify values that are within a valid range.|Data at the root level", ui.Seen.Last());

                int seen = ui.Seen.Count;
                // Well-formed XML with a foreign root gives exactly one dialog with the same
                // message and changes nothing.
                File.WriteAllText(file, "<?xml version=\"1.0\"?><Notes><Note>x</Note></Notes>");
                ui.Call("OpenSettingsFile", file);
                Assert.Equal(seen + 1, ui.Seen.Count);
                Assert.StartsWith("The specified xml file doesn't specify values that are within a valid range.|", ui.Seen.Last());
                Assert.Equal("Async", ui.Combo("m_comboBoxFraming").Text);
            });
        }

        [Fact]
        public void ImportOfASavedFileSetsWithNoMessage()
        {
            string file = Path.Combine(Adapters.StateDir, "sdlc.xml");
            Ui.Run(ui =>
            {
                ui.Open(Virtual5104);
                ui.Pick("m_comboBoxFraming", "Sdlc");
                ui.Call("SaveSettingsToXMLFile", file);

                ui.Call("OpenSettingsFile", file);
                Assert.Equal("Internal Source", ui.Combo("m_comboBoxBrgSrc").Text);
                ui.Click("m_buttonSetConfig");

                // The first entry in Seen is the device dialog itself, so any later entry would be
                // a message from the import or from Set Config.
                Assert.Empty(ui.Seen.Skip(1));
                // Set Config passes the imported configuration to the device, and the SDLC rate of
                // 9596 is read back from it.
                Assert.Equal(9596u, Ui.Field<ValneNia>(ui.Form, "m_device").CommunicationConfiguration.BitRate);
            });
        }
    }
}
