/*
 * Imports vertex data edited in OBJ text files back into the form's model data and into the
 * temporary file at OpenedTempFile. The two model handlers first gather every texture coordinate
 * and normal line into lists for the whole file and reset vtxCounter to 1. They then walk the
 * lines and pass each group or object header to a helper, which reads the lines of its block,
 * updates the byte arrays of the matching part and writes those bytes to the temp file. Each
 * helper returns the index of the last line it read, so the caller's loop resumes at the next
 * header. vtxCounter is the shared state: it holds the 1-based OBJ number of the current block's
 * first vertex, so blocks must be handled in file order, and the helpers advance it after reading
 * a block that matches a part. The map handler passes terrain groups to its own helper, then
 * patches fixed tables in the temp file and reloads it.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        /// <summary>
        /// Handler for importing a whole model OBJ, active only while SelectedModel is not -1.
        /// Headers are dispatched in a fixed order. A 'g ' line naming BONE goes to ImportObjBone,
        /// and one naming SKIRT goes to ImportObjSkirt, but only when skirts exist. Any other 'g '
        /// line goes to ImportObjModel. A line containing 'o SKIRT' goes to ImportObjSkirtMesh, and
        /// any other line starting with 'o ' goes to ImportObjMesh.
        /// </summary>
        public void ImportCompleteObj(object sender, EventArgs e)
        {
            // ready is never changed, so the later found == ready test passes whenever found is
            // true.
            bool ready = true;
            // found becomes true at the first group header or non-skirt object header, and it
            // selects between the success message and the split-by-group hint.
            bool found = false;
            if (SelectedModel != -1)
            {
                OpenFileDialog of = new OpenFileDialog();
                of.Title = "Select the Entire Model";
                of.Filter = "obj Model File (*.obj) | *.obj";

                if (of.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        int i;
                        // VTList and VNList hold the split texture coordinate and normal lines of
                        // the whole file in file order. A face's 1-based vt or vn number minus 1
                        // is therefore an index into them, and the face-reading helpers all share
                        // these two lists.
                        List<String[]> VTList = new List<String[]>();
                        List<String[]> VNList = new List<String[]>();
                        String[] objFile = File.ReadAllLines(of.FileName);
                        // OBJ vertex numbers are 1-based and count across the whole file.
                        // vtxCounter starts at the first vertex's number, and the helpers subtract
                        // it from face indices to get indices local to their own block.
                        vtxCounter = 1;
                        // This first pass gathers only texture coordinates and normals, because
                        // faces in any block refer to them by whole-file number. Lines are split
                        // on single spaces, so 'vt 0.25 0.75' gives U at [1] and V at [2].
                        for (i = 0; i < objFile.Length; i++)
                        {
                            if (objFile[i].Contains("vn "))
                            {
                                String[] str_VN = new String[3];
                                str_VN = objFile[i].Split(' ');
                                VNList.Add(str_VN);
                            }
                            else if (objFile[i].Contains("vt "))
                            {
                                String[] str_VT = new String[3];
                                str_VT = objFile[i].Split(' ');
                                VTList.Add(str_VT);
                            }
                        }
                        // The bar spans the line count, and it jumps ahead whenever a helper
                        // consumes a block.
                        progressBar1.Minimum = 0;
                        progressBar1.Maximum = objFile.Length;
                        progressBar1.Value = 0;
                        progressBar1.Visible = true;
                        // In this second pass, each helper receives the header index and returns
                        // the index of its block's last line. The loop's i++ then lands on the
                        // next header, so the lines inside a consumed block are not revisited
                        // here.
                        for (i = 0; i < objFile.Length; i++)
                        {
                            progressBar1.Value = i;
                            if (objFile[i].StartsWith("g ", StringComparison.Ordinal))
                            {
                                found = true;
                                // Bones are tested before skirts, so a header that contains both
                                // words goes to ImportObjBone.
                                if (objFile[i].Contains("BONE"))
                                {
                                    i = ImportObjBone(i,objFile);
                                    continue;
                                }
                                // With no skirts loaded, the header is skipped without reading its
                                // block, and the loop then steps through that block's lines one at
                                // a time.
                                if (objFile[i].Contains("SKIRT"))
                                {
                                    if (ListaSkirts.Count > 0)
                                        i = ImportObjSkirt(i, objFile, VTList, VNList);
                                    continue;
                                }
                                // This test always holds at this point, because the SKIRT case has
                                // already continued. Every other group header therefore goes to
                                // ImportObjModel.
                                if (!objFile[i].Contains("SKIRT"))
                                {
                                    i = ImportObjModel(i, objFile, VTList, VNList);
                                    continue;
                                }
                            }
                            // This is tested before the generic 'o ' case so that skirt objects
                            // never reach ImportObjMesh, and this path leaves found unchanged.
                            if (objFile[i].Contains("o SKIRT"))
                            {
                                i = ImportObjSkirtMesh(i, objFile, VTList, VNList);
                                continue;
                            }
                            if (objFile[i].StartsWith("o ", StringComparison.Ordinal))
                            {
                                found = true;
                                i = ImportObjMesh(i, objFile, VTList, VNList);
                                continue;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception, such as a malformed number or an index past the end of a
                        // list, ends the import with a generic message. Blocks already written to
                        // the temp file stay written, and the progress bar keeps its current
                        // state.
                        MessageBox.Show("Unexpected Error", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    progressBar1.Visible = false;
                    // When no group header or plain object header was seen, the message asks the
                    // user to export split by group.
                    if (found)
                    {
                        if (found == ready)
                        {
                            MessageBox.Show("Vertex Data Imported Successfully", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    else
                        MessageBox.Show("No Group Data Found\nPlease select \"Split by Group\"", "Vertex Data not found", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Handler for importing a single part. It makes the same two passes as ImportCompleteObj,
        /// but it has no selected-model check and no bone or skirt cases. Every 'g ' header goes to
        /// ImportObjFaceModel and every 'o ' header goes to ImportObjFaceMesh.
        /// </summary>
        public void ImportFaceObj(object sender, EventArgs e)
        {
            OpenFileDialog of = new OpenFileDialog();
            of.Title = "Open a single Model Part";
            of.Filter = "obj Model File (*.obj) | *.obj";

            if (of.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    int i;
                    List<String[]> VTList = new List<String[]>();
                    List<String[]> VNList = new List<String[]>();
                    String[] objFile = File.ReadAllLines(of.FileName);
                    // Reset on each import so that face indices are made local to this file's
                    // blocks.
                    vtxCounter = 1;
                    for (i = 0; i < objFile.Length; i++)
                    {
                        if (objFile[i].Contains("vn "))
                        {
                            String[] str_VN = new String[0x3];
                            str_VN = objFile[i].Split(' ');
                            VNList.Add(str_VN);
                        }
                        else if (objFile[i].Contains("vt "))
                        {
                            String[] str_VT = new String[0x3];
                            str_VT = objFile[i].Split(' ');
                            VTList.Add(str_VT);
                        }
                    }
                    progressBar1.Minimum = 0;
                    progressBar1.Maximum = objFile.Length;
                    progressBar1.Value = 0;
                    progressBar1.Visible = true;
                    for (i = 0; i < objFile.Length; i++)
                    {
                        progressBar1.Value = i;
                        if (objFile[i].StartsWith("g ", StringComparison.Ordinal))
                        {
                            i = ImportObjFaceModel(i, objFile, VTList, VNList);
                            continue;
                        }
                        if (objFile[i].StartsWith("o ", StringComparison.Ordinal))
                        {
                            i = ImportObjFaceMesh(i, objFile, VTList, VNList);
                            continue;
                        }
                    }
                    progressBar1.Visible = false;

                    // Runs after all blocks are handled and still inside the try, so an exception
                    // here shows the error message instead of the success message.
                    pmdlFile(typeModel);
                }
                catch (Exception)
                {
                    MessageBox.Show("Unexpected Error", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Shown whenever the try completes, even if the file contained no 'g ' or 'o '
                // header.
                MessageBox.Show("Vertex Data Imported Successfully", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Handler for importing a terrain model. Lines containing 'g Model' or 'g Damaged' go to
        /// ImportObjMapModel. The temp file then gets one of two byte patches, chosen by MDL3Type,
        /// and is reloaded.
        /// </summary>
        private void ImportMapObj(object sender, EventArgs e)
        {
            bool ready = true;
            bool found = false;
            OpenFileDialog of = new OpenFileDialog();
            of.Title = "Select Terrain Model";
            of.Filter = "obj Model File (*.obj) | *.obj";
            if (of.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    String[] objFile = File.ReadAllLines(of.FileName);
                    progressBar2.Minimum = 0;
                    progressBar2.Maximum = objFile.Length;
                    progressBar2.Value = 0;
                    progressBar2.Visible = true;
                    // No texture or normal lists are gathered here, because ImportObjMapModel gets
                    // only the header index and the lines. Its return value becomes i, so the loop
                    // resumes after that index.
                    for (int i = 0; i < objFile.Length; i++)
                    {
                        progressBar2.Value = i;
                        if (objFile[i].Contains("g Model") || objFile[i].Contains("g Damaged"))
                        {
                            found = true;
                            i = ImportObjMapModel(i, objFile);
                        }
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Unexpected Error", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // The patch runs whenever the parse finished, whether or not a group was found. It
                // is optional for non-MDL3 files and always applied to MDL3 files.
                if (!MDL3Type)
                {
                    if (MessageBox.Show("Apply Rendering Post Processing Patch?", "Rendering Patch", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // PostPMatrix is a 20-byte block that is copied unchanged to every target
                        // below.
                        byte[] PostPMatrix = new byte[] { 0x60, 0x8C, 0x5B, 0x46, 0x3A, 0x06, 0x61, 0x43, 0xC0, 0xA0, 0xBA, 0x3F, 0x7F, 0xCC, 0xA2, 0x43, 0x00, 0x00, 0x80, 0x3F };
                        byte[] currentFile = File.ReadAllBytes(OpenedTempFile);
                        // The word at 0x20 counts the records of a table of 8-byte entries. The
                        // word at 0x24 gives that table's position in 4-byte units, which is why
                        // it is multiplied by 4.
                        int PostHeaderCount = C.GetIntFrom4Bytes(0x20, currentFile);
                        if (PostHeaderCount > 0)
                        {
                            int offsetAux2 = (4 * C.GetIntFrom4Bytes(0x24, currentFile));
                            for (int o = 0; o < PostHeaderCount; o++)
                            {
                                // Each record holds a count, followed at +4 by a position in
                                // 4-byte units. The block is copied 12 bytes past that position
                                // and then every 0x20 bytes, count times. Example: 0x40 at 0x24
                                // puts the table at 0x100, so record 1 sits at 0x108, and 0x50 at
                                // 0x10C gives writes at 0x14C, 0x16C and so on.
                                int HeaderCount = C.GetIntFrom4Bytes((offsetAux2 + (o * 8)), currentFile);
                                if (HeaderCount > 0)
                                {
                                    int offsetAux3 = ((4 * C.GetIntFrom4Bytes((offsetAux2 + (o * 8) + 4), currentFile)) + 12);
                                    for (int p = 0; p < HeaderCount; p++)
                                    {
                                        Array.Copy(PostPMatrix, 0, currentFile, offsetAux3, PostPMatrix.Length);
                                        offsetAux3 += 0x20;
                                    }
                                }
                            }
                        }
                        // The patched bytes replace the whole temp file before GetMapModelData
                        // runs, so it reads the patched bytes.
                        File.WriteAllBytes(OpenedTempFile, currentFile);
                        GetMapModelData();
                    }
                }
                else
                {
                    byte[] currentFile = File.ReadAllBytes(OpenedTempFile);
                    // RenderingRBGA is a 0x30-byte block that is copied unchanged into each record
                    // below.
                    byte[] RenderingRBGA = new byte[0x30] { 0, 0, 0x80, 0xC4, 0, 0, 0x80, 0xC4, 0, 0, 0x00, 0xC4, 0, 0, 0x80, 0x3F, 0, 0, 0x00, 0x44, 0, 0, 0x00, 0x44, 0, 0, 0x00, 0x44, 0, 0, 0x80, 0x3F, 0, 0, 0x80, 0x44, 0, 0, 0x80, 0x44, 0, 0, 0x80, 0x44, 0, 0, 0x80, 0x3F };
                    // Unlike the table above, these positions are plain byte offsets. The word at
                    // 0x5C plus 0x70 is the first target, the word at 0x58 is the record count,
                    // and records are 0x60 bytes apart. Example: 0x200 and 2 give writes at 0x270
                    // and 0x2D0.
                    int offsetRAux = C.GetIntFrom4Bytes(0x5C, currentFile) + 0x30 + 0x40;
                    int RinitialCount = C.GetIntFrom4Bytes(0x58, currentFile);
                    for (int r = 0; r < RinitialCount; r++)
                    {
                        Array.Copy(RenderingRBGA, 0, currentFile, offsetRAux, RenderingRBGA.Length);
                        offsetRAux += 0x60;
                    }
                    File.WriteAllBytes(OpenedTempFile, currentFile);
                    GetMDL3Data();
                }

                progressBar2.Visible = false;

                if (found)
                {
                    if (found == ready)
                    {
                        MessageBox.Show("Vertex Data Imported Successfully", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                    MessageBox.Show("No Group Data Found\nPlease select \"Split by Group\"", "Vertex Data not found", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Reads the three vertices of a BONE group and stores them as the bone of the part whose
        /// tree node name contains the header's name token. It then writes that part's bytes to the
        /// temp file and returns the index of the block's last line. When no part matches, it
        /// returns the header index unchanged.
        /// </summary>
        private int ImportObjBone(int i, String[] objFile)
        {
            // This list collects the block's 'v ' position lines.
            List<String[]> VTList = new List<String[]>();
            // Splitting on both space and dot drops any dotted suffix, so 'g BONE_Arm.001' gives
            // 'BONE_Arm' at [1].
            String[] str_v = objFile[i].Split(' ', '.');
            int aux = -1, boneNumber = 0;
            // The first node whose Name contains the token wins, so a token that is a substring of
            // an earlier node's name selects that node. The node's Tag holds the part index as
            // text, and setting n to the count ends the loop.
            for (int n = 0; n < AllNodes.Count; n++)
            {
                TreeNode auxNode = AllNodes[n];
                if (auxNode.Name.Contains(str_v[1]))
                {
                    aux = Convert.ToInt32(auxNode.Tag.ToString());
                    n = AllNodes.Count;
                }
            }
            // A bone always takes three OBJ vertices, so the global vertex counter moves on by 3,
            // also when no part matches the group.
            vtxCounter += 3;
            // aux stays -1 when no node matched, and the block's lines are then left to the
            // caller's loop.
            if (aux <= ListaPartes3D.Count && aux != -1)
            {
                // w and i advance together, and i stops on the last line before the next line
                // containing 'g ', or on the file's last line.
                for (int w = (i + 1); w < objFile.Length; w++)
                {
                    i++;
                    if (objFile[i].Contains("g "))
                    {
                        i--;
                        break;
                    }
                    else if (objFile[i].Contains("v "))
                    {
                        String[] str_vtx_Aux = new String[4];
                        str_vtx_Aux = objFile[i].Split(' ');
                        VTList.Add(str_vtx_Aux);
                        continue;
                    }
                }
                byte[] Hex_data = ListaPartes3D[aux].Bone;
                // Three vertices are read and laid out 16 bytes apart in the bone array, with X at
                // +0, Y at +4 and Z at +8, each as a 4-byte float.
                if (VTList.Count >= 2)
                {
                    for (int z = 0; z < 3; z++)
                    {
                        byte[] auxVal = C.StringFloatToByte(VTList[boneNumber][1]);
                        Hex_data[0 + (16 * z)] = auxVal[0];
                        Hex_data[1 + (16 * z)] = auxVal[1];
                        Hex_data[2 + (16 * z)] = auxVal[2];
                        Hex_data[3 + (16 * z)] = auxVal[3];
                        // Y and Z are negated, stored back into VTList as six-decimal invariant
                        // text, and converted to bytes from that text, so '1.5' becomes
                        // '-1.500000'.
                        float auxFloat = C.ByteToFloat(C.StringFloatToByte(VTList[boneNumber][2]), 0);
                        auxFloat *= -1;
                        VTList[boneNumber][2] = auxFloat.ToString("0.000000", CultureInfo.InvariantCulture);
                        auxVal = C.StringFloatToByte(VTList[boneNumber][2]);
                        Hex_data[4 + (16 * z)] = auxVal[0];
                        Hex_data[5 + (16 * z)] = auxVal[1];
                        Hex_data[6 + (16 * z)] = auxVal[2];
                        Hex_data[7 + (16 * z)] = auxVal[3];
                        auxFloat = C.ByteToFloat(C.StringFloatToByte(VTList[boneNumber][3]), 0);
                        auxFloat *= -1;
                        VTList[boneNumber][3] = auxFloat.ToString("0.000000", CultureInfo.InvariantCulture);
                        auxVal = C.StringFloatToByte(VTList[boneNumber][3]);
                        Hex_data[8 + (16 * z)] = auxVal[0];
                        Hex_data[9 + (16 * z)] = auxVal[1];
                        Hex_data[10 + (16 * z)] = auxVal[2];
                        Hex_data[11 + (16 * z)] = auxVal[3];
                        boneNumber++;
                    }
                    // Hex_data is the array returned by Bone; it is edited in place and then
                    // handed to SetBone.
                    ListaPartes3D[aux].SetBone(Hex_data);
                }
                // The part's whole ModelArray is written at its start offset even when fewer than
                // two vertices were read and the bone was left unchanged.
                F.UpdateBytesInFile(OpenedTempFile, ListaPartes3D[aux].ModelArray, GetModelStartIndex(aux));
            }
            return i;
        }

        /// <summary>
        /// Imports a group that covers a whole model part. It collects the group's vertices and
        /// triangle corners and finds the part the way ImportObjBone does. If the vertex count
        /// equals the sum over the part's meshes, it fills the meshes in order from consecutive
        /// slices of the vertex list. It returns the index of the block's last line.
        /// </summary>
        private int ImportObjModel(int i, String[] objFile, List<String[]> VTList, List<String[]> VNList)
        {
            List<String[]> VXList = new List<String[]>();
            List<int> iVT = new List<int>();
            List<int> iVTD = new List<int>();
            List<int> iVND = new List<int>();
            // [1] of this split is the group name used to find the tree node.
            String[] str_v = objFile[i].Split(' ', '.');
            int aux = -1;
            for (int w = (i + 1); w < objFile.Length; w++)
            {
                String[] str_vtx_VX = new String[3];
                String[] str_vtx_VT = new String[2];
                String[] str_vtx_VTT = new String[2];
                String[] str_vtx_VNT = new String[2];
                int val = 0, val2 = 0, val3 = 0;
                i++;
                // Only a line containing 'g ' ends the block; the scan does not stop at 'o '
                // lines.
                if (objFile[i].Contains("g "))
                {
                    i--;
                    break;
                }
                else if (objFile[i].Contains("v "))
                {
                    str_vtx_VX = objFile[i].Split(' ');
                    VXList.Add(str_vtx_VX);
                    continue;
                }
                else if (objFile[i].Contains("f "))
                {
                    str_vtx_VX = objFile[i].Split(' ');
                    str_vtx_VT = str_vtx_VX[1].Split('/');
                    str_vtx_VTT = str_vtx_VX[2].Split('/');
                    str_vtx_VNT = str_vtx_VX[3].Split('/');
                    val = Convert.ToInt32(str_vtx_VT[0]) - vtxCounter;
                    val2 = Convert.ToInt32(str_vtx_VT[1]) - 1;
                    val3 = Convert.ToInt32(str_vtx_VT[2]) - 1;
                    iVT.Add(val);
                    iVTD.Add(val2);
                    iVND.Add(val3);
                    val = Convert.ToInt32(str_vtx_VTT[0]) - vtxCounter;
                    val2 = Convert.ToInt32(str_vtx_VTT[1]) - 1;
                    val3 = Convert.ToInt32(str_vtx_VTT[2]) - 1;
                    iVT.Add(val);
                    iVTD.Add(val2);
                    iVND.Add(val3);
                    val = Convert.ToInt32(str_vtx_VNT[0]) - vtxCounter;
                    val2 = Convert.ToInt32(str_vtx_VNT[1]) - 1;
                    val3 = Convert.ToInt32(str_vtx_VNT[2]) - 1;
                    iVT.Add(val);
                    iVTD.Add(val2);
                    iVND.Add(val3);
                    continue;
                }
            }
            for (int w = 0; w < AllNodes.Count; w++)
            {
                TreeNode auxNode = AllNodes[w];
                if (auxNode.Name.Contains(str_v[1]))
                {
                    aux = Convert.ToInt32(auxNode.Tag.ToString());
                    w = AllNodes.Count;
                }
            }
            if (aux <= ListaPartes3D.Count && aux != -1)
            {
                int VerticeCount = 0;
                // The part's expected vertex count is the sum over all its meshes.
                for (int q = 0; q < ListaPartes3D[aux].MeshList.Count; q++)
                {
                    VerticeCount += ListaPartes3D[aux].MeshList[q].Vertices;
                }
                // The counter advances by the group's own vertex count even when it differs from
                // the model's, so later groups keep their numbering.
                vtxCounter += VXList.Count;
                // On a count mismatch nothing is written; a message naming the part through
                // Parte3D and BoneID is shown instead.
                if (VXList.Count == VerticeCount)
                {
                    // orderVT and orderVND map each local vertex to its UV index and normal index.
                    // A vertex shared by several corners keeps the last corner's values, and a
                    // vertex used by no face keeps 0.
                    int[] orderVT = new int[VXList.Count];
                    int[] orderVND = new int[VXList.Count];
                    for (int w = 0; w < iVT.Count; w++)
                    {
                        orderVT[iVT[w]] = iVTD[w];
                        orderVND[iVT[w]] = iVND[w];
                    }
                    if (VXList.Count >= 0x1)
                    {
                        int posAux = 0;
                        // Mesh q takes the VXList entries starting at posAux. Example: meshes of 4
                        // and 6 vertices take entries 0-3 and 4-9.
                        for (int q = 0; q < ListaPartes3D[aux].MeshList.Count; q++)
                        {
                            // Whole-part groups pass an empty texture name.
                            FillVertexDATA(ListaPartes3D, aux, q, posAux, VXList, VNList, VTList, orderVT, orderVND, "");
                            posAux += ListaPartes3D[aux].MeshList[q].Vertices;
                        }
                        F.UpdateBytesInFile(OpenedTempFile, ListaPartes3D[aux].ModelArray, GetModelStartIndex(aux));
                    }
                }
                else
                    MessageBox.Show("This Model Part: " + Parte3D[ListaPartes3D[aux].BoneID] + "\ndoesn't have the same amount of Vertex Data", "Wrong Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            return i;
        }

        /// <summary>
        /// Imports one object block as a single mesh of a part. The header gives the part name and
        /// a 1-based mesh number, and the block's vertex count must match that mesh. FillVertexDATA
        /// then writes the vertices together with the material name from usemtl. Returns the index
        /// of the block's last line, or the header index when no part matches.
        /// </summary>
        private int ImportObjMesh(int i, String[] objFile, List<String[]> VTList, List<String[]> VNList)
        {
            List<String[]> VXList = new List<String[]>();
            List<int> iVT = new List<int>();
            List<int> iVTD = new List<int>();
            List<int> iVND = new List<int>();
            String str_Value_Aux = objFile[i];
            // The header is cut to its first two dot pieces, then split on space, dot and
            // underscore. Example: 'o Arm.002_3.001' becomes 'o Arm.002_3', giving the name 'Arm'
            // at [1] and the mesh number 3 last, so aux2 is 2.
            String[] str_v2 = objFile[i].Split('.');
            if (str_v2.Length > 1)
                str_Value_Aux = String.Join(".", str_v2[0], str_v2[1]);
            String[] str_v = str_Value_Aux.Split(' ', '.', '_');
            String texString = "";
            int aux = -1;
            for (int w = 0; w < AllNodes.Count; w++)
            {
                TreeNode auxNode = AllNodes[w];
                if (auxNode.Name.Contains(str_v[1]))
                {
                    aux = Convert.ToInt32(auxNode.Tag.ToString());
                    w = AllNodes.Count;
                }
            }
            if (aux <= ListaPartes3D.Count && aux != -1)
            {
                // The last token must be numeric; otherwise Convert throws and the caller's catch
                // ends the import.
                int aux2 = Convert.ToInt32(str_v[str_v.Length - 1]) - 1;
                int VerticeCount = 0;
                for (int w = (i + 1); w < objFile.Length; w++)
                {
                    i++;
                    // Unlike ImportObjModel, an 'o ' line also ends this block, so consecutive
                    // objects are read one at a time.
                    if (objFile[i].Contains("g ") || objFile[i].Contains("o "))
                    {
                        i--;
                        break;
                    }
                    else if (objFile[i].Contains("usemtl "))
                    {
                        String[] str_v3 = new string[2];
                        str_v3 = objFile[i].Split(' ');
                        str_v3 = str_v3[1].Split('.');
                        texString = str_v3[0];
                    }
                    if (objFile[i].Contains("v "))
                    {
                        String[] str_vtx_VX = new String[3];
                        str_vtx_VX = objFile[i].Split(' ');
                        VXList.Add(str_vtx_VX);
                        continue;
                    }
                    else if (objFile[i].Contains("f "))
                    {
                        String[] str_vtx_VX = new String[3];
                        String[] str_vtx_VT = new String[2];
                        String[] str_vtx_VTT = new String[2];
                        String[] str_vtx_VNT = new String[2];
                        int val = 0, val2 = 0, val3 = 0;
                        str_vtx_VX = objFile[i].Split(' ');
                        str_vtx_VT = str_vtx_VX[1].Split('/');
                        str_vtx_VTT = str_vtx_VX[2].Split('/');
                        str_vtx_VNT = str_vtx_VX[3].Split('/');
                        val = Convert.ToInt32(str_vtx_VT[0]) - vtxCounter;
                        val2 = Convert.ToInt32(str_vtx_VT[1]) - 1;
                        val3 = Convert.ToInt32(str_vtx_VT[2]) - 1;
                        iVT.Add(val);
                        iVTD.Add(val2);
                        iVND.Add(val3);
                        val = Convert.ToInt32(str_vtx_VTT[0]) - vtxCounter;
                        val2 = Convert.ToInt32(str_vtx_VTT[1]) - 1;
                        val3 = Convert.ToInt32(str_vtx_VTT[2]) - 1;
                        iVT.Add(val);
                        iVTD.Add(val2);
                        iVND.Add(val3);
                        val = Convert.ToInt32(str_vtx_VNT[0]) - vtxCounter;
                        val2 = Convert.ToInt32(str_vtx_VNT[1]) - 1;
                        val3 = Convert.ToInt32(str_vtx_VNT[2]) - 1;
                        iVT.Add(val);
                        iVTD.Add(val2);
                        iVND.Add(val3);
                        continue;
                    }
                }
                // Only mesh aux2's count is expected here, and an aux2 past the end of the mesh
                // list throws.
                VerticeCount += ListaPartes3D[aux].MeshList[aux2].Vertices;
                // As in ImportObjModel, the counter advances by the vertices read, before the
                // count check.
                vtxCounter += VXList.Count;
                if (VXList.Count == VerticeCount)
                {
                    int[] orderVT = new int[VXList.Count];
                    int[] orderVND = new int[VXList.Count];
                    for (int w = 0; w < iVT.Count; w++)
                    {
                        orderVT[iVT[w]] = iVTD[w];
                        orderVND[iVT[w]] = iVND[w];
                    }
                    if (VXList.Count >= 0x1)
                    {
                        // A start of 0 means the whole object fills mesh aux2.
                        FillVertexDATA(ListaPartes3D, aux, aux2, 0, VXList, VNList, VTList, orderVT, orderVND, texString);
                        F.UpdateBytesInFile(OpenedTempFile, ListaPartes3D[aux].ModelArray, GetModelStartIndex(aux));
                    }
                }
                else
                    MessageBox.Show("This Model Part: " + Parte3D[ListaPartes3D[aux].BoneID] + "\n" + "On the Mesh: " + aux2 + "\ndoesn't have the same amount of Vertex Data", "Wrong Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            return i;
        }

        /// <summary>
        /// Imports a SKIRT group into ListaSkirts[0], writing the vertices in file order into one
        /// MeshList entry per skirt vertex. It then writes the skirt record to the temp file at
        /// Offset_Start and returns the index of the block's last line.
        /// </summary>
        private int ImportObjSkirt(int i, String[] objFile, List<String[]> VTList, List<String[]> VNList)
        {
            List<String[]> VXList = new List<String[]>();
            List<Int32> iVT = new List<Int32>();
            List<Int32> iVTD = new List<Int32>();
            List<Int32> iVND = new List<Int32>();
            int SkirtVerticeStart = ListaSkirts[0].Offset_Vertex, verticeCount = 0, VTposition = 0;
            for (int w = (i + 1); w < objFile.Length; w++)
            {
                String[] str_vtx_VX = new String[3];
                String[] str_vtx_VT = new String[2];
                String[] str_vtx_VTT = new String[2];
                String[] str_vtx_VNT = new String[2];
                int val = 0, val2 = 0, val3 = 0;
                i++;
                if (objFile[i].Contains("g "))
                {
                    i--;
                    break;
                }
                else if (objFile[i].Contains("v "))
                {
                    str_vtx_VX = objFile[i].Split(' ');
                    VXList.Add(str_vtx_VX);
                    continue;
                }
                else if (objFile[i].Contains("f "))
                {
                    str_vtx_VX = objFile[i].Split(' ');
                    str_vtx_VT = str_vtx_VX[1].Split('/');
                    str_vtx_VTT = str_vtx_VX[2].Split('/');
                    str_vtx_VNT = str_vtx_VX[3].Split('/');
                    val = Convert.ToInt32(str_vtx_VT[0]) - vtxCounter;
                    val2 = Convert.ToInt32(str_vtx_VT[1]) - 1;
                    val3 = Convert.ToInt32(str_vtx_VT[2]) - 1;
                    iVT.Add(val);
                    iVTD.Add(val2);
                    iVND.Add(val3);
                    val = Convert.ToInt32(str_vtx_VTT[0]) - vtxCounter;
                    val2 = Convert.ToInt32(str_vtx_VTT[1]) - 1;
                    val3 = Convert.ToInt32(str_vtx_VTT[2]) - 1;
                    iVT.Add(val);
                    iVTD.Add(val2);
                    iVND.Add(val3);
                    val = Convert.ToInt32(str_vtx_VNT[0]) - vtxCounter;
                    val2 = Convert.ToInt32(str_vtx_VNT[1]) - 1;
                    val3 = Convert.ToInt32(str_vtx_VNT[2]) - 1;
                    iVT.Add(val);
                    iVTD.Add(val2);
                    iVND.Add(val3);
                    continue;
                }
            }
            // The counter moves on by the group's own vertex count, as for the other groups.
            verticeCount = VXList.Count;
            vtxCounter += verticeCount;
            int[] orderVT = new int[VXList.Count];
            int[] orderVND = new int[VXList.Count];
            for (int w = 0; w < iVT.Count; w++)
            {
                orderVT[iVT[w]] = iVTD[w];
                orderVND[iVT[w]] = iVND[w];
            }
            // Vertex g takes VXList[g] (VTposition tracks g) and its UV, with no count check, so
            // the group needs at least as many vertices as the skirt. The position goes to bytes
            // 0-11 with Y and Z negated, U goes to bytes 32-35, and the negated V goes to bytes
            // 36-39.
            for (int g = 0; g < ListaSkirts[0].Vertices; g++)
            {
                byte[] VXdata = ListaSkirts[0].MeshList[g].MeshArray;
                byte[] auxTable = C.StringFloatToByte(VXList[VTposition][1]);
                VXdata[0] = auxTable[0];
                VXdata[1] = auxTable[1];
                VXdata[2] = auxTable[2];
                VXdata[3] = auxTable[3];
                float auxFloat = C.ByteToFloat(C.StringFloatToByte(VXList[VTposition][2]), 0);
                auxFloat *= -1;
                VXList[VTposition][2] = auxFloat.ToString("0.000000", CultureInfo.InvariantCulture);
                auxTable = C.StringFloatToByte(VXList[VTposition][2]);
                VXdata[4] = auxTable[0];
                VXdata[5] = auxTable[1];
                VXdata[6] = auxTable[2];
                VXdata[7] = auxTable[3];
                auxFloat = C.ByteToFloat(C.StringFloatToByte(VXList[VTposition][3]), 0);
                auxFloat *= -1;
                VXList[VTposition][3] = auxFloat.ToString("0.000000", CultureInfo.InvariantCulture);
                auxTable = C.StringFloatToByte(VXList[VTposition][3]);
                VXdata[8] = auxTable[0];
                VXdata[9] = auxTable[1];
                VXdata[10] = auxTable[2];
                VXdata[11] = auxTable[3];
                // U is copied as written in the file.
                auxTable = C.StringFloatToByte(VTList[orderVT[VTposition]][1]);
                VXdata[32] = auxTable[0];
                VXdata[33] = auxTable[1];
                VXdata[34] = auxTable[2];
                VXdata[35] = auxTable[3];
                // The V coordinate is negated like the position Y and Z. The negated text is not
                // stored back into VTList, so a second use of the same UV entry is negated alike.
                auxFloat = C.ByteToFloat(C.StringFloatToByte(VTList[orderVT[VTposition]][2]), 0);
                auxFloat *= -1;
                auxTable = C.StringFloatToByte(auxFloat.ToString("0.000000", CultureInfo.InvariantCulture));
                VXdata[36] = auxTable[0];
                VXdata[37] = auxTable[1];
                VXdata[38] = auxTable[2];
                VXdata[39] = auxTable[3];
                VTposition++;
                ListaSkirts[0].SetMesh(VXdata, g);
            }
            F.UpdateBytesInFile(OpenedTempFile, ListaSkirts[0].ModelArray, ListaSkirts[0].Offset_Start);
            return i;
        }

        /// <summary>
        /// Imports one 'o SKIRT' object into three consecutive vertex entries of ListaSkirts[0]. It
        /// also writes the object's material name as 8 bytes into that skirt's ID record, then
        /// writes the skirt record to the temp file. Returns the index of the block's last line.
        /// </summary>
        private int ImportObjSkirtMesh(int i, String[] objFile, List<String[]> VTList, List<String[]> VNList)
        {
            List<String[]> VXList = new List<String[]>();
            List<Int32> iVT = new List<Int32>();
            List<Int32> iVTD = new List<Int32>();
            List<Int32> iVND = new List<Int32>();
            int SkirtVerticeStart = ListaSkirts[0].Offset_Vertex, verticeCount = 0, VTposition = 0, VXSkirt = 0;
            // The header's last token is the 1-based skirt number, so 'o SKIRT_2' gives SkirtModel
            // 1.
            String[] str_v = objFile[i].Split(' ', '.', '_');
            String TexModel = "";
            int SkirtModel = Convert.ToInt32(str_v[str_v.Length - 1]) - 1;
            for (int w = (i + 1); w < objFile.Length; w++)
            {
                String[] str_vtx_VX = new String[3];
                String[] str_vtx_VT = new String[2];
                String[] str_vtx_VTT = new String[2];
                String[] str_vtx_VNT = new String[2];
                int val = 0, val2 = 0, val3 = 0;
                i++;
                // Only a line containing 'g ' ends this block, so later 'o ' lines are scanned as
                // part of it.
                if (objFile[i].Contains("g "))
                {
                    i--;
                    break;
                }
                if (objFile[i].Contains("v "))
                {
                    str_vtx_VX = objFile[i].Split(' ');
                    VXList.Add(str_vtx_VX);
                }
                // TexModel keeps the last usemtl name up to its first dot.
                if (objFile[i].Contains("usemtl "))
                {
                    String[] str_v3 = new String[2];
                    str_v3 = objFile[i].Split(' ');
                    str_v3 = str_v3[1].Split('.');
                    TexModel = str_v3[0];
                }
                else if (objFile[i].Contains("f "))
                {
                    str_vtx_VX = objFile[i].Split(' ');
                    str_vtx_VT = str_vtx_VX[1].Split('/');
                    str_vtx_VTT = str_vtx_VX[2].Split('/');
                    str_vtx_VNT = str_vtx_VX[3].Split('/');
                    val = Convert.ToInt32(str_vtx_VT[0]) - vtxCounter;
                    val2 = Convert.ToInt32(str_vtx_VT[1]) - 1;
                    val3 = Convert.ToInt32(str_vtx_VT[2]) - 1;
                    iVT.Add(val);
                    iVTD.Add(val2);
                    iVND.Add(val3);
                    val = Convert.ToInt32(str_vtx_VTT[0]) - vtxCounter;
                    val2 = Convert.ToInt32(str_vtx_VTT[1]) - 1;
                    val3 = Convert.ToInt32(str_vtx_VTT[2]) - 1;
                    iVT.Add(val);
                    iVTD.Add(val2);
                    iVND.Add(val3);
                    val = Convert.ToInt32(str_vtx_VNT[0]) - vtxCounter;
                    val2 = Convert.ToInt32(str_vtx_VNT[1]) - 1;
                    val3 = Convert.ToInt32(str_vtx_VNT[2]) - 1;
                    iVT.Add(val);
                    iVTD.Add(val2);
                    iVND.Add(val3);
                }
            }
            // A skirt object has three vertices, and the counter moves on by those the object holds.
            verticeCount = VXList.Count;
            vtxCounter += verticeCount;
            int[] orderVT = new int[VXList.Count];
            int[] orderVND = new int[VXList.Count];
            for (int w = 0; w < iVT.Count; w++)
            {
                orderVT[iVT[w]] = iVTD[w];
                orderVND[iVT[w]] = iVND[w];
            }
            // The name is read as hex and fitted to exactly 8 bytes. A shorter result fills the
            // front and the remaining bytes stay 0; a longer one is cut to its first 8 bytes.
            byte[] TexArray = C.HexToByte(TexModel);
            if (TexArray.Length != 8)
            {
                byte[] AuxTexArray = new byte[8];
                if (TexArray.Length < 8)
                {
                    for (int w = 0; w < TexArray.Length; w++)
                    {
                        AuxTexArray[w] = TexArray[w];
                    }
                }
                else
                {
                    for (int w = 0; w < AuxTexArray.Length; w++)
                    {
                        AuxTexArray[w] = TexArray[w];
                    }
                }
                TexArray = AuxTexArray;
            }
            // The 8 bytes replace bytes 16 to 23 of this skirt's ID record, which is then stored
            // back with SetSkirtID.
            byte[] ArrayAux = ListaSkirts[0].GetSkirtID(SkirtModel);
            for (int w = 0; w < TexArray.Length; w++)
            {
                ArrayAux[16 + w] = TexArray[w];
            }
            ListaSkirts[0].SetSkirtID(ArrayAux, SkirtModel);
            // Each skirt owns three consecutive entries, so skirt 1 uses entries 3, 4 and 5,
            // filled from the object's first three vertices.
            SkirtModel *= 0x3;
            for (int g = 0; g < 3; g++)
            {
                byte[] VXdata = ListaSkirts[0].MeshList[SkirtModel + g].MeshArray;
                byte[] auxTable = C.StringFloatToByte(VXList[VXSkirt][1]);
                VXdata[0] = auxTable[0];
                VXdata[1] = auxTable[1];
                VXdata[2] = auxTable[2];
                VXdata[3] = auxTable[3];
                float auxFloat = C.ByteToFloat(C.StringFloatToByte(VXList[VXSkirt][2]), 0);
                auxFloat *= -1;
                VXList[VXSkirt][2] = auxFloat.ToString("0.000000", CultureInfo.InvariantCulture);
                auxTable = C.StringFloatToByte(VXList[VXSkirt][2]);
                VXdata[4] = auxTable[0];
                VXdata[5] = auxTable[1];
                VXdata[6] = auxTable[2];
                VXdata[7] = auxTable[3];
                auxFloat = C.ByteToFloat(C.StringFloatToByte(VXList[VXSkirt][3]), 0);
                auxFloat *= -1;
                VXList[VXSkirt][3] = auxFloat.ToString("0.000000", CultureInfo.InvariantCulture);
                auxTable = C.StringFloatToByte(VXList[VXSkirt][3]);
                VXdata[8] = auxTable[0];
                VXdata[9] = auxTable[1];
                VXdata[10] = auxTable[2];
                VXdata[11] = auxTable[3];
                // As in ImportObjSkirt, U is taken as written and V is negated.
                auxTable = C.StringFloatToByte(VTList[orderVT[VXSkirt]][1]);
                VXdata[32] = auxTable[0];
                VXdata[33] = auxTable[1];
                VXdata[34] = auxTable[2];
                VXdata[35] = auxTable[3];
                auxFloat = C.ByteToFloat(C.StringFloatToByte(VTList[orderVT[VXSkirt]][2]), 0);
                auxFloat *= -1;
                auxTable = C.StringFloatToByte(auxFloat.ToString("0.000000", CultureInfo.InvariantCulture));
                VXdata[36] = auxTable[0];
                VXdata[37] = auxTable[1];
                VXdata[38] = auxTable[2];
                VXdata[39] = auxTable[3];
                VXSkirt++;
                ListaSkirts[0].SetMesh(VXdata, SkirtModel + g);
            }
            // The whole skirt ModelArray is written at Offset_Start.
            F.UpdateBytesInFile(OpenedTempFile, ListaSkirts[0].ModelArray, ListaSkirts[0].Offset_Start);
            return i;
        }
    }

}
