/*
 * Loads user options from a six-line config file into public static fields, which keep their
 * defaults until ReadUserSettings runs.
 */
using System;
using System.IO;
using System.Linq;

namespace Packing_Tool
{
    public static class Settings
    {
        #region Static Variables
        public static bool _blastMode = false;
        public static bool _WiiMode = false;
        public static bool _deleteF = false;
        public static Int32 _assets = 3;
        public static bool _old = true;
        public static bool _recursiveUnpack = false;
        #endregion
        public static void ReadUserSettings()
        {
            // Each line's value is its last space-separated token, and a file with fewer than six
            // lines throws.
            var lines = File.ReadAllLines("resource/user_config.cnf");
            _deleteF = Convert.ToBoolean(lines[0].Split(' ').Last());
            // Lines two and three hold integers, so 0 gives false and any other number gives true.
            _blastMode = Convert.ToBoolean(Convert.ToInt32(lines[1].Split(' ').Last()));
            _WiiMode = Convert.ToBoolean(Convert.ToInt32(lines[2].Split(' ').Last()));
            _assets = Int32.Parse(lines[3].Split(' ').Last());
            _old = Convert.ToBoolean(lines[4].Split(' ').Last());
            _recursiveUnpack = Convert.ToBoolean(lines[5].Split(' ').Last());
        }
    }
}
