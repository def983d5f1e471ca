/*
 * Negates float values of the selected part in the working temp file, then reloads the changed
 * bytes into the in-memory part. Four header floats are flipped first, and the header is re-read
 * for SetBone. Then two floats in each 48-byte record of every mesh are flipped, and each mesh is
 * re-read whole for SetIndividual, so the in-memory copy matches the file before the confirmation
 * message appears.
 */
using System;
using System.Globalization;

namespace Packing_Tool
{						
	public partial class MainCode
	{
		private void FlipUVs_Click(object sender, EventArgs e)
		{
			if(SelectedModel != -1)
			{
				byte[] x = new byte[4];
				float tmpfloat;

				int byteEntero = 16;
				// Header floats sit at offsets 16, 32, 48 and 64 from the part start, one every 16
				// bytes.
				for(int j = 0; j < 4; j++)
				{
					x = this.F.GetBytesFromFile(this.OpenedTempFile, GetModelStartIndex(SelectedModel) + byteEntero, 4);
					tmpfloat = C.ByteToFloat(x, 0);
					tmpfloat *= -1;
					// Invariant culture keeps the decimal separator a period, whatever the user's
					// locale, before the text is turned back into bytes.
					x = C.StringFloatToByte(tmpfloat.ToString(System.Globalization.CultureInfo.InvariantCulture));
					this.F.UpdateIntInFile(GetModelStartIndex(SelectedModel), byteEntero, this.OpenedTempFile, 0, x);
					byteEntero+=16;
					}

				byte[] headerNuevo = this.F.GetBytesFromFile(this.OpenedTempFile, GetModelStartIndex(SelectedModel) + 16, 48);
				this.ListaPartes3D[SelectedModel].SetBone(headerNuevo);

				for (int i = 0; i < this.ListaIndividuales.Items.Count; i++)
					{
						byte[] x1 = new byte[4];
						byte[] y = new byte[4];
						float tmpfloatXY;

						int meshOffsetSize = this.ListaPartes3D[SelectedModel].MeshList[i].MeshArray.Length;
						int startIndex = GetModelStartIndex(SelectedModel);
						int offset = this.ListaPartes3D[SelectedModel].GetIndvStartOffset(i);

						int j1 = 88;
						int j = 0;
							// Records start at mesh offset 88 and step by 48. For a 184-byte mesh,
							// j1 takes 88 and 136, and then 184 fails the test against 180.
							while (j1 < meshOffsetSize - 4)
							{		
								y = this.F.GetBytesFromFile(this.OpenedTempFile, startIndex + offset + j1, 4);
								tmpfloatXY = C.ByteToFloat(y, 0);
								tmpfloatXY *= -1;
								y = C.StringFloatToByte(tmpfloatXY.ToString(System.Globalization.CultureInfo.InvariantCulture));
								this.F.UpdateIntInFile(startIndex, offset + j1, this.OpenedTempFile, 0, y);

								x1 = this.F.GetBytesFromFile(this.OpenedTempFile, startIndex + offset + j1 + 16, 4);
								tmpfloatXY = C.ByteToFloat(x1, 0);
								tmpfloatXY *= -1;
								x1 = C.StringFloatToByte(tmpfloatXY.ToString(System.Globalization.CultureInfo.InvariantCulture));
								this.F.UpdateIntInFile(startIndex, offset + j1 + 16, this.OpenedTempFile, 0, x1);
								j1 += 48;
								j++;	
							}

						byte[] tmp1 = this.F.GetBytesFromFile(this.OpenedTempFile, startIndex + offset, meshOffsetSize);
						this.ListaPartes3D[SelectedModel].SetIndividual(tmp1, i);
					}

				System.Windows.Forms.MessageBox.Show("3D Model Part MIrrored Successfully","Process Completed",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information);
			}
		}
	}
}
