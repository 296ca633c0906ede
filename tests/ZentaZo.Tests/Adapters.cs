using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZentaZo.Tests
{
    /// <summary>
    /// Gives the test process two stand-in adapters (stubs/device), a 5104 and a 3612, with a
    /// folder of its own for their saved defaults. The stand-in reads both variables on its first
    /// call, so every test that may reach it calls Ensure first.
    /// </summary>
    public static class Adapters
    {
        public static readonly string StateDir = Path.Combine(Path.GetTempPath(), "ZentaZo.Tests." + Guid.NewGuid().ToString("N"));

        static Adapters()
        {
            Directory.CreateDirectory(StateDir);
            Environment.SetEnvironmentVariable("ZENTAZO_STATE_DIR", StateDir);
            Environment.SetEnvironmentVariable("ZENTAZO_DEVICES", "5104,3612");
        }

        public static void Ensure()
        {
        }

        /// <summary>
        /// The configuration saved as port N's default, which the stand-in loads at the next start.
        /// </summary>
        public static ValneNia.ComConfigV4 Saved(int port)
        {
            byte[] saved = File.ReadAllBytes(Path.Combine(StateDir, "ZentaZo" + port + ".cfg"));
            GCHandle pin = GCHandle.Alloc(saved, GCHandleType.Pinned);
            try
            {
                return (ValneNia.ComConfigV4)Marshal.PtrToStructure(pin.AddrOfPinnedObject(), typeof(ValneNia.ComConfigV4));
            }
            finally
            {
                pin.Free();
            }
        }
    }
}
