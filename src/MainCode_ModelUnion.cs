/*
 * Changes the selected part's Union value. A new integer from the anchor box is written at offset
 * 4 of the part in the temp file and stored on the part, and then pmdlFile runs again.
 */
using System;
using System.Windows.Forms;

namespace Packing_Tool
{
	public partial class MainCode : Form
	{
		private void ModifyUnion(object sender, EventArgs e)
		{
			if (ListaIDs.SelectedNode != null && IDAnclajeBox.Enabled == true)
			{
				int originalBoneID = this.ListaPartes3D[SelectedModel].Union;
				// Does nothing if the box does not hold a valid integer.
				int updatedBoneID;
				if (!int.TryParse(IDAnclajeBox.Text, out updatedBoneID))
					return;
				// An unchanged value skips both the write and the reload.
				if(originalBoneID != updatedBoneID)
				{
					this.F.UpdateIntInFile(GetModelStartIndex(SelectedModel), 4, this.OpenedTempFile, updatedBoneID, null);
					this.ListaPartes3D[SelectedModel].Union = updatedBoneID;
					this.pmdlFile(this.typeModel);
				}
			}
		}
	}
}
