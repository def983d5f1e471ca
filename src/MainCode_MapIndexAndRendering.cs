/*
 * Replaces one section of a map's main data with an imported binary file, then shifts every stored
 * offset that points past it. The map stores offsets as 32-bit counts of 4-byte words, so header
 * slots and table pointers are multiplied by 4 to get byte positions. GenerateRenderingFile
 * splices the new bytes into the temp file on disk and then calls FixMAPIndexData. FixMAPIndexData
 * walks the header and each section's nested tables from the first moved section onward. Each
 * pointer goes through UpdateMapIndexData, and the tree reached from header slot 0x50 is walked by
 * the recursive FixMAPRenderingSection.
 */
using System;
using System.Windows;
using System.Globalization;
using System.IO;
using System.Reflection.Emit;
using System.Resources;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Drawing.Imaging;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        /// <summary>
        /// Byte offset of a map's DBT: the word offset stored at 0x54, or at 0x58 in maps whose
        /// first byte is 9 or 0x10.
        /// </summary>
        private int GetMapDBTOffset(byte[] MapFile)
        {
            // For example, a stored word of 0x100 gives a byte offset of 0x400.
            return C.GetIntFrom4Bytes((MapFile[0] == 9 || MapFile[0] == 0x10) ? 0x58 : 0x54, MapFile) * 4;
        }

        /// <summary>
        /// SectionStart picks the first section whose pointers shift, and difference is the byte
        /// shift, which may be negative. Cases fall through with goto case, so starting at N also
        /// adjusts every later section up to 9. They follow the physical order of the header slots
        /// 0x14, 0x34, 0x1C, 0x2C, 0x24, 0x54, 0x50, 0x3C, 0x48, 0x40.
        /// </summary>
        private void FixMAPIndexData(int difference, int SectionStart)
        {
            using (FileStream sw = new FileStream(OpenedTempFile, FileMode.OpenOrCreate))
            {
                // Reader and writer share the one stream, so every read and write happens at its
                // current position, which each Seek sets.
                BinaryReader BinRead = new BinaryReader(sw);
                BinaryWriter BinWrite = new BinaryWriter(sw);
                switch (SectionStart)
                {
                    case 0:
                        // Each case updates its header slot first and only then reads the count
                        // and start back from the header. The start it reads is therefore the
                        // shifted one, where the table lies after the splice; reversing the order
                        // would walk the table at its old address.
                        sw.Seek(0x14, SeekOrigin.Begin);
                        UpdateMapIndexData(sw, BinRead, BinWrite, 0x14, difference);
                        sw.Seek(0x10, SeekOrigin.Begin);
                        // The count at 0x10 and the start at 0x14 are adjacent, so the second read
                        // continues right after the first.
                        int SectionCount = BinRead.ReadInt32();
                        int SectionStart2 = BinRead.ReadInt32() * 4;
                        for (int i = 0; i < SectionCount; i++)
                        {
                            // Entries are 0x10 bytes with a pointer at +4; for example, entry 2 of
                            // a table at 0x800 has its pointer at 0x824.
                            sw.Seek(SectionStart2 + (i * 0x10) + 4, SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart2 + (i * 0x10) + 4, difference);
                        }
                        goto case 1;
                    case 1:
                        sw.Seek(0x34, SeekOrigin.Begin);
                        UpdateMapIndexData(sw, BinRead, BinWrite, 0x34, difference);
                        sw.Seek(0x30, SeekOrigin.Begin);
                        SectionCount = BinRead.ReadInt32();
                        SectionStart2 = BinRead.ReadInt32() * 4;
                        for (int i = 0; i < SectionCount; i++)
                        {
                            // Entries here are 0x50 bytes, with the pointer at +0x44.
                            sw.Seek(SectionStart2 + (i * 0x50) + 4 + 0x40, SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart2 + (i * 0x50) + 4 + 0x40, difference);
                        }
                        goto case 2;
                    case 2:
                        sw.Seek(0x1C, SeekOrigin.Begin);
                        UpdateMapIndexData(sw, BinRead, BinWrite, 0x1C, difference);
                        sw.Seek(0x18, SeekOrigin.Begin);
                        SectionCount = BinRead.ReadInt32();
                        SectionStart2 = BinRead.ReadInt32() * 4;
                        for (int i = 0; i < SectionCount; i++)
                        {
                            sw.Seek(SectionStart2 + (i * 0x8) + 4, SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart2 + (i * 0x8) + 4, difference);
                            // Entries are 8 bytes, with a 16-bit count at +2 and a pointer at +4.
                            // The pointer is read only after its update, so it gives the moved
                            // table.
                            sw.Seek(SectionStart2 + (i * 0x8) + 0x2, SeekOrigin.Begin);
                            int SectionCount2 = BinRead.ReadInt16();
                            sw.Seek(SectionStart2 + (i * 0x8) + 4, SeekOrigin.Begin);
                            int SectionStart3 = BinRead.ReadInt32() * 4;
                            for (int j = 0; j < SectionCount2; j++)
                            {
                                // Sub-entries are 0x10 bytes, with pointers at +8 and +4 and a
                                // 16-bit count at +2. The updated +4 pointer leads to an innermost
                                // table whose 0x10-byte entries hold pointers at +4 and +8.
                                sw.Seek(SectionStart3 + (j * 0x10) + 8, SeekOrigin.Begin);
                                UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart3 + (j * 0x10) + 8, difference);
                                sw.Seek(SectionStart3 + (j * 0x10) + 4, SeekOrigin.Begin);
                                UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart3 + (j * 0x10) + 4, difference);
                                sw.Seek(SectionStart3 + (j * 0x10) + 4, SeekOrigin.Begin);
                                int SectionStart4 = BinRead.ReadInt32() * 4;
                                sw.Seek(SectionStart3 + (j * 0x10) + 2, SeekOrigin.Begin);
                                int SectionCount3 = BinRead.ReadInt16();
                                for (int k = 0; k < SectionCount3; k++)
                                {
                                    sw.Seek(SectionStart4 + (k * 0x10) + 4, SeekOrigin.Begin);
                                    UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart4 + (k * 0x10) + 4, difference);
                                    sw.Seek(SectionStart4 + (k * 0x10) + 8, SeekOrigin.Begin);
                                    UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart4 + (k * 0x10) + 8, difference);
                                }
                            }
                        } goto case 3;
                    case 3:
                        // This section only has its header slot to shift.
                        sw.Seek(0x2C, SeekOrigin.Begin);
                        UpdateMapIndexData(sw, BinRead, BinWrite, 0x2C, difference);
                        goto case 4;
                    case 4:
                        sw.Seek(0x24, SeekOrigin.Begin);
                        UpdateMapIndexData(sw, BinRead, BinWrite, 0x24, difference);
                        sw.Seek(0x20, SeekOrigin.Begin);
                        SectionCount = BinRead.ReadInt32();
                        SectionStart2 = BinRead.ReadInt32() * 4;
                        for (int i = 0; i < SectionCount; i++)
                        {
                            sw.Seek(SectionStart2 + (i * 0x8) + 4, SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart2 + (i * 0x8) + 4, difference);
                            // Entries are 8 bytes, with a 32-bit count at +0 and a pointer at +4,
                            // read together after the pointer is updated.
                            sw.Seek(SectionStart2 + (i * 0x8), SeekOrigin.Begin);
                            int SectionCount2 = BinRead.ReadInt32();
                            int SectionStart3 = BinRead.ReadInt32() * 4;
                            for (int j = 0; j < SectionCount2; j++)
                            {
                                sw.Seek(SectionStart3 + (j * 0x20) + 8, SeekOrigin.Begin);
                                UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart3 + (j * 0x20) + 8, difference);
                                sw.Seek(SectionStart3 + (j * 0x20) + 4, SeekOrigin.Begin);
                                UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart3 + (j * 0x20) + 4, difference);
                                // Sub-entries are 0x20 bytes: a 16-bit count at +0, then 16
                                // skipped bits, then at +4 a pointer to a list of plain 4-byte
                                // pointers.
                                sw.Seek(SectionStart3 + (j * 0x20), SeekOrigin.Begin);
                                int SectionCount3 = BinRead.ReadInt16();
                                // This read only moves the stream from +2 to +4, where the pointer
                                // is.
                                BinRead.ReadInt16();
                                int SectionStart4 = BinRead.ReadInt32() * 4;
                                for (int k = 0; k < SectionCount3; k++)
                                {
                                    sw.Seek(SectionStart4 + (k * 0x04), SeekOrigin.Begin);
                                    UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart4 + (k * 0x04), difference);
                                }
                            }
                        }
                        goto case 5;
                    case 5:
                        // Slot 0x54 is the DBT offset as GetMapDBTOffset reads it for maps whose
                        // first byte is neither 9 nor 0x10.
                        sw.Seek(0x54, SeekOrigin.Begin);
                        UpdateMapIndexData(sw, BinRead, BinWrite, 0x54, difference);
                        sw.Seek(0x54, SeekOrigin.Begin);
                        SectionStart2 = BinRead.ReadInt32() * 4;
                        sw.Seek(SectionStart2, SeekOrigin.Begin);
                        SectionCount = BinRead.ReadInt32();
                        // No Seek is needed here: reading the count left the stream at
                        // SectionStart2 + 4, the address passed as Index.
                        UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart2 + 4, difference);
                        sw.Seek(SectionStart2 + 4, SeekOrigin.Begin);
                        SectionStart2 = BinRead.ReadInt32() * 4;
                        for (int i = 0; i < SectionCount; i++)
                        {
                            // Entries are 0x40 bytes, with pointers at +0 and +4.
                            sw.Seek(SectionStart2 + (i * 0x40), SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart2 + (i * 0x40), difference);
                            sw.Seek(SectionStart2 + (i * 0x40) + 4, SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart2 + (i * 0x40) + 4, difference);
                        }
                        goto case 6;
                    case 6:
                        sw.Seek(0x50, SeekOrigin.Begin);
                        UpdateMapIndexData(sw, BinRead, BinWrite, 0x50, difference);
                        sw.Seek(0x50, SeekOrigin.Begin);
                        // The model index lists inside the tree are shifted only when the walk
                        // started at section 0 or 1.
                        FixMAPRenderingSection(sw, BinRead, BinWrite, BinRead.ReadInt32() * 4, difference, SectionStart < 2);
                        goto case 7;
                    case 7:
                        sw.Seek(0x3C, SeekOrigin.Begin);
                        UpdateMapIndexData(sw, BinRead, BinWrite, 0x3C, difference);
                        sw.Seek(0x38, SeekOrigin.Begin);
                        SectionCount = BinRead.ReadInt32();
                        SectionStart2 = BinRead.ReadInt32() * 4;
                        for (int i = 0; i < SectionCount; i++)
                        {
                            // Entries are 0x40 bytes, with pointers at +0xC, +0x10 and +0x18, and
                            // a count at +0x14. The table start is read from +0x18 after its
                            // update; each 0x10-byte table entry points at +8 to a block with
                            // three pointers at +0xC, +0x10 and +0x14. The entry's own +4 pointer
                            // leads to a block with the same three pointers.
                            int loc = SectionStart2 + i * 0x40;
                            sw.Seek(loc + 0xC, SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, loc + 0xC, difference);
                            sw.Seek(loc + 0x10, SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, loc + 0x10, difference);
                            sw.Seek(loc + 0x18, SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, loc + 0x18, difference);
                            sw.Seek(loc + 0x14, SeekOrigin.Begin);
                            int SectionCount2 = BinRead.ReadInt32();
                            int SectionStart3 = BinRead.ReadInt32() * 4;
                            for (int j = 0; j < SectionCount2; j++)
                            {
                                sw.Seek(SectionStart3 + j * 0x10 + 8, SeekOrigin.Begin);
                                UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart3 + j * 0x10 + 8, difference);
                                sw.Seek(SectionStart3 + j * 0x10 + 8, SeekOrigin.Begin);
                                int SectionStart4 = BinRead.ReadInt32() * 4;
                                sw.Seek(SectionStart4 + 0xC, SeekOrigin.Begin);
                                UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart4 + 0xC, difference);
                                sw.Seek(SectionStart4 + 0x10, SeekOrigin.Begin);
                                UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart4 + 0x10, difference);
                                sw.Seek(SectionStart4 + 0x14, SeekOrigin.Begin);
                                UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart4 + 0x14, difference);
                            }
                            sw.Seek(loc + 0x4, SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, loc + 0x4, difference);
                            sw.Seek(loc + 0x4, SeekOrigin.Begin);
                            SectionStart3 = BinRead.ReadInt32() * 4;
                            sw.Seek(SectionStart3 + 0xC, SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart3 + 0xC, difference);
                            sw.Seek(SectionStart3 + 0x10, SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart3 + 0x10, difference);
                            sw.Seek(SectionStart3 + 0x14, SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart3 + 0x14, difference);
                        }
                        goto case 8;
                    case 8:
                        sw.Seek(0x48, SeekOrigin.Begin);
                        UpdateMapIndexData(sw, BinRead, BinWrite, 0x48, difference);
                        sw.Seek(0x44, SeekOrigin.Begin);
                        SectionCount = BinRead.ReadInt32();
                        SectionStart2 = BinRead.ReadInt32() * 4;
                        for (int i = 0; i < SectionCount; i++)
                        {
                            // Entries are 0x50 bytes, with the pointer at +0x28 read back as a
                            // table start whose count sits at +0x24.
                            sw.Seek(SectionStart2 + (i * 0x50) + 0x28, SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart2 + (i * 0x50) + 0x28, difference);
                            sw.Seek(SectionStart2 + (i * 0x50) + 0x24, SeekOrigin.Begin);
                            int SectionCount2 = BinRead.ReadInt32();
                            int SectionStart3 = BinRead.ReadInt32() * 4;
                            // Only when starting at section 0 or 1 are the table's 4-byte pointers
                            // and six pointers in the entry itself shifted.
                            if (SectionStart < 2) 
                            {
                                for (int j = 0; j < SectionCount2; j++)
                                {
                                    sw.Seek(SectionStart3 + (j * 0x4) , SeekOrigin.Begin);
                                    UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart3 + (j * 0x4), difference);
                                }
                                // With j at 0 and 1 this covers +0xC and +0x10, +0x14 and +0x18,
                                // and +0x1C and +0x20.
                                for (int j = 0; j < 2; j++) 
                                {
                                    sw.Seek(SectionStart2 + (i * 0x50) + (j * 0x4) + 0xC, SeekOrigin.Begin);
                                    UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart2 + (i * 0x50) + (j * 0x4) + 0xC, difference);
                                    sw.Seek(SectionStart2 + (i * 0x50) + (j * 0x4) + 0x14, SeekOrigin.Begin);
                                    UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart2 + (i * 0x50) + (j * 0x4) + 0x14, difference);
                                    sw.Seek(SectionStart2 + (i * 0x50) + (j * 0x4) + 0x1C, SeekOrigin.Begin);
                                    UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart2 + (i * 0x50) + (j * 0x4) + 0x1C, difference);
                                }
                            }
                        }
                        goto case 9;
                    case 9:
                        // Section 9 is last, and only its header slot shifts.
                        sw.Seek(0x40, SeekOrigin.Begin);
                        UpdateMapIndexData(sw, BinRead, BinWrite, 0x40, difference);
                        break;
                    default:
                        // A SectionStart outside 0 to 9 changes nothing in the file.
                        BinWrite.Dispose();
                        BinRead.Dispose();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the word pointer at the stream's current position, so the caller must seek to
        /// Index first. It stores (value * 4 + Difference) / 4; for example, 0x100 with Difference
        /// 0x20 becomes (0x400 + 0x20) / 4 = 0x108. A value of 0 or below means no offset and is
        /// left unwritten. The Seek back is needed because the read already advanced 4 bytes.
        /// </summary>
        private void UpdateMapIndexData(FileStream sw, BinaryReader BinRead, BinaryWriter BinWrite, int Index, int Difference)
        {
            int IsOffsetPresent = BinRead.ReadInt32();
            int NewValue = 0;
            if (IsOffsetPresent > 0) {
                NewValue = (IsOffsetPresent * 4 + Difference) / 4;
                sw.Seek(Index, SeekOrigin.Begin);
                BinWrite.Write(NewValue);
            }
        }
        /// <summary>
        /// Shifts the node's first word and its table pointer at +0x3C. When EditModelIndex is set,
        /// it also shifts each 4-byte entry of that table, counted at +0x38. It then recurses into
        /// up to eight child nodes.
        /// </summary>
        private void FixMAPRenderingSection(FileStream sw, BinaryReader BinRead, BinaryWriter BinWrite,int RenderingIndexPosition,int difference, bool EditModelIndex) 
        {
            sw.Seek(RenderingIndexPosition, SeekOrigin.Begin);
            UpdateMapIndexData(sw, BinRead, BinWrite, RenderingIndexPosition, difference);
            sw.Seek(RenderingIndexPosition + 0x3C, SeekOrigin.Begin);
            UpdateMapIndexData(sw, BinRead, BinWrite, RenderingIndexPosition + 0x3C, difference);
            sw.Seek(RenderingIndexPosition + 0x38, SeekOrigin.Begin);
            int SectionCount = BinRead.ReadInt32();
            // This read follows the +0x3C update, so it gives the table's new address.
            int SectionStart = BinRead.ReadInt32() * 4;
            if (EditModelIndex) 
            {
                for (int i = 0; i < SectionCount; i++) 
                {
                    sw.Seek(SectionStart + (i * 0x4), SeekOrigin.Begin);
                    UpdateMapIndexData(sw, BinRead, BinWrite, SectionStart + (i * 0x4), difference);
                }
            }
            // The three nested loops visit eight child slots at node offsets 4 to 0x20.
            for (int i = 0; i < 2; i++) 
            {
                for (int j = 0; j < 2; j++) 
                {
                    for (int k = 0; k < 2; k++) 
                    {
                        // For example, i = 1, j = 0, k = 1 gives 0x10 + 0 + 4 + 4 = 0x18.
                        int loc = RenderingIndexPosition + (i * 0x10) + (j * 0x8) + (k * 0x4) + 4;
                        sw.Seek(loc,SeekOrigin.Begin);
                        int aux = BinRead.ReadInt32();
                        // A zero slot means no child, so only present children are followed, which
                        // ends the recursion at leaf nodes.
                        if (aux > 0) 
                        {
                            sw.Seek(loc, SeekOrigin.Begin);
                            UpdateMapIndexData(sw, BinRead, BinWrite, loc, difference);
                            sw.Seek(loc, SeekOrigin.Begin);
                            // Reading back the updated pointer locates the child at its moved
                            // position.
                            FixMAPRenderingSection(sw, BinRead, BinWrite, BinRead.ReadInt32() * 4, difference, EditModelIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user pick a section file, splices it over the matching section of the temp
        /// file, shifts the later offsets when the size changed, and reloads.
        /// </summary>
        private void GenerateRenderingFile(object sender, EventArgs e)
        {
            string Filter = "Sub Section Binary File (*.bin)|*.bin";
            string Title = "Open a Map Main Data Sub Section File to Import";
            string FileToOpen = F.OpenFile(Filter, Title, "");
            // An empty result from F.OpenFile means nothing was chosen, and nothing happens.
            if (FileToOpen != "") 
            {
                // The section number is the file name's prefix before the first underscore; for
                // example, "3_x.bin" gives 3. Int32.Parse throws a FormatException if that prefix
                // is not an integer.
                int Section = Int32.Parse(Path.GetFileNameWithoutExtension(FileToOpen).Split('_')[0], System.Globalization.CultureInfo.InvariantCulture);
                int CurrentSectionStart = 0;
                int NextSectionStart = 0;
                // Each section maps to its own header slot and the slot of the section physically
                // after it. Any number other than 0 to 8 leaves both at 0.
                switch (Section)
                {
                    case 0:
                        CurrentSectionStart = 0x14;
                        NextSectionStart = 0x34;
                        break;
                    case 1:
                        CurrentSectionStart = 0x34;
                        NextSectionStart = 0x1C;
                        break;
                    case 2:
                        CurrentSectionStart = 0x1C;
                        NextSectionStart = 0x2C;
                        break;
                    case 3:
                        CurrentSectionStart = 0x2C;
                        NextSectionStart = 0x24;
                        break;
                    case 4:
                        CurrentSectionStart = 0x24;
                        NextSectionStart = 0x54;
                        break;
                    case 5:
                        CurrentSectionStart = 0x54;
                        NextSectionStart = 0x50;
                        break;
                    case 6:
                        CurrentSectionStart = 0x50;
                        NextSectionStart = 0x3C;
                        break;
                    case 7:
                        CurrentSectionStart = 0x3C;
                        NextSectionStart = 0x48;
                        break;
                    case 8:
                        CurrentSectionStart = 0x48;
                        NextSectionStart = 0x40;
                        break;
                }
                byte[] FileData = File.ReadAllBytes(OpenedTempFile);
                byte[] NewSection = File.ReadAllBytes(FileToOpen);
                // For example, slot words 0x100 and 0x180 put the old section at bytes 0x400 to
                // 0x600, so OldSize is 0x200. A 0x240-byte import then gives a Difference of 0x40.
                int OldSize = C.GetIntFrom4Bytes(NextSectionStart, FileData) * 4 - C.GetIntFrom4Bytes(CurrentSectionStart, FileData) * 4;
                int Difference = NewSection.Length - OldSize;
                byte[] FinalFile = new byte[FileData.Length + Difference];
                // The result is built from three copies: the bytes before the section, the
                // imported bytes, then everything from the next section's old start to the end.
                Array.Copy(FileData, FinalFile, C.GetIntFrom4Bytes(CurrentSectionStart, FileData) * 4);
                Array.Copy(NewSection, 0, FinalFile, C.GetIntFrom4Bytes(CurrentSectionStart, FileData) * 4, NewSection.Length);
                Array.Copy(FileData, C.GetIntFrom4Bytes(NextSectionStart, FileData) * 4, FinalFile, C.GetIntFrom4Bytes(CurrentSectionStart, FileData) * 4 + NewSection.Length, FileData.Length - C.GetIntFrom4Bytes(NextSectionStart, FileData) * 4);
                // The file is written before FixMAPIndexData, because that method reopens it from
                // disk and patches it in place.
                File.WriteAllBytes(OpenedTempFile, FinalFile);
                if (Difference != 0) 
                {
                    // Section + 1 is passed because the replaced section's own start does not
                    // move; only later sections and pointers into them shift by Difference.
                    FixMAPIndexData(Difference, Section + 1);
                }
                // This runs last, so it sees the spliced and adjusted temp file.
                OpenDBT(typeModel);
            }
        }
    }
}
