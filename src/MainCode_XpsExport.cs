/*
 * Writes meshes into an XPS ASCII model file through a StreamWriter the caller supplies, and
 * writes the PNG textures that those meshes name. XPSBoneModel, XPSModel, XPSModel_Merge and
 * XPSSkirt each emit mesh blocks for ListaPartes3D or ListaSkirts. Each block has a name line, one
 * texture, per-vertex lines and a face list. They take bone indices from the Tag values of
 * ListaIDs tree nodes, so that tree must be filled with int tags before any of them runs.
 * XPSTextures points OpenedTempFile at a .dbt file for OpenDBT and then resets it.
 * CreateXPSTerrainASCII builds a complete terrain file from the bytes of OpenedTempFile, from
 * Map3DModel, and from ImagesDBT for the translucency flag. Every writer negates Y and Z and adds
 * 1 to the V coordinate.
 */
using System;
using System.IO;

using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Linq;
using System.Linq;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        #region TEXTURES   

        /// <summary>
        /// Writes one mesh block for the bone of the part at ModelSelected, drawn as a single
        /// triangle with the texture "dummy.png". The line parameter serves only as scratch space,
        /// because each step overwrites it.
        /// </summary>
        public void XPSBoneModel(string line, StreamWriter NewModel, int ModelSelected)
        {
            string Parte3D = "";
            // PCK and BT1 models take part names from BT13DParts, and every other type uses
            // Parte3D. The name has to match the text of a ListaIDs node, or the Find below finds
            // nothing.
            if (typeModel == "PCKModel" | typeModel == "BT1Model")
            {
                Parte3D = BT13DParts[ListaPartes3D[ModelSelected].BoneID];
            }
            else
            {
                Parte3D = this.Parte3D[ListaPartes3D[ModelSelected].BoneID];
            }
            // The key is the BoneID in three digits, then an underscore and the part name. For
            // example, BoneID 5 with part name "A_B" gives "005_A_B".
            string BoneID = ListaPartes3D[ModelSelected].BoneID.ToString("000") + "_" + Parte3D;

            // TreeNodeCollection.Find compares the key with each node's Name at every depth. The
            // [0] takes the first match and throws if no node matches.
            TreeNode Bones = ListaIDs.Nodes.Find(BoneID, true)[0];


            // The Tag of each node must hold a boxed int, or the cast throws. A root node keeps
            // parent 0, and a leaf keeps child 0.
            int Bone_ID = (int)Bones.Tag;
            int Bone_Parent_ID = 0;
            int Bone_Child_ID = 0;
            // The fourth index is never filled in, so it is written as 0 on every vertex.
            int Bone_Next_ID = 0;
            if (Bones.Parent != null)
            {
                Bone_Parent_ID = (int)Bones.Parent.Tag;
            }
            if (Bones.FirstNode != null)
            {
                Bone_Child_ID = (int)Bones.FirstNode.Tag;
            }

            // The mesh name uses the fixed prefix 32 and the marker ".BONE.", and turns
            // underscores in the part name into hyphens. With BoneID 5 and part "A_B" the line is
            // "32_005.BONE.A-B_1.0_0_0".
            line = "32_" + ListaPartes3D[ModelSelected].BoneID.ToString("000") + ".BONE." + Parte3D.Replace('_', '-') + "_1.0_0_0";
            NewModel.WriteLine(line);

            line = "1 # uv layers";
            NewModel.WriteLine(line);

            line = "1 # textures";
            NewModel.WriteLine(line);

            line = "dummy.png";
            NewModel.WriteLine(line);

            line = "0 # uv layer index";
            NewModel.WriteLine(line);

            // The vertex count is fixed at 3 so that the block always holds exactly one triangle.
            // The loop below writes two vertices and the lines after it write the third.
            int Vertex_Count = 3;

            line = Vertex_Count + " # vertices";

            NewModel.WriteLine(line);

            float[] ListaX = ListaPartes3D[ModelSelected].GetBoneX();
            float[] ListaY = ListaPartes3D[ModelSelected].GetBoneY();
            float[] ListaZ = ListaPartes3D[ModelSelected].GetBoneZ();

            // Writes bone points 0 and 1 taken from GetBoneX/Y/Z. Each of those arrays must hold
            // at least two values.
            for (int j = 0; j < Vertex_Count - 1; j++)
            {
                // Y and Z are negated here, as they are in every other writer in this class. A
                // point (1, 2, 3) becomes "1.000000 -2.000000 -3.000000 # Coords".
                line = ListaX[j].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                    + " " + (ListaY[j] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                    + " " + (ListaZ[j] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + " # Coords";
                NewModel.WriteLine(line);

                // The normal is written as zero and the UV as 0 0, because the bone marker has no
                // shading or texture mapping.
                line = (0).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                                  + " " + (0).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                                + " " + (0).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                NewModel.WriteLine(line);

                line = ("255 255 255") + " 255";
                NewModel.WriteLine(line);

                line = (0).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + " " + (0).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                NewModel.WriteLine(line);

                line = Bone_ID + " " + Bone_Parent_ID + " " + Bone_Child_ID + " " + Bone_Next_ID;
                NewModel.WriteLine(line);

                // The whole weight goes to the first index (Bone_ID) and 0.0 to the rest, so the
                // marker follows its own bone only.
                line = (1).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                        + (0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                        + (0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                        + (0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " ";
                NewModel.WriteLine(line);


            }


            // The third vertex repeats bone point 0. The triangle therefore spans the two bone
            // points with one corner repeated.
            line = ListaX[0].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                    + " " + (ListaY[0] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                    + " " + (ListaZ[0] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + " # Coords";
            NewModel.WriteLine(line);

            line = (0).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                              + " " + (0).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                            + " " + (0).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
            NewModel.WriteLine(line);

            line = ("255 255 255") + " 255";
            NewModel.WriteLine(line);

            line = (0).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + " " + (0).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
            NewModel.WriteLine(line);

            line = Bone_ID + " " + Bone_Parent_ID + " " + Bone_Child_ID + " " + Bone_Next_ID;
            NewModel.WriteLine(line);

            line = (1).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                    + (0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                    + (0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                    + (0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " ";
            NewModel.WriteLine(line);

            
            line = 1.ToString() + " # faces";
            NewModel.WriteLine(line);

            int bucleSplit = 0;

            // The single face lists its corners as 0, 2, 1, reversing the winding compared with
            // writing them in order.
            line = bucleSplit + 0 + " " + (bucleSplit + 2) + " " + (bucleSplit + 1);
            NewModel.WriteLine(line);

            bucleSplit++;
        }

        /// <summary>
        /// Writes one XPS mesh block per entry in MeshList of the selected part. Every block
        /// carries the same bone indices, because the bone depends only on the part's BoneID. Each
        /// mesh is read as a triangle strip.
        /// </summary>
        public void XPSModel(string line, StreamWriter NewModel, int ModelSelected, bool As500)
        {
            for (int i = 0; i < ListaPartes3D[ModelSelected].MeshList.Count; i++)
            {
                string partName = "";
                if (typeModel == "PCKModel" | typeModel == "BT1Model")
                {
                    partName = BT13DParts[ListaPartes3D[ModelSelected].BoneID];
                }
                else
                {
                    partName = Parte3D[ListaPartes3D[ModelSelected].BoneID];
                }
                // The part name and key are rebuilt on every pass even though they never change
                // inside the loop. The lookup below needs a ListaIDs node named with this key.
                string BoneID = ListaPartes3D[ModelSelected].BoneID.ToString("000") + "_" + partName ;
                TreeNode Bones = ListaIDs.Nodes.Find(BoneID, true)[0];

                int Bone_ID = (int)Bones.Tag;
                int Bone_Parent_ID = 0;
                int Bone_Child_ID = 0;
                int Bone_Next_ID = 0;
                if (Bones.Parent != null)
                {
                    Bone_Parent_ID = (int)Bones.Parent.Tag;
                }
                if (Bones.FirstNode != null)
                {
                    Bone_Child_ID = (int)Bones.FirstNode.Tag;
                }

                // The prefix 33 is used instead of 32 only when the part name is exactly "ALPHA".
                int model_id = 32;

                if (partName == "ALPHA")
                {
                    model_id = 33;
                }

                // The mesh index is appended 1-based. For BoneID 12, part "A_B" and the second
                // mesh, the name is "32_012.A-B.2_1.0_0_0". With As500 set it becomes
                // "32_012.A-B.502_1.0_0_0".
                line = model_id + "_" + ListaPartes3D[ModelSelected].BoneID.ToString("000") + "." + partName.Replace('_', '-');
                if (As500)
                {
                    line = line + "." + (i + 1 + 500);
                }
                else
                {
                    line = line + "." + (i + 1);
                }
                line = line + "_1.0_0_0";
                NewModel.WriteLine(line);

                line = "1 # uv layers";
                NewModel.WriteLine(line);

                line = "1 # textures";
                NewModel.WriteLine(line);

                // The texture file name is the mesh's Material followed by ".png". This matches
                // the names XPSTextures saves under ExportPath.
                line = ListaPartes3D[ModelSelected].MeshList[i].Material + ".png";
                NewModel.WriteLine(line);

                line = "0 # uv layer index";
                NewModel.WriteLine(line);

                int Vertex_Count = ListaPartes3D[ModelSelected].MeshList[i].Vertices;
                line = Vertex_Count + " # vertices";
                NewModel.WriteLine(line);

                // Every per-vertex array must hold at least Vertices entries, because the loop
                // below indexes them all with j.
                float[] ListaX = ListaPartes3D[ModelSelected].MeshList[i].Vertices_X;
                float[] ListaY = ListaPartes3D[ModelSelected].MeshList[i].Vertices_Y;
                float[] ListaZ = ListaPartes3D[ModelSelected].MeshList[i].Vertices_Z;
                float[] ListaW = ListaPartes3D[ModelSelected].MeshList[i].Vertices_W;

                float[] NormalsX = ListaPartes3D[ModelSelected].MeshList[i].Normals_1;
                float[] NormalsY = ListaPartes3D[ModelSelected].MeshList[i].Normals_2;
                float[] NormalsZ = ListaPartes3D[ModelSelected].MeshList[i].Normals_3;

                float[] UVsX = ListaPartes3D[ModelSelected].MeshList[i].UVs_X;
                float[] UVsY = ListaPartes3D[ModelSelected].MeshList[i].UVs_Y;
                float[] UVsZ = ListaPartes3D[ModelSelected].MeshList[i].UVs_Z;

                for (int j = 0; j < Vertex_Count; j++)
                {
                    line = ListaX[j].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                        + " " + (ListaY[j] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                        + " " + (ListaZ[j] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + " # Coords";
                    NewModel.WriteLine(line);

                    // Normals get the same Y and Z negation as positions, so that they stay
                    // consistent with the flipped geometry.
                    line = NormalsX[j].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                                      + " " + (NormalsY[j] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                                    + " " + (NormalsZ[j] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                    NewModel.WriteLine(line);

                    line = ("255 255 255") + " 255";
                    NewModel.WriteLine(line);

                    // Only U and V are written; the UVs_Z value is read but never output. V is
                    // shifted up by 1, so V -0.25 becomes 0.750000.
                    line = UVsX[j].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + " " + (UVsY[j] + 1.0).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                    NewModel.WriteLine(line);

                    line = Bone_ID + " " + Bone_Parent_ID + " " + Bone_Child_ID + " " + Bone_Next_ID;
                    NewModel.WriteLine(line);

                    // The first index (Bone_ID) gets ListaW[j] and the second (the parent's tag)
                    // gets the remainder. Both are rounded to one decimal, so W 0.6 writes "0.6
                    // 0.4 0.0 0.0 ".
                    float OtherW = 1.0f - ListaW[j];

                    line = ListaW[j].ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                            + OtherW.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                            + (0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                            + (0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " ";
                                
                    NewModel.WriteLine(line);
                }

                int count = 0;

                // A strip of N vertices gives N-2 triangles. A mesh with fewer than 3 vertices
                // would make this count zero or negative.
                line = (Vertex_Count - 2) + " # faces";
                NewModel.WriteLine(line);
                for (int j = 0; j < (Vertex_Count - 2); j++)
                {
                    // Triangles at odd positions in the strip are written reversed, which keeps
                    // the facing the same along the strip. For 5 vertices the faces are "0 1 2",
                    // "3 2 1" and "2 3 4".
                    if (j % 2 == 0)
                    {
                        line = (count + 0) + " " + (count + 1) + " " + (count + 2);
                        NewModel.WriteLine(line);
                    }
                    else
                    {
                        line = (count + 2) + " " + (count + 1) + " " + (count + 0);
                        NewModel.WriteLine(line);
                    }
                    count++;
                }
            }
        }
        /// <summary>
        /// Works like XPSModel, but it merges every mesh that shares a Material into one XPS mesh
        /// block. It returns the number of blocks written, which is 0 when MeshList is empty.
        /// </summary>
        public int XPSModel_Merge(string line, StreamWriter NewModel, int ModelSelected, bool As500)
        {
            // Each element holds the MeshList indices of one material group, in the order in which
            // the materials first appear.
            List<int[]> arreglo = new List<int[]>();

            if (ListaPartes3D[ModelSelected].MeshList.Count > 0)
            {
                List<object[]> Material_List = new List<object[]>();

                // Pairs each mesh's material with its index, so that the grouping below can
                // consume the pairs while still knowing where each one came from.
                for (int i = 0; i < ListaPartes3D[ModelSelected].MeshList.Count; i++)
                {
                    object[] Merge_Data = new object[2];

                    Merge_Data[0] = ListaPartes3D[ModelSelected].MeshList[i].Material;
                    Merge_Data[1] = i;

                    Material_List.Add(Merge_Data);
                }
                // Each pass takes the material of the first remaining pair and collects every pair
                // with that material. For materials [A, B, A, C] the groups are {0, 2}, {1} and
                // {3}.
                while (Material_List.Count > 0)
                {
                    List<int> temporalArray = new List<int>();

                    string CurrentMaterial = (string)Material_List[0][0];

                    int K = 0;
                    while (K < Material_List.Count)
                    {
                        object[] data = Material_List[K];
                        if ((string)data[0] == CurrentMaterial)
                        {
                            temporalArray.Add((int)data[1]);
                            // List.Remove deletes this same array by reference, and the entries
                            // after it shift down. K is therefore left unchanged, so the shifted
                            // entry is not skipped.
                            Material_List.Remove(data);
                        }
                        else
                        {
                            K++;
                        }
                    }

                    int[] array = temporalArray.ToArray();
                    arreglo.Add(array);
                }
                for (int i = 0; i < arreglo.Count; i++)
                {
                    string partName = "";

                    if (typeModel == "PCKModel" | typeModel == "BT1Model")
                    {
                        partName = BT13DParts[ListaPartes3D[ModelSelected].BoneID];
                    }
                    else
                    {
                        partName = Parte3D[ListaPartes3D[ModelSelected].BoneID];
                    }

                    string BoneID = ListaPartes3D[ModelSelected].BoneID.ToString("000") + "_" + partName;
                    TreeNode Bones = ListaIDs.Nodes.Find(BoneID, true)[0];

                    int Bone_ID = (int)Bones.Tag;
                    int Bone_Parent_ID = 0;
                    int Bone_Child_ID = 0;
                    int Bone_Next_ID = 0;
                    if (Bones.Parent != null)
                    {
                        Bone_Parent_ID = (int)Bones.Parent.Tag;
                    }
                    if (Bones.FirstNode != null)
                    {
                        Bone_Child_ID = (int)Bones.FirstNode.Tag;
                    }

                    int model_id = 32;
                    if (partName == "ALPHA")
                    {
                        model_id = 33;
                    }

                    line = model_id + "_" + ListaPartes3D[ModelSelected].BoneID.ToString("000") + "." + partName.Replace('_', '-');
                    // The suffix numbers groups, not meshes. A merged file names its blocks .1, .2
                    // and so on (or .501, .502 and so on) for each material in turn.
                    if (As500)
                    {
                        line = line + "." + (i + 1 + 500);
                    }
                    else
                    {
                        line = line + "." + (i + 1);
                    }
                    line = line + "_1.0_0_0";
                    NewModel.WriteLine(line);

                    line = "1 # uv layers";
                    NewModel.WriteLine(line);

                    line = "1 # textures";
                    NewModel.WriteLine(line);

                    // The texture is taken from the group's first mesh. Every mesh in the group
                    // shares that Material by construction.
                    line = ListaPartes3D[ModelSelected].MeshList[arreglo[i][0]].Material + ".png";
                    NewModel.WriteLine(line);

                    line = "0 # uv layer index";
                    NewModel.WriteLine(line);

                    // The vertex total must be written before any vertex, so the sizes of the
                    // group's meshes are summed first. The vertices of each mesh then follow back
                    // to back in group order.
                    int Total_Vertex = 0;
                    int Vertex_Count = 0;
                    for (int j = 0; j < arreglo[i].Length; j++)
                    {
                        Total_Vertex = Total_Vertex + ListaPartes3D[ModelSelected].MeshList[arreglo[i][j]].Vertices;
                    }
                    line = Total_Vertex + " # vertices";
                    NewModel.WriteLine(line);
                    for (int j = 0; j < arreglo[i].Length; j++)
                    {
                        float[] ListaX = ListaPartes3D[ModelSelected].MeshList[arreglo[i][j]].Vertices_X;
                        float[] ListaY = ListaPartes3D[ModelSelected].MeshList[arreglo[i][j]].Vertices_Y;
                        float[] ListaZ = ListaPartes3D[ModelSelected].MeshList[arreglo[i][j]].Vertices_Z;
                        float[] ListaW = ListaPartes3D[ModelSelected].MeshList[arreglo[i][j]].Vertices_W;

                        float[] NormalsX = ListaPartes3D[ModelSelected].MeshList[arreglo[i][j]].Normals_1;
                        float[] NormalsY = ListaPartes3D[ModelSelected].MeshList[arreglo[i][j]].Normals_2;
                        float[] NormalsZ = ListaPartes3D[ModelSelected].MeshList[arreglo[i][j]].Normals_3;

                        float[] UVsX = ListaPartes3D[ModelSelected].MeshList[arreglo[i][j]].UVs_X;
                        float[] UVsY = ListaPartes3D[ModelSelected].MeshList[arreglo[i][j]].UVs_Y;
                        float[] UVsZ = ListaPartes3D[ModelSelected].MeshList[arreglo[i][j]].UVs_Z;

                        Vertex_Count = ListaPartes3D[ModelSelected].MeshList[arreglo[i][j]].Vertices;

                        for (int k = 0; k < Vertex_Count; k++)
                        {
                            line = ListaX[k].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                                + " " + (ListaY[k] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                                + " " + (ListaZ[k] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + " # Coords";
                            NewModel.WriteLine(line);

                            line = NormalsX[k].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                                              + " " + (NormalsY[k] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                                            + " " + (NormalsZ[k] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                            NewModel.WriteLine(line);

                            line = ("255 255 255") + " 255";
                            NewModel.WriteLine(line);

                            line = UVsX[k].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + " " + (UVsY[k] + 1.0).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                            NewModel.WriteLine(line);

                            line = Bone_ID + " " + Bone_Parent_ID + " " + Bone_Child_ID + " " + Bone_Next_ID;
                            NewModel.WriteLine(line);

                            float OtherW = 1.0f - ListaW[k];
                            line = ListaW[k].ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                                    + OtherW.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                                    + (0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                                    + (0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " ";

                            NewModel.WriteLine(line);
                        }

                    }

                    int count = 0;

                    // Each strip contributes its vertex count minus 2 triangles, so the total is
                    // Total_Vertex minus twice the number of meshes. For meshes of 4 and 5
                    // vertices it is 9 - 4 = 5.
                    line = (Total_Vertex - 2 * arreglo[i].Length) + " # faces";
                    NewModel.WriteLine(line);

                    for (int j = 0; j < arreglo[i].Length; j++)
                    {
                        Vertex_Count = ListaPartes3D[ModelSelected].MeshList[arreglo[i][j]].Vertices;

                        for (int k = 0; k < (Vertex_Count - 2); k++)
                        {
                            if (k % 2 == 0)
                            {
                                line = (count + 0) + " " + (count + 1) + " " + (count + 2);
                                NewModel.WriteLine(line);
                            }
                            else
                            {
                                line = (count + 2) + " " + (count + 1) + " " + (count + 0);
                                NewModel.WriteLine(line);
                            }
                            count++;
                        }
                        // After a strip of V vertices, count stands at V-2. Adding 2 moves it to
                        // the first vertex of the next strip. With strips of 4 and 5 vertices, the
                        // second strip's faces start at vertex 4: "4 5 6", "7 6 5", "6 7 8".
                        count = count + 2;
                    }
                }
            }

            return arreglo.Count;
        }

        /// <summary>
        /// Writes the skirt of ListaSkirts[0] as one XPS mesh block per triangle. Each MeshList
        /// entry is read as a single vertex, and three consecutive entries make one triangle.
        /// </summary>
        public void XPSSkirt(string line, StreamWriter NewModel)
        {
            // Vertices counts MeshList entries here. The loop reads entries i to i+2, so it
            // expects a multiple of 3 with at least that many entries.
            int Vertex_Count = ListaSkirts[0].Vertices;

            int BucleAux = 0;
            for (int i = 0; i < Vertex_Count; i = i + 3)
            {
                // BucleAux counts triangles from 0 and picks the skirt ID bytes for each one. It
                // is also the 1-based number in the mesh name once it has been incremented below.
                byte[] temp = ListaSkirts[0].GetSkirtID(BucleAux);
                byte[] temp2 = new byte[8];

                for (int k = 0; k < 8; k++)
                {
                    // Copies bytes 16 to 23 of the ID, so GetSkirtID must return at least 24
                    // bytes.
                    temp2[k] = temp[16 + k];
                }
                // Adds 4 to the fifth byte of the copied slice only. The byte cast wraps the sum,
                // so 254 becomes 2.
                temp2[4] = (byte)(temp2[4] + 4);

                BucleAux++;

                // Triangles are named "32_000.SKIRT.1_1.0_0_0", "32_000.SKIRT.2_1.0_0_0" and so
                // on, all under the fixed 000 ID.
                line = "32_000.SKIRT." + BucleAux + "_1.0_0_0";
                NewModel.WriteLine(line);

                line = "1 # uv layers";
                NewModel.WriteLine(line);

                line = "1 # textures";
                NewModel.WriteLine(line);

                // The texture name is the hex text that C.ByteToHex makes from the adjusted 8
                // bytes, followed by ".png".
                line = C.ByteToHex(temp2) + ".png";
                NewModel.WriteLine(line);

                line = "0 # uv layer index";
                NewModel.WriteLine(line);

                line = "3 # vertices";
                NewModel.WriteLine(line);
                for (int j = 0; j < 3; j++)
                {
                    // Only element [0] of each entry's arrays is used, because each entry supplies
                    // exactly one vertex.
                    float[] ListaX = ListaSkirts[0].MeshList[i + j].Vertices_X;
                    float[] ListaY = ListaSkirts[0].MeshList[i + j].Vertices_Y;
                    float[] ListaZ = ListaSkirts[0].MeshList[i + j].Vertices_Z;

                    line = ListaX[0].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                        + " " + (ListaY[0] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                        + " " + (ListaZ[0] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + " # Coords";
                    NewModel.WriteLine(line);

                    float[] NormalsX = ListaSkirts[0].MeshList[i + j].Normals_1;
                    float[] NormalsY = ListaSkirts[0].MeshList[i + j].Normals_2;
                    float[] NormalsZ = ListaSkirts[0].MeshList[i + j].Normals_3;

                    line = NormalsX[0].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                                      + " " + (NormalsY[0] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                                    + " " + (NormalsZ[0] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                    NewModel.WriteLine(line);

                    line = ("255 255 255") + " 255";
                    NewModel.WriteLine(line);

                    float[] UVsX = ListaSkirts[0].MeshList[i + j].UVs_X;
                    float[] UVsY = ListaSkirts[0].MeshList[i + j].UVs_Y;
                    float[] UVsZ = ListaSkirts[0].MeshList[i + j].UVs_Z;

                    line = UVsX[0].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + " " + (UVsY[0] + 1.0).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                    NewModel.WriteLine(line);

                    string Bone_Name = "";
                    int BoneID;

                    // Only BT1Model takes names from BT13DParts here, whereas the other writers
                    // also do so for PCKModel. A PCK skirt therefore looks up Parte3D.
                    if (typeModel == "BT1Model")
                    {
                        Bone_Name = BT13DParts[ListaSkirts[0].MeshList[i + j].ParentID];
                    }
                    else
                    {
                        Bone_Name = Parte3D[ListaSkirts[0].MeshList[i + j].ParentID];
                    }
                    // Each vertex can belong to a different bone, so the ListaIDs lookup runs per
                    // vertex using that entry's ParentID.
                    BoneID = ListaSkirts[0].MeshList[i + j].ParentID;
                    string BoneNode = BoneID.ToString("000") + "_" + Bone_Name;
                    TreeNode Bone_data = ListaIDs.Nodes.Find(BoneNode, true)[0];

                    int Bone_ID = (int)Bone_data.Tag;
                    int Bone_Parent_ID = 0;
                    int Bone_Child_ID = 0;
                    int Bone_Next_ID = 0;
                    if (Bone_data.Parent != null)
                    {
                        Bone_Parent_ID = (int)Bone_data.Parent.Tag;
                    }
                    if (Bone_data.FirstNode != null)
                    {
                        Bone_Child_ID = (int)Bone_data.FirstNode.Tag;
                    }

                    line = Bone_ID + " " + Bone_Parent_ID + " " + Bone_Child_ID + " " + Bone_Next_ID;
                    NewModel.WriteLine(line);


                    float[] ListaW = ListaSkirts[0].MeshList[i + j].Vertices_W;

                    float OtherW = 1.0f - ListaW[0];

                    line = ListaW[0].ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                            + OtherW.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                            + (0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                            + (0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " ";

                    NewModel.WriteLine(line);
                }

                int count = 0;

                line = "1 # faces";
                NewModel.WriteLine(line);

                // Each triangle gets its own vertex list, so the face always refers to 0, 2, 1,
                // with the same reversed winding as the bone marker.
                line = (count + 0) + " " + (count + 2) + " " + (count + 1);
                NewModel.WriteLine(line);
            }
        }

        /// <summary>
        /// Saves every texture from a .dbt file next to OpenedFile as "&lt;Material&gt;.png" under
        /// ExportPath, replacing files of the same name. OpenedTempFile is set to the .dbt only for
        /// the OpenDBT call. Afterwards it points at "Temp.bt3" in the system temp folder.
        /// </summary>
        public void XPSTextures(string ExportPath)
        {
            // Lists only the top level of the folder that holds the opened file.
            string[] files = Directory.GetFiles(Path.GetDirectoryName(OpenedFile));

            if (typeModel == "PCKModel")
            {
                string actualFile = Path.GetFileNameWithoutExtension(OpenedFile);
                // For a PCK model the first three characters of the file name are dropped. Any
                // .dbt whose full path contains the rest counts as a match. A name shorter than
                // three characters makes Remove throw.
                actualFile = actualFile.Remove(0, 3);

                for (int i = 0; i < files.Length; i++)
                {
                    if (files[i].Contains(actualFile) & Path.GetExtension(files[i]) == ".dbt")
                    {
                        OpenedTempFile = files[i];
                        // The PCK texture file is always opened as BT3Model, whatever typeModel
                        // is.
                        OpenDBT("BT3Model");

                        for (int j = 0; j < NumeroDeTexturas; j++)
                        {
                            string FilePath = ExportPath + "/" + ImagesDBT[j].Material;
                            // Saves a new Bitmap copy of each image and disposes the copy, leaving
                            // the image held in ImagesDBT unchanged.
                            Bitmap Esquina = new Bitmap(ImagesDBT[j].Imagen);
                            Esquina.Save(FilePath + ".png", System.Drawing.Imaging.ImageFormat.Png);
                            Esquina.Dispose();
                        }
                        // Path.Combine with a single argument returns the string unchanged.
                        // GetTempPath already ends in a separator, so the result is the temp
                        // folder plus "Temp.bt3".
                        OpenedTempFile = Path.Combine(Path.GetTempPath() + "Temp.bt3");
                        // Returns after the first matching .dbt, so the general search below runs
                        // for PCK only when no match was found.
                        return;
                    }
                }
            }

            for (int i = 0; i < files.Length; i++)
            {
                // The test is a substring match on the full path, and only the first matching file
                // is used. The loop stops after it.
                if (files[i].Contains("textures.dbt"))
                {
                    OpenedTempFile = files[i];
                    OpenDBT(typeModel);

                    for (int j = 0; j < NumeroDeTexturas; j++)
                    {
                        string FilePath = ExportPath + "/" + ImagesDBT[j].Material;
                        Bitmap Esquina = new Bitmap(ImagesDBT[j].Imagen);
                        Esquina.Save(FilePath + ".png", System.Drawing.Imaging.ImageFormat.Png);
                        Esquina.Dispose();
                    }
                    OpenedTempFile = Path.Combine(Path.GetTempPath() + "Temp.bt3");
                    break;
                }
            }
        }


        /// <summary>
        /// Writes a complete XPS ASCII terrain file "&lt;ObjFileName&gt;.ascii" under ExportPath.
        /// It reads a model table from the bytes of OpenedTempFile and vertex data from Map3DModel,
        /// which must be in the same order as the table's sections. It also reads the Translucent
        /// flag of ImagesDBT.
        /// </summary>
        public void CreateXPSTerrainASCII(string ExportPath, string ObjFileName)
        {
            using (StreamWriter NewModel = new StreamWriter(Path.Combine(ExportPath + "/" + ObjFileName + ".ascii")))
            {

                #region Bones

                // The whole terrain hangs on a single bone named "dummy" with no parent (-1) at
                // the origin. Every vertex below is bound to index 0.
                string line = "1 # bones";
                NewModel.WriteLine(line);

                line = "dummy";
                NewModel.WriteLine(line);

                line = "-1 # parent index";
                NewModel.WriteLine(line);

                line = "0 -0 -0";
                NewModel.WriteLine(line);
                #endregion




                int ModelCount = 0;
                // The table is read from the file OpenedTempFile names at this moment, so this
                // must run while it points at the terrain data.
                byte[] fileData = File.ReadAllBytes(OpenedTempFile);

                // Terrain_Index[1] is the byte offset of a table of seven 8-byte entries. Each
                // entry holds a 2-byte count at +2 and, at +4, a 4-byte value that is multiplied
                // by 4 to give the start of its section.
                int ModelPackOffset = Terrain_Index[1];


                #region Mesh
                int c = 0;
                // The mesh total is written first as the sum of the seven counts. Each counted
                // section entry later produces exactly one mesh block.
                for (int i = 0; i < 7; i++)
                {
                    c += C.TwoByteArrayToInt(ModelPackOffset + 0x08 * i + 2, fileData);
                }
                line = c + " # meshes";
                NewModel.WriteLine(line);


                for (int i = 0; i < 7; i++)
                {

                    int ModelCountPart = C.TwoByteArrayToInt(ModelPackOffset + (0x08 * i + 2), fileData);
                    // The stored value is in 4-byte units, so a stored 0x40 gives byte offset
                    // 0x100.
                    int ModelPackSectionOffset = C.GetIntFrom4Bytes(ModelPackOffset + 0x08 * i + 4, fileData) * 4;

                    for (int j = 0; j < ModelCountPart; j++)
                    {
                        int Vertex_Count = 0;
                        // Section entries are 0x10 bytes long. The entry at +0x00 gives the
                        // texture index, and the one at +0x02 gives how many consecutive
                        // Map3DModel entries form this mesh.
                        int Amount_Mesh_Per_Model = C.TwoByteArrayToInt(ModelPackSectionOffset + j * 0x10 + 0x02, fileData);
                        int Textura_Index = C.TwoByteArrayToInt(ModelPackSectionOffset + j * 0x10 + 0x00, fileData);

                        // Translucent textures get prefix 18 and all others 17. Texture 7 gives
                        // "17_007_1.0_0_0", or "18_007_1.0_0_0" when translucent.
                        int XPS_ID = 17;
                        if (ImagesDBT[Textura_Index].Translucent)
                        {
                            XPS_ID = 18;
                        }
                        line = XPS_ID + "_" + Textura_Index.ToString("000") + "_1.0_0_0";
                        NewModel.WriteLine(line);

                        line = "1 # uv layers";
                        NewModel.WriteLine(line);

                        line = "1 # textures";
                        NewModel.WriteLine(line);

                        // The texture file name is the decimal index with no padding, such as
                        // "7.png".
                        line = Textura_Index + ".png";
                        NewModel.WriteLine(line);

                        line = "0 # uv layer index";
                        NewModel.WriteLine(line);

                        for (int k = 0; k < Amount_Mesh_Per_Model; k++)
                        {
                            // Damaged models count as having no meshes. The same rule is applied
                            // in all four passes, so the vertex total, the vertices written and
                            // the face indices all agree.
                            int Amount_Mesh_Per_Model2 = Map3DModel[ModelCount + k].Damaged ? 0 : Map3DModel[ModelCount + k].MeshList.Count;
                            for (int g = 0; g < Amount_Mesh_Per_Model2; g++)
                            {
                                Vertex_Count += Map3DModel[ModelCount + k].MeshList[g].Vertices;
                            }
                        }
                        line = Vertex_Count + " # vertices";
                        NewModel.WriteLine(line);

                        for (int k = 0; k < Amount_Mesh_Per_Model; k++)
                        {
                            if (!Map3DModel[ModelCount + k].Damaged)
                            {
                                // The progress bar advances once per undamaged model, not per mesh
                                // or per vertex.
                                progressBar2.PerformStep();
                                int Amount_Mesh_Per_Model2 = Map3DModel[ModelCount + k].MeshList.Count;

                                if (Amount_Mesh_Per_Model2 != 0 & Amount_Mesh_Per_Model2 != -1)
                                {
                                    for (int g = 0; g < Amount_Mesh_Per_Model2; g++)
                                    {
                                        Vertex_Count = Map3DModel[ModelCount + k].MeshList[g].Vertices;

                                        float[] ListaX = Map3DModel[ModelCount + k].MeshList[g].Vertices_X;
                                        float[] ListaY = Map3DModel[ModelCount + k].MeshList[g].Vertices_Y;
                                        float[] ListaZ = Map3DModel[ModelCount + k].MeshList[g].Vertices_Z;
                                        float[] ListaW = Map3DModel[ModelCount + k].MeshList[g].Vertices_W;

                                        float[] NormalsX = Map3DModel[ModelCount + k].MeshList[g].Normals_1;
                                        float[] NormalsY = Map3DModel[ModelCount + k].MeshList[g].Normals_2;
                                        float[] NormalsZ = Map3DModel[ModelCount + k].MeshList[g].Normals_3;

                                        float[] UVsX = Map3DModel[ModelCount + k].MeshList[g].UVs_X;
                                        float[] UVsY = Map3DModel[ModelCount + k].MeshList[g].UVs_Y;
                                        float[] UVsZ = Map3DModel[ModelCount + k].MeshList[g].UVs_Z;

                                        for (int j2 = 0; j2 < Vertex_Count; j2++)
                                        {
                                            line = ListaX[j2].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                                                + " " + (ListaY[j2] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                                                + " " + (ListaZ[j2] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + " # Coords";
                                            NewModel.WriteLine(line);

                                            line = NormalsX[j2].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                                                              + " " + (NormalsY[j2] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                                                            + " " + (NormalsZ[j2] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                                            NewModel.WriteLine(line);

                                            line = ("255 255 255") + " 255";
                                            NewModel.WriteLine(line);

                                            line = UVsX[j2].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + " " + (UVsY[j2] + 1.0).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
                                            NewModel.WriteLine(line);

                                            // All four bone indices are 0, so every terrain vertex
                                            // binds to the single dummy bone.
                                            line = "0 0 0 0";
                                            NewModel.WriteLine(line);

                                            float OtherW = 1.0f - ListaW[j2];

                                            line = ListaW[j2].ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                                                    + OtherW.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                                                    + (0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " "
                                                    + (0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " ";

                                            NewModel.WriteLine(line);
                                        }
                                    }
                                }
                            }
                        }

                        #region Faces

                        // count runs over the vertices of the whole block. It restarts at 0 for
                        // each section entry, because each entry is its own XPS mesh.
                        int count = 0;
                        int CountVertex = 0;
                        for (int k = 0; k < Amount_Mesh_Per_Model; k++)
                        {
                            int Amount_Mesh_Per_Model2 = Map3DModel[ModelCount + k].Damaged ? 0 : Map3DModel[ModelCount + k].MeshList.Count;
                            for (int g = 0; g < Amount_Mesh_Per_Model2; g++)
                            {
                                Vertex_Count = Map3DModel[ModelCount + k].MeshList[g].Vertices;
                                // Each strip of V vertices adds V-2 faces. Strips of 4 and 6
                                // vertices give 2 + 4 = 6 faces.
                                CountVertex += (Vertex_Count - 2);
                            }
                        }
                        line = CountVertex + " # faces";
                        NewModel.WriteLine(line);

                        for (int k = 0; k < Amount_Mesh_Per_Model; k++)
                        {
                            int Amount_Mesh_Per_Model2 = Map3DModel[ModelCount + k].Damaged ? 0 : Map3DModel[ModelCount + k].MeshList.Count;
                            for (int g = 0; g < Amount_Mesh_Per_Model2; g++)
                            {
                                Vertex_Count = Map3DModel[ModelCount + k].MeshList[g].Vertices;
                                for (int j2 = 0; j2 < (Vertex_Count - 2); j2++)
                                {
                                    if (j2 % 2 == 0)
                                    {
                                        line = (count + 0) + " " + (count + 1) + " " + (count + 2);
                                        NewModel.WriteLine(line);
                                    }
                                    else
                                    {
                                        line = (count + 2) + " " + (count + 1) + " " + (count + 0);
                                        NewModel.WriteLine(line);
                                    }
                                    count++;
                                }
                                // Skips the last two vertices of the finished strip, so the next
                                // strip's faces start at its own first vertex.
                                count = count + 2;
                            }
                        }
                        #endregion
                        // Map3DModel is consumed in table order. Each entry moves the start index
                        // forward by the number of models it used.
                        ModelCount += Amount_Mesh_Per_Model;
                    }
                }
                #endregion
            }
        }
        #endregion
    }

}
