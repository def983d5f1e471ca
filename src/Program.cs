using System;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace Packing_Tool
{
    /// <summary>
    /// Entry class; it installs the assembly resolver and opens the main window, with or without a
    /// starting file.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // This is registered before any form is created, so dependencies loaded while building
            // MainCode can already be found in the resource folder.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(MyHandler);
            // If there are args (meaning, when the user drag & drop a file into the exe or clicks on it with File Association set)
            if (args != null && args.Length != 0)
            {
                // Only the first argument is used; any further files dropped on the exe are
                // ignored.
                Application.Run(new MainCode(args.FirstOrDefault()));
            }
            else
            {
                Application.Run(new MainCode());
            }
            return 0;
        }
        /// <summary>
        /// The runtime calls this only after normal probing fails. The simple name is the part
        /// before the first comma, e.g. "Foo, Version=..." looks for resource/Foo.dll. Returning
        /// null lets the original load error surface.
        /// </summary>
        static Assembly MyHandler(object source, ResolveEventArgs e)
        {
            string file_path = AppDomain.CurrentDomain.BaseDirectory + "resource/" + e.Name.Split(",".ToCharArray(), 2)[0] + ".dll";
            if (File.Exists(file_path)) return Assembly.LoadFile(file_path);
            return null;
        }
    }
}
