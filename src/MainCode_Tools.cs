/*
 * Runs the tool's batch menu actions: it exports every texture in DBT and CDBT files under a
 * folder to PNG or BMP, builds a DBT from a folder of images, rewrites 8-byte entries in ANM and
 * CANM animation files, converts hurtbox records between .mdl and Wavefront OBJ, reads and writes
 * AFL name lists, and opens the swap page. Folder-wide jobs are started by a handler that creates
 * NewProgressWindow and a new BackgroundWorker in the shared BgWorker field, wires its DoWork,
 * ProgressChanged and RunWorkerCompleted handlers, and then calls RunWorkerAsync. The shared
 * OpenedTempFile path is pointed at each file being worked on and set back or restored afterwards.
 * Compressed inputs are copied into the temp folder and expanded with Encrypt.descomprimir before
 * their bytes are read.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Globalization;


namespace Packing_Tool {
    public partial class MainCode : Form {
        #region DBT FUNCTIONS

        #region OPEN FOLDER
        /// <summary>
        /// Starts DBTExportFolder_DoWork on a chosen folder, in the format named by the clicked
        /// menu item (exportAsPNG or exportAsBMP).
        /// </summary>
        public void DBTExportFolder(object sender, EventArgs e)
        {
            string ArgumentoEntrada = F.OpenFolder("Select the Folder with the DBT Files");
            if (ArgumentoEntrada == "")
            {
                return;
            }

            NewProgressWindow = new ProgressWindow();
            NewProgressWindow.Show();
            // The bar's maximum counts every file in all subfolders, not just DBT files, because
            // DoWork reports one step for each enumerated file.
            NewProgressWindow.SetProgressBarParams(Directory.EnumerateFiles(ArgumentoEntrada, "*.*", SearchOption.AllDirectories).Count());

            BgWorker = new BackgroundWorker();
            BgWorker.WorkerReportsProgress = true;

            BgWorker.DoWork += new DoWorkEventHandler(DBTExportFolder_DoWork);
            BgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DBTExportFolder_Completed);
            BgWorker.ProgressChanged += new ProgressChangedEventHandler(Default_ReportProgress);

            // Index 0 is the folder and index 1 the clicked item's Name, which DoWork switches on.
            // The handler must be attached to a ToolStripMenuItem, because its Name is read here.
            BgWorker.RunWorkerAsync(new string[] { ArgumentoEntrada, (sender as ToolStripMenuItem).Name });
        }
        /// <summary>
        /// Matches files by the substring ".dbt" or ".cdbt" anywhere in the path, ignoring case.
        /// For each match it loads the textures with OpenDBT and then reads ImagesDBT and
        /// NumeroDeTexturas. Each texture goes to a folder next to the source with the source's
        /// name. For example, maps/hero.dbt with three textures gives maps/hero/Image_1 to Image_3.
        /// A mode name other than the two cases writes nothing, but the file still counts as found.
        /// </summary>
        public void DBTExportFolder_DoWork(object sender, DoWorkEventArgs e)
        {
            bool success = true;
            String[] args = e.Argument as String[];
            Boolean foundPack = false;
            int i = 0;
            foreach (var dir in Directory.EnumerateFiles(args[0], "*.*", SearchOption.AllDirectories))
            {
                BgWorker.ReportProgress(i++);
                if (dir.IndexOf(".dbt", StringComparison.OrdinalIgnoreCase) >= 0 || dir.IndexOf(".cdbt", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    foundPack = true;
                    // OpenedTempFile is set to the file to load before OpenDBT runs. For CDBT it
                    // is moved to the expanded temp copy below.
                    OpenedTempFile = dir;
                    if (dir.IndexOf(".cdbt", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // Every CDBT uses the same temp names, so each one overwrites the previous
                        // copy. The expanded data is expected at CompressedImage.dbt in the temp
                        // folder.
                        string targetto = System.IO.Path.GetTempPath() + "CompressedImage.cdbt";
                        byte[] Placid = File.ReadAllBytes(dir);
                        System.IO.File.WriteAllBytes(targetto, Placid);
                        Encrypt.descomprimir(targetto, Path.GetDirectoryName(targetto));
                        OpenedTempFile = System.IO.Path.GetTempPath() + "CompressedImage.dbt";
                    }
                    OpenDBT(typeModel);
                    System.IO.Directory.CreateDirectory(Path.GetDirectoryName(dir) + "/" + Path.GetFileNameWithoutExtension(dir));
                    for (int j = 0; j < NumeroDeTexturas; j++)
                    {
                        string toSave = Path.GetDirectoryName(dir) + "/" + Path.GetFileNameWithoutExtension(dir) + "/Image_" + (j + 1);
                        string mode = args[1];
                        switch (mode)
                        {
                            case "exportAsPNG":
                                // The copy made by new Bitmap is saved and disposed for each
                                // texture, so its GDI memory is not held across the loop.
                                Bitmap img = new Bitmap(ImagesDBT[j].Imagen);
                                img.Save(toSave + ".png", ImageFormat.Png);
                                img.Dispose();
                                break;
                            case "exportAsBMP":
                                // Builds the BMP by hand: the PlantillaBMP header template, then a
                                // 1024-byte palette area (256 entries of 4 bytes), then the raw
                                // Bytexture bytes. With a 54-byte template and a 128x128 image of
                                // 16384 bytes, the file size is 54+1024+16384 = 17462. ImagenBMP
                                // and bloque are shared fields and are rebuilt for each image.
                                int headerpixelCount = 1024;
                                int pixelCount = ImagesDBT[j].Bytexture.Length;
                                ImagenBMP = new byte[PlantillaBMP.Length + headerpixelCount + pixelCount];
                                for (int i2 = 0; i2 < PlantillaBMP.Length; i2++)
                                    ImagenBMP[i2] = PlantillaBMP[i2];

                                //File Fix
                                bloque = C.HexToByte(C.IntToHex8(PlantillaBMP.Length + headerpixelCount + pixelCount));
                                // Each field is written as bloque[3] down to bloque[0], reversing
                                // the four bytes from C.HexToByte into the little-endian order
                                // that BMP header fields use. Offset 2 is the file size, as in the
                                // standard BMP file header.
                                ImagenBMP[2] = bloque[3];
                                ImagenBMP[3] = bloque[2];
                                ImagenBMP[4] = bloque[1];
                                ImagenBMP[5] = bloque[0];
                                // Header Size Fix
                                bloque = C.HexToByte(C.IntToHex8(PlantillaBMP.Length + headerpixelCount));
                                // Offset 10 is where pixel data starts: the template plus the
                                // palette area.
                                ImagenBMP[10] = bloque[3];
                                ImagenBMP[11] = bloque[2];
                                ImagenBMP[12] = bloque[1];
                                ImagenBMP[13] = bloque[0];
                                // Image Width
                                bloque = C.HexToByte(C.IntToHex8(ImagesDBT[j].Width));
                                // Offsets 18 and 22 hold width and height in the info header. A
                                // positive height means rows are read bottom-up, and the texture
                                // bytes are copied unchanged.
                                ImagenBMP[18] = bloque[3];
                                ImagenBMP[19] = bloque[2];
                                ImagenBMP[20] = bloque[1];
                                ImagenBMP[21] = bloque[0];
                                // Image Height
                                bloque = C.HexToByte(C.IntToHex8(ImagesDBT[j].Height));
                                ImagenBMP[22] = bloque[3];
                                ImagenBMP[23] = bloque[2];
                                ImagenBMP[24] = bloque[1];
                                ImagenBMP[25] = bloque[0];
                                // Real Image Size
                                bloque = C.HexToByte(C.IntToHex8(pixelCount));
                                ImagenBMP[34] = bloque[3];
                                ImagenBMP[35] = bloque[2];
                                ImagenBMP[36] = bloque[1];
                                ImagenBMP[37] = bloque[0];
                                // PaletteType 8 gives 16 colours, and 16 or any other value gives
                                // 256. A 16-colour palette still gets the full 1024-byte palette
                                // area, so the pixel offset does not change.
                                int totalPaletteColors = 256;
                                switch (ImagesDBT[j].PaletteType) {
                                    case 8:
                                        totalPaletteColors = 16;
                                        break;
                                    case 16:
                                        totalPaletteColors = 256;
                                        break;
                                }
                                // Number of Colors
                                bloque = C.HexToByte(C.IntToHex8(totalPaletteColors));
                                ImagenBMP[46] = bloque[3];
                                ImagenBMP[47] = bloque[2];
                                ImagenBMP[48] = bloque[1];
                                ImagenBMP[49] = bloque[0];
                                //Important Colors
                                ImagenBMP[50] = bloque[3];
                                ImagenBMP[51] = bloque[2];
                                ImagenBMP[52] = bloque[1];
                                ImagenBMP[53] = bloque[0];

                                // Palette
                                byte[] Paleta = ImagesDBT[j].BytePal;
                                // The palette starts at 54, right after the 14-byte file header
                                // and the 40-byte info header. BytePal is copied as is.
                                for (int i2 = 0; i2 < Paleta.Length; i2++)
                                    ImagenBMP[54 + i2] = Paleta[i2];
                                //Alpha Channel
                                for (int i2 = 0; i2 < ImagesDBT[j].Alph.Length; i2++)
                                    ImagenBMP[57 + i2 * 4] = ImagesDBT[j].Alph[i2];
                                //Image Print
                                byte[] Target = ImagesDBT[j].Bytexture;
                                for (int i2 = 0; i2 < Target.Length; i2++)
                                    ImagenBMP[PlantillaBMP.Length + headerpixelCount + i2] = Target[i2];
                                File.WriteAllBytes(toSave + ".bmp", ImagenBMP);
                                break;
                        }
                    }
                }
            }
            // e.Result is true when at least one matching file was found and false when none was.
            // The completed handler turns this into a message.
            if (foundPack)
            {
                if (foundPack == success)
                {
                    e.Result = true;
                }
            }
            else
            {
                e.Result = false;
            }
            // OpenedTempFile was pointed at each exported file above. It is set back to Temp.bt3
            // in the temp folder so it no longer points at the last one.
            OpenedTempFile = System.IO.Path.Combine(System.IO.Path.GetTempPath() + "Temp.bt3");
        }
        public void DBTExportFolder_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            NewProgressWindow.Close();
            // A bool result turns into the text "True" or "False", which the switch matches.
            string stext = e.Result.ToString();
            switch (stext)
            {
                case "True":
                    MessageBox.Show("Done!", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    break;
                case "False":
                    MessageBox.Show("There wasn't any dbt file in that Folder", "No dbt found", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    break;
            }
        }
        #endregion

        #region CREATE DBT
        /// <summary>
        /// Runs on the UI thread. It keeps a copy of the current OpenedTempFile in SSTemp.bt3,
        /// replaces OpenedTempFile with a 32-byte placeholder, adds each file from the chosen
        /// folder through ConvertirPNGtoBMP, and copies the result out as Result.DBT. It then puts
        /// the saved copy back.
        /// </summary>
        public void DBTCreate(object sender, EventArgs e)
        {
            string folder = F.OpenFolder("Select Folder with indexed PNG files");
            if (folder == "")
                return;
            string tempfile = Path.Combine(Path.GetTempPath(), "SSTemp.bt3");
            // The backup is only made if the temp file exists. Without one, nothing is restored at
            // the end.
            if (File.Exists(OpenedTempFile))
                File.Copy(OpenedTempFile, tempfile, true);
            byte[] placeholder = new byte[32];
            // The placeholder is all zero except the value 8, written at offset 4 by
            // C.UpdateIntToByteArray.
            C.UpdateIntToByteArray(placeholder, 4, 08);
            File.WriteAllBytes(OpenedTempFile, placeholder);
            // The placeholder holds no image yet, so the list of any file opened before is dropped.
            ImagesDBT.Clear();
            ImageList.Items.Clear();
            var di = new DirectoryInfo(folder);
            // Natural sort: each run of digits is padded to four digits before comparing, so
            // img2.png (img0002.png) comes before img10.png (img0010.png). GetFiles takes every
            // file in the top folder only, whatever its extension.
            var files = di.GetFiles()
                .OrderBy(file => Regex.Replace(file.Name, @"\d+", m => m.Value.PadLeft(4, '0')))
                .ToArray();
            foreach (FileInfo digits in files)
            {
                ConvertirPNGtoBMP(digits.FullName, true);
                // The selection only moves forward while it is before the last item, so
                // SelectedIndex never goes past the end of the list.
                if (ImageList.SelectedIndex < ImageList.Items.Count - 1)
                    ImageList.SelectedIndex++;
            }
            // An earlier Result.DBT in the folder is replaced.
            File.Copy(OpenedTempFile, Path.Combine(folder, "Result.DBT"), true);
            // The temp file is deleted first, so the File.Copy below, which does not overwrite,
            // can put the backup back.
            File.Delete(OpenedTempFile);
            if (File.Exists(tempfile))
            {
                File.Copy(tempfile, OpenedTempFile);
                File.Delete(tempfile);
            }
            MessageBox.Show("DBT Created Succesfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        #endregion

        #region ANM TAIL FUNCTIONS
        public void ANMTailEdit(object sender, EventArgs e)
        {
            string selectedFolder = F.OpenFolder("Open a Folder full of animation Files");
            if (selectedFolder != "")
            {
                MessageBox.Show("Please wait, this could take a while", "Long Task", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                NewProgressWindow = new ProgressWindow();
                NewProgressWindow.Show();
                // Counts only top-level files, matching the non-recursive enumeration in
                // ANMTailEdit_DoWork.
                NewProgressWindow.SetProgressBarParams(Directory.EnumerateFiles(selectedFolder).Count());
                BgWorker = new BackgroundWorker();
                BgWorker.WorkerReportsProgress = true;
                BgWorker.WorkerSupportsCancellation = true;
                BgWorker.DoWork += new DoWorkEventHandler(ANMTailEdit_DoWork);
                BgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ANMTailEdit_Complete);
                BgWorker.ProgressChanged += new ProgressChangedEventHandler(Default_ReportProgress);
                BgWorker.RunWorkerAsync(selectedFolder);
            }
        }
        /// <summary>
        /// For each .anm or .canm file (the extension is matched with case) larger than 80 bytes,
        /// it reads four 16-bit values starting at offset 14. Each value times 4 is the offset of a
        /// block. The block holds a 16-bit entry count at +2 and 8-byte entries from +4. Any entry
        /// equal to Walk_80 is replaced by the pattern for that slot, and the file is written back
        /// in place. For example, if the value at offset 14 is 16, the block is at 64, the count is
        /// at 66, and entries start at 68, 76, 84 and so on.
        /// </summary>
        public void ANMTailEdit_DoWork(object sender, DoWorkEventArgs e)
        {
            bool success = true;
            String selectedFolder = e.Argument as String;

            short QuantityTarget;

            byte[] SearchTarget = new byte[8];
            byte[] Walk_80 = new byte[] { 0xff, 0xff, 0xf7, 0xff, 0x7f, 0xff, 0xff, 0x37 };
            byte[] Run_145 = new byte[] { 0x67, 0xc4, 0x04, 0x12, 0x74, 0x1d, 0xdd, 0x38 };
            byte[] Back_300 = new byte[] { 0x00, 0x0f, 0x16, 0x73, 0x50, 0xca, 0x32, 0x37 };
            byte[] Attack_65 = new byte[] { 0xe3, 0x8e, 0xe6, 0xd3, 0x23, 0x44, 0x25, 0x37 };
            byte[] Stop_301 = new byte[] { 0xc2, 0x49, 0x57, 0xc4, 0x56, 0x19, 0x66, 0x36 };

            string SearchString = C.ByteToHex(Walk_80);
            bool foundAnimations = false;
            int i = 0;
            foreach (var dir in Directory.EnumerateFiles(selectedFolder))
            {
                BgWorker.ReportProgress(i++);
                string opened = System.IO.Path.GetTempPath() + "animfile";
                if (System.IO.Path.GetExtension(dir) == ".canm" || System.IO.Path.GetExtension(dir) == ".anm")
                {
                    // Files of 80 bytes or less are skipped and do not count as found.
                    if (File.ReadAllBytes(dir).Length > 80)
                    {
                        switch (System.IO.Path.GetExtension(dir))
                        {
                            case ".canm":
                                foundAnimations = true;
                                opened += ".canm";
                                byte[] Placid = File.ReadAllBytes(dir);
                                System.IO.File.WriteAllBytes(opened, Placid);
                                // The expanded copy is read from animfile.anm in the temp folder
                                // below. Plain .anm files are copied straight to that name.
                                Encrypt.descomprimir(opened, Path.GetDirectoryName(opened));
                                break;
                            case ".anm":
                                foundAnimations = true;
                                opened += ".anm";
                                byte[] Another = File.ReadAllBytes(dir);
                                System.IO.File.WriteAllBytes(opened, Another);
                                break;
                        }
                        byte[] ANMByte = File.ReadAllBytes(System.IO.Path.Combine(System.IO.Path.GetTempPath() + "animfile.anm"));
                        int totalFrames = 14;
                        for (int j = 0; j < 8; j += 2)
                        {
                            // BitConverter.ToInt16 reads in the machine's byte order, which is
                            // little-endian on x86 and x64.
                            int targetting = BitConverter.ToInt16(ANMByte, totalFrames + j) * 4;
                            QuantityTarget = BitConverter.ToInt16(ANMByte, targetting + 2);
                            int startingPoint = targetting + 4;
                            // Values at offsets 14, 16, 18 and 20 select Run_145, Back_300,
                            // Attack_65 and Stop_301 in that order.
                            switch (j)
                            {
                                case 0:
                                    SearchTarget = Run_145;
                                    break;
                                case 2:
                                    SearchTarget = Back_300;
                                    break;
                                case 4:
                                    SearchTarget = Attack_65;
                                    break;
                                case 6:
                                    SearchTarget = Stop_301;
                                    break;
                            }
                            for (int k = 0; k < QuantityTarget; k++)
                            {
                                byte[] candidate = new byte[8];
                                for (int t = 0; t < candidate.Length; t++)
                                {
                                    candidate[t] = ANMByte[startingPoint + t];
                                }
                                // Both patterns are turned into hex text by C.ByteToHex and
                                // compared as strings. Entries that don't match are left as they
                                // are.
                                if (C.ByteToHex(candidate) == SearchString)
                                {
                                    for (int t = 0; t < candidate.Length; t++)
                                    {
                                        ANMByte[startingPoint + t] = SearchTarget[t];
                                    }
                                }
                                startingPoint += 8;
                            }
                        }
                        switch (System.IO.Path.GetExtension(dir))
                        {
                            case ".canm":
                                string anotherTarget = System.IO.Path.GetTempPath() + "animfile.anm";
                                System.IO.File.WriteAllBytes(anotherTarget, ANMByte);
                                // The patched bytes are compressed again, and the result is read
                                // from animfile.canm in the temp folder to overwrite the source.
                                Encrypt.comprimir(Path.GetFullPath(anotherTarget));
                                byte[] Placid = File.ReadAllBytes(opened);
                                System.IO.File.WriteAllBytes(dir, Placid);
                                break;
                            case ".anm":
                                System.IO.File.WriteAllBytes(dir, ANMByte);
                                break;
                        }
                    }
                }
            }
            if (foundAnimations)
            {
                if (foundAnimations == success)
                {
                    e.Result = true;
                    return;
                }
            } else
            {
                e.Result = false;
            }
        }
        public void ANMTailEdit_Complete(object sender, RunWorkerCompletedEventArgs e)
        {
            NewProgressWindow.Close();
            if (e.Result.ToString() == "True")
            {
                MessageBox.Show("Process Complete!", "Done", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            } else
            {
                MessageBox.Show("There were no animations on that folder", "Not Found", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion
        #endregion
        #region MODEL FUNCTIONS
        /// <summary>
        /// Reads a 16-byte header and then records of 464 bytes. The count uses integer division,
        /// so a 944-byte file gives (944-16)/464 = 2 records, and trailing bytes are ignored. The
        /// OBJ goes into an OBJ subfolder and is named after the folder that holds the .mdl. Each
        /// record becomes a group named by its byte at +4 and the Parte3D entry at that index, so
        /// the byte must be a valid index into Parte3D.
        /// </summary>
        public void ConvertRendering2Obj(object sender, EventArgs e)
        {
            string mdlfile = F.OpenFile("Rendering File (*.mdl)|*.mdl", "Select a Rendering File", "");
            if (mdlfile != "")
            {
                string[] filepath = Path.GetDirectoryName(mdlfile).Split(System.IO.Path.DirectorySeparatorChar);
                string RenderName = filepath[filepath.Length - 1];
                Directory.CreateDirectory(Path.GetDirectoryName(mdlfile) + "/OBJ");
                using (StreamWriter writer = new StreamWriter(System.IO.Path.Combine(Path.GetDirectoryName(mdlfile) + "/OBJ/" + RenderName + "_HurtBox.obj")))
                {
                    string un = "#Obj Model Exported with Sparking Studio by Alex Moreno";
                    writer.WriteLine(un);
                    int counter = 1;
                    int Gettingstart = 16;
                    byte[] Printobj = File.ReadAllBytes(mdlfile);
                    for (int n = 0; n < (Printobj.Length - 16) / 464; n++)
                    {
                        un = "g " + Printobj[Gettingstart + 4] + "_" + Parte3D[Printobj[Gettingstart + 4]];
                        writer.WriteLine(un);
                        float centerx = C.ByteToFloat(Printobj, Gettingstart + 0x10);
                        // The Y and Z axes are negated on output. ConvertRendering2Mdl negates
                        // them again when reading back.
                        float centery = C.ByteToFloat(Printobj, Gettingstart + 0x14) * -1;
                        float centerz = C.ByteToFloat(Printobj, Gettingstart + 0x18) * -1;
                        // InvariantCulture with six decimals keeps '.' as the decimal separator
                        // whatever the system locale is.
                        un = "v " + centerx.ToString("0.000000", CultureInfo.InvariantCulture) + " " + centery.ToString("0.000000", CultureInfo.InvariantCulture) + " " + centerz.ToString("0.000000", CultureInfo.InvariantCulture);
                        writer.WriteLine(un);
                        // Stored points are offsets from the centre. Because centery is already
                        // negated, value - centery equals value + raw Y, which is then negated,
                        // and the same holds for Z.
                        float distbetweenx = C.ByteToFloat(Printobj, Gettingstart + 0x50) + centerx;
                        float distbetweeny = C.ByteToFloat(Printobj, Gettingstart + 0x54) - centery;
                        float distbetweenz = C.ByteToFloat(Printobj, Gettingstart + 0x58) - centerz;
                        un = "v " + distbetweenx.ToString("0.000000", CultureInfo.InvariantCulture) + " " + (distbetweeny * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (distbetweenz * -1).ToString("0.000000", CultureInfo.InvariantCulture);
                        writer.WriteLine(un);
                        for (int i = 0; i < 8; i++)
                        {
                            // Eight corner points sit at +0xD0 with a 16-byte stride, up to
                            // +0x140. Each record therefore writes ten v lines: the centre, the
                            // +0x50 point and eight corners.
                            distbetweenx = C.ByteToFloat(Printobj, Gettingstart + 0xD0 + i * 16) + centerx;
                            distbetweeny = C.ByteToFloat(Printobj, Gettingstart + 0xD4 + i * 16) - centery;
                            distbetweenz = C.ByteToFloat(Printobj, Gettingstart + 0xD8 + i * 16) - centerz;
                            un = "v " + distbetweenx.ToString("0.000000", CultureInfo.InvariantCulture) + " " + (distbetweeny * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (distbetweenz * -1).ToString("0.000000", CultureInfo.InvariantCulture);
                            writer.WriteLine(un);
                        }
                        for (int j = 0; j < 2; j++)
                        {
                            // OBJ indices are 1-based. The centre and the +0x50 point each get a
                            // one-point face, so for the first record these are "f 1 1 1" and "f 2
                            // 2 2".
                            un = "f " + counter + " " + counter + " " + counter;
                            writer.WriteLine(un);
                            counter++;
                        }
                        // counter now indexes the first corner. The twelve triangles split six
                        // groups of four corners into two triangles each: {0,1,2,3}, {4,5,6,7},
                        // {0,1,4,5}, {2,3,6,7}, {0,2,4,6} and {1,3,5,7}.
                        un = "f " + counter + " " + (counter + 1) + " " + (counter + 2);
                        writer.WriteLine(un);
                        un = "f " + (counter + 1) + " " + (counter + 2) + " " + (counter + 3);
                        writer.WriteLine(un);
                        un = "f " + (counter + 4) + " " + (counter + 5) + " " + (counter + 6);
                        writer.WriteLine(un);
                        un = "f " + (counter + 5) + " " + (counter + 6) + " " + (counter + 7);
                        writer.WriteLine(un);
                        un = "f " + (counter) + " " + (counter + 1) + " " + (counter + 4);
                        writer.WriteLine(un);
                        un = "f " + (counter + 1) + " " + (counter + 4) + " " + (counter + 5);
                        writer.WriteLine(un);
                        un = "f " + (counter + 2) + " " + (counter + 3) + " " + (counter + 6);
                        writer.WriteLine(un);
                        un = "f " + (counter + 3) + " " + (counter + 6) + " " + (counter + 7);
                        writer.WriteLine(un);
                        un = "f " + (counter) + " " + (counter + 2) + " " + (counter + 4);
                        writer.WriteLine(un);
                        un = "f " + (counter + 2) + " " + (counter + 4) + " " + (counter + 6);
                        writer.WriteLine(un);
                        un = "f " + (counter + 1) + " " + (counter + 3) + " " + (counter + 5);
                        writer.WriteLine(un);
                        un = "f " + (counter + 3) + " " + (counter + 5) + " " + (counter + 7);
                        writer.WriteLine(un);
                        // Together with the two steps above this advances 10 per record, matching
                        // the ten v lines, so the second record starts at index 11.
                        counter += 8;
                        Gettingstart += 464;
                    }
                }
                MessageBox.Show("Model Conversion Completed", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        /// <summary>
        /// Writes OBJ points back into a chosen .mdl in place, reversing ConvertRendering2Obj. The
        /// record count comes from the .mdl size, so the OBJ needs at least ten vertex lines per
        /// record in export order. Bytes outside the three point areas are kept from the original
        /// file.
        /// </summary>
        public void ConvertRendering2Mdl(object sender, EventArgs e)
        {
            string objfile = F.OpenFile("Rendering Obj File (*.obj)|*.obj", "Select a Rendering OBJ File", "");
            if (objfile != "")
            {
                string mdlfile = F.OpenFile("Rendering File (*.mdl)|*.mdl", "Select a Rendering File", "");
                if (mdlfile != "")
                {
                    byte[] Printobj = File.ReadAllBytes(mdlfile);
                    string[] indentifyobj = File.ReadAllLines(objfile);
                    List<string> indentifyLine = new List<string>();
                    for (int i = 0; i < indentifyobj.Length; i++)
                    {
                        // Lines containing "v " are taken as vertices, in file order. Line n*10 is
                        // the centre of record n, n*10+1 is the +0x50 point, and n*10+2 to n*10+9
                        // are the corners.
                        if (indentifyobj[i].Contains("v "))
                            indentifyLine.Add(indentifyobj[i]);
                    }
                    int Gettingstart = 16;
                    for (int n = 0; n < (Printobj.Length - 16) / 464; n++)
                    {
                        // Center
                        string[] VertexRaw = indentifyLine[n * 10].Split(' ');
                        float centerx = float.Parse(VertexRaw[1], CultureInfo.InvariantCulture);
                        float centery = float.Parse(VertexRaw[2], CultureInfo.InvariantCulture) * -1;
                        VertexRaw[2] = centery.ToString(CultureInfo.InvariantCulture);
                        float centerz = float.Parse(VertexRaw[3], CultureInfo.InvariantCulture) * -1;
                        VertexRaw[3] = centerz.ToString(CultureInfo.InvariantCulture);
                        byte[] Floating1 = C.StringFloatToByte(VertexRaw[1]);
                        byte[] Floating2 = C.StringFloatToByte(VertexRaw[2]);
                        byte[] Floating3 = C.StringFloatToByte(VertexRaw[3]);
                        for (int i = 0; i < 4; i++)
                        {
                            Printobj[Gettingstart + 0x10 + i] = Floating1[i];
                            Printobj[Gettingstart + 0x14 + i] = Floating2[i];
                            Printobj[Gettingstart + 0x18 + i] = Floating3[i];
                        }
                        // Vertex 1
                        VertexRaw = indentifyLine[n * 10 + 1].Split(' ');
                        // This undoes the export. With raw centre Y 1.5 and offset Y 0.25, the OBJ
                        // holds centre -1.5 and point -(0.25+1.5) = -1.75. Reading back gives
                        // centery 1.5 and (-1.75+1.5)*-1 = 0.25.
                        float modifiedx = float.Parse(VertexRaw[1], CultureInfo.InvariantCulture) - centerx;
                        float modifiedy = (float.Parse(VertexRaw[2], CultureInfo.InvariantCulture) + centery) * -1;
                        float modifiedz = (float.Parse(VertexRaw[3], CultureInfo.InvariantCulture) + centerz) * -1;
                        Floating1 = C.StringFloatToByte(modifiedx.ToString(CultureInfo.InvariantCulture));
                        Floating2 = C.StringFloatToByte(modifiedy.ToString(CultureInfo.InvariantCulture));
                        Floating3 = C.StringFloatToByte(modifiedz.ToString(CultureInfo.InvariantCulture));
                        for (int i = 0; i < 4; i++)
                        {
                            Printobj[Gettingstart + 0x50 + i] = Floating1[i];
                            Printobj[Gettingstart + 0x54 + i] = Floating2[i];
                            Printobj[Gettingstart + 0x58 + i] = Floating3[i];
                        }
                        // Vertices
                        for (int j = 2; j < 10; j++)
                        {
                            VertexRaw = indentifyLine[n * 10 + j].Split(' ');
                            modifiedx = float.Parse(VertexRaw[1], CultureInfo.InvariantCulture) - centerx;
                            modifiedy = (float.Parse(VertexRaw[2], CultureInfo.InvariantCulture) + centery) * -1;
                            modifiedz = (float.Parse(VertexRaw[3], CultureInfo.InvariantCulture) + centerz) * -1;
                            Floating1 = C.StringFloatToByte(modifiedx.ToString(CultureInfo.InvariantCulture));
                            Floating2 = C.StringFloatToByte(modifiedy.ToString(CultureInfo.InvariantCulture));
                            Floating3 = C.StringFloatToByte(modifiedz.ToString(CultureInfo.InvariantCulture));
                            for (int i = 0; i < 4; i++)
                            {
                                // 0xB0 + j*16 for j from 2 to 9 covers 0xD0 to 0x140, the same
                                // corner slots the export reads.
                                Printobj[Gettingstart + 0xB0 + j * 16 + i] = Floating1[i];
                                Printobj[Gettingstart + 0xB4 + j * 16 + i] = Floating2[i];
                                Printobj[Gettingstart + 0xB8 + j * 16 + i] = Floating3[i];
                            }
                        }
                        Gettingstart += 464;
                    }
                    File.WriteAllBytes(mdlfile, Printobj);
                    MessageBox.Show("Model Conversion Completed", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }
        #endregion
        #region AFL FUNCTIONS
        /// <summary>
        /// DoWork handler that reads AFLFiles names of 32 bytes each, starting at offset 0x10 of
        /// OpenedTempFile. Entry 2, for example, starts at 0x10 + 2*32 = 0x50. NUL bytes are
        /// removed and each name is appended as a line to the shared AFLString, which is not
        /// cleared here. The name is also reported with its index.
        /// </summary>
        public void ReadAFL(object sender, DoWorkEventArgs e)
        {
            string target = "";
            byte[] GetAFLEntries = File.ReadAllBytes(OpenedTempFile);
            int counter = 0x10;
            for (int i = 0; i < AFLFiles; i++)
            {
                target = Encoding.ASCII.GetString(GetAFLEntries, counter, 32);
                target = target.Replace("\0", string.Empty);
                AFLString.AppendLine(target);
                BgWorker.ReportProgress(i, target);
                counter += 32;
            }
        }
        /// <summary>
        /// DoWork handler that builds a buffer of AFLFiles 32-byte slots after a 16-byte header and
        /// writes it over OpenedTempFile. With AFLFiles = 3 the file is 112 bytes, with slots at
        /// 0x10, 0x30 and 0x50. A fourth line stops the loop because counter reaches 0x70.
        /// </summary>
        public void MakeAFL(object sender, DoWorkEventArgs e)
        {
            string[] text = e.Argument as String[];
            byte[] getText = new byte[AFLFiles * 32 + 0x10];
            getText[0] = 0x41;
            getText[1] = 0x46;
            getText[2] = 0x4C;
            getText[4] = 0x01;
            for (int i = 0; i < 4; i++)
                getText[i + 8] = 0xFF;
            C.IntToByteArray(AFLFiles);
            // The entry count takes the four header bytes at 0xC.
            Array.Copy(C.IntToByteArray(AFLFiles), 0, getText, 0xC, 4);
            int counter = 0x10;
            int i2 = 0;
            foreach (var str in text)
            {
                // Writing stops at the first empty line or when the slots run out. Slots left
                // unfilled stay zero.
                if (str == "" || counter >= getText.Length)
                    break;
                BgWorker.ReportProgress(i2);
                // Encoding.ASCII turns characters outside ASCII into '?'.
                byte[] AFL_CurrentString = Encoding.ASCII.GetBytes(str);
                // At most 31 bytes are copied into a 32-byte slot, so at least one zero byte
                // always ends each name.
                if (AFL_CurrentString.Length <= 0x1F)
                    Array.Copy(AFL_CurrentString, 0, getText, counter, AFL_CurrentString.Length);
                else
                    Array.Copy(AFL_CurrentString, 0, getText, counter, 0x1F);
                counter += 0x20;
                i2++;
            }
            File.WriteAllBytes(OpenedTempFile, getText);
        }
        /// <summary>
        /// Sets Value without clamping, so reported values must stay within the bar's range.
        /// </summary>
        public void AFL_UpdateProgress(object sender, ProgressChangedEventArgs e) { NewProgressWindow.ProgressBar_Main.Value = e.ProgressPercentage; }
        /// <summary>
        /// Shared by the swap, convert and AFL save workers. They report raw counts against the
        /// maximum given to SetProgressBarParams, and some count past it, so the bar stops there.
        /// </summary>
        public void Default_ReportProgress(object sender, ProgressChangedEventArgs e) { NewProgressWindow.ProgressBar_Main.Value = Math.Min(e.ProgressPercentage, NewProgressWindow.ProgressBar_Main.Maximum); }
        public void Default_Complete(object sender, RunWorkerCompletedEventArgs e)
        {
            NewProgressWindow.Close();
            // These workers set no e.Result. An exception thrown in DoWork arrives here in e.Error.
            if (e.Error != null)
                MessageBox.Show("Exception Occured: " + e.Error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                MessageBox.Show("Process Complete!", "Done", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        public void AFL_CloseProgress_Open(object sender, RunWorkerCompletedEventArgs e)
        {
            // Shows the names collected by ReadAFL and turns on editing and saving.
            AFLTextBox.Text = AFLString.ToString();
            AFLTextBox.Enabled = true;
            NewProgressWindow.Close();
            QuickSaveBtn.Enabled = true;
            saveAsBtn.Enabled = true;
            // An ItemSize of (0, 1) shrinks the tab headers to almost nothing while the pages stay
            // shown.
            TabControlManager.ItemSize = new Size(0, 1);
            TabControlManager.Visible = true;
            MessageBox.Show("File Loaded Successfully", "Ready", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        public void AFL_CloseProgress_MakeExistent(object sender, RunWorkerCompletedEventArgs e)
        {
            NewProgressWindow.Close();
            // Copies the rebuilt temp file over OpenedFile.
            F.QuickSave(OpenedFile, OpenedTempFile);
            AFLTextBox.Enabled = true;
        }
        public void AFL_CloseProgress_MakeNew(object sender, RunWorkerCompletedEventArgs e)
        {
            NewProgressWindow.Close();
            string save = F.SaveNewFile(File.ReadAllBytes(OpenedTempFile), OpenedExt);
            AFLTextBox.Enabled = true;
            if (save != "")
            {
                // The new path becomes OpenedFile, so later quick saves go to it.
                OpenedFile = save;
                MessageBox.Show("Saved Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        void FindAndReplaceText(object sender, EventArgs e) //AFL EDIT EVENT
        {
            // StringBuilder.Replace throws on an empty search string, so an empty search box does
            // nothing.
            if (string.IsNullOrEmpty(AFLFindText.Text))
                return;
            StringBuilder textevent = new StringBuilder(AFLTextBox.Text);
            // Replaces every occurrence, with case and ordinal matching.
            textevent.Replace(AFLFindText.Text, AFLReplaceText.Text);
            AFLTextBox.Text = textevent.ToString();
        }
        #endregion
        #region Swap Tool

        public void FullSwap(object sender, EventArgs e)
        {
            // Define Buttons and Lists
            if (TabControlManager.Visible == true)
            {
                GoBackBtn.Enabled = true;
                GoBackBtn.Visible = true;
                SelectedTabPage = TabControlManager.SelectedTab;
            }
            CheckFileList();
            TabControlManager.SelectedTab = TabPage_SwapTool;
            TabControlManager.ItemSize = new Size(0, 1);
            TabControlManager.Visible = true;
        }
        /// <summary>
        /// Checks items 1 to 16 and then flips every item. Items 1 to 16 end up unchecked and all
        /// others are flipped from their earlier state. Starting with nothing checked, item 0 and
        /// items from 17 on end up checked. The list needs at least 17 items.
        /// </summary>
        public void CheckFileList()
        {
            for (int i = 0; i < 16; i++)
                SwapList.SetItemChecked(i + 1, true);
            for (int i = 0; i < SwapList.Items.Count; i++)
                SwapList.SetItemChecked(i, !SwapList.GetItemChecked(i));
        }
        public void swapInvertSelect(object sender, EventArgs e)
        {
            // Chooses the action by the clicked button's Name. Other names do nothing.
            string selected = (sender as Button).Name;
            switch(selected)
            {
                case "Swap_Invert":
                    for (int i = 0; i < SwapList.Items.Count; i++)
                        SwapList.SetItemChecked(i, !SwapList.GetItemChecked(i));
                    break;
                case "Swap_AllLPS_JP":
                    // Checks 100 items, indices 52 to 151, and leaves the rest unchanged. The US
                    // range below covers 152 to 251, so the list needs at least 252 items.
                    for (int i = 52; i < 152; i++)
                        SwapList.SetItemChecked(i, true);
                    break;
                case "Swap_AllLPS_US":
                    for (int i = 152; i < 252; i++)
                        SwapList.SetItemChecked(i, true);
                    break;
            }
            
        }
        public void swapSelectAll(object sender, EventArgs e)
        {
            for (int i = 0; i < SwapList.Items.Count; i++)
                SwapList.SetItemChecked(i, true);
        }
        public void swapFiles(object sender, EventArgs e)
        {
            string fileSource = F.OpenFile("Packed File (.pak)|*.pak", "Select the Source File", "");
            if (fileSource == "")
                return;
            // The bar's maximum is two steps per .pak in the source's folder, plus one more for
            // each path without "_anm", "_Voice" or "_eff" (case-sensitive, and checked on the
            // full path). With 10 files of which 3 are _anm, that gives 20 + 7 = 27.
            int numberofFiles = Directory.EnumerateFiles(Path.GetDirectoryName(fileSource), "*.pak").Count() * 2;
            foreach (var dir in Directory.EnumerateFiles(Path.GetDirectoryName(fileSource), "*.pak")) {
                if (!dir.Contains("_anm") && !dir.Contains("_Voice") && !dir.Contains("_eff"))
                    numberofFiles++;
            }
            NewProgressWindow = new ProgressWindow();
            NewProgressWindow.Show();
            NewProgressWindow.SetProgressBarParams(numberofFiles);
            BgWorker = new BackgroundWorker();
            BgWorker.WorkerReportsProgress = true;
            BgWorker.WorkerSupportsCancellation = true;
            BgWorker.DoWork += new DoWorkEventHandler(swapfunction);
            BgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Default_Complete);
            BgWorker.ProgressChanged += new ProgressChangedEventHandler(Default_ReportProgress);
            // Only the source path is passed. Default_ReportProgress caps the reported counts at
            // the bar's maximum.
            BgWorker.RunWorkerAsync(fileSource);
        }
        #endregion
    }
}
