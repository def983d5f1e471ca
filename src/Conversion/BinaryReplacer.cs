/*
 * Rewrites 8-byte values in place in a binary file, replacing any that equal a stored search
 * pattern with its mapped bytes. AddPatternMapping fills the pattern dictionary, and every search
 * method reads from it. One method scans the whole file in aligned 8-byte blocks. The other two
 * find entry lists, either through a "pmdl" object table or at the start of the file, and pass
 * each list to UpdateP2SFile, which checks one 8-byte field per entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Packing_Tool.Conversion
{
    public class BinaryReplacer
    {

        public void AddPatternMapping(byte[] searchPattern, byte[] replacePattern)
        {
            // Keys are byte arrays compared by reference, so two arrays with equal content are
            // both stored, while adding the same array instance twice throws. Only 8-byte search
            // patterns can match, because every buffer compared is 8 bytes.
            replacementMapping.Add(searchPattern, replacePattern);
        }

        public void SearchAndReplacePatternsInFile(string filePath)
        {
            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite))
                {
                    long currentOffset = 0;
                    // Read eight bytes at a time outside the loop
                    byte[] buffer = new byte[8];

                    // Blocks are read at offsets 0, 8, 16 and so on; a trailing block shorter than
                    // 8 bytes ends the loop and is never checked.
                    while (fs.Read(buffer, 0, buffer.Length) == buffer.Length)
                    {

                        // Compare buffer with each search pattern in the dictionary
                        foreach (byte[] searchPattern in replacementMapping.Keys)
                        {
                            if (ByteArrayCompare(buffer, searchPattern))
                            {
                                byte[] replacePattern = replacementMapping[searchPattern];
                                // We found a match, so replace the pattern in the file.
                                fs.Seek(-8, SeekOrigin.Current);
                                // An 8-byte replacement leaves the stream just after the block it
                                // overwrote, so the next read stays aligned.
                                fs.Write(replacePattern, 0, replacePattern.Length);
                                fs.Seek(0, SeekOrigin.Current);
                                currentOffset += 8;
                            }
                        }
                    }
                }
            }
            catch (IOException e)
            {
                // EndOfStreamException derives from IOException, so reading past the end of a
                // truncated file is reported here instead of being thrown.
                Console.WriteLine(string.Format("An error occurred while accessing the file: {0}", e.Message));
            }
        }

        public void SearchAndReplaceTexIDPattern(string filePath, bool rmpTex)
        {
            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite))
                using (BinaryReader br = new BinaryReader(fs))
                {
                    // Files whose first four characters are not "pmdl" are left untouched.
                    if (!new string(br.ReadChars(4)).SequenceEqual("pmdl"))
                        return;
                    br.ReadBytes(4);
                    int objCount = br.ReadInt32(); //0x08
                    // The offset of the object table is read from 0x6C.
                    fs.Seek(108, SeekOrigin.Begin);
                    int objOffset = br.ReadInt32(); //0x6C
                    fs.Seek(objOffset, SeekOrigin.Begin);
                    for (int i = 0; i < objCount; i++)
                    {
                        Int64 ObjectStart = fs.Position;
                        // The length includes its own four bytes, so a short object is skipped by
                        // seeking obj_len - 4.
                        int obj_len = br.ReadInt32();
                        if (obj_len < 96)
                        {
                            fs.Seek(obj_len - 4, SeekOrigin.Current);
                            continue;
                        }
                        // Moves to offset 96 within the object, where the entry list header sits
                        // (4 length bytes + 92).
                        fs.Seek(92, SeekOrigin.Current);
                        UpdateP2SFile(fs, br, rmpTex);
                        // Re-seeks from the object start, so the next object is found no matter
                        // how much UpdateP2SFile consumed; an object at 0x200 with length 0x180
                        // leads to 0x380.
                        fs.Seek(ObjectStart + obj_len, SeekOrigin.Begin);
                    }
                }
            }
            catch (IOException e)
            {
                Console.WriteLine(string.Format("An error occurred while accessing the file: {0}", e.Message));
            }
        }

        public void SearchAndReplaceTexIdPatternFace(string filePath, bool rmpTex)
        {
            try
            {
                // Here the entry list header is expected at the very start of the file.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite))
                using (BinaryReader br = new BinaryReader(fs))
                    UpdateP2SFile(fs, br, rmpTex);
            }
            catch (IOException e)
            {
                Console.WriteLine(string.Format("An error occurred while accessing the file: {0}", e.Message));
            }
        }

        /// <summary>
        /// True only when both arrays have the same length and the same bytes.
        /// </summary>
        bool ByteArrayCompare(byte[] a1, byte[] a2) => a1.SequenceEqual(a2);

        private Dictionary<byte[], byte[]> replacementMapping = new Dictionary<byte[], byte[]>();

        private void UpdateP2SFile(FileStream fs, BinaryReader br, bool rmpTex)
        {
            byte[] buffer = new byte[8];
            // The 16-bit count is in 16-byte units and gives the byte size of the entry list;
            // together with the 6 bytes skipped below, the header is 8 bytes.
            int objSize = br.ReadInt16() * 16;
            int difference = 16;
            // With rmpTex, the 8-byte field sits 16 bytes later in each entry, and the skip after
            // it is 16 bytes shorter to compensate.
            if (!rmpTex)
                difference = -0;

            br.ReadBytes(6);
            // This marks the start of the entry list, and the loop stops once the position passes
            // start + objSize.
            var objEnd = fs.Position;
            while (fs.Position < objEnd + objSize)
            {
                fs.Seek(20 + difference, SeekOrigin.Current);
                buffer = br.ReadBytes(buffer.Length);
                foreach (byte[] searchPattern in replacementMapping.Keys)
                {
                    if (ByteArrayCompare(buffer, searchPattern))
                    {
                        byte[] replacePattern = replacementMapping[searchPattern];
                        fs.Seek(-8, SeekOrigin.Current);
                        fs.Write(replacePattern, 0, replacePattern.Length);
                    }
                }
                fs.Seek(58 - difference, SeekOrigin.Current);
                var numSubMesh = br.ReadByte();
                br.ReadByte();
                // Each entry is 92 bytes plus 16 per submesh; with rmpTex and 2 submeshes, 36 + 8
                // + 42 + 2 + 32 + 4 = 124.
                fs.Seek(numSubMesh * 16, SeekOrigin.Current);
                fs.Seek(4, SeekOrigin.Current);
            }
        }
    }
}
