using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Packing_Tool.Tests
{
    /// <summary>
    /// PNG import on the texture page (ConvertirPNGtoBMP, through WPF's decoder or, where WPF is
    /// missing, its stand-in in resource/). The .dbt holds image 1, 32x32 with 16 colours, and
    /// image 2, 16x16 with 256 colours, built through the program's own import code as in
    /// TextureTests; the PNGs are written here, one scanline filter per row in turn.
    /// </summary>
    public class PngImportTests
    {
        static int P4(int x, int y) => TextureTests.P4(x, y);
        static int P8(int x, int y) => TextureTests.P8(x, y);
        static Color C4(int i) => Color.FromArgb(255, i * 16, 255 - i * 16, i * 3);
        static Color C8(int i) => TextureTests.C8(i);

        /// <summary>The texture tests' BMP, with alpha 0x80 in the 4th byte unless alpha says otherwise.</summary>
        static byte[] Bmp(int w, int h, int colours, Func<int, int, int> px, Func<int, Color> pal, Func<int, byte> alpha = null) => TextureTests.Bmp(w, h, colours, px, pal, alpha ?? (i => 0x80));

        static byte[] Block(int rrw, int rrh, byte[] payload) => TextureTests.Block(rrw, rrh, payload);

        static byte[] PalBlock(MainCode m, byte[] bmp, bool is256) => TextureTests.PalBlock(m, bmp, is256);

        /// <summary>A .dbt with a 32-byte header, two 64-byte entries and their image and palette blocks.</summary>
        static byte[] Dbt(MainCode m)
        {
            byte[] bmp4 = Bmp(32, 32, 16, P4, C4), bmp8 = Bmp(16, 16, 256, P8, C8);
            var entries = new[]
            {
                (Block(16, 8, (byte[])Harness.Call(m, "ReorderBMP", bmp4.Skip(1078).ToArray(), new byte[512], 32, 32)), PalBlock(m, bmp4, false)),
                (Block(8, 8, (byte[])Harness.Call(m, "TransformToPS2Order", bmp8.Skip(1078).ToArray(), 16, 16)), PalBlock(m, bmp8, true)),
            };
            int pos = 160, tbp = 0, cbp = 0;
            byte[] f = new byte[pos + entries.Sum(e => e.Item1.Length + e.Item2.Length)];
            f[0] = 2;
            BitConverter.GetBytes(8).CopyTo(f, 4);
            for (int i = 0; i < 2; i++)
            {
                var (img, pal) = entries[i];
                int blocks = (img.Length - 128) / 256, clut = pal.Length > 192 ? 4 : 1;
                int[] ints = { pos / 4, (pos + img.Length) / 4, img.Length, pal.Length, blocks, clut, 0, 0, tbp, cbp };
                for (int k = 0; k < ints.Length; k++) BitConverter.GetBytes(ints[k]).CopyTo(f, 32 + 64 * i + 4 * k);
                img.CopyTo(f, pos); pal.CopyTo(f, pos + img.Length);
                pos += img.Length + pal.Length; tbp += blocks; cbp += clut;
            }
            return f;
        }

        /// <summary>
        /// A PNG of colour type 3 (with PLTE, and tRNS when alpha is given) or 2 (RGB, pal gives
        /// each pixel's colour from its value), 8-bit samples or 'depth'-bit indices. Row y uses
        /// scanline filter y % 5.
        /// </summary>
        static byte[] Png(int w, int h, int depth, Func<int, int, int> px, Func<int, Color> pal, int colours, byte[] alpha = null)
        {
            bool rgb = colours == 0;
            int bpp = rgb ? 3 : 1, stride = rgb ? w * 3 : (w * depth + 7) / 8;
            var raw = new MemoryStream();
            byte[] prev = new byte[stride];
            for (int y = 0; y < h; y++)
            {
                byte[] row = new byte[stride];
                for (int x = 0; x < w; x++)
                    if (rgb) { Color c = pal(px(x, y)); row[3 * x] = c.R; row[3 * x + 1] = c.G; row[3 * x + 2] = c.B; }
                    else row[x * depth / 8] |= (byte)(px(x, y) << (8 - depth - x * depth % 8));
                int f = y % 5;
                raw.WriteByte((byte)f);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? row[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0, p = a + b - c;
                    int pred = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? (Math.Abs(p - a) <= Math.Abs(p - b) && Math.Abs(p - a) <= Math.Abs(p - c) ? a : Math.Abs(p - b) <= Math.Abs(p - c) ? b : c) : 0;
                    raw.WriteByte((byte)(row[i] - pred));
                }
                prev = row;
            }
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x9C);
            using (var d = new DeflateStream(z, CompressionMode.Compress, true)) raw.WriteTo(d);
            uint s1 = 1, s2 = 0;
            foreach (byte v in raw.ToArray()) { s1 = (s1 + v) % 65521; s2 = (s2 + s1) % 65521; }
            z.Write(BE((int)(s2 << 16 | s1)), 0, 4);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", BE(w).Concat(BE(h)).Concat(new byte[] { (byte)depth, (byte)(rgb ? 2 : 3), 0, 0, 0 }).ToArray());
            if (!rgb) Chunk(png, "PLTE", Enumerable.Range(0, colours).SelectMany(i => new[] { pal(i).R, pal(i).G, pal(i).B }).ToArray());
            if (alpha != null) Chunk(png, "tRNS", alpha);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BE(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] td = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte v in td)
            {
                crc ^= v;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            s.Write(BE(data.Length), 0, 4); s.Write(td, 0, td.Length); s.Write(BE((int)~crc), 0, 4);
        }

        static (MainCode, string) OpenNew()
        {
            MainCode m = Harness.NewMainCode();
            string path = Path.Combine(Harness.TempDir(), "t.dbt");
            File.WriteAllBytes(path, Dbt(m));
            Harness.Open(m, path);
            return (m, path);
        }

        static string Write(byte[] png, string name = "i.png")
        {
            string path = Path.Combine(Harness.TempDir(), name);
            File.WriteAllBytes(path, png);
            return path;
        }

        static List<Textura> Images(MainCode m) => Harness.Get<List<Textura>>(m, "ImagesDBT");
        static ListBox List(MainCode m) => Harness.Get<ListBox>(m, "ImageList");
        static byte[] Exported(MainCode m, int i) => ((byte[])Harness.Call(m, "GenerateBMP", i)).Skip(54).ToArray();

        static void AssertPixels(Bitmap bm, int w, int h, Func<int, int, Color> expected)
        {
            Assert.Equal(new Size(w, h), Harness.OnUI(() => bm.Size));
            var got = Harness.OnUI(() => Enumerable.Range(0, w * h).Select(i => bm.GetPixel(i % w, i / w).ToArgb()).ToArray());
            Assert.Equal(Enumerable.Range(0, w * h).Select(i => expected(i % w, i / w).ToArgb()), got);
        }

        [Fact]
        public void ReplaceImage_FromIndexed4And8BitPng_ShowsItAndComesBackOutAfterSave()
        {
            var (m, path) = OpenNew();
            // Image 1 gets new pixels and palette, entry 0 transparent (tRNS 0, PS2 alpha 0; the
            // entries past the tRNS list get 127); image 2 new pixels and palette, no tRNS.
            Func<int, int, int> px4 = (x, y) => 15 - P4(x, y), px8 = (x, y) => 255 - P8(x, y);
            Func<int, Color> c4 = i => C8(i * 9), c8 = i => C8(i ^ 0xA5);
            Harness.AnswerNextDialog(Write(Png(32, 32, 4, px4, c4, 16, new byte[] { 0 })));
            Harness.Call(m, "ImportarImagen", null, null);
            AssertPixels(Images(m)[0].Imagen, 32, 32, (x, y) => Color.FromArgb(px4(x, y) == 0 ? 0 : 255, c4(px4(x, y))));
            Harness.OnUI(() => List(m).SelectedIndex = 1);
            Harness.AnswerNextDialog(Write(Png(16, 16, 8, px8, c8, 256)));
            Harness.Call(m, "ImportarImagen", null, null);
            AssertPixels(Images(m)[1].Imagen, 16, 16, (x, y) => c8(px8(x, y)));
            Assert.Equal(new[] { "File Loaded Successfully" }, Harness.Messages);
            Harness.Call(m, "QuickSaveFile", null, null);
            Harness.Open(m, path);
            Assert.Equal(Bmp(32, 32, 16, px4, c4, i => (byte)(i == 0 ? 0 : 127)).Skip(54), Exported(m, 0));
            Assert.Equal(Bmp(16, 16, 256, px8, c8).Skip(54), Exported(m, 1));
        }

        [Fact]
        public void AddNewImage_FromIndexedPng_ComesBackOutAfterSave()
        {
            var (m, path) = OpenNew();
            // A palette shorter than the bit depth allows: the missing entries come out black.
            Func<int, int, int> px = (x, y) => (x ^ y) % 10;
            Harness.OnUI(() => List(m).SelectedIndex = 1);
            Harness.AnswerNextDialog(Write(Png(64, 64, 4, px, C4, 10)));
            Harness.Call(m, "ImportarNuevaImagen", null, null);
            Harness.Call(m, "QuickSaveFile", null, null);
            Harness.Open(m, path);
            Assert.Equal(3, Images(m).Count);
            Assert.Equal(Bmp(64, 64, 16, px, i => i < 10 ? C4(i) : Color.Black).Skip(54), Exported(m, 2));
            Assert.Equal(Bmp(16, 16, 256, P8, C8).Skip(54), Exported(m, 1));
        }

        [Fact]
        public void ImportPng_NotIndexedOr1Bit_IsRefusedAsNotIndexed()
        {
            var (m, _) = OpenNew();
            string temp = Harness.Get<string>(m, "OpenedTempFile");
            byte[] before = File.ReadAllBytes(temp);
            Harness.AnswerNextDialog(Write(Png(32, 32, 8, P4, C4, 0)));
            Harness.Call(m, "ImportarImagen", null, null);
            Harness.AnswerNextDialog(Write(Png(32, 32, 1, (x, y) => (x + y) & 1, C4, 2)));
            Harness.Call(m, "ImportarNuevaImagen", null, null);
            Assert.Equal(Enumerable.Repeat("This Image is not indexed correctly,\nPlease Use PNGOo to index it.", 2), Harness.Messages.Skip(1));
            Assert.Equal(before, File.ReadAllBytes(temp));
        }
    
        [Fact]
        public void CreateDbt_FromAFolderOfPngs_HoldsThemInNameOrder()
        {
            MainCode m = Harness.NewMainCode();
            string dir = Harness.TempDir();
            Func<int, int, int> px = (x, y) => (x ^ y) & 15;
            File.WriteAllBytes(Path.Combine(dir, "Image_10.png"), Png(16, 16, 8, P8, C8, 256));
            File.WriteAllBytes(Path.Combine(dir, "Image_2.png"), Png(32, 32, 4, px, C4, 16));
            Harness.AnswerNextDialog(dir);
            Harness.Call(m, "DBTCreate", null, null);
            Assert.Equal(new[] { "DBT Created Succesfully" }, Harness.Messages);
            Harness.Open(m, Path.Combine(dir, "Result.DBT"));
            Assert.Equal(2, Images(m).Count);
            Assert.Equal(Bmp(32, 32, 16, px, C4).Skip(54), Exported(m, 0));
            Assert.Equal(Bmp(16, 16, 256, P8, C8).Skip(54), Exported(m, 1));
        }
    }
}
