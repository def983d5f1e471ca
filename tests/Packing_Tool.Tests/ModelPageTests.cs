/*
 * Builds BT3 models in memory from Part, Skirt and Mdl and opens each with Harness.OpenNew. The
 * tests then call the skirt, part and export handlers by name, with null sender and args and with
 * any file dialog answered beforehand through AnswerNextDialog. Results are read back from the
 * working copy named by OpenedTempFile, from the ListaFalda and ListaIDs lists, and from the
 * export folders under Documents that InDocuments removes afterwards.
 */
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
    /// The model page's skirt, part and export jobs on a BT3 model: a 128-byte "pmdl" header,
    /// parts of 0xE0 bytes with no meshes, and a skirt of one entry (three vertex records and an
    /// id record) after them when the header's skirt flag is set.
    /// </summary>
    public class ModelPageTests
    {
        /// <summary>
        /// Header is both where the first part starts and the offset stored at 108.
        /// </summary>
        const int Header = 128, PartSize = 0xE0;

        /// <summary>
        /// A part holds its own size at 0 and its id in byte 10.
        /// </summary>
        static byte[] Part(int id)
        {
            byte[] p = new byte[PartSize];
            BitConverter.GetBytes(PartSize).CopyTo(p, 0);
            p[10] = (byte)id;
            return p;
        }

        static byte[] Skirt()
        {
            // 16-byte head, three 112-byte vertex records and one 32-byte id record: 384 bytes.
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

        static byte[] Mdl(bool skirt, params int[] ids)
        {
            // With one part and a skirt: 128 + 224 + 384 = 736 bytes.
            byte[] mdl = new byte[Header].Concat(ids.SelectMany(Part)).Concat(skirt ? Skirt() : new byte[0]).ToArray();
            Encoding.ASCII.GetBytes("pmdl").CopyTo(mdl, 0);
            mdl[8] = (byte)ids.Length;
            BitConverter.GetBytes(Header).CopyTo(mdl, 108);
            if (skirt)
            {
                // Offsets are absolute; with one part the skirt starts at 352, its vertex records
                // at 368 and its id record at 704, and 0x70 in the header points at 352.
                int at = Header + PartSize * ids.Length;
                mdl[12] = 2;                                            // PMDL_Byte0C_2: has a skirt
                BitConverter.GetBytes(at).CopyTo(mdl, 0x70);
                BitConverter.GetBytes(at + 0x10).CopyTo(mdl, at + 8);           // vertex records
                BitConverter.GetBytes(at + 0x10 + 3 * 112).CopyTo(mdl, at + 12);  // id records
            }
            return mdl;
        }

        /// <summary>
        /// Every model is opened under the same file name, in a fresh folder.
        /// </summary>
        static (MainCode, string) Open(byte[] mdl) => Harness.OpenNew(_ => mdl, "002_model.mdl");

        static int Skirts(MainCode m) => Harness.OnUI(() => Harness.Get<ListBox>(m, "ListaFalda").Items.Count);
        /// <summary>
        /// Reads the working copy outside the UI thread; the handlers have finished writing it by
        /// then.
        /// </summary>
        static byte[] Temp(MainCode m) => File.ReadAllBytes(Harness.Get<string>(m, "OpenedTempFile"));

        /// <summary>
        /// The part and weight jobs act on the selected node, so the first part is selected first.
        /// </summary>
        static void SelectPart(MainCode m) => Harness.OnUI(() =>
        {
            TreeView tree = Harness.Get<TreeView>(m, "ListaIDs");
            tree.SelectedNode = tree.Nodes[0];
        });

        /// <summary>The folder under Documents that an export writes for the model at path; gone afterwards.</summary>
        static void InDocuments(string kind, string path, Action<string, string> run)
        {
            // Exports go to Documents/kind/<name of the model's folder>; for
            // .../tmpX/002_model.mdl the name is "tmpX".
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
                // The list shows the skirt only because the flag in byte 12 was set.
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
            // The part is still listed after the reload.
            Assert.Equal(1, Harness.OnUI(() => Harness.Get<TreeView>(m, "ListaIDs").Nodes.Count));
            Assert.Equal(Mdl(false, 0).Concat(Trailer()), Temp(m));
        }

        [Fact]
        public void AddPartsFromAFolder_JoinsThemInNameOrderAndMovesTheSkirt()
        {
            var (m, _) = Open(Mdl(true, 0));
            string dir = Harness.TempDir();
            int[] ids = { 8, 9, 10, 11, 12, 13 };
            // Parts are named 008_part.mdl to 013_part.mdl, so name order is id order.
            foreach (int id in ids) File.WriteAllBytes(Path.Combine(dir, id.ToString("000") + "_part.mdl"), Part(id));
            SelectPart(m);
            Harness.AnswerNextDialog(dir);
            Harness.Call(m, "AñadirTodasLasPartes", null, null);
            Assert.Equal("Parts Imported Successfully", Harness.Messages.Last());
            Assert.Equal(1 + ids.Length, Harness.OnUI(() => Harness.Get<TreeView>(m, "ListaIDs").Nodes.Count));
            Assert.Equal(1, Skirts(m));
            // Equal to a model built with ids 0, 8..13: the skirt now starts at 128 + 7 * 224 =
            // 1696, and its offsets are rewritten to match.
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
                // Exactly one weight file, whose name starts with "0_"; with no meshes it holds
                // only the header line and "Group".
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
                // A model with one part and no bones under it gives exactly one joint node, named
                // after the part's tree node.
                XElement joint = XDocument.Load(Path.Combine(folder, name + ".dae")).Descendants(ns + "node").Single();
                Assert.Equal(Harness.OnUI(() => Harness.Get<TreeView>(m, "ListaIDs").Nodes[0].Name), joint.Attribute("name").Value);
            });
        }
    }
}
