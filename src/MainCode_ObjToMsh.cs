/*
 * Converts every .obj file in a chosen folder into a .msh file under its Meshes subfolder. For
 * each .obj, a temp file is started from MeshHeader. Each line containing "v " then adds one
 * 48-byte record built from the position, a normal looked up in Info/Información VN.obj and a
 * texture coordinate taken from the .obj's own vt lines. After the records, three header bytes
 * receive vertex counts, four bytes are appended, and the result is copied to Mesh_N.msh, with N
 * counting from 1. Any exception ends the whole run with a message, and meshes already written
 * stay on disk.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Packing_Tool
{
	public partial class MainCode : Form
	{
		private void ObjToMsh_Click(object sender, EventArgs e)
		{
			String path = this.F.OpenFolder("Select the Folder with all the obj meshes");
			if (path != "")
			{
				try
				{
					int indexMesh = 1;

					foreach (String file in Directory.EnumerateFiles(path, "*.obj"))
					{

						int cantVertices = 0;

						// The same temp file is reset to MeshHeader for each .obj, so records
						// never carry over between meshes.
						byte[] tmpByteKari = MeshHeader;
						string tmpFilePath = Path.GetTempPath() + "/NewMeshTemp.msh";
						File.WriteAllBytes(tmpFilePath, tmpByteKari);


						// Scan file for the vertexData and store it in an array
						int vnExtraIndex = 0;

						String[] vertexData = File.ReadAllLines(file);
						for (int i = 0; i != vertexData.Length; i++)
						{
							if (vertexData[i].Contains("v "))
							{
								cantVertices++;
								string[] tmpVertexData = vertexData[i].Split(' ');

								// Y and Z are negated before the record bytes are made, so the
								// stored position is X, -Y, -Z.
								float tmpFloat1 = (C.ByteToFloat(C.StringFloatToByte(tmpVertexData[2]), 0));
								tmpFloat1 *= -1;
								tmpVertexData[2] = (tmpFloat1).ToString("0.000000", CultureInfo.InvariantCulture);

								tmpFloat1 = (C.ByteToFloat(C.StringFloatToByte(tmpVertexData[3]), 0));
								tmpFloat1 *= -1;
								tmpVertexData[3] = (tmpFloat1).ToString("0.000000", CultureInfo.InvariantCulture);

								byte[] Vertex1X = C.StringFloatToByte(tmpVertexData[1]);
								byte[] Vertex1Y = C.StringFloatToByte(tmpVertexData[2]);
								byte[] Vertex1Z = C.StringFloatToByte(tmpVertexData[3]);
								byte[] Vertex1W = C.StringFloatToByte("1");

								// Negating a second time restores the source Y and Z, which the
								// normal lookup below searches for.
								tmpFloat1 = (C.ByteToFloat(C.StringFloatToByte(tmpVertexData[2]), 0));
								tmpFloat1 *= -1;
								tmpVertexData[2] = (tmpFloat1).ToString("0.000000", CultureInfo.InvariantCulture);

								tmpFloat1 = (C.ByteToFloat(C.StringFloatToByte(tmpVertexData[3]), 0));
								tmpFloat1 *= -1;
								tmpVertexData[3] = (tmpFloat1).ToString("0.000000", CultureInfo.InvariantCulture);

								// A negated zero formats as -0.000000, so it is turned back into
								// 0.000000 before the lookup strings are built.
								if (tmpVertexData[1] == "-0.000000") { tmpVertexData[1] = "0.000000"; }
								if (tmpVertexData[2] == "-0.000000") { tmpVertexData[2] = "0.000000"; }
								if (tmpVertexData[3] == "-0.000000") { tmpVertexData[3] = "0.000000"; }

								// Each coordinate keeps at most two decimals, so 1.234567 becomes
								// 1.23. The six-decimal format guarantees a decimal point to split
								// on.
								String[] verticesX1 = tmpVertexData[1].Split('.');
								String[] verticesY1 = tmpVertexData[2].Split('.');
								String[] verticesZ1 = tmpVertexData[3].Split('.');

								if(verticesX1[1].Length > 2) { verticesX1[1] = verticesX1[1].Substring(0, 2); }
								String verticesXFinal = verticesX1[0] + "." + verticesX1[1];

								if(verticesY1[1].Length > 2) { verticesY1[1] = verticesY1[1].Substring(0, 2); }
								String verticesYFinal = verticesY1[0] + "." + verticesY1[1];

								if(verticesZ1[1].Length > 2) { verticesZ1[1] = verticesZ1[1].Substring(0, 2); }
								String verticesZFinal = verticesZ1[0] + "." + verticesZ1[1];

								// The info file is read again for every vertex.
								string[] vnInfo = File.ReadAllLines(path + "/Info/Información VN.obj");
								int tmpVar1 = 0;
								// tmpVar1 is the first line that contains all three strings as
								// substrings, and it stays 0 when no line matches.
								for (int j = 0; j < vnInfo.Length; j++)
								{
									if (vnInfo[j].Contains(verticesXFinal) == true && vnInfo[j].Contains(verticesYFinal) == true && vnInfo[j].Contains(verticesZFinal) == true)
									{
										tmpVar1 = j;
										j = vnInfo.Length;
									}
								}

								int tmpVar2 = 0;
								for (int j = 0; j < vnInfo.Length; j++)
								{
									if (vnInfo[j].Contains("vn "))
									{
										tmpVar2 = j;
										j = vnInfo.Length;
									}
								}
								if (tmpVar1 > 1) { tmpVar2 = tmpVar2 + tmpVar1 - 1; }

								string[] tmpVertexDataVN = vnInfo[tmpVar2].Split(' ');
								tmpFloat1 = (C.ByteToFloat(C.StringFloatToByte(tmpVertexDataVN[2]), 0));
								// The normal's Y and Z are negated in the same way as the
								// position's.
								tmpFloat1 *= -1;
								tmpVertexDataVN[2] = (tmpFloat1).ToString("0.000000", CultureInfo.InvariantCulture);
								tmpFloat1 = (C.ByteToFloat(C.StringFloatToByte(tmpVertexDataVN[3]), 0));
								tmpFloat1 *= -1;
								tmpVertexDataVN[3] = (tmpFloat1).ToString("0.000000", CultureInfo.InvariantCulture);
								byte[] VertexNorm1X = C.StringFloatToByte(tmpVertexDataVN[1]);
								byte[] VertexNorm1Y = C.StringFloatToByte(tmpVertexDataVN[2]);
								byte[] VertexNorm1Z = C.StringFloatToByte(tmpVertexDataVN[3]);

								int tmpVar3 = 0;
								for (int j = 0; j < vertexData.Length; j++)
								{
									if (vertexData[j].Contains("vt "))
									{
										tmpVar3 = j;
										j = vertexData.Length;
									}
								}
								// The UV line is the first vt line of the .obj plus the number of
								// vertices already written, so vertex n uses the n-th vt line
								// counting from 0. V is negated.
								tmpVar3 = tmpVar3 + vnExtraIndex;
								string[] tmpVertexDataUV = vertexData[tmpVar3].Split(' ');
								tmpFloat1 = (C.ByteToFloat(C.StringFloatToByte(tmpVertexDataUV[2]), 0));
								tmpFloat1 *= -1;
								tmpVertexDataUV[2] = (tmpFloat1).ToString("0.000000", CultureInfo.InvariantCulture);
								byte[] VertexUV1X = C.StringFloatToByte(tmpVertexDataUV[1]);
								byte[] VertexUV1Y = C.StringFloatToByte(tmpVertexDataUV[2]);

								using (FileStream str = new FileStream(tmpFilePath, FileMode.Open, FileAccess.ReadWrite))
								{
									// The four bytes of each value from BloqueDe4Bytes are written
									// in reverse order. Each record holds the position and a W of
									// 1, the normal, four zero bytes, U and V, four fixed bytes
									// and four more zeros, for 48 bytes in all.
									str.Position = str.Length;

									// Writes in the file info of the vertex, normals and uv's
									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1X)[3]);
									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1X)[2]);
									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1X)[1]);
									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1X)[0]);

									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1Y)[3]);
									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1Y)[2]);
									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1Y)[1]);
									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1Y)[0]);

									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1Z)[3]);
									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1Z)[2]);
									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1Z)[1]);
									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1Z)[0]);

									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1W)[3]);
									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1W)[2]);
									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1W)[1]);
									str.WriteByte(C.BloqueDe4Bytes(0, Vertex1W)[0]);

									str.WriteByte(C.BloqueDe4Bytes(0, VertexNorm1X)[3]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexNorm1X)[2]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexNorm1X)[1]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexNorm1X)[0]);

									str.WriteByte(C.BloqueDe4Bytes(0, VertexNorm1Y)[3]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexNorm1Y)[2]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexNorm1Y)[1]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexNorm1Y)[0]);

									str.WriteByte(C.BloqueDe4Bytes(0, VertexNorm1Z)[3]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexNorm1Z)[2]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexNorm1Z)[1]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexNorm1Z)[0]);

									str.WriteByte(0x00);
									str.WriteByte(0x00);
									str.WriteByte(0x00);
									str.WriteByte(0x00);

									str.WriteByte(C.BloqueDe4Bytes(0, VertexUV1X)[3]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexUV1X)[2]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexUV1X)[1]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexUV1X)[0]);

									str.WriteByte(C.BloqueDe4Bytes(0, VertexUV1Y)[3]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexUV1Y)[2]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexUV1Y)[1]);
									str.WriteByte(C.BloqueDe4Bytes(0, VertexUV1Y)[0]);

									str.WriteByte(0x00);
									str.WriteByte(0x00);
									str.WriteByte(0x80);
									str.WriteByte(0x3F);

									str.WriteByte(0x00);
									str.WriteByte(0x00);
									str.WriteByte(0x00);
									str.WriteByte(0x00);
								}

								vnExtraIndex++;
							}
						}

						// Package the file and save it
						using (FileStream str = new FileStream(tmpFilePath, FileMode.Open, FileAccess.ReadWrite))
						{
							// The (byte) cast keeps only the low eight bits. For 100 vertices, 100
							// goes to offsets 52 and 68, and 300 & 255 = 44 goes to offset 86.
							str.Position = 52;
							str.WriteByte((byte)cantVertices);
							str.Position = 68;
							str.WriteByte((byte)cantVertices);
							str.Position = 86;
							str.WriteByte((byte)(cantVertices * 3));

							// Four closing bytes follow the last record.
							str.Position = str.Length;
							str.WriteByte(0x00);
							str.WriteByte(0x00);
							str.WriteByte(0x00);
							str.WriteByte(0x17);
						}

						byte[] tmpByteMesh = File.ReadAllBytes(tmpFilePath);
						// The Meshes folder is created along with the first output file, and files
						// are numbered in the order EnumerateFiles returns them.
						if (indexMesh == 1) { Directory.CreateDirectory(path + "/Meshes"); }
						File.WriteAllBytes(path + "/Meshes/Mesh_" + indexMesh + ".msh", tmpByteMesh);
						indexMesh++;
					}
					System.Windows.Forms.MessageBox.Show("Conversion Finished!", "Done!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error: Could not read file from disk. Original error: " + ex.Message);
				}
			}
		}
	}
}
