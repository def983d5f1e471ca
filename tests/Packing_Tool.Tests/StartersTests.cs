/*
 * Covers features reached only through a menu item or through a button that is hidden until
 * ShowHddenButton is called. The About test clicks the Help menu item and records whether the
 * About form was visible. The pak test builds three small .pak files, answers the input and output
 * folder dialogs in order, and clicks the hidden button. It then reads the result.txt written to
 * the output folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Packing_Tool.Tests
{
    /// <summary>Parts that only a menu item or a hidden button starts.</summary>
    public class StartersTests
    {
        [Fact]
        public void AboutOpensFromTheHelpMenu()
        {
            var m = Harness.NewMainCode();
            try
            {
                bool shown = false;
                Harness.OnUI(() =>
                {
                    // The timer is started before the click. If About is shown modally,
                    // PerformClick returns only after the timer's tick has recorded its visibility
                    // and closed it.
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) =>
                    {
                        // ToList copies the open forms first, because closing a form changes
                        // Application.OpenForms while it is being enumerated.
                        foreach (About about in Application.OpenForms.OfType<About>().ToList()) { shown = about.Visible; about.Close(); timer.Stop(); }
                    };
                    timer.Start();
                    Harness.Get<ToolStripMenuItem>(m, "AboutBtn").PerformClick();
                    timer.Dispose();
                });
                Assert.True(shown);
            }
            finally { Harness.OnUI(() => m.Close()); }
        }

        [Fact]
        public void SemiDamagedListMarksPaksWhoseEntry25IsNotEmpty()
        {
            string input = Harness.TempDir(), output = Harness.TempDir();
            // Both files are 0x80 bytes and differ only at byte 0x6C, which is nonzero in the
            // filled one.
            byte[] filled = new byte[0x80], empty = new byte[0x80];
            filled[0x6C] = 0x10;
            File.WriteAllBytes(Path.Combine(input, "pj_1p.pak"), filled);
            File.WriteAllBytes(Path.Combine(input, "pj_2p.pak"), empty);
            // This pak is filled too, but it must not appear in the result, which lists only pj_1p
            // and pj_2p.
            File.WriteAllBytes(Path.Combine(input, "pj_anm_1p.pak"), filled);
            var m = Harness.NewMainCode();
            try
            {
                // The two answers are used in order: the first is the input folder, the second the
                // output folder.
                Harness.AnswerNextDialog(input);
                Harness.AnswerNextDialog(output);
                Harness.Call(m, "ShowHddenButton");
                Harness.OnUI(() => Harness.Get<ToolStripItem>(m, "TESTToolStripBtn").PerformClick());
                // The process ends with a message, so the test waits for one before reading
                // result.txt.
                Harness.WaitForMessages(1);
                Assert.Equal("Process Complete!", Harness.Messages.Last());
                // Blank lines are dropped and the rest sorted, so the check does not depend on the
                // order in which the paks were read.
                string[] lines = File.ReadAllLines(Path.Combine(output, "result.txt")).Where(l => l != "").OrderBy(l => l).ToArray();
                // The filled pak is expected to be marked SI and the empty one FALTA.
                Assert.Equal(new[] { "pj_1p\t\t\t\t\tSI", "pj_2p\t\t\t\t\tFALTA" }, lines);
            }
            finally { Harness.OnUI(() => m.Close()); }
        }
    }
}
