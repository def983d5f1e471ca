/*
 * Tests start-up of the main window in four ways: with no file, with a file path as argument,
 * through the Open button and a drag-and-drop, and with files the program does not know. Each test
 * builds a MainCode through Harness.NewMainCode, optionally passing a file path. Each test closes
 * the window in its finally block. Checks read results through the messages the program shows, its
 * private fields and its selected tab page. Together they cover the embedded text resource, the
 * user config file, and the file-name-based choice of editor page.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Packing_Tool.Tests
{
    /// <summary>Start-up as Program.Main does it: resources, settings, window, first file.</summary>
    public class StartTests
    {
        [Fact]
        public void StartsWithoutAFile()
        {
            // A value the file never holds, so the check below fails unless the start read the file.
            Settings._assets = 0;
            var m = Harness.NewMainCode();
            try
            {
                // No message containing "Missing" means start-up found the resource and config
                // files it looks for.
                Assert.DoesNotContain(Harness.Messages, x => x.Contains("Missing"));
                // The fourth config line's last space-separated word must equal the loaded asset
                // setting, and that can only happen if start-up read the file.
                Assert.Equal(File.ReadAllLines("resource/user_config.cnf")[3].Split(' ').Last(), Settings._assets.ToString());
                // The first line of the embedded text resource must be the first element of
                // Parte3D, so the resource is loaded line by line in order.
                using (var sr = new StreamReader(typeof(MainCode).Assembly.GetManifestResourceStream("Packing_Tool.Resources.TextStreamRes.txt")))
                    Assert.Equal(sr.ReadLine(), Harness.Get<string[]>(m, "Parte3D")[0]);
                // Index 56 must be filled, so the character table holds at least 57 entries.
                Assert.NotNull(Harness.Get<string[]>(m, "VAGChars")[56]);
                Assert.Equal(88, Harness.Get<byte[]>(m, "MeshHeader").Length);
                Assert.True(Harness.OnUI(() => m.Visible && m.IsHandleCreated));
            }
            finally { Harness.OnUI(() => m.Close()); }
        }

        [Fact]
        public void StartsWithAFileArgument()
        {
            // The file name alone decides which editor opens it. The contents are three
            // zero-filled blocks of 0x898 bytes each.
            string file = Path.Combine(Harness.TempDir(), "12_survivor_opponent_param.dat");
            File.WriteAllBytes(file, new byte[3 * 0x898]);
            var m = Harness.NewMainCode(file);
            try
            {
                Assert.Contains("File Loaded Successfully", Harness.Messages);
                // Opening this file name must switch the tab control to the opponent page.
                Assert.Same(Harness.Get<TabPage>(m, "TabPage_Opponent"), Harness.OnUI(() => Harness.Get<TabControl>(m, "TabControlManager").SelectedTab));
                // The name list of the chosen asset set fills the slot boxes: 163 names.
                Assert.Equal(163, Harness.OnUI(() => Harness.Get<ComboBox>(m, "MisionCharBox1").Items.Count));
            }
            finally { Harness.OnUI(() => m.Close()); }
        }

        [Fact]
        public void OpensFromTheOpenButtonAndFromADrop()
        {
            string file = Path.Combine(Harness.TempDir(), "12_survivor_opponent_param.dat");
            File.WriteAllBytes(file, new byte[3 * 0x898]);
            var m = Harness.NewMainCode();
            try
            {
                var pages = Harness.Get<TabControl>(m, "TabControlManager");
                // The dialog answer is queued before the click that shows the dialog; the other
                // order would leave the dialog unanswered.
                Harness.AnswerNextDialog(file);
                Harness.OnUI(() => Harness.Get<ToolStripItem>(m, "QuickOpenBtn").PerformClick());
                Assert.Same(Harness.Get<TabPage>(m, "TabPage_Opponent"), Harness.OnUI(() => pages.SelectedTab));
                // Messages are cleared and another page is selected first, so the checks below can
                // only pass because of the drop itself.
                Harness.Messages.Clear();
                Harness.OnUI(() => pages.SelectedTab = Harness.Get<TabPage>(m, "TabPage_DBT"));
                // The drop is delivered by calling OnDragDrop directly with a FileDrop data object
                // that holds the single path.
                Harness.Call(m, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                Assert.Contains("File Loaded Successfully", Harness.Messages);
                Assert.Same(Harness.Get<TabPage>(m, "TabPage_Opponent"), Harness.OnUI(() => pages.SelectedTab));
            }
            finally { Harness.OnUI(() => m.Close()); }
        }

        [Fact]
        public void UnknownFilesAreNotSupported()
        {
            var m = Harness.NewMainCode();
            try
            {
                string dir = Harness.TempDir();
                // One name has an unknown extension and the other has a .dat name the program does
                // not recognise; both must be refused in the same way.
                foreach (string name in new[] { "a.xyz", "99_unknown_param.dat" })
                {
                    File.WriteAllBytes(Path.Combine(dir, name), new byte[16]);
                    Harness.Messages.Clear();
                    Harness.Open(m, Path.Combine(dir, name));
                    // Assert.Single also proves that exactly one message is shown for each refused
                    // file.
                    Assert.StartsWith("File not Supported yet", Assert.Single(Harness.Messages));
                }
            }
            finally { Harness.OnUI(() => m.Close()); }
        }
    }
}
