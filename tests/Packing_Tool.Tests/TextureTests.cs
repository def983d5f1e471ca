/*
 * Builds .dbt files, and the map, water and cmdl models that carry one, from synthetic 8-bit BMPs.
 * It runs them through the form's open, browse, export, import, edit and save handlers, then
 * checks the decoded images, the exported files and the bytes of the working copy. P4 and P8 give
 * each pixel's palette index and C4 and C8 each slot's colour. Bmp and Dbt turn them into file
 * bytes, and AssertPixels and AssertBothImages use the same functions to predict what the program
 * must decode. Dbt lays out two image blocks, each followed by its palette block, behind a table
 * of 64-byte entries. Map, the water and cmdl builders and the stage, patch and collision builders
 * move or wrap that same layout, so most tests expect the same two images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Packing_Tool.Tests
{
    /// <summary>
    /// The texture page: .dbt/.cdbt files and the map, water and cmdl models that share it. The
    /// test files hold image 1, 32x32 with 16 colours, and image 2, 16x16 with 256 colours; their
    /// pixels are put in PS2 order by the program's own import code (ReorderBMP,
    /// TransformToPS2Order) and their palettes by UpdateImagePalette.
    /// </summary>
    public class TextureTests
    {
        /// <summary>
        /// Palette index of pixel (x, y) in the 16-colour image, kept in 0 to 15. At (1, 2) it is 7
        /// + 6 = 13, and neighbours in a row differ by 7, so a misplaced pixel changes the colour
        /// read back.
        /// </summary>
        static int P4(int x, int y) => (x * 7 + y * 3) & 15;
        /// <summary>
        /// Index for the 256-colour image; (1, 1) gives 5 + 17 = 22, and the mask keeps every
        /// result in 0 to 255.
        /// </summary>
        static int P8(int x, int y) => (x * 5 + y * 17) & 255;
        /// <summary>
        /// Only slot 0 has alpha 0, which Bmp stores as alpha byte 0; every other slot is stored as
        /// 0x80. Slot 15 is (255, 240, 15, 45) in ARGB.
        /// </summary>
        static Color C4(int i) => Color.FromArgb(i == 0 ? 0 : 255, i * 16, 255 - i * 16, i * 3);
        /// <summary>
        /// Always opaque, and red alone equals i, so all 256 slots differ; slot 0x5A is (255, 90,
        /// 0, 165).
        /// </summary>
        static Color C8(int i) => Color.FromArgb(255, i, i ^ 0x5A, 255 - i);

        /// <summary>An 8-bit BMP as the program exports them: 256 palette slots, alpha 0 or 0x80 in the 4th byte.</summary>
        static byte[] Bmp(int w, int h, int colours, Func<int, int, int> px, Func<int, Color> pal)
        {
            // 1078 bytes of headers and palette (14 + 40 + 256 × 4) come before one byte per
            // pixel, so a 32x32 image is 2102 bytes long.
            byte[] b = new byte[1078 + w * h];
            b[0] = (byte)'B'; b[1] = (byte)'M';
            // Little-endian ints from byte 2: the file size, a zero reserved word, pixel offset
            // 1078, info header size 40, then width and height. The height is positive, so rows
            // are stored bottom-up.
            int[] ints = { b.Length, 0, 1078, 40, w, h };
            for (int i = 0; i < ints.Length; i++) BitConverter.GetBytes(ints[i]).CopyTo(b, 2 + 4 * i);
            // One plane and 8 bits per pixel; compression at 30 stays 0.
            b[26] = 1; b[28] = 8;
            BitConverter.GetBytes(w * h).CopyTo(b, 34);
            // Colours used (at 46) and colours important (at 50) both hold 'colours'; palette
            // slots past that count stay zero.
            BitConverter.GetBytes(colours).CopyTo(b, 46);
            BitConverter.GetBytes(colours).CopyTo(b, 50);
            for (int i = 0; i < colours; i++)
            {
                Color c = pal(i);
                // Entries are stored blue, green, red, then the alpha byte.
                b[54 + 4 * i] = c.B; b[55 + 4 * i] = c.G; b[56 + 4 * i] = c.R; b[57 + 4 * i] = (byte)(c.A == 0 ? 0 : 0x80);
            }
            // Row y lands at (h - 1 - y) × w, so pixel (0, 0) of a 32x32 image sits at 1078 + 31 ×
            // 32.
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) b[1078 + (h - 1 - y) * w + x] = (byte)px(x, y);
            return b;
        }

        /// <summary>
        /// Expression-bodied, so each use gets a fresh array and no test can change another's copy.
        /// </summary>
        static byte[] Bmp4 => Bmp(32, 32, 16, P4, C4);
        static byte[] Bmp8 => Bmp(16, 16, 256, P8, C8);

        /// <summary>Image block (96-byte header, payload, 32-byte trailer) with the header fields the reader uses.</summary>
        static byte[] Block(int rrw, int rrh, byte[] payload)
        {
            // A 512-byte payload gives a 640-byte block: 96 header bytes, the payload, then 32
            // zero bytes.
            byte[] b = new byte[128 + payload.Length];
            // The two image blocks use 16 by 8 and 8 by 8 here; BadFiles shows that a wrong value
            // at 48 makes the file refused.
            BitConverter.GetBytes(rrw).CopyTo(b, 48);
            BitConverter.GetBytes(rrh).CopyTo(b, 52);
            // The payload length in 16-byte units, or'ed with 0x8000; 512 bytes give 0x8020.
            BitConverter.GetBytes(0x8000 | payload.Length / 16).CopyTo(b, 80);
            payload.CopyTo(b, 96);
            return b;
        }

        /// <summary>
        /// A 16-colour palette is 64 bytes in an 8x2 block (192 bytes in all); a 256-colour one is
        /// 1024 bytes in a 16x16 block (1152 bytes). The program's UpdateImagePalette fills the
        /// payload at 96, so the stored slot order is whatever the program writes.
        /// </summary>
        static byte[] PalBlock(MainCode m, byte[] bmp, bool is256)
        {
            byte[] b = Block(is256 ? 16 : 8, is256 ? 16 : 2, new byte[is256 ? 1024 : 64]);
            // Alpha bytes of all 256 BMP slots: 0 or 0x80 as Bmp wrote them, and zero past the
            // palette.
            byte[] alpha = Enumerable.Range(0, 256).Select(i => bmp[57 + 4 * i]).ToArray();
            Harness.Call(m, "UpdateImagePalette", b, bmp, alpha, 96, is256);
            return b;
        }

        /// <summary>
        /// Pixel bytes only, still in the BMP's bottom-up row order.
        /// </summary>
        static byte[] Pixels(byte[] bmp) => bmp.Skip(1078).ToArray();

        /// <summary>
        /// The two images behind a table of 64-byte entries at 'table', followed by their blocks;
        /// entry pointers are (position - rel) / unit. 'extra' puts an entry between them with no
        /// pixels of its own and a 16-colour palette of 'extra'.
        /// </summary>
        static byte[] Dbt(MainCode m, int table, int unit, int rel, byte[] extra = null)
        {
            // ReorderBMP packs image 1 into 512 bytes (32 × 32 pixels at 4 bits); image 2 keeps
            // one byte per pixel, 256 bytes. Their blocks are 640 and 384 bytes, and their palette
            // blocks 192 and 1152.
            var entries = new List<(byte[] img, byte[] pal)>
            {
                (Block(16, 8, (byte[])Harness.Call(m, "ReorderBMP", Pixels(Bmp4), new byte[512], 32, 32)), PalBlock(m, Bmp4, false)),
                (Block(8, 8, (byte[])Harness.Call(m, "TransformToPS2Order", Pixels(Bmp8), 16, 16)), PalBlock(m, Bmp8, true)),
            };
            // The inserted entry has an empty image array, so below it gets a zero image pointer,
            // zero image length and zero blocks.
            if (extra != null) entries.Insert(1, (new byte[0], PalBlock(m, extra, false)));
            // pos starts just past the table: 160 for a table at 32 with two entries. tbp and cbp
            // sum the blocks and palette units of the earlier entries.
            int pos = table + 64 * entries.Count, tbp = 0, cbp = 0;
            byte[] f = new byte[pos + entries.Sum(e => e.img.Length + e.pal.Length)];
            // Count in byte 0 and 8 at offset 4; Map and the cmdl builder later overwrite byte 0.
            f[0] = (byte)entries.Count;
            BitConverter.GetBytes(8).CopyTo(f, 4);
            for (int i = 0; i < entries.Count; i++)
            {
                var (img, pal) = entries[i];
                // blocks is (block length - 128) / 256: 2 for image 1, 1 for image 2 and 0 for a
                // pixel-less entry. clut is 4 for a 256-colour palette block and 1 for a 16-colour
                // one.
                int e = table + 64 * i, blocks = Math.Max(0, img.Length - 128) / 256, clut = pal.Length > 192 ? 4 : 1;
                // Ten ints: image pointer, palette pointer, image and palette lengths, blocks,
                // clut, two zeros, then the running tbp and cbp. With table 32, unit 4 and rel 0,
                // image 1 at 160 gets pointer 40 and its palette at 800 gets 200. Image 2 starts
                // at 992, with tbp 2 and cbp 1.
                int[] ints = { img.Length == 0 ? 0 : (pos - rel) / unit, (pos + img.Length - rel) / unit, img.Length, pal.Length, blocks, clut, 0, 0, tbp, cbp };
                for (int k = 0; k < ints.Length; k++) BitConverter.GetBytes(ints[k]).CopyTo(f, e + 4 * k);
                // 3 and 5 for the first entry, 4 and 6 for the second; the browse test reads 6
                // back as glow and 4 as union.
                f[e + 44] = (byte)(3 + i); f[e + 45] = (byte)(5 + i);
                img.CopyTo(f, pos); pal.CopyTo(f, pos + img.Length);
                pos += img.Length + pal.Length; tbp += blocks; cbp += clut;
            }
            return f;
        }

        /// <summary>A map whose DBT starts at 0x60, given in words at 0x54.</summary>
        static byte[] Map(MainCode m) => Map(m, 1);

        /// <summary>A map of this type; type 9 gives the DBT start at 0x58 and another table's at 0x54.</summary>
        static byte[] Map(MainCode m, byte type)
        {
            // Table at 0x80, with pointers in words from the file start, so the DBT that begins at
            // 0x60 keeps its table 32 bytes in, as a plain .dbt does.
            byte[] f = Dbt(m, 0x80, 4, 0);
            // Byte 0 becomes the map type, and the count 2 goes at 0x60, the DBT's own first byte.
            f[0] = type; BitConverter.GetBytes(0x60 / 4).CopyTo(f, type == 9 ? 0x58 : 0x54); f[0x60] = 2;
            if (type == 9) BitConverter.GetBytes(0x20 / 4).CopyTo(f, 0x54);
            return f;
        }

        /// <summary>The plain DBT and the type 9 map, with their file names.</summary>
        static (Func<MainCode, byte[]>, string)[] DbtAndMap9 => new (Func<MainCode, byte[]>, string)[] { (x => Dbt(x, 32, 4, 0), "t.dbt"), (x => Map(x, 9), "00_map_main_data.mdl") };

        /// <summary>
        /// Builders get the form because they call its import methods; the returned path is the
        /// file that was opened, which later tests reopen or export beside.
        /// </summary>
        static (MainCode, string) OpenNew(Func<MainCode, byte[]> make, string name = "t.dbt") => Harness.OpenNew(make, name);

        static List<Textura> Images(MainCode m) => Harness.Get<List<Textura>>(m, "ImagesDBT");
        static ListBox List(MainCode m) => Harness.Get<ListBox>(m, "ImageList");
        /// <summary>
        /// The working copy the program edits; tests read it directly after edits and compare saved
        /// or exported data with it.
        /// </summary>
        static string Temp(MainCode m) => Harness.Get<string>(m, "OpenedTempFile");

        /// <summary>
        /// Checks the size, then every pixel's ARGB in row order. With alpha false the top byte is
        /// masked off, since PNGs are read back through libgdiplus. Bitmap access goes through
        /// Harness.OnUI.
        /// </summary>
        static void AssertPixels(Bitmap bm, int w, int h, Func<int, int, Color> expected, bool alpha = true)
        {
            Assert.Equal(new Size(w, h), Harness.OnUI(() => bm.Size));
            var got = Harness.OnUI(() => Enumerable.Range(0, w * h).Select(i => bm.GetPixel(i % w, i / w).ToArgb()).ToArray());
            int mask = alpha ? -1 : 0xFFFFFF;
            Assert.Equal(Enumerable.Range(0, w * h).Select(i => expected(i % w, i / w).ToArgb() & mask), got.Select(v => v & mask));
        }

        /// <summary>
        /// Image 1 must be 32x32 with PaletteType 8 and colours C4(P4), image 2 16x16 with
        /// PaletteType 16 and colours C8(P8). Full ARGB is compared, so image 1's slot-0 pixels
        /// must also be transparent.
        /// </summary>
        static void AssertBothImages(MainCode m, int first = 0)
        {
            var imgs = Images(m);
            Assert.Equal(new[] { 32, 32, 8 }, new[] { imgs[first].Width, imgs[first].Height, imgs[first].PaletteType });
            Assert.Equal(new[] { 16, 16, 16 }, new[] { imgs[first + 1].Width, imgs[first + 1].Height, imgs[first + 1].PaletteType });
            AssertPixels(imgs[first].Imagen, 32, 32, (x, y) => C4(P4(x, y)));
            AssertPixels(imgs[first + 1].Imagen, 16, 16, (x, y) => C8(P8(x, y)));
        }

        /// <summary>GenerateBMP's palette and pixels (from byte 54 on) for image i.</summary>
        static byte[] Exported(MainCode m, int i) => ((byte[])Harness.Call(m, "GenerateBMP", i)).Skip(54).ToArray();

        /// <summary>
        /// Goes through ProcessCmdKey with an empty Message, the path the form's shortcut keys
        /// take.
        /// </summary>
        static void Key(MainCode m, Keys key) => Harness.Call(m, "ProcessCmdKey", new Message(), key);

        /// <summary>
        /// List rows are named "Image n" in table order.
        /// </summary>
        [Fact]
        public void OpenDbt_ShowsBothImagesWithTheirSizesAndPixels()
        {
            var (m, _) = OpenNew(x => Dbt(x, 32, 4, 0));
            Assert.Equal(new[] { "Image 1", "Image 2" }, List(m).Items.Cast<object>().Select(o => o.ToString()));
            AssertBothImages(m);
        }

        /// <summary>
        /// Each layout places the same table and blocks differently. The map gives its DBT start in
        /// words at 0x54. Water marks "mdl3" at 0x40 and counts pointers in bytes from there. Cmdl
        /// points at its table with 0x20 at 0x10 and holds the image count at 12.
        /// </summary>
        [Fact]
        public void OpenModels_MapWaterAndCmdlTablesGiveTheSameImages()
        {
            var (map, _) = OpenNew(Map, "00_map_main_data.mdl");
            AssertBothImages(map);
            var (water, _) = OpenNew(m =>
            {
                // Unit 1 and rel 0x40: image 1 at 0x80 + 128 = 256 gets pointer 256 - 64 = 192.
                byte[] f = Dbt(m, 0x80, 1, 0x40);
                System.Text.Encoding.ASCII.GetBytes("mdl3").CopyTo(f, 0x40); f[0x50] = 2;
                return f;
            }, "12_map_water_model.mdl");
            AssertBothImages(water);
            Func<MainCode, byte[]> Cmdl(byte count) => m =>
            {
                // Table right at 0x20; byte 0 is set to 1, and byte 12 is the image count the test
                // varies.
                byte[] f = Dbt(m, 0x20, 1, 0);
                f[0] = 1; f[12] = count; BitConverter.GetBytes(0x20).CopyTo(f, 0x10);
                return f;
            };
            var (cmdl, _) = OpenNew(Cmdl(2), "01_cmdl.mdl");
            AssertBothImages(cmdl);
            // A cmdl with no image opens with an empty list.
            var (empty, _) = OpenNew(Cmdl(0), "01_cmdl.mdl");
            Assert.Empty(List(empty).Items);
            // A type 9 map: only the block and palette totals, at 8 and 12 past its table, change.
            var (map9, path9) = OpenNew(m => Map(m, 9), "00_map_main_data.mdl");
            AssertBothImages(map9);
            byte[] f9 = File.ReadAllBytes(path9);
            // 3 is both images' blocks (2 + 1) and 5 their palette units (1 + 4); every other byte
            // of the working copy must equal the file on disk.
            BitConverter.GetBytes(3).CopyTo(f9, 0x68); BitConverter.GetBytes(5).CopyTo(f9, 0x6C);
            Assert.Equal(f9, File.ReadAllBytes(Temp(map9)));
        }

        [Fact]
        public void OpenCdbt_SaveAndSaveAsCompressItAgain()
        {
            // The .cdbt comes from the program's own quickbms.comprimir, which writes it beside
            // the .dbt. The working copy holds the plain DBT, which both saved files must
            // decompress back to.
            var (m, path) = OpenNew(x =>
            {
                string dbt = Path.Combine(Harness.TempDir(), "c.dbt");
                File.WriteAllBytes(dbt, Dbt(x, 32, 4, 0));
                Harness.Get<quickbms>(x, "Encrypt").comprimir(dbt);
                return File.ReadAllBytes(Path.ChangeExtension(dbt, ".cdbt"));
            }, "c.cdbt");
            AssertBothImages(m);
            // Changes byte 45 of the first entry, at 32, before both saves.
            Harness.OnUI(() => Harness.Get<TextBox>(m, "DBT_GlowBox").Text = "9");
            string saveAs = Path.Combine(Harness.TempDir(), "s.cdbt");
            Harness.Call(m, "QuickSaveFile", null, null);
            Harness.AnswerNextDialog(saveAs);
            Harness.Call(m, "SaveNewFile", null, null);
            foreach (string saved in new[] { path, saveAs })
            {
                // Each saved file is copied under a new name, so descomprimir writes its .dbt into
                // a fresh folder.
                string back = Path.Combine(Harness.TempDir(), "b.cdbt");
                File.Copy(saved, back);
                new quickbms().descomprimir(back, Path.GetDirectoryName(back));
                byte[] plain = File.ReadAllBytes(Path.ChangeExtension(back, ".dbt"));
                Assert.Equal(File.ReadAllBytes(Temp(m)), plain);
                Assert.Equal(9, plain[32 + 45]);
            }
        }

        /// <summary>
        /// Image 2's entry: bytes 44 and 45 (4 and 6) show as union and glow, and cbp 1 as the
        /// number. The ID box holds the hex of its tbp and cbp words, 2 and 1.
        /// </summary>
        [Fact]
        public void Browse_SelectingAnImageShowsItAndItsFields()
        {
            var (m, _) = OpenNew(x => Dbt(x, 32, 4, 0));
            Harness.OnUI(() => List(m).SelectedIndex = 1);
            // Same instance, not an equal copy: the picture box shows the Bitmap held in the image
            // list.
            Assert.Same(Images(m)[1].Imagen, Harness.Get<PictureBox>(m, "PictureDBT").Image);
            string[] boxes = { "DBT_IDBox", "DBT_GlowBox", "DBT_UnionBox", "DBT_NumberBox", "DBT_BaseImageID" };
            Assert.Equal(new[] { "0200000001000000", "6", "4", "1", "0" }, boxes.Select(b => Harness.OnUI(() => Harness.Get<TextBox>(m, b).Text)));
        }

        [Fact]
        public void ExportSelected_PngAndBmpHoldThePixels()
        {
            var (m, _) = OpenNew(x => Dbt(x, 32, 4, 0));
            string dir = Harness.TempDir();
            // The item whose name ends in 2 exports BMP, the other PNG.
            foreach (string item in new[] { "exportSelectedToolStripMenuItem", "exportSelectedToolStripMenuItem2" })
            {
                string file = Path.Combine(dir, item + (item.EndsWith("2") ? ".bmp" : ".png"));
                Harness.AnswerNextDialog(file);
                Harness.Call(m, "ExportSingle", Harness.Get<ToolStripMenuItem>(m, item), EventArgs.Empty);
                // libgdiplus writes no PNG transparency, so colours alone are compared.
                using (var bm = new Bitmap(file)) AssertPixels(bm, 32, 32, (x, y) => C4(P4(x, y)), false);
            }
            // The palette and pixels from byte 54 on must equal what Bmp built, so the 0/0x80
            // alpha bytes and bottom-up rows come back unchanged.
            Assert.Equal(Bmp4.Skip(54), File.ReadAllBytes(Path.Combine(dir, "exportSelectedToolStripMenuItem2.bmp")).Skip(54));
        }

        [Fact]
        public void ExportAll_PngAndBmpHoldThePixels()
        {
            var (m, path) = OpenNew(x => Dbt(x, 32, 4, 0));
            // Both write into a folder beside the file, named after it without its extension. The
            // names carry width, height and bits per pixel: 4 for image 1, 8 for image 2.
            Harness.Call(m, "ExportAll", null, null);
            Harness.Call(m, "ExportAllBMP", null, null);
            string dir = Path.Combine(Path.GetDirectoryName(path), "t");
            using (var bm = new Bitmap(Path.Combine(dir, "Image 1 32x32x4.png"))) AssertPixels(bm, 32, 32, (x, y) => C4(P4(x, y)), false);
            using (var bm = new Bitmap(Path.Combine(dir, "Image 2 16x16x8.png"))) AssertPixels(bm, 16, 16, (x, y) => C8(P8(x, y)), false);
            Assert.Equal(Bmp4.Skip(54), File.ReadAllBytes(Path.Combine(dir, "Image 1 32x32x4.bmp")).Skip(54));
            Assert.Equal(Bmp8.Skip(54), File.ReadAllBytes(Path.Combine(dir, "Image 2 16x16x8.bmp")).Skip(54));
        }

        /// <summary>
        /// Each menu item asks for a folder. For every .dbt in it and its subfolders, it writes a
        /// folder named after that file holding Image_n files. The test waits for a message before
        /// checking that it is "Done!".
        /// </summary>
        [Fact]
        public void ExportFolder_WritesTheImagesOfEveryDbtBelowIt()
        {
            // Dbt needs a form only for the program's import methods; nothing is opened here.
            MainCode m = Harness.NewMainCode();
            string dir = Harness.TempDir();
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllBytes(Path.Combine(dir, "a.dbt"), Dbt(m, 32, 4, 0));
            File.WriteAllBytes(Path.Combine(dir, "sub", "b.dbt"), Dbt(m, 32, 4, 0));
            foreach (string item in new[] { "exportAsPNG", "exportAsBMP" })
            {
                Harness.Messages.Clear();
                Harness.AnswerNextDialog(dir);
                Harness.OnUI(() => Harness.Get<ToolStripMenuItem>(m, item).PerformClick());
                Harness.WaitForMessages(1);
                Assert.Equal("Done!", Harness.Messages.Last());
            }
            foreach (string pack in new[] { Path.Combine(dir, "a"), Path.Combine(dir, "sub", "b") })
            {
                using (var bm = new Bitmap(Path.Combine(pack, "Image_2.png"))) AssertPixels(bm, 16, 16, (x, y) => C8(P8(x, y)), false);
                Assert.Equal(Bmp8.Skip(54), File.ReadAllBytes(Path.Combine(pack, "Image_2.bmp")).Skip(54));
                // Image 1 is only checked to exist.
                Assert.True(File.Exists(Path.Combine(pack, "Image_1.bmp")));
            }
        }

        /// <summary>
        /// Runs for the plain DBT and the type 9 map. Image 1 gets a same-size 16-colour picture
        /// through Ctrl+I. Image 2, 16x16 with 256 colours, gets a 64x64 16-colour one, so its
        /// block, its palette and every later offset must change.
        /// </summary>
        [Fact]
        public void ReplaceImage_SameAndOtherSizeComeBackOutTheSameAfterSave()
        {
            foreach (var (make, name) in DbtAndMap9)
            {
                var (m, path) = OpenNew(make, name);
                string dir = Harness.TempDir();
                byte[] same = Bmp(32, 32, 16, (x, y) => 15 - P4(x, y), C4), other = Bmp(64, 64, 16, (x, y) => (x ^ y) & 15, C4);
                File.WriteAllBytes(Path.Combine(dir, "same.bmp"), same);
                File.WriteAllBytes(Path.Combine(dir, "other.bmp"), other);
                Harness.AnswerNextDialog(Path.Combine(dir, "same.bmp"));
                Key(m, Keys.Control | Keys.I);
                Harness.OnUI(() => List(m).SelectedIndex = 1);
                Harness.AnswerNextDialog(Path.Combine(dir, "other.bmp"));
                Harness.Call(m, "ImportarImagen", null, null);
                Harness.Call(m, "QuickSaveFile", null, null);
                // Reopening reads everything back from the saved file rather than from the form's
                // memory.
                Harness.Open(m, path);
                Assert.Equal(same.Skip(54), Exported(m, 0));
                Assert.Equal(other.Skip(54), Exported(m, 1));
            }
        }

        /// <summary>
        /// "Image 1" in the file name picks entry 0; only that image's export is checked.
        /// </summary>
        [Fact]
        public void ImportAll_TakesEachImageByTheIdInItsName()
        {
            var (m, _) = OpenNew(x => Dbt(x, 32, 4, 0));
            string dir = Harness.TempDir();
            byte[] bmp = Bmp(32, 32, 16, (x, y) => 15 - P4(x, y), C4);
            // An upper-case extension counts, and a file that is no image is passed over.
            File.WriteAllBytes(Path.Combine(dir, "Image 1 32x32x4.BMP"), bmp);
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "");
            Harness.AnswerNextDialog(dir);
            Harness.Call(m, "ImportAllImages", null, null);
            Assert.Equal(bmp.Skip(54), Exported(m, 0));
        }

        /// <summary>
        /// With image 2 selected, the new picture must come back as the third image after save and
        /// reopen, and the first two must stay as built.
        /// </summary>
        [Fact]
        public void AddNewImage_ComesBackOutTheSameAfterSave()
        {
            var (m, path) = OpenNew(x => Dbt(x, 32, 4, 0));
            string bmp = Path.Combine(Harness.TempDir(), "n.bmp");
            File.WriteAllBytes(bmp, Bmp(16, 16, 256, (x, y) => 255 - P8(x, y), C8));
            Harness.OnUI(() => List(m).SelectedIndex = 1);
            Harness.AnswerNextDialog(bmp);
            Harness.Call(m, "ImportarNuevaImagen", null, null);
            Harness.Call(m, "QuickSaveFile", null, null);
            Harness.Open(m, path);
            Assert.Equal(3, Images(m).Count);
            AssertBothImages(m);
            Assert.Equal(File.ReadAllBytes(bmp).Skip(54), Exported(m, 2));
        }

        /// <summary>
        /// Runs for the plain DBT and both map types. The BMP has image 1's indexes with slot i
        /// coloured C8(9i), so "Palette 2" must show image 1 in those colours. Deleting it must
        /// restore the working copy's length and both images.
        /// </summary>
        [Fact]
        public void AddPalette_ShowsImage1InItsColours_AndDeletes()
        {
            foreach (var (make, name) in new (Func<MainCode, byte[]>, string)[] { (x => Dbt(x, 32, 4, 0), "t.dbt"), (Map, "00_map_main_data.mdl"), (x => Map(x, 9), "00_map_main_data.mdl") })
            {
                var (m, _) = OpenNew(make, name);
                long before = new FileInfo(Temp(m)).Length;
                string bmp = Path.Combine(Harness.TempDir(), "p.bmp");
                File.WriteAllBytes(bmp, Bmp(32, 32, 16, P4, i => C8(i * 9)));
                Harness.AnswerNextDialog(bmp);
                Harness.Call(m, "AddNewPalette", null, null);
                Assert.Equal(new[] { "Image 1", "Palette 2", "Image 3" }, List(m).Items.Cast<object>().Select(o => o.ToString()));
                AssertPixels(Images(m)[1].Imagen, 32, 32, (x, y) => C8(P4(x, y) * 9));
                Harness.OnUI(() => List(m).SelectedIndex = 1);
                Harness.Call(m, "EliminarImagen", null, null);
                Assert.Equal(before, new FileInfo(Temp(m)).Length);
                AssertBothImages(m);
            }
        }

        [Fact]
        public void ImportShading_AddsARampBeforeTranslucentImages_AndDeletes()
        {
            // The 256-colour BMP becomes a "Shading 1" row after image 1, and the image after it
            // is marked translucent. The row's picture is the ramp of slots 0 to 255 in row order,
            // not the BMP's own pixels. Deleting it brings both images back.
            var (m, _) = OpenNew(x => Dbt(x, 32, 4, 0));
            string bmp = Path.Combine(Harness.TempDir(), "s.bmp");
            File.WriteAllBytes(bmp, Bmp8);
            Harness.AnswerNextDialog(bmp);
            Harness.Call(m, "ImportShading", null, null);
            Assert.Equal(new[] { "Image 1", "Shading 1", "Image 3" }, List(m).Items.Cast<object>().Select(o => o.ToString()));
            Assert.Equal(new[] { false, false, true }, Images(m).Select(t => t.Translucent));
            AssertPixels(Images(m)[1].Imagen, 16, 16, (x, y) => C8(y * 16 + x));
            Harness.OnUI(() => List(m).SelectedIndex = 1);
            Harness.Call(m, "EliminarImagen", null, null);
            AssertBothImages(m);
        }

        /// <summary>
        /// Runs for the plain DBT and the type 9 map; after Delete removes image 2, image 1's
        /// export must be unchanged byte for byte.
        /// </summary>
        [Fact]
        public void DeleteImage_LeavesTheOtherIntact()
        {
            foreach (var (make, name) in DbtAndMap9)
            {
                var (m, _) = OpenNew(make, name);
                long before = new FileInfo(Temp(m)).Length;
                byte[] first = Exported(m, 0);
                Harness.OnUI(() => List(m).SelectedIndex = 1);
                Key(m, Keys.Delete);
                Assert.Single(Images(m));
                Assert.Equal(first, Exported(m, 0));
                // Its 64-byte entry, 16x16 pixels and 256-colour palette are gone.
                Assert.Equal(before - 64 - 384 - 1152, new FileInfo(Temp(m)).Length);
            }
        }

        /// <summary>
        /// The test selects nothing: every pixel of image 1 becomes ARGB 0, and image 2 stays as
        /// built.
        /// </summary>
        [Fact]
        public void MakeTransparent_ClearsOnlyTheSelectedImage()
        {
            var (m, _) = OpenNew(x => Dbt(x, 32, 4, 0));
            Harness.Call(m, "MakeTransparentBtn", null, null);
            AssertPixels(Images(m)[0].Imagen, 32, 32, (x, y) => Color.FromArgb(0));
            AssertPixels(Images(m)[1].Imagen, 16, 16, (x, y) => C8(P8(x, y)));
        }

        /// <summary>
        /// Image 2's entry is at 96. Union goes to 44, glow to 45, the number to an int at 36 and
        /// the base image id to byte 47. Base image 1 makes that entry's words at 0, 8, 16, 24, 32,
        /// 48 and 52 equal the first entry's at 32.
        /// </summary>
        [Fact]
        public void EditFields_WriteGlowUnionNumberAndBaseImageIntoTheEntry()
        {
            var (m, _) = OpenNew(x => Dbt(x, 32, 4, 0));
            Harness.OnUI(() => List(m).SelectedIndex = 1);
            var edits = new[] { ("DBT_GlowBox", "7"), ("DBT_UnionBox", "2"), ("DBT_NumberBox", "300"), ("DBT_BaseImageID", "1") };
            // Each change is applied on the UI thread, and the file read next shows it reaches the
            // working copy without a save.
            foreach (var (box, text) in edits) Harness.OnUI(() => Harness.Get<TextBox>(m, box).Text = text);
            byte[] f = File.ReadAllBytes(Temp(m));
            Assert.Equal(new byte[] { 2, 7 }, f.Skip(96 + 44).Take(2));
            Assert.Equal(300, BitConverter.ToInt32(f, 96 + 36));
            Assert.Equal(1, f[96 + 47]);
            foreach (int k in new[] { 0, 8, 16, 24, 32, 48, 52 }) Assert.Equal(BitConverter.ToInt32(f, 32 + k), BitConverter.ToInt32(f, 96 + k));
        }

        [Fact]
        public void SharedPalette_EntryWithoutPixelsUsesThePreviousImage()
        {
            // The pixel-less entry between the images has palette C8(9i), so its row shows image
            // 1's indexes in those colours.
            var (m, _) = OpenNew(x => Dbt(x, 32, 4, 0, Bmp(32, 32, 16, P4, i => C8(i * 9))));
            Assert.Equal("Palette 2", List(m).Items[1].ToString());
            AssertPixels(Images(m)[1].Imagen, 32, 32, (x, y) => C8(P4(x, y) * 9));
        }

        [Fact]
        public void StageLayout_FollowsTheChainOfBlocks()
        {
            var (m, _) = OpenNew(x =>
            {
                // Dropping the first 128 bytes of a table-32 DBT leaves no entry table. After 32
                // cleared bytes come image 1's block at 32, its palette at 672, image 2 at 864 and
                // its palette at 1248. The images must be found from the sizes written 24 bytes
                // before each block; 624 at 8 is the first.
                byte[] table = Dbt(x, 32, 4, 0), f = table.Skip(160 - 32).ToArray();
                Array.Clear(f, 0, 32);
                // The int 24 bytes before a block is its size - 16, 0 before the last palette.
                BitConverter.GetBytes(640 - 16).CopyTo(f, 8);
                // 32 + 640 - 24 = 648 lies in image 1's zero trailer.
                BitConverter.GetBytes(192 - 16).CopyTo(f, 32 + 640 - 24);
                // Image 2 starts at 32 + 832 = 864. The int at 1224, before the last palette, lies
                // in image 2's trailer and stays 0.
                BitConverter.GetBytes(384 - 16).CopyTo(f, 32 + 832 - 24);
                return f;
            });
            AssertBothImages(m);
        }

        [Fact]
        public void ImportMapObj_PatchWritesTheMatrixIntoTheBlocksOfEveryEntry()
        {
            // The count at 0x20 and the table at 0x24 give two entries: 2 blocks at a, 1 at b.
            int a = 0, b = 0;
            var (m, _) = OpenNew(x =>
            {
                // 112 bytes are appended: a 16-byte table at the map's old end, 64 bytes for entry
                // a and 32 for entry b.
                byte[] map = Map(x), f = map.Concat(new byte[16 + 64 + 32]).ToArray();
                a = map.Length + 16; b = a + 64;
                // 2 entries at 0x20 and the table's word pointer at 0x24, then (2, a/4) and (1,
                // b/4) as block-count and word-pointer pairs.
                int[] ints = { 2, map.Length / 4, 2, a / 4, 1, b / 4 }, at = { 0x20, 0x24, map.Length, map.Length + 4, map.Length + 8, map.Length + 12 };
                for (int i = 0; i < ints.Length; i++) BitConverter.GetBytes(ints[i]).CopyTo(f, at[i]);
                return f;
            }, "00_map_main_data.mdl");
            byte[] expected = File.ReadAllBytes(Temp(m));
            string obj = Path.Combine(Harness.TempDir(), "t.obj");
            File.WriteAllText(obj, "# no groups\n");
            Harness.AnswerNextDialog(obj);
            // Answers Yes to the question ImportMapObj asks. The expected bytes then differ from
            // the opened map only by the matrix copies.
            Harness.AnswerNextMessage(DialogResult.Yes);
            Harness.Call(m, "ImportMapObj", null, null);
            // 20 bytes compared as stored. They go 12 bytes into each 32-byte block: a + 12 and a
            // + 44 for a's two blocks, b + 12 for b's one. Nothing else may change.
            byte[] matrix = { 0x60, 0x8C, 0x5B, 0x46, 0x3A, 0x06, 0x61, 0x43, 0xC0, 0xA0, 0xBA, 0x3F, 0x7F, 0xCC, 0xA2, 0x43, 0x00, 0x00, 0x80, 0x3F };
            foreach (int at in new[] { a + 12, a + 44, b + 12 }) matrix.CopyTo(expected, at);
            Assert.Equal(expected, File.ReadAllBytes(Temp(m)));
        }

        [Fact]
        public void ImportMapCollisions_ReadsBackTheMapObjExport()
        {
            // One collision object after the map: header, one plane, three vertices and one line,
            // whose values (Y and Z not 0, as the export negates them) are left out when !values.
            Func<MainCode, byte[]> ColMap(bool values) => x =>
            {
                byte[] map = Map(x);
                // The collision object starts at c. Its header is 64 bytes in, at h, followed by
                // 32 bytes for the plane, 48 for three vertices at a 16-byte stride and 32 for the
                // line.
                int c = map.Length, h = c + 64, planes = h + 32, verts = planes + 32, lines = verts + 48;
                byte[] f = map.Concat(new byte[lines + 32 - c]).ToArray();
                // Writes int arguments as ints and every other argument as a 4-byte float, 4 bytes
                // apart from 'at'.
                void Put(int at, params object[] v) { for (int i = 0; i < v.Length; i++) (v[i] is int n ? BitConverter.GetBytes(n) : BitConverter.GetBytes((float)v[i])).CopyTo(f, at + 4 * i); }
                // At 56 go the count 1 and a word pointer to the object; at c + 4 the object
                // points at its header.
                Put(56, 1, c / 4); Put(c + 4, h / 4);
                // Header: 1, 1, 0, then word pointers to the line, plane and vertex data.
                Put(h, 1, 1, 0, lines / 4, planes / 4, verts / 4);
                if (values)
                {
                    // The plane holds vertex indexes 0, 1 and 2 from planes + 4, then three
                    // floats.
                    Put(planes + 4, 0, 1, 2, 0.5f, 0.25f, -1f);
                    // Vertex i is (i + 1, i + 1.5, -i - 2), so the first is (1, 1.5, -2).
                    for (int i = 0; i < 3; i++) Put(verts + 16 * i, i + 1f, i + 1.5f, -i - 2f);
                    Put(lines, 1f, 2f, 3f, 4f, 5f, 6f);
                }
                return f;
            };
            var (m, path) = OpenNew(ColMap(true), "00_map_main_data.mdl");
            byte[] expected = File.ReadAllBytes(Temp(m));
            // ExportMapObj writes under the Personal special folder, in "OBJ Models" and a folder
            // named after the map's own folder. The finally block deletes it because it lies
            // outside the test's temp folders.
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "OBJ Models", Path.GetFileName(Path.GetDirectoryName(path)));
            try
            {
                Harness.Call(m, "ExportMapObj", null, null);
                // The same map without the values takes them back from the export.
                string blank = Path.Combine(Harness.TempDir(), "00_map_main_data.mdl");
                // The same layout without plane, vertex and line values, under the same file name.
                File.WriteAllBytes(blank, ColMap(false)(m));
                Harness.Open(m, blank);
                Harness.AnswerNextDialog(Path.Combine(dir, Path.GetFileName(dir) + ".obj"));
                Harness.Call(m, "ImportMapCollisions", null, null);
                Assert.Equal("Process Completed!", Harness.Messages.Last());
                // Taking the values back from the export must give exactly the bytes of the map
                // that had them.
                Assert.Equal(expected, File.ReadAllBytes(Temp(m)));
            }
            finally { if (Directory.Exists(dir)) Directory.Delete(dir, true); }
        }

        [Fact]
        public void BadFiles_WrongResolutionAndNoImageAreReported()
        {
            // Byte 208 is rrw of image 1's block at 160. A 12 in place of 16 makes the open refuse
            // the file and load no images.
            var (m, _) = OpenNew(x => { byte[] f = Dbt(x, 32, 4, 0); f[160 + 48] = 12; return f; });
            Assert.Contains("The Image: 1 has a wrong image resolution.\nPlease rebuild your dbt file.", Harness.Messages);
            Assert.Empty(Images(m));
            // 64 zero bytes hold no image at all.
            var (e, _) = OpenNew(x => new byte[64]);
            Assert.Contains("The file doesn't contain any image", Harness.Messages);
        }
    }
}
