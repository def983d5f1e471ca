/*
 * Writes new ID values into the checked meshes of the selected part. Each change is made in the
 * mesh bytes and stored back with SetIndividual. The whole mesh is then written over its place in
 * the working temp file, at the part start plus the mesh offset.
 */
using System;
using System.Windows.Forms;

namespace Packing_Tool
{
	public partial class MainCode : Form
	{
		private void ChangeSelectedIDTex(object sender, EventArgs e)
		{
			if (this.IDTextura3DBox.Text != null)
			{
				for (int i = 0; i < ListaIndividuales.CheckedItems.Count; i++)
				{
					byte[] tmpbyte = (C.HexToByte(this.IDTextura3DBox.Text));
					// The hex text is forced to exactly 8 bytes: shorter input is zero-padded at
					// the end, and longer input keeps only its first 8 bytes.
					if (tmpbyte.Length != 8)
					{
						byte[] tmpByte2 = new byte[8];
						if (tmpbyte.Length < 8)
						{
							for (int j = 0; j < tmpbyte.Length; j++)
							{
								tmpByte2[j] = tmpbyte[j];
							}
						}
						else
						{
							for (int j = 0; j < tmpByte2.Length; j++)
							{
								tmpByte2[j] = tmpbyte[j];
							}
						}
						tmpbyte = tmpByte2;
					}

					byte[] meshFinal = this.ListaPartes3D[SelectedModel].MeshList[this.ListaIndividuales.CheckedIndices[i]].MeshArray;
					for (int j = 0; j < tmpbyte.Length; j++)
					{
						// The texture ID fills mesh bytes 20 to 27.
						meshFinal[20 + j] = tmpbyte[j];
					}
					//Reemplaza la textura del mesh en el modelo array
					this.ListaPartes3D[SelectedModel].SetIndividual(meshFinal, this.ListaIndividuales.CheckedIndices[i]);

					//Reemplaza la textura del mesh en el modelo original
					int startIndex = GetModelStartIndex(SelectedModel);
					int offset = this.ListaPartes3D[SelectedModel].GetIndvStartOffset(ListaIndividuales.CheckedIndices[i]);
					F.UpdateBytesInFile(this.OpenedTempFile, meshFinal, startIndex + offset);

				}
			}
		}

		private void ChangeSelectedIDSombra(object sender, EventArgs e)
		{
			// SelectedIndex is -1 when nothing is chosen, and then no mesh changes.
			if (this.IDSombra3DBox.SelectedIndex != -1)
			{
				for (int i = 0; i < ListaIndividuales.CheckedItems.Count; i++)
				{
					// The value is SelectedIndex * 128 + 14, so index 2 gives 270. Only the first
					// two bytes that IntToByteArray returns are written, at mesh bytes 40 and 41.
					byte[] tmpBytePackage = C.IntToByteArray((IDSombra3DBox.SelectedIndex * 128) + 14);
					byte[] tmpByte = new byte[2];
					tmpByte[0] = tmpBytePackage[0];
					tmpByte[1] = tmpBytePackage[1];

					//Reemplaza la textura del mesh en el modelo array

					byte[] meshFinal = this.ListaPartes3D[SelectedModel].MeshList[this.ListaIndividuales.CheckedIndices[i]].MeshArray;
					for (int j = 0; j < tmpByte.Length; j++)
					{
						meshFinal[40 + j] = tmpByte[j];
					}
					this.ListaPartes3D[SelectedModel].SetIndividual(meshFinal, this.ListaIndividuales.CheckedIndices[i]);

					//Reemplaza la textura del mesh en el modelo original
					int startIndex = GetModelStartIndex(SelectedModel) + this.ListaPartes3D[SelectedModel].GetIndvStartOffset(ListaIndividuales.CheckedIndices[i]);
					this.F.UpdateBytesInFile(this.OpenedTempFile, meshFinal, startIndex);
				}
			}
		}
	}
}
