/*
 * Loads game parameter records into the form's controls and applies bulk edits to them.
 * GetBlast2Values decodes one of three slots from a blast-2 parameter byte array. In that array
 * every field stores slots 0, 1 and 2 back to back, so a field of width w for slot s sits at its
 * base offset plus s times w. ImportNewSuper reads a file the user picks and chooses the slot from
 * the menu item that raised it. SelectMelee reads one 48-byte melee record from OpenedTempFile at
 * the list's selected index and spreads its fields over controls named after each field's hex
 * offset. MultiplyMelee steps through every melee entry by changing that selection and scales one
 * integer field, and pmdlFile forwards a model type to UpdateModelData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using Microsoft.VisualBasic;
using System.Xml.Linq;
using System.Runtime.Serialization.Json;
using System.Globalization;
using System.Resources;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        //Blast 2
        public void GetBlast2Values(byte[] GetValuesFile, int Skill_ID)
        {
            // Skill, Skill2 and Skill4 are the slot's step for 1-, 2- and 4-byte fields. Each
            // field holds three slots back to back, so the float field at base 36 is read at 36,
            // 40 or 44 for slots 0, 1 and 2, and the byte field at base 144 is read at 144, 145 or
            // 146.
            int Skill = Skill_ID;
            int Skill2 = Skill_ID * 2;
            int Skill4 = Skill_ID * 4;


            // Holds the eight values for one byte of a flag field; each call to ByteToBoolArray
            // below replaces it.
            bool[] TempByte = new bool[8];
            byte[] DecByte = new byte[4];
            // Letters A to H name the checkbox for entries 0 to 7 of the array that
            // ByteToBoolArray returns, giving names such as Blast2_Byte02_E.
            char[] check_letters = new char[8];
            check_letters[0] = 'A';
            check_letters[1] = 'B';
            check_letters[2] = 'C';
            check_letters[3] = 'D';
            check_letters[4] = 'E';
            check_letters[5] = 'F';
            check_letters[6] = 'G';
            check_letters[7] = 'H';

            // The first flag field starts at base 0, and a slot's four bytes start at Skill4. Its
            // checkbox rows are Blast2_Byte00 to Blast2_Byte03.
            DecByte[0] = GetValuesFile[00 + Skill4]; // Reads 4 bytes from Array
            DecByte[1] = GetValuesFile[01 + Skill4];
            DecByte[2] = GetValuesFile[02 + Skill4];
            DecByte[3] = GetValuesFile[03 + Skill4];
            DecByte = C.processArray(DecByte); // Flips Array

            int Offset1 = 00; // Starting Offset for the Bytes

            for (int bytefixer = 0; bytefixer < 4; bytefixer++) // Writes the checkboxes 32 times
            {
                // ByteToBoolArray takes the flipped array and a byte index and returns eight
                // values for row Offset1 + bytefixer.
                TempByte = C.ByteToBoolArray(DecByte, bytefixer);
                // Here the row name is "0" plus one hex digit, which gives 00 to 03. For bytefixer
                // 2 and checkboxfixer 4 the control is Blast2_Byte02_E. A name with no matching
                // control makes the cast yield null, and the assignment then throws.
                for (int checkboxfixer = 0; checkboxfixer < 8; checkboxfixer++)
                {
                    ((groupBox17.Controls["Blast2_Byte0" + (Offset1 + bytefixer).ToString("X") + "_" + check_letters[checkboxfixer].ToString()] as CheckBox)).Checked = TempByte[checkboxfixer];
                }
            }

            // The second flag field is at base 12 (0x0C), again one 4-byte value per slot, so
            // slots 0, 1 and 2 start at bytes 12, 16 and 20. Its rows are 0C to 0F, which is why
            // this loop formats with "X2".
            DecByte[0] = GetValuesFile[12 + Skill4];// Reads 4 bytes from Array
            DecByte[1] = GetValuesFile[13 + Skill4];
            DecByte[2] = GetValuesFile[14 + Skill4];
            DecByte[3] = GetValuesFile[15 + Skill4];
            DecByte = C.processArray(DecByte); // Flips Array

            Offset1 = 0x0C; // Starting Offset for the Bytes

            for (int bytefixer = 0; bytefixer < 4; bytefixer++) // Writes the checkboxes 32 times
            {
                TempByte = C.ByteToBoolArray(DecByte, bytefixer);
                for (int checkboxfixer = 0; checkboxfixer < 8; checkboxfixer++)
                {
                    ((groupBox17.Controls["Blast2_Byte" + (Offset1 + bytefixer).ToString("X2") + "_" + check_letters[checkboxfixer].ToString()] as CheckBox)).Checked = TempByte[checkboxfixer];
                }
            }

            // Two-byte fields step by Skill2. Base 24 gives offsets 24, 26 and 28 for the three
            // slots, and the next field starts at 30. A control's hex suffix is the slot-0 offset,
            // so 0x18 is 24.
            Blast2_Byte18.Text = C.TwoByteArrayToInt(24 + Skill2, GetValuesFile).ToString(); // Reads 2 bytes from Array and sets it on the textbox
            Blast2_Byte1E.Text = C.TwoByteArrayToInt(30 + Skill2, GetValuesFile).ToString();

            // Each float field takes 12 bytes for the three slots, so the bases rise by 12 (36,
            // 48, 60, …) and the suffixes by 0x0C. The invariant culture keeps the decimal
            // separator as a dot on any locale.
            Blast2_Byte24.Text = C.ByteToFloat(GetValuesFile, 36 + Skill4).ToString(CultureInfo.InvariantCulture); // Reads 1 float (4 bytes) from Array and sets it on the textbox
            Blast2_Byte30.Text = C.ByteToFloat(GetValuesFile, 48 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte3C.Text = C.ByteToFloat(GetValuesFile, 60 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte48.Text = C.ByteToFloat(GetValuesFile, 72 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte54.Text = C.ByteToFloat(GetValuesFile, 84 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte60.Text = C.ByteToFloat(GetValuesFile, 96 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte6C.Text = C.ByteToFloat(GetValuesFile, 108 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte78.Text = C.ByteToFloat(GetValuesFile, 120 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte84.Text = C.ByteToFloat(GetValuesFile, 132 + Skill4).ToString(CultureInfo.InvariantCulture);

            int ValueSet, maxNum;
            // One-byte fields take three bytes each, hence bases 144, 147, 150, … matching the
            // suffixes 0x90, 0x93, 0x96.
            ValueSet = GetValuesFile[144 + Skill]; // Reads 1 byte and sets it on the Numeric Box
            maxNum = 255;
            if (ValueSet > maxNum)
            {
                Blast2_Byte90.Value = maxNum;
            }
            else
            {
                Blast2_Byte90.Value = ValueSet;
            }
            // A stored 0 is shown as 1 here and in Blast2_Byte96, so both stay at least 1. Both
            // are factors of the divisor that the damage lines at the end of this method use.
            ValueSet = GetValuesFile[147 + Skill];
            if (ValueSet < 1)
            {
                Blast2_Byte93.Value = 1;
            }
            else
            {
                Blast2_Byte93.Value = ValueSet;
            }
            ValueSet = GetValuesFile[150 + Skill];
            if (ValueSet < 1)
            {
                Blast2_Byte96.Value = 1;
            }
            else
            {
                Blast2_Byte96.Value = ValueSet;
            }
            ValueSet = GetValuesFile[153 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_Byte99.Value = maxNum;
            }
            else
            {
                Blast2_Byte99.Value = ValueSet;
            }
            // This field is shown one higher than it is stored: a byte of 0 displays 1 and a byte
            // of 4 displays 5. That also keeps it above zero for the damage divisor.
            ValueSet = GetValuesFile[156 + Skill] + 1;
            if (ValueSet < 1)
            {
                Blast2_Byte9C.Value = 1;
            }
            else
            {
                Blast2_Byte9C.Value = ValueSet;
            }
            ValueSet = GetValuesFile[159 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_Byte9F.Value = maxNum;
            }
            else
            {
                Blast2_Byte9F.Value = ValueSet;
            }
            ValueSet = GetValuesFile[162 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteA2.Value = maxNum;
            }
            else
            {
                Blast2_ByteA2.Value = ValueSet;
            }
            ValueSet = GetValuesFile[165 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteA5.Value = maxNum;
            }
            else
            {
                Blast2_ByteA5.Value = ValueSet;
            }
            ValueSet = GetValuesFile[168 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteA8.Value = maxNum;
            }
            else
            {
                Blast2_ByteA8.Value = ValueSet;
            }
            ValueSet = GetValuesFile[171 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteAB.Value = maxNum;
            }
            else
            {
                Blast2_ByteAB.Value = ValueSet;
            }
            ValueSet = GetValuesFile[174 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteAE.Value = maxNum;
            }
            else
            {
                Blast2_ByteAE.Value = ValueSet;
            }
            ValueSet = GetValuesFile[177 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteB1.Value = maxNum;
            }
            else
            {
                Blast2_ByteB1.Value = ValueSet;
            }
            ValueSet = GetValuesFile[180 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteB4.Value = maxNum;
            }
            else
            {
                Blast2_ByteB4.Value = ValueSet;
            }
            ValueSet = GetValuesFile[183 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteB7.Value = maxNum;
            }
            else
            {
                Blast2_ByteB7.Value = ValueSet;
            }
            ValueSet = GetValuesFile[186 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteBA.Value = maxNum;
            }
            else
            {
                Blast2_ByteBA.Value = ValueSet;
            }
            ValueSet = GetValuesFile[189 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteBD.Value = maxNum;
            }
            else
            {
                Blast2_ByteBD.Value = ValueSet;
            }
            ValueSet = GetValuesFile[192 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteC0.Value = maxNum;
            }
            else
            {
                Blast2_ByteC0.Value = ValueSet;
            }
            ValueSet = GetValuesFile[195 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteC3.Value = maxNum;
            }
            else
            {
                Blast2_ByteC3.Value = ValueSet;
            }
            ValueSet = GetValuesFile[198 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteC6.Value = maxNum;
            }
            else
            {
                Blast2_ByteC6.Value = ValueSet;
            }
            ValueSet = GetValuesFile[201 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteC9.Value = maxNum;
            }
            else
            {
                Blast2_ByteC9.Value = ValueSet;
            }
            ValueSet = GetValuesFile[204 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteCC.Value = maxNum;
            }
            else
            {
                Blast2_ByteCC.Value = ValueSet;
            }
            ValueSet = GetValuesFile[207 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_ByteCF.Value = maxNum;
            }
            else
            {
                Blast2_ByteCF.Value = ValueSet;
            }
            Blast2_ByteD4.Text = C.ByteToFloat(GetValuesFile, 212 + Skill4).ToString(CultureInfo.InvariantCulture); // Reads 1 float (4 bytes) from Array and sets it on the textbox
            Blast2_ByteE0.Text = C.ByteToFloat(GetValuesFile, 224 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_ByteEC.Text = C.ByteToFloat(GetValuesFile, 236 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_ByteF8.Text = C.ByteToFloat(GetValuesFile, 248 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte104.Text = C.ByteToFloat(GetValuesFile, 260 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte110.Text = C.ByteToFloat(GetValuesFile, 272 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte11C.Text = C.ByteToFloat(GetValuesFile, 284 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte128.Text = C.ByteToFloat(GetValuesFile, 296 + Skill4).ToString(CultureInfo.InvariantCulture);

            // One-byte fields resume at 312 (0x138), three bytes per field as before.
            ValueSet = GetValuesFile[312 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_Byte138.Value = maxNum;
            }
            else
            {
                Blast2_Byte138.Value = ValueSet;
            }
            ValueSet = GetValuesFile[315 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_Byte13B.Value = maxNum;
            }
            else
            {
                Blast2_Byte13B.Value = ValueSet;
            }
            // Values 0 to 11 select the item with that index, and anything above 11 selects item
            // 12.
            ValueSet = GetValuesFile[318 + Skill];
            if (GetValuesFile[318 + Skill] > 11)
            {
                Blast2_Byte13E.SelectedIndex = 12;
            }
            else
            {
                Blast2_Byte13E.SelectedIndex = ValueSet;
            }
            // These four bytes go to plain text boxes as unsigned decimal, 0 to 255.
            Blast2_Byte141.Text = (GetValuesFile[321 + Skill]).ToString(CultureInfo.InvariantCulture); // Reads 1 byte and sets it on the textbox
            Blast2_Byte144.Text = (GetValuesFile[324 + Skill]).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte147.Text = (GetValuesFile[327 + Skill]).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte14A.Text = (GetValuesFile[330 + Skill]).ToString(CultureInfo.InvariantCulture);

            ValueSet = GetValuesFile[333 + Skill];
            // Values up to 254 select their own index. 255 is what UpdateValue stores for entry 40,
            // so it selects entry 40 again.
            if (ValueSet > (maxNum - 1))
            {
                Blast2_Byte14D.SelectedIndex = 40;
            }
            else
            {
                Blast2_Byte14D.SelectedIndex = ValueSet;
            }
            ValueSet = GetValuesFile[336 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_Byte150.Value = maxNum;
            }
            else
            {
                Blast2_Byte150.Value = ValueSet;
            }
            ValueSet = GetValuesFile[339 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_Byte153.Value = maxNum;
            }
            else
            {
                Blast2_Byte153.Value = ValueSet;
            }
            ValueSet = GetValuesFile[342 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_Byte156.Value = maxNum;
            }
            else
            {
                Blast2_Byte156.Value = ValueSet;
            }
            // Values 0 to 4 select their own item, and anything larger selects item 5.
            if (GetValuesFile[345 + Skill] > 4)
            {
                Blast2_Byte159.SelectedIndex = 5;
            }
            else
            {
                Blast2_Byte159.SelectedIndex = GetValuesFile[345 + Skill];
            }
            ValueSet = GetValuesFile[348 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_Byte15C.Value = maxNum;
            }
            else
            {
                Blast2_Byte15C.Value = ValueSet;
            }
            ValueSet = GetValuesFile[351 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_Byte15F.Value = maxNum;
            }
            else
            {
                Blast2_Byte15F.Value = ValueSet;
            }
            ValueSet = GetValuesFile[354 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_Byte162.Value = maxNum;
            }
            else
            {
                Blast2_Byte162.Value = ValueSet;
            }
            ValueSet = GetValuesFile[357 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_Byte165.Value = maxNum;
            }
            else
            {
                Blast2_Byte165.Value = ValueSet;
            }
            // The byte at 360 closes this run of 1-byte fields. From 364 the 4-byte fields resume,
            // each read at base + Skill4.
            Blast2_Byte168.Text = (GetValuesFile[360 + Skill]).ToString(CultureInfo.InvariantCulture); // Reads 1 byte and sets it on the textbox
            Blast2_Byte16C.Text = C.ByteToFloat(GetValuesFile, 364 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte178.Text = C.ByteToFloat(GetValuesFile, 376 + Skill4).ToString(CultureInfo.InvariantCulture);
            // Blast2_Byte184 and Blast2_Byte190 are parsed back with Convert.ToInt32 by the damage
            // lines at the end of this method, so their text must remain a valid Int32.
            Blast2_Byte184.Text = C.GetIntFrom4Bytes(388 + Skill4, GetValuesFile).ToString();
            Blast2_Byte190.Text = C.GetIntFrom4Bytes(400 + Skill4, GetValuesFile).ToString();
            Blast2_Byte19C.Text = C.GetIntFrom4Bytes(412 + Skill4, GetValuesFile).ToString();
            Blast2_Byte1A8.Text = C.GetIntFrom4Bytes(424 + Skill4, GetValuesFile).ToString();
            Blast2_Byte1B4.Text = C.GetIntFrom4Bytes(436 + Skill4, GetValuesFile).ToString();
            Blast2_Byte1C0.Text = C.ByteToFloat(GetValuesFile, 448 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte1CC.Text = C.ByteToFloat(GetValuesFile, 460 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte1D8.Text = C.ByteToFloat(GetValuesFile, 472 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte1E4.Text = C.ByteToFloat(GetValuesFile, 484 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte1F0.Text = C.ByteToFloat(GetValuesFile, 496 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte1FC.Text = C.ByteToFloat(GetValuesFile, 508 + Skill4).ToString(CultureInfo.InvariantCulture);

            // Each slot has a 2-byte pair at 520 + Skill2. After the flip, II[1] is a flag and
            // II[0] an index. A flag of 1 ticks Blast2_Byte209, puts the index in Blast2_Byte208_S
            // and parks Blast2_Byte208 on its last item. Any other flag unticks it, puts the index
            // in Blast2_Byte208 and parks Blast2_Byte208_S on item 44.
            byte[] II = new byte[2];
            II[0] = GetValuesFile[520 + Skill2];
            II[1] = GetValuesFile[521 + Skill2];
            II = C.processArray(II); // Flips Array

            if (II[1] == 1)
            {
                Blast2_Byte209.Checked = true;
                // An index above 44 selects item 44, the same item used when the flag is off. With
                // flag 1 and index 7 the box is ticked and Blast2_Byte208_S shows item 7.
                if (II[0] > 44)
                {
                    Blast2_Byte208_S.SelectedIndex = 44;
                }
                else
                {
                    Blast2_Byte208_S.SelectedIndex = II[0];
                }
                Blast2_Byte208.SelectedIndex = (Blast2_Byte208.Items.Count - 1);
            }
            else
            {
                Blast2_Byte209.Checked = false;
                // An index past the end of Blast2_Byte208 selects its last item, which is also
                // what it shows when the flag is 1.
                if (II[0] > Blast2_Byte208.Items.Count - 1)
                {
                    Blast2_Byte208.SelectedIndex = (Blast2_Byte208.Items.Count - 1);
                }
                else
                {
                    Blast2_Byte208.SelectedIndex = II[0];
                }
                Blast2_Byte208_S.SelectedIndex = 44;
            }
            // The second pair, at 526 + Skill2, follows the same rules for Blast2_Byte20F,
            // Blast2_Byte20E and Blast2_Byte20E_S.
            II[0] = GetValuesFile[526 + Skill2];
            II[1] = GetValuesFile[527 + Skill2];
            II = C.processArray(II); // Flips Array

            if (II[1] == 1)
            {
                Blast2_Byte20F.Checked = true;
                if (II[0] > 44)
                {
                    Blast2_Byte20E_S.SelectedIndex = 44;
                }
                else
                {
                    Blast2_Byte20E_S.SelectedIndex = II[0];
                }
                Blast2_Byte20E.SelectedIndex = (Blast2_Byte20E.Items.Count - 1);
            }
            else
            {
                Blast2_Byte20F.Checked = false;
                if (II[0] > Blast2_Byte20E.Items.Count - 1)
                {
                    Blast2_Byte20E.SelectedIndex = (Blast2_Byte20E.Items.Count - 1);
                }
                else
                {
                    Blast2_Byte20E.SelectedIndex = II[0];
                }
                Blast2_Byte20E_S.SelectedIndex = 44;
            }

            Blast2_Byte214.Text = C.ByteToFloat(GetValuesFile, 532 + Skill4).ToString(CultureInfo.InvariantCulture);

            // Values 0 to 5 select their own item, and anything larger selects item 6.
            if (GetValuesFile[544 + Skill] > 5)
            {
                Blast2_Byte220.SelectedIndex = 6;
            }
            else
            {
                Blast2_Byte220.SelectedIndex = GetValuesFile[544 + Skill];
            }

            ValueSet = GetValuesFile[547 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_Byte223.Value = maxNum;
            }
            else
            {
                Blast2_Byte223.Value = ValueSet;
            }
            ValueSet = GetValuesFile[550 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_Byte226.Value = maxNum;
            }
            else
            {
                Blast2_Byte226.Value = ValueSet;
            }
            ValueSet = GetValuesFile[553 + Skill];
            if (ValueSet > maxNum)
            {
                Blast2_Byte229.Value = maxNum;
            }
            else
            {
                Blast2_Byte229.Value = ValueSet;
            }
            Blast2_Byte22C.Text = C.ByteToFloat(GetValuesFile, 556 + Skill4).ToString(CultureInfo.InvariantCulture);
            Blast2_Byte238.Text = C.ByteToFloat(GetValuesFile, 568 + Skill4).ToString(CultureInfo.InvariantCulture);
            // Real damage is the integer at 388 + Skill4 divided by the product of the three
            // displayed counts, using integer division that drops the remainder. With 3000,
            // Blast2_Byte93 at 2, Blast2_Byte96 at 3 and a stored byte of 4 at 156 (shown as 5),
            // the product is 30 and the text is 100. The minimums of 1 set above keep the product
            // from being zero.
            BLAST2_RealDMG.Text = (Convert.ToInt32(Blast2_Byte184.Text) / ((int)Blast2_Byte93.Value * (int)Blast2_Byte96.Value * (int)Blast2_Byte9C.Value)).ToString(CultureInfo.InvariantCulture);
            // The same divisor is applied to the integer at 400 + Skill4 for the guard figure.
            BLAST2_RealDMGGuard.Text = (Convert.ToInt32(Blast2_Byte190.Text) / ((int)Blast2_Byte93.Value * (int)Blast2_Byte96.Value * (int)Blast2_Byte9C.Value)).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Menu handler. It asks for a file, accepts it only when its name without extension
        /// contains "023_", reads the whole file, and loads the slot that matches the clicked item.
        /// </summary>
        public void ImportNewSuper(object sender, EventArgs e)
        {
            string filtro = "023 Blast 2 Param File (.dat)|*.dat";
            string titulo = "Open a blast 2 param file";
            string nombre;
            byte[] openedFile = new byte[640];

            // The menu item's Name picks the slot below. A sender that is not a ToolStripMenuItem
            // leaves name empty, and then no case matches.
            ToolStripMenuItem slot = sender as ToolStripMenuItem;
            string name = "";
            if (slot != null)
            {
                name = slot.Name;
            }
            // An empty return from F.OpenFile ends the method without touching any control.
            nombre = F.OpenFile(filtro, titulo, "");
            if (nombre != "")
            {
                // For slot 2, GetBlast2Values reads the float at 568 + 8, up to byte 579, so the
                // file has to hold at least 580 bytes.
                if (Path.GetFileNameWithoutExtension(nombre).Contains("023_"))
                {
                    openedFile = File.ReadAllBytes(nombre);
                }
                else
                {
                    MessageBox.Show("Please, Select a Blast 2 Parameters file", "Wrong File!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }
            else
            {
                return;
            }

            // super1Menu, super2Menu and super3Menu map to slots 0, 1 and 2. GetBlast2Values
            // multiplies the slot by 1, 2 or 4 depending on field width.
            switch (name)
            {
                case "super1Menu":
                    GetBlast2Values(openedFile, 0);
                    break;
                case "super2Menu":
                    GetBlast2Values(openedFile, 1);
                    break;
                case "super3Menu":
                    GetBlast2Values(openedFile, 2);
                    break;
            }
            MessageBox.Show("Super Attack imported\nsuccessfully", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        //Melee
        public void SelectMelee(object sender, EventArgs e)
        {
            // Word holds one 16-bit field and OneByte the four flag bytes. The lists collect
            // decoded values in file order for the fill loops further down.
            byte[] Word = new byte[2];
            byte[] OneByte = new byte[4];
            bool[] Bitf = new bool[8];
            List<bool[]> BooleanBF = new List<bool[]>();
            List<string> ListoFloat = new List<string>();
            List<int> ListoBytes = new List<int>();
            List<Control> controles = new List<Control>();
            // These are all the controls under tabControl10, searched by name below. Each melee
            // field's control is MeleeByte_ plus its two-digit hex offset within the 48-byte
            // record.
            controles = GetAllSubControls(tabControl10);

            // The file is reopened on each call and closed by the using blocks before any control
            // is filled.
            using (FileStream fs = new FileStream(OpenedTempFile, FileMode.Open, FileAccess.Read))
            using (BinaryReader br = new BinaryReader(fs))
            {
                // Melee records are 48 bytes each, stored one after another, so entry 3 starts at
                // byte 144. SelectedIndex must be 0 or more, because ReadBytes throws on a
                // negative count.
                br.ReadBytes(48 * ListaMelee.SelectedIndex); // Skips until the selected skill
                // Bytes 0x00 to 0x03 are the flag bytes, flipped before their bits are split.
                OneByte = C.processArray(br.ReadBytes(4));

                // Converts into bolean array
                for (int debbieDowner = 0; debbieDowner < 4; debbieDowner++) // 4 bytes
                {
                    // A fresh array per byte is needed because the list keeps references. Reusing
                    // one array would leave all four entries holding the last byte's bits.
                    Bitf = new bool[8]; // 8 bits
                    for (int patrick = 0; patrick < 8; patrick++)
                    {
                        // Bit 0, the lowest, goes to item 0, so a byte of 0x05 checks items 0 and
                        // 2.
                        Bitf[patrick] = ((OneByte[debbieDowner] >> patrick) & 1) != 0;
                    }
                    BooleanBF.Add(Bitf);
                }
                // Reads 2 bytes
                for (int brian = 0; brian < 7; brian++)
                {
                    // Seven signed 16-bit fields sit at 0x04 to 0x11. Each pair is flipped before
                    // BitConverter.ToInt16, which reads in the machine's byte order, and raw
                    // values of 0x8000 and above show as negative numbers.
                    Word = C.processArray(br.ReadBytes(2));
                    ListoFloat.Add(BitConverter.ToInt16(Word, 0).ToString());
                }
                // Reads one byte
                for (int patrick = 0; patrick < 3; patrick++)
                {
                    // Offsets 0x12 to 0x14 are unsigned and 0x15 to 0x16 are signed, so a raw 0xFF
                    // shows as 255 in the first group and as -1 in the second.
                    ListoFloat.Add(br.ReadByte().ToString());
                }
                // sbyte or signed byte
                ListoFloat.Add((br.ReadSByte()).ToString());
                ListoFloat.Add((br.ReadSByte()).ToString());

                // These are 0x17 to 0x1A. Values bound for text boxes go to ListoFloat and values
                // bound for combo boxes go to ListoBytes, and the fill code reads each list in
                // exactly this order.
                for (int brian = 0; brian < 4; brian++)
                {
                    ListoFloat.Add(br.ReadByte().ToString());
                }

                // Offsets 0x1B to 0x1F feed combo boxes as ListoBytes[0] to [4].
                ListoBytes.Add((int)br.ReadByte());
                ListoBytes.Add((int)br.ReadByte());
                ListoBytes.Add((int)br.ReadByte());
                ListoBytes.Add((int)br.ReadByte());
                ListoBytes.Add((int)br.ReadByte());

                // 0x20 is a lone text field between the two combo groups.
                ListoFloat.Add((br.ReadByte()).ToString());

                // Offsets 0x21 to 0x24 become ListoBytes[5] to [8].
                ListoBytes.Add((int)br.ReadByte());
                ListoBytes.Add((int)br.ReadByte());
                ListoBytes.Add((int)br.ReadByte());
                ListoBytes.Add((int)br.ReadByte());

                // After these, 0x25 to 0x28 are text, 0x29 a combo, 0x2A to 0x2B text, 0x2C a
                // combo and 0x2D to 0x2F text. All the reads add up to exactly 48 bytes, one
                // record.
                for (int sonic = 0; sonic < 4; sonic++)
                {
                    ListoFloat.Add(br.ReadByte().ToString());
                }

                // ListoBytes[9] is the byte at 0x29.
                ListoBytes.Add((int)br.ReadByte());

                for (int sonic = 0; sonic < 2; sonic++)
                {
                    ListoFloat.Add(br.ReadByte().ToString());
                }

                // ListoBytes[10] is the byte at 0x2C, and the three reads below end the record.
                ListoBytes.Add((int)br.ReadByte());

                for (int sonic = 0; sonic < 3; sonic++)
                {
                    ListoFloat.Add(br.ReadByte().ToString());
                }
            }

            // Fills the controls with the values. Converts to the strings when needed
            int IndexNummys = 0;
            // IndexNummys walks ListoFloat in read order across every text fill, so those loops
            // and the single MeleeByte_20 line must keep the same order as the reads. This loop
            // sets items 0 to 7 of MeleeByte_00 to MeleeByte_03 from the four flag bytes.
            for (int Bytefixer = 0; Bytefixer < 4; Bytefixer++)
            {
                var chktmp = controles.Find(x => x.Name.Equals("MeleeByte_" + (0x00 + Bytefixer).ToString("X2")));
                CheckedListBox chk = chktmp as CheckedListBox;
                for (int Bitfixer = 0; Bitfixer < 8; Bitfixer++)
                {
                    chk.SetItemChecked(Bitfixer, BooleanBF[Bytefixer][Bitfixer]);
                }
            }
            // The offset is 4 + 2 × Bytefixer, so the short fields land in MeleeByte_04, _06, …
            // _10, and Bytefixer 3 gives MeleeByte_0A.
            for (int Bytefixer = 0; Bytefixer < 7; Bytefixer++)
            {
                var tmp = controles.Find(x => x.Name.Equals("MeleeByte_" + (0x04 + (Bytefixer * 2)).ToString("X2")));

                TextBox txt = tmp as TextBox;
                txt.Text = ListoFloat[IndexNummys++];
            }

            // These are the nine single-byte fields 0x12 to 0x1A, one text box each.
            for (int Bytefixer = 0; Bytefixer < 9; Bytefixer++)
            {
                var yoyo = controles.Find(x => x.Name.Equals("MeleeByte_" + (0x12 + Bytefixer).ToString("X2")));

                TextBox txt = yoyo as TextBox;
                txt.Text = ListoFloat[IndexNummys++];
            }

            // A value beyond the last item selects the last item; otherwise the byte is the index.
            // With five items, a byte of 9 selects item 4.
            if (ListoBytes[0] > MeleeByte_1B.Items.Count - 1)
            {
                MeleeByte_1B.SelectedIndex = (MeleeByte_1B.Items.Count - 1);
            }
            else
            {
                MeleeByte_1B.SelectedIndex = ListoBytes[0];
            }

            if (ListoBytes[1] > MeleeByte_1C.Items.Count - 1)
            {
                MeleeByte_1C.SelectedIndex = (MeleeByte_1C.Items.Count - 1);
            }
            else
            {
                MeleeByte_1C.SelectedIndex = ListoBytes[1];
            }

            if (ListoBytes[2] > MeleeByte_1D.Items.Count - 1)
            {
                MeleeByte_1D.SelectedIndex = (MeleeByte_1D.Items.Count - 1);
            }
            else
            {
                MeleeByte_1D.SelectedIndex = ListoBytes[2];
            }

            if (ListoBytes[3] > MeleeByte_1E.Items.Count - 1)
            {
                MeleeByte_1E.SelectedIndex = (MeleeByte_1E.Items.Count - 1);
            }
            else
            {
                MeleeByte_1E.SelectedIndex = ListoBytes[3];
            }

            if (ListoBytes[4] > MeleeByte_1F.Items.Count - 1)
            {
                MeleeByte_1F.SelectedIndex = (MeleeByte_1F.Items.Count - 1);
            }
            else
            {
                MeleeByte_1F.SelectedIndex = ListoBytes[4];
            }

            // This takes the 0x20 value, which sits in ListoFloat between the 0x1A and 0x25
            // entries.
            MeleeByte_20.Text = ListoFloat[IndexNummys++];

            if (ListoBytes[5] > MeleeByte_21.Items.Count - 1)
            {
                MeleeByte_21.SelectedIndex = (MeleeByte_21.Items.Count - 1);
            }
            else
            {
                MeleeByte_21.SelectedIndex = ListoBytes[5];
            }

            if (ListoBytes[6] > MeleeByte_22.Items.Count - 1)
            {
                MeleeByte_22.SelectedIndex = (MeleeByte_22.Items.Count - 1);
            }
            else
            {
                MeleeByte_22.SelectedIndex = ListoBytes[6];
            }

            if (ListoBytes[7] > MeleeByte_23.Items.Count - 1)
            {
                MeleeByte_23.SelectedIndex = (MeleeByte_23.Items.Count - 1);
            }
            else
            {
                MeleeByte_23.SelectedIndex = ListoBytes[7];
            }

            if (ListoBytes[8] > MeleeByte_24.Items.Count - 1)
            {
                MeleeByte_24.SelectedIndex = (MeleeByte_24.Items.Count - 1);
            }
            else
            {
                MeleeByte_24.SelectedIndex = ListoBytes[8];
            }

            // Offsets 0x25 to 0x28, four text boxes.
            for (int Bytefixer = 0; Bytefixer < 4; Bytefixer++)
            {
                var trd = controles.Find(x => x.Name.Equals("MeleeByte_" + (0x25 + Bytefixer).ToString("X2")));

                TextBox txt = trd as TextBox;
                txt.Text = ListoFloat[IndexNummys++];
            }

            if (ListoBytes[9] > MeleeByte_29.Items.Count - 1)
            {
                MeleeByte_29.SelectedIndex = (MeleeByte_29.Items.Count - 1);
            }
            else
            {
                MeleeByte_29.SelectedIndex = ListoBytes[9];
            }

            // Offsets 0x2A and 0x2B.
            for (int Bytefixer = 0; Bytefixer < 2; Bytefixer++)
            {
                var yohoho = controles.Find(x => x.Name.Equals("MeleeByte_" + (0x2A + Bytefixer).ToString("X2")));

                TextBox txt = yohoho as TextBox;
                txt.Text = ListoFloat[IndexNummys++];
            }

            if (ListoBytes[10] > MeleeByte_2C.Items.Count - 1)
            {
                MeleeByte_2C.SelectedIndex = (MeleeByte_2C.Items.Count - 1);
            }
            else
            {
                MeleeByte_2C.SelectedIndex = ListoBytes[10];
            }

            // Offsets 0x2D to 0x2F, the last three bytes of the record.
            for (int Bytefixer = 0; Bytefixer < 3; Bytefixer++)
            {
                var efes = controles.Find(x => x.Name.Equals("MeleeByte_" + (0x2D + Bytefixer).ToString("X2")));

                TextBox txt = efes as TextBox;
                txt.Text = ListoFloat[IndexNummys++];
            }
        }

        /// <summary>
        /// Scales one 16-bit melee field across every entry. The button's Name picks the field, and
        /// a disabled sender does nothing.
        /// </summary>
        public void MultiplyMelee(object sender, EventArgs e)
        {
            Control asd = sender as Control;
            string name = asd.Name;

            if (asd.Enabled == true)
            {
                try
                {
                    // The multiplier is parsed with the invariant culture, so "1.5" works on every
                    // locale.
                    float Multipler = float.Parse(MeleeMultiplyBox.Text, CultureInfo.InvariantCulture);
                    // Each case selects entry i and then scales whatever the field's text box
                    // shows. The box must therefore hold entry i's value after the selection
                    // change, and the loop leaves the last entry selected.
                    switch (name)
                    {
                        case "MeleeByte04Btn":
                            //MeleeMinStun
                            for (int i = 0; i < ListaMelee.Items.Count; i++)
                            {
                                ListaMelee.SelectedIndex = i;
                                // The cast truncates toward zero: a multiplier of 1.5 on 333 gives
                                // 499.5 and stores 499, and on -3 gives -4.5 and stores -4.
                                var tmp = (int)(Multipler * Convert.ToInt32(MeleeByte_04.Text));
                                MeleeByte_04.Text = tmp.ToString();
                            }
                            break;

                        case "MeleeByte06Btn":
                            //MeleeMaxStun
                            for (int i = 0; i < ListaMelee.Items.Count; i++)
                            {
                                ListaMelee.SelectedIndex = i;
                                var tmp = (int)(Multipler * Convert.ToInt32(MeleeByte_06.Text));
                                MeleeByte_06.Text = tmp.ToString();
                            }
                            break;

                        case "MeleeByte08Btn":
                            //MeleeStamDmg
                            for (int i = 0; i < ListaMelee.Items.Count; i++)
                            {
                                ListaMelee.SelectedIndex = i;
                                var tmp = (int)(Multipler * Convert.ToInt32(MeleeByte_08.Text));
                                MeleeByte_08.Text = tmp.ToString();
                            }
                            break;

                        case "MeleeByte0ABtn":
                            //MeleeDamage
                            for (int i = 0; i < ListaMelee.Items.Count; i++)
                            {
                                ListaMelee.SelectedIndex = i;
                                var tmp = (int)(Multipler * Convert.ToInt32(MeleeByte_0A.Text));
                                MeleeByte_0A.Text = tmp.ToString();
                            }
                            break;
                    }
                }
                catch (Exception)
                {
                    // A bad multiplier fails before any entry changes. A field that fails to parse
                    // stops the loop midway, and entries already processed keep their scaled text.
                    MessageBox.Show("Something went wrong", "Generic Error Message", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Reloads model data for modelType at the current ModelSelectedIndex through
        /// UpdateModelData.
        /// </summary>
        public void pmdlFile(string modelType)
        {
            UpdateModelData(modelType, ModelSelectedIndex);
        }
    }
}
