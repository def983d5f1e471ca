/*
 * Builds three paks a, b and c, each with three distinct 16-byte entries, by packing a folder with
 * Empaquetado and deleting the folder. It then runs the Swap Tool from a to b and c with entries 0
 * and 2 ticked. The FullSwap and swapFiles handlers are called directly, and the source pak is
 * picked through a queued dialog answer. Unpacking b and c afterwards must show a's bytes for the
 * ticked entries and each pak's own bytes for the unticked one.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Packing_Tool.Tests
{
    /// <summary>The Swap Tool: the ticked entries of a source pak copied into every pak beside it.</summary>
    public class SwapTests
    {
        /// <summary>
        /// Each entry is 16 copies of one byte, 16 * pak + i + 1, so every entry of every pak
        /// differs. For example, pak 1, entry 2 is sixteen 19s.
        /// </summary>
        static byte[] Entry(int pak, int i) => Enumerable.Repeat((byte)(16 * pak + i + 1), 16).ToArray();

        [Fact]
        public void Swap_files_puts_the_ticked_entries_of_the_source_into_every_other_pak()
        {
            string dir = Harness.TempDir();
            string[] names = { "a", "b", "c" };
            var archivo = new Empaquetado();
            for (int k = 0; k < 3; k++)
            {
                string folder = Path.Combine(dir, names[k]);
                Directory.CreateDirectory(folder);
                for (int i = 0; i < 3; i++)
                    File.WriteAllBytes(Path.Combine(folder, "0" + i + "_" + names[k] + ".dat"), Entry(k, i));
                // Packing writes a .pak named after the folder beside it; the folder is deleted
                // afterwards, so only the three paks remain in dir.
                archivo.EnlistarBytes(3, "false", folder);
                Directory.Delete(folder, true);
            }
            MainCode m = Harness.NewMainCode();
            try
            {
                // CheckFileList leaves item 0 ticked (and 1 to 16 not); item 2 is ticked here.
                Harness.Call(m, "FullSwap", null, null);
                Harness.OnUI(() => Harness.Get<CheckedListBox>(m, "SwapList").SetItemChecked(2, true));
                Harness.AnswerNextDialog(Path.Combine(dir, "a.pak"));
                // The handler asks for the source pak through the queued dialog answer.
                Harness.Call(m, "swapFiles", null, null);
                Harness.WaitForMessages(1);
                Assert.Equal(new[] { "Process Complete!" }, Harness.OnUI(() => Harness.Messages.ToArray()));

                // The swap must leave no unpacked folders or extra files beside the paks.
                Assert.Equal(new[] { "a.pak", "b.pak", "c.pak" }, Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).OrderBy(s => s).ToArray());
                for (int k = 1; k < 3; k++)
                {
                    // Unpacking recreates a folder named after the pak, with the entry files read
                    // below.
                    archivo.ProcessFile(Path.Combine(dir, names[k] + ".pak"), true);
                    for (int i = 0; i < 3; i++)
                        Assert.Equal(Entry(i == 1 ? k : 0, i), File.ReadAllBytes(Path.Combine(dir, names[k], "0" + i + "_" + names[k] + ".dat")));
                }
            }
            finally { Harness.OnUI(() => m.Close()); }
        }
    }
}
