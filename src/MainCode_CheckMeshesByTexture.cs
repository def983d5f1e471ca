/*
 * Checks exactly the meshes of the selected part whose Material equals the texture ID box text and
 * unchecks all others; an empty box changes nothing.
 */
using System;
using System.Windows.Forms;

namespace Packing_Tool
{
	public partial class MainCode : Form
	{
		private void button24_Click(object sender, EventArgs e)
		{
			if (this.IDTextura3DBox.Text != "")
			{
				for (int i = 0; i < this.ListaIndividuales.Items.Count; i++)
				{
					if (this.IDTextura3DBox.Text == ListaPartes3D[SelectedModel].MeshList[i].Material)
					{
						this.ListaIndividuales.SetItemChecked(i, true);
					}
					else
					{
						this.ListaIndividuales.SetItemChecked(i, false);
					}
				}

			}
		}
	}
}
