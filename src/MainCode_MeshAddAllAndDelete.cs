/*
 * Adds meshes to the selected part and removes meshes from it. AddMshAll_Click concatenates every
 * .msh file in a chosen folder and appends the block after the part's existing meshes. It then
 * pads the part, rewrites its size fields and splices it into the working temp file in place of
 * the old part. Finally it passes the growth to FixSkirtIndex and calls pmdlFile. DeleteMesh_Click
 * only gathers the checked mesh indices and hands them to EliminarIndividual.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Packing_Tool
{
	public partial class MainCode : Form
	{
		private void AddMshAll_Click(object sender, EventArgs e)
		{
			String path = this.F.OpenFolder("Select the Folder with all the Meshes");
			// An empty path from OpenFolder leaves the file untouched.
			if (path != "")
			{
				int fileCounter = 0;
				// The first pass only sums file sizes to size the buffer. The second pass copies
				// the bytes in the order EnumerateFiles returns them, which the file system
				// decides.
				foreach (String file in Directory.EnumerateFiles(path, "*.msh"))
				{
					fileCounter+=File.ReadAllBytes(file).Length;
				}

				byte[] archPack = new byte[fileCounter]; 
				int lct = 0;
				foreach (String file in Directory.EnumerateFiles(path, "*.msh"))
				{
					byte[] tmpFile = File.ReadAllBytes(file);
					for (int i = 0; i < tmpFile.Length; i++)
					{
						archPack[lct] = tmpFile[i];
						lct++;
					}
				}
				
				//Header de modelo básico
				int BasicHeaderSize = 64;

				int TypeHeaderSize = 0;
				int NewPartSize = 0;
				int CopiedSize = 0;
				int NewMeshSize = 0;
				int MeshesSize = 0;
				int ReadIndex = 0;
				int WriteIndex = 0;

				int indexInicial = GetModelStartIndex(SelectedModel);

				byte[] archOriginalA = File.ReadAllBytes(this.OpenedTempFile);
				byte[] parteArchivoOriginalA = this.ListaPartes3D[SelectedModel].ModelArray;

				for (int i = 0; i < this.ListaIndividuales.Items.Count; i++)
				{
					MeshesSize += this.ListaPartes3D[SelectedModel].MeshList[i].MeshArray.Length;
				}

				NewMeshSize = archPack.Length;

				// Header size before the meshes is 64 + 184 = 248 for BT1Model, 0 + 8 = 8 for
				// ExtraFace and 64 + 40 = 104 for every other type.
				switch (typeModel)
				{
					case "BT1Model":
						TypeHeaderSize = 184;
						break;

					case "ExtraFace":
						BasicHeaderSize = 0;
						TypeHeaderSize = 8;
						break;

					default:
						TypeHeaderSize = 40;
						break;
				}

				// With the default header, 200 bytes of existing meshes and a 300-byte pack, the
				// new part is 604 bytes, and its first 304 bytes are copied from the old part.
				NewPartSize = BasicHeaderSize + TypeHeaderSize + (MeshesSize + NewMeshSize);
				
				CopiedSize = BasicHeaderSize + TypeHeaderSize + MeshesSize;
				// A part with no meshes keeps only its 64-byte basic header, and its type header
				// area stays zero.
				if (this.ListaIndividuales.Items.Count <= 0) { CopiedSize = BasicHeaderSize; }

				byte[] parteArchivoOriginalB = new byte[NewPartSize];

				//Sustracción de header de último modelo
				for (int i = 0; i < CopiedSize; i++)
				{
					parteArchivoOriginalB[WriteIndex] = parteArchivoOriginalA[ReadIndex + i];
					WriteIndex++;
				}

				//Si el primer modelo no tiene mesh
				if (this.ListaIndividuales.Items.Count <= 0)
				{
					// For the empty part, byte 99 is forced to 0x60, and WriteIndex jumps over the
					// zeroed type header so the pack starts right after it.
					parteArchivoOriginalB[99] = 0x60;
					WriteIndex += TypeHeaderSize;
				}

				//Introducción de nuevos datos que reemplazan al original
				for (int i = 0; i < archPack.Length; i++)
				{
					parteArchivoOriginalB[WriteIndex] = archPack[i];
					WriteIndex++;
				}

				//He de aceptar que ahora es más fácil introducir los datos a través de un nuevo archivo temporal
				File.WriteAllBytes(Path.Combine(new String[] { Path.GetTempPath() + "Parte3DNueva.bt3" }), parteArchivoOriginalB);

				// Pads with zeros to a multiple of 16, adds 16 more zeros and puts 0x70 13 bytes
				// from the end. A 604-byte part grows to 608, then to 624, with 0x70 at index 611.
				using (FileStream str = new FileStream(Path.Combine(new String[] { Path.GetTempPath() + "Parte3DNueva.bt3" }), FileMode.Open, FileAccess.ReadWrite))
				{
					while (str.Length % 16 != 0) { str.Position = str.Length; str.WriteByte(0x00); }
					//for c/u de los 16 bytes que se tienen que añadir en el final del archivo
					for (int i = 0; i < 16; i++)
					{
						str.Position = str.Length;
						str.WriteByte(0x00);
					}
					str.Position = str.Length - 13;
					str.WriteByte(0x70);
				}

				parteArchivoOriginalB = File.ReadAllBytes(Path.Combine(new String[] { Path.GetTempPath() + "Parte3DNueva.bt3" }));
				// The four bytes from HexToByte are stored in reverse order. The default case puts
				// the full length at bytes 0-3 and length / 16 - 8 at bytes 96-98, so 624 gives 31
				// there. ExtraFace writes only length / 16 - 8, into bytes 0-2.
				byte[] tmpHex = C.HexToByte(C.IntToHex8(parteArchivoOriginalB.Length));
				switch (typeModel)
				{
					case "ExtraFace":
						tmpHex = C.HexToByte(C.IntToHex8(parteArchivoOriginalB.Length / 16 - 8));
						parteArchivoOriginalB[0] = tmpHex[3];
						parteArchivoOriginalB[1] = tmpHex[2];
						parteArchivoOriginalB[2] = tmpHex[1];
						break;

					default:
						parteArchivoOriginalB[0] = tmpHex[3];
						parteArchivoOriginalB[1] = tmpHex[2];
						parteArchivoOriginalB[2] = tmpHex[1];
						parteArchivoOriginalB[3] = tmpHex[0];
						tmpHex = C.HexToByte(C.IntToHex8(parteArchivoOriginalB.Length / 16 - 8));
						parteArchivoOriginalB[96] = tmpHex[3];
						parteArchivoOriginalB[97] = tmpHex[2];
						parteArchivoOriginalB[98] = tmpHex[1];
						break;
				}

				this.ListaPartes3D[SelectedModel].SetParte(parteArchivoOriginalB);

				// The new file is the prefix up to the part start, then the rebuilt part, then
				// everything that followed the old part, so its length differs from the old file
				// by Growth.
				int Growth = parteArchivoOriginalB.Length - parteArchivoOriginalA.Length;

				byte[] NewFile = new byte[archOriginalA.Length + Growth];
				int j = 0;
				for (int i = 0; i < indexInicial; i++)
				{
					NewFile[i] = archOriginalA[i];
					j++;
				}
				//Introducción de nuevos datos que reemplazan al original
				for (int i = 0; i < parteArchivoOriginalB.Length; i++)
				{
					NewFile[indexInicial + i] = parteArchivoOriginalB[i];
					j++;
				}
				int RestStart = indexInicial + parteArchivoOriginalA.Length;
				for (int i = 0; i < archOriginalA.Length - RestStart; i++)
				{
					NewFile[j + i] = archOriginalA[RestStart + i];
				}

				File.WriteAllBytes(this.OpenedTempFile, NewFile);
				// FixSkirtIndex gets the growth in bytes in Añadir mode, and then pmdlFile runs
				// with the current model type.
				FixSkirtIndex("Añadir", (NewFile.Length - archOriginalA.Length));
				this.pmdlFile(this.typeModel);
			}
		}

		private void DeleteMesh_Click(object sender, EventArgs e)
		{
			if (this.ListaIndividuales.CheckedItems.Count > 0)
			{
				System.Collections.Generic.List<int> DeleteThis = new System.Collections.Generic.List<int>();
				for (int i = 0; i < this.ListaIndividuales.CheckedItems.Count; i++)
				{
					// Checked indices are copied into a list, and EliminarIndividual sorts them
					// itself.
					DeleteThis.Add(this.ListaIndividuales.CheckedIndices[i]);
				}
				this.EliminarIndividual(SelectedModel, DeleteThis);
			}
		}
	}

}
