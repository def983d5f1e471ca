using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Packing_Tool.Tests
{
    /// <summary>
    /// The model page's skirt, part, mesh, import and export jobs, mostly on a BT3 model: a 128-byte
    /// "pmdl" header, parts of 0xE0 bytes with no meshes (or a 0x68-byte head and one mesh), and a
    /// skirt of one entry (three vertex records and an id record) after them when the header's
    /// skirt flag is set.
    /// </summary>
    public class ModelPageTests
    {
        const int Header = 128, PartSize = 0xE0;

        /// <summary>
        /// A part; with verts above 0 it ends in one mesh at meshAt: an 88-byte head (5 rows), that
        /// many 48-byte vertex records and a 4-byte tail.
        /// </summary>
        static byte[] Part(int id, int verts = 0, int meshAt = 0x68)
        {
            byte[] p = new byte[verts == 0 ? PartSize : meshAt + 92 + 48 * verts];
            BitConverter.GetBytes(p.Length).CopyTo(p, 0);
            p[8] = (byte)verts; p[10] = (byte)id;
            if (verts > 0)
            {
                p[meshAt + 1] = 0x80; p[meshAt + 2] = 5;
                p[meshAt + 68] = (byte)verts; p[meshAt + 86] = (byte)(3 * verts);
            }
            return p;
        }

        static byte[] Skirt()
        {
            byte[] s = new byte[16 + 3 * 112 + 32];
            s[0] = 3; s[4] = 1;
            return s;
        }

        /// <summary>The 64 bytes the skirt jobs append at the end.</summary>
        static byte[] Trailer()
        {
            byte[] t = new byte[64];
            t[0x13] = 0x60; t[0x23] = 0x70;
            return t;
        }

        static byte[] Mdl(bool skirt, params int[] ids) => Mdl(skirt, ids.Select(id => Part(id)).ToArray());

        static byte[] Mdl(bool skirt, params byte[][] parts)
        {
            byte[] mdl = new byte[Header].Concat(parts.SelectMany(p => p)).Concat(skirt ? Skirt() : new byte[0]).ToArray();
            Encoding.ASCII.GetBytes("pmdl").CopyTo(mdl, 0);
            mdl[8] = (byte)parts.Length;
            BitConverter.GetBytes(Header).CopyTo(mdl, 108);
            if (skirt)
            {
                int at = Header + parts.Sum(p => p.Length);
                mdl[12] = 2;                                            // PMDL_Byte0C_2: has a skirt
                BitConverter.GetBytes(at).CopyTo(mdl, 0x70);
                BitConverter.GetBytes(at + 0x10).CopyTo(mdl, at + 8);           // vertex records
                BitConverter.GetBytes(at + 0x10 + 3 * 112).CopyTo(mdl, at + 12);  // id records
            }
            return mdl;
        }

        static (MainCode, string) Open(byte[] mdl) => Harness.OpenNew(_ => mdl, "002_model.mdl");

        static int Skirts(MainCode m) => Harness.OnUI(() => Harness.Get<ListBox>(m, "ListaFalda").Items.Count);
        static byte[] Temp(MainCode m) => File.ReadAllBytes(Harness.Get<string>(m, "OpenedTempFile"));

        static void SelectPart(MainCode m) => Harness.OnUI(() =>
        {
            TreeView tree = Harness.Get<TreeView>(m, "ListaIDs");
            tree.SelectedNode = tree.Nodes[0];
        });

        static void PutFloats(byte[] f, int at, params float[] v)
        {
            for (int i = 0; i < v.Length; i++) BitConverter.GetBytes(v[i]).CopyTo(f, at + 4 * i);
        }

        /// <summary>The folder under Documents that an export writes for the model at path; gone afterwards.</summary>
        static void InDocuments(string kind, string path, Action<string, string> run)
        {
            string name = Path.GetFileName(Path.GetDirectoryName(path));
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), kind, name);
            try { run(folder, name); }
            finally { if (Directory.Exists(folder)) Directory.Delete(folder, true); }
        }

        [Fact]
        public void AddSkirt_SetsTheSkirtFlagSoItIsListed()
        {
            // A model whose skirt was deleted keeps the trailer, which then follows the new skirt.
            foreach (byte[] after in new[] { new byte[0], Trailer() })
            {
                var (m, _) = Open(Mdl(false, 0).Concat(after).ToArray());
                string skirt = Path.Combine(Harness.TempDir(), "SKIRT.mdl");
                File.WriteAllBytes(skirt, Skirt());
                Harness.AnswerNextDialog(skirt);
                Harness.Call(m, "AñadirFalda", null, null);
                Assert.Equal(1, Skirts(m));
                Assert.Equal(Mdl(true, 0).Concat(Trailer()), Temp(m));
            }
        }

        [Fact]
        public void DeleteSkirt_ClearsTheSkirtFlagSoTheModelReloads()
        {
            var (m, _) = Open(Mdl(true, 0));
            Assert.Equal(1, Skirts(m));
            Harness.OnUI(() => Harness.Get<ListBox>(m, "ListaFalda").SelectedIndex = 0);
            Harness.Call(m, "EliminarFalda", null, null);
            Assert.Equal(0, Skirts(m));
            Assert.Equal(1, Harness.OnUI(() => Harness.Get<TreeView>(m, "ListaIDs").Nodes.Count));
            Assert.Equal(Mdl(false, 0).Concat(Trailer()), Temp(m));
        }

        [Fact]
        public void AddPartsFromAFolder_JoinsThemInNameOrderAndMovesTheSkirt()
        {
            var (m, _) = Open(Mdl(true, 0));
            string dir = Harness.TempDir();
            int[] ids = { 8, 9, 10, 11, 12, 13 };
            foreach (int id in ids) File.WriteAllBytes(Path.Combine(dir, id.ToString("000") + "_part.mdl"), Part(id));
            SelectPart(m);
            Harness.AnswerNextDialog(dir);
            Harness.Call(m, "AñadirTodasLasPartes", null, null);
            Assert.Equal("Parts Imported Successfully", Harness.Messages.Last());
            Assert.Equal(1 + ids.Length, Harness.OnUI(() => Harness.Get<TreeView>(m, "ListaIDs").Nodes.Count));
            Assert.Equal(1, Skirts(m));
            Assert.Equal(Mdl(true, new[] { 0 }.Concat(ids).ToArray()), Temp(m));
        }

        [Fact]
        public void ExportWeightsOfTheSelectedPart_WritesTheDswUnderDocuments()
        {
            var (m, path) = Open(Mdl(false, 0));
            InDocuments("OBJ Models", path, (folder, _) =>
            {
                SelectPart(m);
                Harness.Call(m, "WeightSingleExport", null, null);
                string dsw = Directory.GetFiles(folder, "0_*.dsw").Single();
                Assert.Equal(new[] { "DoraYuki Skin Weight Format 3.00", "Group" }, File.ReadAllLines(dsw));
            });
        }

        [Fact]
        public void ExportSkeletonAsDae_WritesAColladaFileWithTheJoint()
        {
            var (m, path) = Open(Mdl(false, 0));
            InDocuments("DAE Models", path, (folder, name) =>
            {
                Harness.Call(m, "GenerateDAE", null, null);
                Assert.Equal("Exported Successfully", Harness.Messages.Last());
                XNamespace ns = "http://www.collada.org/2005/11/COLLADASchema";
                XElement joint = XDocument.Load(Path.Combine(folder, name + ".dae")).Descendants(ns + "node").Single();
                Assert.Equal(Harness.OnUI(() => Harness.Get<TreeView>(m, "ListaIDs").Nodes[0].Name), joint.Attribute("name").Value);
            });
        }

        [Fact]
        public void DeleteFirstPartWithUnionAboveOne_DeletesIt()
        {
            // Part 1's Union 1 hangs its node under part 0's, the one top node (under Mono the
            // reload's tree clear would select a second top node and reach an emptied part list).
            byte[] first = Part(0), second = Part(1);
            first[4] = 2; second[4] = 1;                                // Union
            var (m, _) = Open(Mdl(false, first, second));
            SelectPart(m);
            Harness.Call(m, "EliminarParte", null, null);
            Assert.Equal("3D Model Part Deleted", Harness.Messages.Last());
            Assert.Equal(Mdl(false, second), Temp(m));
        }

        [Fact]
        public void ImportWholeObj_SkipsUnmatchedBoneAndRejectedPartAndNegatesSharedUVsOnce()
        {
            // An unmatched bone (vertices 1-3), part 0 with 3 vertices for its 2 (rejected, 4-6),
            // part 1 (7-8) and the skirt (9-11); each of the last two shares one UV line. The OBJ
            // holds them as groups, then as objects (one per mesh or skirt triangle).
            byte[] mdl = Mdl(true, Part(0, 2), Part(1, 2)), want = (byte[])mdl.Clone();
            int mesh = Header + Part(0, 2).Length + 0x68 + 88, skirt = Header + 2 * Part(0, 2).Length + 0x10;
            // Y, Z and V are stored negated.
            PutFloats(want, mesh, 1.5f, -2.5f, -3.5f); PutFloats(want, mesh + 32, 0.25f, -0.5f);
            PutFloats(want, mesh + 48, 4.5f, -5.5f, -6.5f); PutFloats(want, mesh + 48 + 32, 0.25f, -0.5f);
            for (int k = 0; k < 3; k++)
            {
                PutFloats(want, skirt + 112 * k, 1 + 3 * k, -2 - 3 * k, -3 - 3 * k);
                PutFloats(want, skirt + 112 * k + 32, 0.75f, -0.125f);
            }
            foreach (var (names, onMesh) in new[] { (new[] { "g 000. part_000", "g 001. part_001", "g SKIRT" }, ""),
                                                    (new[] { "o 000. part_000_1", "o 001. part_001_1", "o SKIRT_1" }, "\nOn the Mesh: 0") })
            {
                var (m, _) = Open(mdl);
                string obj = Path.Combine(Harness.TempDir(), "model.obj");
                File.WriteAllLines(obj, new[] {
                    "vt 0.25 0.5", "vt 0.75 0.125", "vn 0.0 0.0 1.0",
                    "g 099. BONE_x", "v 1.0 1.0 1.0", "v 2.0 2.0 2.0", "v 3.0 3.0 3.0",
                    names[0], "v 0.0 0.0 0.0", "v 0.0 0.0 0.0", "v 0.0 0.0 0.0", "f 4/1/1 5/1/1 6/1/1",
                    names[1], "v 1.5 2.5 3.5", "v 4.5 5.5 6.5", "f 7/1/1 8/1/1 8/1/1",
                    names[2], "v 1.0 2.0 3.0", "v 4.0 5.0 6.0", "v 7.0 8.0 9.0", "f 9/2/1 10/2/1 11/2/1" });
                SelectPart(m);
                Harness.AnswerNextDialog(obj);
                Harness.Call(m, "ImportCompleteObj", null, null);
                // The first box is the open's.
                Assert.Equal(new[] { "This Model Part: part_000" + onMesh + "\ndoesn't have the same amount of Vertex Data", "Vertex Data Imported Successfully" }, Harness.Messages.Skip(1));
                Assert.Equal(want, Temp(m));
            }
        }

        [Fact]
        public void DeleteAllMeshesOfAPckPart_KeepsItsBytes0C()
        {
            // A PCK model: byte 0 is 16, the part offset; the int at 4 points past the part to a
            // 48-byte table entry. PCK meshes start at 0xF8.
            byte[] part = Part(0, 2, 0xF8);
            part[0x0C] = 0x34; part[0x0D] = 0x12;
            int table = 16 + part.Length;
            byte[] pck = new byte[16].Concat(part).Concat(new byte[48]).ToArray();
            pck[0] = 16; BitConverter.GetBytes(table).CopyTo(pck, 4);
            var (m, _) = Open(pck);
            SelectPart(m);
            Harness.OnUI(() => Harness.Get<CheckedListBox>(m, "ListaIndividuales").SetItemChecked(0, true));
            Harness.Call(m, "DeleteMesh_Click", null, null);
            // The part keeps its 64-byte basic header, with its new length.
            byte[] want = pck.Take(16 + 64).Concat(pck.Skip(table)).ToArray();
            BitConverter.GetBytes(64).CopyTo(want, 16);
            Assert.Equal(want, Temp(m));
        }
    }
}
