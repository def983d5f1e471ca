/*
 * Edits an animation file and a sound bank that are held in temp files, keeping the in-memory
 * AnimList[0] and the bytes in OpenedTempFile in step. Event commands sit in a table of 16-byte
 * records that starts at byte 148. Count, flag and action-frame edits first change
 * AnimList[0].CommandData and then rewrite or patch the file at the matching offset. The batch
 * tools follow 2-byte header offset words, multiplied by 4, to groups of 24-byte records and shift
 * or scale their floats, either in the open file or in every .anm and .canm file of a chosen
 * folder. The audio part parses header and Vagi blocks, cuts each sound out of OpenedTempRaw into
 * VAGAudios, and lists them in AudioSelector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Globalization;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        // Animation Bone
        public void Anim_SelectFrame(object sender, EventArgs e)
        {
            // Values
            if (AnimBoneSelectFrameBox.Items.Count > 0 && AnimBoneSelectFrameBox.SelectedIndex > -1)
            {
                // Bones with a null entry carry no keyframes and are skipped.
                // AnimBoneList.SelectedIndex must also be a valid index here, because it is used
                // before any check on it.
                if (AnimList[0].BoneData[AnimBoneList.SelectedIndex] != null)
                {
                    // Each keyframe is an object[] laid out as [0] bool (false when the frame has
                    // a translation), [1] frame index, [2] rotation as float[4] and [3]
                    // translation as float[3].
                    object[] Properties = AnimList[0].BoneData[AnimBoneList.SelectedIndex].FrameData[AnimBoneSelectFrameBox.SelectedIndex] as object[];
                    AnimFrameIndexBox.Text = Properties[1].ToString();
                    // When [0] is true the frame has no translation, and the translation box keeps
                    // whatever text it had before.
                    if (!(bool)Properties[0])
                    {
                        string TVal_Arg1 = (Properties[3] as float[])[0].ToString(CultureInfo.InvariantCulture);
                        // Y and Z are shown negated, so a stored {1, 2, -0.5} appears as "1 -2
                        // 0.5". InvariantCulture keeps '.' as the decimal mark whatever the system
                        // locale.
                        string TVal_Arg2 = ((Properties[3] as float[])[1] * -1).ToString(CultureInfo.InvariantCulture);
                        string TVal_Arg3 = ((Properties[3] as float[])[2] * -1).ToString(CultureInfo.InvariantCulture);
                        AnimFrameTDataBox.Text = TVal_Arg1 + " " + TVal_Arg2 + " " + TVal_Arg3;
                    }
                    // The four rotation components are shown as stored, without sign changes.
                    string RVal_Arg1 = (Properties[2] as float[])[0].ToString(CultureInfo.InvariantCulture);
                    string RVal_Arg2 = (Properties[2] as float[])[1].ToString(CultureInfo.InvariantCulture);
                    string RVal_Arg3 = (Properties[2] as float[])[2].ToString(CultureInfo.InvariantCulture);
                    string RVal_Arg4 = (Properties[2] as float[])[3].ToString(CultureInfo.InvariantCulture);
                    AnimFrameRData1Box.Text = RVal_Arg1;
                    AnimFrameRData2Box.Text = RVal_Arg2;
                    AnimFrameRData3Box.Text = RVal_Arg3;
                    AnimFrameRData4Box.Text = RVal_Arg4;
                }
            }
        }
        /// <summary>
        /// Resizes the command table to the count box and rebuilds the file around the new table.
        /// Nothing happens when the box already equals CommandAmount.
        /// </summary>
        public void Anim_SetEvents(object sender, EventArgs e)
        {
            // Data In
            if (AnimEventCountBox.Value != (decimal)AnimList[0].CommandAmount)
            {
                // The new array has exactly the requested length, and its slots are filled from
                // the old commands or with fresh ones.
                AnimCommand[] Data = new AnimCommand[(int)AnimEventCountBox.Value];
                // When growing, all old commands are kept in order and new AnimCommand objects
                // fill the rest. When shrinking, only the first N are kept and the tail is
                // dropped.
                if (AnimEventCountBox.Value > AnimList[0].CommandAmount)
                {
                    for (int i = 0; i < AnimList[0].CommandAmount; ++i)
                    {
                        AnimCommand Command = AnimList[0].CommandData[i];
                        Data[i] = Command;
                    }
                    // For example, going from 3 to 5 commands keeps indexes 0 to 2 and creates new
                    // commands at indexes 3 and 4.
                    for (int i = 0; i < (int)AnimEventCountBox.Value - AnimList[0].CommandAmount; ++i)
                    {
                        AnimCommand Command = new AnimCommand();
                        Data[AnimList[0].CommandAmount + i] = Command;
                    }
                }
                else
                {
                    for (int i = 0; i < AnimEventCountBox.Value; ++i)
                    {
                        AnimCommand Command = AnimList[0].CommandData[i];
                        Data[i] = Command;
                    }
                }

                // The model is replaced before the file is written, because the writer loop below
                // reads CommandData for the new count.
                AnimList[0].CommandData = Data;

                // Data Out                
                byte[] BinAnim = File.ReadAllBytes(OpenedTempFile);
                // FileMode.Create truncates the file, so the whole file is rebuilt from the
                // BinAnim snapshot that was read just before.
                using (FileStream FS = new FileStream(OpenedTempFile, FileMode.Create, FileAccess.ReadWrite))
                {
                    BinaryWriter Bin = new BinaryWriter(FS);
                    // The first 148 bytes are the header up to the command table; each command
                    // takes 16 bytes: flag set 1 (4), flag set 2 (4), action frame (2), 2 skipped
                    // bytes, flag set 3 (4), as AnimCommand reads them.
                    Bin.Write(BinAnim, 0, 148);
                    // Writes one 16-byte record per command, in the layout described above.
                    for (int i = 0; i < (int)AnimEventCountBox.Value; ++i)
                    {
                        //--------------- Set 1 ---------------
                        bool[] FlagSet = AnimList[0].CommandData[i].FlagSet_1;
                        // The first pass writes FlagSet_1 and then swaps in FlagSet_2 for the
                        // second pass, so the two sets fill the record's first 8 bytes.
                        for (int j = 0; j < 2; ++j)
                        {
                            _UpdateAnimFlags(Bin, FlagSet);
                            FlagSet = AnimList[0].CommandData[i].FlagSet_2;
                        }
                        Bin.Write(AnimList[0].CommandData[i].ActionFrame);
                        // Two zero bytes fill the gap between the action frame and FlagSet_3.
                        Bin.Write((short)0);
                        FlagSet = AnimList[0].CommandData[i].FlagSet_3;
                        _UpdateAnimFlags(Bin, FlagSet);
                    }
                    // The tail is copied from just after the old table, which is found with the
                    // old CommandAmount. For that reason CommandAmount is only updated further
                    // down. With 2 old commands the tail starts at byte 148 + 32 = 180.
                    Bin.Write(BinAnim, 148 + AnimList[0].CommandAmount * 16, BinAnim.Length - (148 + AnimList[0].CommandAmount * 16));
                    // Byte 1 holds the command count as a single byte.
                    Bin.BaseStream.Position = 1;
                    Bin.Write((byte)AnimEventCountBox.Value);

                    // Offset Set Adjust
                    int DataSize = (int)Bin.BaseStream.Length - BinAnim.Length;
                    // DataSize is the byte growth (or shrink) of the file. Header offsets are
                    // stored in 4-byte units, so it is divided by 4. Adding one command gives 16
                    // bytes, which becomes +4 on each offset.
                    if (DataSize != 0)
                    {
                        DataSize /= 4;
                        // Each 2-byte word from byte 6 to byte 146 is treated as an offset, and a
                        // zero word counts as unused and is left alone. Values are read from the
                        // untouched BinAnim, so each word is adjusted exactly once.
                        for (int i = 6; i < 148; i += 2)
                        {
                            if (BitConverter.ToInt16(BinAnim, i) != 0)
                            {
                                short Data1 = (short)(BitConverter.ToInt16(BinAnim, i) + DataSize);
                                Bin.BaseStream.Position = i;
                                Bin.Write(Data1);
                            }
                        }
                    }
                }
                // The count is updated only after the file is written, so that the tail copy above
                // could locate the old table end.
                AnimList[0].CommandAmount = (int)AnimEventCountBox.Value;
                AnimEventSelectBox.Items.Clear();
                // The event list is rebuilt with 1-based, two-digit labels: "01", "02", and so on.
                for (int i = 0; i < AnimEventCountBox.Value; ++i)
                {
                    AnimEventSelectBox.Items.Add((i + 1).ToString("00"));
                }
            }
        }
        /// <summary>
        /// In WinForms, ItemCheck is raised before the item's checked state changes. Deferring with
        /// BeginInvoke lets the delegate read the new state.
        /// </summary>
        public void Anim_WriteFlags(object sender, ItemCheckEventArgs e)
        {
            this.BeginInvoke(new MethodInvoker(delegate ()
            {
                Anim_WriteFlags_Delegate(sender);
            }));
        }
        void Anim_WriteFlags_Delegate(object sender)
        {
            // Does nothing when there are no events or no event is selected.
            if (AnimEventCountBox.Value <= 0 || AnimEventSelectBox.Items.Count <= 0 || AnimEventSelectBox.SelectedIndex <= -1)
            {
                return;
            }
            // The sender must be a CheckedListBox named "AnimEventFlags<n>"; otherwise the cast or
            // the name parsing fails.
            CheckedListBox CheckedList = sender as CheckedListBox;
            // The flag list index comes from the control name: the part after the letter 's' in
            // "AnimEventFlags<n>", minus one, so list 1 maps to index 0.
            int Index = Convert.ToInt32(CheckedList.Name.Split('s')[1]) - 1;

            // The four lists of a group, eight boxes each, together make up one 32-flag set.
            bool[] IntFlags = new bool[32];
            List<Control> AllControl = GetAllSubControls(AnimEventFlagTabControl);
            // For example, AnimEventFlags6 gives Index 5, which is group 1, so lists 5 to 8 are
            // read into bits 0 to 31 in that order.
            for (int k = 0; k < 4; ++k)
            {
                CheckedListBox List = AllControl.Find(delegate (Control tmpCtrl)
                {
                    // (Index / 4) * 4 + 1 is the 1-based number of the group's first list.
                    return tmpCtrl.Name == "AnimEventFlags" + ((Index / 4) * 4 + k + 1).ToString();
                }) as CheckedListBox;
                for (int q = 0; q < 8; ++q)
                {
                    IntFlags[q + (k * 8)] = List.GetItemChecked(q);
                }
            }
            // Indexes 0 to 3 edit FlagSet_1, 4 to 7 edit FlagSet_2, and 8 to 11 edit FlagSet_3.
            // The new array replaces the command's set rather than being copied into it.
            switch (Index / 4)
            {
                case 0:
                    AnimList[0].CommandData[AnimEventSelectBox.SelectedIndex].FlagSet_1 = IntFlags;
                    break;
                case 1:
                    AnimList[0].CommandData[AnimEventSelectBox.SelectedIndex].FlagSet_2 = IntFlags;
                    break;
                case 2:
                    AnimList[0].CommandData[AnimEventSelectBox.SelectedIndex].FlagSet_3 = IntFlags;
                    break;
            }
            // FlagSet_3 sits at record byte 12, after the action frame and its two pad bytes.
            // Adding 4 moves Index 8 to 12, which gives 12 / 4 * 4 = 12. Sets 1 and 2 stay at
            // bytes 0 and 4.
            if (Index > 7) Index += 4;
            // FileMode.Open keeps the file's length, and only the four flag bytes are overwritten.
            using (FileStream FS = new FileStream(OpenedTempFile, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryWriter Bin = new BinaryWriter(FS);
                // For event index 2 and FlagSet_2, the position is 148 + 32 + 4 = 184.
                Bin.BaseStream.Position = 148 + AnimEventSelectBox.SelectedIndex * 16 + (Index / 4) * 4;
                _UpdateAnimFlags(Bin, IntFlags);
            }
        }
        public void Anim_WriteEventFrame(object sender, EventArgs e)
        {
            if (AnimEventCountBox.Value <= 0 || AnimEventSelectBox.Items.Count <= 0 || AnimEventSelectBox.SelectedIndex <= -1)
            {
                return;
            }
            // The model is updated first, then the file. Convert.ToInt16 throws on text that is
            // not an integer or falls outside the short range.
            AnimList[0].CommandData[AnimEventSelectBox.SelectedIndex].ActionFrame = Convert.ToInt16(AnimEventActionFrameBox.Text);
            using (FileStream FS = new FileStream(OpenedTempFile, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryWriter Bin = new BinaryWriter(FS);
                // The action frame sits at byte 8 of the command's 16-byte record.
                Bin.BaseStream.Position = 148 + AnimEventSelectBox.SelectedIndex * 16 + 8;
                Bin.Write(Convert.ToInt16(AnimEventActionFrameBox.Text));
            }
        }
        /// <summary>
        /// Packs 32 bools into 4 bytes with the lowest bit first. Bit n of byte k is FlagSet[k * 8
        /// + n], so FlagSet must hold at least 32 entries.
        /// </summary>
        public void _UpdateAnimFlags(BinaryWriter Bin, bool[] FlagSet)
        {
            bool[] ConvFlagSet = FlagSet;
            for (int e = 0; e < 32; e += 8)
            {
                int Val = 0;
                for (int n = 0; n < 8; ++n)
                {
                    // For example, if only flags 0 and 3 of a byte are set, the byte is 1 + 8 = 9.
                    if (ConvFlagSet[e + n])
                    {
                        Val = Val + (1 << n);
                    }
                }
                // The bytes are written at the writer's current position in order, so the caller
                // must position the stream first.
                Bin.Write((Byte)Val);
            }
        }
        /// <summary>
        /// Writes a text dump of the command count, the loop frame and every keyframe of each
        /// non-null bone.
        /// </summary>
        public void TESTEXPORT(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = "Choose the path to save the new file";
            sfd.Filter = "TXT File (.txt)|*.txt";
            using (sfd)
            {
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    using (StreamWriter sw = new StreamWriter(sfd.FileName))
                    {
                        // The three header lines come before any bone section.
                        string[] MyText = new string[3];
                        MyText[0] = "# Animation Data Export by BT Studio ~ Modder" + '\0' + '\0' + '\0' + '\0' + '\0' + '\0';
                        MyText[1] = "Commands: " + AnimList[0].CommandAmount;
                        MyText[2] = "Loop Frame: " + AnimList[0].LoopFrame;
                        foreach (string line in MyText)
                        {
                            sw.WriteLine(line);
                        }
                        //Bone
                        for (int i = 0; i < AnimList[0].BoneData.Length; ++i)
                        {
                            // Bones without data get no section at all.
                            if (AnimList[0].BoneData[i] != null)
                            {
                                // The bone's Type, converted to int, indexes the type combo box to
                                // get a display name. The bone's name comes from AnimBoneList at
                                // the same index.
                                string BType = AnimBoneTypeBox.Items[Convert.ToInt32(AnimList[0].BoneData[i].Type)].ToString();
                                MyText = new string[3];
                                MyText[0] = AnimBoneList.Items[i].ToString();
                                MyText[1] = "Type: " + BType;
                                MyText[2] = "Key Frames: " + AnimList[0].BoneData[i].Frames;
                                foreach (string line in MyText)
                                {
                                    sw.WriteLine(line);
                                }
                                //Frames
                                for (int k = 0; k < AnimList[0].BoneData[i].Frames; ++k)
                                {
                                    // Uses the same object[] keyframe layout as Anim_SelectFrame.
                                    object[] Props = AnimList[0].BoneData[i].FrameData[k] as object[];
                                    BType = Props[1].ToString();
                                    // The T block is written only when flag [0] is false.
                                    if (!(bool)(AnimList[0].BoneData[i].FrameData[k] as object[])[0])
                                    {
                                        // Y and Z are negated as on screen, with 12 decimal
                                        // places. For example, {1, 2, -0.5} becomes
                                        // "T:[1.000000000000 -2.000000000000 0.500000000000] ".
                                        BType = BType + " " + 
                                            "T:[" + (Props[3] as float[])[0].ToString("0.000000000000", CultureInfo.InvariantCulture) + " " + ((Props[3] as float[])[1] * -1).ToString("0.000000000000", CultureInfo.InvariantCulture) + " " + ((Props[3] as float[])[2] * -1).ToString("0.000000000000", CultureInfo.InvariantCulture) + "] ";
                                    }
                                    BType = BType + " " + 
                                        "R:[" + (Props[2] as float[])[0].ToString("0.000000000000", CultureInfo.InvariantCulture) + " " + (Props[2] as float[])[1].ToString("0.000000000000", CultureInfo.InvariantCulture) + " " + (Props[2] as float[])[2].ToString("0.000000000000", CultureInfo.InvariantCulture) + " " + (Props[2] as float[])[3].ToString("0.000000000000", CultureInfo.InvariantCulture) + "]";
                                    // Each keyframe takes one line: the frame index, an optional T
                                    // block, then the R block.
                                    sw.WriteLine(BType);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Animation Batch Tools
        public void MultiplyHeight(object sender, EventArgs e)
        {
            // The button name chooses which header offset words are followed.
            string BtnName = (sender as Control).Name;
            if (Anm_YPosition.Text != "")
            {
                // The whole file is edited in memory and written back once at the end.
                byte[] File = System.IO.File.ReadAllBytes(OpenedTempFile);
                int Start = 6;
                int NCount = 0;
                float InputAdjust = 0;
                // The input is negated before it is added, to match the negated Y shown in the
                // editor. For example, "0.5" turns a stored -1.0 into -1.5.
                InputAdjust = float.Parse(Anm_YPosition.Text, CultureInfo.InvariantCulture) * (-1);
                // Anm_ApplyHeight follows two offset words, at bytes 6 and 10. The other two
                // buttons follow one word, at 114 or 110. Any other name gives NCount 0, and the
                // file is rewritten unchanged.
                switch (BtnName)
                {
                    case "Anm_ApplyHeight":
                        Start = 6;
                        NCount = 2;
                        break;
                    case "Anm_ApplyHeightEffect":
                        Start = 114;
                        NCount = 1;
                        break;
                    case "Anm_ApplyHeightOpp":
                        Start = 110;
                        NCount = 1;
                        break;
                }

                    // After the first pass Start becomes 10. Only the two-pass case ever reads it.
                    for (int q = 0; q < NCount; ++q)
                    {
                        // The word is an offset in 4-byte units, so a stored 0x40 points to byte
                        // 0x100.
                        int N = C.TwoByteArrayToInt(Start, File) * 4;
                        // The block is edited only when its first byte is 0; any other value
                        // leaves that block untouched.
                        if (File[N] == 0)
                        {
                            // The record count is the 2-byte value at N + 2.
                            int NN = C.TwoByteArrayToInt(N + 2, File);
                            int Size = 24;
                            for (int n = 0; n < NN; ++n)
                            {
                                // Records start at N + 4 and are 24 bytes each. N + 8 + 24n is
                                // each record's second float, the one adjusted here.
                                int TStart = N + 8 + Size * n;
                                float TVal = C.ByteToFloat(File, TStart) + InputAdjust;
                                // The new value is turned into a string and converted back to 4
                                // bytes by C.StringFloatToByte.
                                byte[] TB = C.StringFloatToByte(TVal.ToString(CultureInfo.InvariantCulture));
                                File[TStart + 0] = TB[0];
                                File[TStart + 1] = TB[1];
                                File[TStart + 2] = TB[2];
                                File[TStart + 3] = TB[3];
                            }
                        }
                        Start = 10;
                    }

                // The message is shown only after the file has been written.
                System.IO.File.WriteAllBytes(OpenedTempFile, File);
                MessageBox.Show("Height Multiplied!", "Process Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Applies the same height shift to every .anm and .canm file in a chosen folder, in place.
        /// </summary>
        public void HeightAllAnims(object sender, EventArgs e)
        {
            string BtnName = (sender as Control).Name;
            if (Anm_YPosition.Text != "")
            {
                // An empty path means no folder was chosen, and nothing happens.
                string AnimPath = F.OpenFolder("Select the folder with all the animations");
                if (AnimPath != "")
                {
                    MessageBox.Show("Please wait, this could take a while", "Long Task", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    bool Found = false;
                    // Directory.EnumerateFiles with no search options lists only the folder's top
                    // level, not its subfolders.
                    foreach (string file in Directory.EnumerateFiles(AnimPath))
                    {
                        // One temp name is reused for every file, so each file overwrites the
                        // previous file's temp copy.
                        var TempAnmPath = Path.GetTempPath() + "animfile";
                        switch (Path.GetExtension(file))
                        {
                            case ".canm":
                                TempAnmPath += ".canm";
                                break;
                            case ".anm":
                                TempAnmPath += ".anm";
                                break;
                        }

                        // The extension comparison is case-sensitive, so a file named ".ANM" is
                        // skipped.
                        if (Path.GetExtension(file) == ".canm" || Path.GetExtension(file) == ".anm")
                        {
                            // Files of 80 bytes or less are skipped and do not count toward Found.
                            if (File.ReadAllBytes(file).Length > 80)
                            {
                                Found = true;
                                switch (Path.GetExtension(file))
                                {
                                    case ".canm":
                                        byte[] CompressedAnim = File.ReadAllBytes(file);
                                        File.WriteAllBytes(TempAnmPath, CompressedAnim);
                                        // A .canm copy is decompressed into the temp folder. The
                                        // next read then expects animfile.anm to be there.
                                        Encrypt.descomprimir(TempAnmPath, Path.GetDirectoryName(TempAnmPath));
                                        break;

                                    case ".anm":
                                        byte[] DecompressedAnim = File.ReadAllBytes(file);
                                        File.WriteAllBytes(TempAnmPath, DecompressedAnim);
                                        break;
                                }

                                // Both branches read temp animfile.anm: the decompressed result
                                // for .canm, or the direct copy for .anm.
                                byte[] File1 = File.ReadAllBytes(Path.Combine(Path.GetTempPath() + "animfile.anm"));
                                int Start = 6;
                                int NCount = 0;
                                float InputAdjust = 0;
                                InputAdjust = float.Parse(Anm_YPosition.Text, CultureInfo.InvariantCulture) * (-1);
                                // The batch buttons use their own names but map to the same
                                // offsets and pass counts as MultiplyHeight.
                                switch (BtnName)
                                {
                                    case "Anm_ApplyAllBtn":
                                        Start = 6;
                                        NCount = 2;
                                        break;
                                    case "Anm_EffectAllBtn":
                                        Start = 114;
                                        NCount = 1;
                                        break;
                                    case "Anm_ApplyHeightOppAll":
                                        Start = 110;
                                        NCount = 1;
                                        break;
                                }

                                    for (int q = 0; q < NCount; ++q)
                                    {
                                        int N = C.TwoByteArrayToInt(Start, File1) * 4;
                                        if (File1[N] == 0)
                                        {
                                            int NN = C.TwoByteArrayToInt(N + 2, File1);
                                            int Size = 24;
                                            for (int n = 0; n < NN; ++n)
                                            {
                                                int TStart = N + 8 + Size * n;
                                                float TVal = C.ByteToFloat(File1, TStart) + InputAdjust;
                                                byte[] TB = C.StringFloatToByte(TVal.ToString(CultureInfo.InvariantCulture));
                                                File1[TStart + 0] = TB[0];
                                                File1[TStart + 1] = TB[1];
                                                File1[TStart + 2] = TB[2];
                                                File1[TStart + 3] = TB[3];
                                            }
                                        }
                                        Start = 10;
                                    }
                                // The edited bytes go back to the source file, recompressed when
                                // the source is a .canm.
                                switch (Path.GetExtension(file))
                                {
                                    case ".canm":
                                        string AnmFile = Path.GetTempPath() + "animfile.anm";
                                        File.WriteAllBytes(AnmFile, File1);
                                        // The copy below takes temp animfile.canm, so this step
                                        // expects comprimir to leave its result at that path.
                                        Encrypt.comprimir(Path.GetFullPath(AnmFile));
                                        System.IO.File.Copy(TempAnmPath, file, true);
                                        break;

                                    case ".anm":
                                        System.IO.File.WriteAllBytes(file, File1);
                                        break;
                                }
                            }
                        }
                    }
                    // Found is true once any qualifying file was processed, even if no block in it
                    // matched.
                    if (Found)
                    {
                        MessageBox.Show("Process Complete!", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show("There were no animations on that folder", "Not Found", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            else
            {
                MessageBox.Show("You have to insert a value first", "Wrong behaviour", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Multiplies the first three floats of each 24-byte record by the entered factor, in the
        /// same blocks MultiplyHeight selects.
        /// </summary>
        public void ScaleAnim(object sender, EventArgs e)
        {
            string BtnName = (sender as Control).Name;
            if (Anm_YPosition.Text != "")
            {
                byte[] File = System.IO.File.ReadAllBytes(OpenedTempFile);
                int Start = 6;
                int NCount = 0;
                float InputAdjust = 0;
                // The factor is used as entered, without negation, unlike the height shift.
                InputAdjust = float.Parse(Anm_YPosition.Text, CultureInfo.InvariantCulture);
                switch (BtnName)
                {
                    case "Anm_ScaleApply":
                        Start = 6;
                        NCount = 2;
                        break;
                    case "Anm_ScaleEffApply":
                        Start = 114;
                        NCount = 1;
                        break;
                    case "Anm_ScaleOppApply":
                        Start = 110;
                        NCount = 1;
                        break;
                }

                    for (int q = 0; q < NCount; ++q)
                    {
                        int N = C.TwoByteArrayToInt(Start, File) * 4;
                        if (File[N] == 0)
                        {
                            int NN = C.TwoByteArrayToInt(N + 2, File);
                            int Size = 24;
                            for (int n = 0; n < NN; ++n)
                            {
                                // The floats at record bytes 0, 4 and 8 (N + 4, N + 8, N + 12) are
                                // each scaled. With a factor of 2, (0.1, -1.0, 0.3) becomes (0.2,
                                // -2.0, 0.6).
                                int TStart = N + 4 + Size * n;
                                float TVal = C.ByteToFloat(File, TStart) * InputAdjust;
                                byte[] TB = C.StringFloatToByte(TVal.ToString(CultureInfo.InvariantCulture));
                                File[TStart + 0] = TB[0];
                                File[TStart + 1] = TB[1];
                                File[TStart + 2] = TB[2];
                                File[TStart + 3] = TB[3];
                                TStart = N + 8 + Size * n;
                                TVal = C.ByteToFloat(File, TStart) * InputAdjust;
                                TB = C.StringFloatToByte(TVal.ToString(CultureInfo.InvariantCulture));
                                File[TStart + 0] = TB[0];
                                File[TStart + 1] = TB[1];
                                File[TStart + 2] = TB[2];
                                File[TStart + 3] = TB[3];
                                TStart = N + 12 + Size * n;
                                TVal = C.ByteToFloat(File, TStart) * InputAdjust;
                                TB = C.StringFloatToByte(TVal.ToString(CultureInfo.InvariantCulture));
                                File[TStart + 0] = TB[0];
                                File[TStart + 1] = TB[1];
                                File[TStart + 2] = TB[2];
                                File[TStart + 3] = TB[3];
                            }
                        }
                        Start = 10;
                    }

                // The scaled file replaces OpenedTempFile in one write.
                System.IO.File.WriteAllBytes(OpenedTempFile, File);
                MessageBox.Show("Height Multiplied!", "Process Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// The folder version of ScaleAnim. It uses the same temp-file round trip for .canm as
        /// HeightAllAnims.
        /// </summary>
        public void ScaleAllAnims(object sender, EventArgs e)
        {
            string BtnName = (sender as Control).Name;
            if (Anm_YPosition.Text != "")
            {
                string AnimPath = F.OpenFolder("Select the folder with all the animations");
                if (AnimPath != "")
                {
                    MessageBox.Show("Please wait, this could take a while", "Long Task", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    bool Found = false;
                    foreach (string file in Directory.EnumerateFiles(AnimPath))
                    {
                        var TempAnmPath = Path.GetTempPath() + "animfile";
                        if (Path.GetExtension(file) == ".canm" || Path.GetExtension(file) == ".anm")
                        {
                            if (File.ReadAllBytes(file).Length > 80)
                            {
                                switch (Path.GetExtension(file))
                                {
                                    case ".canm":
                                        // Found is set inside each case, so only files that pass
                                        // the size check count.
                                        Found = true;
                                        TempAnmPath += ".canm";
                                        byte[] CompressedAnim = File.ReadAllBytes(file);
                                        File.WriteAllBytes(TempAnmPath, CompressedAnim);
                                        Encrypt.descomprimir(TempAnmPath, Path.GetDirectoryName(TempAnmPath));
                                        break;

                                    case ".anm":
                                        Found = true;
                                        TempAnmPath += ".anm";
                                        byte[] DecompressedAnim = File.ReadAllBytes(file);
                                        File.WriteAllBytes(TempAnmPath, DecompressedAnim);
                                        break;
                                }

                                // For .canm this reads the decompressed output, and for .anm the
                                // plain copy.
                                byte[] File1 = File.ReadAllBytes(Path.Combine(Path.GetTempPath() + "animfile.anm"));
                                int Start = 6;
                                int NCount = 0;
                                float InputAdjust = 0;
                                InputAdjust = float.Parse(Anm_YPosition.Text, CultureInfo.InvariantCulture);
                                switch (BtnName)
                                {
                                    case "Anm_ScaleApplyAll":
                                        Start = 6;
                                        NCount = 2;
                                        break;
                                    case "Anm_ScaleEffApplyAll":
                                        Start = 114;
                                        NCount = 1;
                                        break;
                                    case "Anm_ScaleOppApplyAll":
                                        Start = 110;
                                        NCount = 1;
                                        break;
                                }

                                    for (int q = 0; q < NCount; ++q)
                                    {
                                        int N = C.TwoByteArrayToInt(Start, File1) * 4;
                                        if (File1[N] == 0)
                                        {
                                            int NN = C.TwoByteArrayToInt(N + 2, File1);
                                            int Size = 24;
                                            for (int n = 0; n < NN; ++n)
                                            {
                                                // The same three-float scaling as ScaleAnim, applied
                                                // to the temp copy.
                                                int TStart = N + 4 + Size * n;
                                                float TVal = C.ByteToFloat(File1, TStart) * InputAdjust;
                                                byte[] TB = C.StringFloatToByte(TVal.ToString(CultureInfo.InvariantCulture));
                                                File1[TStart + 0] = TB[0];
                                                File1[TStart + 1] = TB[1];
                                                File1[TStart + 2] = TB[2];
                                                File1[TStart + 3] = TB[3];
                                                TStart = N + 8 + Size * n;
                                                TVal = C.ByteToFloat(File1, TStart) * InputAdjust;
                                                TB = C.StringFloatToByte(TVal.ToString(CultureInfo.InvariantCulture));
                                                File1[TStart + 0] = TB[0];
                                                File1[TStart + 1] = TB[1];
                                                File1[TStart + 2] = TB[2];
                                                File1[TStart + 3] = TB[3];
                                                TStart = N + 12 + Size * n;
                                                TVal = C.ByteToFloat(File1, TStart) * InputAdjust;
                                                TB = C.StringFloatToByte(TVal.ToString(CultureInfo.InvariantCulture));
                                                File1[TStart + 0] = TB[0];
                                                File1[TStart + 1] = TB[1];
                                                File1[TStart + 2] = TB[2];
                                                File1[TStart + 3] = TB[3];
                                            }
                                        }
                                        Start = 10;
                                    }
                                switch (Path.GetExtension(file))
                                {
                                    case ".canm":
                                        string AnmFile = Path.GetTempPath() + "animfile.anm";
                                        File.WriteAllBytes(AnmFile, File1);
                                        Encrypt.comprimir(Path.GetFullPath(AnmFile));
                                        // The recompressed temp animfile.canm overwrites the
                                        // source file.
                                        System.IO.File.Copy(TempAnmPath, file, true);
                                        break;

                                    case ".anm":
                                        System.IO.File.WriteAllBytes(file, File1);
                                        break;
                                }
                            }
                        }
                    }
                    if (Found)
                    {
                        MessageBox.Show("Process Complete!", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show("There were no animations on that folder", "Not Found", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            else
            {
                MessageBox.Show("You have to insert a value first", "Wrong behaviour", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        // Camera
        public void ImportFrames(object sender, EventArgs e)
        {
            // Both text boxes must be filled before a file is asked for.
            if(string.IsNullOrEmpty(Anm_FrNumber.Text))
            {
                MessageBox.Show("Insert a value for the" + "\n" + "Starting Frame to replace", "Missing Value", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            if(string.IsNullOrEmpty(Anm_FrAmount.Text))
            {
                MessageBox.Show("Insert a value for the" + "\n" + "Amount of Frames to replace", "Missing Value", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // The starting frame is typed 1-based and used 0-based. Convert.ToInt32 throws on text
            // that is not a number.
            int ImportIndex = Convert.ToInt32(Anm_FrNumber.Text) - 1;
            int ImportAmount = Convert.ToInt32(Anm_FrAmount.Text);
            byte[] Frame = new byte[8];
            // The camera track offset words start at byte 0xC, two bytes apart.
            int Start = 0xC;

            string FileFilter = "1 Frame Animation File (*.anm)|*.anm";
            string Tittle = "Open a Animation File";
            string ImportFile = F.OpenFile(FileFilter, Tittle, "");
            if(ImportFile != "")
            {
                // Only an .anm file is accepted as the source. Any other choice shows a message
                // and changes nothing.
                if(Path.GetExtension(ImportFile) == ".anm")
                {
                    byte[] File1 = System.IO.File.ReadAllBytes(OpenedTempFile);
                    byte[] File2 = System.IO.File.ReadAllBytes(ImportFile);
                    // 0x34 means 52 tracks, each with its own offset word, in both files.
                    for (int q = 0; q < 0x34; ++q)
                    {
                        // Offset word × 4 + 4 gives the byte where the track's 8-byte frames
                        // begin.
                        int File1_Cam_Data = C.TwoByteArrayToInt(Start, File1) * 4 + 4;
                        int File2_Cam_Data = C.TwoByteArrayToInt(Start, File2) * 4 + 4;
                        int Column = 0;
                        for (int k = 0; k < Frame.Length; ++k)
                        {
                            // Only the source track's first frame is taken.
                            Frame[k] = File2[File2_Cam_Data + k];
                        }
                        // That frame is written Amount times from the start frame on. Start 3 with
                        // Amount 2 writes at track base + 16 and base + 24.
                        for (int n = 0; n < ImportAmount; ++n)
                        {
                            for (int x = 0; x < Frame.Length; ++x)
                            {
                                File1[File1_Cam_Data + (8 * ImportIndex) + Column + x] = Frame[x];
                            }
                            Column += 8;                
                        }
                        // Moves to the next track's offset word.
                        Start += 2;
                    }
                    // The target file is saved once, after all 52 tracks are patched.
                    System.IO.File.WriteAllBytes(OpenedTempFile, File1);
                    MessageBox.Show("Imported Successfully", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Please, Select a Camera Container file", "Wrong File!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }
        }
        // Audio
        public void ReadSCEIData()
        {
            // Any exception while parsing is caught below and reported as bad data.
            try
            {
                // The list and VAGAudios are cleared first, so a failed parse leaves them empty or
                // partly filled.
                AudioSelector.BeginUpdate();
                AudioSelector.Items.Clear();
                VAGAudios.Clear();

                // OpenedTempFile holds the tables, and OpenedTempRaw holds the sound data they
                // point into.
                byte[] Data = System.IO.File.ReadAllBytes(OpenedTempFile);
                byte[] RawData = System.IO.File.ReadAllBytes(OpenedTempRaw);
                // The 4-byte int at byte 8 gives the absolute position of the header block.
                int SCEIHeadIndex = C.GetIntFrom4Bytes(8, Data);
                byte[] SCEIHead = new byte[8];
                System.Array.Copy(Data, SCEIHeadIndex, SCEIHead, 0, 8);
                // The 8 bytes at that position must match the header identifier before anything
                // else is read.
                if (Encoding.ASCII.GetString(SCEIHead) == "IECSdaeH") //HeadAeds = SCEIHead
                {
                    // These header fields are stored on the form. ADPCMLenght is used below as the
                    // end of the last sound.
                    SCEIHeadLenght = C.GetIntFrom4Bytes(SCEIHeadIndex + 8, Data);
                    DataEnd = C.GetIntFrom4Bytes(SCEIHeadIndex + 12, Data);
                    ADPCMLenght = C.GetIntFrom4Bytes(SCEIHeadIndex + 16, Data);
                    SCEIProgIndex = C.GetIntFrom4Bytes(SCEIHeadIndex + 20, Data);
                    SCEISetIndex = C.GetIntFrom4Bytes(SCEIHeadIndex + 24, Data);
                    SCEISmplIndex = C.GetIntFrom4Bytes(SCEIHeadIndex + 28, Data);
                    SCEIVagiIndex = C.GetIntFrom4Bytes(SCEIHeadIndex + 32, Data);
                    SCEISetbIndex = C.GetIntFrom4Bytes(SCEIHeadIndex + 36, Data);
                    System.Array.Copy(Data, SCEIVagiIndex, SCEIHead, 0, 8);
                    if (Encoding.ASCII.GetString(SCEIHead) == "IECSigaV") //VagiAigs = SCEIVagi
                    {
                        int VagiUnknow = C.GetIntFrom4Bytes(SCEIVagiIndex + 8, Data);
                        // The stored value is one less than the number of entries, so 1 is added.
                        int VagiAmount = C.GetIntFrom4Bytes(SCEIVagiIndex + 12, Data) + 1;
                        string[] VAGCharsGenerated = new String[VagiAmount];

                        //VAG Naming
                        if (VagiAmount == 0x39) //PS2 Events Sound Banks have a amount of 57 bins
                        {
                            // At 0x39 entries the predefined VAGChars names are used; otherwise
                            // names are generated.
                            VAGCharsGenerated = VAGChars;
                        }
                        else
                        {
                            for (int i = 0; i < VagiAmount; i++)
                            {
                                // Generated names combine a 0-based and a 1-based number, for
                                // example "0. Audio1".
                                VAGCharsGenerated[i] = i + ". Audio" + (i + 1);
                            }
                        }

                        for (int i = 0; i < VagiAmount; i++) //Fill VAG Audio List
                        {
                            // The offset table starts 16 bytes into the Vagi block, with one
                            // 4-byte entry per sound. The offsets are relative to the block start.
                            int VAGOffset = C.GetIntFrom4Bytes(SCEIVagiIndex + 16 + i * 4, Data);
                            int VAGPos = C.GetIntFrom4Bytes(SCEIVagiIndex + VAGOffset, Data);
                            // The frequency is the 2-byte value 4 bytes into the entry. A nonzero
                            // byte at 6 marks the sound as looping.
                            Int16 VAGFrequency = System.BitConverter.ToInt16(Data, SCEIVagiIndex + VAGOffset + 4);
                            bool Looping = false;
                            if (Data[SCEIVagiIndex + VAGOffset + 6] != 0) { Looping = true; }
                            int VAGSize;
                            // For every entry but the last, the int 8 bytes into the entry is
                            // taken as the end position; the last sound ends at ADPCMLenght.
                            if (i != VagiAmount - 1)
                            {
                                VAGSize = C.GetIntFrom4Bytes(SCEIVagiIndex + VAGOffset + 8, Data);
                            }
                            else
                            {
                                VAGSize = ADPCMLenght;
                            }

                            //Retrieve VAG Data
                            byte[] RawVAGData = new byte[VAGSize - VAGPos];
                            // The data runs from VAGPos up to the end value. A position of 0x100
                            // with an end of 0x400 copies 0x300 bytes from RawData.
                            for (int k = 0; k < RawVAGData.Length; k++)
                            {
                                RawVAGData[k] = RawData[VAGPos + k];
                            }
                            VAGSound VAG = new VAGSound(VAGOffset, VAGPos, VAGFrequency, Looping, RawVAGData);
                            VAGAudios.Add(VAG);
                            AudioSelector.Items.Add(i.ToString("000") + ". " + VAGCharsGenerated[i]);
                        }
                        AudioSelector.EndUpdate();
                        // If an index is still selected, the boxes are refreshed directly;
                        // otherwise the first sound is selected.
                        if (AudioSelector.SelectedIndex != -1 && AudioSelector.SelectedIndex <= AudioSelector.Items.Count)
                        {
                            SelectAudio(null, null);
                        }
                        else
                        {
                            AudioSelector.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        AudioSelector.EndUpdate();
                        MessageBox.Show("SCEIVagi Identifier not found", "Missing Magic Identifier", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                }
                else
                {
                    AudioSelector.EndUpdate();
                    MessageBox.Show("SCEIHead Identifier not found", "Missing Magic Identifier", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            catch (Exception)
            {
                // EndUpdate is called on this path too, so the list is not left in update mode
                // after a failure.
                AudioSelector.EndUpdate();
                MessageBox.Show("There is something wrong with the file", "Wrong Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        /// <summary>
        /// Shows the selected sound's frequency, loop flag and data length in bytes. SelectedIndex
        /// must be a valid VAGAudios index.
        /// </summary>
        public void SelectAudio(object sender, EventArgs e)
        {
            AudioFQBox.Text = VAGAudios[AudioSelector.SelectedIndex].Frequency.ToString();
            AudioLoop.Checked = VAGAudios[AudioSelector.SelectedIndex].Loop;
            AudioLengthBox.Text = VAGAudios[AudioSelector.SelectedIndex].ADPCM.Length.ToString();
        }
    }
}
