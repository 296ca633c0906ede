/*
 * Tests ValneNia and ComConfigV4 directly, without the window. They cover how a virtual device
 * takes its oscillator from its subtype, which defaults each framing brings, and that a virtual
 * device keeps its configuration in memory and refuses hardware calls and saves. They also check
 * how ComConfigV4.ToString turns a configuration into C# or C++ source text.
 */
using System;
using Xunit;
using ZentaZo;

namespace ZentaZo.Tests
{
    /// <summary>
    /// A virtual device is built from a subtype alone, with no port.
    /// </summary>
    public class VirtualDeviceTests
    {
        /// <summary>
        /// The 5104, 5104e and 3514 subtypes share the 20 MHz oscillator, while 3612 and 9038 each
        /// have their own.
        /// </summary>
        [Theory]
        [InlineData(ValneNia.DeviceSubtype.Subtype5104, 20000000u)]
        [InlineData(ValneNia.DeviceSubtype.Subtype5104e, 20000000u)]
        [InlineData(ValneNia.DeviceSubtype.Subtype3514, 20000000u)]
        [InlineData(ValneNia.DeviceSubtype.Subtype3612, 14745600u)]
        [InlineData(ValneNia.DeviceSubtype.Subtype9038, 7372800u)]
        public void VirtualDeviceTakesTheOscillatorOfItsSubtype(ValneNia.DeviceSubtype subtype, uint oscillator)
        {
            ValneNia device = new ValneNia(subtype);

            Assert.True(device.IsVirtualDevice);
            Assert.False(device.IsOpen);
            Assert.Equal(subtype, device.DeviceType);
            Assert.Equal(oscillator, device.CommunicationConfiguration.Oscillator);
            // Framing defaults carry the device's oscillator, so the form's bit rate snapping
            // depends on the subtype.
            Assert.Equal(oscillator, device.GetDefaultsForFramingType(ValneNia.Framing.Sdlc).Oscillator);
            // Reading the communication configuration works on a virtual device, but reading the
            // hardware configuration throws.
            Assert.Throws<ValneNia.VirtualDeviceException>(() => device.HardwareConfiguration);
        }

        [Fact]
        public void DefaultsFollowTheFraming()
        {
            ValneNia device = new ValneNia(ValneNia.DeviceSubtype.Subtype5104);

            ValneNia.ComConfigV4 sdlc = device.GetDefaultsForFramingType(ValneNia.Framing.Sdlc);
            Assert.Equal(ValneNia.Framing.Sdlc, sdlc.Framing);
            Assert.Equal(ValneNia.TimingSource.Rset, sdlc.RsetSource);
            Assert.Equal(ValneNia.PreamblePattern.Zeroes, sdlc.PreamblePattern);
            // Sdlc uses 8-bit sync characters, the ISO2111 character sync uses 16 bits with
            // 0x1610, and Raw uses 0.
            Assert.Equal(8, sdlc.SyncCharacterSize);

            ValneNia.ComConfigV4 bisync = device.GetDefaultsForFramingType(ValneNia.Framing.CharacterSyncISO2111);
            Assert.Equal(ValneNia.Framing.CharacterSyncISO2111, bisync.Framing);
            Assert.Equal(16, bisync.SyncCharacterSize);
            Assert.Equal(0x1610u, bisync.SyncCharacter);

            ValneNia.ComConfigV4 raw = device.GetDefaultsForFramingType(ValneNia.Framing.Raw);
            Assert.Equal(ValneNia.Framing.Raw, raw.Framing);
            Assert.True(raw.TsetFromHere);
            Assert.Equal(0, raw.SyncCharacterSize);

            ValneNia.ComConfigV4 async = device.GetDefaultsForFramingType(ValneNia.Framing.Async);
            Assert.Equal(ValneNia.TimingSource.Brg, async.RsetSource);
            Assert.False(async.TsetFromHere);
            Assert.Equal(9600u, async.BitRate);

            // Unspecified framing gives an empty configuration with a bit rate of 0, though its
            // version field is still set.
            ValneNia.ComConfigV4 none = device.GetDefaultsForFramingType(ValneNia.Framing.Unspecified);
            Assert.Equal(ValneNia.ComConfigVersionV4, none.ConfigVersion);
            Assert.Equal(ValneNia.Framing.Unspecified, none.Framing);
            Assert.Equal(0u, none.BitRate);
        }

        [Fact]
        public void VirtualDeviceKeepsItsConfigurationInMemoryAndCannotSaveIt()
        {
            ValneNia device = new ValneNia(ValneNia.DeviceSubtype.Subtype3612);
            ValneNia.ComConfigV4 cfg = device.GetDefaultsForFramingType(ValneNia.Framing.Async);
            cfg.BitRate = 38400;

            device.CommunicationConfiguration = cfg;

            Assert.Equal(38400u, device.CommunicationConfiguration.BitRate);
            // The description is what the window title shows for a virtual device, as in
            // NoDeviceOfATypeOpensAVirtualDevice.
            Assert.Equal("Virtual Device (3612)", device.Description);
            Assert.Throws<ValneNia.VirtualDeviceException>(() => device.SaveCommunicationConfiguration(cfg));
        }
    }

    public class ComConfigFormattingTests
    {
        [Fact]
        public void FormatsAsCSharpAndCPlusPlusAndNothingElse()
        {
            ValneNia.ComConfigV4 cfg = new ValneNia(ValneNia.DeviceSubtype.Subtype5104).GetDefaultsForFramingType(ValneNia.Framing.Sdlc);
            cfg.StopBits = 1;
            cfg.ClockEncoding = ValneNia.ClockEncodingMethod.Fm1;

            string cs = cfg.ToString("C#");
            Assert.StartsWith("ComConfigV4 CommCfg;", cs);
            Assert.Contains("CommCfg.Framing = Sdlc;", cs);
            // A StopBits value of 1 is written as 1.5 stop bits.
            Assert.Contains("CommCfg.StopBits = 1.5;", cs);
            Assert.Contains("CommCfg.Loopback = False;", cs);
            // FM1 is written with a note naming its alias.
            Assert.Contains("// Note: FM1 == BiPhaseMark.", cs);
            Assert.Contains("CommCfg.PreamblePattern = Zeroes;", cs);

            string cpp = cfg.ToString("C++");
            Assert.StartsWith("SSI_COMM_CONFIG CommCfg;", cpp);
            Assert.Contains("CommCfg.Electrical = ssiElectricalRS232;", cpp);
            Assert.Contains("CommCfg.Loopback = false;", cpp);
            Assert.Contains("CommCfg.SyncCharacter = 0x0;", cpp);

            // The format name is matched case-sensitively, and any other name gives an empty
            // string rather than an exception.
            Assert.Equal("", cfg.ToString("c#"));
            Assert.Equal("", cfg.ToString("VB"));
        }

        [Fact]
        public void PreamblePatternAliasesAreWrittenByName()
        {
            ValneNia.ComConfigV4 cfg = new ValneNia.ComConfigV4();
            cfg.PreamblePattern = ValneNia.PreamblePattern.Flags;
            // Flags is written under its alias Ones with a note, and ZeroOneZeroOne gets its own
            // C++ name.
            Assert.Contains("CommCfg.PreamblePattern = Ones;\t\t// Note: Flags == Ones.", cfg.ToString("C#"));

            cfg.PreamblePattern = ValneNia.PreamblePattern.ZeroOneZeroOne;
            Assert.Contains("CommCfg.PreamblePattern = ssiPreamblePattern0101;", cfg.ToString("C++"));
        }
    }
}
