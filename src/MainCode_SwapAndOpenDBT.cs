/*
 * Holds background jobs that unpack, edit and repack .pak archives, plus a reader that fills the
 * texture list from an opened DBT buffer. Each menu handler asks for folders, sizes a
 * ProgressWindow, then starts the shared BgWorker field with its own DoWork method and the common
 * Default_Complete and Default_ReportProgress handlers. The DoWork methods report progress through
 * that same BgWorker field, so it must be assigned before the work starts. OpenDBT reads
 * OpenedTempFile, walks a table of 64-byte image entries (or a linked chain for stages), then
 * writes summed length totals back into the temp file.
 */
using System;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Media;
using System.Collections.Generic;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        /// <summary>
        /// For every pak beside the source pak, except _anm, _Voice and _eff ones, it calls
        /// Archivo.ProcessFile. It then copies the checked files from the folder named after the
        /// source pak into every sibling folder, repacks and deletes each sibling, and finally
        /// deletes the source folder.
        /// </summary>
        public void swapfunction(object sender, DoWorkEventArgs e)
        {
            string ArgumentoEntrada = e.Argument as string;
            int i = 0;
            // i counts one step per processed pak here and one per sibling folder below, which
            // matches the bar size swapFolders sets from the recursive pak count.
            foreach (string file in Directory.EnumerateFiles(Path.GetDirectoryName(ArgumentoEntrada), "*.pak"))
            {
                if (!(file.Contains("_anm") || file.Contains("_Voice") || file.Contains("_eff")))
                {
                    BgWorker.ReportProgress(i);
                    i++;
                    Archivo.ProcessFile(file, true);
                }
            }
            // The folder beside the source pak that has its name without extension is read in
            // case-insensitive name order; GetFiles throws if it doesn't exist, and Targets[0]
            // below needs at least one file in it.
            string[] Targets = Directory.GetFiles(Path.GetDirectoryName(ArgumentoEntrada) + "/" + Path.GetFileNameWithoutExtension(ArgumentoEntrada)).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
            List<string> TargetFilesChanged = new List<string>();
            // The bound stops one short, so the last file by name is never offered for copying.
            for (int d = 0; d < Targets.Length - 1; d++)
            {
                // The text before the first underscore is the file's number, so "012_x" gives 12;
                // it is compared with the positions of checked items in SwapList, not with their
                // text.
                int currentNumber = Convert.ToInt32(Path.GetFileName(Targets[d]).Split('_')[0]);
                for (int x = 0; x < SwapList.CheckedItems.Count; x++)
                {
                    if (currentNumber == SwapList.CheckedIndices[x])
                    {
                        TargetFilesChanged.Add(Targets[d]);
                        break;
                    }
                }
            }
            String[] Dir = Directory.GetDirectories(Path.GetDirectoryName(ArgumentoEntrada));
            for (int h = 0; h < Dir.Length; ++h)
            {
                BgWorker.ReportProgress(i);
                i++;
                // The source folder itself is skipped, since it is the one files are copied from.
                if (!(Dir[h] == Path.GetDirectoryName(Targets[0])))
                {
                    for (int n = 0; n < TargetFilesChanged.Count; n++)
                    {
                        int number = Convert.ToInt32(Path.GetFileName(TargetFilesChanged[n]).Split('_')[0]);
                        // If no file in the target folder has the same number, the copy lands
                        // under the source file's own name in that folder.
                        string newFolder = Path.Combine(Dir[h], Path.GetFileName(TargetFilesChanged[n]));
                        // The first file whose number matches becomes the destination, so for
                        // number 12 an existing "012_old" is overwritten under its old name.
                        foreach (string file in Directory.EnumerateFiles(Dir[h]).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                        {

                            // The files are walked by name, so type.hep comes last; a file
                            // without a numeric prefix makes Convert.ToInt32 throw here.
                            if (Convert.ToInt32(Path.GetFileName(file).Split('_')[0]) == number)
                            {
                                newFolder = file;
                                break;
                            }
                        }
                        FileInfo fileInfo = new FileInfo(TargetFilesChanged[n]);
                        // CopyTo with true overwrites the destination file.
                        fileInfo.CopyTo(newFolder, true);
                    }
                    // Each target folder is repacked and then deleted, so only its rebuilt pak is
                    // left in that folder's place.
                    Archivo.RepackFolder(Dir[h]);
                    var di2 = new DirectoryInfo(Dir[h]);
                    di2.Delete(true);
                }
            }
            // Targets[0] lies in the source folder, so this removes that folder and all the files
            // it held.
            var di = new DirectoryInfo(Path.GetDirectoryName(Targets[0]));
            di.Delete(true);
        }
        /// <summary>
        /// Asks for a folder whose subfolders each hold a set of paks, and runs swapfunction over
        /// each subfolder on the worker thread.
        /// </summary>
        public void swapFolders(object sender, EventArgs e)
        {
            string ArgumentoEntrada = F.OpenFolder("Select the Source Folder");
            // An empty string from F.OpenFolder is taken as a cancelled dialog.
            if (ArgumentoEntrada == "")
            {
                return;
            }
            // The bar size counts paks in all nested folders, not just the immediate subfolders.
            int cont = Directory.EnumerateFiles(ArgumentoEntrada, "*.pak", SearchOption.AllDirectories).Count();

            NewProgressWindow = new ProgressWindow();
            NewProgressWindow.Show();
            NewProgressWindow.SetProgressBarParams(cont);

            BgWorker = new BackgroundWorker();
            BgWorker.WorkerReportsProgress = true;
            BgWorker.WorkerSupportsCancellation = true;

            BgWorker.DoWork += new DoWorkEventHandler(SwapFolder_DoWork);
            BgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Default_Complete);
            BgWorker.ProgressChanged += new ProgressChangedEventHandler(Default_ReportProgress);

            BgWorker.RunWorkerAsync(ArgumentoEntrada);
        }
        public void SwapFolder_DoWork(object sender, DoWorkEventArgs e)
        {
            foreach (string file2 in Directory.EnumerateDirectories(e.Argument as string))
            {
                // Each subfolder's first file by name is passed as the source pak. swapfunction
                // then works on all paks in that subfolder.
                DoWorkEventArgs e1 = new DoWorkEventArgs(Directory.GetFiles(file2).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).First());
                swapfunction(sender, e1);
            }
        }

        /// <summary>
        /// Asks for a folder of character paks and starts ConvertBT3toBT4Paks_DoWork on it.
        /// </summary>
        public void ConvertBT3toBT4Paks(object sender, EventArgs e)
        {
            string ArgumentoEntrada = F.OpenFolder("Select the Folder with Character Paks");
            if (ArgumentoEntrada == "")
            {
                return;
            }
            int cont = 0;
            foreach (string file in Directory.EnumerateFiles(ArgumentoEntrada, "*.pak"))
            {
                // This count keeps _eff paks, matching the filter in the DoWork method.
                if(!(file.Contains("_anm") || file.Contains("_Voice")))
                {
                    cont++;
                }
            }
            // DoWork reports once per counted pak, then once per subfolder in each of its two
            // folder passes, so tripling the pak count fits when each pak yields one folder.
            cont *= 3;
            NewProgressWindow = new ProgressWindow();
            NewProgressWindow.Show();
            NewProgressWindow.SetProgressBarParams(cont);


            BgWorker = new BackgroundWorker();
            BgWorker.WorkerReportsProgress = true;
            BgWorker.WorkerSupportsCancellation = true;

            BgWorker.DoWork += new DoWorkEventHandler(ConvertBT3toBT4Paks_DoWork);
            BgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Default_Complete);
            BgWorker.ProgressChanged += new ProgressChangedEventHandler(Default_ReportProgress);

            BgWorker.RunWorkerAsync(ArgumentoEntrada);
        }
        /// <summary>
        /// Unpacks the paks, rebuilds voice files and type.hep markers inside the extracted
        /// folders, then repacks every subfolder; any exception ends the whole run and shows its
        /// message and stack trace.
        /// </summary>
        public void ConvertBT3toBT4Paks_DoWork(object sender, DoWorkEventArgs e)
        {
            string ArgumentoEntrada = e.Argument as string;
            int i=0;
            try
            {
                foreach (string file in Directory.EnumerateFiles(ArgumentoEntrada, "*.pak"))
                {
                    if (!(file.Contains("_anm") || file.Contains("_Voice")))
                    {
                        Archivo.ProcessFile(file, true);
                        BgWorker.ReportProgress(i);
                        i++;
                    }
                }
                // Folders named _anm, _eff or _Voice are left alone in this pass but are still
                // repacked in the last loop.
                foreach (string dirname in Directory.EnumerateDirectories(ArgumentoEntrada))
                {
                    BgWorker.ReportProgress(i);
                    i++;
                    bool found = false;
                    if (!(dirname.Contains("_anm") || dirname.Contains("_eff") || dirname.Contains("_Voice")))
                    {
                        // A folder without _1p is only kept if it has _dmg, _2p, _3p or _4p; one
                        // with both _1p and _dmg skips the voice step and only gets the type.hep
                        // and .lps cleanup.
                        if (!dirname.Contains("_1p"))
                        {
                            if (!dirname.Contains("_dmg") && !dirname.Contains("_2p") && !dirname.Contains("_3p") && !dirname.Contains("_4p"))
                            {
                                continue;
                            }
                        }
                        else if (!dirname.Contains("_dmg"))
                        {
                            // The last three characters are cut from the folder name, so "abc_1p"
                            // gives "abc" and the effect folder looked for must contain "abc_eff".
                            string dirnameTmp = Path.GetFileName(dirname).Substring(0, Path.GetFileName(dirname).Length - 3);
                            string eff_folder = "";
                            foreach (string eff_f in Directory.EnumerateDirectories(ArgumentoEntrada))
                            {
                                if (eff_f.Contains("_eff"))
                                {
                                    if (Path.GetFileName(eff_f).Contains(dirnameTmp + "_eff"))
                                    {
                                        eff_folder = eff_f;
                                        found = true;
                                        break;
                                    }
                                }
                            }
                            // With no effect folder, this _1p folder is skipped entirely: no
                            // type.hep is written and its .lps files stay.
                            if (!found)
                            {
                                continue;
                            }
                            // The voice files go into a 06_param_common subfolder of the effect
                            // folder, which the last loop repacks together with that folder.
                            string CVF_FolderEx = eff_folder + "/06_param_common";
                            Directory.CreateDirectory(CVF_FolderEx);
                            int j =0;
                            foreach (string CVF_Files in Directory.EnumerateFiles(dirname, "*.lps").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                            {                            
                                // int.Parse throws on a name without a numeric prefix, and the
                                // catch below then stops the rest of the run.
                                int num_CVF = int.Parse(Path.GetFileNameWithoutExtension(CVF_Files).Split('_')[0]);
                                // Only files numbered 52 to 151 are copied here. They are
                                // renumbered from 0 in name order, so file 52 becomes
                                // "000_cv_00500_jp.lps" and file 53 becomes "001_cv_00501_jp.lps".
                                if (num_CVF >= 52 && num_CVF < 152)
                                {
                                    File.Copy(CVF_Files, CVF_FolderEx + "/" + j.ToString("000") + "_cv_00" + (j + 500) + "_jp.lps", true);
                                    j++;
                                }
                            }
                            j = 0;
                            // Files numbered 152 and up are written twice, starting over at 0; the
                            // first becomes "100_cv_00500_us.lps" and "200_cv_00500_la.lps".
                            foreach (string CVF_Files in Directory.EnumerateFiles(dirname, "*.lps").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                            {                            
                                int num_CVF = int.Parse(Path.GetFileNameWithoutExtension(CVF_Files).Split('_')[0]);
                                if (num_CVF >= 152)
                                {
                                    File.Copy(CVF_Files, CVF_FolderEx + "/" + (j + 100).ToString("000") + "_cv_00" + (j + 500) + "_us.lps", true);
                                    File.Copy(CVF_Files, CVF_FolderEx + "/" + (j + 200).ToString("000") + "_cv_00" + (j + 500) + "_la.lps", true);
                                    j++;
                                }
                            }
                            // The 06_param_common marker holds 300 and false, and the effect
                            // folder's marker holds 7 and false.
                            StreamWriter swe = File.CreateText(CVF_FolderEx + "/type.hep");
                            swe.WriteLine("300");
                            swe.WriteLine("false");
                            swe.Dispose();
                            StreamWriter sw = File.CreateText(eff_folder + "/type.hep");
                            sw.WriteLine("7");
                            sw.WriteLine("false");
                            sw.Dispose();
                        }
                        // Every kept folder gets a type.hep with 52 and false, whether or not the
                        // voice step ran.
                        StreamWriter sw4 = File.CreateText(dirname + "/type.hep");
                        sw4.WriteLine("52");
                        sw4.WriteLine("false");
                        sw4.Dispose();
                        // The .lps paths are collected first and deleted afterwards, so no file is
                        // removed while the folder is still being listed.
                        List<string> part_3p = new List<string>();
                        foreach (String word in Directory.EnumerateFiles(dirname, "*.lps"))
                        {
                            part_3p.Add(word);
                        }
                        foreach (string word in part_3p)
                        {
                            File.Delete(word);
                        }
                    }
                }
                // Every subfolder is repacked here, including the _anm, _eff and _Voice ones
                // skipped above.
                foreach (string dirname in Directory.EnumerateDirectories(ArgumentoEntrada))
                {
                    Archivo.RepackFolder(dirname);
                    BgWorker.ReportProgress(i);
                    i++;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception Occured: " + ex.StackTrace + " \n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
        /// <summary>
        /// Writes result.txt with one line per pak that is named _1p to _4p and isn't _anm, _Voice
        /// or _eff: the pak name, tab padding and "SI" or "FALTA".
        /// </summary>
        public void _SemiDamagedListDoWork(object sender, DoWorkEventArgs e)
        {
            string pathEntrada = (e.Argument as string[])[0];
            string pathSalida = (e.Argument as string[])[1];
            // The array is sized for all paks, but only matching paks fill entries in order, so
            // trailing slots stay null.
            string[] list = new string[Directory.GetFiles(pathEntrada, "*.pak").Length];
            int cont = 0;
            foreach (string _pak in Directory.EnumerateFiles(pathEntrada, "*.pak"))
            {
                string result = "FALTA";
                if (!(_pak.Contains("_anm") || _pak.Contains("_Voice") || _pak.Contains("_eff")))
                {
                    if (_pak.Contains("_1p") || _pak.Contains("_2p") || _pak.Contains("_3p") || _pak.Contains("_4p"))
                    {
                        using (FileStream stream = new FileStream(_pak, FileMode.Open, FileAccess.Read))
                        {
                            using (BinaryReader reader = new BinaryReader(stream))
                            {
                                // Only files longer than 0x70 bytes are read; shorter ones keep
                                // "FALTA".
                                if (stream.Length > (0x0068 + 0x0008))
                                {
                                    stream.Seek(0x0068, SeekOrigin.Begin);
                                    // The two four-byte values at 0x68 and 0x6C are compared, and
                                    // "SI" is set only when they differ.
                                    if (reader.ReadInt32() != reader.ReadInt32())
                                    {
                                        result = "SI";
                                    }
                                }
                            }
                        }
                        string tabs = "";
                        // One tab is added for each of the limits 24, 20, 16, 12, 8 and 4 that the
                        // name length is under; a 10-character name gets four tabs, and one of 24
                        // or more gets none.
                        int numberOffChars = Path.GetFileNameWithoutExtension(_pak).Length;
                        if (numberOffChars < 24)
                        {
                            tabs += "\t";
                            if (numberOffChars < 20)
                            {
                                tabs += "\t";
                                if (numberOffChars < 16)
                                {
                                    tabs += "\t";
                                    if (numberOffChars < 12)
                                    {
                                        tabs += "\t";
                                        if (numberOffChars < 8)
                                        {
                                            tabs += "\t";
                                            if (numberOffChars < 4)
                                            {
                                                tabs += "\t";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        list[cont] = Path.GetFileNameWithoutExtension(_pak) + tabs + result;
                        cont++;
                        // Progress counts only listed paks, while GetSemiDamagedList sizes the bar
                        // by all paks.
                        BgWorker.ReportProgress(cont);
                    }
                }
            }
            File.WriteAllLines(pathSalida + "/result.txt", list);
        }
        /// <summary>
        /// Asks for the pak folder and then for the output folder, and passes both to the worker as
        /// a two-element array in that order.
        /// </summary>
        public void GetSemiDamagedList(object sender, EventArgs e)
        {
            string ArgumentoEntrada = F.OpenFolder("Select the Folder with the Paks");
            if (ArgumentoEntrada == "")
            {
                return;
            }
            string ArgumentoSalida = F.OpenFolder("Select the Folder for result.txt");
            if (ArgumentoSalida == "")
            {
                return;
            }

            NewProgressWindow = new ProgressWindow();
            NewProgressWindow.Show();
            NewProgressWindow.SetProgressBarParams(Directory.GetFiles(ArgumentoEntrada, "*.pak").Length);

            BgWorker = new BackgroundWorker();
            BgWorker.WorkerReportsProgress = true;

            BgWorker.DoWork += new DoWorkEventHandler(_SemiDamagedListDoWork);
            BgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Default_Complete);
            BgWorker.ProgressChanged += new ProgressChangedEventHandler(Default_ReportProgress);

            BgWorker.RunWorkerAsync(new string[] { ArgumentoEntrada, ArgumentoSalida });
        }

        /// <summary>
        /// Rebuilds ImagesDBT and ImageList from OpenedTempFile, with fileType selecting where the
        /// image count and entry table are found; the map, water and cmdl cases also show or hide
        /// the buttons for their type.
        /// </summary>
        public void OpenDBT(string fileType)
        {
            bool bIsModel3D = true;
            bool isStage = false;
            bool bThereAreShadows = false;
            int ImageCount = 0;
            int offsetAux = 32;
            int pointer1 = 36;
            int pointer2 = 0;
            int alpha = 0;
            int previousAlpha = 0;

            contSombra = 0;
            ExportMapObjBtn.Visible = false;
            ExportMapObjBtn.Enabled = false;
            ImportMapObjBtn.Visible = false;
            ImportMapObjBtn.Enabled = false;
            ExportMapXPSBtn.Visible = false;
            ExportMapXPSBtn.Enabled = false;
            ImportMapRen.Visible = false;
            ImportMapRen.Enabled = false;            
            ImportColBtn.Enabled = false;
            ImportColBtn.Visible = false;
            DBT_GlowBox.Enabled = true;
            DBT_UnionBox.Enabled = true;
            DBT_NumberBox.Enabled = true;

            // Clears old entries before reading the file. Every early return below ends the
            // ImageList update first.
            ImagesDBT.RemoveRange(0, ImagesDBT.Count);
            ImageList.BeginUpdate();
            ImageList.Items.Clear();
            
            byte[] fileInBytes = File.ReadAllBytes(OpenedTempFile);
            // A file of 64 bytes or less is treated as holding no images.
            if (fileInBytes.Length <= 64)
            {
                ImageList.EndUpdate();
                System.Windows.Forms.MessageBox.Show("The file doesn't contain any image", "Blank File", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }
            byte[] all = F.GetBytesFromFile(OpenedTempFile, 64, 4);
            Byte[] SetType = new byte[4];
            Array.Copy(all, 0x0, SetType, 0, 4);
            // An mdl3 tag sets MDL3Type; otherwise a zero first byte marks a stage, and MDL3Type
            // keeps its earlier value.
            if (System.Text.Encoding.ASCII.GetString(SetType).Contains("mdl3"))
            {
                isStage = false;
                MDL3Type = true;
            }
            else if (fileInBytes[0] == 0)
            {
                isStage = true;
            }

            int offsetMult = 1;
            int additionalOffset = 0;
            if (!isStage) 
            { 
                switch (fileType)
                {
                    case "map":
                        typeModel = "map";
                        MDL3Type = false;
                        ExportMapObjBtn.Visible = true;
                        ExportMapObjBtn.Enabled = true;
                        ImportMapObjBtn.Visible = true;
                        ImportMapObjBtn.Enabled = true;
                        ImportColBtn.Enabled = true;
                        ImportColBtn.Visible = true;
                        ExportMapXPSBtn.Visible = true;
                        ExportMapXPSBtn.Enabled = true;
                        ImportMapRen.Visible = true;
                        ImportMapRen.Enabled = true;
                        DBT_GlowBox.Enabled = false;
                        DBT_UnionBox.Enabled = false;
                        DBT_NumberBox.Enabled = false;
                        offsetMult = 4;
                        int offsetAuxMap = 0;
                        // A first byte of 9 or 0x10 takes the table pointer from 0x58, any other
                        // from 84; the pointer is in four-byte units, so a stored 0x40 gives
                        // offset 0x100.
                        if (fileInBytes[0] == 9 || fileInBytes[0] == 0x10)
                        {
                            offsetAuxMap = C.GetIntFrom4Bytes(0x58, fileInBytes) * 4;
                        }
                        else
                        {
                            offsetAuxMap = C.GetIntFrom4Bytes(84, fileInBytes) * 4;
                        }
                        // The count is one byte, so at most 255 images are read.
                        ImageCount = fileInBytes[offsetAuxMap];
                        offsetAux = offsetAuxMap + 32;
                        GetMapModelData();
                        break;
                    case "water":
                        typeModel = "water";
                        ExportMapObjBtn.Visible = true;
                        ExportMapObjBtn.Enabled = true;
                        ImportMapObjBtn.Visible = true;
                        ImportMapObjBtn.Enabled = true;
                        ExportMapXPSBtn.Visible = true;
                        ExportMapXPSBtn.Enabled = true;
                        DBT_GlowBox.Enabled = false;
                        DBT_UnionBox.Enabled = false;
                        DBT_NumberBox.Enabled = false;
                        // Water offsets are stored relative to 0x40, so the count is the byte at
                        // 0x50 and the first entry starts at 0x80.
                        additionalOffset = 0x40;
                        int offsetAuxwater = additionalOffset + 16;
                        ImageCount = fileInBytes[offsetAuxwater];
                        offsetAux = offsetAuxwater + 48;
                        GetMDL3Data();
                        break;
                    case "cmdl":
                        typeModel = "cmdl";
                        DBT_GlowBox.Enabled = false;
                        DBT_UnionBox.Enabled = false;
                        DBT_NumberBox.Enabled = false;
                        ImageCount = fileInBytes[12];
                        // For cmdl the entry table offset is read as a plain byte offset, since
                        // offsetMult stays 1.
                        offsetAux = C.GetIntFrom4Bytes(0x10, fileInBytes);
                        break;
                    case "":
                    default:
                        MDL3Type = false;
                        offsetMult = 4;
                        ImageCount = fileInBytes[0];
                        break;
                }

                pointer1 = offsetAux + 4;
                List<int> offsetTemp = new List<int>();
                bool bAlpha = false;
                // Each entry is 64 bytes, with the alpha offset at its start and the image pointer
                // four bytes later, both scaled by offsetMult and shifted by additionalOffset; a
                // map value of 0x100 gives 0x400.
                for (int i = 0; i < ImageCount; i++)
                {
                    bool tempSharedSwith = false;
                    alpha = C.GetIntFrom4Bytes(offsetAux, fileInBytes) * offsetMult + additionalOffset;
                    pointer2 = C.GetIntFrom4Bytes(pointer1, fileInBytes) * offsetMult + additionalOffset;
                    // An alpha offset already used by an earlier entry marks the image as shared.
                    foreach (int off in offsetTemp)
                    {
                        if (alpha == off)
                        {
                            tempSharedSwith = true;
                            break;
                        }
                    }
                    // previousAlpha is seeded once from the entry 64 bytes back, so a zero alpha
                    // in the first entry read can still borrow a value.
                    if (offsetAux > 64 && previousAlpha == 0)
                    {
                        previousAlpha = C.GetIntFrom4Bytes(offsetAux - 64, fileInBytes) * offsetMult + additionalOffset;
                    }
                    // A zero alpha reuses the last nonzero one and counts as shared; with water's
                    // 0x40 shift a stored zero becomes 0x40, so this only happens for the other
                    // types.
                    if (alpha == 0)
                    {
                        tempSharedSwith = true;
                        alpha = previousAlpha;
                    }
                    else
                    {
                        previousAlpha = alpha;
                    }
                    try
                    {
                        bThereAreShadows = GetImages(fileInBytes, alpha, pointer2, tempSharedSwith);
                    }
                    catch (Exception e) when (e.Message == "Invalid Texture Resolution")
                    {
                        ImageList.EndUpdate();
                        System.Windows.Forms.MessageBox.Show("The Image: " + (i + 1) + " has a wrong image resolution.\nPlease rebuild your dbt file.", "Wrong Data Found", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        return;
                    }
                    catch (Exception e)
                    {
                        ImageList.EndUpdate();
                        System.Windows.Forms.MessageBox.Show("The Image: " + (i + 1) + " has wrong data.\nPlease rebuild your dbt file.", "Wrong Data Found", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        return;
                    }
                    SetParameters(fileInBytes, pointer1, i, bThereAreShadows);
                    if (bThereAreShadows)
                    {
                        bAlpha = true;
                    }
                    // Once any image reports shadows, every later image with a nonzero pointer is
                    // marked translucent too.
                    if (bAlpha && pointer2 != 0)
                    {
                        ImagesDBT[i].Translucent = true;
                    }
                    offsetTemp.Add(alpha);
                    offsetAux += 64;
                    pointer1 += 64;
                }
            }
            else if(isStage == bIsModel3D)
            {
                DBT_GlowBox.Enabled = false;
                DBT_UnionBox.Enabled = false;
                ImageCount++;
                int res = 1;
                // The chain starts at the value at offset 8 plus 48, and each link holds its next
                // distance 24 bytes before the current position.
                int tester = C.GetIntFrom4Bytes(8, fileInBytes) + 48;
                // The update j = res, j-- keeps looping only while res is greater than 1; each
                // nonzero res adds an image, so the count is one plus the links found.
                for (int j = 1; j > 0; j = res, j--)
                {
                    res = C.GetIntFrom4Bytes(tester - 24, fileInBytes);
                    if (res != 0)
                    {
                        ImageCount++;
                        // For tester 0x100 and res 0x200 the next image starts at 0x310, and
                        // tester moves to 0x310 plus the value at 0x2F8 plus 16.
                        offsetAux = tester + res + 16;
                        int subtract = C.GetIntFrom4Bytes(offsetAux - 24, fileInBytes);
                        tester = offsetAux + subtract + 16;
                    }
                }
                offsetAux = 32;
                tester = C.GetIntFrom4Bytes(8, fileInBytes) + 48;
                // The second walk starts over and loads one image per counted link, without the
                // try and catch used above.
                for (int i = 0; i < ImageCount; i++)
                {
                    bool tempSharedSwith = false;
                    GetImages(fileInBytes, offsetAux, tester, tempSharedSwith);
                    res = C.GetIntFrom4Bytes(tester - 24, fileInBytes);
                    if (res != 0)
                    {                       
                        // When the two-byte value 12 bytes past the link target is 72, offsetAux
                        // stays put and only tester moves on by res plus 16.
                        if (C.TwoByteArrayToInt(tester + res + 12, fileInBytes) != 72) 
                        { 
                        offsetAux = tester + res + 16;
                        int subtract = C.GetIntFrom4Bytes(offsetAux - 24, fileInBytes);
                        tester = offsetAux + subtract + 16;
                        }
                        else
                        {
                            int subtract = C.GetIntFrom4Bytes(tester - 24, fileInBytes);
                            tester = tester + subtract + 16;
                        }
                    }
                }
            }
            ImageList.EndUpdate();
            // The totals are only written for the default type, and only when the file is longer
            // than 100 bytes.
            if (!isStage && fileType == "")
            {
                if (fileInBytes.Length > 100)
                {
                    // Each sum starts from the value at 64 or 68 and adds the value at 48 or 52 of
                    // each listed entry, spaced 64 bytes apart; with two items, 8 gets the values
                    // at 64, 48 and 112.
                    int originalImageLength = C.GetIntFrom4Bytes(64, fileInBytes);
                    int originalWriteLength = C.GetIntFrom4Bytes(68, fileInBytes);
                    for (int i = 0; i < ImageList.Items.Count; i++)
                    {
                        originalImageLength += C.GetIntFrom4Bytes(48 + 64 * i, fileInBytes);
                        originalWriteLength += C.GetIntFrom4Bytes(52 + 64 * i, fileInBytes);
                    }
                    // The totals go into the temp file on disk; fileInBytes keeps the old values.
                    F.UpdateBytesInFile(OpenedTempFile, C.IntToByteArray(originalImageLength), 8);
                    F.UpdateBytesInFile(OpenedTempFile, C.IntToByteArray(originalWriteLength), 12);
                }
            }else if(fileType == "map")
            {
                // Same totals for maps, but measured from the image table start, as found above.
                int imageLength = GetMapDBTOffset(fileInBytes);
                int originalImageLength = C.GetIntFrom4Bytes(imageLength + 64, fileInBytes);
                int originalWriteLength = C.GetIntFrom4Bytes(imageLength + 68, fileInBytes);
                for (int i = 0; i < ImageList.Items.Count; i++)
                {
                    originalImageLength += C.GetIntFrom4Bytes(imageLength + 48 + 64 * i, fileInBytes);
                    originalWriteLength += C.GetIntFrom4Bytes(imageLength + 52 + 64 * i, fileInBytes);
                }
                F.UpdateBytesInFile(OpenedTempFile, C.IntToByteArray(originalImageLength), imageLength + 8);
                F.UpdateBytesInFile(OpenedTempFile, C.IntToByteArray(originalWriteLength), imageLength + 12);
            }
            // Check if any scrolled index where selected before the loading
            if (ImageList.Items.Count != 0 && (SelectedTexture < ImageList.Items.Count && SelectedTexture > -1))
                ImageList.SelectedIndex = SelectedTexture;
            else if (ImageList.Items.Count != 0)
                ImageList.SelectedIndex = 0;
            // Get number of textures
            NumeroDeTexturas = ImageCount;
        }
    }
}
