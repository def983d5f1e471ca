/*
 * Holds a terrain part and splits it into mesh records, each parsed into a Mesh. One constructor
 * walks a chain of variable-size records marked with 0x80 at byte 1, starting at 0x20, or at 0x08
 * for damage models. The other cuts the buffer into fixed 144-byte records decoded as three
 * vertices each. SetIndividual writes edited records back into Parte3D in place at the offsets
 * recorded during the parse.
 */
using System.Collections.Generic;

namespace Packing_Tool
{
    internal class TerrainModel
    {
        private byte[] Parte3D;
        private int StartOffset;
        private int EndOffset;
        private int Tamaño;
        private int ID;
        private int TextureID;
        private bool Reflection;
        private bool Destruction;
        private int CantidadIndividuales;
        private Convertir C = new Convertir();

        private List<byte[]> Individuales = new List<byte[]>();
        private List<Mesh> Meshes = new List<Mesh>();
        private List<int> IndvStartOffset = new List<int>();

        /// <summary>
        /// Tamaño and EndOffset are only stored. The walk uses Parte3D's own length and stops 0x20
        /// bytes short of the end or when a record lacks the marker.
        /// </summary>
        public TerrainModel(byte[] Parte3D, int Tamaño, int ID, bool Reflection, int StartOffset, int EndOffset, bool DmgModel, int TextureID)
        {
            this.Parte3D = Parte3D;
            this.Tamaño = Tamaño;
            this.ID = ID;
            this.Reflection = Reflection;
            this.StartOffset = StartOffset;
            this.EndOffset = EndOffset;
            this.TextureID = TextureID;
            int position = 0x20;
            Destruction = DmgModel;
            if (DmgModel)
            {
                position = 0x08;
            }

            byte[] Ind = null;
            while (position < Parte3D.Length - 0x20 && position != 0)
            {
                // As in Model3D, the stopping position is recorded too, so IndvStartOffset can
                // have one more entry than Meshes.
                IndvStartOffset.Add(position);
                GetIndividual(position, out Ind, out position);
                if (Ind != null)
                {
                    Individuales.Add(Ind);
                    CantidadIndividuales++;
                }
            }

            for (int i = 0; i < CantidadIndividuales; i++)
            {
                // Every chained record is read with vertices from 0x38 and the count at 0x24, the
                // positions Model3D derives for three header rows.
                Mesh Mesh3D = new Mesh(Individuales[i], false, 0x38, 0x24);
                Meshes.Add(Mesh3D);
            }
        }

        public TerrainModel(byte[] Parte3D, int MeshesAmount, int StartOffset, int ID, int TextureID)
        {
            this.Parte3D = Parte3D;
            this.Tamaño = Parte3D.Length;
            this.ID = ID;
            this.Reflection = false;
            this.StartOffset = StartOffset;
            // The whole buffer is taken as the model, so size and end offset follow from its
            // length; Parte3D needs at least MeshesAmount * 144 bytes.
            this.EndOffset = StartOffset + Parte3D.Length;
            this.TextureID = TextureID;
            this.Destruction = false;
            this.CantidadIndividuales = MeshesAmount;

            for (int i = 0; i < MeshesAmount; i++)
            {
                byte[] mesh = GetMesh(i * 144);
                IndvStartOffset.Add(i * 144);
                Individuales.Add(mesh);
            }

            for (int i = 0; i < CantidadIndividuales; i++)
            {
                Mesh Mesh3D = new Mesh(Individuales[i]);
                Meshes.Add(Mesh3D);
            }
        }

        private void GetIndividual(int Index, out byte[] Individual, out int NewIndex)
        {
            if (Parte3D[Index + 0x01] == 0x80)
            {
                // Size is the 0x38-byte header plus 16 bytes per row counted at 0x36, plus 4. A
                // count of 5 gives 56 + 80 + 4 = 140, and the copy below moves the same bytes in
                // two steps.
                int SizeMesh = 0x38 + (Parte3D[Index + 0x36] * 0x10) + 4;
                Individual = new byte[SizeMesh];

                for (int i = 0x00; i < 0x38; i++)
                {
                    Individual[i] = Parte3D[Index + i];
                }

                int SizeMeshP = (Parte3D[Index + 54] * 0x10);
                for (int i = 0x00; i < SizeMeshP + 4; i++)
                {
                    Individual[0x38 + i] = Parte3D[Index + 0x38 + i];
                }

                NewIndex = Index + SizeMesh;
            }

            else
            {
                Individual = null;
                NewIndex = 0;
            }
        }

        private byte[] GetMesh(int position)
        {
            byte[] mesh = new byte[144];

            for (int i = 0; i < mesh.Length; i++)
            {
                mesh[i] = Parte3D[position + i];
            }

            return mesh;
        }

        public List<Mesh> MeshList
        {
            get { return Meshes; }
        }

        public int BoneID
        {
            get { return ID; }
        }

        public int Material
        {
            get { return TextureID; }
        }

        public bool Reflective
        {
            get { return Reflection; }
        }

        public bool Damaged
        {
            get { return Destruction; }
        }

        public byte[] ModelArray
        {
            get { return Parte3D; }
        }

        public int GetIndvStartOffset(int Index)
        {
            return IndvStartOffset[Index];
        }

        public int GetStartOffset()
        {
            return StartOffset;
        }

        public void SetIndividual(byte[] Indv, int Index)
        {
            // Nothing is shifted, so Indv should match the length of the record it replaces. The
            // Mesh in MeshList is not reparsed and still reflects the earlier bytes.
            Individuales[Index] = Indv;

            for (int i = 0x00; i < Indv.Length; i++)
            {
                Parte3D[GetIndvStartOffset(Index) + i] = Indv[i];
            }
        }
    }
}
