/*
 * Edits and exports 3D model data held in a temporary working file (OpenedTempFile), along with
 * the parsed lists of parts, meshes and a skirt that mirror that file. Editing handlers patch
 * bytes in a mesh or skirt record and hand the record back to its owner list. They then rewrite
 * the same bytes at the record's absolute file offset, so the list and the file stay in step.
 * Adding or removing the skirt rewrites the whole file and then calls pmdlFile to parse it again.
 * Exporters write Wavefront OBJ text and thread a running 1-based vertex index through each
 * converter, so face indices keep counting across parts; importers collect normals and UVs first
 * and then hand each block to a helper that returns the line to resume from.
 */
namespace Packing_Tool
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Microsoft.WindowsAPICodePack.Dialogs;

    public partial class MainCode : Form
    {
        private void ChangeAllIDTex(object sender, EventArgs e)
        {
            if (this.IDTextura3DBox.Text != null)
            {
                // The item count of ListaIndividuales is used as the number of meshes in MeshList,
                // so both must list the same meshes in the same order.
                for (int i = 0; i < this.ListaIndividuales.Items.Count; i++)
                {
                    // The hex text is parsed again on every pass and forced to exactly 8 bytes.
                    // Shorter input is zero-padded at the end and longer input keeps its first 8
                    // bytes, so three parsed bytes fill positions 0 to 2 and leave 3 to 7 at zero.
                    byte[] sourceArray = this.C.HexToByte(this.IDTextura3DBox.Text);
                    if (sourceArray.Length != 8)
                    {
                        byte[] buffer2 = new byte[8];
                        if (sourceArray.Length < 8)
                        {
                            for (int j = 0; j < sourceArray.Length; j++)
                            {
                                buffer2[j] = sourceArray[j];
                            }
                        }
                        else
                        {
                            for (int k = 0; k < buffer2.Length; k++)
                            {
                                buffer2[k] = sourceArray[k];
                            }
                        }
                        sourceArray = buffer2;
                    }
                    // Bytes 20 to 27 of each mesh record receive the 8-byte texture ID.
                    byte[] meshArray = this.ListaPartes3D[this.SelectedModel].MeshList[i].MeshArray;
                    for (int m = 0; m < sourceArray.Length; m++)
                    {
                        meshArray[20 + m] = sourceArray[m];
                    }
                    // The list copy is updated first. The same array is then written to the file
                    // at the model start plus this mesh's own start offset, which is recomputed
                    // per mesh because each mesh begins at a different place.
                    this.ListaPartes3D[this.SelectedModel].SetIndividual(meshArray, i);
                    int modelStartIndex = this.GetModelStartIndex(this.SelectedModel);
                    int indvStartOffset = this.ListaPartes3D[this.SelectedModel].GetIndvStartOffset(i);
                    this.F.UpdateBytesInFile(this.OpenedTempFile, meshArray, modelStartIndex + indvStartOffset);
                }
            }
        }

        private void ChangeAllIDSombra(object sender, EventArgs e)
        {
            if (this.IDSombra3DBox.SelectedIndex != -1)
            {
                for (int i = 0; i < this.ListaIndividuales.Items.Count; i++)
                {
                    // The shadow value is the selected index times 0x80 plus 14, so index 0 gives
                    // 14 and index 2 gives 2*128+14 = 270 (0x10E).
                    byte[] sourceArray = this.C.IntToByteArray((this.IDSombra3DBox.SelectedIndex * 0x80) + 14);
                    // Only the first two bytes of the IntToByteArray result are kept; they go into
                    // mesh bytes 40 and 41, and the rest of the result is dropped.
                    byte[] buffer2 = new byte[2];
                    buffer2[0] = sourceArray[0];
                    buffer2[1] = sourceArray[1];
                    sourceArray = buffer2;
                    byte[] meshArray = this.ListaPartes3D[this.SelectedModel].MeshList[i].MeshArray;
                    for (int j = 0; j < sourceArray.Length; j++)
                    {
                        meshArray[40 + j] = sourceArray[j];
                    }
                    this.ListaPartes3D[this.SelectedModel].SetIndividual(meshArray, i);
                    int fileOffset = this.GetModelStartIndex(this.SelectedModel) + this.ListaPartes3D[this.SelectedModel].GetIndvStartOffset(i);
                    this.F.UpdateBytesInFile(this.OpenedTempFile, meshArray, fileOffset);
                }
            }
        }

        /// <summary>
        /// Applies the reflective checkbox to the selected mesh only; with no selection nothing
        /// happens.
        /// </summary>
        private void BrillosIndividualChanged(object sender, EventArgs e)
        {
            if (this.ListaIndividuales.SelectedIndex != -1)
            {
                this.SetReflectiveMesh(this.ListaIndividuales.SelectedIndex);
            }
        }

        /// <summary>
        /// Applies the checkbox to every checked mesh instead of the selected one.
        /// </summary>
        private void ReflectiveAllChanged(object sender, EventArgs e)
        {
            if (this.ListaIndividuales.CheckedItems.Count > 0)
            {
                Convert.ToInt32(this.BrilloIndividualCheckBox.Checked);
                for (int i = 0; i < this.ListaIndividuales.CheckedItems.Count; i++)
                {
                    // CheckedIndices[i] turns the i-th checked item into its position in the list,
                    // which is used directly as the MeshList index.
                    this.SetReflectiveMesh(this.ListaIndividuales.CheckedIndices[i]);
                }
            }
        }

        private void SetReflectiveMesh(int _m)
        {
            // Nothing is read or written when the mesh's Reflective value already equals the
            // checkbox state.
            if (this.ListaPartes3D[this.SelectedModel].MeshList[_m].Reflective != this.BrilloIndividualCheckBox.Checked)
            {
                int modelStartIndex = this.GetModelStartIndex(this.SelectedModel);
                modelStartIndex += this.ListaPartes3D[this.SelectedModel].GetIndvStartOffset(_m);
                byte[] meshArray = this.ListaPartes3D[this.SelectedModel].MeshList[_m].MeshArray;
                int vertices = this.ListaPartes3D[this.SelectedModel].MeshList[_m].Vertices;
                // The checkbox becomes byte 1 when checked and 0 when cleared.
                byte num4 = (byte)Convert.ToInt32(this.BrilloIndividualCheckBox.Checked);
                // Vertex records are 0x30 bytes apart and the flag sits 0x74 bytes from the mesh
                // start. Vertex 0 therefore uses byte 0x74 and vertex 2 uses 0x74 + 0x60 = 0xD4,
                // and Vertices must not exceed the records present in MeshArray.
                for (int i = 0; i < vertices; i++)
                {
                    meshArray[0x74 + (i * 0x30)] = num4;
                }
                this.ListaPartes3D[this.SelectedModel].SetIndividual(meshArray, _m);
                // The whole mesh array is rewritten, starting at the model start plus the mesh
                // offset computed above.
                this.F.UpdateBytesInFile(this.OpenedTempFile, meshArray, modelStartIndex);
            }
        }

        /// <summary>
        /// Shifts the three stored offsets of the first skirt by Tamaño and writes them back, for
        /// callers that grow or shrink the file ahead of the skirt. With start 0x2000, vertex
        /// 0x2010, mesh 0x2160 and "Añadir" 0x40, they become 0x2040, 0x2050 and 0x21A0.
        /// </summary>
        public void FixSkirtIndex(string Operando, int Tamaño)
        {
            // Runs only when the skirt flag box is checked; otherwise ListaSkirts is not touched
            // at all.
            if (this.PMDL_Byte0C_2.Checked)
            {
                int startOffset = this.ListaSkirts[0].Offset_Start;
                int vertexOffset = this.ListaSkirts[0].Offset_Vertex;
                int meshOffset = this.ListaSkirts[0].Offset_Mesh;
                string str = Operando;
                // An Operando other than "Añadir" or "Sustraer", including null, leaves the
                // offsets unchanged, but they are still written out below.
                if (str != null)
                {
                    if (str == "Añadir")
                    {
                        startOffset += Tamaño;
                        vertexOffset += Tamaño;
                        meshOffset += Tamaño;
                    }
                    else if (str == "Sustraer")
                    {
                        startOffset -= Tamaño;
                        vertexOffset -= Tamaño;
                        meshOffset -= Tamaño;
                    }
                }
                // The new start offset is shown in the UI as a decimal string.
                this.FaldaOffsetText.Text = startOffset.ToString();
                byte[] value = this.C.IntToByteArray(vertexOffset).ToArray<byte>();
                // The vertex and mesh offsets are written with the arguments 8 and 12 beside the
                // new start offset. These match the slots at skirt start plus 8 and plus 12 that
                // AñadirFalda fills.
                this.F.UpdateIntInFile(startOffset, 8, this.OpenedTempFile, 0, value);
                value = this.C.IntToByteArray(meshOffset).ToArray<byte>();
                this.F.UpdateIntInFile(startOffset, 12, this.OpenedTempFile, 0, value);
                // The list entry is updated only after both file writes, so any failure above
                // leaves the cached offsets at their old values.
                this.ListaSkirts[0].Offset_Start = startOffset;
                this.ListaSkirts[0].Offset_Vertex = vertexOffset;
                this.ListaSkirts[0].Offset_Mesh = meshOffset;
            }
        }

        private void ExportSkirtMdl(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog
            {
                Title = "Save new Skirt Model",
                FileName = "SKIRT",
                Filter = "Model Data (*.mdl)|*.mdl"
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Only the first skirt's ModelArray is saved, as raw bytes with no changes.
                byte[] modelArray = this.ListaSkirts[0].ModelArray;
                File.WriteAllBytes(dialog.FileName, modelArray);
                MessageBox.Show("Saved Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void ExportSkirtObj(object sender, EventArgs e)
        {
            // Nothing happens when no skirt is loaded.
            if (this.ListaSkirts.Count > 0)
            {
                SaveFileDialog dialog = new SaveFileDialog
                {
                    Title = "Save new Obj Model",
                    Filter = "Obj Model (*.obj)|*.obj"
                };
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    using (StreamWriter writer = new StreamWriter(dialog.FileName))
                    {
                        string str = "#Obj Model Exported with Sparking Studio by ElveZo";
                        writer.WriteLine(str);
                        // Vertex numbering starts at 1 because OBJ indices are 1-based.
                        this.ConvertSkirt2Obj(str, 1, writer);
                    }
                    MessageBox.Show("Saved Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        private void AñadirFalda(object sender, EventArgs e)
        {
            byte[] buffer;
            OpenFileDialog dialog = new OpenFileDialog
            {
                Title = "Select a Skirt Model File",
                Filter = "Model File (*.mdl)|*.mdl"
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Inserts the chosen skirt .mdl bytes into the working file right after the last
                // 3D part, patches the pointers that locate it, and then reloads the model.
                byte[] buffer2 = File.ReadAllBytes(dialog.FileName);
                byte[] buffer3 = File.ReadAllBytes(this.OpenedTempFile);
                // The insert point is the start of the last part plus its length. For example, a
                // last part at 0x1800 with 0x800 bytes puts the skirt at 0x2000.
                int num = this.GetModelStartIndex(this.ListaPartes3D.Count - 1);
                num += this.ListaPartes3D[this.ListaPartes3D.Count - 1].ModelArray.Length;
                // The new buffer is sized for the whole old file plus the skirt. The bytes up to
                // the insert point are copied, then the skirt, then whatever followed the last part.
                byte[] buffer4 = new byte[buffer3.Length + buffer2.Length];
                Array.Copy(buffer3, buffer4, num);
                Array.Copy(buffer2, 0, buffer4, num, buffer2.Length);
                Array.Copy(buffer3, num, buffer4, num + buffer2.Length, buffer3.Length - num);
                // The header pointer at 0x70 to 0x73 receives the insert point, with the bytes of
                // HexToByte(IntToHex8(num)) stored in reverse order. If those bytes were 00 00 20
                // 00, the file gets 00 20 00 00.
                buffer = this.C.HexToByte(this.C.IntToHex8(num));
                buffer4[0x70] = buffer[3];
                buffer4[0x71] = buffer[2];
                buffer4[0x72] = buffer[1];
                buffer4[0x73] = buffer[0];
                // Bit 1 of byte 0x0C (PMDL_Byte0C_2) marks the model as having a skirt.
                buffer4[0x0C] |= 2;
                // The word at skirt start plus 8 points just past the skirt's 16-byte header, at
                // num + 0x10. That is where the 0x70-byte records that ChangeParentBone reaches
                // through Offset_Vertex begin.
                buffer = this.C.HexToByte(this.C.IntToHex8(num + 0x10));
                buffer4[num + 8] = buffer[3];
                buffer4[num + 9] = buffer[2];
                buffer4[num + 10] = buffer[1];
                buffer4[num + 11] = buffer[0];
                // The skirt's first byte counts its 0x70-byte records, and the word at plus 12
                // points past all of them. With num 0x2000 and a count of 3 it holds 0x2010 +
                // 3*0x70 = 0x2160, the base the skirt ID editors step through in 0x20-byte units.
                byte num2 = buffer4[num];
                buffer = this.C.HexToByte(this.C.IntToHex8((num + 0x10) + (num2 * 0x70)));
                buffer4[num + 12] = buffer[3];
                buffer4[num + 13] = buffer[2];
                buffer4[num + 14] = buffer[1];
                buffer4[num + 15] = buffer[0];
                File.WriteAllBytes(this.OpenedTempFile, buffer4);
                // In the 64-byte trailer the 0x60 byte sits at index 0x13, which is 64 - 19 = 45
                // bytes from the end. This test therefore checks whether the file already ends in
                // such a trailer, and appends one only if not.
                if (buffer4[buffer4.Length - 45] != 0x60)
                {
                    using (FileStream stream = new FileStream(this.OpenedTempFile, FileMode.Open, FileAccess.ReadWrite))
                    {
                        byte[] buffer5 = new byte[0x40];
                        buffer5[0x13] = 0x60;
                        buffer5[0x23] = 0x70;
                        for (int i = 0; i < buffer5.Length; i++)
                        {
                            // The position is moved to the current end before each byte, so the 64
                            // bytes land in order after the last existing byte.
                            stream.Position = stream.Length;
                            stream.WriteByte(buffer5[i]);
                        }
                    }
                }
                // The file is parsed again only after every write, so it is read with its final
                // layout and trailer.
                this.pmdlFile(this.typeModel);
            }
        }

        /// <summary>
        /// Drops the skirt by truncating the file by the skirt's length, which assumes the skirt is
        /// the last block. It then zeroes the header pointer at 0x70..0x73 and the skirt flag (bit
        /// 1 of byte 0x0C) and appends the same 64-byte trailer.
        /// </summary>
        private void EliminarFalda(object sender, EventArgs e)
        {
            // A selected skirt entry is required, but the length and data removed always come from
            // the first skirt.
            if (this.ListaFalda.SelectedIndex != -1)
            {
                byte[] buffer = File.ReadAllBytes(this.OpenedTempFile);
                // Only the leading bytes are kept. A 0x3000-byte file with a 0x500-byte skirt
                // keeps its first 0x2B00 bytes.
                byte[] buffer2 = new byte[buffer.Length - this.ListaSkirts[0].ModelArray.Length];
                for (int i = 0; i < buffer2.Length; i++)
                {
                    buffer2[i] = buffer[i];
                }
                byte[] buffer3 = new byte[4];
                buffer2[0x70] = buffer3[3];
                buffer2[0x71] = buffer3[2];
                buffer2[0x72] = buffer3[1];
                buffer2[0x73] = buffer3[0];
                buffer2[0x0C] &= 0xFD;
                File.WriteAllBytes(this.OpenedTempFile, buffer2);
                // Here the 64-byte trailer is appended without first checking for an existing one,
                // unlike in AñadirFalda.
                using (FileStream stream = new FileStream(this.OpenedTempFile, FileMode.Open, FileAccess.ReadWrite))
                {
                    byte[] buffer4 = new byte[0x40];
                    buffer4[0x13] = 0x60;
                    buffer4[0x23] = 0x70;
                    for (int j = 0; j < buffer4.Length; j++)
                    {
                        stream.Position = stream.Length;
                        stream.WriteByte(buffer4[j]);
                    }
                }
                this.pmdlFile(this.typeModel);
            }
        }

        public void ChangeAllIDTexFalda(object sender, EventArgs e)
        {
            // Writes the hex texture ID into every skirt ID record, with the same 8-byte
            // pad-or-truncate rule as ChangeAllIDTex, at record bytes 0x10 to 0x17.
            if (this.IDTexFaldaBox.Text != null)
            {
                for (int i = 0; i < this.ListaFalda.Items.Count; i++)
                {
                    byte[] sourceArray = this.C.HexToByte(this.IDTexFaldaBox.Text);
                    if (sourceArray.Length != 8)
                    {
                        byte[] buffer2 = new byte[8];
                        if (sourceArray.Length < 8)
                        {
                            for (int j = 0; j < sourceArray.Length; j++)
                            {
                                buffer2[j] = sourceArray[j];
                            }
                        }
                        else
                        {
                            for (int k = 0; k < buffer2.Length; k++)
                            {
                                buffer2[k] = sourceArray[k];
                            }
                        }
                        sourceArray = buffer2;
                    }
                    byte[] skirtID = this.ListaSkirts[0].GetSkirtID(i);
                    for (int m = 0; m < sourceArray.Length; m++)
                    {
                        skirtID[0x10 + m] = sourceArray[m];
                    }
                    // The record goes back into the skirt first and then to the file, keeping both
                    // copies equal.
                    this.ListaSkirts[0].SetSkirtID(skirtID, i);
                    // Skirt ID records are 0x20 bytes each, counted from Offset_Mesh, so record 3
                    // is written at Offset_Mesh + 0x60.
                    int num4 = this.ListaSkirts[0].Offset_Mesh + (0x20 * i);
                    this.F.UpdateBytesInFile(this.OpenedTempFile, skirtID, num4);
                }
            }
        }

        public void ChangeAllIDSombraFalda(object sender, EventArgs e)
        {
            // Like the texture variant, but the shadow box text is taken as raw hex rather than
            // computed from a list index, and it goes to record bytes 0x18 to 0x1F.
            if (this.IDSombraFaldaBox.Text != null)
            {
                for (int i = 0; i < this.ListaFalda.Items.Count; i++)
                {
                    byte[] sourceArray = this.C.HexToByte(this.IDSombraFaldaBox.Text);
                    if (sourceArray.Length != 8)
                    {
                        byte[] buffer2 = new byte[8];
                        if (sourceArray.Length < 8)
                        {
                            for (int j = 0; j < sourceArray.Length; j++)
                            {
                                buffer2[j] = sourceArray[j];
                            }
                        }
                        else
                        {
                            for (int k = 0; k < buffer2.Length; k++)
                            {
                                buffer2[k] = sourceArray[k];
                            }
                        }
                        sourceArray = buffer2;
                    }
                    byte[] skirtID = this.ListaSkirts[0].GetSkirtID(i);
                    for (int m = 0; m < sourceArray.Length; m++)
                    {
                        skirtID[0x18 + m] = sourceArray[m];
                    }
                    this.ListaSkirts[0].SetSkirtID(skirtID, i);
                    // Uses the same 0x20-byte record step from Offset_Mesh as the texture ID
                    // editor.
                    int num4 = this.ListaSkirts[0].Offset_Mesh + (0x20 * i);
                    this.F.UpdateBytesInFile(this.OpenedTempFile, skirtID, num4);
                }
            }
        }

        public void ChangeParentBone(object sender, EventArgs e)
        {
            if (this.ListaFalda.SelectedIndex != -1)
            {
                // The sender must be one of the three SkirtParentBox text boxes; its name picks
                // which of the selected entry's three meshes changes.
                TextBox box = sender as TextBox;
                int num = 0;
                // A name not listed leaves num at 0, so the first mesh of the entry is used.
                switch (box.Name)
                {
                    case "SkirtParentBox1":
                        num = 0;
                        break;

                    case "SkirtParentBox2":
                        num = 1;
                        break;

                    case "SkirtParentBox3":
                        num = 2;
                        break;
                }
                int parentBone;
                // Text that is not an integer under invariant culture, such as an empty box or
                // "1a", leaves both the list and the file untouched.
                if (!int.TryParse(box.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out parentBone))
                {
                    return;
                }
                // Each skirt list entry owns three consecutive MeshList records. Entry 2 with
                // SkirtParentBox3 targets record 2*3+2 = 8, which is written at Offset_Vertex +
                // 0x70*8 = Offset_Vertex + 0x380.
                this.ListaSkirts[0].SetSkirtParent((this.ListaFalda.SelectedIndex * 3) + num, parentBone);
                byte[] meshArray = this.ListaSkirts[0].MeshList[(this.ListaFalda.SelectedIndex * 3) + num].MeshArray;
                int num2 = this.ListaSkirts[0].Offset_Vertex + (0x70 * ((this.ListaFalda.SelectedIndex * 3) + num));
                this.F.UpdateBytesInFile(this.OpenedTempFile, meshArray, num2);
            }
        }

        public void ExportSelectedObj(object sender, EventArgs e)
        {
            if (this.SelectedModel > -1)
            {
                SaveFileDialog dialog = new SaveFileDialog
                {
                    Title = "Save new Obj Model",
                    Filter = "Obj Model (*.obj)|*.obj"
                };
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    using (StreamWriter writer = new StreamWriter(dialog.FileName))
                    {
                        string str2 = "#Obj Model Exported with Sparking Studio by ElveZo";
                        writer.WriteLine(str2);
                        int num = 1;
                        // The index returned after the meshes is passed to the bone converter, so
                        // bone faces point at vertices that follow the mesh vertices in the same
                        // file.
                        num = this.ConvertObjSingle(str2, num, writer, this.SelectedModel);
                        num = this.ConvertBone2Obj(str2, num, writer, this.SelectedModel);
                    }
                    MessageBox.Show("Saved Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        public void ExportSplitAllObjs(object sender, EventArgs e)
        {
            // Creates a folder under Documents, but the files themselves are written to an "OBJ"
            // folder next to the opened file, which is created here as well.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/OBJ Models/" + Path.GetFileName(Path.GetDirectoryName(this.OpenedFile)));
            Directory.CreateDirectory(Path.GetDirectoryName(this.OpenedFile) + "/OBJ/");
            // Writes one OBJ per part, each restarting its vertex numbering at 1.
            for (int i = 0; i < this.ListaPartes3D.Count; i++)
            {
                int boneID = this.ListaPartes3D[i].BoneID;
                // File names join the decimal bone ID, its hex form and the Parte3D entry for that
                // ID; bone ID 26 gives "26_1A_" plus the name. Parte3D is indexed by bone ID, not
                // by part position.
                using (StreamWriter writer = new StreamWriter(Path.Combine(new string[] { Path.GetDirectoryName(this.OpenedFile) + "/OBJ/" + boneID + "_" + boneID.ToString("X") + "_" + this.Parte3D[boneID] + ".obj" })))
                {
                    string str2 = "#Obj Model Exported with Sparking Studio by ElveZo";
                    writer.WriteLine(str2);
                    int num3 = 1;
                    num3 = this.ConvertObjSingle(str2, num3, writer, i);
                    num3 = this.ConvertBone2Obj(str2, num3, writer, i);
                    writer.Flush();
                }
            }
            MessageBox.Show("Obj Files Exported Successfully", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public void ExportarCompleteObj(object sender, EventArgs e)
        {
            // All output goes to Documents/OBJ Models/ under a folder named after the opened
            // file's folder.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/OBJ Models/" + Path.GetFileName(Path.GetDirectoryName(this.OpenedFile));
            char[] separator = new char[] { Path.DirectorySeparatorChar };
            string[] strArray = Path.GetDirectoryName(this.OpenedFile).Split(separator);
            // The last segment of the opened file's folder names both the OBJ and the MTL. A file
            // in ...\Models\Char01 yields "Char01".
            string parent = strArray[strArray.Length - 1];
            Directory.CreateDirectory(path);
            using (StreamWriter writer = new StreamWriter(Path.Combine(new string[] { path + "/" + parent + ".obj" })))
            {
                string str2 = "#Obj Model Exported with Sparking Studio by ElveZo";
                writer.WriteLine(str2);
                str2 = "mtllib ./" + parent + ".mtl";
                writer.WriteLine(str2);
                int startFace = 1;
                // Order is the meshes of every part, then the skirt if present, then every bone.
                // The running index is passed through all of them, so face numbers never restart.
                for (int i = 0; i < this.ListaPartes3D.Count; i++)
                {
                    startFace = this.ConvertObjSingle(str2, startFace, writer, i);
                }
                if ((this.ListaSkirts.Count != 0) && (this.ListaSkirts.Count != -1))
                {
                    startFace = this.ConvertSkirt2Obj(str2, startFace, writer);
                }
                for (int j = 0; j < this.ListaPartes3D.Count; j++)
                {
                    startFace = this.ConvertBone2Obj(str2, startFace, writer, j);
                }
            }
            // Only the first path containing "textures.dbt" is used; the break ends the search
            // once its MTL is written. With no such file, no PNG or MTL is produced, although the
            // OBJ still names the MTL.
            string[] files = Directory.GetFiles(Path.GetDirectoryName(this.OpenedFile));
            for (int k = 0; k < files.Length; k++)
            {
                if (files[k].Contains("textures.dbt"))
                {
                    // OpenDBT loads from OpenedTempFile, so that field is pointed at the texture
                    // file for the load. It is then set back to Temp.bt3 in the temp folder, so
                    // later edits again go there.
                    this.OpenedTempFile = files[k];
                    this.OpenDBT(this.typeModel);
                    for (int m = 0; m < this.NumeroDeTexturas; m++)
                    {
                        // Each texture is saved as its material name plus .png, and the MTL entry
                        // for that material names the same file in map_Kd.
                        string filename = path + "/" + this.ImagesDBT[m].Material;
                        Bitmap image = new Bitmap(this.ImagesDBT[m].Imagen);
                        image.Save(filename + ".png", System.Drawing.Imaging.ImageFormat.Png);
                        image.Dispose();
                    }
                    this.OpenedTempFile = Path.Combine(new string[] { Path.GetTempPath() + "Temp.bt3" });
                    using (StreamWriter writer2 = new StreamWriter(Path.Combine(new string[] { path + "/" + parent + ".mtl" })))
                    {
                        string str4 = "#Mtl Model Exported with Sparking Studio by ElveZo";
                        writer2.WriteLine(str4);
                        for (int n = 0; n < this.NumeroDeTexturas; n++)
                        {
                            str4 = "newmtl " + this.ImagesDBT[n].Material;
                            writer2.WriteLine(str4);
                            // Every material gets the same fixed lighting values; only its name
                            // and texture file differ.
                            str4 = "Ns 0.000000";
                            writer2.WriteLine(str4);
                            str4 = "Ka 1.000000 1.000000 1.000000";
                            writer2.WriteLine(str4);
                            str4 = "Kd 1.000000 1.000000 1.000000";
                            writer2.WriteLine(str4);
                            str4 = "Ks 0.000000 0.000000 0.000000";
                            writer2.WriteLine(str4);
                            str4 = "Ke 0.000000 0.000000 0.000000";
                            writer2.WriteLine(str4);
                            str4 = "Ni 1.450000";
                            writer2.WriteLine(str4);
                            str4 = "d 1.000000";
                            writer2.WriteLine(str4);
                            str4 = "illum 2";
                            writer2.WriteLine(str4);
                            str4 = "map_Kd " + this.ImagesDBT[n].Material + ".png";
                            writer2.WriteLine(str4);
                        }
                        writer2.Flush();
                        writer2.Close();
                        break;
                    }
                }
            }
            MessageBox.Show("Model Conversion Completed", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public void ExportFaceObj(object sender, EventArgs e)
        {
            // Exports only the selected face entry, numbered from 1.
            if (this.ListaFaces.SelectedIndex > -1)
            {
                SaveFileDialog dialog = new SaveFileDialog
                {
                    Title = "Save new Obj Model",
                    Filter = "Obj Model (*.obj)|*.obj"
                };
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    using (StreamWriter writer = new StreamWriter(dialog.FileName))
                    {
                        string str2 = "#Obj Model Exported with Sparking Studio by ElveZo";
                        writer.WriteLine(str2);
                        int num = 1;
                        num = this.ConvertObjFace(str2, num, writer, this.ListaFaces.SelectedIndex);
                    }
                    MessageBox.Show("Model Conversion Completed", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        public void ExportFacesObj(object sender, EventArgs e)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/OBJ Models/" + Path.GetFileName(Path.GetDirectoryName(this.OpenedFile));
            char[] separator = new char[] { Path.DirectorySeparatorChar };
            string[] strArray = Path.GetDirectoryName(this.OpenedFile).Split(separator);
            string parent = strArray[strArray.Length - 1];
            Directory.CreateDirectory(path);
            // Writes every face part into a "_faces" OBJ that refers to the folder's MTL, which
            // this method does not create.
            using (StreamWriter writer = new StreamWriter(Path.Combine(new string[] { path + "/" + parent + "_faces.obj" })))
            {
                string str2 = "#Obj Model Exported with Sparking Studio by ElveZo";
                writer.WriteLine(str2);
                str2 = "mtllib ./" + parent + ".mtl";
                writer.WriteLine(str2);
                int startFace = 1;
                for (int i = 0; i < this.ListaFaces3D.Count; i++)
                {
                    startFace = this.ConvertObjFace(str2, startFace, writer, i);
                }
            }
            MessageBox.Show("Model Conversion Completed", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void ExportMapObj(object sender, EventArgs e)
        {
            char[] separator;
            string[] strArray;
            string str7;
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/OBJ Models/" + Path.GetFileName(Path.GetDirectoryName(this.OpenedFile));
            Directory.CreateDirectory(path);
            separator = new char[] { Path.DirectorySeparatorChar };
            strArray = Path.GetDirectoryName(this.OpenedFile).Split(separator);
            string parent = strArray[strArray.Length - 1];
            // For MDL3 models the file name without its extension replaces the folder name for the
            // OBJ and MTL files.
            if (this.MDL3Type)
            {
                parent = Path.GetFileNameWithoutExtension(this.OpenedFile);
            }
            string filename = path + "/" + parent;
            using (StreamWriter writer = new StreamWriter(filename + ".obj"))
            {
                string str2 = "#Obj Model Exported with Sparking Studio by ElveZo";
                writer.WriteLine(str2);
                str2 = "mtllib ./" + parent + ".mtl";
                writer.WriteLine(str2);
                int num = 1;
                for (int j = 0; j < this.Map3DModel.Count; j++)
                {
                    // Group names pad the bone ID to three digits, so bone 7 gives "g Damaged_007"
                    // or "g Model_007".
                    if (this.Map3DModel[j].Damaged)
                    {
                        str2 = "g Damaged_" + this.Map3DModel[j].BoneID.ToString("000");
                        writer.WriteLine(str2);
                    }
                    else
                    {
                        str2 = "g Model_" + this.Map3DModel[j].BoneID.ToString("000");
                        writer.WriteLine(str2);
                    }
                    str2 = "usemtl " + this.Map3DModel[j].Material;
                    writer.WriteLine(str2);
                    int num3 = this.Map3DModel[j].MeshList.Count;
                    if ((num3 != 0) && (num3 != -1))
                    {
                        for (int k = 0; k < num3; k++)
                        {
                            // Each mesh becomes an object named from the bone ID and the mesh
                            // position, such as "o 007_2".
                            str2 = "o " + this.Map3DModel[j].BoneID.ToString("000") + "_" + k;
                            writer.WriteLine(str2);
                            int vertices = this.Map3DModel[j].MeshList[k].Vertices;
                            float[] numArray10 = this.Map3DModel[j].MeshList[k].Vertices_X;
                            float[] numArray9 = this.Map3DModel[j].MeshList[k].Vertices_Y;
                            float[] numArray8 = this.Map3DModel[j].MeshList[k].Vertices_Z;
                            float[] numArray7 = this.Map3DModel[j].MeshList[k].Vertices_W;
                            float[] numArray6 = this.Map3DModel[j].MeshList[k].Normals_1;
                            float[] numArray5 = this.Map3DModel[j].MeshList[k].Normals_2;
                            float[] numArray4 = this.Map3DModel[j].MeshList[k].Normals_3;
                            float[] numArray3 = this.Map3DModel[j].MeshList[k].UVs_X;
                            float[] numArray2 = this.Map3DModel[j].MeshList[k].UVs_Y;
                            float[] numArray = this.Map3DModel[j].MeshList[k].UVs_Z;
                            for (int m = 0; m < vertices; m++)
                            {
                                // Positions and normals have Y and Z negated and UVs have V
                                // negated. Invariant culture keeps '.' as the decimal separator on
                                // any system locale.
                                str7 = "v " + numArray10[m].ToString("0.000000", CultureInfo.InvariantCulture) + " " + ((numArray9[m] * -1f)).ToString("0.000000", CultureInfo.InvariantCulture) + " " + ((numArray8[m] * -1f)).ToString("0.000000", CultureInfo.InvariantCulture);
                                writer.WriteLine(str7);
                            }
                            for (int n = 0; n < vertices; n++)
                            {
                                str7 = "vt " + numArray3[n].ToString("0.000000", CultureInfo.InvariantCulture) + " " + ((numArray2[n] * -1f)).ToString("0.000000", CultureInfo.InvariantCulture);
                                writer.WriteLine(str7);
                            }
                            for (int num7 = 0; num7 < vertices; num7++)
                            {
                                str7 = "vn " + numArray6[num7].ToString("0.000000", CultureInfo.InvariantCulture) + " " + ((numArray5[num7] * -1f)).ToString("0.000000", CultureInfo.InvariantCulture) + " " + ((numArray4[num7] * -1f)).ToString("0.000000", CultureInfo.InvariantCulture);
                                writer.WriteLine(str7);
                            }
                            // Each mesh is written as a strip: n vertices give n-2 triangles of
                            // consecutive indices, and v, vt and vn share each index because all
                            // three lists have n entries.
                            for (int num8 = 0; num8 < (vertices - 2); num8++)
                            {
                                str7 = "f " + ((0 + num)) + "/" + ((0 + num)) + "/" + ((0 + num)) + " " + ((1 + num)) + "/" + ((1 + num)) + "/" + ((1 + num)) + " " + ((2 + num)) + "/" + ((2 + num)) + "/" + ((2 + num));
                                writer.WriteLine(str7);
                                num++;
                            }
                            // With 5 vertices starting at 1, the faces are 1 2 3, 2 3 4 and 3 4 5,
                            // and num ends at 4. Adding 2 brings it to 6, the first index of the
                            // next mesh.
                            num += 2;
                        }
                    }
                }
                if (this.Map3DCol.Count > 0)
                {
                    // Collision geometry from the first entry is appended, starting at the next
                    // free vertex index.
                    this.Map3DCol[0].Write_OBJ_Collisions(writer, num);
                }
            }
            // Map textures are named by their index, so texture 3 becomes "3.png", and the MTL
            // below declares matching materials "3" with that map_Kd.
            for (int num9 = 0; num9 < this.NumeroDeTexturas; num9++)
            {
                string str9 = path + "/" + num9;
                Bitmap bitmap = new Bitmap(this.ImagesDBT[num9].Imagen);
                bitmap.Save(str9 + ".png", System.Drawing.Imaging.ImageFormat.Png);
                bitmap.Dispose();
            }
            using (StreamWriter writer2 = new StreamWriter(filename + ".mtl"))
            {
                string str8 = "#Mtl Model Exported with Sparking Studio by ElveZo";
                writer2.WriteLine(str8);
                for (int num10 = 0; num10 < this.NumeroDeTexturas; num10++)
                {
                    str8 = "newmtl " + num10;
                    writer2.WriteLine(str8);
                    str8 = "map_Kd " + num10 + ".png";
                    writer2.WriteLine(str8);
                }
            }
            MessageBox.Show("Map OBJ Exported Successfully", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public void ImportSingleObj(object sender, EventArgs e)
        {
            if (this.SelectedModel != -1)
            {
                OpenFileDialog dialog = new OpenFileDialog
                {
                    Title = "Open a single Model Part",
                    Filter = "obj Model File (*.obj) | *.obj"
                };
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        List<string[]> normalsList = new List<string[]>();
                        List<string[]> UVsList = new List<string[]>();
                        string[] strArray = File.ReadAllLines(dialog.FileName);
                        // vtxCounter is a field shared with the import helpers and is reset to 1
                        // before any of them run.
                        this.vtxCounter = 1;
                        // The first pass collects, in file order, every line containing "vn " or
                        // "vt " anywhere, split on single spaces. "vt 0.5 0.25" therefore becomes
                        // ["vt", "0.5", "0.25"], and a normal line is never also counted as a UV.
                        for (int i = 0; i < strArray.Length; i++)
                        {
                            string[] strArray2;
                            char[] separator;
                            if (strArray[i].Contains("vn "))
                            {
                                strArray2 = new string[3];
                                separator = new char[] { ' ' };
                                strArray2 = strArray[i].Split(separator);
                                normalsList.Add(strArray2);
                                continue;
                            }
                            if (strArray[i].Contains("vt "))
                            {
                                strArray2 = new string[3];
                                separator = new char[] { ' ' };
                                strArray2 = strArray[i].Split(separator);
                                UVsList.Add(strArray2);
                            }
                        }
                        this.progressBar1.Minimum = 0;
                        this.progressBar1.Maximum = strArray.Length;
                        this.progressBar1.Value = 0;
                        this.progressBar1.Visible = true;
                        // In the second pass each helper returns the line index to resume from.
                        // The loop's j++ then steps past it, so lines already consumed by a helper
                        // are not dispatched twice.
                        for (int j = 0; j < strArray.Length; j++)
                        {
                            this.progressBar1.Value = j;
                            // A group line containing "BONE" goes to the bone importer, and any
                            // other group line goes to the model importer.
                            if (strArray[j].StartsWith("g ", StringComparison.Ordinal))
                            {
                                if (strArray[j].Contains("BONE"))
                                {
                                    j = this.ImportObjBone(j, strArray);
                                    continue;
                                }
                                j = this.ImportObjModel(j, strArray, UVsList, normalsList);
                                continue;
                            }
                            // Object lines outside a group handler are imported as single meshes,
                            // unless they name a bone.
                            if (strArray[j].StartsWith("o ", StringComparison.Ordinal) && !strArray[j].Contains("BONE"))
                            {
                                j = this.ImportObjMesh(j, strArray, UVsList, normalsList);
                            }
                        }
                        this.progressBar1.Visible = false;
                        // The model is parsed again from the working file after the helpers have
                        // run.
                        this.pmdlFile(this.typeModel);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Unexpected Error", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                    MessageBox.Show("Vertex Data Imported Successfully", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        public void ImportSkirtObj(object sender, EventArgs e)
        {
            // Runs only when a skirt is loaded. It uses the same two-pass scan, but only lines
            // containing "g SKIRT" or "o SKIRT" are dispatched.
            if (this.ListaSkirts.Count > 0)
            {
                OpenFileDialog dialog = new OpenFileDialog
                {
                    Title = "Open a single Model Part",
                    Filter = "obj Model File (*.obj) | *.obj"
                };
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        List<string[]> normalsList = new List<string[]>();
                        List<string[]> UVsList = new List<string[]>();
                        string[] strArray = File.ReadAllLines(dialog.FileName);
                        this.vtxCounter = 1;
                        for (int i = 0; i < strArray.Length; i++)
                        {
                            string[] strArray2;
                            char[] separator;
                            if (strArray[i].Contains("vn "))
                            {
                                strArray2 = new string[3];
                                separator = new char[] { ' ' };
                                strArray2 = strArray[i].Split(separator);
                                normalsList.Add(strArray2);
                                continue;
                            }
                            if (strArray[i].Contains("vt "))
                            {
                                strArray2 = new string[3];
                                separator = new char[] { ' ' };
                                strArray2 = strArray[i].Split(separator);
                                UVsList.Add(strArray2);
                            }
                        }
                        int num = this.ListaSkirts[0].Vertices;
                        this.progressBar1.Minimum = 0;
                        this.progressBar1.Maximum = strArray.Length;
                        this.progressBar1.Value = 0;
                        this.progressBar1.Visible = true;
                        for (int j = 0; j < strArray.Length; j++)
                        {
                            this.progressBar1.Value = j;
                            // "g SKIRT" is tested first, so a line matching both patterns goes to
                            // the group importer.
                            if (strArray[j].Contains("g SKIRT"))
                            {
                                j = this.ImportObjSkirt(j, strArray, UVsList, normalsList);
                                continue;
                            }
                            if (strArray[j].Contains("o SKIRT"))
                            {
                                j = this.ImportObjSkirtMesh(j, strArray, UVsList, normalsList);
                            }
                        }
                        this.progressBar1.Visible = false;
                        // The model is parsed again so the skirt reflects the imported vertex
                        // data.
                        this.pmdlFile(this.typeModel);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Unexpected Error", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                    MessageBox.Show("Vertex Data Imported Successfully", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }
    }
}
