/*
 * Checks ValneNia against the two adapters that Adapters registers, a 5104 as port 0 and a 3612 as
 * port 1. Each test's constructor calls Adapters.Ensure, whose empty body only forces Adapters'
 * static constructor to run, so the environment variables are set before any ValneNia call.
 * Settings written through one instance are read back through a second instance opened on the same
 * port, and factory defaults are compared with the file saved as port 0's default.
 */
using System;
using Xunit;

namespace ZentaZo.Tests
{
    public class PhysicalDeviceTests
    {
        public PhysicalDeviceTests()
        {
            Adapters.Ensure();
        }

        [Fact]
        public void ListsTheDriversPortsWithTheirWmiDescriptions()
        {
            var devices = ValneNia.GetAvailableDevices();

            // Indexes follow the order of ZENTAZO_DEVICES, "5104,3612", and ToString gives the
            // port name followed by the subtype.
            Assert.Equal(2, devices.Count);
            var first = (ValneNia.DeviceInformation)devices[0];
            var second = (ValneNia.DeviceInformation)devices[1];
            Assert.Equal("ZentaZo0 (5104)", first.ToString());
            Assert.Equal("ZentaZo1 (3612)", second.ToString());
            Assert.Equal("ZentaZo Synchronous Serial Adapter (5104)", first.FullDescription);
            Assert.Equal("ZentaZo Synchronous Serial Adapter (3612)", second.FullDescription);
        }

        [Fact]
        public void PortOpenedFromItsInformationReadsBackWhatWasSet()
        {
            var info = (ValneNia.DeviceInformation)ValneNia.GetAvailableDevices()[1];
            ValneNia device = new ValneNia(info, ValneNia.FileAccess.ReadWriteAccess, FileApi.CreationDisposition.OpenExisting);

            Assert.True(device.IsOpen);
            Assert.False(device.IsVirtualDevice);
            Assert.Equal(1, device.PortNumber);
            Assert.Equal(ValneNia.DeviceSubtype.Subtype3612, device.DeviceType);
            Assert.Equal(ValneNia.DeviceSubtype.Subtype3612, device.HardwareConfiguration.DeviceSubtype);
            Assert.Equal(info.FullDescription, device.Description);

            ValneNia.ComConfigV4 cfg = device.GetDefaultsForFramingType(ValneNia.Framing.CharacterSyncISO1745);
            Assert.Equal(14745600u, cfg.Oscillator);
            cfg.BitRate = 57600;
            cfg.SyncCharacter = 0x32;
            device.CommunicationConfiguration = cfg;
            // Dcb is a struct copy. Setting RtsControl to 3 writes flag bits 12 and 13 through the
            // mask 0x3000, so AbortOnError, bit 14, keeps the value read, as the later check
            // expects.
            FileApi.Dcb dcb = device.Dcb;
            dcb.BaudRate = 57600;
            dcb.RtsControl = 3;
            dcb.Binary = true;
            device.Dcb = dcb;
            FileApi.CommTimeouts timeouts = device.Timeouts;
            timeouts.ReadTotalTimeoutConstant = 250;
            device.Timeouts = timeouts;

            ValneNia reopened = new ValneNia(1, ValneNia.FileAccess.ReadWriteAccess, FileApi.CreationDisposition.OpenExisting);
            Assert.Equal(ValneNia.Framing.CharacterSyncISO1745, reopened.CommunicationConfiguration.Framing);
            Assert.Equal(57600u, reopened.CommunicationConfiguration.BitRate);
            Assert.Equal(0x32u, reopened.CommunicationConfiguration.SyncCharacter);
            // DirCon was never set here, so FullDuplex comes from the CharacterSyncISO1745
            // defaults, which were written whole by the assignment above.
            Assert.Equal(ValneNia.Dircon.FullDuplex, reopened.CommunicationConfiguration.DirCon);
            Assert.Equal(57600u, reopened.Dcb.BaudRate);
            Assert.Equal((ushort)3, reopened.Dcb.RtsControl);
            Assert.True(reopened.Dcb.Binary);
            Assert.False(reopened.Dcb.AbortOnError);
            Assert.Equal(250u, reopened.Timeouts.ReadTotalTimeoutConstant);

            device.ClosePort();
            Assert.False(device.IsOpen);
        }

        [Fact]
        public void PortThatDoesNotExistStaysClosed()
        {
            // Only ports 0 and 1 exist, so port 2 fails to open: Description stays null, and
            // ClosePort on the closed instance must not throw.
            ValneNia device = new ValneNia(2, ValneNia.FileAccess.ReadWriteAccess, FileApi.CreationDisposition.OpenExisting);

            Assert.False(device.IsOpen);
            Assert.Null(device.Description);
            device.ClosePort();
        }

        [Fact]
        public void FactoryDefaultsBecomeCurrentAndSaved()
        {
            ValneNia device = new ValneNia();
            // Async is set first, so Sdlc in the check below can only come from the restore.
            device.CommunicationConfiguration = device.GetDefaultsForFramingType(ValneNia.Framing.Async);

            device.RestoreFactoryDefaults();

            // A second no-argument instance reads the current configuration back from the port.
            ValneNia.ComConfigV4 current = new ValneNia().CommunicationConfiguration;
            Assert.Equal(ValneNia.Framing.Sdlc, current.Framing);
            Assert.Equal(ValneNia.Electrical.HighZ, current.Electrical);
            Assert.Equal(ValneNia.Crc.Ccitt, current.CrcPolynomial);
            Assert.Equal(19200u, current.BitRate);
            Assert.Equal(20000000u, current.Oscillator);
            Assert.Equal(0xFF, current.SdlcAddress);

            // What a board loads at power-up.
            Assert.Equal(current.ToString("C#"), Adapters.Saved(0).ToString("C#"));
        }
    }
}
