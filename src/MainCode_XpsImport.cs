/*
 * Reads a text model file the user picks, parses its bone block and the mesh block after it into
 * nested object arrays, and passes them to an import routine chosen by the name of the clicked
 * control. Each bone becomes [name, float[3] position, parent id]. Each mesh becomes a 16-slot
 * array of header values, per-vertex arrays and texture names, and meshes flagged as bone parts
 * are also kept in a second array. One line index walks forward through the file, so each read
 * must use exactly the lines the layout expects, and any exception lands in the catch as a generic
 * error.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System.Windows.Media.Media3D;
using System.IO;
using System.Linq;
using Microsoft.WindowsAPICodePack.Dialogs;
using Packing_Tool.Properties;

namespace Packing_Tool
{
	public partial class MainCode : Form
	{
		public void ImportCompleteXPS(Object sender, EventArgs e)
		{
			bool boolregex = true;

			// Nothing happens unless a model is selected.
			if (SelectedModel != -1)
			{
				var pas = new OpenFileDialog();
				pas.Title = "Select the Entire Model";
				pas.Filter = "ascii Model File (*.ascii) | *.ascii";

				if (pas.ShowDialog() == DialogResult.OK)
				{
					try
					{
						// The control's Name picks the import path after parsing; if the sender is
						// not a Control, c is null and reading c.Name throws into the catch.
						Control c = sender as Control;
						var NewParentID = new List<object[]>();
						
						// Read XPS file and Import the Information
						var XPSFile = File.ReadAllLines(pas.FileName);

						progressBar1.Minimum = 0;
						// The bar's range is the line count, because it is later set to the
						// current line index.
						progressBar1.Maximum = XPSFile.Length;
						progressBar1.Value = 0;
						progressBar1.Visible = true;

						for (int a = 0; a < XPSFile.Length; a++)
						{
							if (XPSFile[a].Contains("# bones"))
							{
								// The count is the first space-separated token, so "3 # bones"
								// gives 3.
								int NumeroBones = int.Parse(XPSFile[a].Split(' ').First(), CultureInfo.InvariantCulture);
								object[] XPSBONES = new object[NumeroBones];
								a++;

								// Each bone uses three lines: its name, a parent id, then "x y z".
								for (int BoneCounter = 0; BoneCounter < NumeroBones; BoneCounter++)
								{
									progressBar1.Value = a;

									object[] HijosParent = new object[3];
									string BoneName = XPSFile[a++];
									int ParentID = int.Parse(XPSFile[a++].Split(' ').First(), CultureInfo.InvariantCulture);

									float x = float.Parse(XPSFile[a].Split(' ')[0], CultureInfo.InvariantCulture);
									float y = float.Parse(XPSFile[a].Split(' ')[1], CultureInfo.InvariantCulture);
									float z = float.Parse(XPSFile[a++].Split(' ')[2], CultureInfo.InvariantCulture);
									float[] numbers = new float[3] { x, y, z };

									HijosParent[0] = BoneName;
									HijosParent[1] = numbers;
									HijosParent[2] = ParentID;

									XPSBONES[BoneCounter] = HijosParent;
								}

								// The meshes header must come right after the last bone; otherwise
								// nothing from this block is added to NewParentID.
								if (XPSFile[a].Contains("# meshes"))
								{
									int NumeroMesh = int.Parse(XPSFile[a].Split(' ').First(), CultureInfo.InvariantCulture);
									object[] VERTEXPSDATA = new object[NumeroMesh];
									// It is sized by the bone count but filled from slot 0 with
									// bone-part meshes only, so any slots left over stay null.
									object[] BoneData = new object[NumeroBones];

									int BoneList = 0;
									a++;

									for (int MeshCounter = 0; MeshCounter < NumeroMesh; MeshCounter++)
									{
										object[] VTXDATA = new object[16];

										// Only the text between the first and second underscore is
										// kept. For example, "m_12.BONE.ARM-L" gives mesh 12, a
										// bone part and name "ARM_L", while "m_5.SKIRT.2" gives
										// name "SKIRT" and skirt number 2.
										string NumerodeBone = XPSFile[a++].Split('_')[1];
										int NumerodeMesh = int.Parse(NumerodeBone.Split('.')[0], CultureInfo.InvariantCulture);

										bool BonePart = NumerodeBone.Split('.')[1] == "BONE";
										string NameOfPart = ""; int SkirtNumber = 0;

										if (BonePart == true)
										{
											if (BonePart == boolregex) { NameOfPart = NumerodeBone.Split('.')[2].Replace('-', '_'); }
										}

										else
										{
											NameOfPart = NumerodeBone.Split('.')[1].Replace('-', '_');
											SkirtNumber = int.Parse(NumerodeBone.Split('.')[2], CultureInfo.InvariantCulture);
										}

										// For example, mesh 12 "ARM_L" becomes "012_ARM_L", which
										// is compared with bone names below.
										string IDPart = NumerodeMesh.ToString("000", CultureInfo.InvariantCulture) + "_" + NameOfPart;
										// The line after the influence count is skipped, and so is
										// the line after the material name.
										int BoneInfluences = int.Parse(XPSFile[a++].Split(' ')[0]); a++;
										string MaterialUsed = XPSFile[a++].Split('.')[0]; a++;
										int VertexCount = int.Parse(XPSFile[a++].Split(' ')[0], CultureInfo.InvariantCulture);

										VTXDATA[0] = NumerodeMesh;
										VTXDATA[1] = BonePart;
										VTXDATA[2] = NameOfPart;
										VTXDATA[3] = SkirtNumber;
										VTXDATA[4] = MaterialUsed;
										VTXDATA[5] = VertexCount;

										float[] VERTEXPOS_X = new float[VertexCount];
										float[] VERTEXPOS_Y = new float[VertexCount];
										float[] VERTEXPOS_Z = new float[VertexCount];
										float[] VERTEXPOW = new float[VertexCount];

										float[] VERTEXPOS_NORM_X = new float[VertexCount];
										float[] VERTEXPOS_NORM_Y = new float[VertexCount];
										float[] VERTEXPOS_NORM_Z = new float[VertexCount];

										float[] VERTEXPOS_UVPOS_X = new float[VertexCount];
										float[] VERTEXPOS_UVPOS_Y = new float[VertexCount];

										// Each vertex uses BoneInfluences + 5 lines: position,
										// normal, one skipped line, UV, BoneInfluences - 1 further
										// lines, bone indices, and weights.
										for (int VertexCounter = 0; VertexCounter < VertexCount; VertexCounter++)
										{
											progressBar1.Value = a;

											VERTEXPOS_X[VertexCounter] = float.Parse(XPSFile[a].Split(' ')[0], CultureInfo.InvariantCulture);
											VERTEXPOS_Y[VertexCounter] = float.Parse(XPSFile[a].Split(' ')[1], CultureInfo.InvariantCulture);
											VERTEXPOS_Z[VertexCounter] = float.Parse(XPSFile[a++].Split(' ')[2], CultureInfo.InvariantCulture);

											VERTEXPOS_NORM_X[VertexCounter] = float.Parse(XPSFile[a].Split(' ')[0], CultureInfo.InvariantCulture);
											VERTEXPOS_NORM_Y[VertexCounter] = float.Parse(XPSFile[a].Split(' ')[1], CultureInfo.InvariantCulture);
											VERTEXPOS_NORM_Z[VertexCounter] = float.Parse(XPSFile[a++].Split(' ')[2], CultureInfo.InvariantCulture); a++;

											VERTEXPOS_UVPOS_X[VertexCounter] = float.Parse(XPSFile[a].Split(' ')[0], CultureInfo.InvariantCulture);
											VERTEXPOS_UVPOS_Y[VertexCounter] = float.Parse(XPSFile[a].Split(' ')[1], CultureInfo.InvariantCulture);

											a += BoneInfluences;

											int BoneID = int.Parse(XPSFile[a++].Split(' ')[0], CultureInfo.InvariantCulture);
											int AddBone = 0;

											// AddBone chooses the weight token: 0 if the vertex's
											// first bone has this mesh's ID as its name, otherwise
											// 1.
											if (IDPart != (string)((object[])XPSBONES[BoneID])[0])
											{
												AddBone++;
											}

											if (NameOfPart == "SKIRT")
											{
												// Skirt vertices take their expected bone from the
												// skirt list at (SkirtNumber - 1) * 3 +
												// VertexCounter, so skirt 2, vertex 1 reads entry 4.
												int BoneFalda = ListaSkirts[0].MeshList[((SkirtNumber - 1) * 3) + VertexCounter].ParentID;
												string ParteFalda = "";

												switch (typeModel)
												{
													case "BT1Model": ParteFalda = BT13DParts[BoneFalda]; break;

													default: ParteFalda = Parte3D[BoneFalda]; break;
												}

												string XPSID = BoneFalda.ToString("000") + "_" + ParteFalda;

												// The node is searched in the whole tree, and its
												// Tag holds the bone index; if no node matches,
												// indexing [0] throws.
												int BoneFinal = (int)ListaIDs.Nodes.Find(XPSID, true)[0].Tag;

												AddBone = 0;

												if (BoneID != BoneFinal) { AddBone++; }
											}

											VERTEXPOW[VertexCounter] = float.Parse(XPSFile[a++].Split(' ')[AddBone], CultureInfo.InvariantCulture);
										}

										// A texture count line is followed by that many lines,
										// each copied as a texture name.
										int TexNumber = int.Parse(XPSFile[a++].Split(' ').First(), CultureInfo.InvariantCulture);
										string[] TexName = new string[TexNumber];

										for (int TexCount = 0; TexCount < TexNumber; TexCount++)
										{
											TexName[TexCount] = XPSFile[a++];
										}

										VTXDATA[6] = VERTEXPOS_X;
										VTXDATA[7] = VERTEXPOS_Y;
										VTXDATA[8] = VERTEXPOS_Z;
										VTXDATA[9] = VERTEXPOW;

										VTXDATA[10] = VERTEXPOS_NORM_X;
										VTXDATA[11] = VERTEXPOS_NORM_Y;
										VTXDATA[12] = VERTEXPOS_NORM_Z;

										VTXDATA[13] = VERTEXPOS_UVPOS_X;
										VTXDATA[14] = VERTEXPOS_UVPOS_Y;

										VTXDATA[15] = TexName;

										VERTEXPSDATA[MeshCounter] = VTXDATA;

										if (BonePart == true)
										{
											// If there are more bone-part meshes than bones, this
											// write goes past the array and throws.
											BoneData[BoneList++] = VTXDATA;
										}
									}

									// The downstream import methods rely on this order: bones,
									// bone-part meshes, all meshes.
									NewParentID.Add(XPSBONES);
									NewParentID.Add(BoneData);
									NewParentID.Add(VERTEXPSDATA);
								}
							}
						}

						// Any other control name skips both imports but still gets the completion
						// message.
						switch (c.Name)
						{
							case "ImportXPSModelBtn":
								progressBar1.Minimum = 0;
								// NewParentID[2] is the mesh array of the first parsed block; if
								// no block was found, this throws into the catch.
								progressBar1.Maximum = NewParentID[2].Length;
								progressBar1.Value = 0;
								progressBar1.Visible = true;
								XPSImportModel_Work(NewParentID);
								break;

							case "ImportXPSBoneBtn":
								XPSImportBoneData(NewParentID);
								break;
						}
					}

					catch (Exception) { MessageBox.Show("Unexpected Error", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
					// This is reached only on success, because the catch returns before it.
					progressBar1.Visible = false;
					MessageBox.Show("Model Conversion Completed", "Done!", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}
	}
}
