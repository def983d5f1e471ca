/*
 * Removes a set of meshes from one part and writes the shrunk part back into the working temp
 * file. If every mesh goes, a non-ExtraFace part is cut down to its 64-byte basic header, while an
 * ExtraFace part is refused with a message. Otherwise the kept headers and meshes are copied
 * around the deleted ones, padded, given new size fields and spliced in. Both shrinking paths pass
 * the byte loss to FixSkirtIndex and then call SeleccionarID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Packing_Tool
{
	public partial class MainCode : Form
	{
		private void EliminarIndividual(int _modelPart, List<int> _DeleteMeshes)
		{
			// Ascending order is needed because the copy loop walks forward through the part using
			// before.
			_DeleteMeshes.Sort();
			// xx2 is the basic header size, and int2 starts as the type header size; int2 later
			// also takes in all mesh bytes.
			int xx2 = 64;

			int filesToDelete = 0;
			int before = 0;

			int int2 = 0;
			int int6 = 0;
			int int8 = 0;

			int indexInicial = GetModelStartIndex(_modelPart);
			string appDataTmp = Path.Combine(Path.GetTempPath(), "Parte3DNueva.bt3");

			byte[] archOriginalA = File.ReadAllBytes(this.OpenedTempFile);
			byte[] archivoOriginalB;
			byte[] parteArchivoOriginalA = this.ListaPartes3D[_modelPart].ModelArray;

			//Header de modelo básico
			switch (typeModel)
			{
				case "BT1Model":
					int2 = 184;
					break;

				case "ExtraFace":
					xx2 = 0;
					int2 = 8;
					break;

				default:
					int2 = 40;
					break;
			}

			if (this.ListaPartes3D[_modelPart].MeshList.Count == _DeleteMeshes.Count && typeModel != "ExtraFace")
			{
				// Only the first 64 bytes survive, and bytes 0-3 get the new length, 64, in the
				// reversed byte order of HexToByte.
				archivoOriginalB = new byte[xx2];
				for (int i = 0; i < 64; i++)
				{
					archivoOriginalB[int6] = parteArchivoOriginalA[before + i];
					int6++;
				}
				byte[] tmpByte = C.HexToByte(C.IntToHex8(archivoOriginalB.Length));
				archivoOriginalB[0] = tmpByte[3];
				archivoOriginalB[1] = tmpByte[2];
				archivoOriginalB[2] = tmpByte[1];
				archivoOriginalB[3] = tmpByte[0];
				this.ListaPartes3D[_modelPart].SetParte(archivoOriginalB);

				int tmpBytes = (parteArchivoOriginalA.Length) - archivoOriginalB.Length;
				byte[] archivoOriginalC = new byte[archOriginalA.Length - tmpBytes];
				Array.Copy(archOriginalA, 0, archivoOriginalC, 0, indexInicial);
				Array.Copy(archivoOriginalB, 0, archivoOriginalC, indexInicial, archivoOriginalB.Length);
				int tmpDat2 = indexInicial + parteArchivoOriginalA.Length;
				// The tail starts where the old part ended and is moved up to follow the 64-byte
				// part.
				Array.Copy(archOriginalA, tmpDat2, archivoOriginalC, indexInicial + archivoOriginalB.Length, archOriginalA.Length - tmpDat2);
				File.WriteAllBytes(this.OpenedTempFile, archivoOriginalC);
				FixSkirtIndex("Sustraer", (archOriginalA.Length - archivoOriginalC.Length));
			}
			else if (this.ListaPartes3D[_modelPart].MeshList.Count == _DeleteMeshes.Count && typeModel == "ExtraFace")
			{
				// Returns with no change and without calling SeleccionarID.
				System.Windows.Forms.MessageBox.Show("Are you trying to erase all meshes\nin a character face?\nAre you INSANE?\nJust erase the file...", "Stupid Choice?");
				return;
			}
			//bytes required for file
			else
			{
				//Counts total size of Meshes
				for (int i = 0; i < this.ListaPartes3D[_modelPart].MeshList.Count; i++)
				{
					int2 += this.ListaPartes3D[_modelPart].MeshList[i].MeshArray.Length;
				}
				//Counts size of Meshes to be deleted
				for (int i = 0; i < _DeleteMeshes.Count; i++)
				{
					filesToDelete += this.ListaPartes3D[_modelPart].MeshList[(_DeleteMeshes[i])].MeshArray.Length;
				}

				// This is the size of the kept part before padding: the headers plus the remaining
				// meshes.
				int tmpByteToDelete = xx2 + int2 - filesToDelete;
				byte[] tmpOriginal2 = new byte[tmpByteToDelete];

				//Takes all bytes between the meshes to be deleted
				for (int i = 0; i < _DeleteMeshes.Count; i++)
				{
					// Each pass copies from before up to the start of the next deleted mesh, then
					// moves before past that mesh. With a 104-byte header and meshes of 200, 100
					// and 150 bytes at offsets 104, 304 and 404, deleting index 1 copies bytes
					// 0-303 and sets before to 404.
					int startOfDelete = this.ListaPartes3D[_modelPart].GetIndvStartOffset(_DeleteMeshes[i]);
					int _startsoBEFORE = startOfDelete - before;
					Array.Copy(parteArchivoOriginalA, before, tmpOriginal2, int6, _startsoBEFORE);
					int6 += _startsoBEFORE;

					before = startOfDelete + (this.ListaPartes3D[_modelPart].MeshList[_DeleteMeshes[i]].MeshArray.Length);
				}
				//Takes last bytes if deleted Meshes was not the last Mesh
				for (int i = _DeleteMeshes[(_DeleteMeshes.Count) - 1] + 1; i < this.ListaPartes3D[_modelPart].MeshList.Count; i++)
				{
					// Adds up the sizes of the meshes after the last deleted index. In the example
					// that is 150, which fills the 454-byte buffer. If the last mesh was deleted,
					// the sum is 0 and nothing more is copied.
					int8 += this.ListaPartes3D[_modelPart].MeshList[i].MeshArray.Length;
				}
				Array.Copy(parteArchivoOriginalA, before, tmpOriginal2, int6, int8);

				//Tries to cut the part without the deleted Meshes
				File.WriteAllBytes(appDataTmp, tmpOriginal2);

				// WriteByte advances the position, so after the first seek every zero goes to the
				// end. The part is padded to a multiple of 16, 16 more zeros are added, and then
				// 0x70 is set 13 bytes from the end.
				using (FileStream str = new FileStream(appDataTmp, FileMode.Open, FileAccess.ReadWrite))
				{
					str.Position = str.Length;
					while (str.Length % 16 != 0) { str.WriteByte(0x00); }
					for (int i = 0; i < 16; i++)
					{
						str.WriteByte(0x00);
					}
					str.Position = str.Length - 13;
					str.WriteByte(0x70);
				}

				tmpOriginal2 = File.ReadAllBytes(appDataTmp);

				byte[] tmpByte = C.HexToByte(C.IntToHex8(tmpOriginal2.Length));
				// Size fields follow the same rule as adding: the default case writes the full
				// length at bytes 0-3 and length / 16 - 8 at bytes 96-98, while ExtraFace writes
				// only the latter, into bytes 0-2.
				switch (typeModel)
				{
					case "ExtraFace":
						tmpByte = C.HexToByte(C.IntToHex8(tmpOriginal2.Length / 16 - 8));
						tmpOriginal2[0] = tmpByte[3];
						tmpOriginal2[1] = tmpByte[2];
						tmpOriginal2[2] = tmpByte[1];
						break;

					default:
						tmpOriginal2[0] = tmpByte[3];
						tmpOriginal2[1] = tmpByte[2];
						tmpOriginal2[2] = tmpByte[1];
						tmpOriginal2[3] = tmpByte[0];
						tmpByte = C.HexToByte(C.IntToHex8((tmpOriginal2.Length / 16) - 8));
						tmpOriginal2[96] = tmpByte[3];
						tmpOriginal2[97] = tmpByte[2];
						tmpOriginal2[98] = tmpByte[1];
						break;
				}
				this.ListaPartes3D[_modelPart].SetParte(tmpOriginal2);

				// Rebuilds the file as the prefix, the new part and the bytes after the old part.
				// int6 ends at indexInicial plus the new part length, which is where the tail
				// goes.
				byte[] tmpOriginal3 = new byte[archOriginalA.Length - (parteArchivoOriginalA.Length - tmpOriginal2.Length)];
				int6 = 0;
				for (int i = 0; i < indexInicial; i++)
				{
					tmpOriginal3[i] = archOriginalA[i];
					int6++;
				}

				for (int i = 0; i < tmpOriginal2.Length; i++)
				{
					tmpOriginal3[indexInicial + i] = tmpOriginal2[i];
					int6++;
				}

				int deucekkek = indexInicial + parteArchivoOriginalA.Length;
				for (int i = 0; i < archOriginalA.Length - deucekkek; i++)
				{
					tmpOriginal3[int6 + i] = archOriginalA[deucekkek + i];
				}

				File.WriteAllBytes(this.OpenedTempFile, tmpOriginal3);
				FixSkirtIndex("Sustraer", (archOriginalA.Length - tmpOriginal3.Length));
			}

			SeleccionarID(null, null);
		}
	}
}
