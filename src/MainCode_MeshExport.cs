/*
 * Writes the raw bytes of each checked mesh of the selected part to a MESHES folder beside the
 * opened file, inside a subfolder named from BoneID and its Parte3D entry. A mesh at index 7
 * becomes MESH_007.msh, and existing files are overwritten.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Packing_Tool
{
	public partial class MainCode : Form
	{
		private void ExportarIndividual(object sender, EventArgs e)
		{
			if (this.ListaIndividuales.CheckedItems.Count > 0)
			{
				string directorio = Path.GetDirectoryName(this.OpenedFile) + $"/MESHES/{this.ListaPartes3D[SelectedModel].BoneID}_{Parte3D[this.ListaPartes3D[SelectedModel].BoneID]}";
				Directory.CreateDirectory(directorio);
				for (int i = 0; i < this.ListaIndividuales.CheckedItems.Count; i++)
				{
					byte[] tmpMeshHex = this.ListaPartes3D[SelectedModel].MeshList[this.ListaIndividuales.CheckedIndices[i]].MeshArray;
					File.WriteAllBytes(directorio + "/MESH_" + this.ListaIndividuales.CheckedIndices[i].ToString("000") + ".msh", tmpMeshHex);
				}
			}
		}
	}
}
