/*
 * Fills the editor for one file type, chosen by a type string, from the working copy or, for
 * character parameters and the order lookup, from OpenedFile. Each case clears and refills its
 * lists from the shared name arrays such as charaNames, zItemsNames, mapsNames and songsNames. It
 * then reads bytes itself or hands the load to a type-specific handler, either by selecting index
 * 0 or by calling the handler with null arguments. Some cases set fields that later handlers read,
 * such as typeModel, RosterHeaderLength, RosterCharaLength, OpponentIndex and missionIndex. An
 * unknown type string changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using static Packing_Tool.CCode;

namespace Packing_Tool
{
    public partial class MainCode
    {
        /// <summary>
        /// Fills the editor for the given file type. Many cases set a list's SelectedIndex to 0 so
        /// that its change handler loads the data. When the index is already 0, setting it again
        /// raises no event, so those cases call the handler directly instead.
        /// </summary>
        public void ReadFile(string type)
        {
            // This runs for every type string, unknown ones included, before any list is cleared
            // or any file is read.
            UpdateResources();
            // These buffers and the bit array are shared scratch space. Only the Character
            // Parameters case uses them, and each read there replaces their contents.
            byte[] TwoBytesFile = new byte[2];
            byte[] FourBytesFile = new byte[4];
            var bit = new bool[8];
            // Nothing follows the switch, so a case that ends in break and one that ends in return
            // both simply leave the method.
            switch (type)
            {
                case "Anim":
                    {
                        // The list is cleared so the new animation is always AnimList[0], the
                        // entry that the count, loop frame and bone handlers read.
                        AnimList.Clear();
                        AnimEventSelectBox.Items.Clear();   
                        AnimBoneSelectFrameBox.Items.Clear();
                        // The whole file is read only to check its length. Anything of 64 bytes or
                        // fewer is treated as empty, and no Animation is built from it.
                        if (File.ReadAllBytes(OpenedTempFile).Length <= 64)
                        {
                            MessageBox.Show("This file is empty", "Empty File", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                        // The Animation is built from the working copy path only after the length
                        // check, so a file of 64 bytes or fewer never reaches its constructor.
                        Animation Anim = new Animation(OpenedTempFile);
                        AnimList.Add(Anim);
                        // The command count sets both the event counter and the number of entries
                        // listed below. Event entries are shown two digits wide, for example 7
                        // becomes "07".
                        AnimEventCountBox.Value = AnimList[0].CommandAmount;
                        AnimLoopFrameBox.Text = AnimList[0].LoopFrame.ToString();               //Texto con el valor del frame donde comienza el loop del anim
                        for (int i = 0; i < AnimList[0].CommandAmount; i++)
                        {
                            // Entries are numbered from 0, so a command count of 3 lists "00",
                            // "01" and "02".
                            AnimEventSelectBox.Items.Add(i.ToString("00"));
                        }
                        // A bone is already selected, so reassigning the index would not refresh
                        // the view, and the bone handler is called directly. Otherwise, selecting
                        // bone 0 makes the list's own handler do the load.
                        if (AnimBoneList.SelectedIndex != -1) { Anim_SetBoneData(null, null); return; }
                        else { AnimBoneList.SelectedIndex = 0; break; }
                    }
                case "Model":
                    {
                        // Only the first 160 bytes are sampled, and every format test below must
                        // fit inside them.
                        byte[] ModelTest = FCode.GetBytesFromFile(OpenedTempFile, 0, 160);
                        // The 16-byte slice is used both for the text search and for the byte
                        // tests at positions 0, 3 and 10.
                        byte[] pmdl = new byte[16];
                        // The tests run in a fixed order: the "pmdl" text in the first 16 bytes,
                        // then byte 3, then the pointer at offset 4, then byte 0. A file that
                        // passes an earlier test is never checked against a later one.
                        Array.Copy(ModelTest, 0, pmdl, 0, 16);
                        // Contains matches the four letters at any position in the first 16 bytes,
                        // not only at offset 0.
                        if (Encoding.ASCII.GetString(pmdl).Contains("pmdl"))
                        {
                            typeModel = "BT3Model";
                            // typeModel is stored before pmdlFile runs. The model part handlers
                            // pass the same field when they parse again after an edit, so it must
                            // stay set for as long as the model is open.
                            pmdlFile(typeModel);
                        }else if (pmdl[3] == 0x60)
                        {
                            // Byte 3 is checked only after the text search fails, so a file with
                            // both the text and 0x60 is read as BT3Model.
                            typeModel = "ExtraFace";
                            // With byte 3 equal to 0x60, byte 10 picks between the two variants.
                            // Byte 10 equal to 1 gives TerrainMap; any other value keeps
                            // ExtraFace.
                            if (pmdl[10] == 0x01)
                            {
                                typeModel = "TerrainMap";
                            }
                            pmdlFile(typeModel);
                        }
                        else if (GetIntFrom4Bytes(4, ModelTest) < ModelTest.Length)
                        {
                            // The int at offset 4 is used as an offset into the same 160-byte
                            // sample, and the int stored there decides the model kind. For
                            // example, if offset 4 holds 32 and offset 32 holds 64, the file is
                            // read as BT2Model.
                            int ModelOffset = GetIntFrom4Bytes(GetIntFrom4Bytes(4, ModelTest), ModelTest);
                            // If the pointer test passes but the value is none of 240, 272 or 64,
                            // no branch runs and no message is shown.
                            if (ModelOffset == 240 || ModelOffset == 272)
                            {
                                typeModel = "BT1Model";
                                pmdlFile(typeModel);
                            }else if (ModelOffset == 64)
                            {
                                typeModel = "BT2Model";
                                pmdlFile(typeModel);
                            }
                        }else if(pmdl[0] == 16)
                        {
                            // This test is reached only when byte 3 is not 0x60 and the int at
                            // offset 4 is not below 160.
                            typeModel = "PCKModel";
                            pmdlFile(typeModel);
                        }else
                        {
                            // A file that fails every test is left unparsed, and typeModel keeps
                            // its previous value.
                            MessageBox.Show("This file is not supported yet", "File Not Supported", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    return;
                // The character list is refilled from charaNames, and ChangeCharaHKB is called
                // directly, whatever the current selection is.
                case "HKB Param":
                    {
                        HKBCharaSel.Items.Clear();
                        HKBCharaSel.Items.AddRange(charaNames);
                        ChangeCharaHKB(null, null);
                    }
                    return;
                case "chara_param":
                    {
                        // Every list is cleared before AddRange, so opening the file again does
                        // not add a second copy of the names.
                        CharaBox.Items.Clear();
                        CharInfoImportBox.Items.Clear();
                        RestrictionBox1.Items.Clear();
                        RestrictionBox2.Items.Clear();
                        RestrictionBox3.Items.Clear();
                        RestrictionBox4.Items.Clear();
                        // All six lists share charaNames, so one index means the same character in
                        // each of them.
                        CharaBox.Items.AddRange(charaNames);
                        CharInfoImportBox.Items.AddRange(charaNames);
                        RestrictionBox1.Items.AddRange(charaNames);
                        RestrictionBox2.Items.AddRange(charaNames);
                        RestrictionBox3.Items.AddRange(charaNames);
                        RestrictionBox4.Items.AddRange(charaNames);
                        // The selection is moved to 0 so its handler loads the first character. If
                        // it is already 0, the load is called directly because no change event
                        // would fire.
                        if (CharaBox.SelectedIndex != 0)
                        {
                            CharaBox.SelectedIndex = 0;
                        }
                        else
                        {
                            CNF3SeleccionarPJ(null, null);
                        }
                    }
                    return;
                // This uses the same select-or-call pattern, so CambiarItem ends up loading the
                // item at index 0 exactly once.
                case "Z Items":
                    {
                        ItemListBox.Items.Clear();
                        ItemListBox.Items.AddRange(zItemsNames);
                        if (ItemListBox.SelectedIndex != 0)
                        {
                            ItemListBox.SelectedIndex = 0;
                        }
                        else
                        {
                            CambiarItem(null, null);
                        }
                    }
                    return;
                case "Roster":
                    {
                        // BeginUpdate and EndUpdate keep the row list from redrawing while it is
                        // rebuilt.
                        RosterFila.BeginUpdate();
                        // All 49 character lists, seven slots each with six sub-slots, are emptied
                        // and refilled, so each list's SelectedIndex is a charaNames index.
                        RosterFila.Items.Clear();
                        Casilla1.Items.Clear();
                        SubCasilla1_1.Items.Clear();
                        SubCasilla1_2.Items.Clear();
                        SubCasilla1_3.Items.Clear();
                        SubCasilla1_4.Items.Clear();
                        SubCasilla1_5.Items.Clear();
                        SubCasilla1_6.Items.Clear();
                        Casilla2.Items.Clear();
                        SubCasilla2_1.Items.Clear();
                        SubCasilla2_2.Items.Clear();
                        SubCasilla2_3.Items.Clear();
                        SubCasilla2_4.Items.Clear();
                        SubCasilla2_5.Items.Clear();
                        SubCasilla2_6.Items.Clear();
                        Casilla3.Items.Clear();
                        SubCasilla3_1.Items.Clear();
                        SubCasilla3_2.Items.Clear();
                        SubCasilla3_3.Items.Clear();
                        SubCasilla3_4.Items.Clear();
                        SubCasilla3_5.Items.Clear();
                        SubCasilla3_6.Items.Clear();
                        Casilla4.Items.Clear();
                        SubCasilla4_1.Items.Clear();
                        SubCasilla4_2.Items.Clear();
                        SubCasilla4_3.Items.Clear();
                        SubCasilla4_4.Items.Clear();
                        SubCasilla4_5.Items.Clear();
                        SubCasilla4_6.Items.Clear();
                        Casilla5.Items.Clear();
                        SubCasilla5_1.Items.Clear();
                        SubCasilla5_2.Items.Clear();
                        SubCasilla5_3.Items.Clear();
                        SubCasilla5_4.Items.Clear();
                        SubCasilla5_5.Items.Clear();
                        SubCasilla5_6.Items.Clear();
                        Casilla6.Items.Clear();
                        SubCasilla6_1.Items.Clear();
                        SubCasilla6_2.Items.Clear();
                        SubCasilla6_3.Items.Clear();
                        SubCasilla6_4.Items.Clear();
                        SubCasilla6_5.Items.Clear();
                        SubCasilla6_6.Items.Clear();
                        Casilla7.Items.Clear();
                        SubCasilla7_1.Items.Clear();
                        SubCasilla7_2.Items.Clear();
                        SubCasilla7_3.Items.Clear();
                        SubCasilla7_4.Items.Clear();
                        SubCasilla7_5.Items.Clear();
                        SubCasilla7_6.Items.Clear();
                        Casilla1.Items.AddRange(charaNames);
                        SubCasilla1_1.Items.AddRange(charaNames);
                        SubCasilla1_2.Items.AddRange(charaNames);
                        SubCasilla1_3.Items.AddRange(charaNames);
                        SubCasilla1_4.Items.AddRange(charaNames);
                        SubCasilla1_5.Items.AddRange(charaNames);
                        SubCasilla1_6.Items.AddRange(charaNames);
                        Casilla2.Items.AddRange(charaNames);
                        SubCasilla2_1.Items.AddRange(charaNames);
                        SubCasilla2_2.Items.AddRange(charaNames);
                        SubCasilla2_3.Items.AddRange(charaNames);
                        SubCasilla2_4.Items.AddRange(charaNames);
                        SubCasilla2_5.Items.AddRange(charaNames);
                        SubCasilla2_6.Items.AddRange(charaNames);
                        Casilla3.Items.AddRange(charaNames);
                        SubCasilla3_1.Items.AddRange(charaNames);
                        SubCasilla3_2.Items.AddRange(charaNames);
                        SubCasilla3_3.Items.AddRange(charaNames);
                        SubCasilla3_4.Items.AddRange(charaNames);
                        SubCasilla3_5.Items.AddRange(charaNames);
                        SubCasilla3_6.Items.AddRange(charaNames);
                        Casilla4.Items.AddRange(charaNames);
                        SubCasilla4_1.Items.AddRange(charaNames);
                        SubCasilla4_2.Items.AddRange(charaNames);
                        SubCasilla4_3.Items.AddRange(charaNames);
                        SubCasilla4_4.Items.AddRange(charaNames);
                        SubCasilla4_5.Items.AddRange(charaNames);
                        SubCasilla4_6.Items.AddRange(charaNames);
                        Casilla5.Items.AddRange(charaNames);
                        SubCasilla5_1.Items.AddRange(charaNames);
                        SubCasilla5_2.Items.AddRange(charaNames);
                        SubCasilla5_3.Items.AddRange(charaNames);
                        SubCasilla5_4.Items.AddRange(charaNames);
                        SubCasilla5_5.Items.AddRange(charaNames);
                        SubCasilla5_6.Items.AddRange(charaNames);
                        Casilla6.Items.AddRange(charaNames);
                        SubCasilla6_1.Items.AddRange(charaNames);
                        SubCasilla6_2.Items.AddRange(charaNames);
                        SubCasilla6_3.Items.AddRange(charaNames);
                        SubCasilla6_4.Items.AddRange(charaNames);
                        SubCasilla6_5.Items.AddRange(charaNames);
                        SubCasilla6_6.Items.AddRange(charaNames);
                        Casilla7.Items.AddRange(charaNames);
                        SubCasilla7_1.Items.AddRange(charaNames);
                        SubCasilla7_2.Items.AddRange(charaNames);
                        SubCasilla7_3.Items.AddRange(charaNames);
                        SubCasilla7_4.Items.AddRange(charaNames);
                        SubCasilla7_5.Items.AddRange(charaNames);
                        SubCasilla7_6.Items.AddRange(charaNames);
                        
                        byte[] file = File.ReadAllBytes(OpenedTempFile);
                        // These are the defaults, which are kept for asset set 3 and for any value
                        // not listed in the switch below. Asset sets 1 and 2 use a 4-byte header
                        // with 40- or 44-byte entries.
                        RosterHeaderLength = 16;
                        RosterCharaLength = 36; //Largo por cada entrada de personaje
                        // Settings._assets picks the roster layout. These two fields stay set
                        // after this case returns, and the row handler uses them to locate
                        // entries.
                        switch (Settings._assets)
                        {
                            case 1:
                                RosterHeaderLength = 4;
                                RosterCharaLength = 40;
                                break;
                            case 2:
                                RosterHeaderLength = 4;
                                RosterCharaLength = 44;
                                break;
                            case 3:
                                break;
                        }
                        // One row holds seven character entries, and the row count comes from the
                        // whole file length. For example, with 36-byte entries a row is 252 bytes,
                        // so a 1000-byte file gives 3 full rows plus one more for the 244 bytes
                        // left over, 4 rows in all.
                        int FileGroupAmount = RosterCharaLength * 7;
                        int loops = file.Length / FileGroupAmount;
                        // Row numbers shown to the user start at 1.
                        int h = 1;
                        for (int i = 0; i < loops; i++) //Para asignar los puntos donde habrá filas
                        {
                            RosterFila.Items.Add(h);
                            h++;
                        }
                        // A trailing partial row still gets its own entry.
                        if (file.Length % FileGroupAmount != 0)
                        {
                            RosterFila.Items.Add(h);
                        }

                        RosterFila.EndUpdate();
                        // CambiarFila loads row 0 either through the list's change handler or
                        // through this direct call, never both.
                        if (RosterFila.SelectedIndex != 0)
                        {
                            RosterFila.SelectedIndex = 0;
                        }
                        else
                        {
                            CambiarFila(null, null);
                        }
                    }
                    return;
                // Three type strings share this body. They differ only in which editing controls
                // the inner switch enables.
                case "Roster Reference":
                case "Chichi Comment Slot":
                case "Chichi Comment ID":
                    {
                        // MinisAssets is indexed by asset set minus one, so Settings._assets must
                        // be at least 1.
                        string imagesPath = Path.Combine(ExePath, "resource/images/" + MinisAssets[Settings._assets - 1] + "/");

                        // Both the image list and the view are emptied so that reopening the file
                        // starts from the first picture.
                        imageList1.Images.Clear();
                        listView1.BeginUpdate();
                        listView1.Items.Clear();
                        // Each picture is looked up by character index plus ".png", so character
                        // 12 uses "12.png" in the asset folder.
                        for (int i = 0; i < charaNames.Length; i++)
                        {
                            // Images are appended only for files that exist. The positions in
                            // imageList1 match character indices only while no earlier picture is
                            // missing.
                            if (File.Exists(imagesPath + i + ".png"))
                            {
                                imageList1.Images.Add(Image.FromFile(imagesPath + i + ".png"));
                            }
                            
                        }
                        listView1.SmallImageList = imageList1;
                        // ReferencePJ supplies the display text for the view below, so it is
                        // refilled before the order file is read.
                        ReferencePJ.Items.Clear();
                        ReferencePJ.Items.AddRange(charaNames);
                        switch (type)
                        {
                            // Only the roster reference mode allows picking a character. The two
                            // comment modes enable the text amount box or the text ID box instead.
                            case "Roster Reference":
                                CR_TextAmount.Enabled = false;
                                CR_TextID.Enabled = false;
                                ReferencePJ.Enabled = true;
                                break;
                            case "Chichi Comment Slot":
                                CR_TextAmount.Enabled = true;
                                CR_TextID.Enabled = false;
                                ReferencePJ.Enabled = false;
                                break;
                            case "Chichi Comment ID":
                                CR_TextAmount.Enabled = false;
                                CR_TextID.Enabled = true;
                                ReferencePJ.Enabled = false;
                                break;
                        }

                        // The order file is looked for next to OpenedFile, not next to the temp
                        // copy. The first name is tried before the second.
                        string chara16PathBT = Path.Combine(Path.GetDirectoryName(OpenedFile), "16_character_select_order.dat");    //Se asume que esta en la misma carpeta
                        if (!File.Exists(chara16PathBT))
                        {
                            chara16PathBT = Path.Combine(Path.GetDirectoryName(OpenedFile), "16_chara_order.dat");
                        }
                        // If neither file name exists, the view stays empty and an error is shown.
                        if (File.Exists(chara16PathBT))
                        {
                            var Char16FileBytes = File.ReadAllBytes(chara16PathBT);
                            // The order file holds one 4-byte index per character, so it must be
                            // at least charaNames.Length * 4 bytes long. Entry i is read at i * 4;
                            // for example, entry 5 is at byte 20.
                            for (int i = 0; i < charaNames.Length; i++)
                            {
                                // Entry i holds a character index; that index picks both the item
                                // text and the icon.
                                int iz = GetIntFrom4Bytes((i * 4), Char16FileBytes);
                                // An index past the name list falls back to the first name, so
                                // every position still gets an item.
                                if (iz >= ReferencePJ.Items.Count )  //Para evitar errores de que la referencia del roster no existe en la lista de personajes
                                {
                                    listView1.Items.Add(ReferencePJ.Items[0].ToString());
                                }
                                else
                                {
                                    listView1.Items.Add(ReferencePJ.Items[iz].ToString());
                                }
                                // An icon is assigned only when the image list has that many
                                // pictures. Otherwise the item is shown without an icon.
                                if (iz<imageList1.Images.Count) //Para revisar si existe la imagen de personaje en la seleccion de PJ
                                {
                                    // Exactly one item is added per pass, so Items[i] is always
                                    // the item just added.
                                    listView1.Items[i].ImageIndex = iz;
                                }
                                
                            }
                        }else
                        {
                            MessageBox.Show("Missing Character Order Data File", "File Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        // EndUpdate runs whether or not the order file was found, so the view
                        // redraws in both cases.
                        listView1.EndUpdate();
                    }
                    return;
                case "Chichi Comment Anim":
                    {
                        // loadChichi is called directly with null arguments; this case fills no
                        // lists itself.
                        loadChichi(null, null);
                    }
                    return;
                case "Blast 1":
                    {
                        // Checking the button makes its handler load the data. If it is already
                        // checked, the setter is called directly.
                        if (!Skill1Btn.Checked) { Skill1Btn.Checked = true; return; }
                        else { SetBlast1Index(null, null); break; }
                    }
                case "Melee":
                    {
                        // The melee list is rebuilt on every open, so the index 0 selection below
                        // points at the first current name.
                        ListaMelee.Items.Clear();
                        // The list is filled only when melee names exist. An empty name array
                        // leaves the list empty.
                        if (MeleeNames.Length!=0) { ListaMelee.Items.AddRange(MeleeNames); }
                        if (ListaMelee.SelectedIndex != 0) { ListaMelee.SelectedIndex = 0; return; }
                        else { SelectMelee(null, null); break; }
                    }
                case "OpponentMissionParam":
                    {
                        // Each of the five opponent slots gets the full character list, refilled
                        // on every open.
                        MisionCharBox1.Items.Clear();
                        MisionCharBox2.Items.Clear();
                        MisionCharBox3.Items.Clear();
                        MisionCharBox4.Items.Clear();
                        MisionCharBox5.Items.Clear();
                        MisionCharBox1.Items.AddRange(charaNames);
                        MisionCharBox2.Items.AddRange(charaNames);
                        MisionCharBox3.Items.AddRange(charaNames);
                        MisionCharBox4.Items.AddRange(charaNames);
                        MisionCharBox5.Items.AddRange(charaNames);
                        // The item lists are rebuilt only when the name table has exactly 350
                        // entries. Otherwise they keep whatever they held before.
                        if (zItemsNames.Length == 350)
                        {
                            // Five opponent slots have eight item lists each, 40 lists in all, and
                            // each line clears or fills the eight lists of one slot.
                            MisionCharItem1Box1.Items.Clear(); MisionCharItem2Box1.Items.Clear(); MisionCharItem3Box1.Items.Clear(); MisionCharItem4Box1.Items.Clear(); MisionCharItem5Box1.Items.Clear(); MisionCharItem6Box1.Items.Clear(); MisionCharItem7Box1.Items.Clear(); MisionCharItem8Box1.Items.Clear();
                            MisionCharItem1Box2.Items.Clear(); MisionCharItem2Box2.Items.Clear(); MisionCharItem3Box2.Items.Clear(); MisionCharItem4Box2.Items.Clear(); MisionCharItem5Box2.Items.Clear(); MisionCharItem6Box2.Items.Clear(); MisionCharItem7Box2.Items.Clear(); MisionCharItem8Box2.Items.Clear();
                            MisionCharItem1Box3.Items.Clear(); MisionCharItem2Box3.Items.Clear(); MisionCharItem3Box3.Items.Clear(); MisionCharItem4Box3.Items.Clear(); MisionCharItem5Box3.Items.Clear(); MisionCharItem6Box3.Items.Clear(); MisionCharItem7Box3.Items.Clear(); MisionCharItem8Box3.Items.Clear();
                            MisionCharItem1Box4.Items.Clear(); MisionCharItem2Box4.Items.Clear(); MisionCharItem3Box4.Items.Clear(); MisionCharItem4Box4.Items.Clear(); MisionCharItem5Box4.Items.Clear(); MisionCharItem6Box4.Items.Clear(); MisionCharItem7Box4.Items.Clear(); MisionCharItem8Box4.Items.Clear();
                            MisionCharItem1Box5.Items.Clear(); MisionCharItem2Box5.Items.Clear(); MisionCharItem3Box5.Items.Clear(); MisionCharItem4Box5.Items.Clear(); MisionCharItem5Box5.Items.Clear(); MisionCharItem6Box5.Items.Clear(); MisionCharItem7Box5.Items.Clear(); MisionCharItem8Box5.Items.Clear();
                            MisionCharItem1Box1.Items.AddRange(zItemsNames); MisionCharItem2Box1.Items.AddRange(zItemsNames); MisionCharItem3Box1.Items.AddRange(zItemsNames); MisionCharItem4Box1.Items.AddRange(zItemsNames); MisionCharItem5Box1.Items.AddRange(zItemsNames); MisionCharItem6Box1.Items.AddRange(zItemsNames); MisionCharItem7Box1.Items.AddRange(zItemsNames); MisionCharItem8Box1.Items.AddRange(zItemsNames);
                            MisionCharItem1Box2.Items.AddRange(zItemsNames); MisionCharItem2Box2.Items.AddRange(zItemsNames); MisionCharItem3Box2.Items.AddRange(zItemsNames); MisionCharItem4Box2.Items.AddRange(zItemsNames); MisionCharItem5Box2.Items.AddRange(zItemsNames); MisionCharItem6Box2.Items.AddRange(zItemsNames); MisionCharItem7Box2.Items.AddRange(zItemsNames); MisionCharItem8Box2.Items.AddRange(zItemsNames);
                            MisionCharItem1Box3.Items.AddRange(zItemsNames); MisionCharItem2Box3.Items.AddRange(zItemsNames); MisionCharItem3Box3.Items.AddRange(zItemsNames); MisionCharItem4Box3.Items.AddRange(zItemsNames); MisionCharItem5Box3.Items.AddRange(zItemsNames); MisionCharItem6Box3.Items.AddRange(zItemsNames); MisionCharItem7Box3.Items.AddRange(zItemsNames); MisionCharItem8Box3.Items.AddRange(zItemsNames);
                            MisionCharItem1Box4.Items.AddRange(zItemsNames); MisionCharItem2Box4.Items.AddRange(zItemsNames); MisionCharItem3Box4.Items.AddRange(zItemsNames); MisionCharItem4Box4.Items.AddRange(zItemsNames); MisionCharItem5Box4.Items.AddRange(zItemsNames); MisionCharItem6Box4.Items.AddRange(zItemsNames); MisionCharItem7Box4.Items.AddRange(zItemsNames); MisionCharItem8Box4.Items.AddRange(zItemsNames);
                            MisionCharItem1Box5.Items.AddRange(zItemsNames); MisionCharItem2Box5.Items.AddRange(zItemsNames); MisionCharItem3Box5.Items.AddRange(zItemsNames); MisionCharItem4Box5.Items.AddRange(zItemsNames); MisionCharItem5Box5.Items.AddRange(zItemsNames); MisionCharItem6Box5.Items.AddRange(zItemsNames); MisionCharItem7Box5.Items.AddRange(zItemsNames); MisionCharItem8Box5.Items.AddRange(zItemsNames);
                            // "Random" and "Blank" are appended after the 350 names, so they sit
                            // at indices 350 and 351.
                            MisionCharItem1Box1.Items.Add("Random"); MisionCharItem2Box1.Items.Add("Random"); MisionCharItem3Box1.Items.Add("Random"); MisionCharItem4Box1.Items.Add("Random"); MisionCharItem5Box1.Items.Add("Random"); MisionCharItem6Box1.Items.Add("Random"); MisionCharItem7Box1.Items.Add("Random"); MisionCharItem8Box1.Items.Add("Random");
                            MisionCharItem1Box2.Items.Add("Random"); MisionCharItem2Box2.Items.Add("Random"); MisionCharItem3Box2.Items.Add("Random"); MisionCharItem4Box2.Items.Add("Random"); MisionCharItem5Box2.Items.Add("Random"); MisionCharItem6Box2.Items.Add("Random"); MisionCharItem7Box2.Items.Add("Random"); MisionCharItem8Box2.Items.Add("Random");
                            MisionCharItem1Box3.Items.Add("Random"); MisionCharItem2Box3.Items.Add("Random"); MisionCharItem3Box3.Items.Add("Random"); MisionCharItem4Box3.Items.Add("Random"); MisionCharItem5Box3.Items.Add("Random"); MisionCharItem6Box3.Items.Add("Random"); MisionCharItem7Box3.Items.Add("Random"); MisionCharItem8Box3.Items.Add("Random");
                            MisionCharItem1Box4.Items.Add("Random"); MisionCharItem2Box4.Items.Add("Random"); MisionCharItem3Box4.Items.Add("Random"); MisionCharItem4Box4.Items.Add("Random"); MisionCharItem5Box4.Items.Add("Random"); MisionCharItem6Box4.Items.Add("Random"); MisionCharItem7Box4.Items.Add("Random"); MisionCharItem8Box4.Items.Add("Random");
                            MisionCharItem1Box5.Items.Add("Random"); MisionCharItem2Box5.Items.Add("Random"); MisionCharItem3Box5.Items.Add("Random"); MisionCharItem4Box5.Items.Add("Random"); MisionCharItem5Box5.Items.Add("Random"); MisionCharItem6Box5.Items.Add("Random"); MisionCharItem7Box5.Items.Add("Random"); MisionCharItem8Box5.Items.Add("Random");
                            MisionCharItem1Box1.Items.Add("Blank"); MisionCharItem2Box1.Items.Add("Blank"); MisionCharItem3Box1.Items.Add("Blank"); MisionCharItem4Box1.Items.Add("Blank"); MisionCharItem5Box1.Items.Add("Blank"); MisionCharItem6Box1.Items.Add("Blank"); MisionCharItem7Box1.Items.Add("Blank"); MisionCharItem8Box1.Items.Add("Blank");
                            MisionCharItem1Box2.Items.Add("Blank"); MisionCharItem2Box2.Items.Add("Blank"); MisionCharItem3Box2.Items.Add("Blank"); MisionCharItem4Box2.Items.Add("Blank"); MisionCharItem5Box2.Items.Add("Blank"); MisionCharItem6Box2.Items.Add("Blank"); MisionCharItem7Box2.Items.Add("Blank"); MisionCharItem8Box2.Items.Add("Blank");
                            MisionCharItem1Box3.Items.Add("Blank"); MisionCharItem2Box3.Items.Add("Blank"); MisionCharItem3Box3.Items.Add("Blank"); MisionCharItem4Box3.Items.Add("Blank"); MisionCharItem5Box3.Items.Add("Blank"); MisionCharItem6Box3.Items.Add("Blank"); MisionCharItem7Box3.Items.Add("Blank"); MisionCharItem8Box3.Items.Add("Blank");
                            MisionCharItem1Box4.Items.Add("Blank"); MisionCharItem2Box4.Items.Add("Blank"); MisionCharItem3Box4.Items.Add("Blank"); MisionCharItem4Box4.Items.Add("Blank"); MisionCharItem5Box4.Items.Add("Blank"); MisionCharItem6Box4.Items.Add("Blank"); MisionCharItem7Box4.Items.Add("Blank"); MisionCharItem8Box4.Items.Add("Blank");
                            MisionCharItem1Box5.Items.Add("Blank"); MisionCharItem2Box5.Items.Add("Blank"); MisionCharItem3Box5.Items.Add("Blank"); MisionCharItem4Box5.Items.Add("Blank"); MisionCharItem5Box5.Items.Add("Blank"); MisionCharItem6Box5.Items.Add("Blank"); MisionCharItem7Box5.Items.Add("Blank"); MisionCharItem8Box5.Items.Add("Blank");
                        }
                        // Both lists are held from redrawing until the EndUpdate calls after the
                        // switch.
                        MisionOpSelectBox.BeginUpdate();
                        MisionOpSetBox.BeginUpdate();
                        MisionOpSelectBox.Items.Clear();
                        MisionOpSetBox.Items.Clear();
                        // missionSel decides how many missions and sets are listed and where
                        // opponent data starts (OpponentIndex). Modes with a single set disable
                        // the set selector.
                        switch (missionSel)
                        {
                            // Mission100 lists 100 missions with one fixed set and enables all
                            // five opponent slots.
                            case "Mission100":
                                for (int i = 0; i < 100; i++)
                                {
                                    MisionOpSelectBox.Items.Add(i + 1);
                                }
                                MisionOpSetBox.Items.Add(1);
                                OpponentIndex = 0x00DC;
                                MisionOpSetBox.Enabled = false;
                                MisionCharBox2.Enabled = true; MisionCharSkinBox2.Enabled = true; MisionCharIABox2.Enabled = true; MisionCharItem1Box2.Enabled = true; MisionCharItem2Box2.Enabled = true; MisionCharItem3Box2.Enabled = true; MisionCharItem4Box2.Enabled = true; MisionCharItem5Box2.Enabled = true; MisionCharItem6Box2.Enabled = true; MisionCharItem7Box2.Enabled = true; MisionCharItem8Box2.Enabled = true;
                                MisionCharBox3.Enabled = true; MisionCharSkinBox3.Enabled = true; MisionCharIABox3.Enabled = true; MisionCharItem1Box3.Enabled = true; MisionCharItem2Box3.Enabled = true; MisionCharItem3Box3.Enabled = true; MisionCharItem4Box3.Enabled = true; MisionCharItem5Box3.Enabled = true; MisionCharItem6Box3.Enabled = true; MisionCharItem7Box3.Enabled = true; MisionCharItem8Box3.Enabled = true;
                                MisionCharBox4.Enabled = true; MisionCharSkinBox4.Enabled = true; MisionCharIABox4.Enabled = true; MisionCharItem1Box4.Enabled = true; MisionCharItem2Box4.Enabled = true; MisionCharItem3Box4.Enabled = true; MisionCharItem4Box4.Enabled = true; MisionCharItem5Box4.Enabled = true; MisionCharItem6Box4.Enabled = true; MisionCharItem7Box4.Enabled = true; MisionCharItem8Box4.Enabled = true;
                                MisionCharBox5.Enabled = true; MisionCharSkinBox5.Enabled = true; MisionCharIABox5.Enabled = true; MisionCharItem1Box5.Enabled = true; MisionCharItem2Box5.Enabled = true; MisionCharItem3Box5.Enabled = true; MisionCharItem4Box5.Enabled = true; MisionCharItem5Box5.Enabled = true; MisionCharItem6Box5.Enabled = true; MisionCharItem7Box5.Enabled = true; MisionCharItem8Box5.Enabled = true;
                                break;
                            // Survival lists 3 missions and 10 sets, so the set selector stays
                            // enabled, and all five slots are editable.
                            case "Survival":
                                for (int i = 0; i < 3; i++)
                                {
                                    MisionOpSelectBox.Items.Add(i + 1);
                                }
                                for (int i = 0; i < 10; i++)
                                {
                                    MisionOpSetBox.Items.Add(i + 1);
                                }
                                OpponentIndex = 0x898;
                                MisionOpSetBox.Enabled = true;
                                MisionCharBox2.Enabled = true; MisionCharSkinBox2.Enabled = true; MisionCharIABox2.Enabled = true; MisionCharItem1Box2.Enabled = true; MisionCharItem2Box2.Enabled = true; MisionCharItem3Box2.Enabled = true; MisionCharItem4Box2.Enabled = true; MisionCharItem5Box2.Enabled = true; MisionCharItem6Box2.Enabled = true; MisionCharItem7Box2.Enabled = true; MisionCharItem8Box2.Enabled = true;
                                MisionCharBox3.Enabled = true; MisionCharSkinBox3.Enabled = true; MisionCharIABox3.Enabled = true; MisionCharItem1Box3.Enabled = true; MisionCharItem2Box3.Enabled = true; MisionCharItem3Box3.Enabled = true; MisionCharItem4Box3.Enabled = true; MisionCharItem5Box3.Enabled = true; MisionCharItem6Box3.Enabled = true; MisionCharItem7Box3.Enabled = true; MisionCharItem8Box3.Enabled = true;
                                MisionCharBox4.Enabled = true; MisionCharSkinBox4.Enabled = true; MisionCharIABox4.Enabled = true; MisionCharItem1Box4.Enabled = true; MisionCharItem2Box4.Enabled = true; MisionCharItem3Box4.Enabled = true; MisionCharItem4Box4.Enabled = true; MisionCharItem5Box4.Enabled = true; MisionCharItem6Box4.Enabled = true; MisionCharItem7Box4.Enabled = true; MisionCharItem8Box4.Enabled = true;
                                MisionCharBox5.Enabled = true; MisionCharSkinBox5.Enabled = true; MisionCharIABox5.Enabled = true; MisionCharItem1Box5.Enabled = true; MisionCharItem2Box5.Enabled = true; MisionCharItem3Box5.Enabled = true; MisionCharItem4Box5.Enabled = true; MisionCharItem5Box5.Enabled = true; MisionCharItem6Box5.Enabled = true; MisionCharItem7Box5.Enabled = true; MisionCharItem8Box5.Enabled = true;
                                break;
                            // Ranking lists 99 entries with one set and shares OpponentIndex 0x2C
                            // with Challenger and Sim Dragon.
                            case "Ranking":
                                for (int i = 0; i < 99; i++)
                                {
                                    MisionOpSelectBox.Items.Add(i + 1);
                                }
                                MisionOpSetBox.Items.Add(1);
                                OpponentIndex = 0x2C;
                                MisionOpSetBox.Enabled = false;
                                // In these modes opponent slots 2 to 5 are disabled and set to
                                // index 162. This needs charaNames to hold more than 162 entries.
                                MisionCharBox2.Enabled = false; MisionCharSkinBox2.Enabled = false; MisionCharIABox2.Enabled = false; MisionCharItem1Box2.Enabled = false; MisionCharItem2Box2.Enabled = false; MisionCharItem3Box2.Enabled = false; MisionCharItem4Box2.Enabled = false; MisionCharItem5Box2.Enabled = false; MisionCharItem6Box2.Enabled = false; MisionCharItem7Box2.Enabled = false; MisionCharItem8Box2.Enabled = false; MisionCharBox2.SelectedIndex = 162;
                                MisionCharBox3.Enabled = false; MisionCharSkinBox3.Enabled = false; MisionCharIABox3.Enabled = false; MisionCharItem1Box3.Enabled = false; MisionCharItem2Box3.Enabled = false; MisionCharItem3Box3.Enabled = false; MisionCharItem4Box3.Enabled = false; MisionCharItem5Box3.Enabled = false; MisionCharItem6Box3.Enabled = false; MisionCharItem7Box3.Enabled = false; MisionCharItem8Box3.Enabled = false; MisionCharBox3.SelectedIndex = 162;
                                MisionCharBox4.Enabled = false; MisionCharSkinBox4.Enabled = false; MisionCharIABox4.Enabled = false; MisionCharItem1Box4.Enabled = false; MisionCharItem2Box4.Enabled = false; MisionCharItem3Box4.Enabled = false; MisionCharItem4Box4.Enabled = false; MisionCharItem5Box4.Enabled = false; MisionCharItem6Box4.Enabled = false; MisionCharItem7Box4.Enabled = false; MisionCharItem8Box4.Enabled = false; MisionCharBox4.SelectedIndex = 162;
                                MisionCharBox5.Enabled = false; MisionCharSkinBox5.Enabled = false; MisionCharIABox5.Enabled = false; MisionCharItem1Box5.Enabled = false; MisionCharItem2Box5.Enabled = false; MisionCharItem3Box5.Enabled = false; MisionCharItem4Box5.Enabled = false; MisionCharItem5Box5.Enabled = false; MisionCharItem6Box5.Enabled = false; MisionCharItem7Box5.Enabled = false; MisionCharItem8Box5.Enabled = false; MisionCharBox5.SelectedIndex = 162;
                                break;
                            // Challenger lists 37 entries and uses the same single-opponent layout
                            // as Ranking.
                            case "Challenger":
                                for (int i = 0; i < 37; i++)
                                {
                                    MisionOpSelectBox.Items.Add(i + 1);
                                }
                                MisionOpSetBox.Items.Add(1);
                                OpponentIndex = 0x2C;
                                MisionOpSetBox.Enabled = false;
                                MisionCharBox2.Enabled = false; MisionCharSkinBox2.Enabled = false; MisionCharIABox2.Enabled = false; MisionCharItem1Box2.Enabled = false; MisionCharItem2Box2.Enabled = false; MisionCharItem3Box2.Enabled = false; MisionCharItem4Box2.Enabled = false; MisionCharItem5Box2.Enabled = false; MisionCharItem6Box2.Enabled = false; MisionCharItem7Box2.Enabled = false; MisionCharItem8Box2.Enabled = false; MisionCharBox2.SelectedIndex = 162;
                                MisionCharBox3.Enabled = false; MisionCharSkinBox3.Enabled = false; MisionCharIABox3.Enabled = false; MisionCharItem1Box3.Enabled = false; MisionCharItem2Box3.Enabled = false; MisionCharItem3Box3.Enabled = false; MisionCharItem4Box3.Enabled = false; MisionCharItem5Box3.Enabled = false; MisionCharItem6Box3.Enabled = false; MisionCharItem7Box3.Enabled = false; MisionCharItem8Box3.Enabled = false; MisionCharBox3.SelectedIndex = 162;
                                MisionCharBox4.Enabled = false; MisionCharSkinBox4.Enabled = false; MisionCharIABox4.Enabled = false; MisionCharItem1Box4.Enabled = false; MisionCharItem2Box4.Enabled = false; MisionCharItem3Box4.Enabled = false; MisionCharItem4Box4.Enabled = false; MisionCharItem5Box4.Enabled = false; MisionCharItem6Box4.Enabled = false; MisionCharItem7Box4.Enabled = false; MisionCharItem8Box4.Enabled = false; MisionCharBox4.SelectedIndex = 162;
                                MisionCharBox5.Enabled = false; MisionCharSkinBox5.Enabled = false; MisionCharIABox5.Enabled = false; MisionCharItem1Box5.Enabled = false; MisionCharItem2Box5.Enabled = false; MisionCharItem3Box5.Enabled = false; MisionCharItem4Box5.Enabled = false; MisionCharItem5Box5.Enabled = false; MisionCharItem6Box5.Enabled = false; MisionCharItem7Box5.Enabled = false; MisionCharItem8Box5.Enabled = false; MisionCharBox5.SelectedIndex = 162;
                                break;
                            // Circuit lists 5 missions over 2 sets and enables all five slots.
                            case "Circuit":
                                for (int i = 0; i < 5; i++)
                                {
                                    MisionOpSelectBox.Items.Add(i + 1);
                                }
                                for (int i = 0; i < 2; i++)
                                {
                                    MisionOpSetBox.Items.Add(i + 1);
                                }
                                OpponentIndex = 0x160;
                                MisionOpSetBox.Enabled = true;
                                MisionCharBox2.Enabled = true; MisionCharSkinBox2.Enabled = true; MisionCharIABox2.Enabled = true; MisionCharItem1Box2.Enabled = true; MisionCharItem2Box2.Enabled = true; MisionCharItem3Box2.Enabled = true; MisionCharItem4Box2.Enabled = true; MisionCharItem5Box2.Enabled = true; MisionCharItem6Box2.Enabled = true; MisionCharItem7Box2.Enabled = true; MisionCharItem8Box2.Enabled = true;
                                MisionCharBox3.Enabled = true; MisionCharSkinBox3.Enabled = true; MisionCharIABox3.Enabled = true; MisionCharItem1Box3.Enabled = true; MisionCharItem2Box3.Enabled = true; MisionCharItem3Box3.Enabled = true; MisionCharItem4Box3.Enabled = true; MisionCharItem5Box3.Enabled = true; MisionCharItem6Box3.Enabled = true; MisionCharItem7Box3.Enabled = true; MisionCharItem8Box3.Enabled = true;
                                MisionCharBox4.Enabled = true; MisionCharSkinBox4.Enabled = true; MisionCharIABox4.Enabled = true; MisionCharItem1Box4.Enabled = true; MisionCharItem2Box4.Enabled = true; MisionCharItem3Box4.Enabled = true; MisionCharItem4Box4.Enabled = true; MisionCharItem5Box4.Enabled = true; MisionCharItem6Box4.Enabled = true; MisionCharItem7Box4.Enabled = true; MisionCharItem8Box4.Enabled = true;
                                MisionCharBox5.Enabled = true; MisionCharSkinBox5.Enabled = true; MisionCharIABox5.Enabled = true; MisionCharItem1Box5.Enabled = true; MisionCharItem2Box5.Enabled = true; MisionCharItem3Box5.Enabled = true; MisionCharItem4Box5.Enabled = true; MisionCharItem5Box5.Enabled = true; MisionCharItem6Box5.Enabled = true; MisionCharItem7Box5.Enabled = true; MisionCharItem8Box5.Enabled = true;
                                break;
                            // Sim Dragon lists 7 entries and uses the single-opponent layout.
                            case "Sim Dragon":
                                for (int i = 0; i < 7; i++)
                                {
                                    MisionOpSelectBox.Items.Add(i + 1);
                                }
                                MisionOpSetBox.Items.Add(1);
                                OpponentIndex = 0x2C;
                                MisionOpSetBox.Enabled = false;
                                MisionCharBox2.Enabled = false; MisionCharSkinBox2.Enabled = false; MisionCharIABox2.Enabled = false; MisionCharItem1Box2.Enabled = false; MisionCharItem2Box2.Enabled = false; MisionCharItem3Box2.Enabled = false; MisionCharItem4Box2.Enabled = false; MisionCharItem5Box2.Enabled = false; MisionCharItem6Box2.Enabled = false; MisionCharItem7Box2.Enabled = false; MisionCharItem8Box2.Enabled = false; MisionCharBox2.SelectedIndex = 162;
                                MisionCharBox3.Enabled = false; MisionCharSkinBox3.Enabled = false; MisionCharIABox3.Enabled = false; MisionCharItem1Box3.Enabled = false; MisionCharItem2Box3.Enabled = false; MisionCharItem3Box3.Enabled = false; MisionCharItem4Box3.Enabled = false; MisionCharItem5Box3.Enabled = false; MisionCharItem6Box3.Enabled = false; MisionCharItem7Box3.Enabled = false; MisionCharItem8Box3.Enabled = false; MisionCharBox3.SelectedIndex = 162;
                                MisionCharBox4.Enabled = false; MisionCharSkinBox4.Enabled = false; MisionCharIABox4.Enabled = false; MisionCharItem1Box4.Enabled = false; MisionCharItem2Box4.Enabled = false; MisionCharItem3Box4.Enabled = false; MisionCharItem4Box4.Enabled = false; MisionCharItem5Box4.Enabled = false; MisionCharItem6Box4.Enabled = false; MisionCharItem7Box4.Enabled = false; MisionCharItem8Box4.Enabled = false; MisionCharBox4.SelectedIndex = 162;
                                MisionCharBox5.Enabled = false; MisionCharSkinBox5.Enabled = false; MisionCharIABox5.Enabled = false; MisionCharItem1Box5.Enabled = false; MisionCharItem2Box5.Enabled = false; MisionCharItem3Box5.Enabled = false; MisionCharItem4Box5.Enabled = false; MisionCharItem5Box5.Enabled = false; MisionCharItem6Box5.Enabled = false; MisionCharItem7Box5.Enabled = false; MisionCharItem8Box5.Enabled = false; MisionCharBox5.SelectedIndex = 162;
                                break;
                        }
                        // A missionSel value not listed adds no items and keeps the previous
                        // OpponentIndex. Unlike MainMissionParam, no message is shown.
                        MisionOpSelectBox.EndUpdate();
                        MisionOpSetBox.EndUpdate();
                        // Selecting mission 0 triggers the fill through the handler. If 0 is
                        // already selected, the fill is called directly.
                        if (MisionOpSelectBox.SelectedIndex != 0) { MisionOpSelectBox.SelectedIndex = 0; return; }
                        else { FillFileBytes(null, null); break; }
                    }
                case "Tournament Unlock":
                    {
                        // These five lists draw on four different name arrays: items, characters
                        // twice, maps and songs.
                        UnlockItem_Byte28.Items.Clear();
                        UnlockItem_Byte28.Items.AddRange(zItemsNames);
                        UnlockItem_Byte34.Items.Clear();
                        UnlockItem_Byte34.Items.AddRange(charaNames);
                        UnlockItem_Byte40.Items.Clear();
                        UnlockItem_Byte40.Items.AddRange(charaNames);
                        UnlockItem_Byte4C.Items.Clear();
                        UnlockItem_Byte4C.Items.AddRange(mapsNames);
                        UnlockItem_Byte58.Items.Clear();
                        UnlockItem_Byte58.Items.AddRange(songsNames);

                        // SetUnlockData is called directly rather than through a selection change,
                        // so it runs once on every open.
                        SetUnlockData(null, null);
                    }
                    return;
                case "Movement":
                    {
                        // The file holds forty 4-byte values from 0x00 to 0x9C, so it must be at
                        // least 0xA0, 160 bytes, long. Nothing after that is read.
                        byte[] FileMovement = File.ReadAllBytes(OpenedTempFile);
                        // Invariant culture keeps the decimal point fixed, whatever the system
                        // locale is.
                        Movement_Byte00.Text = ByteToFloat(FileMovement, 0).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte04.Text = ByteToFloat(FileMovement, 0x04).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte08.Text = ByteToFloat(FileMovement, 0x08).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte0C.Text = ByteToFloat(FileMovement, 0x0C).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte10.Text = ByteToFloat(FileMovement, 0x10).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte14.Text = ByteToFloat(FileMovement, 0x14).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte18.Text = ByteToFloat(FileMovement, 0x18).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte1C.Text = ByteToFloat(FileMovement, 0x1C).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte20.Text = ByteToFloat(FileMovement, 0x20).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte24.Text = ByteToFloat(FileMovement, 0x24).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte28.Text = ByteToFloat(FileMovement, 0x28).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte2C.Text = ByteToFloat(FileMovement, 0x2C).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte30.Text = ByteToFloat(FileMovement, 0x30).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte34.Text = ByteToFloat(FileMovement, 0x34).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte38.Text = ByteToFloat(FileMovement, 0x38).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte3C.Text = ByteToFloat(FileMovement, 0x3C).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte40.Text = ByteToFloat(FileMovement, 0x40).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte44.Text = ByteToFloat(FileMovement, 0x44).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte48.Text = ByteToFloat(FileMovement, 0x48).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte4C.Text = ByteToFloat(FileMovement, 0x4C).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte50.Text = ByteToFloat(FileMovement, 0x50).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte54.Text = ByteToFloat(FileMovement, 0x54).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte58.Text = ByteToFloat(FileMovement, 0x58).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte5C.Text = ByteToFloat(FileMovement, 0x5C).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte60.Text = ByteToFloat(FileMovement, 0x60).ToString(CultureInfo.InvariantCulture);
                        // Offsets 0x64 to 0x70 are read as integers, not floats, so these four
                        // boxes show whole numbers.
                        Movement_Byte64.Text = GetIntFrom4Bytes(0x64, FileMovement).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte68.Text = GetIntFrom4Bytes(0x68, FileMovement).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte6C.Text = GetIntFrom4Bytes(0x6C, FileMovement).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte70.Text = GetIntFrom4Bytes(0x70, FileMovement).ToString(CultureInfo.InvariantCulture);
                        // Float values resume at 0x74 and run to 0x9C.
                        Movement_Byte74.Text = ByteToFloat(FileMovement, 0x74).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte78.Text = ByteToFloat(FileMovement, 0x78).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte7C.Text = ByteToFloat(FileMovement, 0x7C).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte80.Text = ByteToFloat(FileMovement, 0x80).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte84.Text = ByteToFloat(FileMovement, 0x84).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte88.Text = ByteToFloat(FileMovement, 0x88).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte8C.Text = ByteToFloat(FileMovement, 0x8C).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte90.Text = ByteToFloat(FileMovement, 0x90).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte94.Text = ByteToFloat(FileMovement, 0x94).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte98.Text = ByteToFloat(FileMovement, 0x98).ToString(CultureInfo.InvariantCulture);
                        Movement_Byte9C.Text = ByteToFloat(FileMovement, 0x9C).ToString(CultureInfo.InvariantCulture);
                    }
                    return;
                case "Blast 2":
                    {
                        // Only the two character lists are filled here; the button check below
                        // starts the actual data load.
                        Blast2_Byte208.Items.Clear();
                        Blast2_Byte208.Items.AddRange(charaNames);
                        Blast2_Byte20E.Items.Clear();
                        Blast2_Byte20E.Items.AddRange(charaNames);
                        // Checking the button makes its handler load the data. If it is already
                        // checked, the setter is called directly.
                        if (!Tecnica1Btn.Checked) { Tecnica1Btn.Checked = true; return; }
                        else { SetBlast2Index(null,null); break; }
                    }
                case "Ki Blasts":
                    {
                        // The selector is not refilled here, so its items must already exist for
                        // index 0 to be chosen.
                        if (KiBlastSelectorBox.SelectedIndex != 0)
                        {
                            KiBlastSelectorBox.SelectedIndex = 0;
                        }
                        else
                        {
                            SetKiBlast(null, null);
                        }
                    }
                    return;
                case "Special Quotes":
                    {
                        QuotesChara.Items.Clear();
                        QuotesChara.Items.AddRange(charaNames);
                        // The test is written the other way round from the other cases, with the
                        // same effect: ReadQuotes runs exactly once, either directly or through
                        // the selection change.
                        if (QuotesChara.SelectedIndex == 0)
                        {
                            ReadQuotes(null, null);
                            return;
                        }
                        else
                        {
                            QuotesChara.SelectedIndex = 0;
                            return;
                        }
                    }
                case "MainMissionParam":
                    {
                        // The map list is replaced only when at least 39 names are loaded.
                        // Otherwise it keeps its previous items.
                        if (mapsNames.Length >= 39)
                        {
                           
                            MisionMapBox.Items.Clear();
                            MisionMapBox.Items.AddRange(mapsNames);
                        }

                        // The song list is replaced only when at least 24 names are loaded.
                        if (songsNames.Length >= 24)
                        {
                            MisionSongBox.Items.Clear();
                            MisionSongBox.Items.AddRange(songsNames);
                        }

                        // The mission list is held from redrawing while the switch rebuilds it.
                        MisionSelectBox.BeginUpdate();
                        MisionSelectBox.Items.Clear();
                        switch (missionSel)
                        {
                            // Mission100 lists 100 missions and is the only mode that enables the
                            // limit and DP boxes.
                            case "Mission100":
                                for (int i = 0; i < 100; i++)
                                {
                                    MisionSelectBox.Items.Add(i + 1);
                                }
                                // missionIndex is the byte offset where mission records start for
                                // the chosen mode.
                                missionIndex = 0x34;
                                MisionLimitBox.Enabled = true;
                                MisionDPBox.Enabled = true;
                                break;
                            // Survival lists 3 missions with records starting at 0xE0.
                            case "Survival":
                                for (int i = 0; i < 3; i++)
                                {
                                    MisionSelectBox.Items.Add(i + 1);
                                }
                                missionIndex = 0xE0;
                                MisionLimitBox.Enabled = false;
                                MisionDPBox.Enabled = false;
                                break;
                            // Ranking, Challenger and Sim Dragon share missionIndex 0x1C. They
                            // differ only in how many entries are listed: 99, 37 and 7.
                            case "Ranking":
                                for (int i = 0; i < 99; i++)    //Ranking World
                                {
                                    MisionSelectBox.Items.Add(i + 1);
                                }
                                missionIndex = 0x1C;
                                MisionLimitBox.Enabled = false;
                                MisionDPBox.Enabled = false;
                                break;
                            case "Challenger":
                                for (int i = 0; i < 37; i++)    //Challenger Dojo
                                {
                                    MisionSelectBox.Items.Add(i + 1);
                                }
                                missionIndex = 0x1C;
                                MisionLimitBox.Enabled = false;
                                MisionDPBox.Enabled = false;
                                break;
                            // Circuit lists 5 missions with records starting at 0x38.
                            case "Circuit":
                                for (int i = 0; i < 5; i++)
                                {
                                    MisionSelectBox.Items.Add(i + 1);
                                }
                                missionIndex = 0x38;
                                MisionLimitBox.Enabled = false;
                                MisionDPBox.Enabled = false;
                                break;
                            case "Sim Dragon":
                                for (int i = 0; i < 7; i++)
                                {
                                    MisionSelectBox.Items.Add(i + 1);
                                }
                                missionIndex = 0x1C;
                                MisionLimitBox.Enabled = false;
                                MisionDPBox.Enabled = false;
                                break;
                            // Any other missionSel shows a message and stops before a mission is
                            // selected, so SelectMissionMain does not run.
                            default:
                                MessageBox.Show("File not Supported Yet");
                                return;
                        }
                        MisionSelectBox.EndUpdate();
                        // SelectMissionMain loads mission 0 either through the selection change or
                        // by the direct call.
                        if (MisionSelectBox.SelectedIndex != 0) { MisionSelectBox.SelectedIndex = 0; return; }
                        else { SelectMissionMain(null, null); break; }
                    }
                case "progress":
                    {
                        // The character selector and the four restriction lists share charaNames,
                        // so their indices line up.
                        Progress_CharaSelect.Items.Clear();
                        Progress_CharaSelect.Items.AddRange(charaNames);
                        Progress_Restr1.Items.Clear();
                        Progress_Restr1.Items.AddRange(charaNames);
                        Progress_Restr2.Items.Clear();
                        Progress_Restr2.Items.AddRange(charaNames);
                        Progress_Restr3.Items.Clear();
                        Progress_Restr3.Items.AddRange(charaNames);
                        Progress_Restr4.Items.Clear();
                        Progress_Restr4.Items.AddRange(charaNames);

                        // Progress_SelectChara is called directly, not through a selection change.
                        Progress_SelectChara(null, null);
                    }
                    return;
                case "VAG":
                    {
                        // The selector and the parsed audio list are both cleared so that
                        // reopening starts empty, even if the header check fails.
                        AudioSelector.Items.Clear();
                        VAGAudios.Clear();
                        // The first 8 bytes are compared as ASCII against the exact text, case
                        // included. Any other header ends the load with an error.
                        byte[] SCEIHeader = FCode.GetBytesFromFile(OpenedTempFile, 0, 8);
                        if (Encoding.ASCII.GetString(SCEIHeader) == "IECSsreV")
                        {
                            // ReadSCEIData runs only after the header has matched.
                            ReadSCEIData();
                        }else
                        {
                            MessageBox.Show("SCEIVers Identifier not found", "Missing Magic Identifier", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    return;
                case "Cameras":
                    {
                        // The replace selector is reset without returning, so the main selector's
                        // handling below still runs.
                        if (CamEdit_ReplaceSelect.SelectedIndex != 0) { CamEdit_ReplaceSelect.SelectedIndex = 0; }
                        // CamEdit_MainSelect follows the same pattern as the other lists, so
                        // ReadCamera runs once for index 0.
                        if (CamEdit_MainSelect.SelectedIndex != 0)
                        { CamEdit_MainSelect.SelectedIndex = 0; return; }
                        else { ReadCamera(null, null); break; }
                    }
                case "Tournament Opponent":
                    {
                        // Each of the eight lists holds the item names plus a trailing "Blank" at
                        // index zItemsNames.Length, so 350 for a 350-name table. No "Random" entry
                        // is added here, unlike the opponent mission lists.
                        TourOpItem1.Items.Clear();
                        TourOpItem2.Items.Clear();
                        TourOpItem3.Items.Clear();
                        TourOpItem4.Items.Clear();
                        TourOpItem5.Items.Clear();
                        TourOpItem6.Items.Clear();
                        TourOpItem7.Items.Clear();
                        TourOpItem8.Items.Clear();
                        TourOpItem1.Items.AddRange(zItemsNames);
                        TourOpItem2.Items.AddRange(zItemsNames);
                        TourOpItem3.Items.AddRange(zItemsNames);
                        TourOpItem4.Items.AddRange(zItemsNames);
                        TourOpItem5.Items.AddRange(zItemsNames);
                        TourOpItem6.Items.AddRange(zItemsNames);
                        TourOpItem7.Items.AddRange(zItemsNames);
                        TourOpItem8.Items.AddRange(zItemsNames);
                        TourOpItem1.Items.Add("Blank");
                        TourOpItem2.Items.Add("Blank");
                        TourOpItem3.Items.Add("Blank");
                        TourOpItem4.Items.Add("Blank");
                        TourOpItem5.Items.Add("Blank");
                        TourOpItem6.Items.Add("Blank");
                        TourOpItem7.Items.Add("Blank");
                        TourOpItem8.Items.Add("Blank");
                        // SetTourOpValues is called directly once the lists are filled.
                        SetTourOpValues(null, null);
                    }
                    return;
                case "Map Roster":
                    {
                        // Without map names there is nothing to fill the slots with, so the file
                        // is not read.
                        if (mapsNames != null)
                        {
                            MapSlot1.Items.Clear();
                            MapSlot2.Items.Clear();
                            MapSlot3.Items.Clear();
                            MapSlot4.Items.Clear();
                            MapSlot5.Items.Clear();
                            MapSlot6.Items.Clear();
                            MapSlot1.Items.AddRange(mapsNames);
                            MapSlot2.Items.AddRange(mapsNames);
                            MapSlot3.Items.AddRange(mapsNames);
                            MapSlot4.Items.AddRange(mapsNames);
                            MapSlot5.Items.AddRange(mapsNames);
                            MapSlot6.Items.AddRange(mapsNames);
                        }else
                        {
                            MessageBox.Show("Missing 'maps.txt' in 'resources/txt' folder", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        byte[] MRosterData = File.ReadAllBytes(OpenedTempFile);
                        // The first 4 bytes hold the number of maps.
                        MapsAmount.Text = GetIntFrom4Bytes(0, MRosterData).ToString();
                        // GenerateRows runs only after MapsAmount holds the count read from the
                        // file.
                        GenerateRows(null, null);
                    }
                    return;
                case "Song Roster":
                    {
                        songTextList.BeginUpdate();
                        songTextList.Items.Clear();
                        // A missing song name table stops the load with an error, before the file
                        // is read.
                        if (songsNames != null)
                        {
                            SongsSlot.Items.Clear();
                            SongsSlot.Items.AddRange(songsNames);
                        }else
                        {
                            MessageBox.Show("Missing 'songs.txt' in 'resources/txt' folder", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        
                        byte[] SRosterData = File.ReadAllBytes(OpenedTempFile);
                        // The song count is at offset 0, and the song indices start at offset 16,
                        // 4 bytes each. For example, song 2 is read at 16 + 8 = 24.
                        int amountSongsList = GetIntFrom4Bytes(0, SRosterData);
                        SongsTotal.Text = amountSongsList.ToString();
                        // The loop runs amountSongsList times, so the file must hold 16 + 4 ×
                        // count bytes; a count of 10 needs 56 bytes.
                        for (int i = 0; i < amountSongsList; i++)
                        {
                            // Each stored index must be smaller than the number of song names, or
                            // the lookup fails.
                            songTextList.Items.Add(SongsSlot.Items[GetIntFrom4Bytes((16 + (4 * i)), SRosterData)]);
                        }
                        songTextList.EndUpdate();
                    }
                    return;
                case "FOD":
                    {
                        // All five lists are emptied first, and each table type later fills only
                        // its own list.
                        FOD_Table_1_ItemList.Items.Clear();
                        FOD_Table_2_ItemList.Items.Clear();
                        FOD_Table_3_ItemList.Items.Clear();
                        FOD_Table_4_ItemList.Items.Clear();
                        FOD_Table_5_ItemList.Items.Clear();
                        // The whole file is read for the header check, then opened again as a
                        // stream for the table walk.
                        byte[] FodData = File.ReadAllBytes(OpenedTempFile);
                        // Only the first 8 bytes are checked for the FOD marker text. Reading then
                        // starts at offset 8.
                        if (Encoding.ASCII.GetString(FodData, 0, 8).Contains("FOD" + (char)(0x11) + "LIT"))
                        {
                            using (FileStream fs = new FileStream(OpenedTempFile, FileMode.Open, FileAccess.ReadWrite))
                            {
                                using (BinaryReader f = new BinaryReader(fs))
                                {
                                    fs.Seek(0x8, SeekOrigin.Begin);

                                    // Each table starts with an int16 type, where 0 ends the list,
                                    // then an int16 item count, then an int32 that is read and not
                                    // used. The outer loop also stops at the end of the stream.
                                    do
                                    {
                                        // BinaryReader reads little-endian values, so the bytes 02
                                        // 00 give table type 2.
                                        short tableIndicator = f.ReadInt16();

                                        if (tableIndicator == 0x00)
                                        {
                                            break;
                                        }

                                        short tableAmount = f.ReadInt16();
                                        int u1 = f.ReadInt32();
                                        // A table holds tableAmount items, read back to back in
                                        // the layout set by its type.
                                        for (int i = 0; i < tableAmount; i++)
                                        {

                                            int itemindex;
                                            int offset;
                                            // A type other than 2, 3, 4, 6 or 7 reads nothing per
                                            // item, so the next bytes are read as a new table
                                            // header.
                                            switch (tableIndicator)
                                            {
                                                // A type 2 item is an int32 index and an int32
                                                // length, followed by a data block of that length.
                                                case 0x02:
                                                    itemindex = f.ReadInt32();  //04
                                                    offset = f.ReadInt32();     //08

                                                    // Reading the block moves the stream past it; a
                                                    // length of 12 moves the position 12 bytes, to the
                                                    // start of the next item.
                                                    GetIntFromByteArray(f.ReadBytes(offset));

                                                    // Items are labelled by index in three digits, so
                                                    // index 5 becomes "Item 005".
                                                    FOD_Table_1_ItemList.Items.Add("Item " + itemindex.ToString("000"));
                                                    break;
                                                // Types 3 and 4 have an int16 index, a skipped
                                                // int16, an int32 length and a data block of that
                                                // length.
                                                case 0x03:
                                                    {
                                                        short index = f.ReadInt16();
                                                        f.ReadInt16();
                                                        int offset0 = f.ReadInt32();
                                                        // The block length comes from the int32 just before
                                                        // it, so the stream ends up right after the block.
                                                        byte[] data = f.ReadBytes(offset0);
                                                        short u = BitConverter.ToInt16(data, 0);//00
                                                        short u1_ = BitConverter.ToInt16(data, 2);//02
                                                        FOD_Table_2_ItemList.Items.Add("Item " + index.ToString("000"));
                                                    }
                                                    break;
                                                case 0x04:
                                                    short index1 = f.ReadInt16();
                                                    _ = f.ReadInt16();
                                                    int offset2 = f.ReadInt32();
                                                    byte[] data1 = f.ReadBytes(offset2);
                                                    // A type 4 block is an int16 count followed by
                                                    // 24-byte records. For example, a count of 3 covers
                                                    // bytes 2 to 73 of the block.
                                                    short amount = BitConverter.ToInt16(data1, 0x00);
                                                    int dataIndex = 0x02;
                                                    for (int j = 0; j < amount; j++)
                                                    {
                                                        int itemID = BitConverter.ToInt32(data1, dataIndex);
                                                        var sub00 = data1[dataIndex + 4];
                                                        var sub01 = data1[dataIndex + 5];
                                                        var sub02 = data1[dataIndex + 6];
                                                        var sub03 = data1[dataIndex + 7];
                                                        int sub00Array = BitConverter.ToInt32(data1, dataIndex + 8);
                                                        int sub01Array = BitConverter.ToInt32(data1, dataIndex + 12);
                                                        int sub02Array = BitConverter.ToInt32(data1, dataIndex + 16);
                                                        int sub03Array = BitConverter.ToInt32(data1, dataIndex + 20);
                                                        dataIndex = dataIndex + 24;
                                                    }
                                                    // The type 4 label uses the int16 index read before
                                                    // the block, not any ID found inside it.
                                                    FOD_Table_3_ItemList.Items.Add("Item " + index1.ToString("000"));
                                                    break;
                                                // For types 6 and 7, the int32 after the index is
                                                // read but not used to size anything. The data is a
                                                // run of zero-terminated strings, each followed by
                                                // an int16 count of bytes to skip. A count of 0 ends
                                                // the run.
                                                case 0x06:
                                                    short index2 = f.ReadInt16();
                                                    f.ReadInt16();
                                                    int offset4 = f.ReadInt32();

                                                    short lastByte = 00;
                                                    int positionF = -1;
                                                    do
                                                    {
                                                        positionF++;
                                                        String Identifier = "";
                                                        // ReadChar decodes with the reader's default UTF-8
                                                        // encoding, so one char may take more than one byte.
                                                        char letterId = f.ReadChar();
                                                        while (letterId != 00)
                                                        {
                                                            Identifier += letterId.ToString();
                                                            letterId = f.ReadChar();
                                                        }

                                                        // Example: a name, its zero terminator, then an
                                                        // int16 of 3 skips 3 bytes and reads another name.
                                                        // An int16 of 0 stops the run.
                                                        lastByte = f.ReadInt16();
                                                        f.BaseStream.Seek(lastByte, SeekOrigin.Current);

                                                    } while (lastByte != 00);
                                                    FOD_Table_4_ItemList.Items.Add("Item " + index2.ToString("000"));
                                                    break;
                                                // Type 7 uses the same layout and loop as type 6,
                                                // but fills the fifth list.
                                                case 0x07:
                                                    short index3 = f.ReadInt16();
                                                    f.ReadInt16();
                                                    int uOffset = f.ReadInt32();

                                                    short lastByte1 = 00;
                                                    int positionF1 = -1;
                                                    do
                                                    {
                                                        positionF1++;
                                                        String Identifier = "";
                                                        char letterId = f.ReadChar();
                                                        while (letterId != 00)
                                                        {
                                                            Identifier += letterId.ToString();
                                                            letterId = f.ReadChar();
                                                        }

                                                        lastByte1 = f.ReadInt16();
                                                        f.BaseStream.Seek(lastByte1, SeekOrigin.Current);
                                                    } while (lastByte1 != 00);
                                                    FOD_Table_5_ItemList.Items.Add("Item " + index3.ToString("000"));
                                                    break;
                                            }
                                        }
                                    } while (fs.Position != fs.Length);
                                }
                            }

                        }else
                        {
                            MessageBox.Show("File is not Valid FOD", "Wrong Header", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // The tab control is hidden, so no editor is shown for a file with the
                            // wrong header.
                            TabControlManager.Visible = false;
                        }
                    }
                    return;
                case "Character Parameters":
                    {
                        #region Charlist_param Stuff
                        // Every list used as a character picker is cleared and refilled from
                        // charaNames, so the SelectedIndex values set below are character indices.
                        File17Param98.Items.Clear();
                        File17Param99.Items.Clear();
                        File17Param9A.Items.Clear();
                        File17Param9B.Items.Clear();
                        File17ParamA8.Items.Clear();
                        File17ParamA9.Items.Clear();
                        File17ParamAA.Items.Clear();
                        File17ParamAB.Items.Clear();
                        File17ParamB4.Items.Clear();
                        File17ParamB5.Items.Clear();
                        File17ParamB6.Items.Clear();
                        File17ParamB7.Items.Clear();
                        File17ParamB8.Items.Clear();
                        File17ParamB9.Items.Clear();
                        File17ParamBB.Items.Clear();
                        File17ParamBC.Items.Clear();
                        File17ParamBD.Items.Clear();
                        File17ParamBF.Items.Clear();
                        File17ParamC0.Items.Clear();
                        File17ParamC1.Items.Clear();
                        File17ParamC3.Items.Clear();
                        File17ParamC4.Items.Clear();
                        File17ParamC5.Items.Clear();
                        File17Param98.Items.AddRange(charaNames);
                        File17Param99.Items.AddRange(charaNames);
                        File17Param9A.Items.AddRange(charaNames);
                        File17Param9B.Items.AddRange(charaNames);
                        File17ParamA8.Items.AddRange(charaNames);
                        File17ParamA9.Items.AddRange(charaNames);
                        File17ParamAA.Items.AddRange(charaNames);
                        File17ParamAB.Items.AddRange(charaNames);
                        File17ParamB4.Items.AddRange(charaNames);
                        File17ParamB5.Items.AddRange(charaNames);
                        File17ParamB6.Items.AddRange(charaNames);
                        File17ParamB7.Items.AddRange(charaNames);
                        File17ParamB8.Items.AddRange(charaNames);
                        File17ParamB9.Items.AddRange(charaNames);
                        File17ParamBB.Items.AddRange(charaNames);
                        File17ParamBC.Items.AddRange(charaNames);
                        File17ParamBD.Items.AddRange(charaNames);
                        File17ParamBF.Items.AddRange(charaNames);
                        File17ParamC0.Items.AddRange(charaNames);
                        File17ParamC1.Items.AddRange(charaNames);
                        File17ParamC3.Items.AddRange(charaNames);
                        File17ParamC4.Items.AddRange(charaNames);
                        File17ParamC5.Items.AddRange(charaNames);
                        // Values are read one after another from OpenedFile. The order of the
                        // reads must match the file layout byte for byte, so moving a statement
                        // shifts every later field.
                        List<Control> checks = GetAllSubControls(tabControl17);
                        // The original path is opened read-only; the using blocks close it even if
                        // a read fails partway.
                        using (FileStream MainFile = new FileStream(OpenedFile, FileMode.Open, FileAccess.Read))
                        using (BinaryReader MainFile2 = new BinaryReader(MainFile))
                        {
                            TwoBytesFile = processArray(MainFile2.ReadBytes(2));
                            // off picks which byte of the two-byte buffer supplies the next eight
                            // flags.
                            int off = 0;
                            // Bytes 0x00 and 0x01 are bit flags for checkboxes File17Param00_1 to
                            // File17Param01_8.
                            for (int i = 0; i < 2; i++)
                            {
                                // Element bb of the returned array drives the checkbox whose name
                                // ends in bb + 1.
                                bit = ByteToBoolArray(TwoBytesFile, off);
                                off++;
                                for (int bb = 0; bb < 8; bb++)
                                {
                                    (checks.Find(x => x.Name.Equals("File17Param0" + i.ToString("X") + "_" + (bb + 1))) as CheckBox).Checked = bit[bb];
                                }
                            }
                            // The bytes at 0x02 and 0x03 are used directly as list indices, so
                            // each list must have more entries than the stored value.
                            File17Param02.SelectedIndex = MainFile2.ReadByte();
                            File17Param03.SelectedIndex = MainFile2.ReadByte();
                            // Offsets 0x04, 0x08 and 0x0C hold floats.
                            for (int i = 0; i < 3; i++)
                            {
                                // The name is built from the offset in hex: i = 2 gives 4 + 8 =
                                // 12, or "C", so the box is File17Param0C.
                                FourBytesFile = processArray(MainFile2.ReadBytes(4));
                                (checks.Find(x => x.Name.Equals("File17Param0" + (4 + (i * 4)).ToString("X"))) as TextBox).Text = BitConverter.ToSingle(FourBytesFile, 0).ToString(CultureInfo.InvariantCulture);
                            }
                            // Offsets 0x10 to 0x1B hold 96 bit flags. Byte i + 4y maps to the
                            // checkbox name suffix in hex, for example y = 2 and i = 3 gives
                            // File17Param1B.
                            for (int y = 0; y < 3; y++)//Declarar todos los bytes de checkbox de una los triplos de 4
                            {
                                // Each pass reads one 4-byte group, and the inner loop splits it
                                // into four bytes of eight flags each.
                                FourBytesFile = processArray(MainFile2.ReadBytes(4));
                                //Indice de uint
                                int off1 = 0;
                                for (int i = 0; i < 4; i++) //Cada uno de los tetrabyte
                                {
                                    bit = ByteToBoolArray(FourBytesFile, off1); //Hago un cacho de array de bits por cada 1 byte
                                    off1++;
                                    for (int bb = 0; bb < 8; bb++)  //Cada uno de los pares de 8 checkbox
                                    {
                                        (checks.Find(x => x.Name.Equals("File17Param1" + ((i+(4 * y))).ToString("X") + "_" + (bb + 1))) as CheckBox).Checked = bit[bb];
                                    }
                                }
                            }
                            // Offsets 0x1C, 0x20 and 0x24 hold ints.
                            for (int i = 0; i < 3; i++)
                            {
                                // 28 + 4i gives 0x1C, 0x20 and 0x24, so the boxes are
                                // File17Param1C, File17Param20 and File17Param24.
                                FourBytesFile = processArray(MainFile2.ReadBytes(4));
                                (checks.Find(x => x.Name.Equals("File17Param" + (28 + (i * 4)).ToString("X"))) as TextBox).Text = BitConverter.ToInt32(FourBytesFile,0).ToString();
                            }
                            FourBytesFile = processArray(MainFile2.ReadBytes(4));
                            // The stored value is divided by 20000 to get the list index. For
                            // example, 60000 selects index 2; the remainder is dropped.
                            File17Param28.SelectedIndex = BitConverter.ToInt32(FourBytesFile, 0)/20000;
                            FourBytesFile = processArray(MainFile2.ReadBytes(4));
                            // The value at 0x2C goes through the same division by 20000.
                            File17Param2C.SelectedIndex = BitConverter.ToInt32(FourBytesFile, 0) / 20000;
                            // Offsets 0x30 to 0x4C hold ints, and 0x50 and 0x54 hold floats.
                            for (int i = 0; i < 8; i++)
                            {
                                // 48 + 4i steps from 0x30 to 0x4C; i = 7 gives 76, so the box is
                                // File17Param4C.
                                FourBytesFile = processArray(MainFile2.ReadBytes(4));
                                (checks.Find(x => x.Name.Equals("File17Param" + (48 + (i * 4)).ToString("X"))) as TextBox).Text = BitConverter.ToInt32(FourBytesFile, 0).ToString();
                            }
                            for (int i = 0; i < 2; i++)
                            {
                                // 80 + 4i gives 0x50 and 0x54.
                                FourBytesFile = processArray(MainFile2.ReadBytes(4));
                                (checks.Find(x => x.Name.Equals("File17Param" + (80 + (i * 4)).ToString("X"))) as TextBox).Text = BitConverter.ToSingle(FourBytesFile, 0).ToString(CultureInfo.InvariantCulture);
                            }
                            // The four single bytes at 0x58 to 0x5B are used directly as list
                            // indices.
                            File17Param58.SelectedIndex = MainFile2.ReadByte();
                            File17Param59.SelectedIndex = MainFile2.ReadByte();
                            File17Param5A.SelectedIndex = MainFile2.ReadByte();
                            File17Param5B.SelectedIndex = MainFile2.ReadByte();
                            // Offsets 0x5C to 0x6C hold floats. Then come int16 values at 0x70 and
                            // 0x72, floats at 0x74 to 0x7C, and int16 values at 0x80 and 0x82.
                            for (int i = 0; i < 5; i++)
                            {
                                // 92 + 4i steps from 0x5C to 0x6C.
                                FourBytesFile = processArray(MainFile2.ReadBytes(4));
                                (checks.Find(x => x.Name.Equals("File17Param" + (92 + (i * 4)).ToString("X"))) as TextBox).Text = BitConverter.ToSingle(FourBytesFile, 0).ToString(CultureInfo.InvariantCulture);
                            }
                            TwoBytesFile = processArray(MainFile2.ReadBytes(2));
                            File17Param70.Text = BitConverter.ToInt16(TwoBytesFile, 0).ToString(); //70-71
                            TwoBytesFile = processArray(MainFile2.ReadBytes(2));
                            File17Param72.Text = BitConverter.ToInt16(TwoBytesFile, 0).ToString(); //72-73

                            for (int i = 0; i < 3; i++)
                            {
                                // 116 + 4i gives 0x74, 0x78 and 0x7C.
                                FourBytesFile = processArray(MainFile2.ReadBytes(4));
                                (checks.Find(x => x.Name.Equals("File17Param" + (116 + (i * 4)).ToString("X"))) as TextBox).Text = BitConverter.ToSingle(FourBytesFile, 0).ToString(CultureInfo.InvariantCulture);
                            }
                            TwoBytesFile = processArray(MainFile2.ReadBytes(2));
                            File17Param80.Text = BitConverter.ToInt16(TwoBytesFile, 0).ToString(); //80-81
                            TwoBytesFile = processArray(MainFile2.ReadBytes(2));
                            File17Param82.Text = BitConverter.ToInt16(TwoBytesFile, 0).ToString(); //82-83

                            for (int i = 0; i < 20; i++) //    0x84 - 0x97
                            {
                                // Each of the twenty lists File17Param84 to File17Param97 takes
                                // one byte as its index, used directly except at 0x89.
                                var CBox = (checks.Find(x => x.Name.Equals("File17Param" + (0x84 + i).ToString("X"))) as ComboBox);
                                byte Comp =  MainFile2.ReadByte();
                                // Any non-zero value at 0x89 is shown as 1.
                                if (CBox.Name == "File17Param89" && Comp != 0x00)//Para evitar el problema de los 2 Supers xMove, ponerlo por defecto siempre. Más que todo para evitar que el programa considere la edición de estos slots como torneo/historia
                                {
                                    Comp = 0x01;
                                }
                                CBox.SelectedIndex = Comp;
                            }
                            for (int i = 0; i < 4; i++) //    0x98 - 0x9B
                            {
                                var CBox2 = (checks.Find(x => x.Name.Equals("File17Param" + (0x98 + i).ToString("X"))) as ComboBox);
                                var Item = MainFile2.ReadByte();
                                // A byte past the end of the list is clamped to the last item. For
                                // example, 250 against a 200-item list selects 199.
                                if (Item <= CBox2.Items.Count - 1)
                                {
                                    CBox2.SelectedIndex = Item;
                                }else
                                {
                                    CBox2.SelectedIndex = CBox2.Items.Count - 1;
                                }
                                
                            }
                            // Raw byte values are shown as decimal text, so 0xFF appears as "255".
                            for (int i = 0; i < 4; i++) //    0x9C - 0x9F
                            {
                                (checks.Find(x => x.Name.Equals("File17Param" + (0x9C + i).ToString("X"))) as TextBox).Text = MainFile2.ReadByte().ToString();
                            }
                            // These eight bytes go straight into SelectedIndex, without the clamp
                            // used just before and after them.
                            for (int i = 0; i < 8; i++) //    0xA0 - 0xA7
                            {
                                (checks.Find(x => x.Name.Equals("File17Param" + (0xA0 + i).ToString("X"))) as ComboBox).SelectedIndex = MainFile2.ReadByte();
                            }
                            for (int i = 0; i < 5; i++) //    0xA8 - 0xAC
                            {
                                // Bytes 0xA8 to 0xAC are clamped to each list's last item, like
                                // 0x98 to 0x9B.
                                var CBox2 = (checks.Find(x => x.Name.Equals("File17Param" + (0xA8 + i).ToString("X"))) as ComboBox);
                                var Item = MainFile2.ReadByte();
                                if (Item <= CBox2.Items.Count - 1)
                                {
                                    CBox2.SelectedIndex = Item;
                                }
                                else
                                {
                                    CBox2.SelectedIndex = CBox2.Items.Count - 1;
                                }
                            }
                            // A single byte at 0xAD gives eight flags, and element i drives the
                            // checkbox with suffix i + 1.
                            bit = ByteToBoolArray(MainFile2.ReadBytes(1), 0);
                            for (int i = 0; i < 8; i++) //    0xAD - Bitflag
                            {
                                (checks.Find(x => x.Name.Equals("File17ParamAD_" + (i+1))) as CheckBox).Checked = bit[i];
                            }
                            // Bytes 0xAE to 0xB0 are shown as decimal text.
                            for (int i = 0; i < 3; i++) //    0xAE - 0xB0
                            {
                                (checks.Find(x => x.Name.Equals("File17Param" + (0xAE + i).ToString("X"))) as TextBox).Text = MainFile2.ReadByte().ToString();
                            }
                            // Bytes 0xB1 to 0xB3 are used directly as list indices.
                            for (int i = 0; i < 3; i++) //    0xB1 - 0xB3
                            {
                                (checks.Find(x => x.Name.Equals("File17Param" + (0xB1 + i).ToString("X"))) as ComboBox).SelectedIndex = MainFile2.ReadByte();
                            }
                            // Bytes 0xB4 to 0xB9 are clamped the same way as 0x98.
                            for (int i = 0; i < 6; i++) //    0xB4 - 0xB9
                            {
                                var CBox2 = (checks.Find(x => x.Name.Equals("File17Param" + (0xB4 + i).ToString("X"))) as ComboBox);
                                var Item = MainFile2.ReadByte();
                                if (Item <= CBox2.Items.Count - 1)
                                {
                                    CBox2.SelectedIndex = Item;
                                }
                                else
                                {
                                    CBox2.SelectedIndex = CBox2.Items.Count - 1;
                                }
                            }
                            // Byte 0xBA is skipped.
                            MainFile2.ReadByte();
                            // Three groups of three bytes start at 0xBB, 0xBF and 0xC3. The byte
                            // after each group is skipped, the last one being 0xC6.
                            for (int i = 0; i < 3; i++) //    0xBB - 0xC5
                            {
                                for (int Ab = 0; Ab < 3; Ab++)
                                {
                                    // The name advances by 4 per group: i = 1 and Ab = 2 give 0xBB
                                    // + 4 + 2 = 0xC1, so the box is File17ParamC1.
                                    var CBox2 = (checks.Find(x => x.Name.Equals("File17Param" + (0xBB + (i * 4) + Ab).ToString("X"))) as ComboBox);
                                    var Item = MainFile2.ReadByte();
                                    if (Item <= CBox2.Items.Count - 1)
                                    {
                                        CBox2.SelectedIndex = Item;
                                    }
                                    else
                                    {
                                        CBox2.SelectedIndex = CBox2.Items.Count - 1;
                                    }
                                }
                                // This read keeps the stream aligned with the 4-byte group
                                // spacing.
                                MainFile2.ReadByte();
                            }
                            // The byte is scaled by 0.01. For example, 150 is shown as 1.5.
                            File17ParamC7.Text = (MainFile2.ReadByte() * 0.01).ToString(CultureInfo.InvariantCulture); //0xC7
                            // The float at 0xC8 is the last value read, and nothing from 0xCC on
                            // is looked at.
                            FourBytesFile = processArray(MainFile2.ReadBytes(4));
                            File17ParamC8.Text = BitConverter.ToSingle(FourBytesFile, 0).ToString(CultureInfo.InvariantCulture); //C8-C9
                        }
                        #endregion
                    }
                    return;
                // Any other type string leaves every control as it was.
                default:
                    return;
            }
        }
    }
}
