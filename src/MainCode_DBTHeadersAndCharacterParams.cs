/*
 * Backs the editor form's handlers for several fixed-size binary record files, all read from and
 * written to OpenedTempFile. The record sizes are 64-byte image headers starting at offset 32,
 * 16-byte character HUD or progress records, 60-byte character parameter records and 40-byte item
 * records. Each selection handler computes a record offset from a list index, pulls that record
 * and spreads its fields over form controls. The edit handlers write single fields or whole
 * records back through F. The health-bar preview methods rebuild their image from embedded bitmaps
 * chosen by the current control values, and UpdateImageHeaderInfo rewrites offsets inside an
 * in-memory copy of the header table.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Resources;
using Packing_Tool.Properties;
using System.Globalization;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {

        #region INITIALIZING

        // This function updates the image headers offsets relativly to any image
        private void UpdateImageHeaderInfo(int CantImagenesSiguientes, int ImageHeaderOffset, int DiferenciaTextura, int DiferenciaHeader, byte[] NuevoBT3File)
        {
            // Starts false and turns true at the first header with a nonzero image offset but a
            // zero texture offset. It is never reset within the call, so every later header takes
            // the EnContacto branches for the palette group and the +32 reference.
            bool EnContacto = false;

            // The sum is added to offsets after division by 4, so a header change of 64 plus a
            // texture change of 192 gives 256 and shifts each stored offset by 64. Integer
            // division truncates, so a sum of 6 shifts by only 1.
            int DiferenciaSuma = DiferenciaHeader + DiferenciaTextura;

            // Processes CantImagenesSiguientes consecutive 64-byte headers; a count of zero or
            // less leaves the buffer untouched. Fields of the previous header are reached at
            // negative offsets (-28, -32, -44, -48, -60 and -64+47), so a header must sit 64 bytes
            // before the first one processed.
            for (int e = 0; e < CantImagenesSiguientes; e++)
            {
                // First check if this image uses external palette
                // If so, find out the image with the palette and use this image's offset value

                // If image uses external palette:
                var PaletteSource = NuevoBT3File[(ImageHeaderOffset + 47)] - 1;

                // Record the image offset
                Int32 ImageOffset = C.GetIntFrom4Bytes(ImageHeaderOffset, NuevoBT3File);

                // Check if the image is not empty AND uses an external palette
                if (PaletteSource != -1) // -1 means "same as main image"
                {
                    // Adjust the image offset (image with own palette)
                    ImageOffset = C.GetIntFrom4Bytes((PaletteSource * 64) + 64 - 32, NuevoBT3File);

                    // Store the modified offset value
                    Array.Copy(C.IntToByteArray(ImageOffset), 0, NuevoBT3File, ImageHeaderOffset + 0, 4);
                }
                // If image uses own palette AND image is not empty
                else if (ImageOffset != 0)
                {
                    // Apply the offset changes
                    Array.Copy(C.IntToByteArray(ImageOffset + DiferenciaSuma / 4), 0, NuevoBT3File, ImageHeaderOffset + 0, 4);
                }

                // Now it checks the Texture header value
                Int32 TextureOffset = C.GetIntFrom4Bytes(ImageHeaderOffset + 4, NuevoBT3File);

                // If offset is not 0 (not null)
                if (TextureOffset != 0)
                {
                    // Offset of texture info
                    Array.Copy(C.IntToByteArray(TextureOffset + DiferenciaSuma / 4), 0, NuevoBT3File, ImageHeaderOffset + 4, 4);

                    // This aligns (Seems to) the Texture reference of the current picture to the proper one
                    Int32 Int_PaletteGroup = C.GetIntFrom4Bytes(ImageHeaderOffset + 36, NuevoBT3File);
                    // A palette group of zero is left alone. Otherwise the group is shifted by one
                    // once EnContacto is set, and before that it is rebuilt from the previous
                    // header.
                    if (Int_PaletteGroup != 0 & EnContacto)
                    {
                        // Only references past the selected list index move. With index 5 selected
                        // and a negative DiferenciaHeader, a group of 7 becomes 6, while a group
                        // of 5 stays 5.
                        if (Int_PaletteGroup > ImageList.SelectedIndex)
                        {
                            // Only the sign of DiferenciaHeader counts, so the shift is one step
                            // whatever its size. A DiferenciaHeader of zero leaves the value as it
                            // was, but it is still written back.
                            if (DiferenciaHeader < 0) Int_PaletteGroup--;
                            else if (DiferenciaHeader > 0) Int_PaletteGroup++;

                            // The adjusted group goes back into the same +36 field of the current
                            // header in the buffer.
                            Array.Copy(C.IntToByteArray(Int_PaletteGroup), 0, NuevoBT3File, ImageHeaderOffset + 36, 4);
                        }
                    }
                    else if (Int_PaletteGroup != 0 && EnContacto == false)
                    {
                        // Offset -28 is the previous header's +36 and -44 is its +20, so the
                        // current group becomes their sum. The previous header has already been
                        // rewritten earlier in this loop, unless it lies before the first one
                        // processed.
                        Array.Copy(C.IntToByteArray(C.GetIntFrom4Bytes(ImageHeaderOffset - 28, NuevoBT3File) + C.GetIntFrom4Bytes(ImageHeaderOffset - 44, NuevoBT3File)), 0, NuevoBT3File, ImageHeaderOffset + 36, 4);
                    }

                    // Yadda yadda Color Palette changing

                    // If Image actually uses External Palette (not -1)
                    if (NuevoBT3File[ImageHeaderOffset - 64 + 47] != 0 & PaletteSource != -1)
                    {
                        // Fixes Image Reference
                        Array.Copy(C.IntToByteArray(C.GetIntFrom4Bytes(ImageHeaderOffset - 32, NuevoBT3File)), 0, NuevoBT3File, ImageHeaderOffset + 32, 4);
                    }
                    else if (EnContacto)
                    {
                        //Get Header of Model + Header of image there
                        int RefDirecImagenModelo = Int_PaletteGroup * 64 + 32 + 32;
                        // Raw bytes are copied with no conversion. The source is Int_PaletteGroup
                        // * 64 + 64, so a group of 3 copies the four bytes at 256 into the current
                        // +32 field.
                        Array.Copy(NuevoBT3File, RefDirecImagenModelo, NuevoBT3File, ImageHeaderOffset + 32, 4);
                    }
                    else
                    {
                        // Also fix it
                        Int32 Direccion_Imagen_Head = C.GetIntFrom4Bytes(ImageHeaderOffset - 48, NuevoBT3File);
                        // Offsets -48 and -32 are the previous header's +16 and +32, and their sum
                        // becomes the current +32. The result therefore depends on the previous
                        // header having been processed first.
                        Array.Copy(C.IntToByteArray(Direccion_Imagen_Head + C.GetIntFrom4Bytes(ImageHeaderOffset - 32, NuevoBT3File)), 0, NuevoBT3File, ImageHeaderOffset + 32, 4);
                    }
                }
                // If offset is 0 --> image is empty
                else if (ImageOffset != 0)
                {
                    // Enable the "In contact" flag for the next images
                    EnContacto = true;

                    // This one seems to define Model_image address
                    // AKA: Get New + CurrentImage - LastNonBlanckImage - LastImageAddress
                    Int32 DireccionImagenModelo = C.GetIntFrom4Bytes(ImageHeaderOffset - 48, NuevoBT3File);
                    // Offset -60 is the previous header's texture offset at +4. The current +32 is
                    // rebuilt from the previous +16 and +32 only when that texture offset is zero.
                    if (C.GetIntFrom4Bytes(ImageHeaderOffset - 60, NuevoBT3File) == 0)
                    {
                        Array.Copy(C.IntToByteArray(DireccionImagenModelo + C.GetIntFrom4Bytes(ImageHeaderOffset - 32, NuevoBT3File)), 0, NuevoBT3File, ImageHeaderOffset + 32, 4);
                    }
                }
                // Steps to the next 64-byte header. Because the headers are processed in order,
                // each relative read above sees the previous header's updated values.
                ImageHeaderOffset += 64;
            }
        }

        //This updates the DBT from the imported images 

        
        public void UpdateDBT(Int32 newImgId, Int32 modifier)
        {
            // The texture list and IDs are captured before OpenDBT runs and then again after it,
            // queried with newImgId + modifier. For example, newImgId 4 with modifier 1 queries 4
            // and then 5. The two ID lists reach UpdateModelResource in that before-and-after
            // order, so the first pair must be taken before OpenDBT.
            List<Textura> ModifiedImages = GetModifiedImages(newImgId);
            List<byte[]> ModifiedIDs = GetTexIDs(ModifiedImages);

            OpenDBT(typeModel);

            List<Textura> ModifiedImages2 = GetModifiedImages(newImgId + modifier);
            List<byte[]> ModifiedIDs2 = GetTexIDs(ModifiedImages2);

            UpdateModelResource(ModifiedIDs, ModifiedIDs2, false);
            // Refreshes the view by calling its event handler directly, with null sender and
            // arguments.
            VerImagen(null, null);
        }
        #endregion

        #region APP_EVENTS
        //Update the Background
        private void UpdateBgImage(object sender, EventArgs e)
        {
            const Boolean checkOn = true;
            var check = BgImageBtn.Checked;
            // A checked button shows the Resources.alpha image behind the picture box, and an
            // unchecked button removes any background.
            if (check)
            {
                if (check == checkOn)
                {
                    PictureDBT.BackgroundImage = Resources.alpha;
                }
            }
            else
            {
                PictureDBT.BackgroundImage = null;
            }
        }

        //Change the texture Palette Base ID  
        public void changePaletteBaseImageID(object sender, EventArgs e)
        {
            if (DBT_BaseImageID.Enabled == false) return; //Adding this since updating enabled state causes textchanged to fire
            try
            {
                // Text that is not a number, or an index outside ImagesDBT, throws here, and the
                // catch at the end shows "Wrong Value". When that happens, neither the file nor
                // the palette copy below is changed.
                ImagesDBT[ImageList.SelectedIndex].PaletteBaseImageID = Convert.ToInt32(DBT_BaseImageID.Text);
                // The selected image's header starts at 64 * index + 32. Field 47 is the same +47
                // byte that UpdateImageHeaderInfo reads as the palette source plus one.
                F.UpdateIntInFile((64 * ImageList.SelectedIndex) + 32, 47, OpenedTempFile, ImagesDBT[ImageList.SelectedIndex].PaletteBaseImageID, null);

                // An ID of zero stops here. A nonzero ID is one-based and names the header whose
                // fields are copied into the selected header.
                if (ImagesDBT[ImageList.SelectedIndex].PaletteBaseImageID != 0)
                {
                    // Solid State Copy Machine
                    using (var stream = new FileStream(OpenedTempFile, FileMode.Open, FileAccess.ReadWrite))
                    {
                        // The reader and writer share one stream, so each read or seek also moves
                        // the position used by the next write.
                        using (var r = new BinaryReader(stream))
                        {
                            using (var w = new BinaryWriter(stream))
                            {
                                // The ID is one-based, so an ID of 3 gives 64 * 2 + 32 = 160.
                                var baseImageOffset = 64 * (ImagesDBT[ImageList.SelectedIndex].PaletteBaseImageID - 1) + 32;

                                // Read first block
                                stream.Seek(baseImageOffset, SeekOrigin.Begin);
                                // Keeps the fields at +0, +8, +16, +24 and +32 of the base header
                                // and skips the ones at +4, +12, +20 and +28.
                                var file0x0 = r.ReadInt32();
                                r.ReadInt32();
                                var file0x8 = r.ReadInt32();
                                r.ReadInt32();
                                var file0x10 = r.ReadInt32();
                                r.ReadInt32();
                                var file0x18 = r.ReadInt32();
                                r.ReadInt32();
                                var file0x20 = r.ReadInt32();

                                // Read last block
                                stream.Seek(12, SeekOrigin.Current);
                                // The position is at +36 after the +32 read, so skipping 12 bytes
                                // lands on +48, and eight bytes from +48 to +55 are kept. Bytes
                                // +36 to +47, which hold the palette ID, union, glow and the base
                                // ID just written, are not copied.
                                var file0x30 = r.ReadUInt64();

                                // Overwrite 
                                stream.Seek((64 * ImageList.SelectedIndex + 32), SeekOrigin.Begin);
                                // Each write is followed by a four-byte read that steps over the
                                // target's +4, +12, +20 and +28 fields, so those fields keep their
                                // own values.
                                w.Write(file0x0);
                                r.ReadInt32();
                                w.Write(file0x8);
                                r.ReadInt32();
                                w.Write(file0x10);
                                r.ReadInt32();
                                w.Write(file0x18);
                                r.ReadInt32();
                                w.Write(file0x20);
                                // Skips +36 to +47 in the target, so the eight kept bytes land at
                                // +48 and the fields just set in those bytes stay intact.
                                r.ReadBytes(12);
                                w.Write(file0x30);
                            }
                        }
                    }
                }
            }
            catch (Exception) { MessageBox.Show("Wrong Value", "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); }
        }

        //Auro
        public void changeGlow(object sender, EventArgs e)
        {
            // Same guard as the other field handlers: the value is only stored while the box is
            // enabled.
            if (DBT_GlowBox.Enabled == false) return; //Adding this since updating enabled state causes textchanged to fire
            try
            {
                // A bad number or an invalid selection throws before the file is touched, and the
                // catch reports "Wrong Value".
                ImagesDBT[ImageList.SelectedIndex].Glow = Convert.ToInt32(DBT_GlowBox.Text);
                // Update THIS image Glow reference in the DBT file.
                F.UpdateIntInFile(64 * ImageList.SelectedIndex + 32, 45, OpenedTempFile, Convert.ToInt32(DBT_GlowBox.Text), null);
            }
            catch (Exception) { MessageBox.Show("Wrong Value", "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); }
        }

        //Change the union of a texture
        public void changeUnion(object sender, EventArgs e)
        {
            // Same enabled guard, so filling the box during a selection change writes nothing.
            if (DBT_UnionBox.Enabled == false) return; //Adding this since updating enabled state causes textchanged to fire
            try
            {
                ImagesDBT[ImageList.SelectedIndex].Union = Convert.ToInt32(DBT_UnionBox.Text);
                // Writes the union value into field 44 of the selected 64-byte header.
                F.UpdateIntInFile(64 * ImageList.SelectedIndex + 32, 44, OpenedTempFile, Convert.ToInt32(DBT_UnionBox.Text), null);
            }
            catch (Exception) { MessageBox.Show("The Value you used is wrong", "Bad Union Value", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); }
        }

        //Change the Number ID of a texture
        public void changeNumberID(object sender, EventArgs e)
        {
            // Same enabled guard as the other header field editors.
            if (DBT_NumberBox.Enabled == false) return; //Adding this since updating enabled state causes textchanged to fire
            try
            {
                ImagesDBT[ImageList.SelectedIndex].PaletteID = Convert.ToInt32(DBT_NumberBox.Text);
                // Field 36 is the palette group that UpdateImageHeaderInfo shifts and rebuilds,
                // and the new value is passed as a byte array.
                F.UpdateIntInFile(64 * ImageList.SelectedIndex + 32, 36, OpenedTempFile, 0 /*kept here just because*/, C.IntToByteArray(Convert.ToInt32(DBT_NumberBox.Text)));
            }
            catch (Exception) { MessageBox.Show("The Value you used is wrong", "Bad Number ID Value", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); }
        }

        // Base Stats (HKB)
        private void ChangeCharaHKB(object sender, EventArgs e)
        {
            try
            {
                // Records are 16 bytes. An empty selection, or a record that would start at or
                // past the end of the file, falls back to index 0. A 64-byte file allows indexes 0
                // to 3, and index 4 resets.
                if (HKBCharaSel.SelectedIndex == -1 || HKBCharaSel.SelectedIndex * 16 >= new FileInfo(OpenedTempFile).Length) { HKBCharaSel.SelectedIndex = 0; }
                // The portrait is loaded from a PNG named by the index under ExePath. A missing
                // file throws and lands in the catch below.
                resImgBox.Image = Image.FromFile(Path.Combine(ExePath, "resource/images/Big/" + HKBCharaSel.SelectedIndex + ".png"));

                // The base bar becomes the background, and UpdateHealthBarImage sizes its preview
                // canvas from it.
                var miniatura = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Packing_Tool.Resources.Image_Bars.HealthBar_0_Base.png");
                HealthBarPicture.BackgroundImage = new Bitmap(miniatura);

                // Offset +0 holds health and +4 holds ki, divided by 20000 into a list index, so
                // 60000 selects index 3. Offset +12 is the blast count, used as an index directly.
                byte[] HUD_Stats_Info = F.GetBytesFromFile(OpenedTempFile, 16 * HKBCharaSel.SelectedIndex, 16);
                HealthBars.Text = C.GetIntFrom4Bytes(0, HUD_Stats_Info).ToString();
                SelectKiBar.SelectedIndex = (C.GetIntFrom4Bytes(4, HUD_Stats_Info) / 20000);
                BlastNumber.SelectedIndex = (C.GetIntFrom4Bytes(12, HUD_Stats_Info));
            }
            catch (Exception) { MessageBox.Show("Something went wrong, please \nrestart the program.", "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Hand); }

        }

        // HKB Bars update
        public void UpdateHealthBarImage()
        {
            try
            {
                // The canvas copies the background's size. With no background the null access
                // throws, and the empty catch leaves the old preview in place.
                Image BarraBase = HealthBarPicture.BackgroundImage;
                Image PreviewHealth = new Bitmap(BarraBase.Width, BarraBase.Height);

                // Integer division, so 45000 gives 4 and 29999 gives 2.
                int BarLength = Convert.ToInt32(HealthBars.Text) / 10000;
                string last = "";
                // Values 3 to 7 use base bar 3 plus the extra piece 3_0 to 3_4, so 5 gives 3_2.
                // Values above 7 use bar 8 plus 3_4. Values below 3 use bar 0, 1 or 2 with no
                // extra piece.
                if (BarLength >= 3 && BarLength <= 7)
                {
                    switch (BarLength)
                    {
                        case 3:
                            last = "3_0";
                            break;

                        case 4:
                            last = "3_1";
                            break;
                        case 5:
                            last = "3_2";
                            break;
                        case 6:
                            last = "3_3";
                            break;
                        case 7:
                            last = "3_4";
                            break;
                    }
                    BarLength = 3;
                }
                else if (BarLength > 7)
                {
                    BarLength = 8;
                    last = "3_4";
                }

                // The resource names are built from the bar value and the two combo box indices,
                // so every index the boxes offer needs a matching embedded PNG.
                Image Healthbar = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Packing_Tool.Resources.Image_Bars.HealthBar_" + BarLength + ".png"));
                Image Blast_number = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Packing_Tool.Resources.Image_Bars.HealthBar_Blast_" + BlastNumber.SelectedIndex + ".png"));
                Image Ki_Bars = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Packing_Tool.Resources.Image_Bars.HealthBar_Ki_" + SelectKiBar.SelectedIndex + ".png"));
                // The layers are drawn at the origin in order, so each later piece, the blast and
                // then the ki image, covers the earlier ones where they overlap.
                if (last != "")
                {
                    Image Health_Extra_Piece = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Packing_Tool.Resources.Image_Bars.HealthBar_" + last + ".png"));
                    using (Graphics g = Graphics.FromImage(PreviewHealth))
                    {
                        g.DrawImageUnscaled(Healthbar, new Point(0, 0));
                        g.DrawImageUnscaled(Health_Extra_Piece, new Point(0, 0));
                        g.DrawImageUnscaled(Blast_number, new Point(0, 0));
                        g.DrawImageUnscaled(Ki_Bars, new Point(0, 0));
                    }
                    HealthBarPicture.Image = PreviewHealth;
                }
                else
                {
                    // Same layering without the extra piece.
                    using (Graphics g = Graphics.FromImage(PreviewHealth))
                    {
                        g.DrawImageUnscaled(Healthbar, new Point(0, 0));
                        g.DrawImageUnscaled(Blast_number, new Point(0, 0));
                        g.DrawImageUnscaled(Ki_Bars, new Point(0, 0));
                    }
                    HealthBarPicture.Image = PreviewHealth;
                }
            }
            catch { }
        }


        // Character PreGame Events (BT2)

        public void Progress_SelectChara(object sender, System.EventArgs e)
        {
            try
            {
                // With no selection, index 0 is used.
                if (Progress_CharaSelect.SelectedIndex == -1) { Progress_CharaSelect.SelectedIndex = 0; }
                int aa = Progress_CharaSelect.SelectedIndex;
                // Indexes above 129 reset the box to 0 instead of loading a record.
                if (aa <= 129)
                {
                    Progress_CharaImg.Image = Image.FromFile(Path.Combine(ExePath, "resource/images/MinisBT2/" + aa + ".png"));

                    var miniatura = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Packing_Tool.Resources.Image_Bars_BT2.HealthBar_0_Base.png");
                    Progress_HealthImg.BackgroundImage = new Bitmap(miniatura);

                    // Same 16-byte record layout and offset scheme as the HKB editor.
                    byte[] HUD_Stats_Info = F.GetBytesFromFile(OpenedTempFile, 16 * aa, 16);

                    var value = C.GetIntFrom4Bytes(0, HUD_Stats_Info);
                    Progress_HealthBox.Text = value.ToString();
                    // Ki is divided by 20000 into an index, as in ChangeCharaHKB. Bytes 8 and 9
                    // are used as indexes directly.
                    Progress_KiBars.SelectedIndex = (C.GetIntFrom4Bytes(4, HUD_Stats_Info) / 20000);
                    Progress_EZSlots.SelectedIndex = HUD_Stats_Info[8];
                    Progress_Costumes.SelectedIndex = HUD_Stats_Info[9];
                    bool[] Bits;

                    // Bytes 10 and 11 are each spread over eight checkboxes, with Bits[0] to
                    // Bits[7] going to the suffixes A to H.
                    Bits = C.ByteToBoolArray(HUD_Stats_Info, 10);
                    Progress_0x0A_A.Checked = Bits[0]; Progress_0x0A_B.Checked = Bits[1]; Progress_0x0A_C.Checked = Bits[2];
                    Progress_0x0A_D.Checked = Bits[3]; Progress_0x0A_E.Checked = Bits[4]; Progress_0x0A_F.Checked = Bits[5];
                    Progress_0x0A_G.Checked = Bits[6]; Progress_0x0A_H.Checked = Bits[7];

                    Bits = C.ByteToBoolArray(HUD_Stats_Info, 11);
                    Progress_0x0B_A.Checked = Bits[0]; Progress_0x0B_B.Checked = Bits[1]; Progress_0x0B_C.Checked = Bits[2];
                    Progress_0x0B_D.Checked = Bits[3]; Progress_0x0B_E.Checked = Bits[4]; Progress_0x0B_F.Checked = Bits[5];
                    Progress_0x0B_G.Checked = Bits[6]; Progress_0x0B_H.Checked = Bits[7];

                    // Bytes 12 to 15 are restriction values. Anything above charaNames.Length
                    // selects the box's last item, and any other value is used as the index.
                    value = HUD_Stats_Info[12];
                    if (value > charaNames.Length) { Progress_Restr1.SelectedIndex = Progress_Restr1.Items.Count - 1; }
                    else { Progress_Restr1.SelectedIndex = value; }

                    value = HUD_Stats_Info[13];
                    if (value > charaNames.Length) { Progress_Restr2.SelectedIndex = Progress_Restr2.Items.Count - 1; }
                    else { Progress_Restr2.SelectedIndex = value; }

                    value = HUD_Stats_Info[14];
                    if (value > charaNames.Length) { Progress_Restr3.SelectedIndex = Progress_Restr3.Items.Count - 1; }
                    else { Progress_Restr3.SelectedIndex = value; }

                    value = HUD_Stats_Info[15];
                    if (value > charaNames.Length) { Progress_Restr4.SelectedIndex = Progress_Restr4.Items.Count - 1; }
                    else { Progress_Restr4.SelectedIndex = value; }
                }
                else
                {
                    Progress_CharaSelect.SelectedIndex = 0;
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand); }
        }

        // HUD Bars update
        public void UpdateHUDImage()
        {
            try
            {
                // The canvas copies the background's size; a missing background throws into the
                // empty catch.
                Image BarraBase = Progress_HealthImg.BackgroundImage;
                Image PreviewHealth = new Bitmap(BarraBase.Width, BarraBase.Height);

                int BarLength = Convert.ToInt32(Progress_HealthBox.Text) / 10000;
                string last = "";
                // Same scheme as UpdateHealthBarImage, shifted by one. Values 4 to 8 use bar 4
                // plus 4_0 to 4_4, so 62000 gives 6 and then 4_2. Values above 8 use bar 8 plus
                // 4_4.
                if (BarLength >= 4 && BarLength <= 8)
                {
                    switch (BarLength)
                    {
                        case 4:
                            last = "4_0";
                            break;
                        case 5:
                            last = "4_1";
                            break;
                        case 6:
                            last = "4_2";
                            break;
                        case 7:
                            last = "4_3";
                            break;
                        case 8:
                            last = "4_4";
                            break;
                    }
                    BarLength = 4;
                }
                else if (BarLength > 8)
                {
                    BarLength = 8;
                    last = "4_4";
                }

                Image Healthbar = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Packing_Tool.Resources.Image_Bars_BT2.HealthBar_" + BarLength + ".png"));
                // The blast layer is always image 0 here, with no control choosing it.
                Image Blast_number = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Packing_Tool.Resources.Image_Bars_BT2.HealthBar_Blast_0.png"));
                Image Ki_Bars = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Packing_Tool.Resources.Image_Bars_BT2.HealthBar_Ki_" + Progress_KiBars.SelectedIndex + ".png"));
                if (last != "")
                {
                    Image Health_Extra_Piece = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Packing_Tool.Resources.Image_Bars_BT2.HealthBar_" + last + ".png"));
                    using (Graphics g = Graphics.FromImage(PreviewHealth))
                    {
                        g.DrawImageUnscaled(Healthbar, new Point(0, 0));
                        g.DrawImageUnscaled(Health_Extra_Piece, new Point(0, 0));
                        g.DrawImageUnscaled(Blast_number, new Point(0, 0));
                        g.DrawImageUnscaled(Ki_Bars, new Point(0, 0));
                    }
                    Progress_HealthImg.Image = PreviewHealth;
                }
                else
                {
                    using (Graphics g = Graphics.FromImage(PreviewHealth))
                    {
                        g.DrawImageUnscaled(Healthbar, new Point(0, 0));
                        g.DrawImageUnscaled(Blast_number, new Point(0, 0));
                        g.DrawImageUnscaled(Ki_Bars, new Point(0, 0));
                    }
                    Progress_HealthImg.Image = PreviewHealth;
                }
            }
            catch { }
        }

        // Update Character Params File ---------------------------------------------------------------------------------

        private void CNF3SeleccionarPJ(object sender, EventArgs e)
        {
            // Each record is 60 bytes. The check rejects any record whose end offset lies past
            // the end of the file.
            if (CharaBox.SelectedIndex * 60 + 60 > new FileInfo(OpenedTempFile).Length) { CharaBox.SelectedIndex = 0; return; }
            // With a 600-byte file, indexes 0 to 9 load, and index 10 needs 660 bytes and resets.
            CNF3ImgBox.Image = Image.FromFile(Path.Combine(ExePath, "resource/images/Big/" + CharaBox.SelectedIndex + ".png"));
            // Layout of the 60 bytes: two four-byte values at 0 and 4, two-byte fields at 0x08 to
            // 0x0E, seven four-byte EZ prices at 16 to 40, restriction bytes 44 to 47, and floats
            // at 0x30, 0x34 and 0x38.
            var infoCnf = F.GetBytesFromFile(OpenedTempFile, 60 * CharaBox.SelectedIndex, 60);
            CNF3_00.Text = C.GetIntFrom4Bytes(0, infoCnf).ToString();
            CNF3_04.Text = C.GetIntFrom4Bytes(4, infoCnf).ToString();
            TypeBox_08.SelectedIndex = C.TwoByteArrayToInt(0x08, infoCnf);
            CostumeBox_0A.Value = (decimal)C.TwoByteArrayToInt(0x0A, infoCnf);
            DPText_0C.Value = (decimal)C.TwoByteArrayToInt(0x0C, infoCnf);
            var value = C.TwoByteArrayToInt(0x0E, infoCnf);
            // Values at or above the last index select the last item, so with 5 items both 4 and 9
            // select index 4.
            if (value >= EZSpacesBox_0E.Items.Count - 1) { EZSpacesBox_0E.SelectedIndex = (EZSpacesBox_0E.Items.Count - 1); }
            else { EZSpacesBox_0E.SelectedIndex = value; }

            PriceEZ1.Text = C.GetIntFrom4Bytes(16, infoCnf).ToString();
            PriceEZ2.Text = C.GetIntFrom4Bytes(20, infoCnf).ToString();
            PriceEZ3.Text = C.GetIntFrom4Bytes(24, infoCnf).ToString();
            PriceEZ4.Text = C.GetIntFrom4Bytes(28, infoCnf).ToString();
            PriceEZ5.Text = C.GetIntFrom4Bytes(32, infoCnf).ToString();
            PriceEZ6.Text = C.GetIntFrom4Bytes(36, infoCnf).ToString();
            PriceEZ7.Text = C.GetIntFrom4Bytes(40, infoCnf).ToString();

            // Same clamp for each restriction byte; the last item therefore also stands for any
            // out-of-range value.
            if (infoCnf[44] >= RestrictionBox1.Items.Count - 1) { RestrictionBox1.SelectedIndex = (RestrictionBox1.Items.Count - 1); }
            else { RestrictionBox1.SelectedIndex = infoCnf[44]; }
            if (infoCnf[45] >= RestrictionBox2.Items.Count - 1) { RestrictionBox2.SelectedIndex = (RestrictionBox2.Items.Count - 1); }
            else { RestrictionBox2.SelectedIndex = infoCnf[45]; }
            if (infoCnf[46] >= RestrictionBox3.Items.Count - 1) { RestrictionBox3.SelectedIndex = (RestrictionBox3.Items.Count - 1); }
            else { RestrictionBox3.SelectedIndex = infoCnf[46]; }
            if (infoCnf[47] >= RestrictionBox4.Items.Count - 1) { RestrictionBox4.SelectedIndex = (RestrictionBox4.Items.Count - 1); }
            else { RestrictionBox4.SelectedIndex = infoCnf[47]; }

            // Invariant culture keeps '.' as the decimal separator whatever the system locale, and
            // the string contains no spaces, which the camera copy and paste rely on.
            CameraBox1.Text = C.ByteToFloat(infoCnf, 0x30).ToString(CultureInfo.InvariantCulture);
            CameraBox2.Text = C.ByteToFloat(infoCnf, 0x34).ToString(CultureInfo.InvariantCulture);
            CameraBox3.Text = C.ByteToFloat(infoCnf, 0x38).ToString(CultureInfo.InvariantCulture);
        }

        // Update Character Camera

        private void CopyCameraBtn_Click(object sender, EventArgs e)
        {
            // The three texts are joined with single spaces, and PasteCameraBtn_Click splits them
            // back on that space.
            CharCamera = CameraBox1.Text + " " + CameraBox2.Text + " " + CameraBox3.Text;
        }

        private void PasteCameraBtn_Click(object sender, EventArgs e)
        {
            // Only a stored string that is not empty is split. Parts 0 to 2 go back in order, so a
            // box text that itself contains a space would shift the parts.
            if (CharCamera != String.Empty)
            {
                CameraBox1.Text = CharCamera.Split(' ')[0];
                CameraBox2.Text = CharCamera.Split(' ')[1];
                CameraBox3.Text = CharCamera.Split(' ')[2];
            }
        }

        // File Edit - Character Params (BT3)
        // Import data from CNF3 files
        private void CopyCharInfo(object sender, EventArgs e)
        {
            // Keeps the whole 60-byte record of the selected character for PasteCharInfo.
            CharInfo = F.GetBytesFromFile(OpenedTempFile, 60 * CharaBox.SelectedIndex, 60);
        }

        private void PasteCharInfo(object sender, EventArgs e)
        {
            // A paste needs an earlier copy or import and a selected character.
            if (CharInfo == null) return;
            if (CharaBox.SelectedIndex < 0) return;
            F.UpdateBytesInFile(OpenedTempFile, CharInfo, 60 * CharaBox.SelectedIndex);
            // Reloads the controls from the file so they show the record just written.
            CNF3SeleccionarPJ(null,null);
        }

        private void ImportCharInfo(object sender, EventArgs e)
        {
            // Both a source record index and a target character must be chosen before the file
            // dialog opens.
            if (CharInfoImportBox.SelectedIndex < 0) return;
            if (CharaBox.SelectedIndex < 0) return;
            string selectedFile = F.OpenFile("Progress Chara Param (*.dat)|*.dat", "Select your Progress_Chara_Param File", "");
            // An empty path is taken as a cancelled dialog and nothing is changed.
            if (selectedFile == "") return;
            // The record is taken at 60 * index from the chosen file, so both files use the same
            // 60-byte layout. It also replaces CharInfo, so a later paste repeats it.
            CharInfo = F.GetBytesFromFile(selectedFile, 60 * CharInfoImportBox.SelectedIndex, 60);
            F.UpdateBytesInFile(OpenedTempFile, CharInfo, 60 * CharaBox.SelectedIndex);
            CNF3SeleccionarPJ(null, null);
        }


        //Selecciona los PJ segun las restricciones en su correspondiente CB del CNF3
        private void SelectCharaFromRestriction(object sender, EventArgs e)
        {
            //Chequea en cual restriccion cliqueaste
            string PicBoxRestriccion = ((PictureBox)sender).Name;
            // The clicked picture's name picks the restriction box. The last item, which the clamp
            // in CNF3SeleccionarPJ uses for out-of-range values, does not navigate. Any other
            // index is used directly as the character index.
            switch (PicBoxRestriccion)
            {
                case "BT3_RestrictionPic1":
                    if (RestrictionBox1.SelectedIndex != RestrictionBox1.Items.Count - 1)
                    {
                        CharaBox.SelectedIndex = (RestrictionBox1.SelectedIndex);
                    }
                    break;
                case "BT3_RestrictionPic2":

                    if (RestrictionBox2.SelectedIndex != RestrictionBox2.Items.Count - 1)
                    {
                        CharaBox.SelectedIndex = (RestrictionBox2.SelectedIndex);
                    }
                    break;
                case "BT3_RestrictionPic3":

                    if (RestrictionBox3.SelectedIndex != RestrictionBox3.Items.Count - 1)
                    {
                        CharaBox.SelectedIndex = (RestrictionBox3.SelectedIndex);
                    }
                    break;
                case "BT3_RestrictionPic4":

                    if (RestrictionBox4.SelectedIndex != RestrictionBox4.Items.Count - 1)
                    {
                        CharaBox.SelectedIndex = (RestrictionBox4.SelectedIndex);
                    }
                    break;
            } 
        }

        // File Edit - Z-Items (BT3) --------------------------------------------------------------------------

        //Cambiar Item
        private void CambiarItem(object sender, EventArgs e)
        {
            // Records are 40 bytes, read at 40 times the selected index.
            var infoZI = F.GetBytesFromFile(OpenedTempFile, 40 * ItemListBox.SelectedIndex, 40);
            List<Control> cbControls = new List<Control>();
            // Checkboxes are looked up by name among all controls under the tab page.
            cbControls = GetAllSubControls(TabPage_ZITems);
            // Bytes 0 to 3 are single-byte fields. Offsets 4 and 8 are four-byte values, with the
            // one at 8 used as an index. Offsets 0x0C to 0x12 are four two-byte stats.
            ItemTipo.SelectedIndex = (int)infoZI[0x0];
            ItemID.Text = infoZI[0x1].ToString();
            ItemLevel.SelectedIndex = infoZI[0x2];
            ItemEspacios.SelectedIndex = infoZI[0x3];
            ItemPrice.Text = C.GetIntFrom4Bytes(0x4, infoZI).ToString();
            ItemEnable.SelectedIndex = C.GetIntFrom4Bytes(0x8, infoZI);
            ItemAttack.Text = C.TwoByteArrayToInt(0xC, infoZI).ToString();
            ItemDefense.Text = C.TwoByteArrayToInt(0xE, infoZI).ToString();
            ItemKi.Text = C.TwoByteArrayToInt(0x10, infoZI).ToString();
            ItemSuper.Text = C.TwoByteArrayToInt(0x12, infoZI).ToString();

            byte[] tempFlags = new byte[4];
            bool[] Bits = new bool[8];
            // Five four-byte groups from 0x14 to 0x27 fill the record exactly up to its 40th byte.
            for (int y = 0; y < 5; y++)
            {
                tempFlags[0] = infoZI[0x14 + (y * 4)];
                tempFlags[1] = infoZI[0x15 + (y * 4)];
                tempFlags[2] = infoZI[0x16 + (y * 4)];
                tempFlags[3] = infoZI[0x17 + (y * 4)];

                // Each group passes through C.processArray before its bits are spread, so the
                // checkbox names follow the order that call returns.
                tempFlags = C.processArray(tempFlags);
                for (int z = 0; z < 4; z++)
                {
                    Bits = C.ByteToBoolArray(tempFlags, z);
                    // Iterate z-items params and check for checkboxes
                    for (int x = 0; x < 8; x++)
                    {
                        // The number in the name is the decimal byte offset. For y=1 and z=2 it is
                        // 0x14 + 2 + 4 = 26, giving "Item26Param1" to "Item26Param8". All 160
                        // names from Item20 to Item39 must exist on the tab page, because there is
                        // no catch here.
                        var CheckBoxName = "Item" + (0x14 + z + y * 4) + "Param" + (x + 1);
                        ((cbControls.Find(c => c.Name.Equals(CheckBoxName)) as CheckBox)).Checked = Bits[x];

                    }
                }
            }
        }

        #endregion
    }
}
