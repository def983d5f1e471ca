/*
 * Handlers on the main form that show and edit the 3D parts of a loaded model file. Selecting a
 * tree node fills the part fields and mesh list, and selecting a mesh or skirt entry fills their
 * boxes. Export handlers write a part's model bytes or bone bytes to disk, either one at a time or
 * all into a folder beside the opened file. Import, delete and add handlers rebuild the working
 * temp file around offsets from GetModelStartIndex, write it back, and then call FixSkirtIndex
 * with the size change and pmdlFile(typeModel). SelectedModel is set by the tree selection and
 * read by most handlers, with -1 treated as no selection.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Resources;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Drawing.Imaging;
using System.Xml.Linq;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        /// <summary>
        /// The node Tag holds the index into ListaPartes3D. The mesh list shown is one-based.
        /// </summary>
        public void SeleccionarID(object sender, TreeViewEventArgs e)
        {
            ModelSelectedIndex = ListaIDs.SelectedNode;
            // SelectedModel is the index shared with every other handler here, so changing the
            // tree selection changes which part they all read and edit.
            SelectedModel = Convert.ToInt32(ModelSelectedIndex.Tag.ToString());
            IDAnclajeBox.Text = ListaPartes3D[SelectedModel].Union.ToString();
            // BoneID is shown in uppercase hex without padding, so a BoneID of 26 shows as "1A".
            IDBox.Text = ListaPartes3D[SelectedModel].BoneID.ToString("X");
            BrilloParte3DCheckBox.Checked = ListaPartes3D[SelectedModel].Reflective;
            // BeginUpdate and EndUpdate suspend redrawing while the list is cleared and refilled,
            // so it is repainted once rather than per item.
            ListaIndividuales.BeginUpdate();
            ListaIndividuales.Items.Clear();
            for (int i = 0; i < ListaPartes3D[SelectedModel].MeshList.Count; i++)
            {
                // List position i maps straight to MeshList[i], which SeleccionarIndividual relies
                // on. A part with three meshes shows "1. MESH 1" to "3. MESH 3".
                ListaIndividuales.Items.Add((i + 1) + ". MESH " + (i + 1));
            }
            ListaIndividuales.EndUpdate();
        }
        public void SeleccionarIndividual(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when no mesh is selected, for example right after SeleccionarID
            // clears the list.
            if (ListaIndividuales.SelectedIndex != -1)
            {
                IDTextura3DBox.Text = ListaPartes3D[SelectedModel].MeshList[ListaIndividuales.SelectedIndex].Material;
                // Shader values are grouped in steps of 0x80 per dropdown entry. Values past the
                // list fall back to the first entry.
                int aux = ListaPartes3D[SelectedModel].MeshList[ListaIndividuales.SelectedIndex].Shader / 0x80;
                // Integer division makes each entry cover a range. A Shader of 0x180 or 0x1FF
                // gives 3 and selects the fourth entry, and 0x7F gives 0.
                if (aux < IDSombra3DBox.Items.Count)
                {
                    IDSombra3DBox.SelectedIndex = aux;
                }
                else
                {
                    IDSombra3DBox.SelectedIndex = 0;
                }
                BrilloIndividualCheckBox.Checked = ListaPartes3D[SelectedModel].MeshList[ListaIndividuales.SelectedIndex].Reflective;
            }

        }
        public void SeleccionarSkirtID(object sender, EventArgs e)
        {
            // Each skirt record holds an 8-byte texture ID at bytes 16-23 and an 8-byte shader ID
            // at bytes 24-31. Each skirt entry owns three consecutive meshes.
            byte[] Skirt = ListaSkirts[0].GetSkirtID(ListaFalda.SelectedIndex);
            // b receives the texture ID bytes and c receives the shader ID bytes. Both are copied
            // into fresh 8-byte arrays before being shown as hex.
            byte[] b = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                b[i] = Skirt[16 + i];
            }
            byte[] c = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                c[i] = Skirt[24 + i];
            }
            IDTexFaldaBox.Text = C.ByteToHex(b);
            IDSombraFaldaBox.Text = C.ByteToHex(c);
            // Only the first skirt in ListaSkirts is read. Skirt entry 2 maps to meshes 6, 7 and
            // 8.
            SkirtParentBox1.Text = ListaSkirts[0].MeshList[ListaFalda.SelectedIndex * 3 + 0].ParentID.ToString();
            SkirtParentBox2.Text = ListaSkirts[0].MeshList[ListaFalda.SelectedIndex * 3 + 1].ParentID.ToString();
            SkirtParentBox3.Text = ListaSkirts[0].MeshList[ListaFalda.SelectedIndex * 3 + 2].ParentID.ToString();
        }
        private void ExportSingleMdl(object sender, System.EventArgs e)
        {
            // -1 means no part is selected, and the handler then does nothing.
            if (SelectedModel != -1)
            {
                SaveFileDialog SFD = new SaveFileDialog();
                SFD.Filter = "New (*.mdl)| *.mdl";
                // The suggested file name is the Parte3D entry looked up by the part's BoneID.
                SFD.FileName = Parte3D[ListaPartes3D[SelectedModel].BoneID];
                SFD.Title = "Save New File";
                if (SFD.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // The part's ModelArray is written unchanged as the whole .mdl file.
                        File.WriteAllBytes(SFD.FileName, ListaPartes3D[SelectedModel].ModelArray);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Unexpected Error");
                    }
                    // This message is still shown when the write has failed.
                    MessageBox.Show("Saved Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    // This message is shown when the save dialog is cancelled.
                    MessageBox.Show("File Couldn't be created", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void ExportarPartes(object sender, EventArgs e)
        {

            // Parts are written to a folder named after the opened file, next to it.
            Directory.CreateDirectory(Path.GetDirectoryName(OpenedFile) + "/" + Path.GetFileNameWithoutExtension(OpenedFile));
            // An exception stops the loop, and any part files already written stay on disk.
            try
            {
                for (int i = 0; i < ListaPartes3D.Count; i++)
                {
                    // The file name is the BoneID padded to three digits, then an underscore and
                    // the Parte3D name, so BoneID 7 gives "007_" plus its name.
                    File.WriteAllBytes(Path.GetDirectoryName(OpenedFile) + "/" + Path.GetFileNameWithoutExtension(OpenedFile) + "/" + ListaPartes3D[i].BoneID.ToString("000") + "_" + Parte3D[ListaPartes3D[i].BoneID] + ".mdl", ListaPartes3D[i].ModelArray);
                }
                MessageBox.Show("All 3D Models Exported", "Finished", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception)
            {
                MessageBox.Show("Unexpected Error");
            }
        }
        private void ExportSingleBne(object sender, EventArgs e)
        {
            if (SelectedModel != -1)
            {
                int BoneID = ListaPartes3D[SelectedModel].BoneID;
                SaveFileDialog SFD = new SaveFileDialog();
                SFD.Title = "Save New Bone Data";
                // For BoneID 7 the suggested name is "007_" followed by the Parte3D name for that
                // bone.
                SFD.FileName = BoneID.ToString("000") + "_" + Parte3D[BoneID];
                SFD.Filter = "Bone Data (*.bne)|*.bne";
                if (SFD.ShowDialog() == DialogResult.OK)
                {
                    // Only the part's Bone array is written, not its full model bytes.
                    Byte[] HUESO = ListaPartes3D[SelectedModel].Bone;
                    File.WriteAllBytes(SFD.FileName, HUESO);
                    MessageBox.Show("Saved Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }
        private void ExportAllBones(object sender, EventArgs e)
        {
            // Directory.CreateDirectory creates any missing folders along the path, so the part
            // folder and its Bone Data subfolder are both made here.
            Directory.CreateDirectory(Path.GetDirectoryName(OpenedFile) + "/" + Path.GetFileNameWithoutExtension(OpenedFile) + "/Bone Data");
            try
            {
                for (int i = 0; i < ListaPartes3D.Count; i++)
                {
                    Byte[] HUESO = ListaPartes3D[i].Bone;
                    // Bone files here use a double underscore, while the single-part export uses
                    // one.
                    File.WriteAllBytes(Path.GetDirectoryName(OpenedFile) + "/" + Path.GetFileNameWithoutExtension(OpenedFile) + "/Bone Data/" + ListaPartes3D[i].BoneID.ToString("000") + "__" + Parte3D[ListaPartes3D[i].BoneID] + ".bne", HUESO);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Unexpected Error");
            }
            // This message sits outside the try, so it is also shown after the error message.
            MessageBox.Show("Bone Data Exported", "Finished", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        public void ImportarParte(object sender, EventArgs e)
        {

            System.Windows.Forms.OpenFileDialog OFD = new System.Windows.Forms.OpenFileDialog();
            OFD.Title = "Select a Model to Import Over";
            OFD.Filter = "Model File (*.mdl)|*.mdl";
            if (OFD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                byte[] NewModelBytes = File.ReadAllBytes(OFD.FileName);
                // OldSize is the length of the part being replaced. The difference between it and
                // the new file's length decides how much the temp file grows or shrinks.
                int OldSize = ListaPartes3D[SelectedModel].ModelArray.Length;
                // The edit works on the temp copy, not on OpenedFile.
                byte[] FileBytes = File.ReadAllBytes(OpenedTempFile);
                int MODEL_BYTE_STARTS = GetModelStartIndex(SelectedModel);
                int Difference;
                string option;
                byte[] TempFile = null;
                // Difference is always kept positive, and option carries the direction for
                // FixSkirtIndex.
                if (NewModelBytes.Length < OldSize)
                {
                    option = "Sustraer";
                    Difference = OldSize - NewModelBytes.Length;
                    TempFile = new byte[FileBytes.Length - Difference];
                }
                else
                {
                    option = "Añadir";
                    Difference = NewModelBytes.Length - OldSize;
                    TempFile = new byte[FileBytes.Length + Difference];
                }
                // Worked case: a temp file of 1000 bytes has the old part at 200 with length 100,
                // and the new part is 150 bytes. TempFile is 1050 bytes, with bytes 0-199 copied
                // as they are, the new part at 200-349, and original bytes 300-999 at 350-1049.
                int count = 0;
                for (int i = 0; i < MODEL_BYTE_STARTS; i++)
                {
                    TempFile[i] = FileBytes[i];
                    count++;
                }
                int aux = count;
                for (int i = 0; i < NewModelBytes.Length; i++)
                {
                    TempFile[aux + i] = NewModelBytes[i];
                }
                // The bytes after the old model are copied after the new one. count advances from
                // the old model's end through the original file.
                for (int i = count + NewModelBytes.Length; i < TempFile.Length; i++)
                {
                    TempFile[i] = FileBytes[count + OldSize];
                    count++;
                }
                // The temp file is written before FixSkirtIndex and pmdlFile(typeModel) are
                // called.
                File.WriteAllBytes(OpenedTempFile, TempFile);
                // With the example above, this passes "Añadir" and 50. A new part 30 bytes shorter
                // than the old one would pass "Sustraer" and 30.
                FixSkirtIndex(option, Difference);
                pmdlFile(typeModel);
                MessageBox.Show("3D Model Imported Successfully", "Finished", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        public void ImportarHuesos(object sender, EventArgs e)
        {
            if (SelectedModel != -1)
            {
                OpenFileDialog OFD = new OpenFileDialog();
                OFD.Title = "Import Bone Data";
                OFD.Filter = "Bone Data (*.bne)|*.bne";
                if (OFD.ShowDialog() == DialogResult.OK)
                {
                    Byte[] HUESO = File.ReadAllBytes(OFD.FileName);
                    // The in-memory part receives the new bone bytes here, and the same bytes go
                    // into the temp file next. The length is not checked, and pmdlFile is not
                    // called afterwards.
                    ListaPartes3D[SelectedModel].SetBone(HUESO);
                    // Bone data starts 16 bytes into the part's model block.
                    F.UpdateBytesInFile(OpenedTempFile, HUESO, GetModelStartIndex(SelectedModel) + 16);
                    MessageBox.Show("Bone Data Imported Successfully", "Finished", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }
        public void EliminarParte(object sender, EventArgs e)
        {
            if (SelectedModel != -1)
            {
                // The Union value of the deleted part is moved to the part before it, so the chain
                // count stays consistent. It is combined with any count the previous part already
                // held. The first part has no part before it.
                if (ListaPartes3D[SelectedModel].Union > 1 && SelectedModel > 0)
                {
                    // Worked case for a deleted Union of 3: a previous Union of 0 writes 2, a
                    // previous Union of 1 writes 3, and a previous Union of 2 writes 3 + 1 = 4.
                    if (ListaPartes3D[SelectedModel - 1].Union == 0)
                    {
                        F.UpdateIntInFile(GetModelStartIndex(SelectedModel - 1), 4, OpenedTempFile, ListaPartes3D[SelectedModel].Union - 1);
                    }
                    else if (ListaPartes3D[SelectedModel - 1].Union == 1)
                    {
                        F.UpdateIntInFile(GetModelStartIndex(SelectedModel - 1), 4, OpenedTempFile, ListaPartes3D[SelectedModel].Union);
                    }
                    else if (ListaPartes3D[SelectedModel - 1].Union > 1)
                    {
                        F.UpdateIntInFile(GetModelStartIndex(SelectedModel - 1), 4, OpenedTempFile, ListaPartes3D[SelectedModel].Union + (ListaPartes3D[SelectedModel - 1].Union - 1));
                    }
                }
                // The file is read after the Union update above, so that update is carried into
                // the rebuilt file.
                byte[] FileBytes = File.ReadAllBytes(OpenedTempFile);
                int OldSize = ListaPartes3D[SelectedModel].ModelArray.Length;
                // The new buffer is smaller by exactly the deleted part's length.
                byte[] TempFileBytes = new byte[FileBytes.Length - OldSize];
                int MODEL_BYTE_STARTS = GetModelStartIndex(SelectedModel);
                int END_ON = MODEL_BYTE_STARTS + OldSize;
                int count = 0;
                // Worked case: a 1000-byte file has the part at 200 with length 100. Bytes 0-199
                // are kept, and bytes 300-999 move down to 200-899.
                for (int i = 0; i < MODEL_BYTE_STARTS; i++)
                {
                    TempFileBytes[i] = FileBytes[i];
                    count++;
                }
                for (int i = END_ON; i < FileBytes.Length; i++)
                {
                    TempFileBytes[count++] = FileBytes[i];
                }
                File.WriteAllBytes(OpenedTempFile, TempFileBytes);
                int numbers = 0;
                int.TryParse(BonesBox.Text, out numbers);
                // The part count at 0x08 is taken from the text box, not reread from the file. A
                // value that cannot be parsed becomes 0 and is written as -1.
                F.UpdateIntInFile(0x08, 0x00, OpenedTempFile, numbers - 1);
                // The removed part's full length is passed as the shrink amount.
                FixSkirtIndex("Sustraer", OldSize);
                pmdlFile(typeModel);
                MessageBox.Show("3D Model Part Deleted", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        public void AñadirParte(object sender, EventArgs e)
        {
            if (SelectedModel != -1)
            {
                OpenFileDialog OFD = new OpenFileDialog();
                OFD.Title = "Select a Model Part to Add";
                OFD.Filter = "Model File (*.mdl)|*.mdl";
                if (OFD.ShowDialog() == DialogResult.OK)
                {
                    byte[] ModelBytes = File.ReadAllBytes(OFD.FileName);
                    // Byte 4 of the new part is set to 1, which is the Union value the new part
                    // carries.
                    ModelBytes[4] = 1;
                    // The new part's bytes are inserted as read, except for byte 4 set above.
                    byte[] FileBytes = File.ReadAllBytes(OpenedTempFile);
                    // The new part is inserted right after the selected part.
                    int END_ON = GetModelStartIndex(SelectedModel);
                    END_ON += ListaPartes3D[SelectedModel].ModelArray.Length;
                    byte[] TempFile = new byte[FileBytes.Length + ModelBytes.Length];
                    int count = 0;
                    for (int i = 0; i < END_ON; i++)
                    {
                        TempFile[i] = FileBytes[i];
                        count++;
                    }
                    int aux2 = count;
                    for (int i = 0; i < ModelBytes.Length; i++)
                    {
                        TempFile[aux2 + i] = ModelBytes[i];
                    }
                    // Worked case: a 1000-byte file has the selected part at 200-299, and the new
                    // part is 80 bytes. TempFile is 1080 bytes, with 0-299 kept, the new part at
                    // 300-379, and original 300-999 moved to 380-1079.
                    for (int i = count + ModelBytes.Length; i < TempFile.Length; i++)
                    {
                        TempFile[i] = FileBytes[count++];
                    }
                    File.WriteAllBytes(OpenedTempFile, TempFile);
                    int numbers = 0;
                    int.TryParse(BonesBox.Text, out numbers);
                    // As in EliminarParte, the count comes from BonesBox rather than the file. An
                    // unparsable value becomes 0 and is written as 1.
                    F.UpdateIntInFile(0x08, 0x00, OpenedTempFile, numbers + 1);
                    FixSkirtIndex("Añadir", ModelBytes.Length);
                    // Unlike the other edit handlers, this one shows no completion message.
                    pmdlFile(typeModel);
                }
            }
        }

        public void AñadirTodasLasPartes(object sender, EventArgs e)
        {
            string FilePath = F.OpenFolder("Select the Folder with all the Model Parts");
            // The rest runs only when a non-empty path comes back.
            if (FilePath != "")
            {
                int Size = 0;
                int Count = 0;
                int LocationCount = 0;
                int FileCount = 0;
                // Every file from the folder is inserted as one block right after the selected
                // part.
                int END_ON = GetModelStartIndex(SelectedModel);
                END_ON += ListaPartes3D[SelectedModel].ModelArray.Length;
                //GET NUMBER OF PARTS and SIZE
                foreach (string OBJ in Directory.EnumerateFiles(FilePath))
                {
                    // Size ends up as the total byte length of every file in the folder. The
                    // summing order does not matter, so the unsorted enumeration here agrees with
                    // the sorted copy below.
                    Size += File.ReadAllBytes(OBJ).Length;
                    FileCount++;
                    // The count at 0x08 is rewritten on every file, so it ends up as the box value
                    // plus the number of files in the folder.
                    F.UpdateIntInFile(0x08, 0x00, OpenedTempFile, Convert.ToInt32(BonesBox.Text) + FileCount);
                }
                //GET FILE BYTES
                byte[] FileBytes = File.ReadAllBytes(OpenedTempFile);
                byte[] NewBytes = new byte[Size];
                // Files are joined in name order.
                foreach (string OBJ in Directory.EnumerateFiles(FilePath).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    byte[] ModelBytes = File.ReadAllBytes(OBJ);
                    // Files are copied in whole, and unlike AñadirParte, byte 4 of each file is
                    // left unchanged.
                    Array.Copy(ModelBytes, 0, NewBytes, Count, ModelBytes.Length);
                    Count += ModelBytes.Length;
                }
                // Worked case: a 1000-byte file inserts at 300 two files of 80 and 40 bytes. Size
                // is 120, and TempFile is 1120 bytes, holding 0-299, then the new bytes at
                // 300-419, then original 300-999 at 420-1119.
                byte[] TempFile = new byte[FileBytes.Length + Size];
                Array.Copy(FileBytes, TempFile, END_ON);
                LocationCount = END_ON;
                Array.Copy(NewBytes, 0, TempFile, LocationCount, NewBytes.Length);
                LocationCount += NewBytes.Length;
                Array.Copy(FileBytes, END_ON, TempFile, LocationCount, FileBytes.Length - END_ON);
                File.WriteAllBytes(OpenedTempFile, TempFile);
                // The combined size of all inserted files is passed as one growth amount.
                FixSkirtIndex("Añadir", Size);
                pmdlFile(typeModel);
                MessageBox.Show("Parts Imported Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
    }
}
