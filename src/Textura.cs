using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Packing_Tool
{
    /// <summary>
    /// One image of a DBT as GetImages reads it: the preview, the pixels as one palette index per
    /// byte in BMP (bottom-up) order, and the palette as BMP entries (B,G,R,A) with the PS2 alpha
    /// (0..0x80) kept apart in Alph. PaletteType is 8 for 16 colours, 16 for 256 colours and 0 for
    /// a shading ramp.
    /// </summary>
    public class Textura
    {
        public Bitmap Imagen;
        public int Width;
        public int Height;
        public int PaletteType;
        public int Offset_Image;
        public int Offset_Palette;
        public int PaletteID;
        public int Union;
        public int Glow;
        public int PaletteBaseImageID;
        public byte[] Bytexture;
        public byte[] BytePal;
        public byte[] Alph;
        public string Material = "";
        public bool Translucent;
        public bool Processed;
        private FileManager F = new FileManager();

        /// <summary>
        /// Writes the palette of a BMP (entries at 54, B,G,R) into the file at Offset_Palette+96
        /// as R,G,B,A, the way UpdateImagePalette does: alpha halved unless it is 128, 127 past
        /// the end of the list and 128 with no list. 256 colours and ramps go in the stored order
        /// where entries 8-15 and 16-23 of every 32 trade places. The caller's alpha is left as
        /// it is, because setPaletaColores gets the same array next.
        /// </summary>
        public void UpdatePaletteInFile(string path, byte[] bmp, byte[] alpha)
        {
            int colores = PaletteType == 8 ? 16 : 256;
            byte[] paleta = new byte[colores * 4];
            BytePal = new byte[colores * 4];
            Alph = new byte[colores];
            for (int i = 0; i < colores; i++)
            {
                byte a = 128;
                if (alpha != null)
                    a = i < alpha.Length ? (alpha[i] == 128 ? (byte)128 : (byte)(alpha[i] / 2)) : (byte)127;
                int destino = colores == 256 ? PosicionCSM(i) * 4 : i * 4;
                paleta[destino + 0] = bmp[54 + i * 4 + 2];
                paleta[destino + 1] = bmp[54 + i * 4 + 1];
                paleta[destino + 2] = bmp[54 + i * 4 + 0];
                paleta[destino + 3] = a;
                Array.Copy(bmp, 54 + i * 4, BytePal, i * 4, 3);
                BytePal[i * 4 + 3] = a;
                Alph[i] = a;
            }
            F.UpdateBytesInFile(path, paleta, Offset_Palette + 96);
        }

        /// <summary>
        /// Puts the colours of pal on the preview, with alpha[i] (PNG tRNS, 0..255) or opaque
        /// past the end of the list.
        /// </summary>
        public void setPaletaColores(ColorPalette pal, byte[] alpha)
        {
            ColorPalette nueva = Imagen.Palette;
            for (int i = 0; i < nueva.Entries.Length && i < pal.Entries.Length; i++)
                nueva.Entries[i] = Color.FromArgb(alpha != null && i < alpha.Length ? alpha[i] : 255, pal.Entries[i]);
            Imagen.Palette = nueva;
        }

        /// <summary>
        /// Stored slot of palette entry i in a 256-colour palette: bits 3 and 4 swapped, so the
        /// order is 0-7, 16-23, 8-15, 24-31 in every group of 32. It is its own inverse.
        /// </summary>
        public static int PosicionCSM(int i)
        {
            return (i & ~0x18) | ((i & 0x08) << 1) | ((i & 0x10) >> 1);
        }
    }
}
