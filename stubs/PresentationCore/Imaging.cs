// Stand-in for the imaging classes of WPF's PresentationCore, used only where the real assembly is
// missing (Mono has no WPF): Program.MyHandler loads it from resource/PresentationCore.dll when the
// runtime can't find PresentationCore. On Windows the real assembly is found first and this one is
// never loaded. It holds only what ConvertirPNGtoBMP calls: a PNG decoder and a BMP encoder for the
// first frame. An indexed PNG becomes a BMP with the same palette, at 1, 4 (from 2 or 4) or 8 bits
// per pixel; any other PNG becomes a 32-bit BMP.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions
    {
        PreservePixelFormat = 1
    }

    public enum BitmapCacheOption
    {
        Default = 0
    }

    /// <summary>
    /// One decoded image: palette indices (one per byte) with the palette as R,G,B triples, or
    /// B,G,R,A pixels when Palette is null. Rows run top to bottom.
    /// </summary>
    public class BitmapFrame
    {
        internal int Width, Height, BitDepth;
        internal byte[] Palette;
        internal byte[] Pixels;
    }

    public abstract class BitmapDecoder
    {
        internal List<BitmapFrame> frames = new List<BitmapFrame>();

        public virtual ReadOnlyCollection<BitmapFrame> Frames
        {
            get { return frames.AsReadOnly(); }
        }
    }

    public sealed class PngBitmapDecoder : BitmapDecoder
    {
        static readonly int[,] Adam7 = { { 0, 0, 8, 8 }, { 4, 0, 8, 8 }, { 0, 4, 4, 8 }, { 2, 0, 4, 4 }, { 0, 2, 2, 4 }, { 1, 0, 2, 2 }, { 0, 1, 1, 2 } };
        static readonly int[,] Simple = { { 0, 0, 1, 1 } };

        public PngBitmapDecoder(Uri bitmapUri, BitmapCreateOptions createOptions, BitmapCacheOption cacheOption)
        {
            byte[] png = File.ReadAllBytes(bitmapUri.LocalPath);
            if (png.Length < 8 || png[0] != 0x89 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G')
                throw new NotSupportedException("Not a PNG file");
            int width = 0, height = 0, depth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, trns = null;
            MemoryStream idat = new MemoryStream();
            for (int pos = 8; pos + 8 <= png.Length; )
            {
                int length = BigEndian(png, pos);
                string type = System.Text.Encoding.ASCII.GetString(png, pos + 4, 4);
                int data = pos + 8;
                if (type == "IHDR")
                {
                    width = BigEndian(png, data);
                    height = BigEndian(png, data + 4);
                    depth = png[data + 8];
                    colorType = png[data + 9];
                    interlace = png[data + 12];
                }
                else if (type == "PLTE") { palette = new byte[length]; Array.Copy(png, data, palette, 0, length); }
                else if (type == "tRNS") { trns = new byte[length]; Array.Copy(png, data, trns, 0, length); }
                else if (type == "IDAT") idat.Write(png, data, length);
                else if (type == "IEND") break;
                pos = data + length + 4;
            }

            // The zlib stream: a 2-byte header, then raw deflate (the Adler-32 at the end is not read).
            int channels = colorType == 0 || colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 2 ? 3 : 4;
            int bitsPerPixel = channels * depth;
            int filterStep = Math.Max(1, bitsPerPixel / 8);
            MemoryStream raw = new MemoryStream();
            idat.Position = 2;
            using (DeflateStream inflate = new DeflateStream(idat, CompressionMode.Decompress))
                inflate.CopyTo(raw);
            byte[] filtered = raw.ToArray();

            BitmapFrame frame = new BitmapFrame { Width = width, Height = height, BitDepth = depth };
            frame.Palette = colorType == 3 ? palette : null;
            frame.Pixels = new byte[width * height * (colorType == 3 ? 1 : 4)];
            int[,] passes = interlace == 1 ? Adam7 : Simple;
            int offset = 0;
            for (int p = 0; p < passes.GetLength(0); p++)
            {
                int x0 = passes[p, 0], y0 = passes[p, 1], dx = passes[p, 2], dy = passes[p, 3];
                int passWidth = (width - x0 + dx - 1) / dx, passHeight = (height - y0 + dy - 1) / dy;
                if (passWidth <= 0 || passHeight <= 0) continue;
                int stride = (passWidth * bitsPerPixel + 7) / 8;
                byte[] previous = new byte[stride], row = new byte[stride];
                for (int y = 0; y < passHeight; y++)
                {
                    int filter = filtered[offset];
                    Array.Copy(filtered, offset + 1, row, 0, stride);
                    offset += stride + 1;
                    Unfilter(filter, row, previous, filterStep);
                    for (int x = 0; x < passWidth; x++)
                        PutPixel(frame, colorType, depth, channels, trns, row, x, x0 + x * dx, y0 + (y * dy));
                    byte[] swap = previous; previous = row; row = swap;
                }
            }
            frames.Add(frame);
        }

        static int BigEndian(byte[] b, int i)
        {
            return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
        }

        /// <summary>The five PNG filters: none, sub, up, average and Paeth.</summary>
        static void Unfilter(int filter, byte[] row, byte[] previous, int step)
        {
            for (int i = 0; i < row.Length; i++)
            {
                int a = i >= step ? row[i - step] : 0, b = previous[i], c = i >= step ? previous[i - step] : 0;
                int add = 0;
                switch (filter)
                {
                    case 1: add = a; break;
                    case 2: add = b; break;
                    case 3: add = (a + b) / 2; break;
                    case 4:
                        int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                        add = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                        break;
                }
                row[i] = (byte)(row[i] + add);
            }
        }

        /// <summary>Sample n of a row, at 1, 2, 4, 8 or 16 bits (most significant bits first).</summary>
        static int Sample(byte[] row, int n, int depth)
        {
            if (depth == 16) return (row[n * 2] << 8) | row[n * 2 + 1];
            if (depth == 8) return row[n];
            int bit = n * depth;
            return (row[bit / 8] >> (8 - depth - bit % 8)) & ((1 << depth) - 1);
        }

        static void PutPixel(BitmapFrame frame, int colorType, int depth, int channels, byte[] trns, byte[] row, int x, int destX, int destY)
        {
            int dest = destY * frame.Width + destX;
            if (colorType == 3) { frame.Pixels[dest] = (byte)Sample(row, x, depth); return; }
            int max = (1 << depth) - 1;
            int[] s = new int[4];
            for (int k = 0; k < channels; k++) s[k] = Sample(row, x * channels + k, depth);
            int r, g, b, a;
            if (channels <= 2) { r = g = b = s[0]; a = channels == 2 ? s[1] : max; }
            else { r = s[0]; g = s[1]; b = s[2]; a = channels == 4 ? s[3] : max; }
            // tRNS of a grey or RGB image names one colour (raw sample values) that is transparent.
            if (trns != null && (colorType == 0 ? trns.Length >= 2 && s[0] == ((trns[0] << 8) | trns[1])
                : colorType == 2 && trns.Length >= 6 && r == ((trns[0] << 8) | trns[1]) && g == ((trns[2] << 8) | trns[3]) && b == ((trns[4] << 8) | trns[5])))
                a = 0;
            frame.Pixels[dest * 4 + 0] = (byte)(b * 255 / max);
            frame.Pixels[dest * 4 + 1] = (byte)(g * 255 / max);
            frame.Pixels[dest * 4 + 2] = (byte)(r * 255 / max);
            frame.Pixels[dest * 4 + 3] = (byte)(a * 255 / max);
        }
    }

    public abstract class BitmapEncoder
    {
        List<BitmapFrame> frames = new List<BitmapFrame>();

        public virtual IList<BitmapFrame> Frames
        {
            get { return frames; }
        }

        public abstract void Save(Stream stream);
    }

    public sealed class BmpBitmapEncoder : BitmapEncoder
    {
        /// <summary>
        /// Writes the first frame as a bottom-up BMP (BITMAPINFOHEADER, no compression), rows
        /// padded to 4 bytes.
        /// </summary>
        public override void Save(Stream stream)
        {
            BitmapFrame frame = Frames[0];
            int bpp = frame.Palette == null ? 32 : frame.BitDepth == 8 ? 8 : frame.BitDepth == 1 ? 1 : 4;
            int colours = frame.Palette == null ? 0 : frame.Palette.Length / 3;
            int stride = (frame.Width * bpp + 31) / 32 * 4;
            int dataOffset = 14 + 40 + colours * 4;
            BinaryWriter w = new BinaryWriter(stream);
            w.Write((byte)'B'); w.Write((byte)'M');
            w.Write(dataOffset + stride * frame.Height);
            w.Write(0);
            w.Write(dataOffset);
            w.Write(40);
            w.Write(frame.Width);
            w.Write(frame.Height);
            w.Write((short)1);
            w.Write((short)bpp);
            w.Write(0);
            w.Write(stride * frame.Height);
            w.Write(0); w.Write(0);
            w.Write(colours);
            w.Write(colours);
            for (int i = 0; i < colours; i++)
            {
                w.Write(frame.Palette[i * 3 + 2]); w.Write(frame.Palette[i * 3 + 1]); w.Write(frame.Palette[i * 3]); w.Write((byte)0);
            }
            byte[] row = new byte[stride];
            for (int y = frame.Height - 1; y >= 0; y--)
            {
                Array.Clear(row, 0, stride);
                if (bpp == 32)
                    Array.Copy(frame.Pixels, y * frame.Width * 4, row, 0, frame.Width * 4);
                else
                    for (int x = 0; x < frame.Width; x++)
                    {
                        int bit = x * bpp;
                        row[bit / 8] |= (byte)(frame.Pixels[y * frame.Width + x] << (8 - bpp - bit % 8));
                    }
                w.Write(row);
            }
            w.Flush();
        }
    }
}
