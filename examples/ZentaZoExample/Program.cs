/*
 * Runs once over the first adapter that ValneNia.GetAvailableDevices reports, returning exit code
 * 1 when there is none and 0 after the port is closed. One ValneNia instance holds all state. The
 * modem lines and timeouts are set on it before ValneNiaStream wraps it, so the write and read run
 * under the new timeouts, and SerializeToXML reads its settings before ClosePort ends the session.
 */
using System;
using System.Text;
using ZentaZo;

namespace ZentaZoExample
{
    /// <summary>
    /// Lists the ZentaZo adapters, then on the first one sets the modem lines, sends a few bytes
    /// and reads what comes back, sets the timeouts and writes the port's settings to an XML file.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // The first argument, if there is one, names the XML output; otherwise the settings go
            // to ZentaZo0.xml in the working directory.
            string xmlFile = args.Length > 0 ? args[0] : "ZentaZo0.xml";

            var devices = ValneNia.GetAvailableDevices();
            foreach (ValneNia.DeviceInformation info in devices)
            {
                Console.WriteLine("{0}: {1}", info, info.FullDescription);
            }
            if (devices.Count == 0)
            {
                Console.WriteLine("No ZentaZo adapter found.");
                return 1;
            }

            ValneNia device = new ValneNia((ValneNia.DeviceInformation)devices[0], ValneNia.FileAccess.ReadWriteAccess, FileApi.CreationDisposition.OpenExisting);
            Console.WriteLine("Opened {0}, a {1}", device.PortName, device.DeviceType);

            // MS_CTS_ON, MS_DSR_ON and MS_RLSD_ON of GetCommModemStatus.
            device.SetRts();
            device.SetDtr();
            int status = device.ModemStatus;
            // For example, a status of 0x30 prints CTS on, DSR on, RLSD off.
            Console.WriteLine("Modem status 0x{0:X2}: CTS {1}, DSR {2}, RLSD {3}", status,
                (status & 0x10) != 0 ? "on" : "off", (status & 0x20) != 0 ? "on" : "off", (status & 0x80) != 0 ? "on" : "off");

            // CommTimeouts is a struct, so this is a copy; the edits below take effect only when
            // it is assigned back to device.Timeouts.
            FileApi.CommTimeouts timeouts = device.Timeouts;
            timeouts.ReadIntervalTimeout = 50;
            // The multipliers keep the values read, so the 64-byte read below may take up to
            // ReadTotalTimeoutMultiplier × 64 + 500 ms.
            timeouts.ReadTotalTimeoutConstant = 500;
            timeouts.WriteTotalTimeoutConstant = 500;
            device.Timeouts = timeouts;

            ValneNiaStream stream = new ValneNiaStream(device);
            byte[] sent = Encoding.ASCII.GetBytes("Hello, ZentaZo");
            stream.Write(sent, 0, sent.Length);
            Console.WriteLine("Wrote {0} bytes: {1}", sent.Length, Encoding.ASCII.GetString(sent));

            byte[] received = new byte[64];
            int count = stream.Read(received, 0, received.Length);
            Console.WriteLine("Read {0} bytes: {1}", count, Encoding.ASCII.GetString(received, 0, count));

            ValneNia.SerializeToXML(device, xmlFile);
            Console.WriteLine("Settings written to {0}", xmlFile);

            device.ClosePort();
            return 0;
        }
    }
}
