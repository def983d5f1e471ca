/*
 * Shows and edits the roster stored in the binary file at OpenedTempFile, using the tab's combo
 * boxes and pictures. The file begins with a header whose first 4 bytes hold the slot count.
 * Records of RosterCharaLength bytes follow, grouped 7 to a row. Each record's offset is
 * RosterHeaderLength + row × 7 × RosterCharaLength + (slot − 1) × RosterCharaLength, where the row
 * is RosterFila.SelectedIndex. CambiarFila reads one row into 7 groups of combo boxes, and
 * CambiarCasillaPrincipal writes one main box's choice back to its record. ChangeSlotAmount
 * rewrites the count and resizes the file, then reloads the tab through ReadFile.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        #region tabPage_Rosters
        #region Cambiar Fila
        /// <summary>
        /// Boton de cambio de fila
        /// </summary>
        private void CambiarFila(object sender, EventArgs e)
        {

            //Centralizacion de todos los controles de esta subventana
            List<Control> Controles = new List<Control>();
            Controles = GetAllSubControls(this.TabPage_Roster);

            /* Calculos:
             * Header inicial: 4 Bytes
             * Cada Fila = 7 casillas
             */
            int Total1Fila = RosterCharaLength * 7;
            // Only the first 4 bytes are read here, and they are decoded as the slot count that
            // bounds how much of the file may be read as rows.
            byte[] FileTest = F.GetBytesFromFile(OpenedTempFile, 0, 4);
            int TotalCasillas = C.GetIntFrom4Bytes(0, FileTest);

            // The count goes into RosterCasillasTotales, the same text box that ChangeSlotAmount
            // parses, so an edit there starts from the count the file actually holds.
            RosterCasillasTotales.Text = TotalCasillas.ToString();

            // These are the start offsets of the 7 records inside the row buffer. With
            // RosterCharaLength 40, for example, they are 0, 40, 80, 120, 160, 200 and 240.
            int[] CasillasChara = new int[7];
            CasillasChara[0] = 0;
            CasillasChara[1] = CasillasChara[0] + RosterCharaLength;
            CasillasChara[2] = CasillasChara[1] + RosterCharaLength;
            CasillasChara[3] = CasillasChara[2] + RosterCharaLength;
            CasillasChara[4] = CasillasChara[3] + RosterCharaLength;
            CasillasChara[5] = CasillasChara[4] + RosterCharaLength;
            CasillasChara[6] = CasillasChara[5] + RosterCharaLength;

            //Inicializado de lo que leera el programa
            int LeerMaximoPosible = TotalCasillas * RosterCharaLength + RosterHeaderLength - (RosterFila.SelectedIndex * Total1Fila) - RosterHeaderLength;
            byte[] FilasEntrantes = new byte[0];

            // A full row is read only when more than one row's worth remains. Otherwise only the
            // remainder is read, so a short last row never reads past the slots the header
            // declares.
            if (LeerMaximoPosible > Total1Fila)
            {
                //Obtenido de todos los bytes desde el primer lugar de la fila hasta esa fila entera
                FilasEntrantes = F.GetBytesFromFile(OpenedTempFile, Total1Fila * RosterFila.SelectedIndex + RosterHeaderLength, Total1Fila);
            }
            else
            {
                // When the row starts at or beyond the last slot, this length is zero or negative.
                // What comes back then decides the guard below.
                FilasEntrantes = F.GetBytesFromFile(OpenedTempFile, Total1Fila * RosterFila.SelectedIndex + RosterHeaderLength, LeerMaximoPosible);
            }

            // The sub-slot counters are zeroed each time a row is loaded, so none of them carries
            // over from the previous row.
            ContadorSubCasilla1 = 0;
            ContadorSubCasilla2 = 0;
            ContadorSubCasilla3 = 0;
            ContadorSubCasilla4 = 0;
            ContadorSubCasilla5 = 0;
            ContadorSubCasilla6 = 0;
            ContadorSubCasilla7 = 0;

            //Begin Update for all
            #region Begin Update of Combo Boxes

            Casilla1.BeginUpdate();
            // Together with Casilla1 above, all 49 boxes (7 main boxes and 42 sub boxes) stop
            // redrawing while their selections change. Each call is matched by an EndUpdate at the
            // end of the method, which runs on both branches.
            SubCasilla1_1.BeginUpdate();
            SubCasilla1_2.BeginUpdate();
            SubCasilla1_3.BeginUpdate();
            SubCasilla1_4.BeginUpdate();
            SubCasilla1_5.BeginUpdate();
            SubCasilla1_6.BeginUpdate();

            Casilla2.BeginUpdate();
            SubCasilla2_1.BeginUpdate();
            SubCasilla2_2.BeginUpdate();
            SubCasilla2_3.BeginUpdate();
            SubCasilla2_4.BeginUpdate();
            SubCasilla2_5.BeginUpdate();
            SubCasilla2_6.BeginUpdate();

            Casilla3.BeginUpdate();
            SubCasilla3_1.BeginUpdate();
            SubCasilla3_2.BeginUpdate();
            SubCasilla3_3.BeginUpdate();
            SubCasilla3_4.BeginUpdate();
            SubCasilla3_5.BeginUpdate();
            SubCasilla3_6.BeginUpdate();

            Casilla4.BeginUpdate();
            SubCasilla4_1.BeginUpdate();
            SubCasilla4_2.BeginUpdate();
            SubCasilla4_3.BeginUpdate();
            SubCasilla4_4.BeginUpdate();
            SubCasilla4_5.BeginUpdate();
            SubCasilla4_6.BeginUpdate();

            Casilla5.BeginUpdate();
            SubCasilla5_1.BeginUpdate();
            SubCasilla5_2.BeginUpdate();
            SubCasilla5_3.BeginUpdate();
            SubCasilla5_4.BeginUpdate();
            SubCasilla5_5.BeginUpdate();
            SubCasilla5_6.BeginUpdate();

            Casilla6.BeginUpdate();
            SubCasilla6_1.BeginUpdate();
            SubCasilla6_2.BeginUpdate();
            SubCasilla6_3.BeginUpdate();
            SubCasilla6_4.BeginUpdate();
            SubCasilla6_5.BeginUpdate();
            SubCasilla6_6.BeginUpdate();

            Casilla7.BeginUpdate();
            SubCasilla7_1.BeginUpdate();
            SubCasilla7_2.BeginUpdate();
            SubCasilla7_3.BeginUpdate();
            SubCasilla7_4.BeginUpdate();
            SubCasilla7_5.BeginUpdate();
            SubCasilla7_6.BeginUpdate();

            #endregion

            // Fewer bytes than one record means the selected row holds no character at all, and
            // the else branch handles that case.
            if (FilasEntrantes.Length >= RosterCharaLength)
            {
                // If the length matches none of the cases below, these defaults stay in force: all
                // 7 groups are read and none is reset, and the Enabled states are left as they
                // were.
                int CharasAMostrar = 7;       //Visualizable character number
                int CharasAActualizar = 0;    //Characters to reset, counted from the last slot
                // The cases come in threes because each is a count of records multiplied by 36, 40
                // or 44. With 40-byte records, the 80 bytes from the example above select the case
                // for 2 characters.
                switch (FilasEntrantes.Length)
                {
                    // These are 7 × 36, 7 × 40 and 7 × 44: a full row, so every group is enabled
                    // and none is reset.
                    case 252:
                    case 280:
                    case 308:
                        {
                            Char2Control.Enabled = true;
                            Char3Control.Enabled = true;
                            Char4Control.Enabled = true;
                            Char5Control.Enabled = true;
                            Char6Control.Enabled = true;
                            Char7Control.Enabled = true;
                            CharasAMostrar = 7;
                            CharasAActualizar = 0;
                            break;
                        }
                    // These are 6 records of 36, 40 or 44 bytes. Group 7 is disabled and then
                    // reset by the second loop.
                    case 216:
                    case 240:
                    case 264:
                        {
                            Char2Control.Enabled = true;
                            Char3Control.Enabled = true;
                            Char4Control.Enabled = true;
                            Char5Control.Enabled = true;
                            Char6Control.Enabled = true;
                            Char7Control.Enabled = false;
                            CharasAMostrar = 6;
                            CharasAActualizar = 1;
                            break;
                        }
                    case 180:
                    case 200:
                    case 220:
                        {
                            Char2Control.Enabled = true;
                            Char3Control.Enabled = true;
                            Char4Control.Enabled = true;
                            Char5Control.Enabled = true;
                            Char6Control.Enabled = false;
                            Char7Control.Enabled = false;
                            CharasAMostrar = 5;
                            CharasAActualizar = 2;
                            break;
                        }
                    case 144:
                    case 160:
                    case 176:
                        {
                            Char2Control.Enabled = true;
                            Char3Control.Enabled = true;
                            Char4Control.Enabled = true;
                            Char5Control.Enabled = false;
                            Char6Control.Enabled = false;
                            Char7Control.Enabled = false;
                            CharasAMostrar = 4;
                            CharasAActualizar = 3;
                            break;
                        }
                    case 108:
                    case 120:
                    case 132:
                        {
                            Char2Control.Enabled = true;
                            Char3Control.Enabled = true;
                            Char4Control.Enabled = false;
                            Char5Control.Enabled = false;
                            Char6Control.Enabled = false;
                            Char7Control.Enabled = false;
                            CharasAMostrar = 3;
                            CharasAActualizar = 4;
                            break;
                        }
                    case 72:
                    case 80:
                    case 88:
                        {
                            Char2Control.Enabled = true;
                            Char3Control.Enabled = false;
                            Char4Control.Enabled = false;
                            Char5Control.Enabled = false;
                            Char6Control.Enabled = false;
                            Char7Control.Enabled = false;
                            CharasAMostrar = 2;
                            CharasAActualizar = 5;
                            break;
                        }
                    // These are a single record. Group 1 has no enable switch here, so only groups
                    // 2 to 7 are disabled, and all six are reset.
                    case 36:
                    case 40:
                    case 44:
                        {
                            Char2Control.Enabled = false;
                            Char3Control.Enabled = false;
                            Char4Control.Enabled = false;
                            Char5Control.Enabled = false;
                            Char6Control.Enabled = false;
                            Char7Control.Enabled = false;
                            CharasAMostrar = 1;
                            CharasAActualizar = 6;
                            break;
                        }
                }
                #region Cambiar Chara NombreSubCasilla
                //Cambio de todas las que generan Caracteres Base

                for (int i = 0; i < CharasAMostrar; i++)
                {
                    // The boxes are looked up by building their names from the group number, which
                    // is why the designer names must keep the Casilla{n} and SubCasilla{n}_{k}
                    // pattern. A renamed box would be null and throw at the assignment below.
                    ComboBox CasillaXTemp = Controles.Find(x => x.Name.Equals("Casilla" + (i + 1))) as ComboBox;
                    ComboBox SubCasillaX_1Temp = Controles.Find(x => x.Name.Equals("SubCasilla" + (i + 1) + "_1")) as ComboBox;
                    ComboBox SubCasillaX_2Temp = Controles.Find(x => x.Name.Equals("SubCasilla" + (i + 1) + "_2")) as ComboBox;
                    ComboBox SubCasillaX_3Temp = Controles.Find(x => x.Name.Equals("SubCasilla" + (i + 1) + "_3")) as ComboBox;
                    ComboBox SubCasillaX_4Temp = Controles.Find(x => x.Name.Equals("SubCasilla" + (i + 1) + "_4")) as ComboBox;
                    ComboBox SubCasillaX_5Temp = Controles.Find(x => x.Name.Equals("SubCasilla" + (i + 1) + "_5")) as ComboBox;
                    ComboBox SubCasillaX_6Temp = Controles.Find(x => x.Name.Equals("SubCasilla" + (i + 1) + "_6")) as ComboBox;

                    // Each value read from the record becomes a list index. The main box reads
                    // offset 0, and the six sub boxes read offsets 12 to 32 in steps of 4. Bytes 4
                    // to 11 are not shown in any box.
                    CasillaXTemp.SelectedIndex = C.GetIntFrom4Bytes(CasillasChara[i], FilasEntrantes);
                    SubCasillaX_1Temp.SelectedIndex = C.GetIntFrom4Bytes(CasillasChara[i] + 12, FilasEntrantes);
                    SubCasillaX_2Temp.SelectedIndex = C.GetIntFrom4Bytes(CasillasChara[i] + 16, FilasEntrantes);
                    SubCasillaX_3Temp.SelectedIndex = C.GetIntFrom4Bytes(CasillasChara[i] + 20, FilasEntrantes);
                    SubCasillaX_4Temp.SelectedIndex = C.GetIntFrom4Bytes(CasillasChara[i] + 24, FilasEntrantes);
                    SubCasillaX_5Temp.SelectedIndex = C.GetIntFrom4Bytes(CasillasChara[i] + 28, FilasEntrantes);
                    SubCasillaX_6Temp.SelectedIndex = C.GetIntFrom4Bytes(CasillasChara[i] + 32, FilasEntrantes);
                }
                //Cambio de todas las que no generan Caracteres Base, los que faltan para terminar y curar caso de que haya un Save Hacked
                for (int i = 0; i < CharasAActualizar; i++)
                {
                    // Groups are reset from slot 7 downward, so the shown and reset groups always
                    // add up to 7. For example, with 5 shown, i = 0 gives slot 7 and i = 1 gives
                    // slot 6.
                    ComboBox CasillaXTemp = Controles.Find(x => x.Name.Equals("Casilla" + (7 - i))) as ComboBox;
                    ComboBox SubCasillaX_1Temp = Controles.Find(x => x.Name.Equals("SubCasilla" + (7 - i) + "_1")) as ComboBox;
                    ComboBox SubCasillaX_2Temp = Controles.Find(x => x.Name.Equals("SubCasilla" + (7 - i) + "_2")) as ComboBox;
                    ComboBox SubCasillaX_3Temp = Controles.Find(x => x.Name.Equals("SubCasilla" + (7 - i) + "_3")) as ComboBox;
                    ComboBox SubCasillaX_4Temp = Controles.Find(x => x.Name.Equals("SubCasilla" + (7 - i) + "_4")) as ComboBox;
                    ComboBox SubCasillaX_5Temp = Controles.Find(x => x.Name.Equals("SubCasilla" + (7 - i) + "_5")) as ComboBox;
                    ComboBox SubCasillaX_6Temp = Controles.Find(x => x.Name.Equals("SubCasilla" + (7 - i) + "_6")) as ComboBox;

                    // Every box in a group without data is set to the last entry, index
                    // charaNames.Length − 1, so no selection from a previous row stays visible.
                    CasillaXTemp.SelectedIndex = charaNames.Length - 1;
                    SubCasillaX_1Temp.SelectedIndex = charaNames.Length - 1;
                    SubCasillaX_2Temp.SelectedIndex = charaNames.Length - 1;
                    SubCasillaX_3Temp.SelectedIndex = charaNames.Length - 1;
                    SubCasillaX_4Temp.SelectedIndex = charaNames.Length - 1;
                    SubCasillaX_5Temp.SelectedIndex = charaNames.Length - 1;
                    SubCasillaX_6Temp.SelectedIndex = charaNames.Length - 1;
                }

                #endregion
            }
            else
            {
                //Emergency last row has been selected, is not fully read.
                //Back reset fix to avoid a crash
                RosterFila.SelectedIndex -= 1; //Fix
                // After the decrement, SelectedIndex + 1 is the row that was just chosen, and it
                // is removed from the list. For example, choosing row 5 moves the selection to 4
                // and deletes item 5.
                RosterFila.Items.RemoveAt(RosterFila.SelectedIndex + 1);
            }

            #region End Update
            // This runs after either branch, so every box resumes drawing even when the empty row
            // was removed.
            Casilla1.EndUpdate();
            SubCasilla1_1.EndUpdate();
            SubCasilla1_2.EndUpdate();
            SubCasilla1_3.EndUpdate();
            SubCasilla1_4.EndUpdate();
            SubCasilla1_5.EndUpdate();
            SubCasilla1_6.EndUpdate();

            Casilla2.EndUpdate();
            SubCasilla2_1.EndUpdate();
            SubCasilla2_2.EndUpdate();
            SubCasilla2_3.EndUpdate();
            SubCasilla2_4.EndUpdate();
            SubCasilla2_5.EndUpdate();
            SubCasilla2_6.EndUpdate();

            Casilla3.EndUpdate();
            SubCasilla3_1.EndUpdate();
            SubCasilla3_2.EndUpdate();
            SubCasilla3_3.EndUpdate();
            SubCasilla3_4.EndUpdate();
            SubCasilla3_5.EndUpdate();
            SubCasilla3_6.EndUpdate();

            Casilla4.EndUpdate();
            SubCasilla4_1.EndUpdate();
            SubCasilla4_2.EndUpdate();
            SubCasilla4_3.EndUpdate();
            SubCasilla4_4.EndUpdate();
            SubCasilla4_5.EndUpdate();
            SubCasilla4_6.EndUpdate();

            Casilla5.EndUpdate();
            SubCasilla5_1.EndUpdate();
            SubCasilla5_2.EndUpdate();
            SubCasilla5_3.EndUpdate();
            SubCasilla5_4.EndUpdate();
            SubCasilla5_5.EndUpdate();
            SubCasilla5_6.EndUpdate();

            Casilla6.EndUpdate();
            SubCasilla6_1.EndUpdate();
            SubCasilla6_2.EndUpdate();
            SubCasilla6_3.EndUpdate();
            SubCasilla6_4.EndUpdate();
            SubCasilla6_5.EndUpdate();
            SubCasilla6_6.EndUpdate();

            Casilla7.EndUpdate();
            SubCasilla7_1.EndUpdate();
            SubCasilla7_2.EndUpdate();
            SubCasilla7_3.EndUpdate();
            SubCasilla7_4.EndUpdate();
            SubCasilla7_5.EndUpdate();
            SubCasilla7_6.EndUpdate();
            #endregion

        }
        #endregion
        #region Cambiar Casilla Totales
        /// <summary>
        /// Resizes the file to hold the slot count typed in RosterCasillasTotales, writes that
        /// count into the header, and reloads the roster tab.
        /// </summary>
        private void ChangeSlotAmount(object sender, EventArgs e)
        {
            try
            {
                //Inicializado de Variables
                byte[] Archivo = File.ReadAllBytes(OpenedTempFile);
                // A non-numeric text makes Convert throw here, before anything is written. Like
                // every other exception in this block, it ends only in the message box below.
                int TotalCasillas = Convert.ToInt32(RosterCasillasTotales.Text);
                // This is the exact size the new count needs. With a 4-byte header and 40-byte
                // records, 10 slots need 404 bytes.
                int Longitud = TotalCasillas * RosterCharaLength + RosterHeaderLength;
                // Restante is the smaller of the new size and the old file length. When shrinking,
                // the copy is cut at the new size. When growing, only the existing bytes are
                // copied.
                int Restante = 0;
                if (Longitud < Archivo.Length)
                {
                    Restante = Longitud;
                }
                else
                {
                    Restante = Archivo.Length;
                }

                //Alineamiento del archivo creado
                while (Longitud % 16 != 0)
                {
                    // The size is rounded up to the next multiple of 16, so 404 becomes 416. New
                    // byte arrays start zeroed, so the padding and any added slots are zero bytes.
                    Longitud++;
                }
                //Creado de variables necesarias para el resto del codigo
                byte[] ArchivoLocal = new byte[Longitud];


                //Copiado del resto
                for (int i = 0; i < Restante; i++)
                {
                    // The old header and records are copied unchanged up to Restante. Only the
                    // count field is overwritten after this.
                    ArchivoLocal[i] = Archivo[i];
                }
                //Actualizado del nuevo Valor del header.
                byte[] bytes = C.IntToByteArray(TotalCasillas);
                // Writing the count at offset 0 keeps the header in line with the new length.
                // CambiarFila reads the same 4 bytes to bound its reads.
                Array.Copy(bytes, 0, ArchivoLocal, 0, bytes.Length);

                //Escritura del archivo en la ruta
                File.WriteAllBytes(OpenedTempFile, ArchivoLocal);
                //Reinicio de elementos del Roster
                ReadFile(@"Roster");
            }
            catch (Exception)
            {
                // If the exception happens before File.WriteAllBytes, the file on disk stays as it
                // was.
                MessageBox.Show("Unknown Error");
            }
        }
        #endregion
        #region Cambiar Casilla
        /// <summary>
        /// Runs for a group's main box. It shows the chosen character's picture and stores the
        /// choice in that group's record of the current row, or shows image 164 when the group's
        /// container is disabled.
        /// </summary>
        private void CambiarCasillaPrincipal(object sender, EventArgs e)
        {
            /* Funcion para cambiar la casilla principal de un personaje del Roster
             *
             * Comprueba si el personaje esta habilitado como personaje jugable
             *      Habilitado:
             *      True:
             *          Cambia la imagen por el indice seleccionado
             *          Cambia tambien la casilla visual
             *      False:
             *          Cambia la imagen a Aliens
             */


            ComboBox cbx = sender as ComboBox;
            // The group number is taken from the last character of the box name, so Casilla3 gives
            // '3'. This only works for groups 1 to 9.
            string num = cbx.Name;
            // The enabled state checked below is that of the box's grandparent control, the
            // container that the row loader turns on or off.
            Control Char_Container = cbx.Parent.Parent as Control;
            char GroupNumber = num.Last();

            // The indexer looks the picture up by name among the tab's direct children, so
            // RosterImgPJ{n}_0 must sit directly on TabPage_Roster.
            PictureBox PhotoBox = TabPage_Roster.Controls["RosterImgPJ" + GroupNumber + "_0"] as PictureBox;

            //Representacion de la ruta donde estan las imagenes
            string pathImg = Path.Combine(ExePath, "resource/images/" + MinisAssets[Settings._assets - 1] + "/" + cbx.SelectedIndex + ".png");
            // Settings._assets is treated as 1-based, and its value minus one picks the image
            // folder from MinisAssets. The same folder supplies both the selected and the fixed
            // image.
            string pathImgAlien = Path.Combine(ExePath, "resource/images/" + MinisAssets[Settings._assets - 1] + "/164.png");
            //Cambio de la imagen si esta deshabilitado, es decir si no tiene personaje
            if (Char_Container.Enabled == false)
            {
                // The file is not written when the group is disabled, so the image is the only
                // change.
                PhotoBox.Image = System.Drawing.Image.FromFile(pathImgAlien); ;
            }
            else
            {
                //Calculo de los bytes necesarios
                int pos = RosterHeaderLength + RosterCharaLength * 7 * RosterFila.SelectedIndex + RosterCharaLength * ((int)char.GetNumericValue(GroupNumber) - 1);
                //Cambiado de imagen
                PhotoBox.Image = System.Drawing.Image.FromFile(pathImg);
                //Cambiado de Casilla
                F.UpdateIntInFile(pos, 0, OpenedTempFile, 0, C.IntToByteArray(cbx.SelectedIndex));
                // The selected index is written twice at the record offset pos, with 0 and then 8
                // as the second argument. With a 4-byte header, 40-byte records, row 2 and group
                // 3, pos is 4 + 560 + 80 = 644.
                F.UpdateIntInFile(pos, 8, OpenedTempFile, 0, C.IntToByteArray(cbx.SelectedIndex));
            }
        }
        #endregion
        #endregion
    }
}
