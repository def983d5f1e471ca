/*
 * Shows the stored data for one entry of a binary file in five read-only text boxes, one per
 * table, in response to list box selections. GetFOD_Data opens the file named by OpenedTempFile,
 * jumps past the tables that come before the chosen one using each table's length header, and then
 * scans that table's entries for the selected ID. Tables 1 to 3 are decoded inline. For tables 4
 * and 5, the reader is handed, positioned just past the matched ID, to Get_FOD_Item_Data, which
 * walks the entry's labelled sub items and instructions. Dispose releases the form's designer
 * components.
 */
namespace Packing_Tool
{
    using Microsoft.WindowsAPICodePack.Dialogs;
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    public partial class MainCode : Form
    {
        /// <summary>
        /// Shared selection handler for the five FOD list boxes. The sender's Name picks the table,
        /// and any other sender name returns without touching any text box. It expects a ListBox
        /// whose selected item reads as words separated by spaces, with the numeric ID second. For
        /// example, "Item 12" gives ID 12, and a missing or non-numeric second word makes int.Parse
        /// or the index throw.
        /// </summary>
        public void GetFOD_Data(object sender, EventArgs e)
        {
            string name = (sender as Control).Name;
            int num = int.Parse((sender as ListBox).SelectedItem.ToString().Split(new char[] { ' ' })[1]);
            // The file is opened read/write, but this method only reads and seeks. The using
            // blocks close it on every return path, including the early return in table 1.
            using (FileStream stream = new FileStream(OpenedTempFile, FileMode.Open, FileAccess.ReadWrite))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Each table header is an int16 type tag, an int16 entry count and an int32
                    // body length in bytes. The first header starts at byte 8.
                    stream.Seek(8L, SeekOrigin.Begin);
                    short num2 = reader.ReadInt16();
                    short num3 = reader.ReadInt16();
                    int count = reader.ReadInt32();
                    // Each branch first sets its text box to the not-found message, so the message
                    // stays if the type tag does not match or no entry has the ID.
                    if (name == "FOD_Table_1_ItemList")
                    {
                        this.FOD_Table_1_Item_Value.Text = "Item ID Not Found";
                        if (num2 == 2)
                        {
                            // Table 1 entries are an int32 ID, an int32 data length and that many
                            // data bytes. A non-matching entry is skipped by reading past its
                            // length, which keeps the reader aligned on the next ID.
                            for (int i = 0; i < num3; i++)
                            {
                                if (reader.ReadInt32() == num)
                                {
                                    int num5 = reader.ReadInt32();
                                    byte[] bytes = reader.ReadBytes(num5);
                                    // The data bytes of any length are turned into one integer by
                                    // the helper C and shown with invariant culture formatting.
                                    this.FOD_Table_1_Item_Value.Text = this.C.GetIntFromByteArray(bytes).ToString(CultureInfo.InvariantCulture);
                                    return;
                                }
                                int num6 = reader.ReadInt32();
                                reader.ReadBytes(num6);
                            }
                        }
                    }
                    else if (name == "FOD_Table_2_ItemList")
                    {
                        this.FOD_Table_2_Item_Data.Text = "Item ID Not Found";
                        // Skips table 1's body using the length from the first header, which lands
                        // on table 2's header.
                        stream.Seek((long)count, SeekOrigin.Current);
                        num2 = reader.ReadInt16();
                        num3 = reader.ReadInt16();
                        count = reader.ReadInt32();
                        if (num2 == 3)
                        {
                            // Table 2 entries are an int16 ID, an int16 value, an int32 length and
                            // the data. The first four data bytes hold an int16 width at offset 0
                            // and an int16 height at offset 2.
                            for (int num7 = 0; num7 < num3; num7++)
                            {
                                if (reader.ReadInt16() == num)
                                {
                                    short num8 = reader.ReadInt16();
                                    int num9 = reader.ReadInt32();
                                    byte[] byteArray = reader.ReadBytes(num9);
                                    // BitConverter reads these with the machine's byte order,
                                    // while BinaryReader always reads little-endian.
                                    short num10 = BitConverter.ToInt16(byteArray, 0);
                                    short num11 = BitConverter.ToInt16(byteArray, 2);
                                    StringBuilder builder = new StringBuilder();
                                    builder.AppendLine("Value: " + num8);
                                    builder.AppendLine("Image Width: " + num10);
                                    builder.AppendLine("Image Height: " + num11);
                                    this.FOD_Table_2_Item_Data.Text = builder.ToString();
                                    break;
                                }
                                reader.ReadInt16();
                                int num12 = reader.ReadInt32();
                                reader.ReadBytes(num12);
                            }
                        }
                    }
                    else
                    {
                        int num13;
                        if (name == "FOD_Table_3_ItemList")
                        {
                            this.FOD_Table_3_Item_Data.Text = "Item ID Not Found";
                            // Each header-plus-skip pair moves past one whole table, so two of
                            // them reach table 3's header.
                            stream.Seek((long)count, SeekOrigin.Current);
                            num2 = reader.ReadInt16();
                            num3 = reader.ReadInt16();
                            count = reader.ReadInt32();
                            stream.Seek((long)count, SeekOrigin.Current);
                            num2 = reader.ReadInt16();
                            num3 = reader.ReadInt16();
                            count = reader.ReadInt32();
                            if (num2 == 4)
                            {
                                for (num13 = 0; num13 < num3; num13++)
                                {
                                    if (reader.ReadInt16() == num)
                                    {
                                        short num28 = reader.ReadInt16();
                                        int num29 = reader.ReadInt32();
                                        byte[] buffer = reader.ReadBytes(num29);
                                        // Table 3 data starts with an int16 sub-item count,
                                        // followed by 24-byte records from offset 2. For example,
                                        // a count of 2 means records at offsets 2 and 26, and the
                                        // data must then be at least 50 bytes long.
                                        short num30 = BitConverter.ToInt16(buffer, 0);
                                        int num14 = 2;
                                        StringBuilder builder2 = new StringBuilder();
                                        builder2.AppendLine("Value: " + num28);
                                        for (int num23 = 0; num23 < num30; num23++)
                                        {
                                            builder2.AppendLine("Sub Item: " + num23);
                                            // Record layout: int32 image object ID at +0, four
                                            // single bytes at +4..+7, then four int32 modifiers at
                                            // +8, +12, +16 and +20.
                                            int num31 = BitConverter.ToInt32(buffer, num14);
                                            byte num15 = buffer[num14 + 4];
                                            byte num16 = buffer[num14 + 5];
                                            byte num17 = buffer[num14 + 6];
                                            byte num18 = buffer[num14 + 7];
                                            int num19 = BitConverter.ToInt32(buffer, num14 + 8);
                                            int num20 = BitConverter.ToInt32(buffer, num14 + 12);
                                            int num21 = BitConverter.ToInt32(buffer, num14 + 16);
                                            int num22 = BitConverter.ToInt32(buffer, num14 + 20);
                                            builder2.AppendLine("Image Object ID: " + num31);
                                            // The colour bytes are printed in the order +4, +7,
                                            // +6, +5, not in file order.
                                            builder2.AppendLine("ARGB: " + num15 + " " + num18 + " " + num17 + " " + num16);
                                            builder2.AppendLine("Item Width Left Modifier: " + num19);
                                            builder2.AppendLine("Item Width Right Modifier: " + num20);
                                            builder2.AppendLine("Item Height Up Modifier: " + num21);
                                            builder2.AppendLine("Item Height Down Modifier: " + num22);
                                            // Advances to the next 24-byte record.
                                            num14 += 24;
                                        }
                                        this.FOD_Table_3_Item_Data.Text = builder2.ToString();
                                        break;
                                    }
                                    reader.ReadInt16();
                                    int num24 = reader.ReadInt32();
                                    reader.ReadBytes(num24);
                                }
                            }
                        }
                        else
                        {
                            int num25;
                            if (name == "FOD_Table_4_ItemList")
                            {
                                this.FOD_Table_4_Item_Data.Text = "Item ID Not Found";
                                // Here each header's two int16 fields are consumed as one int32
                                // because only the length is needed. Three skips reach the fourth
                                // header, which must carry type 6.
                                stream.Seek((long)count, SeekOrigin.Current);
                                reader.ReadInt32();
                                count = reader.ReadInt32();
                                stream.Seek((long)count, SeekOrigin.Current);
                                reader.ReadInt32();
                                count = reader.ReadInt32();
                                stream.Seek((long)count, SeekOrigin.Current);
                                num2 = reader.ReadInt16();
                                num3 = reader.ReadInt16();
                                count = reader.ReadInt32();
                                if (num2 == 6)
                                {
                                    for (num25 = 0; num25 < num3; num25++)
                                    {
                                        if (reader.ReadInt16() == num)
                                        {
                                            // On a match the reader sits just after the ID, at the
                                            // entry's int16 field, which Get_FOD_Item_Data reads
                                            // first.
                                            this.Get_FOD_Item_Data(this.FOD_Table_4_Item_Data, reader);
                                            break;
                                        }
                                        reader.ReadInt16();
                                        int num26 = reader.ReadInt32();
                                        reader.ReadBytes(num26);
                                    }
                                }
                            }
                            else
                            {
                                if (name != "FOD_Table_5_ItemList")
                                {
                                    return;
                                }
                                this.FOD_Table_5_Item_Data.Text = "Item ID Not Found";
                                // Table 5 uses four skips to reach the fifth header, which must
                                // carry type 7. Its entries use the same layout and decoder as
                                // table 4.
                                stream.Seek((long)count, SeekOrigin.Current);
                                reader.ReadInt32();
                                count = reader.ReadInt32();
                                stream.Seek((long)count, SeekOrigin.Current);
                                reader.ReadInt32();
                                count = reader.ReadInt32();
                                stream.Seek((long)count, SeekOrigin.Current);
                                reader.ReadInt32();
                                count = reader.ReadInt32();
                                stream.Seek((long)count, SeekOrigin.Current);
                                num2 = reader.ReadInt16();
                                num3 = reader.ReadInt16();
                                count = reader.ReadInt32();
                                if (num2 == 7)
                                {
                                    for (num25 = 0; num25 < num3; num25++)
                                    {
                                        if (reader.ReadInt16() == num)
                                        {
                                            this.Get_FOD_Item_Data(this.FOD_Table_5_Item_Data, reader);
                                            break;
                                        }
                                        reader.ReadInt16();
                                        int num27 = reader.ReadInt32();
                                        reader.ReadBytes(num27);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decodes one table 4 or 5 entry from the reader's current position and writes the text
        /// into FOD_Data. The entry is a sequence of sub items, each made of a null-terminated
        /// label, an int16 byte length and an instruction stream of that length. A sub item with
        /// length 0 ends the sequence.
        /// </summary>
        public void Get_FOD_Item_Data(RichTextBox FOD_Data, BinaryReader BinRead)
        {
            short num = BinRead.ReadInt16();
            // Skips the entry's int32 data length. Sub items are then read one after another
            // without using it.
            BinRead.ReadInt32();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("Layer Count: " + num);
            short num2 = 0;
            // Starts at -1 so that, after the loop, num3 counts only the non-empty sub items. For
            // example, two sub items plus the zero-length terminator run three passes and leave
            // num3 = 2, while the terminator is still listed as "Sub Item: 3".
            int num3 = -1;
            do
            {
                num3++;
                string str = "";
                // The label is read one character at a time until a NUL character. ReadChar
                // decodes with the reader's encoding, which is UTF-8 for a reader made without
                // one.
                for (char ch = BinRead.ReadChar(); ch != '\0'; ch = BinRead.ReadChar())
                {
                    str = str + ch;
                }
                num2 = BinRead.ReadInt16();
                // Marks where this sub item's instruction bytes start. num5 + num2 is its end, and
                // that end is used both by the loop condition and by the later seek.
                int num5 = (int)BinRead.BaseStream.Position;
                builder.AppendLine("Sub Item: " + (num3 + 1));
                builder.AppendLine("Label: " + str);
                builder.AppendLine("Sub Item Length: " + num2);
                if (num2 != 0)
                {
                    int num6 = 0;
                    do
                    {
                        builder.AppendLine("");
                        // The frame number is zero-padded to two digits, so the first instruction
                        // is labelled "Anime Frame 00 - ".
                        string str2 = "Anime Frame " + num6.ToString("00") + " - ";
                        num6++;
                        short num7 = BinRead.ReadInt16();
                        builder.AppendLine("Instruction Type: " + num7.ToString("X2"));
                        // Types 4, 5 and 12 stop decoding this sub item. Any rest is skipped by
                        // the seek after the loop.
                        if ((num7 == 4) || (num7 == 5) || (num7 == 12))
                        {
                            break;
                        }
                        if (num7 == 26)
                        {
                            // Instruction 26 is followed by one flag byte. C.ByteToBoolArray
                            // splits it, and flags 1, 2 and 3 decide which optional fields follow.
                            bool[] flagArray = this.C.ByteToBoolArray(BinRead.ReadBytes(1), 0);
                            builder.AppendLine(str2 + "Flag [Unknown] = " + flagArray[0]);
                            builder.AppendLine(str2 + "Flag [Reference ID] = " + flagArray[1]);
                            builder.AppendLine(str2 + "Flag [Transform Data] = " + flagArray[2]);
                            builder.AppendLine(str2 + "Flag [Color Data] = " + flagArray[3]);
                            builder.AppendLine(str2 + "Flag [Unknown] = " + flagArray[4]);
                            builder.AppendLine(str2 + "Flag [Label] = " + flagArray[5]);
                            builder.AppendLine(str2 + "Flag [Unknown] = " + flagArray[6]);
                            builder.AppendLine(str2 + "Flag [Unknown] = " + flagArray[7]);
                            // Flag 1 adds an int16 buffer table ID, a reference type byte and an
                            // int16 ID. The ID is labelled only for reference types 4 and 6, but
                            // it is read for every type.
                            if (flagArray[1])
                            {
                                short num8 = BinRead.ReadInt16();
                                byte num9 = BinRead.ReadByte();
                                short num10 = BinRead.ReadInt16();
                                builder.AppendLine(str2 + "Item Buffer Table ID: " + num8);
                                builder.AppendLine(str2 + "Item Reference Type: " + num9);
                                if (num9 == 4)
                                {
                                    builder.AppendLine(str2 + "Item Reference Image ID: " + num10);
                                }
                                else if (num9 == 6)
                                {
                                    builder.AppendLine(str2 + "Item Reference FOD6 ID: " + num10);
                                }
                            }
                            if (flagArray[2])
                            {
                                // Flag 2 adds a second flag byte whose first six flags name scale,
                                // skew and position modifiers. Only the names are listed; no
                                // modifier values are read.
                                bool[] flagArray2 = this.C.ByteToBoolArray(BinRead.ReadBytes(1), 0);
                                if (flagArray2[0] || flagArray2[4])
                                {
                                    if (flagArray2[0])
                                    {
                                        builder.AppendLine(str2 + "X Scale Modifier: ");
                                    }
                                    if (flagArray2[4])
                                    {
                                        builder.AppendLine(str2 + "Y Scale Modifier: ");
                                    }
                                }
                                if (flagArray2[1] || flagArray2[3])
                                {
                                    if (flagArray2[1])
                                    {
                                        builder.AppendLine(str2 + "X Skew Modifier: ");
                                    }
                                    if (flagArray2[3])
                                    {
                                        builder.AppendLine(str2 + "Y Skew Modifier: ");
                                    }
                                }
                                if (flagArray2[2] || flagArray2[5])
                                {
                                    if (flagArray2[2])
                                    {
                                        builder.AppendLine(str2 + "X Position Modifier: ");
                                    }
                                    if (flagArray2[5])
                                    {
                                        builder.AppendLine(str2 + "Y Position Modifier: ");
                                    }
                                }
                                // If any of the six transform flags is set, decoding of this sub
                                // item stops here. The seek to num5 + num2 then steps over the
                                // unread transform bytes.
                                if (flagArray2[0] || flagArray2[1] || flagArray2[2] || flagArray2[3] || flagArray2[4] || flagArray2[5])
                                {
                                    break;
                                }
                            }
                            // Inside do-while, continue jumps to the position test, so an
                            // instruction with no colour flag goes straight on to the next
                            // instruction.
                            if (!flagArray[3])
                            {
                                continue;
                            }
                            // With the colour flag set, one more byte is read and discarded, and
                            // decoding of the sub item ends.
                            this.C.ByteToBoolArray(BinRead.ReadBytes(1), 0);
                            break;
                        }
                        // Types 28 and 1 also end the sub item. Any other type is taken as a bare
                        // int16, and the next instruction is read right after it, until the
                        // position reaches num5 + num2 exactly.
                        if ((num7 == 28) || (num7 == 1))
                        {
                            break;
                        }
                    }
                    while (BinRead.BaseStream.Position != (num5 + num2));
                }
                builder.AppendLine("");
                // Always continues from the end of the current sub item, whether decoding stopped
                // early or not, so the next label is read from the right offset.
                BinRead.BaseStream.Seek((long)(num5 + num2), SeekOrigin.Begin);
            }
            while (num2 != 0);
            // Added last because the total is known only after the terminator is reached, and it
            // is formatted to three digits, such as "002".
            builder.Insert(0, "Total Sub Items: " + num3.ToString("000") + "\n");
            FOD_Data.Text = builder.ToString();
        }

        /// <summary>
        /// Standard Form disposal: when called with disposing true, the designer component
        /// container is disposed before the base Form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
