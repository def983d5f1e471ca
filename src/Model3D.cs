/*
 * Splits a bone-and-mesh part into a 48-byte bone block and a chain of mesh records, each parsed
 * into a Mesh, while Parte3D keeps the caller's buffer. The Type string picks where the bone rows
 * sit and where the chain starts. The standalone constructor instead drops a 0x60-byte prefix and
 * starts at 0x08, and that 0x08 later tells SetParte and SetIndividual which header bytes to
 * write. GetIndividual walks the chain until a record lacks the 0x80 marker or the end margin is
 * reached. SetIndividual rebuilds the buffer and reparses through SetParte when a record changes
 * size.
 */
using System;
using System.Collections.Generic;

namespace Packing_Tool
{
    internal class Model3D
    {
        private byte[] Parte3D;
        private byte[] Hueso = new byte[48];
        private int TotalVertexAmount;
        private int MeshStartOffset;
        private int ID;
        private int Anclaje;
        private bool Reflection;
        private string SourceFile;
        private string Type;

        private List<int> IndvStartOffset = new List<int>();
        private List<int> ParentBones = new List<int>();
        private List<Mesh> Meshes = new List<Mesh>();
        private Convertir C = new Convertir();

        public Model3D(string Type, byte[] Parte3D, int ID, int Anclaje, bool Reflection)
        {
            this.Parte3D = Parte3D;
            this.ID = ID;
            this.Anclaje = Anclaje;
            this.Reflection = Reflection;
            this.Type = Type;

            // PCKModel and BT1Model keep the bone rows in reverse order at 0x40, 0x30 and 0x10, so
            // they are reassembled here. An unrecognised Type leaves Hueso unfilled and
            // MeshStartOffset 0, and the loop below then ends at once with no meshes.
            switch (Type)
            {
                case "PCKModel":
                case "BT1Model":
                    Array.Copy(Parte3D, 0x40, Hueso, 0x00, 0x10);
                    Array.Copy(Parte3D, 0x30, Hueso, 0x10, 0x10);
                    Array.Copy(Parte3D, 0x10, Hueso, 0x20, 0x10);
                    MeshStartOffset = 0xF8;
                    break;

                case "BT2Model":
                case "BT3Model":
                    Array.Copy(Parte3D, 0x10, Hueso, 0x00, Hueso.Length);
                    MeshStartOffset = 0x68;
                    break;
            }

            int offset = MeshStartOffset;
            byte[] Ind = null;
            // The offset is recorded before GetIndividual runs, so the position where the chain
            // ends is listed too, and IndvStartOffset can hold one entry more than Meshes.
            while (offset < Parte3D.Length - 0x78 && offset != 0)
            {
                IndvStartOffset.Add(offset);
                GetIndividual(offset, out Ind, out offset);
                if (Ind != null)
                {
                    // Byte 0x02 gives the header rows: 3 rows put the vertices at 8 + 48 = 56 and
                    // the vertex count at 56 - 20 = 36.
                    int tempStart = 8 + (Ind[0x02] * 16);
                    int tempVIndex = tempStart - 20;
                    TotalVertexAmount += Ind[tempVIndex];
                    Mesh temp = new Mesh(Ind, false, tempStart, tempVIndex);
                    Meshes.Add(temp);
                }
            }

            // The vertex total is stored as its first two bytes, at 0x0C for BT1Model and at 0x08
            // for the other non-PCK types. The write goes into the caller's array, and PCKModel is
            // left unchanged.
            byte[] Vertex = C.IntToByteArray(TotalVertexAmount);
            if (Type == "BT1Model")
            {
                Parte3D[0x0C] = Vertex[0x00];
                Parte3D[0x0D] = Vertex[0x01];
            }

            else if (Type != "PCKModel")
            {
                Parte3D[0x08] = Vertex[0x00];
                Parte3D[0x09] = Vertex[0x01];
            }
        }

        public Model3D(byte[] Parte3D, string SourceFile)
        {
            this.Parte3D = Parte3D;
            this.SourceFile = SourceFile;

            // The first 0x60 bytes are cut off. There is no bone block, so Bone returns null, and
            // no vertex total is summed, so VertexCount stays 0 until SetParte runs.
            byte[] NParte = new byte[Parte3D.Length - 0x60];
            Array.Copy(Parte3D, 0x60, NParte, 0x00, NParte.Length);
            this.Parte3D = NParte;
            this.ID = 0x30;
            Hueso = null;
            MeshStartOffset = 0x08;
            int offset = MeshStartOffset;
            byte[] Ind = null;

            while (offset < Parte3D.Length - 0x78 && offset != 0)
            {
                IndvStartOffset.Add(offset);
                GetIndividual(offset, out Ind, out offset);
                if (Ind != null)
                {
                    int tempStart = 8 + (Ind[0x02] * 16);
                    int tempVIndex = tempStart - 20;
                    Mesh temp = new Mesh(Ind, false, tempStart, tempVIndex);
                    Meshes.Add(temp);
                }
            }
        }

        private void GetIndividual(int Index, out byte[] Individual, out int NewIndex)
        {
            // Arrays of 100 bytes or less, and records without 0x80 at byte 1, give a null record
            // and NewIndex 0, which ends the caller's loop.
            if (Parte3D.Length > 100)
            {
                if (Parte3D[Index + 0x01] == 0x80)
                {
                    // Size comes from two row counts: with 3 at byte 2 and 5 at byte 54, it is 8 +
                    // 48 + 80 + 4 = 140 bytes, and the next record starts 140 bytes on.
                    int Offu = (Parte3D[Index + 0x02]) * 16;
                    int Offd = (Parte3D[Index + 0x04 + Offu + 0x02]) * 16;
                    int SizeMeshP = 8 + Offu + Offd + 4;
                    Individual = new byte[SizeMeshP];

                    Array.Copy(Parte3D, Index, Individual, 0x00, SizeMeshP);
                    NewIndex = Index + SizeMeshP;
                }

                else
                {
                    Individual = null;
                    NewIndex = 0;
                }
            }

            else
            {
                Individual = null;
                NewIndex = 0;
            }
        }

        public byte[] Bone
        {
            get { return Hueso; }
        }

        public byte[] ModelArray
        {
            get { return Parte3D; }
        }

        public List<Mesh> MeshList
        {
            get { return Meshes; }
        }

        public int GetIndvStartOffset(int Index)
        {
            return IndvStartOffset[Index];
        }

        public int BoneID
        {
            get { return ID; }
            set { ID = value; }
        }

        public int Union
        {
            get { return Anclaje; }
            set { Anclaje = value; }
        }

        public int VertexCount
        {
            get { return TotalVertexAmount; }
        }

        public bool Reflective
        {
            get { return Reflection; }
            set
            {
                Reflection = value;
                // BitConverter gives one byte for a bool, so 0x0C becomes 1 or 0.
                Parte3D[0x0C] = BitConverter.GetBytes(value)[0x00];
            }
        }

        public string Filename
        {
            get { return SourceFile; }
        }

        /// <summary>
        /// Each 16-byte bone row holds floats at 0x00, 0x04 and 0x08; GetBoneX collects the first
        /// of each row, and GetBoneY and GetBoneZ the next ones.
        /// </summary>
        public float[] GetBoneX()
        {
            return new float[] { C.ByteToFloat(Hueso, 0x00),
                                 C.ByteToFloat(Hueso, 0x10),
                                 C.ByteToFloat(Hueso, 0x20) };
        }

        public float[] GetBoneY()
        {
            return new float[] { C.ByteToFloat(Hueso, 0x04),
                                 C.ByteToFloat(Hueso, 0x14),
                                 C.ByteToFloat(Hueso, 0x24) };
        }

        public float[] GetBoneZ()
        {
            return new float[] { C.ByteToFloat(Hueso, 0x08),
                                 C.ByteToFloat(Hueso, 0x18),
                                 C.ByteToFloat(Hueso, 0x28) };
        }

        public void SetParte(byte[] NewPart3D)
        {
            Parte3D = NewPart3D;
            Meshes.Clear();
            IndvStartOffset = new List<int>();
            TotalVertexAmount = 0;

            int offset = MeshStartOffset;
            byte[] Ind = null;

            while (offset < Parte3D.Length - 0x78 && offset != 0)
            {
                IndvStartOffset.Add(offset);
                GetIndividual(offset, out Ind, out offset);
                if (Ind != null)
                {
                    int tempStart = 8 + (Ind[0x02] * 16);
                    int tempVIndex = tempStart - 20;
                    TotalVertexAmount += Ind[tempVIndex];
                    // Reparsed meshes use the offsets derived from the header rows.
                    Mesh temp = new Mesh(Ind, false, tempStart, tempVIndex);
                    Meshes.Add(temp);
                }
            }

            // Standalone files store no vertex total, so it is written only for part layouts, and
            // PCKModel keeps its original value as in the constructor.
            if(MeshStartOffset != 0x08)
            {
                byte[] Vertex = C.IntToByteArray(this.TotalVertexAmount);
                if (Type == "BT1Model")
                {
                    Parte3D[0x0C] = Vertex[0x00];
                    Parte3D[0x0D] = Vertex[0x01];
                }

                else if (Type != "PCKModel")
                {
                    Parte3D[0x08] = Vertex[0x00];
                    Parte3D[0x09] = Vertex[0x01];
                }
            }
        }

        public void SetBone(byte[] NewBone)
        {
            Hueso = NewBone;
            Array.Copy(NewBone, 0, Parte3D, 0x10, NewBone.Length);
        }

        public void SetIndividual(byte[] Indv, int Index)
        {
            int oldLength = Meshes[Index].MeshArray.Length;
            Meshes[Index].SetNewMesh3D(Indv);

            // A record of unchanged size is overwritten in place, so every later offset still
            // holds; the Mesh was already reparsed by SetNewMesh3D.
            if (oldLength == Indv.Length)
            {
                for (int i = 0x00; i < Indv.Length; i++)
                {
                    Parte3D[GetIndvStartOffset(Index) + i] = Indv[i];
                }
            }

            else
            {
                // Otherwise the buffer is rebuilt as prefix, new record, then the rest. With 1000
                // bytes, a 140-byte record at 0xF8 grown to 156 gives 1016 bytes, and the rest
                // moves from 388 to 404.
                byte[] temp = new byte[Parte3D.Length + (Indv.Length - oldLength)];
                Array.Copy(Parte3D, temp, IndvStartOffset[Index]);
                Array.Copy(Indv, 0, temp, IndvStartOffset[Index], Indv.Length);
                Array.Copy(Parte3D, IndvStartOffset[Index] + oldLength, temp, IndvStartOffset[Index] + Indv.Length, Parte3D.Length - (IndvStartOffset[Index] + oldLength));

                byte[] newLength = C.IntToByteArray(temp.Length);
                if (MeshStartOffset != 0x08)
                {
                    temp[0x00] = newLength[0x00];
                    temp[0x01] = newLength[0x01];
                    temp[0x02] = newLength[0x02];
                    temp[0x03] = newLength[0x03];
                }

                // The second header value counts 16-byte rows less 8, using integer division: 1016
                // / 16 = 63, less 8 gives 55. It goes to 0x60 in part layouts and to 0x00 in
                // standalone ones, where no total length is written.
                newLength = C.IntToByteArray(temp.Length / 0x10 - 0x08);
                if (MeshStartOffset != 0x08)
                {
                    temp[0x60] = newLength[0x00];
                    temp[0x61] = newLength[0x01];
                    temp[0x62] = newLength[0x02];
                }

                else
                {
                    temp[0x00] = newLength[0x00];
                    temp[0x01] = newLength[0x01];
                    temp[0x02] = newLength[0x02];
                }

                // Reparsing is needed because every record after the changed one has moved; it
                // also rebuilds Meshes and the vertex total.
                SetParte(temp);
            }
        }
    }
}
