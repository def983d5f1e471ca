/*
 * Tests Convertir's int conversions in both byte orders, and Settings.ReadUserSettings reading a
 * config file written into a temporary folder that becomes the working directory.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Packing_Tool.Tests
{
    /// <summary>
    /// The global options every job reads: Convertir's byte order under _WiiMode, and the six
    /// lines of resource/user_config.cnf. Each test puts the statics and the working folder back.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void ConvertirByteOrderFollowsWiiMode()
        {
            bool wii = Settings._WiiMode;
            // Convertir is looked up by name, and its methods are called through reflection on a
            // new instance.
            Type type = typeof(Settings).Assembly.GetType("Packing_Tool.Convertir");
            object C = Activator.CreateInstance(type);
            try
            {
                foreach (bool mode in new[] { false, true })
                {
                    Settings._WiiMode = mode;
                    // With Wii mode on, the most significant byte comes first (12 34 56 78); with
                    // it off, the order is reversed.
                    byte[] bytes = mode ? new byte[] { 0x12, 0x34, 0x56, 0x78 } : new byte[] { 0x78, 0x56, 0x34, 0x12 };
                    Assert.Equal(bytes, (byte[])type.GetMethod("IntToByteArray").Invoke(C, new object[] { 0x12345678 }));
                    // Two leading zero bytes and a first argument of 2 check that GetIntFrom4Bytes
                    // reads from the given offset and not from 0.
                    Assert.Equal(0x12345678, (int)type.GetMethod("GetIntFrom4Bytes").Invoke(C, new object[] { 2, new byte[] { 0, 0 }.Concat(bytes).ToArray() }));
                }
            }
            finally
            {
                Settings._WiiMode = wii;
            }
        }

        [Fact]
        public void ReadUserSettingsReadsTheSixLines()
        {
            string cwd = Directory.GetCurrentDirectory();
            // A snapshot of all six statics that the config sets.
            var saved = (Settings._deleteF, Settings._blastMode, Settings._WiiMode, Settings._assets, Settings._old, Settings._recursiveUnpack);
            // A new folder for each run, so no earlier config file can be read.
            string dir = Path.Combine(Path.GetTempPath(), "pt-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "resource"));
            File.WriteAllLines(Path.Combine(dir, "resource", "user_config.cnf"), new[] { "Delete files: True", "Blast mode: 1", "Wii mode: 1", "Assets: 2", "Old names: False", "Recursive unpack: True" });
            try
            {
                // ReadUserSettings finds the config through the relative path
                // resource/user_config.cnf, so the working folder is switched to the temporary
                // one.
                Directory.SetCurrentDirectory(dir);
                Settings.ReadUserSettings();
                // "1" is read as true for blast mode and Wii mode, "2" as the integer 2 for
                // assets, and True or False as booleans.
                Assert.Equal((true, true, true, 2, false, true), (Settings._deleteF, Settings._blastMode, Settings._WiiMode, Settings._assets, Settings._old, Settings._recursiveUnpack));
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                (Settings._deleteF, Settings._blastMode, Settings._WiiMode, Settings._assets, Settings._old, Settings._recursiveUnpack) = saved;
            }
        }
    }
}
