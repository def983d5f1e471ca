/*
 * Writes mesh data from an imported XPS model back into the open package, one visible mesh at a
 * time. Each mesh first gets a vertex order: the identity when its face count equals the stored
 * vertex count, otherwise a triangle strip built from its triangle list. With that order the mesh
 * goes one of four ways: its vertex records are overwritten in place, it is rebuilt at a new size,
 * it is appended as new blocks to its part, or, for skirts, its vertices are patched. Every change
 * is applied to the in-memory part in ListaPartes3D or ListaSkirts and then written into
 * OpenedTempFile; when a size changes, the file is spliced and FixSkirtIndex is called. Stored
 * meshes superseded by appended blocks are collected during the loop and passed to CleanMeshes
 * once every mesh has been handled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Linq;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        /// <summary>
        /// Each entry of XPSData[2] must be an object[] whose slots hold, in order: the mesh
        /// number, the hidden flag, the name, a one-based mesh count, a header text, a face count,
        /// nine float arrays and the triangle strings. The casts below throw InvalidCastException
        /// on any other layout. The temp files mesh.tmp, edit.tmp and Parte3DNueva.bt3 are
        /// recreated on every pass, so two calls running at once would overwrite each other's data.
        /// </summary>
        public void XPSImportModel_Work(List<object[]> XPSData)
        {

            var vertexSize = XPSData[0].Length;
            var triangleSize = XPSData[1].Length;
            // One pass per entry of XPSData[2]; a meshSize of 0 skips the loop, and with nothing
            // queued CleanMeshes is not called.
            var meshSize = XPSData[2].Length;
            // Collects {part index, mesh index} pairs for stored meshes that are replaced by
            // appended blocks; they are handed to CleanMeshes only after every mesh has been
            // written.
            List<int[]> objetosParaBorrar = new List<int[]>();
            List<int> nuevoobjetoparaborrar = new List<int>();
            for (int x = 0; x < meshSize; x++)
            {
                // Setting Value throws ArgumentOutOfRangeException when x is outside
                // Minimum..Maximum, so the bar's Maximum must be at least meshSize - 1 before this
                // runs.
                progressBar1.Value = x;
                object[] XPSMesh = (object[])XPSData[2][x];

                // Hidden meshes are skipped entirely: their stored data stays untouched and they
                // are never queued for deletion.
                if ((bool)XPSMesh[1] != true)//true=hidden; //false=visible;
                {
                    // The name after this replacement is used both in the tree key and in the
                    // "SKIRT" comparisons below, e.g. "ARM-L" becomes "ARM_L".
                    var ObjName = ((string)XPSMesh[2]).Replace('-', '_');

                    // Key for the ListaIDs lookup: the mesh number padded to three digits, an
                    // underscore and the name, e.g. number 7 with name "HEAD_A" gives
                    // "007_HEAD_A"; numbers of 1000 or more keep all their digits.
                    var MeshID = ((int)XPSMesh[0]).ToString("000", System.Globalization.CultureInfo.InvariantCulture) + "_" + ObjName;

                    // Slot 3 is one-based, and subtracting 1 gives the zero-based index used for
                    // MeshList entries and skirt records, so a value of 1 addresses entry 0.
                    int MeshCount = ((int)XPSMesh[3])-1;
                    // Either a hex string that is copied into the mesh header (at offset 20 for
                    // parts, 16 for skirts) or one of the markers "dummy" and "missing", which
                    // leave the header bytes as they are.
                    string OriTxt = (string)XPSMesh[4];
                    // Compared with the stored Vertices count to decide whether the vertex order
                    // can stay exactly as given.
                    int Faces = (int)XPSMesh[5];
                    // All nine arrays are indexed by vertex number, so every value placed in
                    // IntAtributos must be a valid index into each of them.
                    float[] PositionX = (float[])XPSMesh[6];
                    float[] PositionY = (float[])XPSMesh[7];
                    float[] PositionZ = (float[])XPSMesh[8];
                    float[] NormalX = (float[])XPSMesh[9];
                    float[] NormalY = (float[])XPSMesh[10];
                    float[] NormalZ = (float[])XPSMesh[11];
                    float[] Tangent0 = (float[])XPSMesh[12];
                    float[] Tangent1 = (float[])XPSMesh[13];
                    float[] Tangent2 = (float[])XPSMesh[14];
                    // Holds one vertex-order list per mesh block; it is filled only on the
                    // non-skirt path below.
                    List<List<int>> Atributos = new List<List<int>>();
                    // The working vertex order: entry i names the XPS vertex whose data goes into
                    // output vertex slot i.
                    List<int> IntAtributos = new List<int>();

                    // Each string holds the three space-separated vertex numbers of one triangle,
                    // e.g. "0 1 2".
                    string[] StrTri = (string[])XPSMesh[15];
                    // Both stay 0 for skirts, which sends skirts to the single-triangle branch
                    // with no stored counterpart count.
                    int MeshIDX = 0;
                    int MaxMeshCount = 0;
                    if (ObjName != "SKIRT")
                    {
                        // With searchAllChildren true, Find returns every node whose Name equals
                        // MeshID. Indexing [0] throws IndexOutOfRangeException when there is none,
                        // so every visible non-skirt mesh needs a node whose Tag is a boxed int
                        // index into ListaPartes3D.
                        MeshIDX = (int)ListaIDs.Nodes.Find(MeshID, true)[0].Tag;
                        // Number of meshes already stored in the part; a MeshCount at or above it
                        // means the XPS mesh has no stored mesh to overwrite.
                        MaxMeshCount = ListaPartes3D[MeshIDX].MeshList.Count;
                    }

                    // A part whose node Tag is 0 also lands in the else branch, together with
                    // skirts, and keeps only its first triangle.
                    if (MeshIDX != 0)
                    {
                        // When the stored mesh has exactly Faces vertices, XPS vertex i goes into
                        // slot i unchanged, e.g. a Faces value of 12 gives the order 0..11.
                        if (MeshCount < MaxMeshCount && Faces == ListaPartes3D[MeshIDX].MeshList[MeshCount].Vertices)
                        {
                            for (int y = 0; y < Faces; y++)
                            {
                                IntAtributos.Add(y);
                            }
                        }
                        else
                        {
                            // An empty triangle list leaves IntAtributos empty. Such a mesh is
                            // then queued for deletion if it has a stored counterpart, and no
                            // block is appended for it.
                            if (StrTri.Length != 0)
                            {
                                // The first triangle seeds the strip in its given vertex order.
                                int Pos0 = Int32.Parse(StrTri[0].Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture);
                                int Pos1 = Int32.Parse(StrTri[0].Split(' ')[1], System.Globalization.CultureInfo.InvariantCulture);
                                int Pos2 = Int32.Parse(StrTri[0].Split(' ')[2], System.Globalization.CultureInfo.InvariantCulture);
                                IntAtributos.Add(Pos0);
                                IntAtributos.Add(Pos1);
                                IntAtributos.Add(Pos2);
                                // calculo always equals IntAtributos.Count - 2, the number of
                                // strip triangles so far including degenerate ones. Its parity
                                // selects which winding the next triangle must have to join the
                                // strip directly.
                                int calculo = 1;
                                for (int y = 1; y < StrTri.Length; y++)
                                {
                                    var ArrTriH = new string[3];
                                    ArrTriH = StrTri[y].Split(' ');
                                    // Even position: the triangle joins directly when its first
                                    // two vertices equal the strip's second-last and last vertex,
                                    // e.g. strip ...2,3 with "2 3 4" appends only 4.
                                    if ((calculo % 2) == 0)
                                    {
                                        if (Int32.Parse(ArrTriH[1]) == IntAtributos[IntAtributos.Count - 1] && Int32.Parse(ArrTriH[0]) == IntAtributos[IntAtributos.Count - 2])
                                        {
                                            IntAtributos.Add(Int32.Parse(ArrTriH[2]));
                                            calculo++;
                                        }
                                            
                                        else
                                        {
                                            // Otherwise, if the triangle's middle and last
                                            // vertices equal the strip's last two, its middle and
                                            // then its first vertex are appended, two strip
                                            // triangles; e.g. strip ...5,6 with "9 5 6" appends 5
                                            // and 9.
                                            if (Int32.Parse(ArrTriH[2]) == IntAtributos[IntAtributos.Count - 1] && Int32.Parse(ArrTriH[1]) == IntAtributos[IntAtributos.Count - 2])
                                            {
                                                IntAtributos.Add(Int32.Parse(ArrTriH[1]));
                                                IntAtributos.Add(Int32.Parse(ArrTriH[0]));
                                                calculo += 2;
                                            }
                                            else
                                            {
                                                // If only the triangle's last vertex equals the
                                                // strip's second-last, that vertex is repeated twice
                                                // to form degenerate triangles, then the middle and
                                                // first vertices follow: four entries in all.
                                                if (Int32.Parse(ArrTriH[2]) == IntAtributos[IntAtributos.Count - 2])
                                                {
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[2]));
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[2]));
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[1]));
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[0]));
                                                    calculo += 4;
                                                }
                                                else
                                                {
                                                    // No shared edge: the strip's last vertex and the
                                                    // triangle's first vertex are each repeated to
                                                    // bridge with degenerate triangles, then the
                                                    // triangle follows in its given order. E.g. strip
                                                    // 0,1,2,3 with "7 8 9" becomes 0,1,2,3,3,7,7,8,9 and
                                                    // calculo becomes 7.
                                                    IntAtributos.Add(IntAtributos[IntAtributos.Count - 1]);
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[0]));
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[0]));
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[1]));
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[2]));
                                                    calculo += 5;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Odd position mirrors the even case. E.g. strip 0,1,2
                                        // with "3 2 1" matches because the middle equals the last
                                        // vertex and the last equals the second-last, so only 3 is
                                        // appended.
                                        if (Int32.Parse(ArrTriH[1]) == IntAtributos[IntAtributos.Count - 1] && Int32.Parse(ArrTriH[2]) == IntAtributos[IntAtributos.Count - 2])
                                        {
                                            IntAtributos.Add(Int32.Parse(ArrTriH[0]));
                                            calculo++;
                                        }
                                        else
                                        {
                                            // Otherwise, if the triangle's first vertex equals the
                                            // strip's last and its middle equals the second-last,
                                            // the middle and then the last vertex are appended.
                                            if (Int32.Parse(ArrTriH[0]) == IntAtributos[IntAtributos.Count - 1] && Int32.Parse(ArrTriH[1]) == IntAtributos[IntAtributos.Count - 2])
                                            {
                                                IntAtributos.Add(Int32.Parse(ArrTriH[1]));
                                                IntAtributos.Add(Int32.Parse(ArrTriH[2]));
                                                calculo += 2;
                                            }
                                            else
                                            {
                                                // If only the triangle's first vertex equals the
                                                // strip's second-last, it is repeated twice, then
                                                // the middle and last vertices follow: four entries.
                                                if (Int32.Parse(ArrTriH[0]) == IntAtributos[IntAtributos.Count - 2])
                                                {
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[0]));
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[0]));
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[1]));
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[2]));
                                                    calculo += 4;
                                                }
                                                else
                                                {
                                                    // No shared edge: the strip's last vertex is
                                                    // repeated, then the triangle follows reversed with
                                                    // its last vertex doubled. E.g. strip 0,1,2 with "5
                                                    // 6 7" becomes 0,1,2,2,7,7,6,5.
                                                    IntAtributos.Add(IntAtributos[IntAtributos.Count - 1]);
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[2]));
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[2]));
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[1]));
                                                    IntAtributos.Add(Int32.Parse(ArrTriH[0]));
                                                    calculo += 5;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Skirts and part index 0 take only the first triangle, so StrTri needs at
                        // least one entry here or StrTri[0] throws; all later triangles are
                        // ignored.
                        int Pos0 = Int32.Parse(StrTri[0].Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture);
                        int Pos1 = Int32.Parse(StrTri[0].Split(' ')[1], System.Globalization.CultureInfo.InvariantCulture);
                        int Pos2 = Int32.Parse(StrTri[0].Split(' ')[2], System.Globalization.CultureInfo.InvariantCulture);
                        IntAtributos.Add(Pos0);
                        IntAtributos.Add(Pos1);
                        IntAtributos.Add(Pos2);
                    }

                    if (ObjName != "SKIRT")
                    {
                        // Blocks hold at most 36 entries, and consecutive blocks overlap by two so
                        // each block starts on the edge the previous one ended with. E.g. 50
                        // entries give a first block of entries 0..35; 34 are then removed, and
                        // the remaining 16 form the second block.
                        if (IntAtributos.Count > 36)
                        {
                            int IntAddVal = 36;
                            while (IntAtributos.Count > 2)
                            {
                                int[] ListaTemp = new int[IntAddVal];
                                List<int> ListaTemp2 = new List<int>();
                                IntAtributos.CopyTo(0, ListaTemp, 0, IntAddVal);
                                ListaTemp2.AddRange(ListaTemp);
                                Atributos.Add(ListaTemp2);
                                // Dropping all but the last two copied entries carries the shared
                                // edge into the next block; the loop ends with exactly two entries
                                // left in IntAtributos.
                                IntAtributos.RemoveRange(0, IntAddVal - 2);
                                // Once fewer than 36 remain, the next block takes all of them.
                                if (IntAtributos.Count < 36)
                                {
                                    IntAddVal = IntAtributos.Count;
                                }
                            }
                        }
                        else
                        {
                            // Up to 36 entries form a single block; Atributos[0] is then the same
                            // list object as IntAtributos, not a copy.
                            Atributos.Add(IntAtributos);
                        }


                        // Overwrite path: a stored counterpart exists and the order was not split,
                        // since split orders are left with two entries. Orders of one or two
                        // entries also fall through to the append path.
                        if (MeshCount < MaxMeshCount && IntAtributos.Count > 2)
                        {
                                // The stored mesh serves as the template: its header bytes, and in
                                // the same-size case every vertex field not written below, are
                                // kept.
                                byte[] PartTemp = ListaPartes3D[MeshIDX].MeshList[MeshCount].MeshArray;
                                byte[] Byte4 = new byte[4];
                                // Header text is written only when real hex is given; the
                                // converted bytes must fit within PartTemp from offset 20, or
                                // Array.Copy throws.
                                if (OriTxt != "dummy" && OriTxt != "missing")
                                {

                                    byte[] ArrHexTxtBytes = C.HexToByte(OriTxt);
                                    Array.Copy(ArrHexTxtBytes, 0, PartTemp, 20, ArrHexTxtBytes.Length);
                                }
                                // Same vertex count: the mesh keeps its size, so its vertex
                                // records are patched at fixed offsets and the file bytes are
                                // overwritten in place without moving anything after them.
                                if (IntAtributos.Count == ListaPartes3D[MeshIDX].MeshList[MeshCount].Vertices)
                                {
                                    // Records start after an 88-byte header and are 48 bytes each,
                                    // so vertex z begins at 88 + 48z, e.g. vertex 2 at 184.
                                    // Position goes at +0..+8, normal at +12..+20, and tangent
                                    // values at +24, +32 and +36; bytes +28 and +40..+47 keep
                                    // their stored values.
                                    for (int z = 0; z < IntAtributos.Count; z++)
                                    {
                                        // Each float is rounded to six decimals through an
                                        // invariant-culture string before conversion, e.g.
                                        // 0.12345678 is stored as 0.123457.
                                        Byte4 = C.StringFloatToByte(PositionX[IntAtributos[z]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                        Array.Copy(Byte4, 0, PartTemp, 88 + (48 * z), 4);
                                        // Axes are swapped on the way in: the second position
                                        // field takes -Z and the third takes -Y.
                                        Byte4 = C.StringFloatToByte((PositionZ[IntAtributos[z]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                        Array.Copy(Byte4, 0, PartTemp, 92 + (48 * z), 4);
                                        Byte4 = C.StringFloatToByte((PositionY[IntAtributos[z]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                        Array.Copy(Byte4, 0, PartTemp, 96 + (48 * z), 4);
                                        // Normals follow the same slot swap, but only the Y
                                        // component is negated; Z goes in as it is.
                                        Byte4 = C.StringFloatToByte(NormalX[IntAtributos[z]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                        Array.Copy(Byte4, 0, PartTemp, 100 + (48 * z), 4);
                                        Byte4 = C.StringFloatToByte(NormalZ[IntAtributos[z]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                        Array.Copy(Byte4, 0, PartTemp, 104 + (48 * z), 4);
                                        Byte4 = C.StringFloatToByte((NormalY[IntAtributos[z]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                        Array.Copy(Byte4, 0, PartTemp, 108 + (48 * z), 4);
                                        // Tangent0 is negated before it is stored.
                                        Byte4 = C.StringFloatToByte((Tangent0[IntAtributos[z]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                        Array.Copy(Byte4, 0, PartTemp, 112 + (48 * z), 4);
                                        Byte4 = C.StringFloatToByte(Tangent2[IntAtributos[z]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                        Array.Copy(Byte4, 0, PartTemp, 120 + (48 * z), 4);
                                        // Tangent1 has 1 subtracted, e.g. 0.25 is stored as -0.75.
                                        Byte4 = C.StringFloatToByte((Tangent1[IntAtributos[z]] - 1d).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                        Array.Copy(Byte4, 0, PartTemp, 124 + (48 * z), 4);
                                    }
                                    // The in-memory part is updated first; the file offset is then
                                    // the part's start in the file plus this mesh's offset within
                                    // the part.
                                    ListaPartes3D[MeshIDX].SetIndividual(PartTemp, MeshCount);
                                    int StartIndex = GetModelStartIndex(MeshIDX) + ListaPartes3D[MeshIDX].GetIndvStartOffset(MeshCount);
                                    // Because the length is unchanged, nothing else in
                                    // OpenedTempFile moves and no skirt offsets need adjusting.
                                    F.UpdateBytesInFile(OpenedTempFile, PartTemp, StartIndex);
                                }
                                else
                                {
                                    // Different vertex count: the mesh is rebuilt in mesh.tmp from
                                    // the stored header plus fresh vertex records, and the whole
                                    // part is then spliced back into the file.
                                    using (var FSDstGlobalHeader = new FileStream(Path.GetTempPath() + "mesh.tmp", FileMode.Create, FileAccess.ReadWrite))
                                    {
                                        // The first 88 bytes of the stored mesh become the new
                                        // header.
                                        for (int y = 0; y < 88; y++)
                                        {
                                            FSDstGlobalHeader.WriteByte(PartTemp[y]);
                                        }
                                        // The vertex count goes into single bytes at 52 and 68,
                                        // and three times the count into the byte at 86. The casts
                                        // keep only the low byte, e.g. 36 vertices write 36, 36
                                        // and 108, while 100 vertices would write 44 at offset 86.
                                        FSDstGlobalHeader.Position = 52;
                                        FSDstGlobalHeader.WriteByte((byte)(IntAtributos.Count));

                                        FSDstGlobalHeader.Position = 68;
                                        FSDstGlobalHeader.WriteByte((byte)(IntAtributos.Count));

                                        FSDstGlobalHeader.Position = 86;
                                        FSDstGlobalHeader.WriteByte((byte)(IntAtributos.Count * 3));

                                        // Records follow the header in the same 48-byte layout as
                                        // the in-place case, but here every field is written.
                                        FSDstGlobalHeader.Position = FSDstGlobalHeader.Length;
                                        for (int z = 0; z < IntAtributos.Count; z++)
                                        {
                                            Byte4 = C.StringFloatToByte(PositionX[IntAtributos[z]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte((PositionZ[IntAtributos[z]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte((PositionY[IntAtributos[z]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte(NormalX[IntAtributos[z]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte(NormalZ[IntAtributos[z]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte((NormalY[IntAtributos[z]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte((Tangent0[IntAtributos[z]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            // Field +28 is written as 0.0 instead of being kept
                                            // from a stored record.
                                            Byte4 = C.StringFloatToByte("0.000000");
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte(Tangent2[IntAtributos[z]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte((Tangent1[IntAtributos[z]] - 1d).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            // Fields +40 and +44 are written as 1.0 and 0.0.
                                            Byte4 = C.StringFloatToByte("1.000000");
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte("0.000000");
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                        }
                                        // A four-byte trailer 0,0,0,23 ends the mesh, so a rebuilt
                                        // mesh takes 88 + 48n + 4 bytes, e.g. 5 vertices give 332.
                                        FSDstGlobalHeader.WriteByte(0);
                                        FSDstGlobalHeader.WriteByte(0);
                                        FSDstGlobalHeader.WriteByte(0);
                                        FSDstGlobalHeader.WriteByte(23);
                                    }
                                    // The using block has closed the stream, so the complete mesh
                                    // is read back here.
                                    byte[] NEWPARTE = File.ReadAllBytes(Path.GetTempPath() + "mesh.tmp");
                                    // Both old sizes are taken before SetIndividual; oldsizemodel
                                    // marks where the old part ended in the file, which the splice
                                    // below needs.
                                    int oldsizemodel = ListaPartes3D[MeshIDX].ModelArray.Length;
                                    int oldsizemesh = PartTemp.Length;
                                    ListaPartes3D[MeshIDX].SetIndividual(NEWPARTE, MeshCount);
                                    // Splice: the bytes before the part, then the part's new
                                    // ModelArray, then the bytes that followed the old part;
                                    // edit.tmp holds the result until it replaces OpenedTempFile.
                                    int StartIndex = GetModelStartIndex(MeshIDX);
                                    using (var FSDst = new FileStream(Path.GetTempPath() + "edit.tmp", FileMode.Create, FileAccess.ReadWrite))
                                    {

                                        byte[] CodigoHex = File.ReadAllBytes(OpenedTempFile);

                                        byte[] AceptarHex = ListaPartes3D[MeshIDX].ModelArray;


                                        for (int y = 0; y < StartIndex; y++)
                                        {
                                            FSDst.WriteByte(CodigoHex[y]);
                                        }
                                        for (int y = 0; y < AceptarHex.Length; y++)
                                        {
                                            FSDst.WriteByte(AceptarHex[y]);
                                        }
                                        // The tail starts at StartIndex + oldsizemodel, the end of
                                        // the part as it was, e.g. a part at 1000 with an old size
                                        // of 500 copies everything from 1500 on.
                                        for (int y = 0; y < (CodigoHex.Length - (StartIndex + oldsizemodel)); y++)
                                        {
                                            FSDst.WriteByte(CodigoHex[StartIndex + oldsizemodel + y]);
                                        }
                                    }
                                    // Replaces the working file with the spliced copy before
                                    // FixSkirtIndex is told of the size change.
                                    File.WriteAllBytes(OpenedTempFile, File.ReadAllBytes(Path.GetTempPath() + "edit.tmp"));
                                    // The size change of this mesh, not of the whole part, is
                                    // passed on; an equal size calls FixSkirtIndex with "Sustraer"
                                    // and 0.
                                    int diferencia = NEWPARTE.Length - oldsizemesh;
                                    if (NEWPARTE.Length > oldsizemesh) {
                                        FixSkirtIndex("Añadir", diferencia);
                                    }
                                    else
                                    {
                                        FixSkirtIndex("Sustraer", diferencia*-1);
                                    }
                                    
                                }
                        }
                        else
                        {
                            // A stored mesh with a counterpart is queued for removal because its
                            // replacement arrives as appended blocks; a mesh with MeshCount beyond
                            // MaxMeshCount is purely added.
                            if (MeshCount < MaxMeshCount) objetosParaBorrar.Add(new int[2] { MeshIDX, MeshCount });
                            // An empty first block, which comes from a mesh with no triangles,
                            // appends nothing.
                            if (Atributos[0].Count >= 1)
                            {
                                // Each block becomes one new mesh placed after the part's existing
                                // meshes, built from the MeshHeader template.
                                for (int y = 0; y < Atributos.Count; y++)
                                {
                                    // CMeshHeader is a copy of MeshHeader. Header text written
                                    // into it applies only to this block.
                                    byte[] CMeshHeader = (byte[])MeshHeader.Clone();
                                    byte[] Byte4 = new byte[4];
                                    // Real hex text is written at offset 20 of this block's header
                                    // copy.
                                    if (OriTxt != "dummy" && OriTxt != "missing")
                                    {
                                        
                                        byte[] ArrHexTxtBytes = C.HexToByte(OriTxt); 
                                        Array.Copy(ArrHexTxtBytes, 0, CMeshHeader, 20, ArrHexTxtBytes.Length);
                                    }
                                    // Same layout as a rebuilt mesh: an 88-byte header, 48-byte
                                    // records and the 0,0,0,23 trailer. Blocks hold at most 36
                                    // vertices, so 108 is the largest value written at offset 86.
                                    using (var FSDstGlobalHeader = new FileStream(Path.GetTempPath() + "mesh.tmp", FileMode.Create, FileAccess.ReadWrite))
                                    {
                                        for (int z = 0; z < 88; z++)
                                        {
                                            FSDstGlobalHeader.WriteByte(CMeshHeader[z]);
                                        }
                                        FSDstGlobalHeader.Position = 52;
                                        FSDstGlobalHeader.WriteByte((byte)(Atributos[y].Count ));

                                        FSDstGlobalHeader.Position = 68;
                                        FSDstGlobalHeader.WriteByte((byte)(Atributos[y].Count));

                                        FSDstGlobalHeader.Position = 86;
                                        FSDstGlobalHeader.WriteByte((byte)(Atributos[y].Count * 3));

                                        FSDstGlobalHeader.Position = FSDstGlobalHeader.Length;
                                        for (int z = 0; z < ((Atributos[y].Count)); z++)
                                        {
                                            Byte4 = C.StringFloatToByte(PositionX[Atributos[y][z]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte((PositionZ[Atributos[y][z]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte((PositionY[Atributos[y][z]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte(NormalX[Atributos[y][z]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte(NormalZ[Atributos[y][z]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte((NormalY[Atributos[y][z]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte((Tangent0[Atributos[y][z]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte("0.000000");
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte(Tangent2[Atributos[y][z]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte((Tangent1[Atributos[y][z]] - 1d).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture));
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte("1.000000");
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                            Byte4 = C.StringFloatToByte("0.000000");
                                            FSDstGlobalHeader.WriteByte(Byte4[0]);
                                            FSDstGlobalHeader.WriteByte(Byte4[1]);
                                            FSDstGlobalHeader.WriteByte(Byte4[2]);
                                            FSDstGlobalHeader.WriteByte(Byte4[3]);
                                        }
                                        FSDstGlobalHeader.WriteByte(0);
                                        FSDstGlobalHeader.WriteByte(0);
                                        FSDstGlobalHeader.WriteByte(0);
                                        FSDstGlobalHeader.WriteByte(23);
                                    }
                                    // The stream has been closed, so the complete block is read
                                    // back for insertion.
                                    byte[] NEWPARTE = File.ReadAllBytes(Path.GetTempPath() + "mesh.tmp");
                                    // The old part size is captured before SetParte so the file
                                    // splice can find where the old part ended.
                                    int oldsizemodel = ListaPartes3D[MeshIDX].ModelArray.Length;
                                    int StartIndex = GetModelStartIndex(MeshIDX);
                                    int FinishIndex = ListaPartes3D[MeshIDX].GetIndvStartOffset((MaxMeshCount - 1) + y);
                                    int FinishLength = ListaPartes3D[MeshIDX].MeshList[(MaxMeshCount - 1) + y].MeshArray.Length;
                                    
                                    // ModelLength sums the MeshArray lengths of the first
                                    // MaxMeshCount + y meshes: the original meshes plus one per
                                    // block appended earlier in this loop.
                                    int ModelLength = 0;
                                    int HeadLenght = 64;
                                    int ModelType = 0;
                                    for (int z = 0; z < (MaxMeshCount + y); z++)
                                    {
                                        ModelLength += ListaPartes3D[MeshIDX].MeshList[z].MeshArray.Length;
                                    }
                                    // Bytes between the 64-byte head and the first mesh: 184 for
                                    // "BT1Model", and 40 for any other typeModel.
                                    switch (typeModel)
                                    {
                                        case "BT1Model":
                                            ModelType = 184;
                                            break;
                                        default:
                                            ModelType = 40;
                                            break;
                                    }
                                    // The new block goes directly after the last counted mesh, and
                                    // anything in ModelArray beyond that point is dropped. E.g.
                                    // the default type with meshes totalling 1000 bytes places the
                                    // block at 64 + 40 + 1000 = 1104, and a 332-byte block makes
                                    // 1436 bytes.
                                    int NewTotalSize = HeadLenght + ModelType + (ModelLength + NEWPARTE.Length);
                                    int PartPosition = HeadLenght + ModelType + ModelLength;
                                    byte[] TotalArchivo = new byte[NewTotalSize];
                                    // Array.Copy throws if ModelArray is shorter than
                                    // PartPosition.
                                    Array.Copy(ListaPartes3D[MeshIDX].ModelArray, TotalArchivo, PartPosition);
                                    Array.Copy(NEWPARTE, 0, TotalArchivo, PartPosition, NEWPARTE.Length);
                                    // Path.Combine with a single argument returns it unchanged;
                                    // the file name is simply appended to the temp path.
                                    File.WriteAllBytes(Path.Combine(Path.GetTempPath() + "Parte3DNueva.bt3"), TotalArchivo);
                                    using (var SRAceptar = new System.IO.FileStream(Path.Combine(Path.GetTempPath() + "Parte3DNueva.bt3"), System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
                                    {
                                        // Pads with zero bytes up to the next multiple of 16. In
                                        // the example, 1436 is padded to 1440.
                                        while ((SRAceptar.Length % 16) != 0)
                                        {
                                            SRAceptar.Position = SRAceptar.Length;
                                            SRAceptar.WriteByte(0);
                                        }

                                        // Adds 16 more zero bytes, so 1440 grows to 1456.
                                        for(int z = 0; z < 16; z++)
                                        {
                                            SRAceptar.Position = SRAceptar.Length;
                                            SRAceptar.WriteByte(0);
                                        }

                                        // The byte 13 from the end is set to 112, which is byte
                                        // 1443 in the example.
                                        SRAceptar.Position = SRAceptar.Length - 13;
                                        SRAceptar.WriteByte(112);
                                    }

                                        TotalArchivo = File.ReadAllBytes(Path.Combine(Path.GetTempPath() + "Parte3DNueva.bt3"));
                                    // Size fields: for every type except "ExtraFace", the total
                                    // length goes at offset 0 and length / 16 - 8 into three bytes
                                    // at 96. For "ExtraFace", only length / 16 - 8 goes into three
                                    // bytes at offset 0. In the example, 1456 / 16 - 8 = 83.
                                    byte[] TotalArchivoSizeHex = C.IntToByteArray(TotalArchivo.Length);

                                    if (typeModel != "ExtraFace")
                                    {
                                        // The whole IntToByteArray result is copied, so its length
                                        // sets how many leading bytes are replaced.
                                        Array.Copy(TotalArchivoSizeHex, 0, TotalArchivo, 0, TotalArchivoSizeHex.Length);

                                        TotalArchivoSizeHex = C.IntToByteArray(TotalArchivo.Length / 16 - 8);

                                        Array.Copy(TotalArchivoSizeHex, 0, TotalArchivo, 96, 3);

                                    }
                                    else
                                    {
                                        TotalArchivoSizeHex = C.IntToByteArray(TotalArchivo.Length / 16 - 8);

                                        Array.Copy(TotalArchivoSizeHex, 0, TotalArchivo, 0, 3); 

                                    }

                                    // Replaces the part with the rebuilt bytes; the splice below
                                    // uses its new ModelArray together with the old size captured
                                    // above.
                                    ListaPartes3D[MeshIDX].SetParte(TotalArchivo);
                                    using (var FSDst = new FileStream(Path.GetTempPath() + "edit.tmp", FileMode.Create, FileAccess.ReadWrite))
                                    {

                                        byte[] CodigoHex = File.ReadAllBytes(OpenedTempFile);

                                        byte[] AceptarHex = ListaPartes3D[MeshIDX].ModelArray;


                                        for (int z = 0; z < StartIndex; z++)
                                        {
                                            FSDst.WriteByte(CodigoHex[z]);
                                        }
                                        for (int z = 0; z < AceptarHex.Length; z++)
                                        {
                                            FSDst.WriteByte(AceptarHex[z]);
                                        }
                                        for (int z = 0; z < (CodigoHex.Length - (StartIndex + oldsizemodel)); z++)
                                        {
                                            FSDst.WriteByte(CodigoHex[StartIndex + oldsizemodel + z]);
                                        }
                                    }
                                    // Replaces the working file with the spliced copy.
                                    File.WriteAllBytes(OpenedTempFile, File.ReadAllBytes(Path.GetTempPath() + "edit.tmp"));

                                    // Here the change in size of the whole part is reported,
                                    // whereas the rebuilt-mesh path reports only the mesh's
                                    // change.
                                    int diferencia = TotalArchivo.Length - oldsizemodel;
                                    if(TotalArchivo.Length > oldsizemodel)
                                    {
                                        FixSkirtIndex("Añadir", diferencia);
                                    }
                                    else
                                    {
                                        FixSkirtIndex("Sustraer", diferencia*-1);
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        // Skirt path: MeshCount selects the skirt's ID record and its three vertex
                        // records, MeshCount * 3 through MeshCount * 3 + 2, in ListaSkirts[0].
                        byte[] SkirtID = ListaSkirts[0].GetSkirtID(MeshCount);

                        // Header text goes into the ID at offset 16 after its fifth byte is
                        // lowered by 4.
                        if (OriTxt != "dummy" && OriTxt != "missing")
                        {
                            byte[] ArrHexTxtBytes = C.HexToByte(OriTxt);
                            // Byte arithmetic wraps in the default unchecked context, so a value
                            // of 2 becomes 254.
                            ArrHexTxtBytes[4] -= 4;
                            Array.Copy(ArrHexTxtBytes, 0, SkirtID, 16, ArrHexTxtBytes.Length);
                        }

                        // IntAtributos holds the first triangle's three vertex numbers. Each
                        // number selects both the XPS vertex and the record offset, so a number of
                        // 3 or more reaches into a record beyond this skirt's three.
                        for (int y = 0; y < IntAtributos.Count; y++)
                        {
                            byte[] MeshTemp = ListaSkirts[0].MeshList[(MeshCount * 3) + IntAtributos[y]].MeshArray;
                            // Same field order as the part records but without the 88-byte header:
                            // position at 0..8, normal at 12..20, and tangent values at 24, 32 and
                            // 36; bytes 28 and from 40 on keep their stored values.
                            Array.Copy(C.StringFloatToByte(PositionX[IntAtributos[y]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)), 0, MeshTemp, 0, 4);
                            Array.Copy(C.StringFloatToByte((PositionZ[IntAtributos[y]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)), 0, MeshTemp, 4, 4);
                            Array.Copy(C.StringFloatToByte((PositionY[IntAtributos[y]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)), 0, MeshTemp, 8, 4);
                            Array.Copy(C.StringFloatToByte(NormalX[IntAtributos[y]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)), 0, MeshTemp, 12, 4);
                            Array.Copy(C.StringFloatToByte(NormalZ[IntAtributos[y]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)), 0, MeshTemp, 16, 4);
                            Array.Copy(C.StringFloatToByte((NormalY[IntAtributos[y]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)), 0, MeshTemp, 20, 4);
                            Array.Copy(C.StringFloatToByte((Tangent0[IntAtributos[y]] * -1).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)), 0, MeshTemp, 24, 4);
                            Array.Copy(C.StringFloatToByte(Tangent2[IntAtributos[y]].ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)), 0, MeshTemp, 32, 4);
                            Array.Copy(C.StringFloatToByte((Tangent1[IntAtributos[y]]- 1d).ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)), 0, MeshTemp, 36, 4);
                            // The in-memory skirt record is updated before the same bytes are
                            // written to the file.
                            ListaSkirts[0].SetMesh(MeshTemp, (MeshCount * 3) + IntAtributos[y]);
                            // Vertex records lie 112 bytes apart from Offset_Vertex, e.g.
                            // MeshCount 2 with vertex 1 gives record 7 at Offset_Vertex + 784.
                            int StartOffset = ListaSkirts[0].Offset_Vertex + ((MeshCount * 3) + IntAtributos[y]) * 112;
                            F.UpdateBytesInFile(OpenedTempFile, MeshTemp, StartOffset);
                        }

                        // The ID is stored back even when OriTxt was a marker, in which case its
                        // bytes are unchanged.
                        ListaSkirts[0].SetSkirtID(SkirtID, MeshCount);

                        // ID records lie 32 bytes apart from Offset_Mesh, so MeshCount 2 writes at
                        // Offset_Mesh + 64.
                        int IDPos = ListaSkirts[0].Offset_Mesh + (MeshCount * 32);
                        F.UpdateBytesInFile(OpenedTempFile, SkirtID, IDPos);
                    }
                }
            }

            // Groups the queued deletions into {part index, List<int> of mesh indices} pairs for
            // CleanMeshes. Only consecutive entries for the same part are merged, e.g.
            // (5,0),(5,1),(7,0) become [5, {0,1}] and [7, {0}].
            if (objetosParaBorrar.Count > 0)
            {
                List<object[]> modelos = new List<object[]>();
                List<int> meshs = new List<int>();
                int modelo = objetosParaBorrar[0][0];
                for (int x = 0; x < objetosParaBorrar.Count; x++)
                {
                    int nuevoModelo = objetosParaBorrar[x][0];
                    // When the part changes, the finished group is saved and a new list is started
                    // with the current mesh; continue skips the else branch.
                    if (nuevoModelo != modelo)
                    {
                        object[] temporal = new object[2];
                        temporal[0] = modelo;
                        temporal[1] = meshs;
                        modelos.Add(temporal);
                        meshs = new List<int>();
                        modelo = nuevoModelo;
                        meshs.Add(objetosParaBorrar[x][1]);
                        continue;
                    }
                    else
                    {
                        meshs.Add(objetosParaBorrar[x][1]);
                    }
                }
                // The last group is never saved inside the loop, so it is added here.
                object[] ultimo = new object[2];
                ultimo[0] = modelo;
                ultimo[1] = meshs;
                modelos.Add(ultimo);
                // modelos holds at least the last group at this point, so CleanMeshes runs
                // whenever any deletion was queued.
                if (modelos.Count > 0)
                {
                    CleanMeshes(modelos);
                }
            }
        }

    }
}
