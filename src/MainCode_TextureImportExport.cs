/*
 * Moves textures between indexed PNG or BMP files and the pixel layouts kept for the open texture
 * file, and runs the view, export and import handlers of the texture tab. ImageList.SelectedIndex
 * is the shared cursor: display, single export and single import act on it, and batch import sets
 * it from each file name first. Exports use names like "Image 3 64x64x4" that batch import parses
 * back. PNG imports go through ConvertirPNGtoBMP, which rebuilds a BMP, reorders its pixels and
 * writes them to OpenedTempFile or rebuilds the entry. The Ordenar methods and TransformToPS2Order
 * only rearrange bytes into new same-length arrays.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Linq;


namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        /* Funcion para ordenar la textura por bloques de 32x32
         
         */
        public byte[] Ordenar32x32(int altura, int anchura, byte[] file)
        {
            byte[] DATOS = new byte[file.Length];
            int index = 0, ImgIndex = 0, I = 0, ImgIndex2 = 0;
            // Each a pass starts 32 bytes after the previous one (through I), filling the next
            // 32-byte slot of the altura * 2 stride that b steps through.
            for(int a = 0;a < altura / 16;a++){
                for(int b = 0;b < altura / 4;b++){
                    for(int c = 0;c < anchura / 32;c++)
                    {
                        for (int d = 0; d < 32; d++)
                        {
                            DATOS[ImgIndex + d] = file[index + d];
                        }
                        // Consecutive runs inside one b row land anchura * 16 bytes apart in the
                        // output.
                        ImgIndex += anchura * 16;
                        index += 32;
                    }
                    // ImgIndex2 holds the start of the current b row, so the next row begins
                    // altura * 2 bytes after the previous row start, not where the last run ended.
                    ImgIndex2 += altura * 2;
                    ImgIndex = ImgIndex2;
                }
                I += 32;
                ImgIndex2 = I;
                ImgIndex = I;
            }

            return DATOS;
                
        }

        /// <summary>
        /// Same walk as Ordenar32x32 except that the b loop runs altura / 8 times. For altura =
        /// anchura = 64 the loops run 4 x 8 x 2 times and move 2048 bytes, with runs starting at 32
        /// * a + 128 * b + 1024 * c up to 2016, so the whole 2048-byte output is covered.
        /// </summary>
        public byte[] Ordenar64x64(int altura, int anchura, byte[] file)
        {
            byte[] DATOS = new byte[file.Length];
            int index = 0, ImgIndex = 0, I = 0, ImgIndex2 = 0;
            for(int a = 0;a < altura / 16;a++){
                for(int b = 0;b < altura / 8;b++){
                    for(int c = 0;c < anchura / 32;c++)
                    {
                        for (int d = 0; d < 32; d++)
                        {
                            DATOS[ImgIndex + d] = file[index + d];
                        }
                        ImgIndex += anchura * 16;
                        index += 32;
                    }
                    ImgIndex2 += altura * 2;
                    ImgIndex = ImgIndex2;
                }
                I += 32;
                ImgIndex2 = I;
                ImgIndex = I;
            }

            return DATOS;
        }

        /// <summary>
        /// Same walk with the b loop at altura / 16. For a 128 x 128 input the loops run 8 x 8 x 4
        /// times and move 8192 bytes, with runs starting at 32 * a + 256 * b + 2048 * c up to 8160.
        /// </summary>
        public byte[] Ordenar128x128(int altura, int anchura, byte[] file)
        {
            byte[] DATOS = new byte[file.Length];
            int index = 0, ImgIndex = 0, I = 0, ImgIndex2 = 0;
            for (int a = 0; a < altura / 16; a++)
            {
                for (int b = 0; b < altura / 16; b++)
                {
                    for (int c = 0; c < anchura / 32; c++)
                    {
                        for (int d = 0; d < 32; d++)
                        {
                            DATOS[ImgIndex + d] = file[index + d];
                        }
                        ImgIndex += anchura * 16;
                        index += 32;
                    }
                    ImgIndex2 += altura * 2;
                    ImgIndex = ImgIndex2;
                }
                I += 32;
                ImgIndex2 = I;
                ImgIndex = I;
            }

            return DATOS;
        }
        /// <summary>
        /// Runs the 128 x 128 walk twice: the first pass fills the output from the start of file,
        /// and the second repeats the same pattern shifted by 8192 while index carries on where the
        /// first pass stopped.
        /// </summary>
        public byte[] Ordenar128x256(int altura, int anchura, byte[] file)
        {
            byte[] DATOS = new byte[file.Length];
            int index = 0, ImgIndex = 0, I = 0, ImgIndex2 = 0;
            for (int a = 0; a < altura / 16; a++)
            {
                for (int b = 0; b < altura / 16; b++)
                {
                    for (int c = 0; c < anchura / 32; c++)
                    {
                        for (int d = 0; d < 32; d++)
                        {
                            DATOS[ImgIndex + d] = file[index + d];
                        }
                        ImgIndex += anchura * 16;
                        index += 32;
                    }
                    ImgIndex2 += altura * 2;
                    ImgIndex = ImgIndex2;
                }
                I += 32;
                ImgIndex2 = I;
                ImgIndex = I;
            }

            // The fixed 8192 base equals the bytes the first pass writes when altura and anchura
            // are both 128; the input then needs 16384 bytes for the second pass.
            ImgIndex = 8192;
            ImgIndex2 = 8192;
            I = 8192;
            for (int a = 0; a < altura / 16; a++)
            {
                for (int b = 0; b < altura / 16; b++)
                {
                    for (int c = 0; c < anchura / 32; c++)
                    {
                        for (int d = 0; d < 32; d++)
                        {
                            DATOS[ImgIndex + d] = file[index + d];
                        }
                        ImgIndex += anchura * 16;
                        index += 32;
                    }
                    ImgIndex2 += altura * 2;
                    ImgIndex = ImgIndex2;
                }
                I += 32;
                ImgIndex2 = I;
                ImgIndex = I;
            }

            return DATOS;
        }


        /// <summary>
        /// Reorders one-byte-per-pixel data, stored bottom-up as in BMP pixel data, into an
        /// interleaved layout of the same length. Each group of 8 image rows fills 8 * anchura
        /// output bytes as two 4 * anchura blocks, and in each block two rows take the even byte
        /// slots and two the odd slots. Every byte is covered only when anchura is a multiple of
        /// 16, altura a multiple of 8 and file.Length is anchura * altura.
        /// </summary>
        public byte[] TransformToPS2Order(byte[] file, int anchura, int altura)
        {

            byte[] orderedfile = new byte[file.Length];
            // num is the output cursor and num2 the input cursor; num2 starts at the last
            // anchura-byte row, which is the top image row in bottom-up data.
            int W2 = anchura * 2, num = 0, num2 = (orderedfile.Length - anchura);

            // Runs altura / 8 times, and each pass reads eight source rows: two in each of the
            // four regions below.
            for (int j = 0; j < (anchura * altura / (anchura * 4 * 2)); j++)
            {
                #region Orden en Bloque superior
                for (int i = 0; i < (anchura / 16); i++)
                {
                    for (int k = 0; k < 8; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    // Traced from num = 0: the first eight bytes go to 0, 4, ..., 28 and num
                    // reaches 32; subtracting 30 moves to 2 so the next eight fill 2, 6, ..., 30,
                    // and subtracting 2 then leaves num at 32, the next 32-byte group.
                    num -= 30;
                    for (int k = 0; k < 8; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 2;
                }
                // Reading a row moves num2 forward by anchura, so subtracting 2 * anchura lands on
                // the start of the row before it in the file, which is the next row down in the
                // image.
                num2 -= W2;
                for (int i = 0; i < (anchura / 16); i++)
                {
                    for (int k = 0; k < 8; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 30;
                    for (int k = 0; k < 8; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 2;
                }
                #endregion
                num2 -= W2;
                // After two rows num sits at 4 * anchura; this pulls it back to 17, so the next
                // two rows fill the odd slots of the block whose even slots were just written.
                num -= W2 * 2 - 17;
                #region Orden en Medio
                for (int i = 0; i < (anchura / 16); i++)
                {
                    // From num = 17 one iteration sends its sixteen bytes to 17..29, 1..13, 19..31
                    // and 3..15 in steps of 4, so each four-byte run lands in the other 16-byte
                    // half of its 32-byte group, and num ends at 49, one group further on.
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 32;
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num = num + 2;
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 32;
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num = num + 30;
                }
                num2 -= W2;
                for (int i = 0; i < (anchura / 16); i++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 32;
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num = num + 2;
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 32;
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num = num + 30;
                }
                #endregion
                num2 -= W2;
                // num is now 4 * anchura + 17; stepping back one byte starts the second block at 4
                // * anchura + 16, on even slots.
                num--;
                #region Orden en Bloque Inferior
                // From base B = 4 * anchura the runs go to B+16..28, B+0..12, B+18..30 and
                // B+2..14: the same half swap as the middle rows, but on even slots.
                for (int i = 0; i < (anchura / 16); i++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 32;
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    //Salto de 2 casillas
                    num = num + 2;
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 32;
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num = num + 30;
                }
                num2 -= W2;
                for (int i = 0; i < (anchura / 16); i++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 32;
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    //Salto de 2 casillas
                    num = num + 2;
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 32;
                    for (int k = 0; k < 4; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num = num + 30;
                }
                #endregion
                // num has reached 8 * anchura + 16; subtracting 4 * anchura + 15 gives 4 * anchura
                // + 1, the odd slots of the second block.
                num -= W2 * 2 + 15;
                num2 -= W2;
                #region Orden en Bloque superior 2
                // These two rows use the unswapped pattern of the first region, shifted one byte
                // onto odd slots.
                for (int i = 0; i < (anchura / 16); i++)
                {
                    for (int k = 0; k < 8; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 30;
                    for (int k = 0; k < 8; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 2;
                }
                num2 -= W2;
                for (int i = 0; i < (anchura / 16); i++)
                {
                    for (int k = 0; k < 8; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 30;
                    for (int k = 0; k < 8; k++)
                    {
                        orderedfile[num] = file[num2];
                        num2++;
                        num = num + 4;
                    }
                    num -= 2;
                }
                #endregion
                num2 -= W2;
                // num ends at 8 * anchura + 1 here; stepping back one starts the next pass at 8 *
                // anchura, straight after the 8 rows just written.
                num--;
            }

            return orderedfile;
        }

        /// <summary>
        /// Copies the selected ImagesDBT entry's fields into the edit boxes and shows its bitmap;
        /// ImportarImagen calls it with null arguments to refresh after an import. With nothing
        /// selected the index is -1 and the ImagesDBT lookup fails.
        /// </summary>
        private void VerImagen(object sender, EventArgs e)
        {
            SelectedTexture = ImageList.SelectedIndex;
            DBT_BaseImageID.Text = ImagesDBT[ImageList.SelectedIndex].PaletteBaseImageID.ToString();
            DBT_IDBox.Text = ImagesDBT[ImageList.SelectedIndex].Material;
            DBT_GlowBox.Text = ImagesDBT[ImageList.SelectedIndex].Glow.ToString();
            DBT_UnionBox.Text = ImagesDBT[ImageList.SelectedIndex].Union.ToString();
            DBT_NumberBox.Text = ImagesDBT[ImageList.SelectedIndex].PaletteID.ToString();

            if (ZoomBtn.Checked)
            {
                PictureDBT.Image = ImagesDBT[ImageList.SelectedIndex].Imagen;
                int picHeight = ImagesDBT[ImageList.SelectedIndex].Imagen.Height;
                int picWidth = ImagesDBT[ImageList.SelectedIndex].Imagen.Width;

                // Zoom fits the image to half the tab page on the tighter axis: for a 600 x 400
                // tab and a 128 x 64 image, mod1 = 400 / 64 / 2 = 3.125 and mod2 = 600 / 128 / 2 =
                // 2.34375, so the picture is drawn at 300 x 150.
                float mod1 = ((float)(TabPage_DBT.Height) / (float)(picHeight)) / 2;
                float mod2 = ((float)(TabPage_DBT.Width) / (float)(picWidth)) / 2;
                float modificador = Math.Min(mod1, mod2);

                // A resampled copy replaces the shown image, leaving the stored Imagen at its own
                // size, and the control is sized to that copy before centering.
                PictureDBT.Image = new Bitmap(PictureDBT.Image, (int)(picWidth * modificador), (int)(picHeight * modificador));
                PictureDBT.Height = (int)(picHeight * modificador);
                PictureDBT.Width = (int)(picWidth * modificador);
                CentrarPictureBox();
            }
            else
            {
                // Without zoom the control is two pixels larger than the image on each axis and is
                // centered before the original bitmap is assigned.
                PictureDBT.Height = ImagesDBT[ImageList.SelectedIndex].Imagen.Height + 2;
                PictureDBT.Width = ImagesDBT[ImageList.SelectedIndex].Imagen.Width + 2;
                CentrarPictureBox();
                PictureDBT.Image = ImagesDBT[ImageList.SelectedIndex].Imagen;
            }
        }
        void CentrarPictureBox()
        {
            // Centers with integer halves; an image bigger than the tab gets negative coordinates
            // and is clipped at the top and left.
            PictureDBT.Location = new System.Drawing.Point((TabPage_DBT.Width / 2) - (PictureDBT.Width / 2), (TabPage_DBT.Height / 2) - (PictureDBT.Height / 2));
        }
        /// <summary>
        /// Saves the selected texture through a save dialog; the menu item's Name picks PNG or BMP
        /// both for the filter and for the writer, so both switch statements must use the same
        /// names.
        /// </summary>
        private void ExportSingle(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = "Save Image";
            // The default name is "Image N WxHxD" with N one-based and D = PaletteType / 2; for
            // the third entry, 64 x 64 with PaletteType 8, that gives "Image 3 64x64x4", the form
            // ImportAllImages reads its slot number from.
            dialog.FileName = "Image " + (ImageList.SelectedIndex + 1) + " " + ImagesDBT[ImageList.SelectedIndex].Width + "x" + ImagesDBT[ImageList.SelectedIndex].Height + "x" + (ImagesDBT[ImageList.SelectedIndex].PaletteType / 2);
            
                switch (((ToolStripMenuItem)sender).Name)
                {
                    case "exportSelectedToolStripMenuItem":
                        dialog.Filter = "PNG Images (*.png)|*.png";
                        break;
                    case "exportSelectedToolStripMenuItem2":
                        dialog.Filter = "BMP Images (*.bmp)|*.bmp";
                        break;
                }
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // PaletteType 8 maps to 4 bits per pixel and any other value to 8, the same
                    // split GenerateBMP uses for its color count.
                    PixelFormat pixelFormat = PixelFormat.Format8bppIndexed;
                    if (ImagesDBT[ImageList.SelectedIndex].PaletteType == 8)
                    {
                        pixelFormat = PixelFormat.Format4bppIndexed;
                    }
                    

                    Bitmap bm = ImagesDBT[ImageList.SelectedIndex].Imagen;
                    Bitmap bm2 = bm.Clone(new Rectangle(0, 0, bm.Width, bm.Height), pixelFormat);
                    
                    switch (((ToolStripMenuItem)sender).Name)
                    {
                        case "exportSelectedToolStripMenuItem":
                            // PNG output writes the stored Imagen bitmap as it is, while BMP
                            // output is built byte by byte by GenerateBMP from the entry's palette
                            // and pixel data.
                            bm.Save(dialog.FileName, ImageFormat.Png);
                            break;
                        case "exportSelectedToolStripMenuItem2":
                            File.WriteAllBytes(dialog.FileName, GenerateBMP(ImageList.SelectedIndex));
                            break;
                    }

                    bm2.Dispose();
                    MessageBox.Show("Saved Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
        }
        /// <summary>
        /// Writes every texture as PNG into a folder beside OpenedFile named after it without
        /// extension, naming files as ExportSingle does. CreateDirectory does nothing if the folder
        /// exists, and since it sits outside the try its failures are not caught here.
        /// </summary>
        private void ExportAll(object sender, EventArgs e)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(OpenedFile) + "/" + Path.GetFileNameWithoutExtension(OpenedFile));
            try
            {
                // Any exception ends the loop at the failing texture; files already written stay
                // on disk and only a generic message appears.
                for (int i = 0; i < NumeroDeTexturas; i++)
                {
                    string Ruta = Path.GetDirectoryName(OpenedFile) + "/" + Path.GetFileNameWithoutExtension(OpenedFile) + "/Image " + (i + 1) + " " + ImagesDBT[i].Width + "x" + ImagesDBT[i].Height + "x" + (ImagesDBT[i].PaletteType / 2);
                    // Each bitmap is copied into a new Bitmap for saving and disposed right after,
                    // so the stored Imagen is left as it was.
                    Bitmap bm2 = new Bitmap(ImagesDBT[i].Imagen);
                    bm2.Save(Ruta + ".png", ImageFormat.Png);
                    bm2.Dispose();
                }
                MessageBox.Show("All Images were exported correctly", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
               
            }
            catch (Exception) { MessageBox.Show("Unexpected Error"); }
        }
        /// <summary>
        /// Same as ExportAll but writes the bytes from GenerateBMP with a .bmp extension.
        /// </summary>
        private void ExportAllBMP(object sender, EventArgs e)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(OpenedFile) + "/" + Path.GetFileNameWithoutExtension(OpenedFile));
            try
            {
                for (int i = 0; i < NumeroDeTexturas; i++)
                {
                    string Ruta = Path.GetDirectoryName(OpenedFile) + "/" + Path.GetFileNameWithoutExtension(OpenedFile) + "/Image " + (i + 1) + " " + ImagesDBT[i].Width + "x" + ImagesDBT[i].Height + "x" + (ImagesDBT[i].PaletteType / 2);
                    File.WriteAllBytes(Ruta + ".bmp", GenerateBMP(i));
                }
                MessageBox.Show("All Images were exported correctly", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            }
            catch (Exception) { MessageBox.Show("Unexpected Error"); }
        }
        /// <summary>
        /// Builds a whole BMP file in memory for entry i: the PlantillaBMP header with patched
        /// fields, a 0x400-byte palette area, then the entry's Bytexture bytes unchanged. A new
        /// array is allocated on every call and is also kept in the ImagenBMP field.
        /// </summary>
        public byte[] GenerateBMP(int i)
        {
            // Header refers to the template array itself; it is only read and copied, so the
            // patches below change ImagenBMP, not PlantillaBMP.
            byte[] Header = PlantillaBMP;
            // Tipo is the count written at 0x32: 256, or 16 when PaletteType is 8.
            int Tipo = 0x100;
            if (ImagesDBT[i].PaletteType == 8) { Tipo = 0x10; }
            // The palette area is always 256 four-byte entries, so 4-bit textures still reserve
            // 0x400 bytes and the pixel offset does not depend on depth; with a 54-byte template
            // the pixels start at 1078.
            int PallLength = 0x400;
            int ImageLength = ImagesDBT[i].Bytexture.Length;
            ImagenBMP = new byte[Header.Length + PallLength + ImageLength];
            Array.Copy(Header, ImagenBMP, Header.Length);
            // The patch offsets are standard BMP header fields: 0x02 file size, 0x0A pixel data
            // offset, 0x12 width, 0x16 height, 0x22 image size, 0x2E colors used and 0x32
            // important colors.
            bloque = C.IntToByteArray(Header.Length + PallLength + ImageLength);
            Array.Copy(bloque, 0, ImagenBMP, 0x02, bloque.Length);
            bloque = C.IntToByteArray(Header.Length + PallLength);
            Array.Copy(bloque, 0, ImagenBMP, 0x0A, bloque.Length);
            bloque = C.IntToByteArray(ImagesDBT[i].Width);
            Array.Copy(bloque, 0, ImagenBMP, 0x12, bloque.Length);
            bloque = C.IntToByteArray(ImagesDBT[i].Height);
            Array.Copy(bloque, 0, ImagenBMP, 0x16, bloque.Length);
            bloque = C.IntToByteArray(ImageLength);
            Array.Copy(bloque, 0, ImagenBMP, 0x22, bloque.Length);
            bloque = C.IntToByteArray(0x100);
            Array.Copy(bloque, 0, ImagenBMP, 0x2E, bloque.Length);
            bloque = C.IntToByteArray(Tipo);
            Array.Copy(bloque, 0, ImagenBMP, 0x32, bloque.Length);

            // Palette entries go in at 0x36, straight after the two standard headers.
            Array.Copy(ImagesDBT[i].BytePal, 0, ImagenBMP, 0x36, ImagesDBT[i].BytePal.Length);
            //Apropiacion del Alpha
            for (int x = 0; x < ImagesDBT[i].Alph.Length; x++)
            {
                // BMP palette entries are stored as blue, green, red and a reserved byte, so 0x39
                // + 4x is the fourth byte of entry x, where the entry's alpha values are put.
                ImagenBMP[0x39 + (x * 4)] = ImagesDBT[i].Alph[x];
            }

            Array.Copy(ImagesDBT[i].Bytexture, 0, ImagenBMP, Header.Length + PallLength, ImageLength);

            return ImagenBMP;
        }
        /// <summary>
        /// Replaces the selected texture with a chosen PNG or BMP and redraws the view; an empty
        /// string from F.OpenFile ends the handler with nothing changed.
        /// </summary>
        public void ImportarImagen(object sender, EventArgs e)
        {
            string FilterString = "All Supported|*.png;*.bmp|PNG Indexed Image (*.png)|*.png|BMP Indexed Image (*.bmp)|*.bmp";
            string PathEncontrado = F.OpenFile(FilterString, "Import New Image", "");
            if (PathEncontrado == "") { return; }
            ImportDBTImage(PathEncontrado);
            VerImagen(null,null);
        }
        /// <summary>
        /// Imports each .png and .bmp in a chosen folder into the slot named in its file name,
        /// moving the list selection to that slot before calling ImportDBTImage.
        /// </summary>
        public void ImportAllImages(object sender, EventArgs e)
        {
            string Path = F.OpenFolder("Select the Folder with all the .pak Files");
            if (Path == "") { return; }

            // Files that are not .png or .bmp are skipped, and the loop goes on with the rest.
            foreach ( String file in Directory.EnumerateFiles(Path)) 
            {
                if (!string.Equals(System.IO.Path.GetExtension(file), ".png", StringComparison.OrdinalIgnoreCase) && !string.Equals(System.IO.Path.GetExtension(file), ".bmp", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The ID comes from the second space-separated token of the name, as in "Image 3
                // 64x64x4". A name without that numeric token is reported as an invalid ID.
                string[] partes = System.IO.Path.GetFileNameWithoutExtension(file).Split(' ');
                int DestID;
                if (partes.Length < 2 || !int.TryParse(partes[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out DestID)) { DestID = 0; }
                // IDs are one-based, so valid values run from 1 to the number of list items.
                if (DestID < 1 || DestID > ImageList.Items.Count)
                {
                    MessageBox.Show("Invalid Image ID on Image: " + System.IO.Path.GetFileNameWithoutExtension(file), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // The first bad ID stops the whole batch; images imported before it stay
                    // applied.
                    return;
                }
                // The PNG import path writes to ImageList.SelectedIndex, so the selection has to
                // be set before the call.
                ImageList.SelectedIndex = DestID - 1;
                ImportDBTImage(file);
            }
        }
        /// <summary>
        /// Routes by extension: a path whose lowercase extension contains ".bmp" goes to
        /// ImportBMPImage and then a reload through OpenDBT, and anything else is treated as PNG
        /// and converted in replace mode. Exceptions that escape either path, including the file
        /// reading ConvertirPNGtoBMP does before its own try, end here with a generic message.
        /// </summary>
        public void ImportDBTImage(string Image_Path)
        {
            try
            {
                if (Path.GetExtension(Image_Path).ToLower().Contains(".bmp"))
                {
                    ImportBMPImage(Image_Path);
                    OpenDBT(typeModel);
                }
                else
                {
                    ConvertirPNGtoBMP(Image_Path,false);
                }
            }
            catch (Exception) { MessageBox.Show("Unknown Error at Importing Image", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Turns an indexed PNG into texture data for the open file: it re-encodes the PNG as BMP
        /// through WPF, saves it to the path in the imagen field, rebuilds a 1078-byte header and
        /// palette followed by a pixel buffer, reorders the pixels by bit depth, then adds a new
        /// image or overwrites the selected one. Known failures are thrown with fixed messages that
        /// the catch filters match.
        /// </summary>
        private void ConvertirPNGtoBMP(string rutaPNG,bool NewImage)
        {
            bool Tipo4 = false;
            // The raw PNG bytes are kept only to pull out the tRNS chunk; Alpha is reset first so
            // an image with no tRNS never reuses values from an earlier import.
            ImagenPNG = File.ReadAllBytes(rutaPNG);
            Alpha = null;
            int Alphavalue = FindChunk(ImagenPNG, "tRNS");
            if (Alphavalue != -1)
            {
                int Leng = GetChunkDataLength(ImagenPNG, Alphavalue);
                Alpha = new byte[Leng];
                // The copy starts 8 bytes past the position FindChunk returns, which skips the
                // 4-byte length and 4-byte type that come before PNG chunk data when that position
                // is the chunk start; for indexed PNGs this holds one alpha byte per palette
                // entry, and may have fewer entries than the palette.
                Array.Copy(ImagenPNG, Alphavalue + 0x08, Alpha, 0x00, Leng);
            }




            // Codificacion y decodificacion para convertir PNG a BMP especificamente compatible
            PngBitmapDecoder decoder = new PngBitmapDecoder(new Uri(rutaPNG), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            // PreservePixelFormat keeps the PNG's indexed format through the re-encode, so the
            // depth check below sees the source depth.
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(decoder.Frames[0]);


        MemoryStream outStream = null;
            FileStream ip = null;
            try
            {
                using (outStream = new MemoryStream())
                {
                    encoder.Save(outStream);
                    using (Bitmap imgBmp = new Bitmap(outStream))
                    {
                        // Only 4- and 8-bit indexed images get past this; anything else raises the
                        // "Image Not Indexed" message caught at the end.
                        if (imgBmp.PixelFormat != PixelFormat.Format8bppIndexed && imgBmp.PixelFormat != PixelFormat.Format4bppIndexed)
                        {
                            throw new Exception("Image Not Indexed");
                        }
                        if (imgBmp.PixelFormat == PixelFormat.Format1bppIndexed)
                        {
                            throw new Exception("Indexed 1bpp");
                        }
                        //Guardamos en bmp
                        imgBmp.Save(imagen, ImageFormat.Bmp);
                    }
                }

                //Variables para empezar a manejar los bmps
                byte[] Puntero = File.ReadAllBytes(imagen);
                // The saved BMP is read twice: Puntero holds the whole file for header lookups,
                // while ip reads the palette and pixel data from fixed positions.
                using (ip = new FileStream(imagen, FileMode.Open, FileAccess.Read))
                {
                    //Obtenemos el numero de paletas
                    int NumeroPallets = C.TwoByteArrayToInt(0x32, Puntero);
                    //Array con la plantilla bmp
                    byte[] Palpuntero = new byte[1078];
                    // Palpuntero holds 54 header bytes then room for 256 four-byte palette
                    // entries; entries past NumeroPallets keep whatever the copy of PlantillaBMP
                    // put there.
                    Array.Copy(PlantillaBMP, Palpuntero, PlantillaBMP.Length);
                    // NumeroPallets, read from header offset 0x32, sets how many palette bytes are
                    // copied and where pixel data is taken to begin, 0x36 + NumeroPallets * 4.
                    int ToRead = NumeroPallets * 4;
                    int Offset = 54;

                    ip.Position = 0x36;
                    // Error check read all data
                    while (ToRead > 0)
                    {
                        // Stream.Read may return fewer bytes than asked, so the loop reads until
                        // the count is met or the stream ends; a short file leaves the rest zero.
                        int BytesRead = ip.Read(Palpuntero, Offset, ToRead);
                        if (BytesRead == 0) { break; }
                        Offset = Offset + BytesRead;
                        ToRead = ToRead - BytesRead;
                    }

                    //Preparamos los bytes que se escribiran en bmp para importarlo a dbt
                    byte[] Pointer = new byte[((ip.Length - (0x36 + NumeroPallets * 4)) * 2) + 1078];
                    // Pointer holds the 1078-byte header and palette followed by twice the BMP's
                    // pixel byte count. For a 64 x 64 4-bit BMP with NumeroPallets 16, pixels
                    // start at 118 and take 2048 bytes, giving a 5174-byte Pointer.
                    Array.Copy(Palpuntero, Pointer, Palpuntero.Length);
                    byte[] Datos = new byte[ip.Length - (0x36 + NumeroPallets * 4)];
                    //Guardamos los valores de los Bytes de la textura sola sin paleta ni cabeceras en un array ya que lo vamos a reorganizar
                    ToRead = (int)(ip.Length - (0x36 + NumeroPallets * 4));
                    Offset = 0;
                    // Datos is the pixel area exactly as the BMP stores it: bottom-up rows, each
                    // padded to a multiple of 4 bytes.
                    ip.Position = 0x36 + NumeroPallets * 4;
                    while (ToRead > 0)
                    {
                        int BytesRead = ip.Read(Datos, Offset, ToRead);
                        if (BytesRead == 0) { break; }
                        Offset = Offset + BytesRead;
                        ToRead = ToRead - BytesRead;
                    }
                    byte[] DatosLengh = new byte[Datos.Length * 2];
                    DatosLengh = DescomprimirTextura_0X(Datos);

                    // The array returned by DescomprimirTextura_0X must fit in the Datos.Length *
                    // 2 bytes after offset 1078, or this copy throws.
                    Array.Copy(DatosLengh, 0, Pointer, 1078, DatosLengh.Length);
                    //Cabecera de nuestra textura, alto, ancho etc
                    Array.Copy(C.IntToByteArray(Pointer.Length), 0, Pointer, 0x02, 4);
                    // Width and height come from the saved BMP at 0x12 and 0x16, so Pointer
                    // describes the same image size.
                    Array.Copy(Puntero, 18, Pointer, 0x12, 4);
                    Array.Copy(Puntero, 22, Pointer, 0x16, 4);
                    //Nuevo calculo del tamaño de la textura, ya que si era indexado a 8 bpp esto cambia
                    int ancho = C.GetIntFrom4Bytes(0x12, Pointer);
                    int alto = C.GetIntFrom4Bytes(0x16, Pointer);
                    // The image-size field at 0x22 becomes ancho * alto * 2.
                    Array.Copy(C.IntToByteArray(ancho * (alto * 2)), 0, Pointer, 0x22, 4);
                    //Sacamos el array de la textura limpio sin cabeceras ni paletas
                    //Cogemos el array completo y le restamos la paleta
                    byte[] Dat = new byte[Pointer.Length - 1078];
                    //La transformamos al orden de PS2
                    byte[] DataReordenada = new byte[Dat.Length / 2];
                    // Dat copies Pointer's pixel area; DataReordenada is half that size and is
                    // replaced by the result of the reorder chosen below.
                    Array.Copy(Pointer, 1078, Dat, 0, Dat.Length);

                    //ConvertirTexturas
                    switch (Puntero[28])
                    {
                        // Offset 28 of a BMP is the low byte of its bits-per-pixel field, so 4 and
                        // 8 pick the reorder and any other depth is rejected.
                        case 4:
                            DataReordenada = ReorderBMP(Dat, DataReordenada, ancho, alto);
                            // A null result from ReorderBMP ends the import quietly, before
                            // anything is written to OpenedTempFile.
                            if (DataReordenada == null)
                            {
                                return;
                            }
                            break;

                        case 8:
                            // Tipo4 is set only on this 8-bit branch and is passed on to
                            // GenerarNuevaImagen or ReplaceImage.
                            Tipo4 = true;
                            // The 8-bit path reorders the raw Datos bytes, already one byte per
                            // pixel, instead of the Pointer buffer.
                            DataReordenada = TransformToPS2Order(Datos, ancho, alto);
                            break;
                        default:
                            throw new Exception("Image Not Indexed");
                    }
                    if (NewImage)
                    {
                        // With NewImage true the image is added through GenerarNuevaImagen and the
                        // selected slot is not touched.
                        GenerarNuevaImagen(ancho, alto, DataReordenada, Tipo4, Pointer);
                    }
                    else
                    {
                        // If the IMAGE color (24b) and size is the same, then we just replace the Image and color (24b) data.
                        if (ancho != ImagesDBT[ImageList.SelectedIndex].Width || alto != ImagesDBT[ImageList.SelectedIndex].Height || Puntero[28] != ImagesDBT[ImageList.SelectedIndex].PaletteType / 2)
                        {
                            // A different width, height or depth (a 4-bit slot has PaletteType 8)
                            // takes the ReplaceImage path and reloads through OpenDBT; the finally
                            // block still disposes the streams after this return.
                            ReplaceImage(Tipo4, DataReordenada, Puntero, ancho, alto);
                            OpenDBT(typeModel);
                            return;
                        }
                        //Updateamos datos
                        ImagesDBT[ImageList.SelectedIndex].UpdatePaletteInFile(OpenedTempFile, Pointer, Alpha);
                        // The preview for 8-bit input comes from the saved BMP bytes, while 4-bit
                        // input uses the rebuilt Pointer buffer.
                        if (Puntero[28] == 8)
                        {
                            ImagesDBT[ImageList.SelectedIndex].Imagen = ByteToImage(Puntero);
                        }
                        else
                            ImagesDBT[ImageList.SelectedIndex].Imagen = ByteToImage(Pointer);
                        // The saved BMP is opened again only to read its palette into the entry
                        // along with Alpha.
                        using (Bitmap bmp = new Bitmap(imagen))
                        {
                            ImagesDBT[ImageList.SelectedIndex].setPaletaColores(bmp.Palette, Alpha);

                            // The reordered pixels are written into the temp file 0x60 bytes past
                            // the entry's Offset_Image.
                            F.UpdateBytesInFile(OpenedTempFile, DataReordenada, ImagesDBT[ImageList.SelectedIndex].Offset_Image + 0x60);
                        }
                    }
                }
            }
            catch (Exception x) when (x.Message == "Image Not Indexed")
            {
                // These filters match exception messages by exact text, so the strings thrown
                // above must stay the same as the ones tested here.
                MessageBox.Show("This Image is not indexed correctly,\nPlease Use PNGOo to index it.", "Index type not supported", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception x) when (x.Message == "Indexed 1bpp")
            {
                MessageBox.Show("This image has 1 color and needs to be\nindexed to a 16 color palette texture using either:\n- Export as BMP function of GGS\n- Export for Web option from Photoshop", "1bpp Image", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception x)
            {
                // Any other failure shows only the stack trace, not the message.
                MessageBox.Show("Error: " + x.StackTrace, "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Disposing a stream twice has no effect, so these calls do no harm after the
                // using blocks have closed the streams.
                outStream?.Dispose();
                ip?.Dispose();
            }
        }
    }
}
