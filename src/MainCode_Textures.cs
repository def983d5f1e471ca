using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        #region DBT READING
        /// <summary>
        /// Reads one DBT entry into ImagesDBT and ImageList. offset is the image block (96-byte
        /// header, pixels, 32-byte trailer) and pointer2 its palette block; a zero pointer2 is a
        /// shading ramp, whose 256 colours sit in the block at offset. The block headers hold the
        /// upload rectangle at +48/+52 (width/2, height/4 at 4 bits or height/2 at 8 bits), and
        /// the palette header's +48 (8 or 16) gives the palette type. Returns true for a ramp.
        /// </summary>
        bool GetImages(byte[] file, int offset, int pointer2, bool shared)
        {
            Textura Imagen = new Textura();
            bool sombra = pointer2 == 0;
            Imagen.Offset_Image = offset;
            Imagen.Offset_Palette = sombra ? offset : pointer2;
            if (sombra)
            {
                // The ramp is shown as a 16x16 image of its 256 colours.
                Imagen.Width = 16;
                Imagen.Height = 16;
                Imagen.Bytexture = new byte[256];
                for (int i = 0; i < 256; i++)
                    Imagen.Bytexture[(15 - i / 16) * 16 + i % 16] = (byte)i;
            }
            else
            {
                Imagen.PaletteType = C.GetIntFrom4Bytes(pointer2 + 48, file);
                if (Imagen.PaletteType != 8 && Imagen.PaletteType != 16)
                    throw new Exception("Invalid Palette");
                Imagen.Width = C.GetIntFrom4Bytes(offset + 48, file) * 2;
                Imagen.Height = C.GetIntFrom4Bytes(offset + 52, file) * (Imagen.PaletteType == 8 ? 4 : 2);
                if (Imagen.Width < 16 || Imagen.Height < 16 || Imagen.Width > 1024 || Imagen.Height > 1024 ||
                    (Imagen.Width & (Imagen.Width - 1)) != 0 || (Imagen.Height & (Imagen.Height - 1)) != 0)
                    throw new Exception("Invalid Texture Resolution");
                if (Imagen.PaletteType == 8)
                    Imagen.Bytexture = DesordenarTextura4(file, offset + 96, Imagen.Width, Imagen.Height);
                else
                    Imagen.Bytexture = DesordenarTextura8(file, offset + 96, Imagen.Width, Imagen.Height);
            }

            // Palette: R,G,B,A in the file, B,G,R,A in BytePal; 256 colours are stored swapped.
            int colores = Imagen.PaletteType == 8 ? 16 : 256;
            Imagen.BytePal = new byte[colores * 4];
            Imagen.Alph = new byte[colores];
            for (int i = 0; i < colores; i++)
            {
                int origen = Imagen.Offset_Palette + 96 + (colores == 256 ? Textura.PosicionCSM(i) : i) * 4;
                Imagen.BytePal[i * 4 + 0] = file[origen + 2];
                Imagen.BytePal[i * 4 + 1] = file[origen + 1];
                Imagen.BytePal[i * 4 + 2] = file[origen + 0];
                Imagen.BytePal[i * 4 + 3] = file[origen + 3];
                Imagen.Alph[i] = file[origen + 3];
            }
            Imagen.Imagen = CrearImagen(Imagen);

            ImagesDBT.Add(Imagen);
            if (sombra)
                ImageList.Items.Add("Shading " + (++contSombra));
            else if (shared)
                ImageList.Items.Add("Palette " + ImagesDBT.Count);
            else
                ImageList.Items.Add("Image " + ImagesDBT.Count);
            return sombra;
        }

        /// <summary>
        /// Fills the header fields of ImagesDBT[index] from its 64-byte entry, which starts 4
        /// bytes before pointer1. The ID is the 8 bytes at +32 (the image and palette positions),
        /// the bytes meshes name their texture by.
        /// </summary>
        void SetParameters(byte[] file, int pointer1, int index, bool shadows)
        {
            int entrada = pointer1 - 4;
            byte[] ID = new byte[8];
            Array.Copy(file, entrada + 32, ID, 0, 8);
            ImagesDBT[index].Material = C.ByteToHex(ID);
            ImagesDBT[index].PaletteID = C.GetIntFrom4Bytes(entrada + 36, file);
            ImagesDBT[index].Union = file[entrada + 44];
            ImagesDBT[index].Glow = file[entrada + 45];
            ImagesDBT[index].PaletteBaseImageID = file[entrada + 47];
        }

        /// <summary>
        /// Builds the preview: 4 bits per pixel for 16 colours, else 8, with the PS2 alpha
        /// (0..0x80) doubled to 0..255.
        /// </summary>
        Bitmap CrearImagen(Textura Imagen)
        {
            int w = Imagen.Width, h = Imagen.Height;
            PixelFormat formato = Imagen.PaletteType == 8 ? PixelFormat.Format4bppIndexed : PixelFormat.Format8bppIndexed;
            Bitmap bm = new Bitmap(w, h, formato);
            ColorPalette pal = bm.Palette;
            for (int i = 0; i < Imagen.Alph.Length && i < pal.Entries.Length; i++)
                pal.Entries[i] = Color.FromArgb(Math.Min(255, Imagen.Alph[i] * 2), Imagen.BytePal[i * 4 + 2], Imagen.BytePal[i * 4 + 1], Imagen.BytePal[i * 4]);
            bm.Palette = pal;
            BitmapData datos = bm.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, formato);
            byte[] filas = new byte[datos.Stride * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    byte indice = Imagen.Bytexture[(h - 1 - y) * w + x];
                    if (formato == PixelFormat.Format4bppIndexed)
                        filas[y * datos.Stride + x / 2] |= (byte)((x & 1) == 0 ? indice << 4 : indice);
                    else
                        filas[y * datos.Stride + x] = indice;
                }
            Marshal.Copy(filas, 0, datos.Scan0, filas.Length);
            bm.UnlockBits(datos);
            return bm;
        }

        /// <summary>
        /// 8 bits: the inverse of TransformToPS2Order. Returns one index per pixel, bottom-up.
        /// </summary>
        byte[] DesordenarTextura8(byte[] file, int inicio, int w, int h)
        {
            byte[] salida = new byte[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int bloque = (y & ~15) * w + (x & ~15) * 2;
                    int cambio = (((y + 2) >> 2) & 1) * 4;
                    int filaY = (((y & ~3) >> 1) + (y & 1)) & 7;
                    int indice = bloque + filaY * w * 2 + ((x + cambio) & 7) * 4 + ((y >> 1) & 1) + ((x >> 2) & 2);
                    salida[(h - 1 - y) * w + x] = file[inicio + indice];
                }
            return salida;
        }

        /// <summary>
        /// 4 bits, as the GS places them: the data is uploaded as a 32-bit rectangle w/2 x h/4
        /// with buffer width max(1, w/128) and read back as 4-bit texels with twice that width.
        /// Nibble j of a 32-bit word is byte j/2, low nibble first. Sizes that rectangle does not
        /// cover are refused. Returns one index per pixel, bottom-up.
        /// </summary>
        byte[] DesordenarTextura4(byte[] file, int inicio, int w, int h)
        {
            int dbw = Math.Max(1, w / 128), rrw = w / 2, rrh = h / 4;
            int[] palabras = new int[((rrw - 1) / 64 + ((rrh - 1) / 32) * dbw + 1) * 2048];
            for (int i = 0; i < palabras.Length; i++) palabras[i] = -1;
            for (int fila = 0; fila < rrh; fila++)
                for (int col = 0; col < rrw; col++)
                    palabras[Direccion32(col, fila, dbw)] = fila * rrw + col;
            byte[] salida = new byte[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int nib = Direccion4(x, y, dbw * 2);
                    if ((nib >> 3) >= palabras.Length || palabras[nib >> 3] < 0)
                        throw new Exception("Invalid Texture Resolution");
                    nib = palabras[nib >> 3] * 8 + (nib & 7);
                    byte par = file[inicio + nib / 2];
                    salida[(h - 1 - y) * w + x] = (byte)((nib & 1) == 0 ? par & 0xF : par >> 4);
                }
            return salida;
        }

        // GS local memory tables (PSMCT32 and PSMT4 block and column layouts).
        static readonly int[,] Bloques32 = {
            { 0, 1, 4, 5, 16, 17, 20, 21 }, { 2, 3, 6, 7, 18, 19, 22, 23 },
            { 8, 9, 12, 13, 24, 25, 28, 29 }, { 10, 11, 14, 15, 26, 27, 30, 31 } };
        static readonly int[,] Columnas32 = {
            { 0, 1, 4, 5, 8, 9, 12, 13 }, { 2, 3, 6, 7, 10, 11, 14, 15 },
            { 16, 17, 20, 21, 24, 25, 28, 29 }, { 18, 19, 22, 23, 26, 27, 30, 31 },
            { 32, 33, 36, 37, 40, 41, 44, 45 }, { 34, 35, 38, 39, 42, 43, 46, 47 },
            { 48, 49, 52, 53, 56, 57, 60, 61 }, { 50, 51, 54, 55, 58, 59, 62, 63 } };
        static readonly int[,] Bloques4 = {
            { 0, 2, 8, 10 }, { 1, 3, 9, 11 }, { 4, 6, 12, 14 }, { 5, 7, 13, 15 },
            { 16, 18, 24, 26 }, { 17, 19, 25, 27 }, { 20, 22, 28, 30 }, { 21, 23, 29, 31 } };
        // Rows 8-15 of a 4-bit column block are rows 0-7 plus 256.
        static readonly int[,] Columnas4 = {
            { 0, 8, 32, 40, 64, 72, 96, 104, 2, 10, 34, 42, 66, 74, 98, 106, 4, 12, 36, 44, 68, 76, 100, 108, 6, 14, 38, 46, 70, 78, 102, 110 },
            { 16, 24, 48, 56, 80, 88, 112, 120, 18, 26, 50, 58, 82, 90, 114, 122, 20, 28, 52, 60, 84, 92, 116, 124, 22, 30, 54, 62, 86, 94, 118, 126 },
            { 65, 73, 97, 105, 1, 9, 33, 41, 67, 75, 99, 107, 3, 11, 35, 43, 69, 77, 101, 109, 5, 13, 37, 45, 71, 79, 103, 111, 7, 15, 39, 47 },
            { 81, 89, 113, 121, 17, 25, 49, 57, 83, 91, 115, 123, 19, 27, 51, 59, 85, 93, 117, 125, 21, 29, 53, 61, 87, 95, 119, 127, 23, 31, 55, 63 },
            { 192, 200, 224, 232, 128, 136, 160, 168, 194, 202, 226, 234, 130, 138, 162, 170, 196, 204, 228, 236, 132, 140, 164, 172, 198, 206, 230, 238, 134, 142, 166, 174 },
            { 208, 216, 240, 248, 144, 152, 176, 184, 210, 218, 242, 250, 146, 154, 178, 186, 212, 220, 244, 252, 148, 156, 180, 188, 214, 222, 246, 254, 150, 158, 182, 190 },
            { 129, 137, 161, 169, 193, 201, 225, 233, 131, 139, 163, 171, 195, 203, 227, 235, 133, 141, 165, 173, 197, 205, 229, 237, 135, 143, 167, 175, 199, 207, 231, 239 },
            { 145, 153, 177, 185, 209, 217, 241, 249, 147, 155, 179, 187, 211, 219, 243, 251, 149, 157, 181, 189, 213, 221, 245, 253, 151, 159, 183, 191, 215, 223, 247, 255 } };

        // Word address of a 32-bit pixel; bw in units of 64 pixels.
        static int Direccion32(int x, int y, int bw)
        {
            int pagina = x / 64 + (y / 32) * bw;
            return pagina * 2048 + Bloques32[(y % 32) / 8, (x % 64) / 8] * 64 + Columnas32[y % 8, x % 8];
        }

        // Nibble address of a 4-bit texel; bw in units of 64 pixels.
        static int Direccion4(int x, int y, int bw)
        {
            int pagina = x / 128 + (y / 128) * (bw / 2);
            return (pagina * 8192 + Bloques4[(y % 128) / 16, (x % 128) / 32] * 256) * 2 + Columnas4[y % 8, x % 32] + (y % 16) / 8 * 256;
        }
        #endregion

        /// <summary>
        /// Unpacks 4-bit BMP pixels to one index per byte, left pixel (high nibble) first: the
        /// inverse of ConvertirTextura0XToX, which packs the other way round for the PS2.
        /// </summary>
        byte[] DescomprimirTextura_0X(byte[] file)
        {
            byte[] salida = new byte[file.Length * 2];
            for (int i = 0; i < file.Length; i++)
            {
                salida[i * 2] = (byte)(file[i] >> 4);
                salida[i * 2 + 1] = (byte)(file[i] & 0xF);
            }
            return salida;
        }

        /// <summary>
        /// Reads a BMP file held in memory into a Bitmap of the same pixel format and palette. The
        /// pixels are copied out, so the result does not need the stream.
        /// </summary>
        Bitmap ByteToImage(byte[] bmp)
        {
            using (MemoryStream ms = new MemoryStream(bmp))
            using (Bitmap leido = new Bitmap(ms))
            {
                Rectangle area = new Rectangle(0, 0, leido.Width, leido.Height);
                Bitmap copia = new Bitmap(leido.Width, leido.Height, leido.PixelFormat);
                if ((leido.PixelFormat & PixelFormat.Indexed) != 0)
                    copia.Palette = leido.Palette;
                BitmapData origen = leido.LockBits(area, ImageLockMode.ReadOnly, leido.PixelFormat);
                BitmapData destino = copia.LockBits(area, ImageLockMode.WriteOnly, leido.PixelFormat);
                byte[] fila = new byte[Math.Abs(origen.Stride)];
                for (int y = 0; y < leido.Height; y++)
                {
                    Marshal.Copy(origen.Scan0 + y * origen.Stride, fila, 0, fila.Length);
                    Marshal.Copy(fila, 0, destino.Scan0 + y * destino.Stride, fila.Length);
                }
                leido.UnlockBits(origen);
                copia.UnlockBits(destino);
                return copia;
            }
        }
    }
}
