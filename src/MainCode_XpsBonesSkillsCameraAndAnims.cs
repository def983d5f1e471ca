/*
 * Moves binary record data between the editor's controls and the working file OpenedTempFile, or a
 * file the user picks. XPSImportBoneData matches each bone row of parsed XPS data to a node row by
 * a built name. It rewrites the part's bone block from the node's values and writes that block
 * back into the file at an offset found by GetModelStartIndex. The skill, ki blast and camera
 * handlers read fixed-size records and fill the form through shared Get/Set...Values methods, so
 * reading the open file and importing from another file show data the same way. The animation
 * handlers show bone and event data taken only from the first entry of AnimList.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Xml.Linq;
using System.Linq;
using System.Globalization;

namespace Packing_Tool
{
    using static Math;

    public partial class MainCode : Form
    {
        //--------------------------------------------------------------------------------/
        //----------------------Importado de información del XPS------------------------/
        public void XPSImportBoneData(List<object[]> XPSData)
        {
            // XPSData[0] holds one row per bone as [name string, float[] position]. XPSData[1]
            // holds one row per node, read here at slots 0 (int index), 2 (name), 5 (count) and
            // 6–8 (float arrays). The third count is computed but not read in this method.
            int BoneCountInList = ((object[])XPSData[0]).Length,
                NodeCountInList = ((object[])XPSData[1]).Length,
                WeightIDCount = ((object[])XPSData[2]).Length;
            progressBar1.Minimum = 0;
            // Value is set to c at the start of each pass, so the bar stops at count - 1 and is
            // left visible when the loop ends.
            progressBar1.Maximum = BoneCountInList;
            progressBar1.Value = 0;
            progressBar1.Visible = true;

            for (int c = 0; c < BoneCountInList; c++)
            {
                progressBar1.Value = c;
                string currentBone = (string)((object[])((object[])XPSData[0])[c])[0];
                // Find with searchAllChildren true looks through the whole tree; the first match's
                // Tag is cast to the part index. If no node has that key the empty result makes
                // [0] throw.
                int NumberOfModel = (int)ListaIDs.Nodes.Find(currentBone, true)[0].Tag;
                // The part's bone array is edited in place below and then handed back through
                // SetBone.
                byte[] newBone = ListaPartes3D[NumberOfModel].Bone;
                // Stays -1 when no node name matches; the rewrite is then skipped but the write to
                // the file still runs.
                int n = -1;
                for (int nc = 0; nc < NodeCountInList; nc++)
                {
                    // Node names are the three-digit zero-padded index plus "_" plus the node
                    // name, so index 7 and name "Head" give "007_Head", the same shape as the bone
                    // key.
                    string NodeName = ((int)((object[])((object[])XPSData[1])[nc])[0]).ToString("000") + "_" + (string)((object[])((object[])XPSData[1])[nc])[2];
                    if (currentBone == NodeName)
                    {
                        n = nc;
                        break;
                    }
                }
                if (n != -1)
                {
                    //Valores del XPS
                    object[] NodeData = (object[])((object[])XPSData[1])[n];
                    int boneIDCount = (int)NodeData[5];
                    // Element k of the three arrays forms one triplet. The first array's value is
                    // stored as is and the other two are negated, giving an axis layout at offsets
                    // 0x00, 0x04, 0x08.
                    float[] objPos = (float[])((object[])((object[])XPSData[0])[c])[1],
                            firstTranslateBone = (float[])NodeData[6],
                            firstScaleBone = (float[])NodeData[7],
                            firstRotationBone = (float[])NodeData[8];
                    // With more than one bone ID the second block at 0x10 and the centre at 0x20
                    // use element [1]; otherwise element [0] is written to both blocks.
                    if (boneIDCount > 1)
                    {
                        //Primera bonematrix
                        Array.Copy(C.StringFloatToByte(firstTranslateBone[0].ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x00, 4);
                        Array.Copy(C.StringFloatToByte((firstScaleBone[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x04, 4);
                        Array.Copy(C.StringFloatToByte((firstRotationBone[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x08, 4);
                        //Segunda bonematrix
                        //0x10
                        Array.Copy(C.StringFloatToByte(firstTranslateBone[1].ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x10, 4);
                        Array.Copy(C.StringFloatToByte((firstScaleBone[1] * -1).ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x14, 4);
                        Array.Copy(C.StringFloatToByte((firstRotationBone[1] * -1).ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x18, 4);
                        //Objmatrix
                        float xCenter = (objPos[0] - firstTranslateBone[1]),
                              yCenter = (objPos[1] - firstScaleBone[1]) * -1,
                              zCenter = (objPos[2] - firstRotationBone[1]) * -1;
                        //0x20
                        Array.Copy(C.StringFloatToByte(xCenter.ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x20, 4);
                        Array.Copy(C.StringFloatToByte(yCenter.ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x24, 4);
                        Array.Copy(C.StringFloatToByte(zCenter.ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x28, 4);
                    }
                    else
                    {
                        //Primera bonematrix
                        Array.Copy(C.StringFloatToByte(firstTranslateBone[0].ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x00, 4);
                        Array.Copy(C.StringFloatToByte((firstScaleBone[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x04, 4);
                        Array.Copy(C.StringFloatToByte((firstRotationBone[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x08, 4);
                        //Segunda bonematrix
                        //0x10
                        Array.Copy(C.StringFloatToByte(firstTranslateBone[0].ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x10, 4);
                        Array.Copy(C.StringFloatToByte((firstScaleBone[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x14, 4);
                        Array.Copy(C.StringFloatToByte((firstRotationBone[0] * -1).ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x18, 4);
                        //Objmatrix
                        float xCenter = (objPos[0] - firstTranslateBone[0]),
                              yCenter = (objPos[1] - firstScaleBone[0]) * -1,
                              zCenter = (objPos[2] - firstRotationBone[0]) * -1;
                        //0x20
                        Array.Copy(C.StringFloatToByte(xCenter.ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x20, 4);
                        Array.Copy(C.StringFloatToByte(yCenter.ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x24, 4);
                        Array.Copy(C.StringFloatToByte(zCenter.ToString("0.000000", CultureInfo.InvariantCulture)), 0, newBone, 0x28, 4);
                    }
                    ListaPartes3D[NumberOfModel].SetBone(newBone);
                }
                // Bone bytes sit 0x10 past the start of the part's model data in the file.
                int boneDataStartIndex = GetModelStartIndex(NumberOfModel) + 0x10;
                // This runs whether or not a node matched, so an unmatched bone writes back its
                // existing bytes unchanged.
                F.UpdateBytesInFile(OpenedTempFile, newBone, boneDataStartIndex);
            }
        }
        //----------------------------------------------------------------------------------------------/
        public void CleanMeshes(List<object[]> MeshList)
        {
            // Each entry is [model index, list of grid indices] and is removed through
            // EliminarIndividual in list order.
            for (int o = 0; o < MeshList.Count; o++)
            {
                object[] MeshData = MeshList[o];
                int mdl = (int)MeshData[0];
                List<int> grids = (List<int>)MeshData[1];
                EliminarIndividual(mdl, grids);
            }
        }

        //-----------------------------------------------//
        public int GetModelStartIndex(int _part)
        {
            // A part starts after the header plus the ModelArray lengths of every earlier part.
            // For example, header 0x40 and earlier parts of 0x100 and 0x80 bytes put part 2 at
            // 0x1C0; part 0 starts right after the header.
            int StartPointer = ModelHeaderLength;
            for (int f = 0; f < _part; f++)
            {
                StartPointer += (ListaPartes3D[f].ModelArray).Length;
            }
            return StartPointer;
        }

        //SKILLS
        //BLAST   //1
        public void SetBlast1Index(object sender, EventArgs e)
        {
            const bool cond = true;
            byte[] blastfile = new byte[0x100];
            // The three offsets shift single-byte, two-byte and four-byte fields. Skill 2's values
            // sit 1, 2 and 4 bytes after skill 1's, so one method reads either slot.
            int plusByte = 0, plusShort = 0, plusBlock = 0;
            var snd = sender as Control;
            string name = "";
            if (snd != null)
            {
                name = snd.Name;
            }
            // A sender that is not a Control, or has any other name, falls through to default and
            // is treated as skill 1.
            switch (name)
            {
                case "Skill1Btn":
                    // When the button is not checked the handler returns before reading, so only
                    // the button that is now checked reloads the fields.
                    if (Skill1Btn.Checked == cond)
                    {
                        // The whole working file is read, replacing the initial buffer.
                        blastfile = File.ReadAllBytes(OpenedTempFile);
                        plusByte = 0x00; plusShort = 0x00; plusBlock = 0x00;
                    }
                    else
                    {
                        return;
                    }
                    break;
                case "Skill2Btn":
                    if (Skill2Btn.Checked == cond)
                    {
                        blastfile = File.ReadAllBytes(OpenedTempFile);
                        plusByte = 0x01; plusShort = 0x02; plusBlock = 0x04;
                    }
                    else
                    {
                        return;
                    }
                    break;
                default:
                    if (Skill1Btn.Checked == cond)
                    {
                        blastfile = File.ReadAllBytes(OpenedTempFile);
                        plusByte = 0x00; plusShort = 0x00; plusBlock = 0x00;
                    }
                    else
                    {
                        return;
                    }
                    break;
            }
            GetBlast1Values(blastfile, plusByte, plusShort, plusBlock);
        }

        public void GetBlast1Values(byte[] GetValuesFile, int plusByte, int plusShort, int plusBlock)
        {
            // Overwritten by every call to C.ByteToBoolArray below, so the initial array is never
            // read.
            bool[] OperandArray = new bool[8];

            byte[] bytes1_2 = new byte[4];
            bytes1_2[0] = GetValuesFile[0x00 + plusBlock];
            bytes1_2[1] = GetValuesFile[0x01 + plusBlock];
            bytes1_2[2] = GetValuesFile[0x02 + plusBlock];
            bytes1_2[3] = GetValuesFile[0x03 + plusBlock];
            // The four flag bytes go through C.processArray before being split into bits. Byte i
            // feeds checkboxes Blast1_Byte0{i}_1 to _8.
            bytes1_2 = C.processArray(bytes1_2);
            for (int i = 0; i < 4; i++)
            {
                OperandArray = C.ByteToBoolArray(bytes1_2, i);
                for (int j = 0; j < 8; j++)
                {
                    (groupBox23.Controls["Blast1_Byte0" + i.ToString() + "_" + (j + 1).ToString()] as CheckBox).Checked = OperandArray[j];
                }
            }
            bytes1_2[0] = GetValuesFile[0x08 + plusBlock];
            bytes1_2[1] = GetValuesFile[0x09 + plusBlock];
            bytes1_2[2] = GetValuesFile[0x0A + plusBlock];
            bytes1_2[3] = GetValuesFile[0x0B + plusBlock];
            // The second flag group at 0x08 goes through the same processing as the first.
            bytes1_2 = C.processArray(bytes1_2);
            char[] alphaList = { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H' };

            for (int i = 0; i < 4; i++)
            {
                OperandArray = C.ByteToBoolArray(bytes1_2, i);
                for (int j = 0; j < 8; j++)
                {
                    (groupBox23.Controls["Blast1_Byte0" + (i + 0x08).ToString("X") + "_" + alphaList[j].ToString()] as CheckBox).Checked = OperandArray[j];
                }
            }


            // Two-byte fields move by plusShort, floats and four-byte integers by plusBlock, and
            // single bytes by plusByte.
            Blast1_Byte10.Text = C.TwoByteArrayToInt(0x10 + plusShort, GetValuesFile).ToString();//10
            Blast1_Byte14.Text = C.TwoByteArrayToInt(0x14 + plusShort, GetValuesFile).ToString();//14
            Blast1_Byte18.Text = C.ByteToFloat(GetValuesFile, 0x18 + plusBlock).ToString(CultureInfo.InvariantCulture);//18
            Blast1_Byte20.Text = C.ByteToFloat(GetValuesFile, 0x20 + plusBlock).ToString(CultureInfo.InvariantCulture);//20
            Blast1_Byte28.Text = C.ByteToFloat(GetValuesFile, 0x28 + plusBlock).ToString(CultureInfo.InvariantCulture);//28
            Blast1_Byte30.Text = C.ByteToFloat(GetValuesFile, 0x30 + plusBlock).ToString(CultureInfo.InvariantCulture);//30
            Blast1_Byte38.Text = GetValuesFile[0x38 + plusByte].ToString(CultureInfo.InvariantCulture);//38
            int tmp = GetValuesFile[0x3A + plusByte];
            // Raised to at least 1 because these three values are multiplied into the divisor at
            // the end.
            if (tmp < 1) { tmp = 1; }
            Blast1_Byte3A.Value = tmp;
            tmp = GetValuesFile[0x3C + plusByte];
            if (tmp < 1) { tmp = 1; }
            Blast1_Byte3C.Value = tmp;
            // The byte at 0x40 is shown one higher than stored, so a stored 0 appears as 1.
            tmp = GetValuesFile[0x40 + plusByte] + 1;
            if (tmp < 1) { tmp = 1; }
            Blast1_Byte40.Value = tmp;
            Blast1_Byte3E.Text = GetValuesFile[0x3E + plusByte].ToString(CultureInfo.InvariantCulture);//3E
            Blast1_Byte42.Text = GetValuesFile[0x42 + plusByte].ToString(CultureInfo.InvariantCulture);//42
            Blast1_Byte44.Text = GetValuesFile[0x44 + plusByte].ToString(CultureInfo.InvariantCulture);//44
            Blast1_Byte46.Text = GetValuesFile[0x46 + plusByte].ToString(CultureInfo.InvariantCulture);//46
            Blast1_Byte48.Text = GetValuesFile[0x48 + plusByte].ToString(CultureInfo.InvariantCulture);//48
            Blast1_Byte4A.Text = GetValuesFile[0x4A + plusByte].ToString(CultureInfo.InvariantCulture);//4A
            Blast1_Byte4C.Text = GetValuesFile[0x4C + plusByte].ToString(CultureInfo.InvariantCulture);//4C
            Blast1_Byte4E.Text = GetValuesFile[0x4E + plusByte].ToString(CultureInfo.InvariantCulture);//4E
            Blast1_Byte50.Text = GetValuesFile[0x50 + plusByte].ToString(CultureInfo.InvariantCulture);//50
            Blast1_Byte52.Text = GetValuesFile[0x52 + plusByte].ToString(CultureInfo.InvariantCulture);//52
            Blast1_Byte54.Text = GetValuesFile[0x54 + plusByte].ToString(CultureInfo.InvariantCulture);//54
            Blast1_Byte56.Text = GetValuesFile[0x56 + plusByte].ToString(CultureInfo.InvariantCulture);//56
            Blast1_Byte58.Text = GetValuesFile[0x58 + plusByte].ToString(CultureInfo.InvariantCulture);//58
            Blast1_Byte5A.Text = GetValuesFile[0x5A + plusByte].ToString(CultureInfo.InvariantCulture);//5A
            Blast1_Byte5C.Text = GetValuesFile[0x5C + plusByte].ToString(CultureInfo.InvariantCulture);//5C
            Blast1_Byte5E.Text = GetValuesFile[0x5E + plusByte].ToString(CultureInfo.InvariantCulture);//5E
            Blast1_Byte60.Text = GetValuesFile[0x60 + plusByte].ToString(CultureInfo.InvariantCulture);//60
            Blast1_Byte62.Text = GetValuesFile[0x62 + plusByte].ToString(CultureInfo.InvariantCulture);//62
            tmp = GetValuesFile[0x64 + plusByte];
            // Every stored value above 2 selects index 3, so the combo box needs at least four
            // items.
            if (tmp > 2)
            {
                Blast1_Byte64.SelectedIndex = 3;
            }
            else
            {
                Blast1_Byte64.SelectedIndex = tmp;
            }
            tmp = GetValuesFile[0x66 + plusByte];
            // Values above 4 all select index 5.
            if (tmp > 4)
            {
                Blast1_Byte66.SelectedIndex = 5;
            }
            else
            {
                Blast1_Byte66.SelectedIndex = tmp;
            }
            Blast1_Byte68.Text = GetValuesFile[0x68 + plusByte].ToString(CultureInfo.InvariantCulture);
            Blast1_Byte6A.Text = GetValuesFile[0x6A + plusByte].ToString(CultureInfo.InvariantCulture);
            Blast1_Byte6C.Text = GetValuesFile[0x6C + plusByte].ToString(CultureInfo.InvariantCulture);
            Blast1_Byte74.Text = C.ByteToFloat(GetValuesFile, 0x74 + plusBlock).ToString(CultureInfo.InvariantCulture);//74
            Blast1_Byte84.Text = C.GetIntFrom4Bytes(0x84 + plusBlock, GetValuesFile).ToString();//84
            Blast1_Byte8C.Text = C.GetIntFrom4Bytes(0x8C + plusBlock, GetValuesFile).ToString();//8C
            Blast1_Byte94.Text = GetValuesFile[0x94 + plusByte].ToString(CultureInfo.InvariantCulture);//94
            // These bytes are cast to sbyte, so 0xFF shows as -1 and the range is -128 to 127.
            Blast1_Byte96.Text = ((sbyte)GetValuesFile[0x96 + plusByte]).ToString(CultureInfo.InvariantCulture);//96
            Blast1_Byte98.Text = ((sbyte)GetValuesFile[0x98 + plusByte]).ToString(CultureInfo.InvariantCulture);//98
            Blast1_Byte9A.Text = ((sbyte)GetValuesFile[0x9A + plusByte]).ToString(CultureInfo.InvariantCulture);//9A
            Blast1_Byte9C.Text = ((sbyte)GetValuesFile[0x9C + plusByte]).ToString(CultureInfo.InvariantCulture);//9C
            Blast1_Byte9E.Text = GetValuesFile[0x9E + plusByte].ToString(CultureInfo.InvariantCulture);//9E
            Blast1_ByteA0.Text = C.ByteToFloat(GetValuesFile, 0xA0 + plusBlock).ToString(CultureInfo.InvariantCulture);//A0
            Blast1_ByteA8.Text = C.GetIntFrom4Bytes(0xA8 + plusBlock, GetValuesFile).ToString();//A8
            Blast1_ByteB0.Text = C.GetIntFrom4Bytes(0xB0 + plusBlock, GetValuesFile).ToString();//B0
            Blast1_ByteB8.Text = C.GetIntFrom4Bytes(0xB8 + plusBlock, GetValuesFile).ToString();//B8
            Blast1_ByteC0.Text = C.GetIntFrom4Bytes(0xC0 + plusBlock, GetValuesFile).ToString();//C0


            // The value at 0x84 is divided by the product of the three counters, using integer
            // division. For example, 3000 with 2, 3 and 1 gives 500, and 3001 also gives 500. The
            // clamps above keep the divisor at least 1.
            BLAST1_RealDMG.Text = ((Convert.ToInt32(Blast1_Byte84.Text) / ((int)Blast1_Byte3A.Value * (int)Blast1_Byte3C.Value * (int)Blast1_Byte40.Value)).ToString(CultureInfo.InvariantCulture));
            // The same division applied to the value at 0x8C.
            BLAST1_RealDMGGuard.Text = ((Convert.ToInt32(Blast1_Byte8C.Text) / ((int)Blast1_Byte3A.Value * (int)Blast1_Byte3C.Value * (int)Blast1_Byte40.Value)).ToString(CultureInfo.InvariantCulture));
        }
        //Importar blasts nuevos
        public void ImportNewSkill(object sender, EventArgs e)
        {
            String Filter = "024 Blast 1 Param File (.dat)|*.dat";
            String Title = "Open a blast 1 param file";
            string FileName;
            var menuItem = sender as ToolStripMenuItem;
            string name = "";
            if (menuItem != null)
            {
                name = menuItem.Name;
            }
            byte[] blastfile = new byte[0x280];
            int plusByte = 0, plusShort = 0, plusBlock = 0;
            FileName = F.OpenFile(Filter, Title, "");
            if (FileName != "")
            {
                // Only the file name is checked: any name containing "024_" is accepted and read
                // in full.
                if (Path.GetFileNameWithoutExtension(FileName).Contains("024_"))
                {
                    blastfile = File.ReadAllBytes(FileName);
                }
                else
                {
                    MessageBox.Show("Please, Select a Blast 1 Parameters file", "Wrong File!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            else
            {
                return;
            }
            // The menu item's name picks the skill slot. An unknown sender returns after the file
            // is read, without filling the form or showing a message.
            switch (name)
            {
                case "importSkill1Btn":
                    plusByte = 0x00; plusShort = 0x00; plusBlock = 0x00;
                    break;
                case "importSkill2Btn":
                    plusByte = 0x01; plusShort = 0x02; plusBlock = 0x04;
                    break;
                default:
                    return;
            }

            // Only the form fields are filled from the chosen file; nothing is written to
            // OpenedTempFile here.
            GetBlast1Values(blastfile, plusByte, plusShort, plusBlock);

            MessageBox.Show("Skill imported\nsuccessfully", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }


        //KI BLAST    //9
        public void SetKiBlast(object sender, EventArgs e)
        {
            byte[] KiBlastSelected;
            // Records are 52 bytes each, laid end to end, so selector index 3 reads bytes 156 to
            // 207.
            KiBlastSelected = F.GetBytesFromFile(OpenedTempFile, ((KiBlastSelectorBox.SelectedIndex) * 52), 52);
            SetKiBlastValues(KiBlastSelected);
        }

        public void SetKiBlastValues(byte[] KiBlastSelected)
        {
            byte[] bytes00_01 = new byte[2];
            bytes00_01[0] = KiBlastSelected[0];
            bytes00_01[1] = KiBlastSelected[1];
            // The first two bytes go through C.processArray and then fill 16 checkboxes, eight per
            // byte in order A to H.
            bytes00_01 = C.processArray(bytes00_01);
            bool[] OperandArray = C.ByteToBoolArray(bytes00_01, 0);

            KiBlast_Byte00_A.Checked = OperandArray[0]; KiBlast_Byte00_B.Checked = OperandArray[1]; KiBlast_Byte00_C.Checked = OperandArray[2]; KiBlast_Byte00_D.Checked = OperandArray[3];
            KiBlast_Byte00_E.Checked = OperandArray[4]; KiBlast_Byte00_F.Checked = OperandArray[5]; KiBlast_Byte00_G.Checked = OperandArray[6]; KiBlast_Byte00_H.Checked = OperandArray[7];
            OperandArray = C.ByteToBoolArray(bytes00_01, 1);

            KiBlast_Byte01_A.Checked = OperandArray[0]; KiBlast_Byte01_B.Checked = OperandArray[1]; KiBlast_Byte01_C.Checked = OperandArray[2]; KiBlast_Byte01_D.Checked = OperandArray[3];
            KiBlast_Byte01_E.Checked = OperandArray[4]; KiBlast_Byte01_F.Checked = OperandArray[5]; KiBlast_Byte01_G.Checked = OperandArray[6]; KiBlast_Byte01_H.Checked = OperandArray[7];

            int tmp = KiBlastSelected[0x02];
            // Values above 6 all select index 6.
            if (tmp > 6)
            {
                KiBlast_Byte02.SelectedIndex = 6;
            }
            else
            {
                KiBlast_Byte02.SelectedIndex = tmp;
            }
            KiBlast_Byte03.Text = (KiBlastSelected[0x03]).ToString();
            KiBlast_Byte04.Text = (C.GetIntFrom4Bytes(0x04, KiBlastSelected)).ToString();
            KiBlast_Byte08.Text = (C.GetIntFrom4Bytes(0x08, KiBlastSelected)).ToString();
            KiBlast_Byte0C.Text = (C.GetIntFrom4Bytes(0x0C, KiBlastSelected)).ToString();
            KiBlast_Byte10.Text = (C.ByteToFloat(KiBlastSelected, 0x10)).ToString(CultureInfo.InvariantCulture);
            KiBlast_Byte14.Text = (C.ByteToFloat(KiBlastSelected, 0x14)).ToString(CultureInfo.InvariantCulture);
            KiBlast_Byte18.Text = (C.ByteToFloat(KiBlastSelected, 0x18)).ToString(CultureInfo.InvariantCulture);
            KiBlast_Byte1C.Text = (C.ByteToFloat(KiBlastSelected, 0x1C)).ToString(CultureInfo.InvariantCulture);
            KiBlast_Byte20.Text = (C.ByteToFloat(KiBlastSelected, 0x20)).ToString(CultureInfo.InvariantCulture);
            tmp = (KiBlastSelected[0x24]);
            // Bytes 0x24 to 0x27 are clamped to the last item of their combo box, so any stored
            // value maps to an entry.
            if (tmp >= KiBlast_Byte24.Items.Count)
            {
                KiBlast_Byte24.SelectedIndex = KiBlast_Byte24.Items.Count - 1;
            }
            else
            {
                KiBlast_Byte24.SelectedIndex = tmp;
            }
            tmp = (KiBlastSelected[0x25]);
            if (tmp >= KiBlast_Byte25.Items.Count)
            {
                KiBlast_Byte25.SelectedIndex = KiBlast_Byte25.Items.Count - 1;
            }
            else
            {
                KiBlast_Byte25.SelectedIndex = tmp;
            }
            tmp = (KiBlastSelected[0x26]);
            if (tmp >= KiBlast_Byte26.Items.Count)
            {
                KiBlast_Byte26.SelectedIndex = KiBlast_Byte26.Items.Count - 1;
            }
            else
            {
                KiBlast_Byte26.SelectedIndex = tmp;
            }
            tmp = (KiBlastSelected[0x27]);
            if (tmp >= KiBlast_Byte27.Items.Count)
            {
                KiBlast_Byte27.SelectedIndex = KiBlast_Byte27.Items.Count - 1;
            }
            else
            {
                KiBlast_Byte27.SelectedIndex = tmp;
            }
            KiBlast_Byte28.Text = (C.ByteToFloat(KiBlastSelected, 0x28)).ToString(CultureInfo.InvariantCulture);
            KiBlast_Byte2C.Text = (C.ByteToFloat(KiBlastSelected, 0x2C)).ToString(CultureInfo.InvariantCulture);
            KiBlast_Byte30.Text = (KiBlastSelected[0x30]).ToString();
            tmp = KiBlastSelected[0x31];
            // Values above 5 select index 6; this is an index the else branch never reaches with
            // the values it handles.
            if (tmp > 5)
            {
                KiBlast_Byte31.SelectedIndex = 6;
            }
            else
            {
                KiBlast_Byte31.SelectedIndex = tmp;
            }
            KiBlast_Byte32.Text = (KiBlastSelected[0x32]).ToString();
            KiBlast_Byte33.Text = (KiBlastSelected[0x33]).ToString();
        }
        public void ImportKiBlastParams(object Sender, EventArgs e)
        {
            String Filter = "019 Ki Param (.dat)|*.dat";
            String Title = "Open a ki blast param file";
            string FileName;
            byte[] KiBlastSelected;
            FileName = F.OpenFile(Filter, Title, "");
            if (FileName != "")
            {
                string name = Path.GetFileNameWithoutExtension(FileName);
                // Only these two exact base names are accepted. The record at the current selector
                // index is read from the chosen file and shown without being saved.
                if (name == "019_character_ki_blast_param" || name == "019_kidan_param")
                {
                    KiBlastSelected = F.GetBytesFromFile(FileName, ((KiBlastSelectorBox.SelectedIndex) * 52), 52);
                    SetKiBlastValues(KiBlastSelected);
                    MessageBox.Show("Imported Successfully", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Please, Select a Ki Blast Parameters file", "Wrong File!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            else
            {
                return;
            }
        }
        //CAMERAS     //B
        public void ReadCamera(object sender, EventArgs e)
        {
            // Camera records are 0x24 bytes each, so entry n starts at n × 0x24.
            byte[] MiniCam = F.GetBytesFromFile(OpenedTempFile, 0x24 * CamEdit_MainSelect.SelectedIndex, 0x24);
            SetCameraValues(MiniCam);
        }

        /// <summary>
        /// A record holds four single bytes, seven floats from 0x04 to 0x1C, and two two-byte
        /// values at 0x20 and 0x22.
        /// </summary>
        public void SetCameraValues(byte[] MiniCam)
        {
            CamEdit_Byte00.Text = MiniCam[0x00].ToString();
            CamEdit_Byte01.Text = (MiniCam[0x01]).ToString();
            CamEdit_Byte02.Text = (MiniCam[0x02]).ToString();
            CamEdit_Byte03.Text = (MiniCam[0x03]).ToString();
            CamEdit_Byte04.Text = (C.ByteToFloat(MiniCam, 0x04)).ToString(CultureInfo.InvariantCulture);
            CamEdit_Byte08.Text = (C.ByteToFloat(MiniCam, 0x08)).ToString(CultureInfo.InvariantCulture);
            CamEdit_Byte0C.Text = (C.ByteToFloat(MiniCam, 0x0C)).ToString(CultureInfo.InvariantCulture);
            CamEdit_Byte10.Text = (C.ByteToFloat(MiniCam, 0x10)).ToString(CultureInfo.InvariantCulture);
            CamEdit_Byte14.Text = (C.ByteToFloat(MiniCam, 0x14)).ToString(CultureInfo.InvariantCulture);
            CamEdit_Byte18.Text = (C.ByteToFloat(MiniCam, 0x18)).ToString(CultureInfo.InvariantCulture);
            CamEdit_Byte1C.Text = (C.ByteToFloat(MiniCam, 0x1C)).ToString(CultureInfo.InvariantCulture);
            CamEdit_Byte20.Text = (C.TwoByteArrayToInt(0x20, MiniCam)).ToString();
            CamEdit_Byte22.Text = (C.TwoByteArrayToInt(0x22, MiniCam)).ToString();
        }

        public void ImportCamera(object Sender, EventArgs e)
        {
            String Filter = "027 Cameras Param (.dat)|*.dat";
            String Title = "Open a camera container file";
            string FileName;
            byte[] MiniCam;
            FileName = F.OpenFile(Filter, Title, "");
            if (FileName != "")
            {

                if (Path.GetFileNameWithoutExtension(FileName).Contains("027_"))
                {
                    // The slot is taken from CamEdit_ReplaceSelect, not the main selector, so any
                    // record of the chosen file can be loaded into the current fields.
                    MiniCam = F.GetBytesFromFile(FileName, ((CamEdit_ReplaceSelect.SelectedIndex) * 0x24), 0x24);
                    SetCameraValues(MiniCam);
                    MessageBox.Show("Imported Successfully", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Please, Select a Camera Container file", "Wrong File!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            else
            {
                return;
            }
        }
        //------------------//----------ANIME-------//----------------//
        public void Anim_SetBoneData(object sender, EventArgs e)
        {
            // Only AnimList[0] is read. When the selected bone has no data the fields keep
            // whatever they showed before.
            if (AnimBoneList.SelectedIndex > -1)
            {
                if (AnimList[0].BoneData[AnimBoneList.SelectedIndex] != null)
                {//The list is filled before 
                    // The bone's Type is converted to an integer and used directly as the combo
                    // box index.
                    AnimBoneTypeBox.SelectedIndex = Convert.ToInt32(AnimList[0].BoneData[AnimBoneList.SelectedIndex].Type);
                    AnimBoneFrameCountBox.Text = AnimList[0].BoneData[AnimBoneList.SelectedIndex].Frames.ToString();
                    // The frame list is cleared first so switching bones does not append to the
                    // old list. For example, 3 frames give "00", "01" and "02".
                    AnimBoneSelectFrameBox.Items.Clear();
                    for (int i = 0; i < AnimList[0].BoneData[AnimBoneList.SelectedIndex].Frames; i++)
                    {
                        AnimBoneSelectFrameBox.Items.Add(i.ToString("00"));
                    }
                }
            }
        }

        public void Anim_SelectEvent(object sender, EventArgs e)
        {
            if (AnimEventSelectBox.Items.Count > 0)
            {
                if (AnimEventSelectBox.SelectedIndex > -1)
                {
                    AnimEventActionFrameBox.Text = AnimList[0].CommandData[AnimEventSelectBox.SelectedIndex].ActionFrame.ToString();
                    // Checked lists are found by name in the list returned by GetAllSubControls. A
                    // missing name gives null, and SetItemChecked then throws.
                    var AllCheckBoxes = GetAllSubControls(AnimEventFlagTabControl);
                    bool[] currentBytes = AnimList[0].CommandData[AnimEventSelectBox.SelectedIndex].FlagSet_1;
                    // Each flag set holds 32 bits spread over four lists of eight. Sets 1, 2 and 3
                    // fill AnimEventFlags1–4, 5–8 and 9–12; for example, flsIndex 1 and GpIndex 2
                    // put bits 16–23 of FlagSet_2 into AnimEventFlags7.
                    for (int flsIndex = 0; flsIndex < 3; flsIndex++)
                    {
                        for (int GpIndex = 0; GpIndex < 4; GpIndex++)
                        {
                            CheckedListBox change = AllCheckBoxes.Find(x => x.Name.Equals("AnimEventFlags" + (GpIndex + flsIndex * 4 + 1))) as CheckedListBox;
                            for (int bit = 0; bit < 8; bit++)
                            {
                                change.SetItemChecked(bit, currentBytes[bit + GpIndex * 8]);
                            }
                        }
                        // This switch happens after each pass: pass 0 is followed by FlagSet_2,
                        // and pass 1 by FlagSet_3 through the override on the next line. The value
                        // set after pass 2 is never used.
                        currentBytes = AnimList[0].CommandData[AnimEventSelectBox.SelectedIndex].FlagSet_2;
                        if (flsIndex > 0) { currentBytes = AnimList[0].CommandData[AnimEventSelectBox.SelectedIndex].FlagSet_3; }
                    }
                }
            }
        }
    }
}
