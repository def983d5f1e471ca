/*
 * Loads the binary file at OpenedTempFile into the form's model, skirt, face and map collections
 * and fills the editor's controls from its header. UpdateModelData picks header offsets by model
 * type, then slices the file into parts by each part's leading 4-byte length. It nests those parts
 * in the ID tree by their Union counts and attaches face meshes read from sibling .mdl files.
 * GetMapModelData and GetMDL3Data walk offset tables to build TerrainModel entries. FixBT1Water
 * rewrites the temp file with packed vertex records and then reopens it through OpenDBT; the
 * loaders clear the shared lists before refilling them.
 */
#region Using Directives
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;
using System.Security.Cryptography;

#endregion

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        #region Methods
        /// <summary>
        /// The switch chooses, per modelType, which header fields are shown, the part count
        /// (Models), where the first part starts (PartOffset) and where a skirt offset is read
        /// (ModelNameOffset). The part loop then walks the parts back to back, and later steps nest
        /// the tree, load the skirt and faces, and restore the selection. An unmatched modelType
        /// leaves Models and PartOffset at 0.
        /// </summary>
        private void UpdateModelData(string modelType, TreeNode SelectedModel)
        {
            ModelPartNodes.Clear();
            ListaPartes3D.RemoveRange(0, ListaPartes3D.Count);
            ListaFaces3D.RemoveRange(0, ListaFaces3D.Count);

            // Only the first skirt is removed; each call adds at most one skirt further down, so a
            // list holding at most one entry keeps matching the loaded model.
            if (ListaSkirts.Count > 0)
            { ListaSkirts.RemoveAt(0); }

            // BeginUpdate defers repainting of these five lists until the matching EndUpdate calls
            // near the end, so the two groups must stay paired.
            ListaIDs.BeginUpdate();
            ListaIndividuales.BeginUpdate();
            ListaFalda.BeginUpdate();
            ListaFaces.BeginUpdate();
            IDSombra3DBox.BeginUpdate();

            this.ListaIDs.Nodes.Clear();
            this.ListaIndividuales.Items.Clear();
            this.ListaFalda.Items.Clear();
            this.ListaFaces.Items.Clear();
            IDSombra3DBox.Items.Clear();

            int PartOffset = 0, Models = 0;
            int SkirtInt = 0;

            // Every control is re-enabled first because the previous model type may have disabled
            // some; each case below then disables what its format lacks.
            BrilloParte3DCheckBox.Enabled = true;
            AlphaTexID.Enabled = true;
            IDBox.Enabled = true;
            IDAnclajeBox.Enabled = true;
            BonesBox.Enabled = true;

            // Checkbox names are built from flag byte and bit: ByteCount 0, iCP 0 gives
            // "PMDL_Byte0" + "C" + "_1" = PMDL_Byte0C_1, and ByteCount 3, iCP 7 gives
            // PMDL_Byte0F_8, so the 32 boxes cover bytes 0x0C to 0x0F.
            for (int ByteCount = 0; ByteCount < 4; ByteCount++)
                for (int iCP = 0; iCP < 8; iCP++)
                    ((this.groupBox39.Controls)["PMDL_Byte0" + (12 + (ByteCount)).ToString("X") + "_" + (iCP + 1)] as CheckBox).Enabled = true;
            Camara1pmdl.Enabled = true;
            Camara2pmdl.Enabled = true;
            Camara3pmdl.Enabled = true;
            Camara4pmdl.Enabled = true;
            IDTexParpadeo.Enabled = true;
            SumatoriaTotalBox.Enabled = true;
            CantTexturasBox.Enabled = true;
            CantPaletasBox.Enabled = true;
            CantSombreadosBox.Enabled = true;
            SumatoriaBox.Enabled = true;
            CantBrillosBox.Enabled = true;
            FaldaOffsetText.Enabled = true;

            // The whole file is held in memory and indexed at fixed header offsets below; the
            // ExtraFace case replaces this array with a longer copy.
            byte[] Model = File.ReadAllBytes(OpenedTempFile);
            
            // 0x70 remains only where the case below does not set it, that is, for ExtraFace and
            // unmatched types.
            int ModelNameOffset = 0x70; 
            bool Uniq = false;
            bool[] int4 = new bool[8];
            // Holds part indices taken from a BT1 table; it is filled only in the BT1Model case
            // and checked against each ID in the part loop.
            List<int> UniqList = new List<int>();

            switch (modelType)
            {
                case "BT3Model":
                    // BT3 keeps its part count in byte 8 and its flags in bytes 12 to 15; parts
                    // start at the offset stored at 108, and the skirt offset sits at 112.
                    Models = Model[8];
                    BonesBox.Text = Models.ToString();
                    
                    for (int ByteCount = 0; ByteCount < 4; ByteCount++)
                    {
                        int4 = C.ByteToBoolArray(Model, 12 + ByteCount);
                        for (int iCP = 0; iCP < 8; iCP++)
                        { 
                            ((this.groupBox39.Controls)["PMDL_Byte0" + (12 + (ByteCount)).ToString("X") + "_" + (iCP + 1)] as CheckBox).Checked = int4[iCP]; 
                        }
                    }
                    // InvariantCulture makes the text use a dot decimal separator whatever the
                    // user's locale.
                    Camara1pmdl.Text = C.ByteToFloat(Model, 24).ToString(CultureInfo.InvariantCulture);
                    Camara2pmdl.Text = C.ByteToFloat(Model, 28).ToString(CultureInfo.InvariantCulture);
                    Camara3pmdl.Text = C.ByteToFloat(Model, 32).ToString(CultureInfo.InvariantCulture);
                    Camara4pmdl.Text = C.ByteToFloat(Model, 36).ToString(CultureInfo.InvariantCulture);
                    IDTexParpadeo.Text = Model[76].ToString();
                    SumatoriaTotalBox.Text = Model[77].ToString();
                    CantTexturasBox.Text = Model[79].ToString();
                    CantPaletasBox.Text = Model[80].ToString();
                    CantSombreadosBox.Text = Model[81].ToString();
                    // One "Shader n" entry is added per count in byte 81; a count of 0 leaves the
                    // list empty.
                    for (int iShades = 0; iShades < Model[81]; iShades++)
                        IDSombra3DBox.Items.Add("Shader " + (iShades + 1));                      
                    SumatoriaBox.Text = Model[82].ToString();
                    CantBrillosBox.Text = Model[83].ToString();
                    AlphaTexID.Text = Model[84].ToString();
                    ModelNameOffset = 112;
                    PartOffset = C.GetIntFrom4Bytes(108, Model);
                    break;
                // BT2 keeps its flags in bytes 0 to 3 but shows them in the same 0x0C to 0x0F
                // checkboxes, so the checkbox names stay fixed while the source byte moves.
                case "BT2Model":
                    Models = Model[32];
                    BonesBox.Text = Models.ToString();
                    for (int X = 0; X < 4; X++)
                    {
                        // X = 0 reads byte 0 into PMDL_Byte0C_1 through PMDL_Byte0C_8.
                        int4 = C.ByteToBoolArray(Model, 0 + X);
                        for (int iCP = 0; iCP < 8; iCP++)
                        {
                            ((this.groupBox39.Controls)["PMDL_Byte0" + (12 + (X)).ToString("X") + "_" + (iCP + 1)] as CheckBox).Checked = int4[iCP];
                        }
                    }
                    Camara1pmdl.Text = C.ByteToFloat(Model, 16).ToString(CultureInfo.InvariantCulture);
                    Camara2pmdl.Text = C.ByteToFloat(Model, 20).ToString(CultureInfo.InvariantCulture);
                    Camara3pmdl.Text = C.ByteToFloat(Model, 24).ToString(CultureInfo.InvariantCulture);
                    Camara4pmdl.Text = C.ByteToFloat(Model, 28).ToString(CultureInfo.InvariantCulture);
                    IDTexParpadeo.Text = Model[34].ToString();
                    SumatoriaTotalBox.Text = Model[35].ToString();
                    CantTexturasBox.Text = Model[37].ToString();
                    CantPaletasBox.Text = Model[38].ToString();
                    CantSombreadosBox.Text = Model[39].ToString();
                    for (int iShades = 0; iShades < Model[39]; iShades++)
                        IDSombra3DBox.Items.Add("Shader " + (iShades + 1));
                    SumatoriaBox.Text = Model[40].ToString();
                    CantBrillosBox.Text = Model[41].ToString();
                    AlphaTexID.Text = Model[44].ToString();
                    ModelNameOffset = 8;
                    PartOffset = C.GetIntFrom4Bytes(4, Model);
                    break;
                // BT1 stores no part count in its header: exactly 64 (0x40) parts are read, and
                // its camera, bone and alpha fields are disabled rather than filled.
                case "BT1Model":
                    Models = 0x40;
                    BrilloParte3DCheckBox.Enabled = false;
                    BonesBox.Enabled = false;
                    AlphaTexID.Enabled = false;
                    Camara1pmdl.Enabled = false;
                    Camara2pmdl.Enabled = false;
                    Camara3pmdl.Enabled = false;
                    Camara4pmdl.Enabled = false;
                    for (int X = 0; X < 4; X++)
                    {
                        int4 = C.ByteToBoolArray(Model, 0 + X);
                        for (int iCP = 0; iCP < 8; iCP++)
                        {
                            ((this.groupBox39.Controls)["PMDL_Byte0" + (12 + (X)).ToString("X") + "_" + (iCP + 1)] as CheckBox).Checked = int4[iCP];
                        }
                    }
                    IDTexParpadeo.Text = Model[16].ToString();
                    SumatoriaTotalBox.Text = Model[18].ToString();
                    CantTexturasBox.Text = Model[20].ToString();
                    CantPaletasBox.Text = Model[21].ToString();
                    CantSombreadosBox.Text = Model[22].ToString();
                    for (int iShades = 0; iShades < Model[22]; iShades++)
                        IDSombra3DBox.Items.Add("Shader " + (iShades + 1));
                    SumatoriaBox.Text = Model[23].ToString();
                    CantBrillosBox.Text = Model[24].ToString();
                    ModelNameOffset = 12;
                    PartOffset = C.GetIntFrom4Bytes(4, Model);
                    // The 4-byte value at offset 8 points to a table of 4-byte part indices whose
                    // length is byte 17; zero means no table, so every part's Uniq stays false.
                    // Example: pointer 0x200 with byte 17 = 2 reads indices at 0x200 and 0x204.
                    int _uniqlist = C.GetIntFrom4Bytes(8, Model);
                    if (_uniqlist != 0)
                    {
                        for (int iUniq = 0; iUniq < Model[17]; iUniq++)
                            UniqList.Add(C.GetIntFrom4Bytes(_uniqlist + (iUniq * 4), Model));
                    }
                    break;
                case "ExtraFace":
                    Models = 1;
                    AlphaTexID.Enabled = false;
                    IDBox.Enabled = false;
                    IDAnclajeBox.Enabled = false;
                    BonesBox.Enabled = false;
                    for (int X = 0; X < 4; X++)
                        for (int iCP = 0; iCP < 8; iCP++)
                            ((this.groupBox39.Controls)["PMDL_Byte0" + (12 + (X)).ToString("X") + "_" + (iCP + 1)] as CheckBox).Enabled = false;
                    Camara1pmdl.Enabled = false;
                    Camara2pmdl.Enabled = false;
                    Camara3pmdl.Enabled = false;
                    Camara4pmdl.Enabled = false;
                    IDTexParpadeo.Enabled = false;
                    SumatoriaTotalBox.Enabled = false;
                    CantTexturasBox.Enabled = false;
                    CantPaletasBox.Enabled = false;
                    CantSombreadosBox.Enabled = false;
                    for (int iShades = 0; iShades < 15; iShades++)
                        IDSombra3DBox.Items.Add("Shader " + (iShades + 1));
                    SumatoriaBox.Enabled = false;
                    CantBrillosBox.Enabled = false;
                    FaldaOffsetText.Enabled = false;

                    // 96 zero bytes are placed in front of the file content, the new total length
                    // goes into bytes 0 to 3, and byte 0x0A is set to 0x30. With PartOffset left
                    // at 0 and Models at 1, the part loop reads that length and takes the whole
                    // buffer as one part. It reads byte 10 as the ID, 0x30 = 48, so the node is
                    // named "048_" plus Parte3D[48], the same "048" name the face step searches
                    // for.
                    byte[] Header_Mdl = new byte[96 + Model.Length];
                    Array.Copy(Model, 0, Header_Mdl, 96, Model.Length);
                    Model = Header_Mdl;
                    byte[] lenth = C.IntToByteArray(Model.Length);
                    Model[0] = lenth[0];
                    Model[1] = lenth[1];
                    Model[2] = lenth[2];
                    Model[3] = lenth[3];
                    Model[0x0A] = 0x30;
                    break;
                case "PCKModel":
                    // The loop has an empty body and only counts 48-byte records from the offset
                    // at byte 4 up to the file end, counting a trailing partial record. Example:
                    // start 256 and length 400 visit 256, 304 and 352, giving Models = 3; a length
                    // of 410 would give 4.
                    for (int PckOffset = C.GetIntFrom4Bytes(4, Model); PckOffset < Model.Length; Models++, PckOffset += 48) ;

                    BrilloParte3DCheckBox.Enabled = false;
                    BonesBox.Enabled = false;
                    AlphaTexID.Enabled = false;
                    Camara1pmdl.Enabled = false;
                    Camara2pmdl.Enabled = false;
                    Camara3pmdl.Enabled = false;
                    Camara4pmdl.Enabled = false;
                    IDTexParpadeo.Enabled = false;
                    SumatoriaBox.Enabled = false;
                    SumatoriaTotalBox.Enabled = false;
                    CantTexturasBox.Enabled = false;
                    CantPaletasBox.Enabled = false;
                    CantSombreadosBox.Enabled = false;
                    IDSombra3DBox.Enabled = false;
                    CantBrillosBox.Enabled = false;

                    for (int ByteCount = 0; ByteCount < 4; ByteCount++)
                        for (int iCP = 0; iCP < 8; iCP++)
                            ((this.groupBox39.Controls)["PMDL_Byte0" + (12 + (ByteCount)).ToString("X") + "_" + (iCP + 1)] as CheckBox).Enabled = false;

                    ModelNameOffset = 12;
                    // PCK parts start at the offset stored in the first 4 bytes.
                    PartOffset = C.GetIntFrom4Bytes(0, Model);
                    break;
                default:
                    break;
            }

            // Records where the first part begins, before PartOffset is advanced through the
            // parts.
            this.ModelHeaderLength = PartOffset;
            // Each iteration reads one part: a 4-byte length at PartOffset, a byte at +4 passed as
            // BZ, and an ID. That many bytes, counted from PartOffset, are copied into
            // Model3DArray, and PartOffset then moves on by the length so the next part follows
            // directly. Example: parts of 0x80 and 0x40 bytes starting at 0x100 begin at 0x100 and
            // 0x180.
            for (int ID = 0; ID < Models; ID++)
            {
                try
                {
                    int lenght = C.GetIntFrom4Bytes(PartOffset + 0, Model);
                    if (lenght < 0) throw new Exception("Invalid Model Part Length");
                    byte BZ = Model[PartOffset + 4];
                    int IDInt = 0;
                    // PCK and BT1 parts use the loop index as their ID and take Uniq from
                    // UniqList, which stays empty for PCK. Other types read the ID from byte 10 of
                    // the part and Uniq from byte 12, where BitConverter.ToBoolean treats any
                    // nonzero byte as true.
                    if (modelType == "PCKModel" || modelType == "BT1Model")
                    {
                        IDInt = ID;
                        Uniq = false;
                        if (UniqList.Count > 0)
                        { for (int iU = 0; iU < UniqList.Count; iU++)
                            {
                                if (ID == UniqList[iU])
                                {
                                    Uniq = true;
                                    break;
                                }
                            }
                            
                        }
                    }
                    else
                    {
                        IDInt = Model[PartOffset + 10];
                        Uniq = BitConverter.ToBoolean(Model, (PartOffset + 12));
                    }

                    // A length past the end of the file makes Array.Copy throw an
                    // ArgumentException, which falls to the last catch. A length of 0 copies
                    // nothing and leaves PartOffset where it is.
                    byte[] Model3DArray = new byte[lenght];
                    Array.Copy(Model, PartOffset, Model3DArray, 0, Model3DArray.Length);
                    string nombre = "";
                    switch (modelType)
                    {
                        case "ExtraFace":
                            Model3D nuevaPieza = new Model3D(Model3DArray, OpenedTempFile);
                            ListaPartes3D.Add(nuevaPieza);
                            // Names are the ID padded to three digits plus the matching part-name
                            // entry: ID 5 gives "005_" + Parte3D[5]. BT1 and PCK index BT13DParts
                            // instead.
                            nombre = IDInt.ToString("000") + "_" + Parte3D[IDInt];
                            break;
                        case "BT2Model":
                        case "BT3Model": 
                            Model3D nuevaPieza2 = new Model3D(modelType, Model3DArray, IDInt, BZ, Uniq);
                            ListaPartes3D.Add(nuevaPieza2);
                            nombre = IDInt.ToString("000") + "_" + Parte3D[IDInt];
                            break;
                        case "BT1Model":
                            Model3D nuevaPieza3 = new Model3D(modelType, Model3DArray, IDInt, BZ, Uniq);
                            ListaPartes3D.Add(nuevaPieza3);
                            nombre = IDInt.ToString("000") + "_" + BT13DParts[IDInt];
                            break;
                        case "PCKModel":
                            Model3D nuevaPieza4 = new Model3D(modelType, Model3DArray, IDInt, BZ, Uniq);
                            ListaPartes3D.Add(nuevaPieza4);
                            nombre = IDInt.ToString("000") + "_" + BT13DParts[IDInt];
                            break;
                    }
                    TreeNode Nuevo = new TreeNode();
                    Nuevo.Name = nombre;
                    Nuevo.Text = nombre;
                    // Tag holds the loop index, not IDInt; the face step converts it back to pick
                    // the part.
                    Nuevo.Tag = ID;
                    ModelPartNodes.Add(Nuevo);
                    PartOffset += lenght;
                }
                catch (Exception ex) when (ex.Message == "Invalid Model Part Length")
                {
                    // Parts after a bad length cannot be located, so the loop stops here and keeps
                    // the parts read so far.
                    MessageBox.Show("The Model Part: " + ID + " has a wrong size." +
                        "\nPlease rebuild your mdl file.", "Wrong Data Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
                catch (Exception ex) when (ex.Message == "Invalid Mesh")
                {
                    // The filter matches on the exact message text, so this branch runs only when
                    // a call inside the try throws with exactly "Invalid Mesh".
                    MessageBox.Show("A Mesh in the Model Part: " + ID + " has wrong size." +
                        "\nPlease rebuild your mdl file.", "Wrong Data Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
                catch (Exception)
                {
                    // Any other failure shows this message and the loop goes on to the next ID
                    // without advancing PartOffset and without adding a node, so ModelPartNodes
                    // can end up shorter than Models.
                    MessageBox.Show("The Model doesn't have the right" +
                        "\namount of Bones", "Corrupted Model", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            // The checkbox was just set from the header flags, so bit 2 of byte 0x0C marks a model
            // with a skirt block whose offset is stored at ModelNameOffset. PCK and ExtraFace
            // files set no flags, so the checkbox still holds the previous model's.
            if (modelType != "PCKModel" && modelType != "ExtraFace" && PMDL_Byte0C_2.Checked)
            {
                // SkirtInt is an absolute file offset. The skirt block runs from there to the end
                // of the file, and its mesh count and sum are read 8 and 12 bytes into it. Adding
                // another skirt is disabled while one is loaded.
                SkirtInt = C.GetIntFrom4Bytes(ModelNameOffset, Model);
                FaldaOffsetText.Text = SkirtInt.ToString();
                AñadirFaldaBtn.Enabled = false;
                byte[] Skirt = new byte[Model.Length - SkirtInt];
                for (int temp2 = 0; temp2 < Skirt.Length; temp2++)
                    Skirt[temp2] = Model[SkirtInt + temp2];
                int SkirtCount = C.GetIntFrom4Bytes(SkirtInt + 0x8, Model);
                int SkirtSum = C.GetIntFrom4Bytes(SkirtInt + 0xC, Model);
                Falda nueva = new Falda(Skirt, SkirtInt, SkirtCount, SkirtSum);
                ListaSkirts.Add(nueva);
                for (int temp2 = 0; temp2 < nueva.Meshes; temp2++)
                {
                    // One entry per skirt mesh, numbered from 1.
                    ListaFalda.Items.Add((temp2 + 1) + ". SKIRT ID " + (temp2 + 1));
                }
            }
            else
            {
                AñadirFaldaBtn.Enabled = true;
            }
            // AllNodes keeps the flat order and the same node objects. The nesting below adds
            // cloned children to some of those objects, and the fallback listing relies on those
            // children.
            AllNodes = new List<TreeNode>(ModelPartNodes);
            if (modelType != "ExtraFace")
            {
                // A part's Union folds it under the parts before it; contar indexes the shrinking
                // ModelPartNodes and steps back after each fold. Example: nodes A, B, C, D with
                // C's Union = 2. C is cloned into B and removed, then B, now holding C, is cloned
                // into A and removed, leaving A(B(C)), D, and contar then points at D. A fold at
                // contar 0 is skipped because no node precedes it.
                int contar = 0;
                for (int i3d = 0; i3d < ListaPartes3D.Count; i3d++)
                {
                    int union = ListaPartes3D[i3d].Union;
                    if (union != 0)
                    {
                        for (int parts = 0; parts < union; parts++)
                        {
                            if (contar != 0)
                            {
                                TreeNode _copia = (TreeNode)ModelPartNodes[contar].Clone();
                                ModelPartNodes[contar - 1].Nodes.Add(_copia);
                                ModelPartNodes.RemoveAt(contar--);
                            }
                        }
                    }
                    contar++;
                }
            }
            // If the first node has gathered children, it alone is added and carries the nested
            // tree. Otherwise each later AllNodes entry becomes a root, and for a node with
            // children the loop skips as many entries as it has descendants, since they already
            // appear under it. Example: if B holds one child, B is added and C is skipped.
            this.ListaIDs.Nodes.Add(ModelPartNodes[0]);
            if (ListaIDs.Nodes[0].GetNodeCount(false) < 1)
            {
                for (int i = 1; i < AllNodes.Count; i++)
                {
                    if (AllNodes[i].GetNodeCount(false) == 0)
                    {
                        this.ListaIDs.Nodes.Add(AllNodes[i]);
                    }
                    else
                    {
                        this.ListaIDs.Nodes.Add(AllNodes[i]);
                        i += AllNodes[i].GetNodeCount(true);
                    }
                }
            }
            ListaIDs.ExpandAll();

            if (modelType != "ExtraFace")
            {
                // Faces come from other .mdl files in the folder of OpenedFile, not the temp file,
                // whose name without extension contains "face".
                string[] arraymodels = Directory.GetFiles(Path.GetDirectoryName(OpenedFile), "*.mdl");
                int Faces = 0;

                byte[] HeadHeader = new byte[96];
                int SearchID = 0;
                // The head part is the first node whose name contains "048"; setting i to Count
                // ends the search. Its Tag picks the part, and with no match part 0 is used.
                for (int i = 0; i < AllNodes.Count; i++)
                {
                    TreeNode SearchHeadID = AllNodes[i];
                    if (SearchHeadID.Name.Contains("048"))
                    { SearchID = Convert.ToInt32(SearchHeadID.Tag.ToString()); i = AllNodes.Count; }
                }

                // Only a part of at least 96 bytes can supply the header; otherwise no faces are
                // loaded.
                if (ListaPartes3D[SearchID].ModelArray.Length >= 96)
                {
                    for (int j = 0; j < 96; j++)                        
                        HeadHeader[j] = ListaPartes3D[SearchID].ModelArray[j];
                    for (int test = 0; test < arraymodels.Length; test++)
                    {
                        if (Path.GetFileNameWithoutExtension(arraymodels[test]).Contains("face"))
                        {
                            Faces++;
                            byte[] FaceBytes = File.ReadAllBytes(arraymodels[test]);
                            // Each face file gets the head part's first 96 bytes in front and its
                            // new total length in bytes 0 to 3, the layout the ExtraFace case
                            // builds. Example: a 500-byte face file becomes 596 bytes with 596
                            // written as its length.
                            byte[] arraytostore = new byte[96 + FaceBytes.Length];
                            for (int j = 0; j < 96; j++)
                                arraytostore[j] = HeadHeader[j];
                            for (int j = 96; j < arraytostore.Length; j++)
                                arraytostore[j] = FaceBytes[j - 96];
                            byte[] lenth = C.IntToByteArray(arraytostore.Length);
                            arraytostore[0] = lenth[0];
                            arraytostore[1] = lenth[1];
                            arraytostore[2] = lenth[2];
                            arraytostore[3] = lenth[3];
                            Model3D facemodel = new Model3D(arraytostore, arraymodels[test]);
                            ListaFaces3D.Add(facemodel);
                            ListaFaces.Items.Add(Faces + "._FACE" + Faces);
                        }
                    }
                }
            }
            
            // Closes the BeginUpdate calls above; a list left without its EndUpdate would not
            // repaint.
            ListaIDs.EndUpdate();
            ListaIndividuales.EndUpdate();
            ListaFalda.EndUpdate();
            ListaFaces.EndUpdate();
            IDSombra3DBox.EndUpdate();

            // ModelSelectedIndex is compared by reference with the first root. On a match
            // SeleccionarID is called directly instead of changing the selection.
            if (ListaIDs.SelectedNode != null && ModelSelectedIndex == ListaIDs.Nodes[0])
            {
                SeleccionarID(null, null);
                return;
            }
            else if (ModelSelectedIndex == null)
            {
                // With no earlier node, the first root is selected.
                ListaIDs.SelectedNode = ListaIDs.Nodes[0];
                return;
            }

            // Otherwise the earlier node is looked up by Name anywhere in the rebuilt tree,
            // falling back to the first root when no node carries that name.
            if (!ListaIDs.Nodes.Find(ModelSelectedIndex.Name, true).Any())
                ListaIDs.SelectedNode = ListaIDs.Nodes[0];
            else
                ListaIDs.SelectedNode = ListaIDs.Nodes.Find(ModelSelectedIndex.Name, true)[0];
        }
        /// <summary>
        /// Reads a map file's offset table into Terrain_Index and builds one TerrainModel per block
        /// found through a three-level mesh table. The whole file is then wrapped in a single
        /// TerrainCollision.
        /// </summary>
        private void GetMapModelData()
        {
            Map3DCol.Clear();
            Map3DModel.Clear();
            ChuchoMap = false;
            byte[] Map_col = File.ReadAllBytes(OpenedTempFile);
            int mapbytes = 0;
            byte maptype = Map_col[0];
            // Map types 9 and 16 shift the header: fields 0 to 5 are read 8 bytes earlier, field 6
            // at 64 stays put, and fields 7 to 9 are read 4 bytes later. Example: for type 9,
            // Terrain_Index[0] comes from offset 12 and Terrain_Index[7] from 76.
            if (maptype == 9 || maptype == 16)
                mapbytes = 8;
            // Stored offsets count 4-byte units and are multiplied by 4 into byte offsets, so a
            // stored 0x40 becomes 0x100.
            Terrain_Index[0] = C.GetIntFrom4Bytes(20 - mapbytes, Map_col) * 4;
            Terrain_Index[1] = C.GetIntFrom4Bytes(28 - mapbytes, Map_col) * 4;
            Terrain_Index[2] = C.GetIntFrom4Bytes(36 - mapbytes, Map_col) * 4;
            Terrain_Index[3] = C.GetIntFrom4Bytes(44 - mapbytes, Map_col) * 4;
            Terrain_Index[4] = C.GetIntFrom4Bytes(52 - mapbytes, Map_col) * 4;
            Terrain_Index[5] = C.GetIntFrom4Bytes(60 - mapbytes, Map_col) * 4;
            Terrain_Index[6] = C.GetIntFrom4Bytes(64, Map_col) * 4;
            Terrain_Index[7] = C.GetIntFrom4Bytes(72 + (mapbytes / 2), Map_col) * 4;
            Terrain_Index[8] = C.GetIntFrom4Bytes(80 + (mapbytes / 2), Map_col) * 4;
            Terrain_Index[9] = C.GetIntFrom4Bytes(84 + (mapbytes / 2), Map_col) * 4;
            // ChuchoMap was reset above and turns true only when offset 9 lies past offset 5.
            if (Terrain_Index[9] > Terrain_Index[5])
                ChuchoMap = true;

            // The mesh count is scaled by 4 as well, so a stored 3 gives 12 entries of 8 bytes at
            // Terrain_Index[1]. Each entry holds a 2-byte sub-mesh count at +2 and a 4-unit offset
            // at +4.
            int Meshes = C.GetIntFrom4Bytes(24 - mapbytes, Map_col) * 4;
            for (int i = 0; i < Meshes; i++)
            {
                int MapCol = C.TwoByteArrayToInt(Terrain_Index[1] + i * 8 + 2, Map_col);
                int MapColIndex = C.GetIntFrom4Bytes(Terrain_Index[1] + i * 8 + 4, Map_col) * 4;
                for (int SubMeshes = 0; SubMeshes < MapCol; SubMeshes++)
                {
                    // Sub-mesh entries are 16 bytes: texture at +0, block count at +2 and block
                    // table offset at +4.
                    int submesh = C.TwoByteArrayToInt(MapColIndex + SubMeshes * 16 + 2, Map_col);
                    int SubMeshIndex = C.GetIntFrom4Bytes(MapColIndex + SubMeshes * 16 + 4, Map_col) * 4;
                    int tex = C.TwoByteArrayToInt(MapColIndex + SubMeshes * 16, Map_col);
                    for (int submesh2 = 0; submesh2 < submesh; submesh2++)
                    {
                        // Block entries are 16 bytes: a value at +0 passed as nhg, the data offset
                        // at +8 and a second offset at +0xC, both in 4-byte units. A nonzero
                        // second offset sets the TerrainModel flag.
                        int nhg = C.TwoByteArrayToInt(SubMeshIndex + submesh2 * 16, Map_col);
                        int lenght = C.GetIntFrom4Bytes(SubMeshIndex + submesh2 * 16 + 0x08, Map_col) * 4;
                        int lenght2 = C.GetIntFrom4Bytes(SubMeshIndex + submesh2 * 16 + 0x0C, Map_col) * 4;
                        // A block's size is its leading 2-byte count, cut to 16 bits, times 16
                        // plus a 0x20 header: a count of 3 gives 3 * 16 + 32 = 80 bytes, copied
                        // from the block offset.
                        int nnl = (ushort)C.TwoByteArrayToInt(lenght, Map_col) * 16 + 0x20;
                        byte[] terrainsh = new byte[nnl];
                        Array.Copy(Map_col, lenght, terrainsh, 0, nnl);
                        TerrainModel nuevaPieza5 = new TerrainModel(terrainsh, nnl, nhg, false, lenght, lenght + nnl, (lenght2 != 0) ? true : false, tex);
                        Map3DModel.Add(nuevaPieza5);
                    }
                }
            }
            TerrainCollision nuevaPieza = new TerrainCollision(Map_col, mapbytes);
            Map3DCol.Add(nuevaPieza);
        }
        /// <summary>
        /// Reads a file with a 0x40-byte header whose stored offsets are relative to the header's
        /// end. The mesh count sits at 0x58 and the mesh table offset at 0x5C. Each 0x60-byte entry
        /// holds a material at +0, a vertex count at +4 and a data offset at +8. Vertices are 144
        /// contiguous bytes, the layout FixBT1Water writes, so 10 vertices take 1440 bytes.
        /// </summary>
        private void GetMDL3Data()
        {
            Map3DCol.Clear();
            Map3DModel.Clear();
            
            byte[] Map_col = File.ReadAllBytes(OpenedTempFile);
            
            int defsize = 0x40;
            int meshcount = C.GetIntFrom4Bytes(defsize + 0x18, Map_col);
            int meshpoint = C.GetIntFrom4Bytes(defsize + 0x1C, Map_col);
            // Adding defsize turns stored offsets into file positions: a meshpoint of 0x20 gives
            // 0x60.
            int off = defsize + meshpoint;
            
            for (int i = 0; i < meshcount; i++)
            {
                int subsize = C.GetIntFrom4Bytes(off + 4, Map_col);
                int subpoint = C.GetIntFrom4Bytes(off + 8, Map_col) + defsize;
                int mat = C.GetIntFrom4Bytes(off, Map_col);
                byte[] nnl = new byte[subsize * 144];
                for (int i2 = 0; i2 < nnl.Length; i2++)
                {
                    nnl[i2] = Map_col[subpoint + i2];
                }
                TerrainModel nuevaPieza5 = new TerrainModel(nnl, subsize, subpoint, i, mat);
                Map3DModel.Add(nuevaPieza5);
                off += 0x60;
            }
        }
        /// <summary>
        /// Event handler that rewrites the temp file with each vertex packed into 144 bytes and
        /// patches the data offset of each following mesh entry. It then reloads through OpenDBT,
        /// so the views read the new layout.
        /// </summary>
        private void FixBT1Water(object sender, EventArgs e)
        {
            int defsize = 0x40;
            int ModelCount = 0;
            int meshpoint = 0;
            int Startingoffset = 0;
            byte[] bytearray = null;

            using (FileStream fs = new FileStream(OpenedTempFile, FileMode.OpenOrCreate))
            {
                BinaryReader reader = new BinaryReader(fs);
                BinaryWriter sw = new BinaryWriter(fs);
                // The first pass only reads: the mesh count at 0x58, the table offset, and the
                // first mesh's data start, which marks where the unchanged header ends.
                fs.Seek(defsize + 24, SeekOrigin.Begin);
                ModelCount = reader.ReadInt32();
                meshpoint = reader.ReadInt32() + defsize;
                fs.Seek(meshpoint + 8, SeekOrigin.Begin);
                Startingoffset = reader.ReadInt32() + defsize;
                // Older maps keep each vertex as three 48-byte chunks spaced 64 bytes apart (192
                // bytes); they are packed to 144 bytes, so the file shrinks by 48 bytes per vertex,
                // summed over all mesh entries.
                int VertexCount = 0;
                for (int i = 0; i < ModelCount; i++)
                {
                    fs.Seek(meshpoint + i * 0x60 + 4, SeekOrigin.Begin);
                    VertexCount += reader.ReadInt32();
                }
                // Example: 1000 vertices in a 200000-byte file give a 152000-byte output.
                bytearray = new byte[fs.Length - (48 * VertexCount)];
                // The stream must be released before File.ReadAllBytes below reopens the file;
                // leaving the using block does this.
                reader.Dispose(); sw.Dispose();
            }

            byte[] file = File.ReadAllBytes(OpenedTempFile);
            // Everything before the first mesh's data, including the mesh table, is copied
            // unchanged; entry offsets are then patched in the copy.
            Array.Copy(file, bytearray, Startingoffset);
            int off = Startingoffset;

            // Meshes are packed back to back from off, while their source positions (modeo) are
            // still read from the original array. Example: 5 vertices with off at 0x1000 take 720
            // bytes, so off becomes 0x12D0.
            for (int i = 0; i < ModelCount; i++)
            {
                int modec = C.GetIntFrom4Bytes(meshpoint + i * 0x60 + 4, file);
                int modeo = C.GetIntFrom4Bytes(meshpoint + i * 0x60 + 8, file) + defsize;

                for (int i2 = 0; i2 < modec; i2++)
                {
                    // Chunks at 0, 64 and 128 of each 192-byte source record land at 0, 48 and 96
                    // of its 144-byte slot.
                    Array.Copy(file, modeo + 192 * i2, bytearray, off + 144 * i2, 48);
                    Array.Copy(file, modeo + 64 + 192 * i2, bytearray, off + 48 + 144 * i2, 48);
                    Array.Copy(file, modeo + 128 + 192 * i2, bytearray, off + 48 + 48 + 144 * i2, 48);
                }
                off += modec * 144;
                // Offset 0x68 from entry i is offset 8 of entry i + 1 (0x60 + 8), its data offset
                // field. The value is stored relative to defsize, so off 0x12D0 is written as
                // 0x1290. The last mesh has no following entry, so nothing is written for it.
                if (ModelCount - i != 1)
                {
                    Array.Copy(C.IntToByteArray(off - defsize), 0, bytearray, meshpoint + i * 0x60 + 0x68, 4);
                }
            }
            // Overwrites the temp file; OpenDBT(typeModel) then reloads it in the current model
            // type.
            File.WriteAllBytes(OpenedTempFile, bytearray);
            OpenDBT(typeModel);
        }
        #endregion
    }
}
