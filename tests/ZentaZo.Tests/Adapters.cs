using System;
using System.IO;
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
    }
}
