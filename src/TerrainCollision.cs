using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Globalization;

namespace Packing_Tool
{
    /// <summary>
    /// Reads the terrain collision table from a map file held in memory, exports it to OBJ, and
    /// writes edited data back into the file on disk.
    /// </summary>
    class TerrainCollision
    {
        Convertir C = new Convertir(); // Allow us to convert from byte values to other types

        private byte[] MAP_DATA;
        private int Terrain_Collision_Count;
        private int Terrain_Collision_Data_Index;
        private int Old_Format_Shift; // Shift applied to the table pointer header offset
        /// <summary>
        /// Element 0 is the main mesh header offset in bytes (0 means no main mesh). Element 1 is
        /// {sub-object count, sub-object table offset in bytes}.
        /// </summary>
        private List<object[]> Terrain_Collision_Objects = new List<object[]>(); // Format : Main pointer, Sub Object pointer

        public TerrainCollision(byte[] MAP_FILE, int Old_Format)
        {
            MAP_DATA = MAP_FILE; // Store the map file's content in a field for later.
            Old_Format_Shift = Old_Format;
            Terrain_Collision_Count = C.GetIntFrom4Bytes(56, MAP_FILE); // Read where the amount of collision objects is
            // Old_Format shifts where the table pointer is read. Pointers are stored in 4-byte
            // units, so a stored 25 means byte 100.
            Terrain_Collision_Data_Index = C.GetIntFrom4Bytes(60 - Old_Format, MAP_FILE) * 4; // Read where these objects starts and multiply by 4 to get the real value
            // Each collision record is 64 bytes, and the last field read ends at byte 28 of a
            // record.
            Check_Range(Terrain_Collision_Data_Index, Terrain_Collision_Count, 64, 28, MAP_FILE.Length);
            for (int i = 0; i < Terrain_Collision_Count; i++) // For each collision object
            {
                object[] Object = new object[2] // Create an array of object since it contains different data types.
                {
                    (uint)C.GetIntFrom4Bytes(Terrain_Collision_Data_Index + (i * 64) + 4, MAP_FILE) * 4, // Get the pointer of this MainRender object
                    new uint[2] // This pointer can point to many Sub Object
                    {
                        (uint)C.GetIntFrom4Bytes(Terrain_Collision_Data_Index + (i * 64) + 20, MAP_FILE), // Get the amount of subobject
                        (uint)C.GetIntFrom4Bytes(Terrain_Collision_Data_Index + (i * 64) + 24, MAP_FILE)*4 // Get the base pointer that point to these subobjects
                    }
                };
                Terrain_Collision_Objects.Add(Object);
            }
        }

        /// <summary>
        /// Current_Face_Count is the 1-based OBJ index of the next vertex and the next normal. Both
        /// start equal, then they advance separately as groups are written.
        /// </summary>
        public void Write_OBJ_Collisions(StreamWriter OBJ_File, int Current_Face_Count)
        {
            string text = ""; // Text used to write in the OBJ_File
            int[] Face_Counts = new int[2] { Current_Face_Count, Current_Face_Count }; // This one contain the Collision data
            for (int i = 0; i < Terrain_Collision_Count; i++)
            {
                object[] Object = Terrain_Collision_Objects[i];
                // Loading Main Rendering Object
                int MESH = Convert.ToInt32(Object[0]); // Cast this object to an integer and store it for later
                if (MESH != 0)
                {
                    text = "g Collision_" + i; // Write the object name
                    OBJ_File.WriteLine(text); // Register the object name in the OBJ_File
                    Face_Counts = Write_Stream_Data(OBJ_File, Face_Counts, MESH, i, 0);
                }

                // Loading Sub Object (Destructable)
                uint[] SubRender = (uint[])Object[1]; // Same as above for each data in the array
                if (SubRender[0] != 0 && SubRender[1] != 0) // if the Sub Object count and pointer are not 0
                {
                    // The sub-object table has 16-byte entries, and only the pointer at +8 (ending
                    // at 12) is read.
                    Check_Range(SubRender[1], SubRender[0], 16, 12, MAP_DATA.Length);
                    for (int j = 0; j < SubRender[0]; j++) // For each sub object
                    {
                        // Sub-object names are 1-based, and SUB_ID 0 stands for the main mesh.
                        // Get_Collision_Object_Pointer uses the same numbering.
                        text = "g Destructable_Collision_" + i + "_" + (j + 1); // Write the object name
                        OBJ_File.WriteLine(text); // Register the object name in the OBJ_File
                        int p = (C.GetIntFrom4Bytes((int)SubRender[1] + (j * 16) + 8, MAP_DATA) * 4); // Get the right pointer from the array of pointer
                        Face_Counts = Write_Stream_Data(OBJ_File, Face_Counts, p, i, j + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one mesh plus its line data and returns the same array, advanced in place. [0]
        /// moves past the mesh vertices and 2 per line; [1] moves past the normals.
        /// </summary>
        private int[] Write_Stream_Data(StreamWriter OBJ_File, int[] Current_Face_Count, int Collision_Header_Index, int BASE_ID, int SUB_ID)
        {
            string text = ""; // Text used to write in the OBJ_File
            int PlaneCount = C.GetIntFrom4Bytes(Collision_Header_Index + 4, MAP_DATA); // Get the amount of triangles (one normal per triangle)
            // An empty mesh writes nothing, and that includes its line group.
            if (PlaneCount == 0) return Current_Face_Count;
            int NormalOffset = C.GetIntFrom4Bytes(Collision_Header_Index + 16, MAP_DATA) * 4; // Get Normal offset
            // Plane records are 32 bytes: three int vertex indices at +4..+15 and a normal at
            // +16..+27.
            Check_Range(NormalOffset, PlaneCount, 32, 28, MAP_DATA.Length);
            int VertCount = 0;
            // The vertex count is not stored, so it is taken as the highest referenced index plus
            // one. For example, indices up to 5 give 6 vertices read.
            for (int i = 0; i < PlaneCount; i++)
            { // Make two pass, first to calculate the total amount of indices
                for (int j = 0; j < 3; j++)
                {
                    int vert = C.GetIntFrom4Bytes(NormalOffset + (i * 32) + (j * 4) + 4, MAP_DATA) + 1;
                    if (vert > VertCount) { VertCount = vert; }
                }
            }
            int VertOffset = C.GetIntFrom4Bytes(Collision_Header_Index + 20, MAP_DATA) * 4; // Get Vertex offset
            // Vertex records are 16 bytes, and only the first 12 (three floats) are used.
            Check_Range(VertOffset, VertCount, 16, 12, MAP_DATA.Length);
            float[] v1 = new float[VertCount]; // dynamic array depending on how much vertice we have
            float[] v2 = new float[VertCount];
            float[] v3 = new float[VertCount];
            for (int i = 0; i < VertCount; i++)
            {
                v1[i] = C.ByteToFloat(MAP_DATA, VertOffset + i * 16);
                v2[i] = C.ByteToFloat(MAP_DATA, VertOffset + i * 16 + 4);
                v3[i] = C.ByteToFloat(MAP_DATA, VertOffset + i * 16 + 8);
            }
            for (int i = 0; i < VertCount; i++)
            {
                // Y and Z are negated on export. The import path must undo this in whatever fills
                // OBJ_Data.
                text = "v " + v1[i].ToString("0.000000", CultureInfo.InvariantCulture) + " " + (v2[i] * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (v3[i] * -1).ToString("0.000000", CultureInfo.InvariantCulture);
                OBJ_File.WriteLine(text);
            }
            for (int i = 0; i < PlaneCount; i++)
            {
                float vn1 = C.ByteToFloat(MAP_DATA, NormalOffset + i * 32 + 16); // Read next normal (vn1,2,3)
                float vn2 = C.ByteToFloat(MAP_DATA, NormalOffset + i * 32 + 20);
                float vn3 = C.ByteToFloat(MAP_DATA, NormalOffset + i * 32 + 24);
                text = "vn " + vn1.ToString("0.000000", CultureInfo.InvariantCulture) + " " + (vn2 * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (vn3 * -1).ToString("0.000000", CultureInfo.InvariantCulture);
                OBJ_File.WriteLine(text);
            }
            for (int i = 0; i < PlaneCount; i++)
            {
                int Face1 = Current_Face_Count[0] + C.GetIntFrom4Bytes(NormalOffset + (i * 32) + 4, MAP_DATA);
                int Face2 = Current_Face_Count[0] + C.GetIntFrom4Bytes(NormalOffset + (i * 32) + 8, MAP_DATA);
                int Face3 = Current_Face_Count[0] + C.GetIntFrom4Bytes(NormalOffset + (i * 32) + 12, MAP_DATA);
                // Each face uses its own plane's normal on all three corners, with no texture
                // index.
                text = "f " + Face1 + "//" + (Current_Face_Count[1] + i) + " " + Face2 + "//" + (Current_Face_Count[1] + i) + " " + Face3 + "//" + (Current_Face_Count[1] + i);
                OBJ_File.WriteLine(text); // Rights Assimp will not like the undefined texture coordinates on TRIANGLE but hey it doesn't matter now.
            }

            // Unused after this point; the line vertices are numbered from the already advanced
            // count.
            int currentFaceCount = Current_Face_Count[0];// Store Current Count

            Current_Face_Count[0] += VertCount; // Add VertCount to the current face count
            Current_Face_Count[1] += PlaneCount; // Add PlaneCount to the current face count

            text = "g Collision_Unknown_" + BASE_ID + "_" +SUB_ID; // Write the object name
            OBJ_File.WriteLine(text); // Register the object name in the OBJ_File

            int Collision_Pointers = C.GetIntFrom4Bytes(Collision_Header_Index + 12, MAP_DATA) * 4; // Get the Real pointer
            int Collision_Data_Count = C.GetIntFrom4Bytes(Collision_Header_Index, MAP_DATA); // Get the amount of data
            // Line records are 32 bytes holding two endpoints as six floats, so 24 bytes are used.
            Check_Range(Collision_Pointers, Collision_Data_Count, 32, 24, MAP_DATA.Length);

            // This section is not fully understood. It update the Collision/DestructableCollision Param that is seen in BLAST!
            for (int j = 0; j < Collision_Data_Count; j++)
            {
                float v4 = C.ByteToFloat(MAP_DATA, Collision_Pointers + j * 32 + 0); // Read v1,v2,v3
                float v5 = C.ByteToFloat(MAP_DATA, Collision_Pointers + j * 32 + 4);
                float v6 = C.ByteToFloat(MAP_DATA, Collision_Pointers + j * 32 + 8);
                float v7 = C.ByteToFloat(MAP_DATA, Collision_Pointers + j * 32 + 12);
                float v8 = C.ByteToFloat(MAP_DATA, Collision_Pointers + j * 32 + 16); // Read v4,v5,v6
                float v9 = C.ByteToFloat(MAP_DATA, Collision_Pointers + j * 32 + 20);
                text = "v " + v4.ToString("0.000000", CultureInfo.InvariantCulture) + " " + (v5 * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (v6 * -1).ToString("0.000000", CultureInfo.InvariantCulture);
                OBJ_File.WriteLine(text);
                text = "v " + v7.ToString("0.000000", CultureInfo.InvariantCulture) + " " + (v8 * -1).ToString("0.000000", CultureInfo.InvariantCulture) + " " + (v9 * -1).ToString("0.000000", CultureInfo.InvariantCulture);
                OBJ_File.WriteLine(text);
            }
            // Each line joins the two vertices written for it above, in that order. For example,
            // with the count at 40, the first line is "l 40 41" and the second is "l 42 43".
            for (int j = 0; j < Collision_Data_Count; j++)
            {
                text = "l " + Current_Face_Count[0] + " " + (Current_Face_Count[0] + 1);
                OBJ_File.WriteLine(text); // Register the line
                Current_Face_Count[0] += 2;
            }
            return Current_Face_Count;
        }

        /// <summary>
        /// Checks that the last of count records, starting at offset + (count-1)*stride and
        /// spanning used bytes, ends within length. For example, offset 100, count 3, stride 32,
        /// used 28 gives 100+64+28 = 192 ≤ length. A count of zero or less always passes.
        /// </summary>
        private static void Check_Range(long offset, long count, int stride, int used, long length)
        {
            if (count <= 0) return;
            if (offset < 0 || offset + (count - 1) * stride + used > length)
                throw new InvalidDataException("Collision data lies outside the map file.");
        }

        /// <summary>
        /// Returns the byte offset of the collision header for a main mesh (Destructable_ID 0) or
        /// for sub-object Destructable_ID (1-based). It reads from the file on disk, not from
        /// MAP_DATA, so it sees earlier writes.
        /// </summary>
        private uint Get_Collision_Object_Pointer(string Map_File, int Object_ID, int Destructable_ID)
        {
            uint The_Pointer = 0;
            using (FileStream stream = new FileStream(Map_File, FileMode.Open, FileAccess.ReadWrite))
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        stream.Seek(60 - Old_Format_Shift, SeekOrigin.Begin); // Go to Terrain_Collision_Offset header
                        The_Pointer = reader.ReadUInt32() * 4;
                        The_Pointer = (uint)(The_Pointer + 64 * Object_ID); // Add next pointer depending on the Object_ID
                        if (Destructable_ID > 0) // If Destructable_ID does not equal 0, then
                        {
                            // Offset 24 of the 64-byte record holds the sub-object table pointer,
                            // and offset 4 holds the main mesh pointer.
                            The_Pointer += 24; // go to the sub-pointer of the destructable objects
                        }
                        else The_Pointer += 4;
                        stream.Seek(The_Pointer, SeekOrigin.Begin);  // Go to the pointer
                        The_Pointer = reader.ReadUInt32() * 4;
                        if (Destructable_ID > 0)
                        {
                            The_Pointer = (uint)(The_Pointer + ((Destructable_ID - 1) * 16) + 8);
                            stream.Seek(The_Pointer, SeekOrigin.Begin);
                            The_Pointer = (reader.ReadUInt32() * 4);
                        }
                    }
                }
            }
            return The_Pointer;
        }

        /// <summary>
        /// VData holds one float[6] per line: two endpoints, six floats in the same order as the
        /// export. Only the first 24 bytes of each 32-byte record are overwritten.
        /// </summary>
        public void Set_Unknown_Collision_Data(string Map_File, int Object_ID, int Destructable_ID, List<float[]> VData)
        {
            uint The_Pointer = Get_Collision_Object_Pointer(Map_File, Object_ID, Destructable_ID);
            using (FileStream stream = new FileStream(Map_File, FileMode.Open, FileAccess.ReadWrite))
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        stream.Seek((The_Pointer + 12), SeekOrigin.Begin);  // Go to the pointer directly
                        The_Pointer = reader.ReadUInt32() * 4;  // Read the object pointer
                        // The range is checked before any write, so an oversized list fails
                        // without changing the file.
                        Check_Range(The_Pointer, VData.Count, 32, 24, stream.Length);
                        for (int i = 0; i < VData.Count; i++)
                        {
                            stream.Seek((The_Pointer + (i * 32)), SeekOrigin.Begin);  // Go to position
                            for (int j = 0; j < 6; j++)
                            {
                                writer.Write(VData[i][j]);
                            }
                        }
                    }
                }
            }
            // Reloads the cached bytes so a later export shows what was just written.
            MAP_DATA = File.ReadAllBytes(Map_File);
        }

        /// <summary>
        /// Model_Data[1] lists triangles as int[] with vertex indices at 0, 3, 6 and the normal
        /// index at 2. Model_Data[3] is the vertex count. OBJ_Data[2] and [4] are the vertex and
        /// normal lists.
        /// </summary>
        public void Set_Main_Collision_Data(string Map_File, int Object_ID, int Destructable_ID, List<object> OBJ_Data, object[] Model_Data)
        {
            uint The_Pointer = Get_Collision_Object_Pointer(Map_File, Object_ID, Destructable_ID);
            using (FileStream stream = new FileStream(Map_File, FileMode.Open, FileAccess.ReadWrite))
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        stream.Seek((The_Pointer + 20), SeekOrigin.Begin);  // Go to the pointer directly
                        uint Data_Pointer = reader.ReadUInt32() * 4;                 // the vertex pointer
                        // The smallest vertex index used by this mesh's triangles. It rebases
                        // shared OBJ indices to the mesh-local indices stored in the file: global
                        // 120..130 with minimum 120 becomes 0..10.
                        int VertOffset = 999999; // Set the Min vertex offset to 999999
                        for (int i = 0; i < (Model_Data[1] as List<int[]>).Count; i++)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                int Vert_Offset = (Model_Data[1] as List<int[]>)[i][0 + (j * 3)];
                                if (Vert_Offset < VertOffset) VertOffset = Vert_Offset; //get the proper vertex offset
                            }
                        }
                        Check_Range(Data_Pointer, Convert.ToInt32(Model_Data[3]), 16, 12, stream.Length);
                        stream.Seek(Data_Pointer, SeekOrigin.Begin);  // Go to position
                        // Vertices are written back in the order of the list, starting at
                        // VertOffset. The fourth float of each 16-byte record is skipped, not
                        // overwritten.
                        for (int i = 0; i < Convert.ToInt32(Model_Data[3]); i++) // Amount of Verts
                        {
                            writer.Write((OBJ_Data[2] as List<float[]>)[VertOffset + i][0]);
                            writer.Write((OBJ_Data[2] as List<float[]>)[VertOffset + i][1]);
                            writer.Write((OBJ_Data[2] as List<float[]>)[VertOffset + i][2]);
                            writer.BaseStream.Seek(4, SeekOrigin.Current); // Now we wrote 12 bytes, Skip Extra 4 bytes of data
                        }
                        stream.Seek((The_Pointer + 16), SeekOrigin.Begin);  // Go to the pointer directly
                        Data_Pointer = reader.ReadUInt32() * 4;                 // the normal pointer
                        Check_Range(Data_Pointer, (Model_Data[1] as List<int[]>).Count, 32, 28, stream.Length);
                        stream.Seek(Data_Pointer, SeekOrigin.Begin);  // Go to position
                        for (int i = 0; i < (Model_Data[1] as List<int[]>).Count; i++) // Amount of triangles
                        {
                            int[] v_Index = (Model_Data[1] as List<int[]>)[i];
                            // Skips the first 4 bytes of the plane record, which are left
                            // untouched, so the indices land at +4 as on export.
                            writer.BaseStream.Seek(4, SeekOrigin.Current); // Skip the first 4 bytes of data
                            writer.Write(v_Index[0] - VertOffset); // v_Index
                            writer.Write(v_Index[3] - VertOffset);
                            writer.Write(v_Index[6] - VertOffset);
                            // Only the first corner's normal index is used, matching the one
                            // normal per plane in the file.
                            float n1 = (OBJ_Data[4] as List<float[]>)[v_Index[2]][0]; // Normals
                            float n2 = (OBJ_Data[4] as List<float[]>)[v_Index[2]][1];
                            float n3 = (OBJ_Data[4] as List<float[]>)[v_Index[2]][2];
                            writer.Write(n1);
                            writer.Write(n2);
                            writer.Write(n3);
                            writer.BaseStream.Seek(4, SeekOrigin.Current); // Now we wrote 12 bytes, Skip Extra 4 bytes of data
                        }
                    }
                }
            }
            MAP_DATA = File.ReadAllBytes(Map_File);
        }
    }
}
