/*
 * Decodes a vertex buffer into parallel per-vertex arrays of position, weight, normal and texture
 * values, using one of three layouts chosen by the constructor. Skirt records hold one vertex plus
 * a parent bone at 0x1C. Other records have a header with a texture ID, a shader value and a
 * vertex count, followed by 0x30-byte vertex slots. The byte-only constructor reads three slots
 * from offset 0. SetMeshData runs again whenever SetNewMesh3D swaps the buffer, so the stored
 * SkirtMesh, VStart and VCountIndex must suit any replacement.
 */
using System;

namespace Packing_Tool
{
    internal class Mesh
    {
        private int VertexCount;
        private int VCountIndex;
        private int VStart;
        private int ParentBone;
        private bool SkirtMesh;
        private bool IsReflectiveMesh;
        private float[] VertexValueX;
        private float[] VertexValueY;
        private float[] VertexValueZ;
        private float[] VertexWeight;
        private float[] VertexNormalValue1;
        private float[] VertexNormalValue2;
        private float[] VertexNormalValue3;
        private float[] VertexTextureValue1;
        private float[] VertexTextureValue2;
        private float[] VertexTextureValue3;
        private byte[] Mesh3D;
        private string TexID;
        private int ShaderID;
        private Convertir C = new Convertir();

        /// <summary>
        /// VStart and VCountIndex are read only on the non-skirt path; callers pass 0 for skirt
        /// records.
        /// </summary>
        public Mesh(byte[] Mesh3D, bool SkirtMesh, int VStart, int VCountIndex)
        {
            this.Mesh3D = Mesh3D;
            this.VStart = VStart;
            this.VCountIndex = VCountIndex;
            this.SkirtMesh = SkirtMesh;
            SetMeshData();
        }

        /// <summary>
        /// Each call allocates fresh arrays, so arrays a caller took from Vertices_X and the other
        /// getters before a reparse keep the old values.
        /// </summary>
        private void SetMeshData()
        {
            if (SkirtMesh)
            {
                VertexValueX       = new float[1];
                VertexValueY       = new float[1];
                VertexValueZ       = new float[1];
                VertexWeight       = new float[1];
                VertexNormalValue1 = new float[1];
                VertexNormalValue2 = new float[1];
                VertexNormalValue3 = new float[1];
                VertexTextureValue1 = new float[1];
                VertexTextureValue2 = new float[1];
                VertexTextureValue3 = new float[1];

                // In the skirt layout the 4 bytes at 0x1C are taken as the parent bone rather than
                // a float. This is why SetSkirtParent can rewrite them without touching any float.
                VertexValueX[0]        = C.ByteToFloat(Mesh3D, 0x00);
                VertexValueY[0]        = C.ByteToFloat(Mesh3D, 0x04);
                VertexValueZ[0]        = C.ByteToFloat(Mesh3D, 0x08);
                VertexWeight[0]        = C.ByteToFloat(Mesh3D, 0x0C);
                VertexNormalValue1[0]  = C.ByteToFloat(Mesh3D, 0x10);
                VertexNormalValue2[0]  = C.ByteToFloat(Mesh3D, 0x14);
                VertexNormalValue3[0]  = C.ByteToFloat(Mesh3D, 0x18);
                ParentBone             = C.GetIntFrom4Bytes(0x1C, Mesh3D);
                VertexTextureValue1[0] = C.ByteToFloat(Mesh3D, 0x20);
                VertexTextureValue2[0] = C.ByteToFloat(Mesh3D, 0x24);
                VertexTextureValue3[0] = C.ByteToFloat(Mesh3D, 0x28);
            }
            
            else
            {
                // Bytes 0x14 to 0x1B become the Material string through ByteToHex. Bytes 0x24 to
                // 0x2B are handed to TwoByteArrayToInt with position 0x04, and then 14 is taken
                // off.
                byte[] TextureID = new byte[8];
                for (int i = 0x00; i < 0x08; i++)
                {
                    TextureID[i] = Mesh3D[0x14 + i];
                }

                byte[] ShaderPos = new byte[8];
                for (int i = 0x00; i < 0x08; i++)
                {
                    ShaderPos[i] = Mesh3D[0x24 + i];
                }

                this.TexID = C.ByteToHex(TextureID);
                this.ShaderID = C.TwoByteArrayToInt(0x04, ShaderPos) - 14;
                // The reflective flag is the byte at 0x1C of the first vertex slot, a slot
                // position the vertex loop below never reads; any nonzero value counts.
                if (Mesh3D[VStart + 0x1C] != 0x00)
                {
                    IsReflectiveMesh = true;
                }

                else
                {
                    IsReflectiveMesh = false;
                }

                // The count is one byte, so a mesh holds 0 to 255 vertices; with 0 every array is
                // empty and the loop is skipped. Model3D passes VStart = 8 + rows * 16, with rows
                // taken from byte 0x02, and VCountIndex = VStart - 20. So 3 rows give 0x38 and
                // 0x24, the fixed values TerrainModel uses.
                VertexCount = Mesh3D[VCountIndex];
                VertexValueX = new float[VertexCount];
                VertexValueY = new float[VertexCount];
                VertexValueZ = new float[VertexCount];
                VertexWeight = new float[VertexCount];
                VertexNormalValue1 = new float[VertexCount];
                VertexNormalValue2 = new float[VertexCount];
                VertexNormalValue3 = new float[VertexCount];
                VertexTextureValue1 = new float[VertexCount];
                VertexTextureValue2 = new float[VertexCount];
                VertexTextureValue3 = new float[VertexCount];

                int vsTemp = VStart;

                for (int i = 0x00; i < VertexCount; i++)
                {
                    VertexValueX[i] = C.ByteToFloat(Mesh3D, vsTemp + 0x00);
                    VertexValueY[i] = C.ByteToFloat(Mesh3D, vsTemp + 0x04);
                    VertexValueZ[i] = C.ByteToFloat(Mesh3D, vsTemp + 0x08);
                    VertexWeight[i] = C.ByteToFloat(Mesh3D, vsTemp + 0x0C);
                    VertexNormalValue1[i] = C.ByteToFloat(Mesh3D, vsTemp + 0x10);
                    VertexNormalValue2[i] = C.ByteToFloat(Mesh3D, vsTemp + 0x14);
                    VertexNormalValue3[i] = C.ByteToFloat(Mesh3D, vsTemp + 0x18);
                    VertexTextureValue1[i] = C.ByteToFloat(Mesh3D, vsTemp + 0x20);
                    VertexTextureValue2[i] = C.ByteToFloat(Mesh3D, vsTemp + 0x24);
                    VertexTextureValue3[i] = C.ByteToFloat(Mesh3D, vsTemp + 0x28);
                    // Slots are 0x30 bytes apart and the values inside end at 0x2B, so bytes 0x2C
                    // to 0x2F of each slot are skipped.
                    vsTemp += 0x30;
                }
            }
        }

        /// <summary>
        /// Fixed three-vertex layout for 144-byte terrain records: slots start at 0x00, 0x30 and
        /// 0x60, and the last value is read at 0x88. SkirtMesh, TexID, ShaderID and ParentBone keep
        /// their defaults (false, null, 0, 0).
        /// </summary>
        public Mesh(byte[] Mesh3D)
        {
            this.Mesh3D = Mesh3D;
            VertexCount = 3;
            VertexValueX = new float[3];
            VertexValueY = new float[3];
            VertexValueZ = new float[3];
            VertexWeight = new float[3];
            VertexNormalValue1 = new float[3];
            VertexNormalValue2 = new float[3];
            VertexNormalValue3 = new float[3];
            VertexTextureValue1 = new float[3];
            VertexTextureValue2 = new float[3];
            VertexTextureValue3 = new float[3];

            int vStart = 0x00;
            for (int i = 0x00; i < 0x03; i++)
            {
                VertexValueX[i] = C.ByteToFloat(Mesh3D, vStart + (0x30 * i));
                VertexValueY[i] = C.ByteToFloat(Mesh3D, vStart + 0x04 + (0x30 * i));
                VertexValueZ[i] = C.ByteToFloat(Mesh3D, vStart + 0x08 + (0x30 * i));
                VertexWeight[i] = C.ByteToFloat(Mesh3D, vStart + 0x0C + (0x30 * i));
                VertexNormalValue1[i] = C.ByteToFloat(Mesh3D, vStart + 0x10 + (0x30 * i));
                VertexNormalValue2[i] = C.ByteToFloat(Mesh3D, vStart + 0x14 + (0x30 * i));
                VertexNormalValue3[i] = C.ByteToFloat(Mesh3D, vStart + 0x18 + (0x30 * i));
                VertexTextureValue1[i] = C.ByteToFloat(Mesh3D, vStart + 0x20 + (0x30 * i));
                VertexTextureValue2[i] = C.ByteToFloat(Mesh3D, vStart + 0x24 + (0x30 * i));
                VertexTextureValue3[i] = C.ByteToFloat(Mesh3D, vStart + 0x28 + (0x30 * i));
            }
        }

        public byte[] MeshArray
        {
            get { return Mesh3D; }
        }

        public bool Reflective
        {
            get { return IsReflectiveMesh; }
        }

        public int ParentID
        {
            get { return ParentBone; }
        }

        public int Vertices 
        {
            get { return VertexCount; }
        }

        public int Shader
        {
            get { return ShaderID; }
        }

        public string Material
        {
            get { return TexID; }
        }

        /// <summary>
        /// The getters hand out the internal arrays themselves, so writing into them changes this
        /// Mesh but not Mesh3D.
        /// </summary>
        public float[] Vertices_X
        {
            get { return VertexValueX; }
        }

        public float[] Vertices_Y
        {
            get { return VertexValueY; }
        }

        public float[] Vertices_Z
        {
            get { return VertexValueZ; }
        }

        public float[] Vertices_W
        {
            get { return VertexWeight; }
        }

        public float[] Normals_1
        {
            get { return VertexNormalValue1; }
        }

        public float[] Normals_2
        {
            get { return VertexNormalValue2; }
        }

        public float[] Normals_3
        {
            get { return VertexNormalValue3; }
        }

        public float[] UVs_X
        {
            get { return VertexTextureValue1; }
        }

        public float[] UVs_Y
        {
            get { return VertexTextureValue2; }
        }

        public float[] UVs_Z
        {
            get { return VertexTextureValue3; }
        }

        /// <summary>
        /// The new buffer is kept by reference and reparsed with the layout fixed at construction.
        /// Owners such as Falda and Model3D write the bytes into their own block separately.
        /// </summary>
        public void SetNewMesh3D(byte[] NewMesh)
        {
            this.Mesh3D = NewMesh;
            SetMeshData();
        }

        public void SetSkirtParent(int NewParent)
        {
            this.ParentBone = NewParent;
            // Only the first four bytes from IntToByteArray are copied, into the parent slot at
            // 0x1C of the current Mesh3D; the vertex arrays are left as they are.
            Array.Copy(C.IntToByteArray(NewParent), 0, Mesh3D, 0x1C, 0x04);
        }
    }
}
