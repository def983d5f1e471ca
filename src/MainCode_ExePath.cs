/*
 * Holds the application's base directory, read once when MainCode's static fields initialise.
 */
namespace Packing_Tool
{
    using System;
    using System.Windows.Forms;
    using System.IO.Compression;
    using System.Windows.Forms.VisualStyles;

    public partial class MainCode : Form
    {
        public static string ExePath = AppDomain.CurrentDomain.BaseDirectory;
    }
}
