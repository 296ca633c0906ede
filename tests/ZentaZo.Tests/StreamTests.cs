/*
 * Tests ValneNia on opened ports: the modem lines, ValneNiaStream reads and writes through the
 * loopback, and the XML export of a port's configuration, DCB and timeouts. xUnit builds a new
 * class instance per test, so the constructor's Adapters.Ensure call runs before each test.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Xunit;

namespace ZentaZo.Tests
{
    /// <summary>
    /// The library's modem lines, data stream and XML export, through the stand-in's loopback plug.
    /// </summary>
    public class PortIoTests
    {
        public PortIoTests()
        {
            Adapters.Ensure();
        }

        private static ValneNia Open(int port)
        {
            // Opens an existing port for reading and writing, which ValneNiaStream needs in order
            // to accept I/O.
            return new ValneNia(port, ValneNia.FileAccess.ReadWriteAccess, FileApi.CreationDisposition.OpenExisting);
        }

        [Fact]
        public void ModemLinesShowInTheModemStatus()
        {
            ValneNia device = Open(0);

            // RTS alone gives a status of 0x10. DTR then adds 0x20 and 0x80, and clearing both
            // lines returns the status to 0.
            Assert.True(device.SetRts());
            Assert.Equal(0x10, device.ModemStatus);
            Assert.True(device.SetDtr());
            Assert.Equal(0x10 | 0x20 | 0x80, device.ModemStatus);
            Assert.True(device.ClearRts());
            Assert.True(device.ClearDtr());
            Assert.Equal(0, device.ModemStatus);
        }

        [Fact]
        public void StreamWritesAndReadsBackThroughTheLoopback()
        {
            ValneNiaStream stream = new ValneNiaStream(Open(1));
            Assert.True(stream.CanRead && stream.CanWrite);
            Assert.False(stream.CanSeek);

            // Only bytes 2 to 6, "HELLO", are written. The reads honour offset and count: 3 bytes
            // go to buffer[1..3], the next read returns the 2 left, and an empty loopback returns
            // 0 rather than blocking.
            stream.Write(Encoding.ASCII.GetBytes("xxHELLOxx"), 2, 5);
            byte[] buffer = new byte[8];
            int read = stream.Read(buffer, 1, 3);
            Assert.Equal(3, read);
            Assert.Equal("HEL", Encoding.ASCII.GetString(buffer, 1, 3));
            Assert.Equal(2, stream.Read(buffer, 0, 8));
            Assert.Equal("LO", Encoding.ASCII.GetString(buffer, 0, 2));
            Assert.Equal(0, stream.Read(buffer, 0, 8));

            // Disposing the writer flushes "OK" and, by StreamWriter's default, closes the stream
            // too; the read after it must still return the two bytes.
            using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII))
            {
                writer.Write("OK");
            }
            Assert.Equal(2, stream.Read(buffer, 0, 8));
            Assert.Equal("OK", Encoding.ASCII.GetString(buffer, 0, 2));
        }

        [Fact]
        public void StreamRefusesAClosedDeviceAndASliceOutsideTheBuffer()
        {
            ValneNia device = Open(1);
            ValneNiaStream stream = new ValneNiaStream(device);
            byte[] buffer = new byte[4];

            // A slice that runs past the buffer end throws ArgumentException, and a null buffer
            // throws ArgumentNullException even with a count of 0.
            Assert.Throws<ArgumentException>(() => stream.Write(buffer, 2, 3));
            Assert.Throws<ArgumentException>(() => stream.Read(buffer, 1, 4));
            Assert.Throws<ArgumentNullException>(() => stream.Write(null, 0, 0));

            // Once the port is closed, CanWrite turns false and I/O throws NotSupportedException.
            // A virtual device that was never opened fails the same way.
            device.ClosePort();
            Assert.False(stream.CanWrite);
            Assert.Throws<NotSupportedException>(() => stream.Write(buffer, 0, 4));
            Assert.Throws<NotSupportedException>(() => stream.Read(buffer, 0, 4));
            Assert.Throws<NotSupportedException>(() => new ValneNiaStream(new ValneNia(ValneNia.DeviceSubtype.Subtype5104)).Read(buffer, 0, 4));
        }

        [Fact]
        public void SerializesThePortsConfigurationDcbAndTimeouts()
        {
            ValneNia device = Open(1);
            ValneNia.ComConfigV4 cfg = device.GetDefaultsForFramingType(ValneNia.Framing.Raw);
            cfg.BitRate = 38400;
            device.CommunicationConfiguration = cfg;
            FileApi.Dcb dcb = device.Dcb;
            dcb.BaudRate = 38400;
            dcb.DtrControl = 2;
            device.Dcb = dcb;
            FileApi.CommTimeouts timeouts = device.Timeouts;
            timeouts.WriteTotalTimeoutConstant = 700;
            device.Timeouts = timeouts;
            string file = Path.Combine(Adapters.StateDir, "ZentaZo1.xml");

            // The XML root is ValneNia, with the configuration, DCB and timeouts as child elements
            // next to PortNumber.
            ValneNia.SerializeToXML(device, file);

            XmlDocument xml = new XmlDocument();
            xml.Load(file);
            Assert.Equal("Raw", xml.SelectSingleNode("/ValneNia/CommunicationConfiguration/Framing").InnerText);
            Assert.Equal("38400", xml.SelectSingleNode("/ValneNia/CommunicationConfiguration/BitRate").InnerText);
            Assert.Equal("38400", xml.SelectSingleNode("/ValneNia/Dcb/BaudRate").InnerText);
            Assert.Equal("2", xml.SelectSingleNode("/ValneNia/Dcb/DtrControl").InnerText);
            Assert.Equal("700", xml.SelectSingleNode("/ValneNia/Timeouts/WriteTotalTimeoutConstant").InnerText);
            Assert.Equal("1", xml.SelectSingleNode("/ValneNia/PortNumber").InnerText);
        }
    }
}
