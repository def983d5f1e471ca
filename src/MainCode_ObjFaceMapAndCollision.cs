/*
 * Moves mesh data between the in-memory model lists and Wavefront OBJ text, in both directions.
 * The Convert methods write each part as a "g" group with one "o" object per mesh, negating Y and
 * Z of positions and normals and V of UVs, and pass a running face index along through their
 * return value. The ImportObjFace and ImportObjMap methods start at a header line in an
 * already-loaded OBJ line array and consume that block. They check its vertex count against the
 * target model, write positions and UVs into the mesh byte arrays, and return the index of the
 * last line they read so a caller can keep scanning. The face importers share the vtxCounter field
 * as a running file-wide vertex offset, so their blocks must be imported in file order.
 * ImportMapCollisions instead parses a whole file through GatherOBJData and routes each group, by
 * the words in its name, to Map3DCol[0].
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        /// <summary>
        /// Imports one OBJ group into the face model whose list entry matches the group header at
        /// objFile[i]. Vertex and face lines are gathered up to the next line containing "g ". If
        /// the group's vertex count equals the sum of the matched model's mesh vertex counts, the
        /// group is split across the meshes in order and the model bytes are written back. Returns
        /// the index of the group's last line, so the line after it is the next header.
        /// </summary>
        private int ImportObjFaceModel(int i, string[] objFile, System.Collections.Generic.List<string[]> VTList, System.Collections.Generic.List<string[]> VNList)
        {
            System.Collections.Generic.List<string[]> Test = new System.Collections.Generic.List<string[]>();
            System.Collections.Generic.List<int> Faces1 = new System.Collections.Generic.List<int>();
            System.Collections.Generic.List<int> Faces2 = new System.Collections.Generic.List<int>();
            System.Collections.Generic.List<int> Faces3 = new System.Collections.Generic.List<int>();
            // For a header in the form ConvertObjFace writes, such as "g 003._Name2", splitting on
            // spaces and dots gives ["g", "003", "_Name2"], and val1[2] is the text searched for
            // in ListaFaces below.
            string[] val1 = objFile[i].Split(' ', '.');
            int ItemIndex = -1;
            // z only bounds the loop; i is the real cursor and moves one line per pass. On a
            // header line it is stepped back, so the returned i points at the line before the next
            // group.
            for (int z = i + 1; z < objFile.Length; z++)
            {
                i++;
                // Contains matches anywhere in the line, so any line holding "g " ends the group,
                // not just lines that begin with it.
                if (objFile[i].Contains("g "))
                {
                    i--;
                    break;
                }
                else if (objFile[i].Contains("v "))
                {
                    // Only position lines are kept here: "vt " and "vn " lines do not contain "v
                    // ", so they fall through to the other checks.
                    string[] Info = new string[3];
                    Info = objFile[i].Split(' ');
                    Test.Add(Info);
                }
                else if (objFile[i].Contains("f "))
                {
                    // Only the first three corners are read, so faces must be triangles, and each
                    // corner must carry all three numbers, since index 2 of its split is
                    // converted.
                    string[] Info = new string[3];
                    Info = objFile[i].Split(' ');
                    string[] Info1 = new string[2];
                    Info1 = Info[1].Split('/');
                    string[] Info2 = new string[2];
                    Info2 = Info[2].Split('/');
                    string[] Info3 = new string[2];
                    Info3 = Info[3].Split('/');
                    // OBJ indices are 1-based and file-wide. UV and normal indices only lose the 1
                    // and stay file-wide, matching VTList and VNList. The position becomes a
                    // 0-based index into this group only when vtxCounter equals one plus the
                    // vertex count of all earlier groups. For example, with vtxCounter 101 the
                    // corner "105/7/7" gives vertex 4, UV 6 and normal 6.
                    int Face1 = Convert.ToInt32(Info1[0]) - vtxCounter;
                    int Face2 = Convert.ToInt32(Info1[1]) - 1;
                    int Face3 = Convert.ToInt32(Info1[2]) - 1;
                    Faces1.Add(Face1);
                    Faces2.Add(Face2);
                    Faces3.Add(Face3);
                    Face1 = Convert.ToInt32(Info2[0]) - vtxCounter;
                    Face2 = Convert.ToInt32(Info2[1]) - 1;
                    Face3 = Convert.ToInt32(Info2[2]) - 1;
                    Faces1.Add(Face1);
                    Faces2.Add(Face2);
                    Faces3.Add(Face3);
                    Face1 = Convert.ToInt32(Info3[0]) - vtxCounter;
                    Face2 = Convert.ToInt32(Info3[1]) - 1;
                    Face3 = Convert.ToInt32(Info3[2]) - 1;
                    Faces1.Add(Face1);
                    Faces2.Add(Face2);
                    Faces3.Add(Face3);
                }
            }
            // Takes the first ListaFaces entry whose text contains val1[2]; setting x to Count
            // ends the loop early. With no match, ItemIndex stays -1: the lines are still
            // consumed, but nothing is written and vtxCounter is not advanced.
            for (int x = 0; x < ListaFaces.Items.Count; x++)
            {
                if (ListaFaces.Items[x].ToString().Contains(val1[2]))
                {
                    ItemIndex = x;
                    x = ListaFaces.Items.Count;
                }
            }
            // ItemIndex is used for both ListaFaces and ListaFaces3D, so the two lists are taken
            // to be in the same order.
            if (ItemIndex <= ListaFaces3D.Count && ItemIndex != -1)
            {
                int VtxOBJTotal = 0;
                // The group must hold the vertices of every mesh of the model back to back; for
                // meshes of 10 and 6 vertices it needs exactly 16 "v" lines.
                for (int x = 0; x < ListaFaces3D[ItemIndex].MeshList.Count; x++)
                {
                    VtxOBJTotal += ListaFaces3D[ItemIndex].MeshList[x].Vertices;
                }
                // Advances the running vertex offset by the group's own vertex count before the
                // comparison, so later groups stay aligned even when this one is rejected.
                vtxCounter += Test.Count;
                if (Test.Count == VtxOBJTotal)
                {
                    // Maps each group vertex to the UV and normal line named by the face corners
                    // that use it. A vertex used by several corners keeps the indices of the last
                    // one, and a vertex no face uses keeps 0.
                    int[] VTIndex = new int[Test.Count];
                    int[] VNIndex = new int[Test.Count];
                    for (int x = 0; x < Faces1.Count; x++)
                    {
                        VTIndex[Faces1[x]] = Faces2[x];
                        VNIndex[Faces1[x]] = Faces3[x];
                    }
                    if (Test.Count >= 1)
                    {
                        // counter is the index in Test of each mesh's first vertex. With meshes of
                        // 10 and 6 vertices, the first is filled from entries 0-9 and the second
                        // from 10-15, and VTIndex is read at the same offsets.
                        int counter = 0;
                        for (int t = 0; t < ListaFaces3D[ItemIndex].MeshList.Count; t++)
                        {
                            // TexID is empty here, so the texture bytes of each mesh are left as
                            // they are.
                            FillVertexDATA(ListaFaces3D, ItemIndex, t, counter, Test, VNList, VTList, VTIndex, VNIndex, "");
                            counter += ListaFaces3D[ItemIndex].MeshList[t].Vertices;
                        }
                        // Called once, after every mesh has been filled, with the model's Filename
                        // and offset 0.
                        F.UpdateBytesInFile(ListaFaces3D[ItemIndex].Filename, ListaFaces3D[ItemIndex].ModelArray, 0);
                    }
                }
                else
                {
                    // A count mismatch writes nothing but this message, which names the part
                    // through Parte3D and the model's BoneID.
                    MessageBox.Show("This Model Part: " + Parte3D[ListaFaces3D[ItemIndex].BoneID] + "\ndoesn't have the same amount of Vertex Data", "Wrong Data", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            return i;
        }

        /// <summary>
        /// Imports one "o" block into a single mesh of a face model; the header names both the
        /// model entry and the mesh number. Lines are read up to the next "g " or "o " line, and
        /// the last "usemtl" seen supplies the texture ID written into the mesh. Unlike the
        /// whole-model import, nothing is consumed when no list entry matches, so i comes back
        /// unchanged.
        /// </summary>
        private int ImportObjFaceMesh(int i, string[] objFile, System.Collections.Generic.List<string[]> VTList, System.Collections.Generic.List<string[]> VNList)
        {
            System.Collections.Generic.List<string[]> Test = new System.Collections.Generic.List<string[]>();
            System.Collections.Generic.List<int> Faces1 = new System.Collections.Generic.List<int>();
            System.Collections.Generic.List<int> Faces2 = new System.Collections.Generic.List<int>();
            System.Collections.Generic.List<int> Faces3 = new System.Collections.Generic.List<int>();
            // Underscores are split as well. For a header in the form ConvertObjFace writes, "o
            // 003. Name2_1" gives ["o", "003", "", "Name2", "1"]: val1[3] is the name to find and
            // the last token is the 1-based mesh number.
            string[] val1 = objFile[i].Split(' ', '.', '_');
            string TexID = "";
            int ItemIndex = -1;
            for (int x = 0; x < ListaFaces.Items.Count; x++)
            {
                if (ListaFaces.Items[x].ToString().Contains(val1[3]))
                {
                    ItemIndex = x;
                    x = ListaFaces.Items.Count;
                }
            }
            if (ItemIndex <= ListaFaces3D.Count && ItemIndex != -1)
            {
                // The last token minus one picks the mesh, so "_1" selects MeshList[0]. It must be
                // a number that falls within MeshList, or the conversion or the lookup below
                // throws.
                int PartCounter = Convert.ToInt32(val1[val1.Length - 1]) - 1;
                int VtxOBJTotal = 0;
                for (int z = i + 1; z < objFile.Length; z++)
                {
                    i++;
                    // A new group or object ends the block; i is stepped back so the returned
                    // index is the block's last line.
                    if (objFile[i].Contains("g ") || objFile[i].Contains("o "))
                    {
                        i--;
                        break;
                    }
                    else if (objFile[i].Contains("usemtl "))
                    {
                        // Keeps the second token up to its first dot, so "usemtl abc.dds" gives
                        // "abc". A later usemtl line in the same block replaces an earlier one.
                        TexID = objFile[i].Split(' ')[1].Split('.')[0]; ;
                    }
                    // This is a separate if, not part of the chain above, so a usemtl line is
                    // still tested for "v " and "f ".
                    if (objFile[i].Contains("v "))
                    {
                        string[] Info = new string[3];
                        Info = objFile[i].Split(' ');
                        Test.Add(Info);
                    }
                    else if (objFile[i].Contains("f "))
                    {
                        string[] Info = new string[3];
                        Info = objFile[i].Split(' ');
                        string[] Info1 = new string[2];
                        Info1 = Info[1].Split('/');
                        string[] Info2 = new string[2];
                        Info2 = Info[2].Split('/');
                        string[] Info3 = new string[2];
                        Info3 = Info[3].Split('/');
                        // Same rebasing as in the whole-model import: vtxCounter must already hold
                        // one plus the vertices of every earlier block for Faces1 to index this
                        // block's own vertices.
                        int Face1 = Convert.ToInt32(Info1[0]) - vtxCounter;
                        int Face2 = Convert.ToInt32(Info1[1]) - 1;
                        int Face3 = Convert.ToInt32(Info1[2]) - 1;
                        Faces1.Add(Face1);
                        Faces2.Add(Face2);
                        Faces3.Add(Face3);
                        Face1 = Convert.ToInt32(Info2[0]) - vtxCounter;
                        Face2 = Convert.ToInt32(Info2[1]) - 1;
                        Face3 = Convert.ToInt32(Info2[2]) - 1;
                        Faces1.Add(Face1);
                        Faces2.Add(Face2);
                        Faces3.Add(Face3);
                        Face1 = Convert.ToInt32(Info3[0]) - vtxCounter;
                        Face2 = Convert.ToInt32(Info3[1]) - 1;
                        Face3 = Convert.ToInt32(Info3[2]) - 1;
                        Faces1.Add(Face1);
                        Faces2.Add(Face2);
                        Faces3.Add(Face3);
                    }
                }

                // Only this one mesh's vertex count is compared; the object's own count is added
                // to vtxCounter.
                VtxOBJTotal += ListaFaces3D[ItemIndex].MeshList[PartCounter].Vertices;
                vtxCounter += Test.Count;
                if (Test.Count == VtxOBJTotal)
                {
                    int[] VTIndex = new int[Test.Count];
                    int[] VNIndex = new int[Test.Count];
                    for (int x = 0; x < Faces1.Count; x++)
                    {
                        VTIndex[Faces1[x]] = Faces2[x];
                        VNIndex[Faces1[x]] = Faces3[x];
                    }
                    if (Test.Count >= 1)
                    {
                        // Test holds only this mesh's vertices, so filling starts at entry 0, and
                        // the block's texture ID, when one was found, is written into the mesh
                        // too.
                        FillVertexDATA(ListaFaces3D, ItemIndex, PartCounter, 0, Test, VNList, VTList, VTIndex, VNIndex, TexID);
                        F.UpdateBytesInFile(ListaFaces3D[ItemIndex].Filename, ListaFaces3D[ItemIndex].ModelArray, 0);
                    }
                }
                else
                {
                    // The message shows the 0-based PartCounter, one less than the number in the
                    // header.
                    MessageBox.Show("This Model Part: " + Parte3D[ListaFaces3D[ItemIndex].BoneID] + "\nOn the Mesh: " + PartCounter + "\ndoesn't have the same amount of Vertex Data", "Wrong Data", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            return i;
        }

        /// <summary>
        /// Imports one OBJ group into the map model whose index is the number in the group header.
        /// Only vertex positions are written, X as read and Y and Z negated, into every mesh of the
        /// model in order. The model bytes then go back into OpenedTempFile at the model's start
        /// offset. Faces are not read, so the group's "v" lines must come in the same order as the
        /// model's vertices.
        /// </summary>
        private int ImportObjMapModel(int i, string[] objFile)
        {
            System.Collections.Generic.List<string[]> Test = new System.Collections.Generic.List<string[]>();
            System.Collections.Generic.List<string[]> TestUV = new System.Collections.Generic.List<string[]>();
            System.Collections.Generic.List<string[]> TestUVN = new System.Collections.Generic.List<string[]>();
            // Takes the text between the first underscore or dot and the next one, so "g
            // Map_12.obj" gives "12". A header with neither character has no index 1 and throws.
            string ItemIndex = objFile[i].Split('_', '.')[1];
            // Vertices are 48 bytes apart; positions start at 0x38 (56) into each mesh array, or
            // at 0 when MDL3Type is set.
            int VertexPosOff = 0x38;
            if (MDL3Type)
                VertexPosOff = 0x00;
            // Same cursor rule as the face imports: i stops on the line before the next line
            // containing "g ". vn and vt lines are kept apart from positions.
            for (int z = i + 1; z < objFile.Length; z++)
            {
                i++;
                if (objFile[i].Contains("g "))
                {
                    i--;
                    break;
                }
                else if (objFile[i].Contains("v "))
                {
                    string[] Info = new string[3];
                    Info = objFile[i].Split(' ');
                    Test.Add(Info);
                }
                else if (objFile[i].Contains("vn "))
                {
                    string[] Info = new string[3];
                    Info = objFile[i].Split(' ');
                    TestUVN.Add(Info);
                }
                else if (objFile[i].Contains("vt "))
                {
                    string[] Info = new string[3];
                    Info = objFile[i].Split(' ');
                    TestUV.Add(Info);
                }
            }
            // Convert.ToInt32 throws on a header whose token is not a number.
            int MapIndex = Convert.ToInt32(ItemIndex);
            if (MapIndex < Map3DModel.Count && MapIndex != -1)
            {
                int VtxOBJTotal = 0;
                for (int x = 0; x < Map3DModel[MapIndex].MeshList.Count; x++)
                {
                    VtxOBJTotal += Map3DModel[MapIndex].MeshList[x].Vertices;
                }
                // The group must supply exactly as many positions as all the model's meshes
                // together; otherwise only the message is shown.
                if (VtxOBJTotal == Test.Count)
                {
                    // counter runs on across meshes, so the second mesh starts in Test where the
                    // first mesh's vertices end.
                    int counter = 0;
                    if (Test.Count >= 1)
                    {
                        for (int p = 0; p < Map3DModel[MapIndex].MeshList.Count; p++)
                        {
                            // ArrayFile is each mesh's own MeshArray, edited and then passed to
                            // SetIndividual. For VertexPosOff 0x38 and k = 2, X goes to bytes
                            // 152-155, Y to 156-159 and Z to 160-163.
                            byte[] ArrayFile = Map3DModel[MapIndex].MeshList[p].MeshArray;
                            for (int k = 0; k < Map3DModel[MapIndex].MeshList[p].Vertices; k++)
                            {
                                //Fill the vertices
                                byte[] Vertex_X = C.StringFloatToByte(Test[counter][1]);
                                ArrayFile[VertexPosOff + (48 * k) + 0] = Vertex_X[0];
                                ArrayFile[VertexPosOff + (48 * k) + 1] = Vertex_X[1];
                                ArrayFile[VertexPosOff + (48 * k) + 2] = Vertex_X[2];
                                ArrayFile[VertexPosOff + (48 * k) + 3] = Vertex_X[3];
                                // Y, and Z below, are negated by a round trip through float to a
                                // six-decimal invariant string. That string is stored back into
                                // Test, so values are rounded to six decimals before being
                                // written, and a second pass over the same Test would flip them
                                // back.
                                float Change = C.ByteToFloat(C.StringFloatToByte(Test[counter][2]), 0);
                                Change *= -1;
                                Test[counter][2] = Change.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                                Vertex_X = C.StringFloatToByte(Test[counter][2]);
                                ArrayFile[VertexPosOff + (48 * k) + 0 + 4] = Vertex_X[0];
                                ArrayFile[VertexPosOff + (48 * k) + 1 + 4] = Vertex_X[1];
                                ArrayFile[VertexPosOff + (48 * k) + 2 + 4] = Vertex_X[2];
                                ArrayFile[VertexPosOff + (48 * k) + 3 + 4] = Vertex_X[3];
                                Change = C.ByteToFloat(C.StringFloatToByte(Test[counter][3]), 0);
                                Change *= -1;
                                Test[counter][3] = Change.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                                Vertex_X = C.StringFloatToByte(Test[counter][3]);
                                ArrayFile[VertexPosOff + (48 * k) + 0 + 4 + 4] = Vertex_X[0];
                                ArrayFile[VertexPosOff + (48 * k) + 1 + 4 + 4] = Vertex_X[1];
                                ArrayFile[VertexPosOff + (48 * k) + 2 + 4 + 4] = Vertex_X[2];
                                ArrayFile[VertexPosOff + (48 * k) + 3 + 4 + 4] = Vertex_X[3];
                                counter++;
                            }
                            Map3DModel[MapIndex].SetIndividual(ArrayFile, p);
                        }
                        // Once all meshes are set, the model's ModelArray goes into OpenedTempFile
                        // at GetStartOffset(), whereas face models go to their own Filename at
                        // offset 0.
                        F.UpdateBytesInFile(OpenedTempFile, Map3DModel[MapIndex].ModelArray, Map3DModel[MapIndex].GetStartOffset());
                    }
                }
                else
                {
                    MessageBox.Show("This Model Part: " + MapIndex.ToString() + "\ndoesn't have the same amount of Vertex Data", "Wrong Data", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            return i;
        }

        /// <summary>
        /// Event handler that asks for an OBJ file, parses it with GatherOBJData and feeds each
        /// group to Map3DCol[0]. A name containing "Unknown" becomes line collision data. Otherwise
        /// a name containing "Collision" becomes main collision data, and "Destructable" in that
        /// name selects an object and a model ID. Groups matching neither word are skipped.
        /// </summary>
        public void ImportMapCollisions(object sender, EventArgs e)
        {
            OpenFileDialog Dialog = new System.Windows.Forms.OpenFileDialog();
            Dialog.Title = "Select Terrain Model";
            Dialog.Filter = "obj Model File (*.obj) | *.obj";
            if (Dialog.ShowDialog() != DialogResult.OK)
                return;

            List<object> objectData = GatherOBJData(Dialog.FileName);

            // GatherOBJData catches its own errors and still returns its lists, so an unreadable
            // file also ends here with no groups.
            if ((objectData[0] as List<object[]>).Count < 1)
            {
                MessageBox.Show("No Obj Groups Found", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            foreach (object[] groupData in (objectData[0] as List<object[]>))
            {
                string objGroupName = groupData[0] as string;
                // Names keep the "g " prefix and are cut at the first dot, so "g Collision_4"
                // splits to ["g Collision", "4"]. The numeric parts are read by position, and
                // Int32.Parse throws on anything else.
                string[] objNameSplit = objGroupName.Split('_');

                //Unknown Collision Data
                if (objGroupName.Contains("Unknown"))
                {
                    // Checked before "Collision", so a name holding both words comes here. Each
                    // "l" entry becomes one float[6], with its start point in 0-2 and its end
                    // point in 3-5. Both points come from the file-wide vertex list at
                    // objectData[2], where Y and Z are already negated.
                    List<float[]> colDataLines = new List<float[]>();
                    for (int lines = 0; lines < (groupData[1] as List<int[]>).Count; lines++)
                    {
                        float[] objTargetData = new float[6];
                        objTargetData[0] = (float)(objectData[2] as List<float[]>)[(groupData[1] as List<int[]>)[lines][0]][0];
                        objTargetData[1] = (float)(objectData[2] as List<float[]>)[(groupData[1] as List<int[]>)[lines][0]][1];
                        objTargetData[2] = (float)(objectData[2] as List<float[]>)[(groupData[1] as List<int[]>)[lines][0]][2];
                        objTargetData[3] = (float)(objectData[2] as List<float[]>)[(groupData[1] as List<int[]>)[lines][1]][0];
                        objTargetData[4] = (float)(objectData[2] as List<float[]>)[(groupData[1] as List<int[]>)[lines][1]][1];
                        objTargetData[5] = (float)(objectData[2] as List<float[]>)[(groupData[1] as List<int[]>)[lines][1]][2];
                        colDataLines.Add(objTargetData);
                    }
                    // Name parts 2 and 3 are passed as integers, so "g Unknown_x_3_7" passes 3 and
                    // 7 along with OpenedTempFile.
                    Map3DCol[0].Set_Unknown_Collision_Data(OpenedTempFile, Int32.Parse(objNameSplit[2]), Int32.Parse(objNameSplit[3]), colDataLines);
                }
                //Main Collision
                else if (objGroupName.Contains("Collision"))
                {
                    // objectModelID stays 0 for a plain main collision group.
                    int objectID = 0, objectModelID = 0;
                    //Destructable Collision Check
                    if (objGroupName.Contains("Destructable"))
                    {
                        // "g Destructable_Collision_2_5" splits to ["g Destructable", "Collision",
                        // "2", "5"], giving object 2 and model 5.
                        objectID = Int32.Parse(objNameSplit[2]);
                        objectModelID = Int32.Parse(objNameSplit[3]);
                    }
                    else
                    {
                        //Main Collision
                        objectID = Int32.Parse(objNameSplit[1]);
                    }
                    // Both the whole parse result and this group's entry are passed, since the
                    // group's indices point into the file-wide lists.
                    Map3DCol[0].Set_Main_Collision_Data(OpenedTempFile, objectID, objectModelID, objectData, groupData);
                }
            }
            // Reached after every group is handled; an exception from a parse or a Set call ends
            // the handler before this.
            MessageBox.Show("Process Completed!", "Finished", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Parses a whole OBJ file into groups plus file-wide vertex lists, flipping Y and Z of
        /// positions and normals and V of UVs as it reads. Each group runs from a line starting
        /// with "g " to the next line containing "g " or the end of the file. Lines before the
        /// first group are read and dropped. Face and line indices are stored 0-based against the
        /// file-wide lists. Errors are reported in a message box, and whatever was gathered so far
        /// is still returned.
        /// </summary>
        private List<object> GatherOBJData(string OBJ_File)
        {
            // The result holds, in order: the group list, a list nothing is added to, then the
            // position, UV and normal lists. Callers read them by these indices, with positions at
            // 2.
            List<object> FullObjectData = new List<object>();
            System.Collections.Generic.List<object[]> objectData = new System.Collections.Generic.List<object[]>();
            System.Collections.Generic.List<object[]> TestUVN = new System.Collections.Generic.List<object[]>();
            System.Collections.Generic.List<float[]> vertexList = new System.Collections.Generic.List<float[]>();
            System.Collections.Generic.List<float[]> texVtxList = new System.Collections.Generic.List<float[]>();
            System.Collections.Generic.List<float[]> normalVtxList = new System.Collections.Generic.List<float[]>();

            try
            {
                using (StreamReader inputFile = new StreamReader(OBJ_File))
                {
                    // The bar tracks bytes of the underlying stream. StreamReader reads ahead in
                    // blocks, so Position jumps in buffer-sized steps rather than line by line.
                    progressBar2.Minimum = 0;
                    progressBar2.Maximum = (int)inputFile.BaseStream.Length;
                    progressBar2.Value = 0;
                    progressBar2.Visible = true;
                    do
                    {
                        string tempLine = inputFile.ReadLine();

                        //Group Check
                        if (tempLine.StartsWith("g ", StringComparison.Ordinal))
                        {
                            // Runs once per group. When the inner loop stops on a new "g " line,
                            // that line is still in tempLine and becomes the next group's name on
                            // the next pass.
                            while (true)
                            {
                                //Obj_Data:
                                //0:  objectName
                                //1:  stringTriangles
                                //2:  string material
                                //3:  int verticesCount
                                object[] Obj_Data = new object[4];
                                System.Collections.Generic.List<int[]> Vert_IDs = new System.Collections.Generic.List<int[]>();

                                //Get rid of the extension
                                tempLine = tempLine.Split('.')[0];
                                Obj_Data[0] = tempLine;
                                int temp_VtxCount = 0;
                                bool nextGroup = false;

                                while (true)
                                {
                                    progressBar2.Value = (int)inputFile.BaseStream.Position;
                                    tempLine = inputFile.ReadLine();
                                    //Group Content
                                    if (tempLine != null)
                                    {
                                        // Checked first, but "vt " and "vn " lines do not contain
                                        // "v ", so they still reach their own branches.
                                        // temp_VtxCount counts only this group's positions, while
                                        // vertexList keeps growing across groups.
                                        if (tempLine.Contains("v "))
                                        {
                                            temp_VtxCount++;

                                            //Vertex Position
                                            float[] vertPos = new float[3];
                                            // Y and Z are negated on the way in, mirroring the
                                            // exporters, so "v 1 2 3" is stored as {1, -2, -3}.
                                            vertPos[0] = float.Parse(tempLine.Split(' ')[1], System.Globalization.CultureInfo.InvariantCulture);
                                            vertPos[1] = float.Parse(tempLine.Split(' ')[2], System.Globalization.CultureInfo.InvariantCulture) * -1;
                                            vertPos[2] = float.Parse(tempLine.Split(' ')[3], System.Globalization.CultureInfo.InvariantCulture) * -1;
                                            vertexList.Add(vertPos);
                                        }
                                        else if (tempLine.Contains("vt "))
                                        {
                                            //Vertex UV Coordinates
                                            float[] texVertex = new float[3];
                                            // Only U and a negated V are filled; the third slot
                                            // stays 0.
                                            texVertex[0] = float.Parse(tempLine.Split(' ')[1], System.Globalization.CultureInfo.InvariantCulture);
                                            texVertex[1] = float.Parse(tempLine.Split(' ')[2], System.Globalization.CultureInfo.InvariantCulture) * -1;
                                            texVtxList.Add(texVertex);
                                        }
                                        else if (tempLine.Contains("vn "))
                                        {
                                            //Vertex Normals
                                            float[] normalVertex = new float[3];
                                            normalVertex[0] = float.Parse(tempLine.Split(' ')[1], System.Globalization.CultureInfo.InvariantCulture);
                                            normalVertex[1] = float.Parse(tempLine.Split(' ')[2], System.Globalization.CultureInfo.InvariantCulture) * -1;
                                            normalVertex[2] = float.Parse(tempLine.Split(' ')[3], System.Globalization.CultureInfo.InvariantCulture) * -1;
                                            normalVtxList.Add(normalVertex);
                                        }
                                        else if (tempLine.Contains("usemtl "))
                                        {
                                            //material
                                            tempLine = tempLine.Split('.')[0];
                                            // The material keeps its "usemtl " prefix and loses
                                            // everything from the first dot. A later usemtl in the
                                            // group replaces it, and a group with none leaves slot
                                            // 2 null.
                                            Obj_Data[2] = tempLine;
                                        }
                                        else if (tempLine.Contains("f "))
                                        {
                                            //PositionIndex, UVIndex, NormIndex
                                            int[] Info = new int[9];
                                            //Per Triangle
                                            for (int o = 0; o < 3; o++)
                                            {
                                                string[] Vertex = tempLine.Split(' ')[1 + o].Split('/');
                                                //Vertex Position
                                                Info[0 + (o * 3)] = (Int32.Parse(Vertex[0]) - 1);
                                                // Full "p/t/n" and "p//n" corners are handled here;
                                                // a missing UV is stored as -1. Any other form
                                                // stores the position index, without the 1-based
                                                // offset, as the UV and normal index too.
                                                if (Vertex.Length == 3)
                                                {
                                                    //UV Coordinates
                                                    Info[1 + (o * 3)] = ((Vertex[1] == "" ? 0 : Int32.Parse(Vertex[1])) - 1);
                                                    //Vertex Normals
                                                    Info[2 + (o * 3)] = (Int32.Parse(Vertex[2]) - 1);
                                                }
                                                else
                                                {
                                                    Info[1 + (o * 3)] = (Int32.Parse(Vertex[0]));
                                                    Info[2 + (o * 3)] = (Int32.Parse(Vertex[0]));
                                                }
                                            }
                                            Vert_IDs.Add(Info);
                                        }
                                        else if (tempLine.Contains("l "))
                                        {
                                            //LineID
                                            int[] lineID = new int[2];
                                            // Faces and "l" segments share Vert_IDs and differ
                                            // only by array length, 9 against 2; the segment "l 5
                                            // 9" stores {4, 8}.
                                            lineID[0] = Int32.Parse(tempLine.Split(' ')[1]) - 1;
                                            lineID[1] = Int32.Parse(tempLine.Split(' ')[2]) - 1;
                                            Vert_IDs.Add(lineID);
                                        }
                                        //New Group Found
                                        else if (tempLine.Contains("g "))
                                        {
                                            // A group is closed when the next "g " line is read
                                            // or the file ends. That new line then becomes the
                                            // name of the next group.
                                            Obj_Data[1] = Vert_IDs;
                                            Obj_Data[3] = temp_VtxCount;
                                            objectData.Add(Obj_Data);

                                            //Next Group
                                            nextGroup = true;
                                            break;
                                        }
                                    }
                                    //Finished Reading Object File
                                    if (inputFile.EndOfStream)
                                    {
                                        // The last group ends with the file, so it is stored
                                        // here.
                                        Obj_Data[1] = Vert_IDs;
                                        Obj_Data[3] = temp_VtxCount;
                                        objectData.Add(Obj_Data);
                                        break;
                                    }
                                }

                                // Reached only after the file has ended, so the outer do-while
                                // then sees EndOfStream and stops too.
                                if (!nextGroup)
                                    break;
                            }
                        }
                    } while (!inputFile.EndOfStream);
                }
            }
            catch (Exception e)
            {
                // Only the stack trace is shown. The lists keep what was parsed before the
                // failure, so a partly read file still yields groups.
                MessageBox.Show("Exception: " + e.StackTrace, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            progressBar2.Visible = false;

            FullObjectData.Add(objectData);
            FullObjectData.Add(TestUVN);
            FullObjectData.Add(vertexList);
            FullObjectData.Add(texVtxList);
            FullObjectData.Add(normalVtxList);
            return FullObjectData;
        }

        /// <summary>
        /// Writes one mesh's positions and UVs from the text lists into its mesh array, starting at
        /// entry counter of VertexDataList. The position entries are negated in place, so the same
        /// strings must not be processed twice.
        /// </summary>
        private void FillVertexDATA(List<Model3D> _List, int Item, int j, int counter, System.Collections.Generic.List<string[]> VertexDataList, System.Collections.Generic.List<string[]> VNList, System.Collections.Generic.List<string[]> VTList, int[] VTIndex, int[] VNIndex, string TexID)
        {
            byte[] ArrayFile = _List[Item].MeshList[j].MeshArray;
            // Vertices are 48 bytes apart, starting at byte 88 of the mesh array. For k = 1, X, Y
            // and Z go to 136, 140 and 144, U to 168 and V to 172. Every vertex the mesh declares
            // needs an entry in VertexDataList from counter on.
            for (int k = 0; k < _List[Item].MeshList[j].Vertices; k++)
            {
                // The round trip through a six-decimal invariant string also rounds Y and Z to six
                // decimals before they are written.
                VertexDataList[counter + k][2] = (C.ByteToFloat(C.StringFloatToByte(VertexDataList[counter + k][2]), 0) * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                VertexDataList[counter + k][3] = (C.ByteToFloat(C.StringFloatToByte(VertexDataList[counter + k][3]), 0) * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                Array.Copy(C.StringFloatToByte(VertexDataList[counter + k][1]), 0, ArrayFile, 88 + (48 * k) + 0, 4);
                Array.Copy(C.StringFloatToByte(VertexDataList[counter + k][2]), 0, ArrayFile, 88 + (48 * k) + 4, 4);
                Array.Copy(C.StringFloatToByte(VertexDataList[counter + k][3]), 0, ArrayFile, 88 + (48 * k) + 8, 4);
                // UVs are found through VTIndex, so one UV line may be shared by several vertices;
                // its V is negated for each of them without being stored back.
                string V = (C.ByteToFloat(C.StringFloatToByte(VTList[VTIndex[counter + k]][2]), 0) * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                Array.Copy(C.StringFloatToByte(VTList[VTIndex[counter + k]][1]), 0, ArrayFile, 88 + (48 * k) + 32, 4);
                Array.Copy(C.StringFloatToByte(V), 0, ArrayFile, 88 + (48 * k) + 36, 4);
            }
            // With no texture ID, bytes 20-27 of the mesh are left as they are.
            if (TexID != "")
            {
                byte[] UtilityID = C.HexToByte(TexID);
                // The bytes from C.HexToByte are fitted to exactly 8 bytes: a 5-byte result gets
                // three zero bytes after it, and a 10-byte result keeps its first 8.
                if (UtilityID.Length != 8)
                {
                    byte[] UtilityTemp = new byte[8];
                    if (UtilityID.Length < 8)
                    {
                        for (int x = 0; x < UtilityID.Length; x++)
                        {
                            UtilityTemp[x] = UtilityID[x];
                        }
                    }
                    else
                    {
                        for (int x = 0; x < UtilityTemp.Length; x++)
                        {
                            UtilityTemp[x] = UtilityID[x];
                        }
                    }
                    UtilityID = UtilityTemp;
                }
                for (int x = 0; x < UtilityID.Length; x++)
                {
                    ArrayFile[20 + x] = UtilityID[x];
                }
            }
            // The array is handed back for mesh j only once positions, UVs and any texture ID are
            // all in it.
            _List[Item].SetIndividual(ArrayFile, j);
        }

        /// <summary>
        /// Writes one part of ListaPartes3D as an OBJ group, with each mesh as its own object
        /// holding one v, vt and vn line per vertex and strip-style faces. Faces is the OBJ index
        /// of the first vertex this call writes, and the return value is the index for the next
        /// call. With Faces 1 and a single 4-vertex mesh, it writes two faces and returns 5.
        /// </summary>
        public int ConvertObjSingle(string line, int Faces, System.IO.StreamWriter NewModel, int ModelSelected)
        {
            string PartT = "";
            // The part name comes from BT13DParts for the BT1Model type and from Parte3D
            // otherwise, both indexed by the part's BoneID.
            int _Bon = ListaPartes3D[ModelSelected].BoneID;
            switch (typeModel)
            {
                case "BT1Model":
                    PartT = BT13DParts[_Bon];
                    break;
                default:
                    PartT = Parte3D[_Bon];
                    break;
            }
            // The header is the zero-padded BoneID, a dot, a space and the part name, as in "g
            // 003. Name".
            line = "g " + _Bon.ToString("000") + ". " + PartT;
            NewModel.WriteLine(line);
            int MeshListCount = ListaPartes3D[ModelSelected].MeshList.Count;
            // An empty mesh list writes only the header and returns Faces unchanged.
            if (MeshListCount == 0 || MeshListCount == -1)
            {
                //Empty Mesh
            }
            else
            {
                for (int p = 0; p < MeshListCount; p++)
                {
                    Mesh Mesh_Data = ListaPartes3D[ModelSelected].MeshList[p];
                    byte[] DataView = Mesh_Data.MeshArray;
                    line = "usemtl " + Mesh_Data.Material;
                    NewModel.WriteLine(line);
                    // Mesh numbers in object names are 1-based.
                    line = "o " + _Bon.ToString("000") + ". " + PartT + "_" + (p + 1);
                    NewModel.WriteLine(line);
                    int vertCount = Mesh_Data.Vertices;
                    float[] All_Vert_X = Mesh_Data.Vertices_X;
                    float[] All_Vert_Y = Mesh_Data.Vertices_Y;
                    float[] All_Vert_Z = Mesh_Data.Vertices_Z;
                    float[] All_Norm_X = Mesh_Data.Normals_1;
                    float[] All_Norm_Y = Mesh_Data.Normals_2;
                    float[] All_Norm_Z = Mesh_Data.Normals_3;
                    float[] All_UV1_X = Mesh_Data.UVs_X;
                    float[] All_UV1_Y = Mesh_Data.UVs_Y;
                    float[] All_UV1_Z = Mesh_Data.UVs_Z;
                    for (int x = 0; x < vertCount; x++)
                    {
                        // Y and Z are negated for positions and normals, and V for UVs, the same
                        // flips the importers apply on the way back.
                        line = ("v " + (All_Vert_X[x]).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_Vert_Y[x] * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_Vert_Z[x] * -1).ToString("0.000000", CultureInfo.InvariantCulture));
                        NewModel.WriteLine(line);
                    }
                    for (int x = 0; x < vertCount; x++)
                    {
                        line = ("vt " + (All_UV1_X[x]).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_UV1_Y[x] * -1).ToString("0.000000", CultureInfo.InvariantCulture));
                        NewModel.WriteLine(line);
                    }
                    for (int x = 0; x < vertCount; x++)
                    {
                        line = ("vn " + (All_Norm_X[x]).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_Norm_Y[x] * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_Norm_Z[x] * -1).ToString("0.000000", CultureInfo.InvariantCulture));
                        NewModel.WriteLine(line);
                    }
                    // Every run of three consecutive vertices becomes a face, with corners in
                    // ascending order as in a triangle strip. Each corner uses one index for v, vt
                    // and vn, since one of each is written per vertex. For 4 vertices starting at
                    // 1 this gives "1 2 3" and "2 3 4".
                    for (int x = 0; x < vertCount - 2; x++)
                    {
                        line = ("f " + (Faces + 0) + "/" + (Faces + 0) + "/" + (Faces + 0) + " " + (Faces + 1) + "/" + (Faces + 1) + "/" + (Faces + 1) + " " + (Faces + 2) + "/" + (Faces + 2) + "/" + (Faces + 2));
                        NewModel.WriteLine(line);
                        Faces++;
                    }
                    // After the loop Faces has moved by vertCount - 2, so adding 2 lands on the
                    // next mesh's first vertex. For a mesh of 0 or 1 vertices the loop does not
                    // run and Faces still grows by 2.
                    Faces += 2;
                }
            }
            return Faces;
        }

        /// <summary>
        /// Writes one face model from ListaFaces3D in the same layout, with the same face numbering
        /// and return value, as ConvertObjSingle. The names differ: group and object names carry
        /// ModelSelected + 1 after the part name, and these are the forms the two face importers
        /// split apart.
        /// </summary>
        public int ConvertObjFace(string line, int Faces, System.IO.StreamWriter NewModel, int ModelSelected)
        {
            string PartT = "";
            switch (typeModel)
            {
                default:
                    PartT = Parte3D[ListaFaces3D[ModelSelected].BoneID];
                    break;
            }
            // For BoneID 3 and ModelSelected 1 the header is "g 003._Name2", whose third
            // space-and-dot token "_Name2" is what ImportObjFaceModel searches for.
            line = "g " + ListaFaces3D[ModelSelected].BoneID.ToString("000") + "._" + PartT + (ModelSelected + 1);
            NewModel.WriteLine(line);
            int MeshListCount = ListaFaces3D[ModelSelected].MeshList.Count;
            if (MeshListCount == 0 || MeshListCount == -1)
            {
                ////Empty Mesh
            }
            else
            {
                for (int p = 0; p < MeshListCount; p++)
                {
                    Mesh Mesh_Data = ListaFaces3D[ModelSelected].MeshList[p];
                    byte[] DataView = Mesh_Data.MeshArray;
                    line = "usemtl " + Mesh_Data.Material;
                    NewModel.WriteLine(line);
                    // This line has no underscore after the dot: the first mesh is "o 003.
                    // Name2_1", from which ImportObjFaceMesh takes "Name2" and mesh number 1.
                    line = "o " + ListaFaces3D[ModelSelected].BoneID.ToString("000") + ". " + PartT + (ModelSelected + 1) + "_" + (p + 1);
                    NewModel.WriteLine(line);
                    int vertCount = Mesh_Data.Vertices;
                    float[] All_Vert_X = Mesh_Data.Vertices_X;
                    float[] All_Vert_Y = Mesh_Data.Vertices_Y;
                    float[] All_Vert_Z = Mesh_Data.Vertices_Z;
                    float[] All_Norm_X = Mesh_Data.Normals_1;
                    float[] All_Norm_Y = Mesh_Data.Normals_2;
                    float[] All_Norm_Z = Mesh_Data.Normals_3;
                    float[] All_UV1_X = Mesh_Data.UVs_X;
                    float[] All_UV1_Y = Mesh_Data.UVs_Y;
                    float[] All_UV1_Z = Mesh_Data.UVs_Z;
                    for (int x = 0; x < vertCount; x++)
                    {
                        line = ("v " + (All_Vert_X[x]).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_Vert_Y[x] * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_Vert_Z[x] * -1).ToString("0.000000", CultureInfo.InvariantCulture));
                        NewModel.WriteLine(line);
                    }
                    for (int x = 0; x < vertCount; x++)
                    {
                        line = ("vt " + (All_UV1_X[x]).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_UV1_Y[x] * -1).ToString("0.000000", CultureInfo.InvariantCulture));
                        NewModel.WriteLine(line);
                    }
                    for (int x = 0; x < vertCount; x++)
                    {
                        line = ("vn " + (All_Norm_X[x]).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_Norm_Y[x] * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_Norm_Z[x] * -1).ToString("0.000000", CultureInfo.InvariantCulture));
                        NewModel.WriteLine(line);
                    }
                    for (int x = 0; x < vertCount - 2; x++)
                    {
                        line = ("f " + (Faces + 0) + "/" + (Faces + 0) + "/" + (Faces + 0) + " " + (Faces + 1) + "/" + (Faces + 1) + "/" + (Faces + 1) + " " + (Faces + 2) + "/" + (Faces + 2) + "/" + (Faces + 2));
                        NewModel.WriteLine(line);
                        Faces++;
                    }
                    Faces += 2;
                }
            }
            return Faces;
        }

        /// <summary>
        /// Writes the skirt data in ListaSkirts[0] as one OBJ group, with one object and one
        /// triangle for every three MeshList entries, each entry supplying only its first vertex.
        /// Faces advances by 3 per triangle: with Faces 1 and 6 entries it writes "f 1 2 3" and "f
        /// 4 5 6" and returns 7.
        /// </summary>
        public int ConvertSkirt2Obj(string line, int Faces, System.IO.StreamWriter NewModel)
        {
            line = "g SKIRT";
            NewModel.WriteLine(line);
            // The Vertices count is used as the number of MeshList entries, and each pass needs
            // three entries from z on.
            int SkirtCount = ListaSkirts[0].Vertices;
            int Dividor = 0;
            for (int z = 0; z < SkirtCount; z += 3)
            {

                // Dividor numbers the triangles from 0 and picks the row for each one; bytes 16 to
                // 23 of that row become the material name.
                byte[] row = ListaSkirts[0].GetSkirtID(Dividor);
                byte[] SkirtValue = new byte[8];
                for (int x = 0; x < 8; x++)
                {
                    SkirtValue[x] = row[16 + x];
                }
                // Byte 4 is raised by 4 before the name is formed. Byte arithmetic wraps in the
                // default unchecked context, so 0xFE becomes 0x02.
                SkirtValue[4] += 4;
                line = "usemtl " + C.ByteToHex(SkirtValue);
                NewModel.WriteLine(line);
                Dividor++;
                // Dividor has already been incremented, so objects are named SKIRT_1, SKIRT_2 and
                // so on.
                line = ("o SKIRT_" + Dividor);
                NewModel.WriteLine(line);
                for (int k = 0; k < 3; k++)
                {
                    // Only element 0 of each entry's arrays is written, with the same Y, Z and V
                    // negation as the other exporters.
                    float[] All_Vert_X1 = ListaSkirts[0].MeshList[z + k].Vertices_X;
                    float[] All_Vert_Y1 = ListaSkirts[0].MeshList[z + k].Vertices_Y;
                    float[] All_Vert_Z1 = ListaSkirts[0].MeshList[z + k].Vertices_Z;
                    line = "v " + All_Vert_X1[0].ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_Vert_Y1[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_Vert_Z1[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture);
                    NewModel.WriteLine(line);
                    float[] All_UVs_X1 = ListaSkirts[0].MeshList[z + k].UVs_X;
                    float[] All_UVs_Y1 = ListaSkirts[0].MeshList[z + k].UVs_Y;
                    float[] All_UVs_Z1 = ListaSkirts[0].MeshList[z + k].UVs_Z;
                    line = "vt " + All_UVs_X1[0].ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_UVs_Y1[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture);
                    NewModel.WriteLine(line);
                    float[] All_Norm_X1 = ListaSkirts[0].MeshList[z + k].Normals_1;
                    float[] All_Norm_Y1 = ListaSkirts[0].MeshList[z + k].Normals_2;
                    float[] All_Norm_Z1 = ListaSkirts[0].MeshList[z + k].Normals_3;
                    line = "vn " + All_Norm_X1[0].ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_Norm_Y1[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (All_Norm_Z1[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture);
                    NewModel.WriteLine(line);
                }
                // The three vertices just written are the triangle's corners, so a single index
                // serves v, vt and vn.
                line = ("f " + (Faces + 0) + "/" + (Faces + 0) + "/" + (Faces + 0) + " " + (Faces + 1) + "/" + (Faces + 1) + "/" + (Faces + 1) + " " + (Faces + 2) + "/" + (Faces + 2) + "/" + (Faces + 2));
                NewModel.WriteLine(line);
                Faces += 3;
            }
            return Faces;
        }
    }
}
