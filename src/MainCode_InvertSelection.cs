/*
 * Toggles the check state of every mesh in the mesh list, so checked ones become unchecked and
 * unchecked ones become checked.
 */
using System;
using System.Windows.Forms;

namespace Packing_Tool
{
	public partial class MainCode : Form
	{
		private void InvertSelection(object sender, EventArgs e)
		{
			for (int i = 0; i < this.ListaIndividuales.Items.Count; i++)
			{
				this.ListaIndividuales.SetItemChecked(i, !this.ListaIndividuales.GetItemChecked(i));
			}
		}
	}
}
