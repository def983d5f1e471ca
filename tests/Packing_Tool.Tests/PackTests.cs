/*
 * Builds pak bytes in memory with Pak and drives the unpack, repack, compress and conversion
 * handlers by name, with dialogs answered beforehand. Each result is compared with folder listings
 * in ordinal order and with the bytes Pak would lay out. Handlers that run BgWorker are awaited
 * through RunWorker, which waits for the completion message. An unpacked folder carries type.hep
 * with the entry count and a compressed flag, and opening that file repacks the folder into a pak
 * beside it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Packing_Tool.Tests
{
    /// <summary>Pak/.cpak unpacking and repacking, the Packing and Encryption menus.</summary>
    public class PackTests
    {
        /// <summary>A pak as Empaquetado lays it out: count, count+1 offsets, table and entries padded to 16.</summary>
        static byte[] Pak(params byte[][] entries)
        {
            // The header is a 4-byte count plus n + 1 offsets, 8 + 4n bytes rounded up to 16; for
            // n = 3, 20 becomes 32.
            int n = entries.Length, pos = (8 + 4 * n + 15) / 16 * 16;
            var offsets = new int[n + 1];
            // Each entry is padded to 16; an empty entry takes no space, so for (16, 0, 32) the
            // offsets are 32, 48, 48 and the end is 80.
            for (int i = 0; i < n; i++) { offsets[i] = pos; pos += (entries[i].Length + 15) / 16 * 16; }
            offsets[n] = pos;
            var pak = new byte[pos];
            BitConverter.GetBytes(n).CopyTo(pak, 0);
            for (int i = 0; i <= n; i++) BitConverter.GetBytes(offsets[i]).CopyTo(pak, 4 + 4 * i);
            for (int i = 0; i < n; i++) entries[i].CopyTo(pak, offsets[i]);
            return pak;
        }

        /// <summary>
        /// An entry's length is the next offset minus its own, so any padding is included.
        /// </summary>
        static byte[][] Entries(byte[] pak) =>
            Enumerable.Range(0, BitConverter.ToInt32(pak, 0)).Select(i => pak.Skip(BitConverter.ToInt32(pak, 4 + 4 * i)).Take(BitConverter.ToInt32(pak, 8 + 4 * i) - BitConverter.ToInt32(pak, 4 + 4 * i)).ToArray()).ToArray();

        static byte[] Fill(int n, int value) => Enumerable.Repeat((byte)value, n).ToArray();

        /// <summary>
        /// Ordinal order puts "00_x.dat" before "type.hep".
        /// </summary>
        static string[] Names(string folder) =>
            Directory.GetFileSystemEntries(folder).Select(Path.GetFileName).OrderBy(s => s, StringComparer.Ordinal).ToArray();

        /// <summary>
        /// Runs a handler that picks a folder and starts BgWorker, then waits until the worker's
        /// completion box (Default_Complete) has been answered and closed.
        /// </summary>
        static void RunWorker(MainCode m, string handler, string folder)
        {
            // The count is taken before the call so exactly one new message is awaited.
            int shown = Harness.Messages.Count;
            Harness.AnswerNextDialog(folder);
            Harness.Call(m, handler, null, null);
            Harness.WaitForMessages(shown + 1);
            Assert.Equal("Process Complete!", Harness.Messages.Last());
        }

        [Fact]
        public void Unpack_by_menu_writes_an_indexed_file_per_entry_and_type_hep_and_opening_it_repacks_the_same_bytes()
        {
            string dir = Harness.TempDir(), pak = Path.Combine(dir, "x.pak"), folder = Path.Combine(dir, "x");
            byte[] bytes = Pak(Fill(16, 1), new byte[0], Fill(32, 2));
            File.WriteAllBytes(pak, bytes);
            MainCode m = Harness.NewMainCode();

            Harness.AnswerNextDialog(pak);
            Harness.Call(m, "UnpackBtn_Click", null, null);
            // Files are named by two-digit index plus the pak's name with .dat; the empty entry
            // still gets a file.
            Assert.Equal(new[] { "00_x.dat", "01_x.dat", "02_x.dat", "type.hep" }, Names(folder));
            Assert.Equal(Fill(16, 1), File.ReadAllBytes(Path.Combine(folder, "00_x.dat")));
            Assert.Empty(File.ReadAllBytes(Path.Combine(folder, "01_x.dat")));
            Assert.Equal(Fill(32, 2), File.ReadAllBytes(Path.Combine(folder, "02_x.dat")));
            // The count of entries, then whether the source was compressed.
            Assert.Equal(new[] { "3", "false" }, File.ReadAllLines(Path.Combine(folder, "type.hep")));

            File.Delete(pak);
            Harness.Open(m, Path.Combine(folder, "type.hep"));
            // Opening type.hep rebuilds x.pak next to the folder, byte for byte.
            Assert.Equal(bytes, File.ReadAllBytes(pak));
        }

        [Fact]
        public void Unpack_by_menu_of_a_file_that_is_not_a_pak_reports_it_and_writes_no_folder()
        {
            string dir = Harness.TempDir(), pak = Path.Combine(dir, "x.pak");
            File.WriteAllBytes(pak, Fill(40, 0x41));
            MainCode m = Harness.NewMainCode();

            Harness.AnswerNextDialog(pak);
            Harness.Call(m, "UnpackBtn_Click", null, null);
            Assert.Equal(new[] { "The file could not be unpacked" }, Harness.Messages);
            // Nothing but the input file is left in the folder.
            Assert.Equal(new[] { "x.pak" }, Names(dir));
        }

        [Fact]
        public void Cpak_opened_unpacks_its_decompressed_pak_and_make_pak_compresses_it_again()
        {
            string dir = Harness.TempDir(), pak = Path.Combine(dir, "y.pak"), cpak = Path.Combine(dir, "y.cpak"), folder = Path.Combine(dir, "y");
            File.WriteAllBytes(pak, Pak(Fill(16, 3), new byte[0], Fill(48, 4)));
            // Compressing y.pak writes y.cpak beside it, which is what the test then reads.
            new quickbms().comprimir(pak);
            File.Delete(pak);
            byte[] bytes = File.ReadAllBytes(cpak);
            MainCode m = Harness.NewMainCode();

            Harness.Open(m, cpak);
            Assert.Equal(new[] { "00_y.dat", "01_y.dat", "02_y.dat", "type.hep" }, Names(folder));
            Assert.Equal(Fill(48, 4), File.ReadAllBytes(Path.Combine(folder, "02_y.dat")));
            // "true" records that the pak came from a .cpak.
            Assert.Equal(new[] { "3", "true" }, File.ReadAllLines(Path.Combine(folder, "type.hep")));

            File.Delete(cpak);
            Harness.AnswerNextDialog(folder);
            Harness.Call(m, "MakePakBtn_Click", null, null);
            Assert.Equal(bytes, File.ReadAllBytes(cpak));
            // Make pak compresses again to the same bytes and leaves no uncompressed pak behind.
            Assert.False(File.Exists(pak));
        }

        [Fact]
        public void Unpack_all_then_pack_all_rebuilds_every_pak_of_the_folder()
        {
            string dir = Harness.TempDir();
            byte[] a = Pak(Fill(16, 5)), b = Pak(new byte[0], Fill(16, 6));
            File.WriteAllBytes(Path.Combine(dir, "a.pak"), a);
            File.WriteAllBytes(Path.Combine(dir, "b.pak"), b);
            MainCode m = Harness.NewMainCode();

            RunWorker(m, "UnpackAllFiles", dir);
            Assert.Equal(new[] { "00_a.dat", "type.hep" }, Names(Path.Combine(dir, "a")));
            // An empty first entry still gets its file.
            Assert.Equal(new[] { "00_b.dat", "01_b.dat", "type.hep" }, Names(Path.Combine(dir, "b")));

            File.Delete(Path.Combine(dir, "a.pak"));
            File.Delete(Path.Combine(dir, "b.pak"));
            RunWorker(m, "PakAll", dir);
            Assert.Equal(a, File.ReadAllBytes(Path.Combine(dir, "a.pak")));
            Assert.Equal(b, File.ReadAllBytes(Path.Combine(dir, "b.pak")));
        }

        [Fact]
        public void Compress_and_decompress_one_file_round_trip()
        {
            string dir = Harness.TempDir(), file = Path.Combine(dir, "t.dbt");
            // Runs of seven equal bytes, 100 bytes in all.
            byte[] bytes = Enumerable.Range(0, 100).Select(i => (byte)(i / 7)).ToArray();
            File.WriteAllBytes(file, bytes);
            MainCode m = Harness.NewMainCode();

            Harness.AnswerNextDialog(file);
            Harness.Call(m, "CompressFile", null, null);
            File.Delete(file);
            Harness.AnswerNextDialog(Path.Combine(dir, "t.cdbt"));
            Harness.Call(m, "DecompressFile", null, null);
            Assert.Equal(bytes, File.ReadAllBytes(file));
        }

        [Fact]
        public void Compress_all_and_decompress_all_round_trip_a_folder()
        {
            string dir = Harness.TempDir();
            byte[] dbt = Enumerable.Range(0, 70).Select(i => (byte)(i % 5)).ToArray(), anm = Fill(33, 9);
            File.WriteAllBytes(Path.Combine(dir, "a.dbt"), dbt);
            File.WriteAllBytes(Path.Combine(dir, "b.anm"), anm);
            MainCode m = Harness.NewMainCode();

            RunWorker(m, "CompressAllFiles", dir);
            File.Delete(Path.Combine(dir, "a.dbt"));
            File.Delete(Path.Combine(dir, "b.anm"));
            // Compressing puts a "c" before the extension: a.dbt becomes a.cdbt.
            Assert.Equal(new[] { "a.cdbt", "b.canm" }, Names(dir));
            RunWorker(m, "DecompressAllFiles", dir);
            Assert.Equal(dbt, File.ReadAllBytes(Path.Combine(dir, "a.dbt")));
            Assert.Equal(anm, File.ReadAllBytes(Path.Combine(dir, "b.anm")));
        }

        [Fact]
        public void Repack_leaves_missing_indices_empty_and_drops_unnumbered_names_and_indices_past_the_count()
        {
            string dir = Harness.TempDir(), folder = Path.Combine(dir, "z");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "00_z.dat"), Fill(16, 1));
            File.WriteAllBytes(Path.Combine(folder, "02_other.mdl"), Fill(32, 2));
            File.WriteAllBytes(Path.Combine(folder, "04_z.dat"), Fill(16, 3));
            File.WriteAllBytes(Path.Combine(folder, "notes.txt"), Fill(16, 4));
            File.WriteAllLines(Path.Combine(folder, "type.hep"), new[] { "4", "false" });
            MainCode m = Harness.NewMainCode();

            Harness.Open(m, Path.Combine(folder, "type.hep"));
            // Count 4 from type.hep: 00 kept, 01 missing becomes empty, 02 kept whatever its name,
            // 03 empty; 04 lies past the count and notes.txt has no index, so both are left out.
            Assert.Equal(Pak(Fill(16, 1), new byte[0], Fill(32, 2), new byte[0]), File.ReadAllBytes(Path.Combine(dir, "z.pak")));
        }

        [Fact]
        public void Nested_pak_stays_a_file_unless_recursive_unpack_is_set_then_becomes_a_folder_that_repacks()
        {
            string dir = Harness.TempDir(), pak = Path.Combine(dir, "n.pak"), folder = Path.Combine(dir, "n");
            byte[] inner = Pak(Fill(16, 7), Fill(16, 8)), bytes = Pak(Fill(16, 1), inner);
            File.WriteAllBytes(pak, bytes);
            MainCode m = Harness.NewMainCode();
            try
            {
                // The setting is static, so the finally block restores false for other tests.
                Settings._recursiveUnpack = false;
                Harness.Open(m, pak);
                // Without recursion the inner pak is written whole and named with .pak.
                Assert.Equal(new[] { "00_n.dat", "01_n.pak", "type.hep" }, Names(folder));
                Assert.Equal(inner, File.ReadAllBytes(Path.Combine(folder, "01_n.pak")));

                Directory.Delete(folder, true);
                Settings._recursiveUnpack = true;
                Harness.Open(m, pak);
                Assert.Equal(new[] { "00_n.dat", "01_n", "type.hep" }, Names(folder));
                // With recursion it becomes a folder whose files carry the inner pak's own name
                // prefix.
                Assert.Equal(new[] { "00_01_n.dat", "01_01_n.dat", "type.hep" }, Names(Path.Combine(folder, "01_n")));

                File.Delete(pak);
                Harness.Open(m, Path.Combine(folder, "type.hep"));
                // Repacking the outer folder rebuilds the inner pak too, giving the original
                // bytes.
                Assert.Equal(bytes, File.ReadAllBytes(pak));
            }
            finally { Settings._recursiveUnpack = false; }
        }

        [Fact]
        public void BT3_to_BT4_moves_the_voice_entries_of_the_1p_pak_into_a_nested_pak_of_the_eff_pak()
        {
            string dir = Harness.TempDir();
            // Entries 0-51 are 16-byte fills; entries 52-251 start with their own index.
            byte[][] p1 = Enumerable.Range(0, 252).Select(i => i < 52 ? Fill(16, i) : BitConverter.GetBytes(i).Concat(new byte[12]).ToArray()).ToArray();
            byte[][] eff = Enumerable.Range(0, 6).Select(i => Fill(16, 100 + i)).ToArray();
            File.WriteAllBytes(Path.Combine(dir, "c_1p.pak"), Pak(p1));
            File.WriteAllBytes(Path.Combine(dir, "c_eff.pak"), Pak(eff));
            MainCode m = Harness.NewMainCode();

            RunWorker(m, "ConvertBT3toBT4Paks", dir);
            // The 1p pak keeps only its first 52 entries.
            Assert.Equal(Pak(p1.Take(52).ToArray()), File.ReadAllBytes(Path.Combine(dir, "c_1p.pak")));
            byte[] effPak = File.ReadAllBytes(Path.Combine(dir, "c_eff.pak"));
            byte[] voices = Entries(effPak)[6];
            // The eff pak gains a seventh entry: a pak holding the voices.
            Assert.Equal(Pak(eff.Concat(new[] { voices }).ToArray()), effPak);
            // The conversion renumbers the .lps files in name order.
            int[] numbers = Entries(voices).Select(e => BitConverter.ToInt32(e, 0)).ToArray();
            // The voices pak holds 300 entries whose leading ints run 52 to 151, then 152 to 251
            // twice.
            Assert.Equal(Enumerable.Range(52, 100).Concat(Enumerable.Range(152, 100)).Concat(Enumerable.Range(152, 100)), numbers);
        }
    }
}
