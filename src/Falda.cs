/*
 * Parses a skirt block whose header has a one-byte record count at 0x00 and an ID count at 0x04.
 * From 0x10 come 112-byte records, each copied out and parsed as a one-vertex skirt Mesh, and then
 * 32-byte IDs. Each setter updates the parsed copy and then writes the same bytes back into
 * Model3D at the position the parse used.
 */
using System;
using System.Collections.Generic;

namespace Packing_Tool
{
    internal class Falda
    {
        private byte[] Model3D;
        private int Offset_Header;
        private int Offset_VertexList;
        private int Offset_MeshList;

        private int Vertex_Count { get; set; }
        private int Mesh_Count { get; set; }
        private Convertir C = new Convertir();
        private List<byte[]> IDs = new List<byte[]>();
        private List<int> MeshStartOffset = new List<int>();
        private List<Mesh> VertexList = new List<Mesh>();

        /// <summary>
        /// The three offsets are only stored for the Offset_ properties. The parse below works from
        /// fixed positions inside SkirtModel, which is kept by reference.
        /// </summary>
        public Falda(byte[] SkirtModel, int StartOffset, int StartOffset_Meshes, int StartOffset_IDs)
        {
            Model3D = SkirtModel;
            Offset_Header = StartOffset;
            Offset_VertexList = StartOffset_Meshes;
            Offset_MeshList = StartOffset_IDs;

            Vertex_Count = Model3D[0x00];
            Mesh_Count = Model3D[0x04];

            int currentOffset = 0x10;

            for (int i = 0; i < Vertex_Count; i++)
            {
                // Each record's start is remembered so SetMesh and SetSkirtParent can write back
                // to the same span; with two records the starts are 0x10 and 0x80.
                MeshStartOffset.Add(currentOffset);
                var falda = new byte[112];
                Array.Copy(Model3D, currentOffset, falda, 0, falda.Length);
                currentOffset += falda.Length;
                Mesh falda3D = new Mesh(falda, true, 0, 0);
                VertexList.Add(falda3D);
            }

            for (int i = 0; i < Mesh_Count; i++)
            {
                var ID = new byte[32];
                Array.Copy(Model3D, currentOffset, ID, 0, ID.Length);
                currentOffset += ID.Length;
                IDs.Add(ID);
            }
        }

        public List<Mesh> MeshList
        {
            get { return VertexList; }
        }

        public byte[] ModelArray
        {
            get { return Model3D; }
        }

        public byte[] GetSkirtID(int Index)
        {
            return IDs[Index];
        }

        public int Vertices
        {
            get { return Vertex_Count; }
        }

        public int Meshes
        {
            get { return Mesh_Count; }
        }

        public int Offset_Start
        {
            get { return Offset_Header; }
            set { Offset_Header = value; }
        }

        public int Offset_Vertex
        {
            get { return Offset_VertexList; }
            set { Offset_VertexList = value; }
        }

        public int Offset_Mesh
        {
            get { return Offset_MeshList; }
            set { Offset_MeshList = value; }
        }

        public void SetSkirtID(byte[] NewID, int Index)
        {
            IDs[Index] = NewID;
            // The ID offset repeats the parse layout: with Vertex_Count 2 and Index 1 it is 16 +
            // 224 + 32 = 272.
            Array.Copy(NewID, 0, Model3D, (16 + (Vertex_Count * 112)) + (Index * 32), NewID.Length);
        }

        public void SetMesh(byte[] NewMesh, int Index)
        {
            VertexList[Index].SetNewMesh3D(NewMesh);
            // The record's Mesh now holds NewMesh itself, not a slice of Model3D, so the bytes are
            // copied in here too. Keeping NewMesh at 112 bytes keeps the IDs after it in place.
            Array.Copy(NewMesh, 0, Model3D, MeshStartOffset[Index], NewMesh.Length);
        }

        public void SetSkirtParent(int Index, int NewParent)
        {
            VertexList[Index].SetSkirtParent(NewParent);
            var arrayMesh = VertexList[Index].MeshArray;
            Array.Copy(arrayMesh, 0, Model3D, MeshStartOffset[Index], arrayMesh.Length);
        }
    }
}
