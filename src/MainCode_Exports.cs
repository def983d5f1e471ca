/*
 * Moves model data of the open form between its in-memory lists and outside formats: OBJ bone
 * lines, plain-text .dsw weight files, COLLADA bone scenes and XPS ascii models, plus PNG textures
 * for terrain. Exporters read ListaPartes3D, ListaFaces3D, ListaSkirts, ImagesDBT and the ListaIDs
 * tree, whose node names equal the bone names (three-digit BoneID, underscore, part name) and
 * whose Tags hold list indices. Importers read a weight or DAE file, patch bytes in a mesh or bone
 * array, hand it back with SetIndividual or SetBone, then pass the whole ModelArray to
 * F.UpdateBytesInFile. Bone Y and Z are negated on export and negated again on import. Output
 * folders sit under the Personal special folder, named after the directory that holds OpenedFile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Linq;
using System.IO;
using System.Globalization;


namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        /// <summary>
        /// Appends one bone to an OBJ stream as a group and an object with three vertices, a line
        /// between the first two and a face made of the third vertex repeated. Faces is the OBJ
        /// index the first new vertex will get, and the return value is the index for the next
        /// vertex. Example: Faces = 10 gives "l 10 11" and "f 12 12 12" and returns 13. With no
        /// Bone data nothing is written and Faces comes back unchanged; the line argument is only
        /// scratch space.
        /// </summary>
        public int ConvertBone2Obj(string line, int Faces, StreamWriter NewModel, int ModelSelected)
        {
            if(this.ListaPartes3D[ModelSelected].Bone != null)
            {
                string bodyPart = "";
                // Only BT1Model takes names from BT13DParts here; every other type, PCKModel
                // included, uses Parte3D, unlike XPSBone.
                switch (typeModel)
                {
                    case "BT1Model":
                        bodyPart = BT13DParts[ListaPartes3D[ModelSelected].BoneID];
                        break;
                    default:
                        bodyPart = Parte3D[ListaPartes3D[ModelSelected].BoneID];
                        break;
                }
                // Group and object share one label, so BoneID 7 gives "007. BONE_" followed by the
                // part name.
                line = "g " + ListaPartes3D[ModelSelected].BoneID.ToString("000") + ". " + "BONE" + "_" + bodyPart;
                NewModel.WriteLine(line);

                line = "o " + ListaPartes3D[ModelSelected].BoneID.ToString("000") + ". " + "BONE" + "_" + bodyPart;
                NewModel.WriteLine(line);

                float[] boneX = ListaPartes3D[ModelSelected].GetBoneX();
                float[] boneY = ListaPartes3D[ModelSelected].GetBoneY();
                float[] boneZ = ListaPartes3D[ModelSelected].GetBoneZ();

                // Y and Z are negated for every point, the same flip XPSBone applies and ReadDAE
                // reverses; six fixed decimals in invariant culture keep a dot separator whatever
                // the UI culture is.
                line = "v " + boneX[0].ToString("0.000000", CultureInfo.InvariantCulture) + " " +
                    (boneY[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (boneZ[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture);
                NewModel.WriteLine(line);
                line = "v " + boneX[1].ToString("0.000000", CultureInfo.InvariantCulture) + " " +
                    (boneY[1] * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (boneZ[1] * -1).ToString("0.000000", CultureInfo.InvariantCulture);
                NewModel.WriteLine(line);
                line = "v " + boneX[2].ToString("0.000000", CultureInfo.InvariantCulture) + " " +
                    (boneY[2] * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (boneZ[2] * -1).ToString("0.000000", CultureInfo.InvariantCulture);
                NewModel.WriteLine(line);

                // Indices are relative to Faces, so the caller must pass the number of vertices
                // already written plus one for OBJ's one-based indexing to line up.
                line = "l " + Faces + " " + (Faces + 1);
                NewModel.WriteLine(line);

                line = "f " + (Faces + 2) + " " + (Faces + 2) + " " + (Faces + 2);
                NewModel.WriteLine(line);

                // Three vertices were emitted, so the running index advances by exactly three.
                Faces += 3;
            }


            return Faces;
        }





        /// <summary>
        /// Writes a .dsw text file for one entry of MDL3DList: two header lines, then one weight
        /// per vertex taken from Vertices_W of each mesh in MeshList order. The importers depend on
        /// this layout: they skip two lines and expect the remaining line count to equal the
        /// model's VertexCount. The file goes under Personal/OBJ Models/&lt;folder of
        /// OpenedFile&gt; and is named from BoneID and Parte3D, so the face export also gets its
        /// name through Parte3D.
        /// </summary>
        private void Dorayuki_Weight_Format_Maker(List<Model3D> MDL3DList, int Model_ID)
        {
            string Output_Weights_Path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) 
                + "/" + "OBJ Models" + "/" + Path.GetFileName(Path.GetDirectoryName(OpenedFile));

            string Text;
            Directory.CreateDirectory(Output_Weights_Path);
            using (System.IO.StreamWriter New_Weight_File = new System.IO.StreamWriter(System.IO.Path.Combine(Output_Weights_Path + "/" + MDL3DList[Model_ID].BoneID + "_" + Parte3D[MDL3DList[Model_ID].BoneID] + ".dsw")))
            {
                Text = "DoraYuki Skin Weight Format 3.00";
                New_Weight_File.WriteLine(Text);
                Text = "Group";
                New_Weight_File.WriteLine(Text);

                int sub_Model_Count = MDL3DList[Model_ID].MeshList.Count;
                // With no meshes the method returns from inside the using block, so the file keeps
                // only the two header lines and no message is shown.
                if (sub_Model_Count == 0 || sub_Model_Count == -1)
                {
                    return;
                }

                for (int i = 0; i < sub_Model_Count; i++)
                {
                    int Vertice_Count = MDL3DList[Model_ID].MeshList[i].Vertices;
                    float[] Vertice_Weights = MDL3DList[Model_ID].MeshList[i].Vertices_W;

                    // Only the first Vertices entries of Vertices_W are written, so the array must
                    // hold at least that many values.
                    for (int j = 0; j < Vertice_Count; j++)
                    {
                        Text = Vertice_Weights[j].ToString("0.000000", CultureInfo.InvariantCulture);
                        New_Weight_File.WriteLine(Text);

                    }

                }
            }

            MessageBox.Show("Weight Data Exported Successfully", "Done!",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Export handler for the model picked in the parts list; -1 or lower means nothing is
        /// selected.
        /// </summary>
        public void WeightSingleExport(object sender, EventArgs e)
        {
            if (this.SelectedModel <= -1)
            {
                return;
            }

            Dorayuki_Weight_Format_Maker(this.ListaPartes3D, this.SelectedModel);
        }

        /// <summary>
        /// Same as WeightSingleExport but for the face list, whose SelectedIndex also serves as the
        /// ListaFaces3D index.
        /// </summary>
        public void WeightFaceExport(object sender, EventArgs e)
        {
            if (this.ListaFaces.SelectedIndex <= -1)
            {
                return;
            }

            Dorayuki_Weight_Format_Maker(this.ListaFaces3D, this.ListaFaces.SelectedIndex);
        }






        /// <summary>
        /// Reads a .dsw file back into the selected part. Each line after the header goes through
        /// C.StringFloatToByte, and the four bytes it returns are copied into the mesh byte array
        /// at that vertex's weight slot. Meshes and vertices are walked in the same order the
        /// exporter used. After each mesh is stored back with SetIndividual, the part's ModelArray
        /// is passed to F.UpdateBytesInFile with OpenedTempFile and the start index from
        /// GetModelStartIndex.
        /// </summary>
        public void ImportarWeights(object sender, EventArgs e)
        {
            //Check if there's any selected model
            int index = this.SelectedModel;
            if (index == (-1))
            {
                return;
            }
            
            //Open .dsw file
            OpenFileDialog abrir_dsw = new OpenFileDialog()
            {
                Title = "Open a dsw File to Import Weight Data",
                Filter = "dsw Weights File (*.dsw) | *.dsw",
            };


            if (abrir_dsw.ShowDialog() == DialogResult.OK) 
            {
                try
                {
                    //read data
                    string[] Weight_Data = System.IO.File.ReadAllLines(abrir_dsw.FileName);

                    //check if it really belongs to the selected model
                    int vertex_count_model = this.ListaPartes3D[index].VertexCount;
                    // Two header lines come before the weights, so a file for a 500-vertex model
                    // must have 502 lines; any other count is rejected before any byte is changed.
                    int vertex_count_weight = Weight_Data.Length - 2;
                    if (vertex_count_weight != vertex_count_model)
                    {
                        MessageBox.Show("The dsw File selected doesn't\nbelong to this 3D Model", "Wrong Data",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // Starts at 2 to skip the header lines and keeps rising across meshes, because
                    // the file has no markers between meshes.
                    int Weight_Index = 2;

                    for (int i = 0; i < this.ListaPartes3D[index].MeshList.Count; i++) //get every mesh
                    {
                        var Temp_Mesh_Byte_Array = this.ListaPartes3D[index].MeshList[i].MeshArray;

                        for (int j = 0; j < this.ListaPartes3D[index].MeshList[i].Vertices; j++) //get every vertice
                        {
                           
                            // Any exception from reading, parsing or writing goes to the catch,
                            // which shows a generic error and skips the success message.
                            byte[] w_bytes2set = C.StringFloatToByte(Weight_Data[Weight_Index]);

                            // Vertex records are 48 bytes apart starting at offset 100, and the
                            // weight fills the first four bytes of each; vertex 2 gets bytes 196
                            // to 199.
                            Temp_Mesh_Byte_Array[100 + (48 * j) + 0] = w_bytes2set[0];
                            Temp_Mesh_Byte_Array[100 + (48 * j) + 1] = w_bytes2set[1];
                            Temp_Mesh_Byte_Array[100 + (48 * j) + 2] = w_bytes2set[2];
                            Temp_Mesh_Byte_Array[100 + (48 * j) + 3] = w_bytes2set[3];
                            Weight_Index += 1;
                        }

                        // Hands the patched bytes for mesh i back before moving to the next mesh.
                        this.ListaPartes3D[index].SetIndividual(Temp_Mesh_Byte_Array, i);
                    }

                    // Runs once, after all meshes are patched, with the whole ModelArray and the
                    // part's start index within OpenedTempFile.
                    F.UpdateBytesInFile(this.OpenedTempFile, this.ListaPartes3D[index].ModelArray,GetModelStartIndex(index));
                }
                catch (Exception)
                {
                    MessageBox.Show("Unexpected Error", "ERROR",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                
                MessageBox.Show("Weight Data Imported Successfully", "Done!",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }



        

        /// <summary>
        /// Face version of ImportarWeights with the same line-count check and byte layout. The only
        /// difference is the target: the face's own Filename at offset 0, instead of a span inside
        /// OpenedTempFile.
        /// </summary>
        public void ImportarWeightsFace(object sender, EventArgs e)
        {
            //Check if there's any selected model
            int index = this.ListaFaces.SelectedIndex;

            if (index == (-1))
            {
                return;
            }


            //Open .dsw file
            OpenFileDialog abrir_dsw = new OpenFileDialog()
            {
                Title = "Open a dsw File to Import Weight Data",
                Filter = "dsw Weights File (*.dsw) | *.dsw",
            };

            if (abrir_dsw.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    //read data
                    string[] Texto_Peso_Ind = System.IO.File.ReadAllLines(abrir_dsw.FileName);

                    //check if it really belongs to the selected face
                    int vertex_count_model = this.ListaFaces3D[index].VertexCount;
                    int vertex_count_weight = Texto_Peso_Ind.Length - 2;
                    if (vertex_count_weight != vertex_count_model)
                    {
                        MessageBox.Show("The dsw File selected doesn't\nbelong to this 3D Model", "Wrong Data",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    int Weight_Index = 2;
                    
                    for (int i = 0; i < this.ListaFaces3D[index].MeshList.Count; i++) //get every mesh
                    {
                        var Temp_Mesh_Byte_Array = this.ListaFaces3D[index].MeshList[i].MeshArray;

                        for (int j = 0; j < this.ListaFaces3D[index].MeshList[i].Vertices; j++) //get every vertice
                        {

                            byte[] w_bytes2set = C.StringFloatToByte(Texto_Peso_Ind[Weight_Index]);

                            Temp_Mesh_Byte_Array[100 + (48 * j) + 0] = w_bytes2set[0];
                            Temp_Mesh_Byte_Array[100 + (48 * j) + 1] = w_bytes2set[1];
                            Temp_Mesh_Byte_Array[100 + (48 * j) + 2] = w_bytes2set[2];
                            Temp_Mesh_Byte_Array[100 + (48 * j) + 3] = w_bytes2set[3];
                            Weight_Index += 1;
                        }

                        this.ListaFaces3D[index].SetIndividual(Temp_Mesh_Byte_Array, i);
                    }


                    F.UpdateBytesInFile(this.ListaFaces3D[index].Filename, this.ListaFaces3D[index].ModelArray, 0);
                }
                catch (Exception)
                {
                    MessageBox.Show("Unexpected Error", "ERROR",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                
                MessageBox.Show("Weight Data Imported Successfully", "Done!",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

        }












        /// <summary>
        /// Writes the bone hierarchy of the ListaIDs tree as a COLLADA 1.4.1 file, with Y up and
        /// meters as the unit. Only library_visual_scenes gets content; the image, geometry and
        /// controller libraries stay empty. The joint tree comes from CreateBonesElement, and the
        /// scene element refers to it through the id VisualSceneNode. Output is Personal/DAE
        /// Models/&lt;folder&gt;/&lt;folder&gt;.dae, where &lt;folder&gt; is the last directory of
        /// OpenedFile.
        /// </summary>
        public void GenerateDAE(object sender, EventArgs e)
        {

            string st2 = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/" + "DAE Models" + "/" + Path.GetFileName(Path.GetDirectoryName(OpenedFile));
            // The last path segment is taken again here for the file name; it is the same folder
            // name used to build st2.
            string[] LastPathF = Path.GetDirectoryName(this.OpenedFile).Split(Path.DirectorySeparatorChar);
            string Modelilus_File_Name = LastPathF[LastPathF.Length - 1];

            Directory.CreateDirectory(st2);
            string fullpath = Path.Combine(st2 + @"/" + Modelilus_File_Name + ".dae");

            //the DAE file itself
            XNamespace ns = "http://www.collada.org/2005/11/COLLADASchema";
            // The created and modified elements both get the local time with no offset.
            var Render_File = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"),
                new XElement(ns + "COLLADA",
                new XAttribute("version", "1.4.1"),
                    new XElement(ns + "asset",
                        new XElement(ns + "contributor",
                            new XElement(ns + "author", "ElveZo"),
                            new XElement(ns + "authoring_tool", "BT Studio")
                            ),
                        new XElement(ns + "created", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")),
                        new XElement(ns + "modified", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")),
                        new XElement(ns + "unit",                                                                                                       //<unit name="meter" meter="1"/>
                            new XAttribute("name", "meter"),
                            new XAttribute("meter", 1)
                        ),
                    new XElement(ns + "up_axis", "Y_UP")
                    ),
                    new XElement(ns + "library_images"),
                    new XElement(ns + "library_geometries"),
                    new XElement(ns + "library_controllers"),
                    new XElement(ns + "library_visual_scenes",
                        new XElement(ns + "visual_scene",
                            new XAttribute("id", "VisualSceneNode"),
                            new XAttribute("name", "rdmscene"),
                            CreateBonesElement(this.ListaIDs.Nodes)
                        )
                    ),
                    new XElement(ns + "scene",
                        new XElement(ns + "instance_visual_scene",
                            new XAttribute("url", "#VisualSceneNode")
                        )
                    )
                )
            );
            
            // Save overwrites any existing file with the same path.
            Render_File.Save(fullpath);

            MessageBox.Show("Exported Successfully", "Done!",
            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }


        /// <summary>
        /// Turns each tree node into a COLLADA JOINT node and recurses into its children, so the
        /// XML nesting copies the tree. Node.Tag is parsed as a ListaPartes3D index, and Node.Name
        /// becomes both name and sid, which ReadDAE later matches against the tree. An empty
        /// collection returns an empty list, which ends the recursion.
        /// </summary>
        private List<XElement> CreateBonesElement(TreeNodeCollection treeViewNodes) 
        {
            XNamespace ns = "http://www.collada.org/2005/11/COLLADASchema";
            List<XElement> ArrayBones = new List<XElement>();


            foreach (TreeNode Node in treeViewNodes) 
            {
                int Model_ID = Convert.ToInt32(Node.Tag.ToString());
                // Translation comes from the third bone point, with Y and Z negated; plain
                // ToString gives the shortest invariant text rather than six fixed decimals.
                string x_tran = this.ListaPartes3D[Model_ID].GetBoneX()[2].ToString(CultureInfo.InvariantCulture);
                string y_tran = (this.ListaPartes3D[Model_ID].GetBoneY()[2] * -1).ToString(CultureInfo.InvariantCulture);
                string z_tran = (this.ListaPartes3D[Model_ID].GetBoneZ()[2] * -1).ToString(CultureInfo.InvariantCulture);

                // A row-major 4x4 matrix with identity rotation and the translation in the last
                // column, so the values sit at positions 3, 7 and 11, which are the positions
                // ReadDAE reads. Example: stored x 1.5, y 2, z 0.25 gives "1 0 0 1.5 0 1 0 -2 0 0
                // 1 -0.25 0 0 0 1".
                string textrasn = "1 0 0 " + x_tran + " 0 1 0 " + y_tran + " 0 0 1 " + z_tran + " 0 0 0 1";

                // The extra technique block carries the same fixed layer and tip values for every
                // bone, with a short tip along Y only.
                var Selected_Bone = new XElement(ns + "node",
                    new XAttribute("id", "VisualSceneNode" + Node.Tag.ToString()),
                    new XAttribute("name", Node.Name),
                    new XAttribute("sid", Node.Name),
                    new XAttribute("type", "JOINT"),
                    new XElement(ns + "matrix",""),
                    new XElement(ns + "extra",
                        new XElement(ns + "technique",
                            new XAttribute("profile", "blender"),
                            new XElement(ns + "layer",
                                new XAttribute("sid", "layer"),
                                new XAttribute("type", "string"),
                                "0"
                            ),
                            new XElement(ns + "tip_x",
                                new XAttribute("sid", "tip_x"),
                                new XAttribute("type", "float"),
                                "0"
                            ),
                            new XElement(ns + "tip_y",
                                new XAttribute("sid", "tip_y"),
                                new XAttribute("type", "float"),
                                "0.01"
                            ),
                            new XElement(ns + "tip_z",
                                new XAttribute("sid", "tip_z"),
                                new XAttribute("type", "float"),
                                "0"
                            )
                        )
                    )
                );

                // The matrix is filled after construction, and the child joints are inserted right
                // after it so they follow the matrix inside this node.
                Selected_Bone.Element(ns + "matrix").Value = textrasn;
                Selected_Bone.Element(ns + "matrix").AddAfterSelf(CreateBonesElement(Node.Nodes));

                ArrayBones.Add(Selected_Bone);

            }

            return ArrayBones;
        }





        






        /// <summary>
        /// Reads bone positions back from a COLLADA file. For every node under the visual scene,
        /// nested ones included, whose name matches a ListaIDs node, the translation entries of its
        /// matrix are converted and copied into the bone array at offsets 32 to 43. Each matched
        /// bone is stored with SetBone, and its ModelArray is passed to F.UpdateBytesInFile at
        /// once, so the temp file is touched once per bone. Names with no matching tree node are
        /// skipped without a message.
        /// </summary>
        public void ReadDAE(object sender, EventArgs e)
        {
            OpenFileDialog daeFile = new OpenFileDialog()
            {
                Title = "Choose the path to load the dae file",
                Filter = "DAE File (*.dae)|*.dae",
            };

            if (daeFile.ShowDialog() == DialogResult.OK)
            {
                XDocument doc = XDocument.Load(daeFile.FileName);
                XNamespace ns = "http://www.collada.org/2005/11/COLLADASchema";
                // Only the first visual_scene element is read.
                XElement visualScene = doc.Root
                                       .Element(ns + "library_visual_scenes")
                                       .Element(ns + "visual_scene");

                if (visualScene != null)
                {
                    // Descendants walks the whole subtree in document order, so parent joints are
                    // handled before their children.
                    foreach (var childNode in visualScene.Descendants(ns + "node"))
                    {
                        if (childNode.Name == ns + "node")
                        {
                            string boneName = childNode.Attribute("name").Value;

                            // Find searches all levels, and the first match supplies the Tag, so a
                            // duplicated name resolves to the earlier node.
                            if (ListaIDs.Nodes.Find(boneName, true).Any())
                            {
                                // Splitting on single spaces expects the spaced matrix form that
                                // CreateBonesElement writes; positions 3, 7 and 11 hold the
                                // translation column.
                                string[] Bone_Values = childNode.Element(ns + "matrix").Value.Split(' ');
                                int Bone_ID = Convert.ToInt32(ListaIDs.Nodes.Find(boneName, true)[0].Tag.ToString());
                                
                                byte[] Bone_Array = this.ListaPartes3D[Bone_ID].Bone;

                                byte[] x_pos_byte = C.StringFloatToByte(Bone_Values[3]);
                                Bone_Array[32] = x_pos_byte[0];
                                Bone_Array[33] = x_pos_byte[1];
                                Bone_Array[34] = x_pos_byte[2];
                                Bone_Array[35] = x_pos_byte[3];

                                // Y and Z pass through a float so the export negation can be
                                // undone: "-2" becomes 2.000000 before its final bytes are made. X
                                // was not negated on export and is copied straight.
                                float febmul = C.ByteToFloat(C.StringFloatToByte(Bone_Values[7]), 0);
                                febmul *= -1;
                                Bone_Values[7] = febmul.ToString("0.000000", CultureInfo.InvariantCulture);
                                byte[] y_pos_byte = C.StringFloatToByte(Bone_Values[7]);
                                Bone_Array[36] = y_pos_byte[0];
                                Bone_Array[37] = y_pos_byte[1];
                                Bone_Array[38] = y_pos_byte[2];
                                Bone_Array[39] = y_pos_byte[3];

                                febmul = C.ByteToFloat(C.StringFloatToByte(Bone_Values[11]), 0);
                                febmul *= -1;
                                Bone_Values[11] = febmul.ToString("0.000000", CultureInfo.InvariantCulture);
                                byte[] z_pos_byte = C.StringFloatToByte(Bone_Values[11]);
                                Bone_Array[40] = z_pos_byte[0];
                                Bone_Array[41] = z_pos_byte[1];
                                Bone_Array[42] = z_pos_byte[2];
                                Bone_Array[43] = z_pos_byte[3];

                                // SetBone is called before ModelArray is read for the write below.
                                this.ListaPartes3D[Bone_ID].SetBone(Bone_Array);
                                F.UpdateBytesInFile(this.OpenedTempFile, this.ListaPartes3D[Bone_ID].ModelArray, GetModelStartIndex(Bone_ID));
                            }
                        }
                    }
                }
                else
                {
                    // Reached only when library_visual_scenes exists but has no visual_scene.
                    MessageBox.Show("No Bone Data Found", "Error reading DAE File",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                MessageBox.Show("Bone Data Imported Successfully", "Done!",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            }
        }






        /// <summary>
        /// Exports one part as an XPS ascii file. Every part contributes a bone, so bone order and
        /// parent indices match the full skeleton, but only the selected part's meshes are written.
        /// The mesh count is known beforehand from its MeshList, so no placeholder is needed.
        /// Textures are written next to the chosen file after the writer closes.
        /// </summary>
        public void ExportSelectedXPS(object sender, EventArgs e)
        {
            int index = this.SelectedModel;
            if (index <= -1)
            {
                return;
            }


            // The default file name comes from Parte3D whatever typeModel is.
            SaveFileDialog exportar_smd_bd = new SaveFileDialog()
            {
                Title = "Save new XPS Model",
                FileName = Parte3D[this.ListaPartes3D[index].BoneID],
                Filter = "XPS Model (*.ascii)|*.ascii",
            };

            if (exportar_smd_bd.ShowDialog() == DialogResult.OK)
            {
                using (StreamWriter exportxps = new StreamWriter(exportar_smd_bd.FileName))
                {
                    string textofin = string.Concat(ListaPartes3D.Count, " # bones");
                    exportxps.WriteLine(textofin);


                    //progress bar
                    progressBar1.Minimum = 0;
                    // One step per bone; the mesh write takes no step.
                    progressBar1.Maximum = ListaPartes3D.Count;
                    progressBar1.Value = 0;
                    progressBar1.Visible = true;


                    int Total_Mesh_Count = 0;
                    Total_Mesh_Count += ListaPartes3D[index].MeshList.Count;

                    for (int i = 0; i < ListaPartes3D.Count; i++)
                    {
                        progressBar1.PerformStep();
                        XPSBone(textofin, exportxps, i);
                    }

                    textofin = String.Concat(Total_Mesh_Count.ToString(), " # meshes");
                    exportxps.WriteLine(textofin);
                    // ExportAs500_Box.Checked is passed through as the last argument of XPSModel.
                    XPSModel(textofin, exportxps, index, this.ExportAs500_Box.Checked);
                    
                    progressBar1.Visible = false;
                }



                XPSTextures(Path.GetDirectoryName(exportar_smd_bd.FileName));
                MessageBox.Show("Model Conversion Completed", "Done!",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        







        /// <summary>
        /// Exports every part plus the first skirt as one XPS ascii file under Personal/XPS
        /// Models/&lt;folder&gt;. Bones for all parts are written first. Meshes follow, either per
        /// part through XPSModel or merged through XPSModel_Merge, whose return values count the
        /// meshes it made. Because that total is only known at the end, a bare "# meshes" line is
        /// written first. After the writer closes, the file is read back and that placeholder is
        /// replaced with the total.
        /// </summary>
        public void ExportModelXPS(object sender, EventArgs e)
        {
            string st2 = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/XPS Models/" + Path.GetFileName(Path.GetDirectoryName(OpenedFile));
            string[] LastPathF = Path.GetDirectoryName(this.OpenedFile).Split(Path.DirectorySeparatorChar);
            string Modelilus_File_Name = LastPathF[LastPathF.Length - 1];

            Directory.CreateDirectory(st2);
            string fullpath = Path.Combine(st2 + @"/" + Modelilus_File_Name + ".ascii");
            int Total_Model_Count = 0;

            using (StreamWriter exportxps = new StreamWriter(fullpath))
            {
                string textofin = string.Concat(ListaPartes3D.Count, " # bones");
                exportxps.WriteLine(textofin);

                //progress bar
                progressBar1.Minimum = 0;
                // Two passes over the parts, one for bones and one for meshes, so the maximum is
                // twice the part count.
                progressBar1.Maximum = ListaPartes3D.Count * 2;
                progressBar1.Value = 0;
                progressBar1.Visible = true;

                if (this.ListaSkirts.Count > 0)
                {
                    // Only ListaSkirts[0] is counted, matching the single XPSSkirt call below.
                    Total_Model_Count += this.ListaSkirts[0].Meshes;
                }

                for (int i = 0; i < ListaPartes3D.Count; i++)
                {
                    progressBar1.PerformStep();
                    XPSBone(textofin, exportxps, i);

                    // In separate mode each part adds its MeshList.Count; in merged mode the count
                    // comes from XPSModel_Merge instead.
                    if (!this.XPS_MergeMesh.Checked)
                    {
                        Total_Model_Count += this.ListaPartes3D[i].MeshList.Count;
                    }

                }

                textofin = "# meshes";
                exportxps.WriteLine(textofin);
                if (!this.XPS_MergeMesh.Checked) //individual mesh exporting
                {
                    for (int i = 0; i < ListaPartes3D.Count; i++)
                    {
                        progressBar1.PerformStep();
                        XPSModel(textofin, exportxps, i, this.ExportAs500_Box.Checked);
                    }
                }
                else //merge mesh exporting
                {
                    for (int i = 0; i < ListaPartes3D.Count; i++)
                    {
                        progressBar1.PerformStep();
                        Total_Model_Count += XPSModel_Merge(textofin, exportxps, i, this.ExportAs500_Box.Checked);
                    }
                }
                

                //skirt
                if(this.ListaSkirts.Count > 0) 
                {
                    XPSSkirt(textofin, exportxps);
                }
                

                progressBar1.Visible = false;
            }

            // The whole file is rewritten, and String.Replace changes every occurrence, so any
            // other "# meshes" text in the file would also get the count; 12 meshes gives "12 #
            // meshes".
            System.IO.File.WriteAllText(fullpath, System.IO.File.ReadAllText(fullpath)
                    .Replace("# meshes", string.Concat(Total_Model_Count, " # meshes")));



            XPSTextures(st2);
            MessageBox.Show("Model Conversion Completed", "Done!",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }






        /// <summary>
        /// Writes a skeleton-only XPS file named &lt;folder&gt;_BoneData.ascii. All bones go
        /// through XPSBone, then XPSBoneModel writes one mesh per part, so the mesh count equals
        /// the part count.
        /// </summary>
        public void ExportBoneXPS(object sender, EventArgs e)
        {
            string st2 = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/XPS Models/" + Path.GetFileName(Path.GetDirectoryName(OpenedFile));
            string[] LastPathF = Path.GetDirectoryName(this.OpenedFile).Split(Path.DirectorySeparatorChar);
            string Modelilus_File_Name = LastPathF[LastPathF.Length - 1] + "_BoneData";

            Directory.CreateDirectory(st2);
            string fullpath = Path.Combine(st2 + @"/" + Modelilus_File_Name + ".ascii");

            using (StreamWriter exportxps = new StreamWriter(fullpath))
            {
                string textofin = string.Concat(ListaPartes3D.Count, " # bones");
                exportxps.WriteLine(textofin);


                //progress bar
                progressBar1.Minimum = 0;
                progressBar1.Maximum = ListaPartes3D.Count * 2;
                progressBar1.Value = 0;
                progressBar1.Visible = true;


                int FakeMeshCount = 0;
                for (int i = 0; i < ListaPartes3D.Count; i++)
                {
                    progressBar1.PerformStep();
                    XPSBone(textofin, exportxps, i);
                    // Rises once per part, so it ends equal to ListaPartes3D.Count.
                    FakeMeshCount++;
                }

                textofin = string.Concat(FakeMeshCount, " # meshes");
                exportxps.WriteLine(textofin);


                for (int i = 0; i < ListaPartes3D.Count; i++)
                {
                    progressBar1.PerformStep();
                    XPSBoneModel(textofin, exportxps, i);
                }

                progressBar1.Visible = false;
            }


            XPSTextures(st2);
            MessageBox.Show("Model Conversion Completed", "Done!",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }





        /// <summary>
        /// Saves each DBT texture as &lt;index&gt;.png in the XPS output folder, checking
        /// translucency on the first pass, then calls CreateXPSTerrainASCII for the terrain file.
        /// Processed makes the scan run once per texture while ImagesDBT holds it, and this method
        /// never clears a Translucent flag it has set.
        /// </summary>
        public void ExportXPSTerrain(object sender, EventArgs e)
        {
            string Output_xps_3d = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/XPS Models/" + Path.GetFileName(Path.GetDirectoryName(OpenedFile));
            string[] LastPathF = Path.GetDirectoryName(this.OpenedFile).Split(Path.DirectorySeparatorChar);
            string Modelilus_File_Name = LastPathF[LastPathF.Length - 1];

            Directory.CreateDirectory(Output_xps_3d);
            
            //progress bar
            progressBar2.Minimum = 0;
            // The range covers both textures and map models; this method only takes the texture
            // steps.
            progressBar2.Maximum = this.Map3DModel.Count + NumeroDeTexturas;
            progressBar2.Value = 0;
            progressBar2.Visible = true;

            for (int i = 0; i < NumeroDeTexturas; i++)
            {
                progressBar2.PerformStep();
                string output_path = Output_xps_3d + "/" + i;
                // Works on a copy built from Imagen, which is disposed after saving.
                Bitmap textura = new Bitmap(this.ImagesDBT[i].Imagen);

                if (!this.ImagesDBT[i].Processed)
                {
                    for (int j = 0; j < textura.Width; j++)
                    {
                        for (int k = 0; k < textura.Height; k++)
                        {
                            // Alpha 255 and 254 both count as opaque; any other alpha marks the
                            // texture translucent and stops the scan, so one pixel at alpha 128
                            // sets Translucent and both loops break.
                            if (textura.GetPixel(j, k).A != 255)
                            {
                                if (textura.GetPixel(j, k).A != 254)
                                {
                                    this.ImagesDBT[i].Translucent = true;
                                    break;
                                }
                            }

                        }

                        // Carries the early stop out of the column loop as well.
                        if (this.ImagesDBT[i].Translucent)
                        {
                            break;
                        }

                    }
                }

                this.ImagesDBT[i].Processed = true;
                textura.Save(output_path + ".png", ImageFormat.Png);
                textura.Dispose();
            }

            CreateXPSTerrainASCII(Output_xps_3d, Modelilus_File_Name);
            
            progressBar2.Visible = false;
            MessageBox.Show("Model Conversion Completed", "Done!",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

        }






        //METHODS FOR XPS
        public void XPSBone(string line, StreamWriter NewModel, int ModelSelected)
        {
            // Writes one XPS bone block: name, parent index and position. A part without Bone data
            // still writes a placeholder named null at the origin with parent -1, so the bone
            // count stays ListaPartes3D.Count and later indices stay aligned.
            if (this.ListaPartes3D[ModelSelected].Bone != null)
            {
                string bodyPart = "";
                // PCKModel and BT1Model both take names from BT13DParts here.
                switch (typeModel)
                {
                    case "PCKModel":
                    case "BT1Model":
                        bodyPart = BT13DParts[ListaPartes3D[ModelSelected].BoneID];
                        break;
                    default:
                        bodyPart = Parte3D[ListaPartes3D[ModelSelected].BoneID];
                        break;
                }


                line = ListaPartes3D[ModelSelected].BoneID.ToString("000") + "_" +
                    bodyPart;
                NewModel.WriteLine(line);

                int parentID = -1;
                string nodeName = ListaPartes3D[ModelSelected].BoneID.ToString("000") + "_" + bodyPart;
                // Needs a tree node whose name is exactly this bone name, since the first match is
                // taken without a check.
                TreeNode miniBone = ListaIDs.Nodes.Find(nodeName, true)[0];
                if (miniBone.Parent != null)
                {
                    // The parent index is the parent node's Tag, which must be a boxed int for
                    // this cast; callers write bones in ListaPartes3D order, so a Tag holding the
                    // list index gives the parent's bone position.
                    parentID = (int)miniBone.Parent.Tag;
                }

                line = parentID + " # parent index";
                NewModel.WriteLine(line);



                float[] boneX = ListaPartes3D[ModelSelected].GetBoneX();
                float[] boneY = ListaPartes3D[ModelSelected].GetBoneY();
                float[] boneZ = ListaPartes3D[ModelSelected].GetBoneZ();

                // The head position is the first bone point, with Y and Z negated as in
                // ConvertBone2Obj.
                line = boneX[0].ToString("0.000000", CultureInfo.InvariantCulture) + " " +
                    (boneY[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (boneZ[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture);
                NewModel.WriteLine(line);
                return;
            }

            line = "null";
            NewModel.WriteLine(line);
            line = -1 + " # parent index";
            NewModel.WriteLine(line);

            line = 0.ToString("0.000000", CultureInfo.InvariantCulture) + " " +
                0.ToString("0.000000", CultureInfo.InvariantCulture) + " " + 0.ToString("0.000000", CultureInfo.InvariantCulture);
            NewModel.WriteLine(line);
        }
    }
}
