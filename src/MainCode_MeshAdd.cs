using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Packing_Tool
{
	public partial class MainCode : Form
	{
		/// <summary>
		/// Appends one .msh block to the end of the selected part, resizes and re-pads the part,
		/// and splices it back into the temp file.
		/// </summary>
		private void AñadirIndividual(object sender, EventArgs e)
		{
			OpenFileDialog opnDlg = new OpenFileDialog();
			opnDlg.Title = "Select the New Mesh Data";
			opnDlg.Filter = "Mesh Data (*.msh)|*.msh";

			if (opnDlg.ShowDialog() == DialogResult.OK)
			{
				//Header de modelo básico
				int BasicHeaderSize = 64;

				int TypeHeaderSize = 0;
				int NewPartSize = 0;
				int NewMeshSize = 0;
				int CopiedSize = 0;
				int MeshesSize = 0;
				int WriteIndex = 0;

				int indexInicial = GetModelStartIndex(SelectedModel);

				byte[] meshSelected = File.ReadAllBytes(opnDlg.FileName);
				byte[] archivoOriginal = File.ReadAllBytes(this.OpenedTempFile);
				byte[] parteArchivoOriginalA = this.ListaPartes3D[SelectedModel].ModelArray;

				for (int i = 0; i < this.ListaIndividuales.Items.Count; i++)
				{
					MeshesSize += this.ListaPartes3D[SelectedModel].MeshList[i].MeshArray.Length;
				}

				NewMeshSize = meshSelected.Length;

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

				// New part size is the basic header, the type header, the existing meshes and the
				// new mesh. For example, a default part with 1000 bytes of meshes plus a 200-byte
				// mesh gives 64+40+1200 = 1304.
				NewPartSize = BasicHeaderSize + TypeHeaderSize + (MeshesSize + NewMeshSize);

				CopiedSize = BasicHeaderSize + TypeHeaderSize + MeshesSize;
				// With no meshes, only the 64-byte basic header is copied and the type header is
				// left as zeros.
				if (this.ListaIndividuales.Items.Count <= 0) { CopiedSize = BasicHeaderSize; }

				byte[] parteArchivoOriginalB = new byte[NewPartSize];

				//Sustracción de header de último modelo
				for (int i = 0; i < CopiedSize; i++)
				{
					parteArchivoOriginalB[WriteIndex] = parteArchivoOriginalA[i];
					WriteIndex++;
				}

				//Si el primer modelo no tiene mesh
				if (this.ListaIndividuales.Items.Count <= 0)
				{
					// A part that had no meshes gets this byte set and the type header skipped, so the
					// new mesh lands after the blank type header.
					parteArchivoOriginalB[99] = 0x60;
					WriteIndex += TypeHeaderSize;
				}

				//Introducción de nuevos datos que reemplazan al original
				for (int i = 0; i < meshSelected.Length; i++)
				{
					parteArchivoOriginalB[WriteIndex] = meshSelected[i];
					WriteIndex++;
				}

				//He de aceptar que ahora es más fácil introducir los datos a través de un nuevo archivo temporal
				File.WriteAllBytes(Path.Combine(new String[] { Path.GetTempPath() + "Parte3DNueva.bt3" }), parteArchivoOriginalB);

				using (FileStream str = new FileStream(Path.Combine(new String[] { Path.GetTempPath() + "Parte3DNueva.bt3" }), FileMode.Open, FileAccess.ReadWrite))
				{
					// Pads to a 16-byte boundary, adds 16 more zero bytes, then puts 0x70 13 bytes
					// before the end.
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
				byte[] tmpHex = C.HexToByte(C.IntToHex8(parteArchivoOriginalB.Length));
				switch (typeModel)
				{
					case "ExtraFace":
						// ExtraFace stores only a 3-byte field in 16-byte units. It counts 96
						// extra bytes, which the delete and bulk-add paths do not.
						tmpHex = C.HexToByte(C.IntToHex8((parteArchivoOriginalB.Length + 96) / 16 - 8));
						parteArchivoOriginalB[0] = tmpHex[3];
						parteArchivoOriginalB[1] = tmpHex[2];
						parteArchivoOriginalB[2] = tmpHex[1];
						break;

					default:
						// Stores the total part length little-endian in bytes 0 to 3.
						parteArchivoOriginalB[0] = tmpHex[3];
						parteArchivoOriginalB[1] = tmpHex[2];
						parteArchivoOriginalB[2] = tmpHex[1];
						parteArchivoOriginalB[3] = tmpHex[0];
						// Bytes 96 to 98 hold the length in 16-byte units minus 8. For example, a
						// 1328-byte part gives 1328/16-8 = 75.
						tmpHex = C.HexToByte(C.IntToHex8(parteArchivoOriginalB.Length / 16 - 8));
						parteArchivoOriginalB[96] = tmpHex[3];
						parteArchivoOriginalB[97] = tmpHex[2];
						parteArchivoOriginalB[98] = tmpHex[1];
						break;
				}

				this.ListaPartes3D[SelectedModel].SetParte(parteArchivoOriginalB);

				// Growth is how much the part grew. The rest of the file shifts by this amount, and
				// FixSkirtIndex is told the same delta.
				int Growth = parteArchivoOriginalB.Length - parteArchivoOriginalA.Length;

				byte[] NewFile = new byte[archivoOriginal.Length + Growth];
				int j = 0;
				for (int i = 0; i < indexInicial; i++)
				{
					NewFile[i] = archivoOriginal[i];
					j++;
				}
				//Introducción de nuevos datos que reemplazan al original
				for (int i = 0; i < parteArchivoOriginalB.Length; i++)
				{
					NewFile[indexInicial + i] = parteArchivoOriginalB[i];
					j++;
				}
				int RestStart = indexInicial + parteArchivoOriginalA.Length;
				for (int i = 0; i < archivoOriginal.Length - RestStart; i++)
				{
					NewFile[j + i] = archivoOriginal[RestStart + i];
				}

				File.WriteAllBytes(this.OpenedTempFile, NewFile);
				// Runs after the file is written so later offsets are fixed against the new
				// layout.
				FixSkirtIndex("Añadir", (NewFile.Length - archivoOriginal.Length));
				this.pmdlFile(this.typeModel);
			}
		}
	}
}
