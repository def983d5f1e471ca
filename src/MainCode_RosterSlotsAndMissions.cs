/*
 * Keeps roster sub-slot choices, character reference data and mission records in step with the
 * binary temp file being edited. When a sub-slot combo changes, CambiarCasillaSecundaria swaps the
 * portrait and updates one of seven form-level counters, ContadorSubCasilla1 to 7, which keep
 * their values between events. It then passes both that counter and the chosen index to
 * UpdateIntInFile, at a position built from the selected row, the column and the sub-slot.
 * ReferenceSelectChar and SelectMissionMain go the other way: they read fixed-size fields at a
 * position set by the selected list entry and push them into combos and text boxes. All three rely
 * on OpenedFile or OpenedTempFile already naming a loaded file, and the roster handler also needs
 * RosterFila to hold a selection, because its index feeds the write position.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        /// <summary>
        /// Handles a change in a roster sub-slot combo. It updates the portrait, keeps a per-column
        /// count of occupied sub-slots, and writes both the count and the selected index into the
        /// open temp file for the selected row.
        /// </summary>
        private void CambiarCasillaSecundaria(Object sender, EventArgs e)
        {
            // The cast uses as, so if this handler is ever attached to a control that is not a
            // ComboBox, CB is null and reading Name on the next line throws a
            // NullReferenceException rather than a cast error.
            ComboBox CB = sender as ComboBox;
            // The name alone picks the column, the sub-slot and the switch case below, and the
            // combo's position on the form plays no part, so renaming a combo changes which block
            // and which counter it touches.
            string a = CB.Name;
            // SelectedIndex is -1 when the combo has no selection, and the image path then ends in
            // "-1.png", which must exist for the method to get past the image load. Because -1 is
            // not 0, the case logic treats it as a filled sub-slot and -1 is what gets written.
            int ID = CB.SelectedIndex;

            // The combo's grandparent decides whether the slot is active. When it is disabled,
            // only the placeholder image is shown and nothing is written to the file.
            Control disable = CB.Parent.Parent;

            // Only the last character of each half of the name is used, so "SubCasilla3_5" gives f
            // = '3' and c = '5'. This supports single-digit numbers only, and every combo bound
            // here must follow the SubCasillaN_M pattern.
            char f = a.Split('_')[0].Last();
            // Split('_')[1] needs at least one underscore in the name; without one the array has a
            // single element and this line throws IndexOutOfRangeException before any image or
            // file is touched.
            char c = a.Split('_')[1].Last();

            // The portrait is found by name in TabPage_Roster, so each combo needs a PictureBox
            // named "RosterImgPJ" + f + "_" + c on that tab. If none exists, Mini is null and
            // setting its Image below throws.
            PictureBox Mini = TabPage_Roster.Controls["RosterImgPJ" + f + "_" + c] as PictureBox;

            // The image set folder comes from MinisAssets, indexed by Settings._assets minus one,
            // so _assets is 1-based. A value of 0 would index -1 and throw. Each list index maps
            // to "<index>.png" in that folder.
            string ImgPath = Path.Combine(ExePath, "resource/images/" + MinisAssets[Settings._assets - 1] + "/" + ID + ".png");
            // Image 164 of the same set is shown when the slot is disabled or cleared.
            string Fixed = Path.Combine(ExePath, "resource/images/" + (MinisAssets[Settings._assets - 1]) + "/164.png");

            // Control.Enabled reads false when the grandparent or any container above it is
            // disabled, so disabling one outer panel is enough to stop every combo inside it from
            // changing the counters or the file.
            if (disable.Enabled == false)
            {
                // A disabled slot leaves the counters and the file untouched.
                Mini.Image = Image.FromFile(Fixed);
            }
            else
            {
                // Byte offset of character block f within a row: header plus (f - 1) blocks. For
                // example, f = 3 gives RosterHeaderLength + 2 * RosterCharaLength.
                // Char.GetNumericValue returns -1 for a non-digit, which would move the offset
                // before the header.
                int Offset = RosterHeaderLength + (RosterCharaLength * ((int)Char.GetNumericValue(f) - 1));

                // OffTemp stays 0 only when the name matches no case below; the two writes after
                // the switch still run, so the ID lands at byte 0 of the character block and Cont
                // is written as 0.
                int OffTemp = 0;
                // Each case sets Cont from the column counter after that counter has been changed,
                // so the value written reflects the selection just made rather than the previous
                // one.
                int Cont = 0;

                // The image for the selected index is loaded before the switch. For ID 0 the
                // switch then replaces it with the fixed image, so file 0.png is still read and
                // must exist.
                Mini.Image = Image.FromFile(ImgPath);

                // For the counter and the write position to refer to the same column, the digits
                // taken into f and c must match the case label. Each case sets OffTemp to 12 + 4 *
                // (c - 1), adjusts the counter of column f and copies it into Cont.
                switch (a)
                {
                    #region SubCasilla_1

                    // RosterImgPJ1_1, named in this case's else branch, is the same PictureBox
                    // that Mini was looked up as, so the fixed image set there replaces the 0.png
                    // image loaded just before the switch.
                    case "SubCasilla1_1":
                        OffTemp = 12;

                        // Choosing any non-empty entry raises the column counter to at least c +
                        // 1, here 2. It never lowers it, so filling a lower slot after a higher
                        // one keeps the higher count.
                        if (ID != 0)
                        {
                            // No case ever assigns 1: the smallest raise is to 2 and clearing
                            // sub-slot 1 goes straight to 0. As far as this method goes, a column
                            // counter is therefore 0 or a value from 2 to 7.
                            if (ContadorSubCasilla1 < 2)
                                ContadorSubCasilla1 = 2;
                        }
                        else
                        {
                            // This branch only runs with ID == 0. The counter drops only when this
                            // slot was inside the counted range (counter >= 2). Clearing sub-slot
                            // 1 resets the column to 0, not 1, so the file then reports no filled
                            // sub-slots even if higher ones still hold values.
                            if (ID == 0 && ContadorSubCasilla1 >= 2 || ID == 162 && ContadorSubCasilla1 >= 2)
                            {
                                ContadorSubCasilla1 = 0;

                                // Both branches load the same fixed image, so the inner test only
                                // decides whether the counter changes; the portrait ends up the
                                // same either way.
                                RosterImgPJ1_1.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                // Reached when the counter is below 2, so clearing an already
                                // uncounted first sub-slot leaves the counter, and the value
                                // written with it, unchanged.
                                RosterImgPJ1_1.Image = Image.FromFile(Fixed);
                            }
                        }

                        // Cont holds the column counter after the update and is written to the
                        // file alongside the ID. For example, filling sub-slots 1 to 3 gives 4,
                        // then clearing sub-slot 3 gives 3.
                        Cont = ContadorSubCasilla1;

                        // Leaving the switch leads straight to the two writes, which use this
                        // case's OffTemp of 12 and the Cont just taken.
                        break;

                    case "SubCasilla1_2":
                        // Sub-slot 2 keeps the counter at or above 3. Clearing it while the
                        // counter is 3 or more sets it to 2, which cuts off every slot after it.
                        OffTemp = 16;

                        // Example: with only sub-slot 1 filled the counter is 2; picking any
                        // non-zero entry here raises it to 3, and 3 is written along with the ID
                        // at offset 16.
                        if (ID != 0)
                        {
                            if (ContadorSubCasilla1 < 3)
                                ContadorSubCasilla1 = 3;
                        }
                        else
                        {
                            // Example: with sub-slots 1 to 4 filled the counter is 5. Clearing
                            // sub-slot 2 sets it to 2, so the file reports only sub-slot 1,
                            // although the indexes for sub-slots 3 and 4 are still in the block at
                            // offsets 20 and 24.
                            if (ID == 0 && ContadorSubCasilla1 >= 3 || ID == 162 && ContadorSubCasilla1 >= 3)
                            {
                                ContadorSubCasilla1 = 2;

                                RosterImgPJ1_2.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ1_2.Image = Image.FromFile(Fixed);
                            }
                        }

                        // The counter is indexed by column only, not by row, and nothing in this
                        // method resets it when RosterFila changes. A count built while editing
                        // one row is therefore the starting point for writes on the next row
                        // chosen.
                        Cont = ContadorSubCasilla1;

                        break;

                    case "SubCasilla1_3":
                        // Sub-slot 3: raises the counter to at least 4. Clearing it sets the
                        // counter to 3 when it was 4 or higher.
                        OffTemp = 20;

                        // Example: if sub-slot 5 was filled earlier the counter is already 6, so
                        // filling sub-slot 3 now leaves it at 6 and 6 is written again next to the
                        // new ID.
                        if (ID != 0)
                        {
                            if (ContadorSubCasilla1 < 4)
                                ContadorSubCasilla1 = 4;
                        }
                        else
                        {
                            // Example: clearing this sub-slot with the counter at 6 lowers it to
                            // 3, which also drops sub-slots 4 and 5 from the count without
                            // touching their stored indexes.
                            if (ID == 0 && ContadorSubCasilla1 >= 4 || ID == 162 && ContadorSubCasilla1 >= 4)
                            {
                                ContadorSubCasilla1 = 3;

                                RosterImgPJ1_3.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ1_3.Image = Image.FromFile(Fixed);
                            }
                        }

                        // After a fill Cont is at least 4. After a clear it is 3 if the counter
                        // was lowered, and otherwise the lower value it already held.
                        Cont = ContadorSubCasilla1;

                        break;

                    case "SubCasilla1_4":
                        // Sub-slot 4: raises the counter to at least 5. Clearing it sets the
                        // counter to 4 when it was 5 or higher.
                        OffTemp = 24;

                        // A counter of 5 covers sub-slots 1 to 4. The raise only happens while the
                        // counter is still below 5, that is, while neither this sub-slot nor a
                        // later one has been counted.
                        if (ID != 0)
                        {
                            if (ContadorSubCasilla1 < 5)
                                ContadorSubCasilla1 = 5;
                        }
                        else
                        {
                            // Example: clearing sub-slot 4 with the counter at 7 gives 4, so
                            // sub-slots 5 and 6 stop being counted as well.
                            if (ID == 0 && ContadorSubCasilla1 >= 5 || ID == 162 && ContadorSubCasilla1 >= 5)
                            {
                                ContadorSubCasilla1 = 4;

                                RosterImgPJ1_4.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ1_4.Image = Image.FromFile(Fixed);
                            }
                        }

                        // Cont is written 4 bytes into the block, and the ID of this sub-slot at
                        // offset 24, so the two values never overlap.
                        Cont = ContadorSubCasilla1;

                        break;

                    case "SubCasilla1_5":
                        // Sub-slot 5: raises the counter to at least 6. Clearing it sets the
                        // counter to 5 when it was 6 or higher.
                        OffTemp = 28;

                        // Example: a counter of 2, with only sub-slot 1 counted, jumps to 6 when
                        // sub-slot 5 is filled, even if sub-slots 2 to 4 are still empty.
                        if (ID != 0)
                        {
                            if (ContadorSubCasilla1 < 6)
                                ContadorSubCasilla1 = 6;
                        }
                        else
                        {
                            // Clearing sub-slot 5 with the counter at 6 gives 5; with the counter
                            // at 7 it also gives 5, which uncounts sub-slot 6.
                            if (ID == 0 && ContadorSubCasilla1 >= 6 || ID == 162 && ContadorSubCasilla1 >= 6)
                            {
                                ContadorSubCasilla1 = 5;

                                RosterImgPJ1_5.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ1_5.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla1;

                        break;

                    case "SubCasilla1_6":
                        // Sub-slot 6 is the last, so the counter tops out at 7 for a column.
                        // Clearing it sets the counter back to 6.
                        OffTemp = 32;

                        // From any counter below 7, filling sub-slot 6 sets exactly 7; a counter
                        // already at 7 or more is left as is.
                        if (ID != 0)
                        {
                            if (ContadorSubCasilla1 < 7)
                                ContadorSubCasilla1 = 7;
                        }
                        else
                        {
                            // Clearing the last sub-slot lowers the counter by one at most, so
                            // sub-slots 1 to 5 keep being counted.
                            if (ID == 0 && ContadorSubCasilla1 >= 7 || ID == 162 && ContadorSubCasilla1 >= 7)
                            {
                                ContadorSubCasilla1 = 6;

                                RosterImgPJ1_6.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ1_6.Image = Image.FromFile(Fixed);
                            }
                        }

                        // After filling this sub-slot Cont is 7, and the ID goes to offset 32, the
                        // highest sub-slot offset in the block.
                        Cont = ContadorSubCasilla1;

                        break;
                    #endregion

                    #region SubCasilla_2

                    case "SubCasilla2_1":
                        // Column 2 follows the same counter rules as column 1, using
                        // ContadorSubCasilla2. Sub-slot offsets run from 12 to 32 in steps of 4.
                        OffTemp = 12;

                        // ContadorSubCasilla2 is separate from column 1's counter, so changes here
                        // never alter what column 1 writes; each counter reaches its own block
                        // through Offset, which is built from f.
                        if (ID != 0)
                        {
                            if (ContadorSubCasilla2 < 2)
                                ContadorSubCasilla2 = 2;
                        }
                        else
                        {
                            // As in column 1, clearing sub-slot 1 drops any counter of 2 or more
                            // straight to 0, whatever sub-slots 2 to 6 of this column hold.
                            if (ID == 0 && ContadorSubCasilla2 >= 2 || ID == 162 && ContadorSubCasilla2 >= 2)
                            {
                                ContadorSubCasilla2 = 0;

                                RosterImgPJ2_1.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ2_1.Image = Image.FromFile(Fixed);
                            }
                        }

                        // For f = 2, Offset is RosterHeaderLength + RosterCharaLength, so in row 0
                        // this counter lands at RosterHeaderLength + RosterCharaLength + 4.
                        Cont = ContadorSubCasilla2;

                        break;

                    case "SubCasilla2_2":
                        OffTemp = 16;

                        if (ID != 0)
                        {
                            // Example: a counter of 0 goes to 3 when sub-slot 2 is filled before
                            // sub-slot 1, so the written count already includes the empty first
                            // sub-slot.
                            if (ContadorSubCasilla2 < 3)
                                ContadorSubCasilla2 = 3;
                        }
                        else
                        {
                            // Clearing sub-slot 2 with the counter at 2 or below takes the else
                            // branch and leaves the counter as it was.
                            if (ID == 0 && ContadorSubCasilla2 >= 3 || ID == 162 && ContadorSubCasilla2 >= 3)
                            {
                                ContadorSubCasilla2 = 2;

                                RosterImgPJ2_2.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ2_2.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla2;

                        break;

                    case "SubCasilla2_3":
                        OffTemp = 20;

                        if (ID != 0)
                        {
                            // Example: filling sub-slot 3 of column 2 from a counter of 3 raises
                            // it to 4, and the ID goes to offset 20.
                            if (ContadorSubCasilla2 < 4)
                                ContadorSubCasilla2 = 4;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla2 >= 4 || ID == 162 && ContadorSubCasilla2 >= 4)
                            {
                                ContadorSubCasilla2 = 3;

                                RosterImgPJ2_3.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ2_3.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla2;

                        break;

                    case "SubCasilla2_4":
                        OffTemp = 24;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla2 < 5)
                                ContadorSubCasilla2 = 5;
                        }
                        else
                        {
                            // Example: with the counter at 7, clearing sub-slot 4 gives 4, so
                            // sub-slots 5 and 6 of column 2 stop being counted.
                            if (ID == 0 && ContadorSubCasilla2 >= 5 || ID == 162 && ContadorSubCasilla2 >= 5)
                            {
                                ContadorSubCasilla2 = 4;

                                RosterImgPJ2_4.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ2_4.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla2;

                        break;

                    case "SubCasilla2_5":
                        OffTemp = 28;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla2 < 6)
                                ContadorSubCasilla2 = 6;
                        }
                        else
                        {
                            // Clearing sub-slot 5 only changes the counter when it is 6 or 7; at 5
                            // or below it stays put.
                            if (ID == 0 && ContadorSubCasilla2 >= 6 || ID == 162 && ContadorSubCasilla2 >= 6)
                            {
                                ContadorSubCasilla2 = 5;

                                RosterImgPJ2_5.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ2_5.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla2;

                        break;

                    case "SubCasilla2_6":
                        OffTemp = 32;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla2 < 7)
                                ContadorSubCasilla2 = 7;
                        }
                        else
                        {
                            // With the counter at 7, clearing sub-slot 6 gives 6, the only step
                            // down this case can make.
                            if (ID == 0 && ContadorSubCasilla2 >= 7 || ID == 162 && ContadorSubCasilla2 >= 7)
                            {
                                ContadorSubCasilla2 = 6;

                                RosterImgPJ2_6.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ2_6.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla2;

                        break;
                    #endregion

                    #region SubCasilla_3

                    // Column 3 uses ContadorSubCasilla3 with the same thresholds: sub-slot c
                    // raises it to c + 1 and clearing lowers it to c (0 for sub-slot 1).
                    case "SubCasilla3_1":
                        // In row 0, sub-slot 1 of column 3 writes its ID at offset 12 of the block
                        // that starts at RosterHeaderLength + 2 * RosterCharaLength.
                        OffTemp = 12;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla3 < 2)
                                ContadorSubCasilla3 = 2;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla3 >= 2 || ID == 162 && ContadorSubCasilla3 >= 2)
                            {
                                // Setting 0 here also uncounts sub-slots 2 to 6 of column 3, even
                                // when they still hold entries.
                                ContadorSubCasilla3 = 0;

                                RosterImgPJ3_1.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ3_1.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla3;

                        break;

                    case "SubCasilla3_2":
                        OffTemp = 16;

                        if (ID != 0)
                        {
                            // Example: a counter of 2 becomes 3 when sub-slot 2 of column 3 is
                            // filled; a counter of 5 stays 5.
                            if (ContadorSubCasilla3 < 3)
                                ContadorSubCasilla3 = 3;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla3 >= 3 || ID == 162 && ContadorSubCasilla3 >= 3)
                            {
                                ContadorSubCasilla3 = 2;

                                RosterImgPJ3_2.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ3_2.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla3;

                        break;

                    case "SubCasilla3_3":
                        OffTemp = 20;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla3 < 4)
                                ContadorSubCasilla3 = 4;
                        }
                        else
                        {
                            // Example: counter 4 with sub-slot 3 cleared gives 3. Counter 3 with
                            // the same clear stays 3, because the test needs 4 or more.
                            if (ID == 0 && ContadorSubCasilla3 >= 4 || ID == 162 && ContadorSubCasilla3 >= 4)
                            {
                                ContadorSubCasilla3 = 3;

                                RosterImgPJ3_3.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ3_3.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla3;

                        break;

                    case "SubCasilla3_4":
                        OffTemp = 24;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla3 < 5)
                                ContadorSubCasilla3 = 5;
                        }
                        else
                        {
                            // Example: clearing sub-slot 4 with the counter at 6 gives 4, which
                            // removes sub-slot 5 from the count too.
                            if (ID == 0 && ContadorSubCasilla3 >= 5 || ID == 162 && ContadorSubCasilla3 >= 5)
                            {
                                ContadorSubCasilla3 = 4;

                                RosterImgPJ3_4.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ3_4.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla3;

                        break;

                    case "SubCasilla3_5":
                        OffTemp = 28;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla3 < 6)
                                ContadorSubCasilla3 = 6;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla3 >= 6 || ID == 162 && ContadorSubCasilla3 >= 6)
                            {
                                ContadorSubCasilla3 = 5;

                                RosterImgPJ3_5.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ3_5.Image = Image.FromFile(Fixed);
                            }
                        }

                        // After a fill Cont is at least 6 here, and the ID goes to offset 28 of
                        // column 3's block.
                        Cont = ContadorSubCasilla3;

                        break;

                    case "SubCasilla3_6":
                        OffTemp = 32;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla3 < 7)
                                ContadorSubCasilla3 = 7;
                        }
                        else
                        {
                            // Only a counter of 7 or more is lowered here, to 6; any smaller
                            // counter already excludes sub-slot 6 and is kept.
                            if (ID == 0 && ContadorSubCasilla3 >= 7 || ID == 162 && ContadorSubCasilla3 >= 7)
                            {
                                ContadorSubCasilla3 = 6;

                                RosterImgPJ3_6.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ3_6.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla3;

                        break;
                    #endregion

                    #region SubCasilla_4

                    // Column 4 uses ContadorSubCasilla4 with the same thresholds and offsets as
                    // the other columns.
                    case "SubCasilla4_1":
                        // For f = 4, Offset is RosterHeaderLength + 3 * RosterCharaLength. Row 1
                        // adds 7 * RosterCharaLength, so the block then starts at
                        // RosterHeaderLength + 10 * RosterCharaLength.
                        OffTemp = 12;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla4 < 2)
                                ContadorSubCasilla4 = 2;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla4 >= 2 || ID == 162 && ContadorSubCasilla4 >= 2)
                            {
                                // Zero here means the file reports no counted sub-slots for column
                                // 4 in the selected row.
                                ContadorSubCasilla4 = 0;

                                RosterImgPJ4_1.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ4_1.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla4;

                        break;

                    case "SubCasilla4_2":
                        OffTemp = 16;

                        if (ID != 0)
                        {
                            // Example: a counter of 0 becomes 3 and a counter of 4 stays 4 when
                            // sub-slot 2 of column 4 is filled.
                            if (ContadorSubCasilla4 < 3)
                                ContadorSubCasilla4 = 3;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla4 >= 3 || ID == 162 && ContadorSubCasilla4 >= 3)
                            {
                                ContadorSubCasilla4 = 2;

                                RosterImgPJ4_2.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ4_2.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla4;

                        break;

                    case "SubCasilla4_3":
                        OffTemp = 20;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla4 < 4)
                                ContadorSubCasilla4 = 4;
                        }
                        else
                        {
                            // Clearing sub-slot 3 with the counter at 5 gives 3, leaving only
                            // sub-slots 1 and 2 counted.
                            if (ID == 0 && ContadorSubCasilla4 >= 4 || ID == 162 && ContadorSubCasilla4 >= 4)
                            {
                                ContadorSubCasilla4 = 3;

                                RosterImgPJ4_3.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ4_3.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla4;

                        break;

                    case "SubCasilla4_4":
                        OffTemp = 24;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla4 < 5)
                                ContadorSubCasilla4 = 5;
                        }
                        else
                        {
                            // Example: a counter of 6 cleared at sub-slot 4 gives 4; a counter of
                            // 4 is already below the threshold and stays 4.
                            if (ID == 0 && ContadorSubCasilla4 >= 5 || ID == 162 && ContadorSubCasilla4 >= 5)
                            {
                                ContadorSubCasilla4 = 4;

                                RosterImgPJ4_4.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ4_4.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla4;

                        break;

                    case "SubCasilla4_5":
                        OffTemp = 28;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla4 < 6)
                                ContadorSubCasilla4 = 6;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla4 >= 6 || ID == 162 && ContadorSubCasilla4 >= 6)
                            {
                                ContadorSubCasilla4 = 5;

                                RosterImgPJ4_5.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ4_5.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla4;

                        break;

                    case "SubCasilla4_6":
                        OffTemp = 32;

                        if (ID != 0)
                        {
                            // As in every column, 7 is the ceiling reached by filling the sixth
                            // sub-slot.
                            if (ContadorSubCasilla4 < 7)
                                ContadorSubCasilla4 = 7;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla4 >= 7 || ID == 162 && ContadorSubCasilla4 >= 7)
                            {
                                ContadorSubCasilla4 = 6;

                                RosterImgPJ4_6.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ4_6.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla4;

                        break;
                    #endregion

                    #region SubCasilla_5

                    // Column 5 uses ContadorSubCasilla5 with the same thresholds and offsets as
                    // the other columns.
                    case "SubCasilla5_1":
                        // In row 0, column 5's block starts at RosterHeaderLength + 4 *
                        // RosterCharaLength, and sub-slot 1 writes its ID 12 bytes into it.
                        OffTemp = 12;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla5 < 2)
                                ContadorSubCasilla5 = 2;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla5 >= 2 || ID == 162 && ContadorSubCasilla5 >= 2)
                            {
                                ContadorSubCasilla5 = 0;

                                RosterImgPJ5_1.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ5_1.Image = Image.FromFile(Fixed);
                            }
                        }

                        // The ID and the updated counter are both written after the switch,
                        // counter first, then ID.
                        Cont = ContadorSubCasilla5;
                        break;

                    case "SubCasilla5_2":
                        OffTemp = 16;

                        if (ID != 0)
                        {
                            // Example: filling sub-slot 2 of column 5 with the counter at 2 gives
                            // 3, and 3 is written 4 bytes into the block.
                            if (ContadorSubCasilla5 < 3)
                                ContadorSubCasilla5 = 3;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla5 >= 3 || ID == 162 && ContadorSubCasilla5 >= 3)
                            {
                                ContadorSubCasilla5 = 2;

                                RosterImgPJ5_2.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ5_2.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla5;
                        break;

                    case "SubCasilla5_3":
                        OffTemp = 20;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla5 < 4)
                                ContadorSubCasilla5 = 4;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla5 >= 4 || ID == 162 && ContadorSubCasilla5 >= 4)
                            {
                                // Clearing sub-slot 3 of column 5 with the counter at 7 gives 3,
                                // dropping sub-slots 4 to 6 from the count at once.
                                ContadorSubCasilla5 = 3;

                                RosterImgPJ5_3.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ5_3.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla5;
                        break;

                    case "SubCasilla5_4":
                        OffTemp = 24;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla5 < 5)
                                ContadorSubCasilla5 = 5;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla5 >= 5 || ID == 162 && ContadorSubCasilla5 >= 5)
                            {
                                ContadorSubCasilla5 = 4;

                                RosterImgPJ5_4.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ5_4.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla5;
                        break;

                    case "SubCasilla5_5":
                        OffTemp = 28;

                        if (ID != 0)
                        {
                            // Example: a counter of 0 jumps to 6 when sub-slot 5 is the first one
                            // filled in column 5.
                            if (ContadorSubCasilla5 < 6)
                                ContadorSubCasilla5 = 6;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla5 >= 6 || ID == 162 && ContadorSubCasilla5 >= 6)
                            {
                                ContadorSubCasilla5 = 5;

                                RosterImgPJ5_5.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ5_5.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla5;
                        break;

                    case "SubCasilla5_6":
                        OffTemp = 32;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla5 < 7)
                                ContadorSubCasilla5 = 7;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla5 >= 7 || ID == 162 && ContadorSubCasilla5 >= 7)
                            {
                                // Clearing sub-slot 6 of column 5 takes the counter from 7 to 6
                                // and leaves any smaller counter alone.
                                ContadorSubCasilla5 = 6;

                                RosterImgPJ5_6.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ5_6.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla5;
                        break;
                    #endregion

                    #region SubCasilla_6

                    // Column 6 uses ContadorSubCasilla6 with the same thresholds and offsets as
                    // the other columns.
                    case "SubCasilla6_1":
                        // In row 0, f = 6 gives a block start of RosterHeaderLength + 5 *
                        // RosterCharaLength, the sixth of the seven blocks in a row.
                        OffTemp = 12;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla6 < 2)
                                ContadorSubCasilla6 = 2;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla6 >= 2 || ID == 162 && ContadorSubCasilla6 >= 2)
                            {
                                // Column 6 follows the same reset: clearing sub-slot 1 sets the
                                // count to 0, whatever the later sub-slots hold.
                                ContadorSubCasilla6 = 0;

                                RosterImgPJ6_1.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ6_1.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla6;
                        break;

                    case "SubCasilla6_2":
                        OffTemp = 16;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla6 < 3)
                                ContadorSubCasilla6 = 3;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla6 >= 3 || ID == 162 && ContadorSubCasilla6 >= 3)
                            {
                                ContadorSubCasilla6 = 2;

                                RosterImgPJ6_2.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ6_2.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla6;
                        break;

                    case "SubCasilla6_3":
                        OffTemp = 20;

                        if (ID != 0)
                        {
                            // Example: a counter of 2 becomes 4 when sub-slot 3 of column 6 is
                            // filled; sub-slot 2 may still be empty.
                            if (ContadorSubCasilla6 < 4)
                                ContadorSubCasilla6 = 4;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla6 >= 4 || ID == 162 && ContadorSubCasilla6 >= 4)
                            {
                                ContadorSubCasilla6 = 3;

                                RosterImgPJ6_3.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ6_3.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla6;
                        break;

                    case "SubCasilla6_4":
                        OffTemp = 24;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla6 < 5)
                                ContadorSubCasilla6 = 5;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla6 >= 5 || ID == 162 && ContadorSubCasilla6 >= 5)
                            {
                                // Example: counter 5 with sub-slot 4 cleared gives 4; the ID
                                // written at offset 24 is the cleared index 0.
                                ContadorSubCasilla6 = 4;

                                RosterImgPJ6_4.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ6_4.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla6;
                        break;

                    case "SubCasilla6_5":
                        OffTemp = 28;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla6 < 6)
                                ContadorSubCasilla6 = 6;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla6 >= 6 || ID == 162 && ContadorSubCasilla6 >= 6)
                            {
                                ContadorSubCasilla6 = 5;

                                RosterImgPJ6_5.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ6_5.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla6;
                        break;

                    case "SubCasilla6_6":
                        OffTemp = 32;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla6 < 7)
                                ContadorSubCasilla6 = 7;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla6 >= 7 || ID == 162 && ContadorSubCasilla6 >= 7)
                            {
                                ContadorSubCasilla6 = 6;

                                RosterImgPJ6_6.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ6_6.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla6;
                        break;
                    #endregion

                    #region SubCasilla_7
                    // Column 7 uses ContadorSubCasilla7. This matches the 7 blocks per row used in
                    // the row offset below.
                    case "SubCasilla7_1":
                        // For f = 7, Offset is RosterHeaderLength + 6 * RosterCharaLength, the
                        // last block of a row. The next block, RosterHeaderLength + 7 *
                        // RosterCharaLength, is where row 1 begins.
                        OffTemp = 12;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla7 < 2)
                                ContadorSubCasilla7 = 2;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla7 >= 2 || ID == 162 && ContadorSubCasilla7 >= 2)
                            {
                                // Clearing the first sub-slot of column 7 resets
                                // ContadorSubCasilla7 to 0, just as the other columns do with
                                // their own counters.
                                ContadorSubCasilla7 = 0;

                                RosterImgPJ7_1.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ7_1.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla7;
                        break;

                    case "SubCasilla7_2":
                        OffTemp = 16;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla7 < 3)
                                ContadorSubCasilla7 = 3;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla7 >= 3 || ID == 162 && ContadorSubCasilla7 >= 3)
                            {
                                ContadorSubCasilla7 = 2;

                                RosterImgPJ7_2.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ7_2.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla7;
                        break;

                    case "SubCasilla7_3":
                        OffTemp = 20;

                        if (ID != 0)
                        {
                            // Example: a counter of 3 rises to 4 when sub-slot 3 of column 7 is
                            // filled, and 4 is written 4 bytes into the column 7 block.
                            if (ContadorSubCasilla7 < 4)
                                ContadorSubCasilla7 = 4;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla7 >= 4 || ID == 162 && ContadorSubCasilla7 >= 4)
                            {
                                ContadorSubCasilla7 = 3;

                                RosterImgPJ7_3.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ7_3.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla7;
                        break;

                    case "SubCasilla7_4":
                        OffTemp = 24;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla7 < 5)
                                ContadorSubCasilla7 = 5;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla7 >= 5 || ID == 162 && ContadorSubCasilla7 >= 5)
                            {
                                ContadorSubCasilla7 = 4;

                                RosterImgPJ7_4.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ7_4.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla7;
                        break;

                    case "SubCasilla7_5":
                        OffTemp = 28;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla7 < 6)
                                ContadorSubCasilla7 = 6;
                        }
                        else
                        {
                            // Example: counter 6 with sub-slot 5 cleared gives 5; counter 4 with
                            // the same clear stays 4.
                            if (ID == 0 && ContadorSubCasilla7 >= 6 || ID == 162 && ContadorSubCasilla7 >= 6)
                            {
                                ContadorSubCasilla7 = 5;

                                RosterImgPJ7_5.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ7_5.Image = Image.FromFile(Fixed);
                            }
                        }

                        Cont = ContadorSubCasilla7;
                        break;

                    case "SubCasilla7_6":
                        OffTemp = 32;

                        if (ID != 0)
                        {
                            if (ContadorSubCasilla7 < 7)
                                ContadorSubCasilla7 = 7;
                        }
                        else
                        {
                            if (ID == 0 && ContadorSubCasilla7 >= 7 || ID == 162 && ContadorSubCasilla7 >= 7)
                            {
                                ContadorSubCasilla7 = 6;

                                RosterImgPJ7_6.Image = Image.FromFile(Fixed);
                            }
                            else
                            {
                                RosterImgPJ7_6.Image = Image.FromFile(Fixed);
                            }
                        }

                        // The last sub-slot of the last column: Cont is 7 after a fill, and the ID
                        // goes to offset 32 of the seventh block in the selected row.
                        Cont = ContadorSubCasilla7;

                        break;
                        #endregion
                }

                // Each row (RosterFila) spans 7 character blocks, so row r adds 7 * r *
                // RosterCharaLength. With r = 2 and f = 3 the block starts at RosterHeaderLength +
                // 16 * RosterCharaLength. The column's counter goes 4 bytes into that block.
                F.UpdateIntInFile(Offset + (RosterCharaLength * 7 * RosterFila.SelectedIndex), 4, OpenedTempFile, 0, C.IntToByteArray(Cont));
                // The chosen index is written at OffTemp inside the same block, so sub-slot c
                // lands at 12 + 4 * (c - 1): sub-slot 1 at 12, sub-slot 6 at 32. Each value is
                // written as 4 bytes by C.IntToByteArray.
                F.UpdateIntInFile(Offset + (RosterCharaLength * 7 * RosterFila.SelectedIndex), OffTemp, OpenedTempFile, 0, C.IntToByteArray(ID));
            }
        }

        /// <summary>
        /// Fills the reference controls for the character selected in listView1. Each of the three
        /// data files holds one 4-byte value per list entry.
        /// </summary>
        private void ReferenceSelectChar(Object sender, EventArgs e)
        {
            // With no selection the handler does nothing, so deselecting an item leaves the
            // previous values showing in the reference controls.
            if (listView1.SelectedItems.Count > 0)
            {
                // The order file has two possible names. The longer name is tried first, and the
                // short name is the fallback.
                string FileTemp = Path.Combine(Path.GetDirectoryName(OpenedFile), "16_character_select_order.dat");

                // Both names are looked up in the folder of OpenedFile, not in the folder of the
                // temp copy.
                if (!File.Exists(FileTemp))
                    FileTemp = Path.Combine(Path.GetDirectoryName(OpenedFile), "16_chara_order.dat");

                // This check runs before the switch below, so even when the order file itself is
                // the one opened, a copy must exist on disk under one of the two names.
                if (!File.Exists(FileTemp))
                {
                    MessageBox.Show("Missing Character Order Data File", "File Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Without the order file nothing is loaded, even if the comment files exist.
                    return;
                }

                // Unlike the order file, the two comment files are optional; if one is missing,
                // its control keeps whatever it showed before.
                string FileIDTemp = Path.Combine(Path.GetDirectoryName(OpenedFile), "25_chichi_comment_id_param.dat");
                string FileSlotTemp = Path.Combine(Path.GetDirectoryName(OpenedFile), "27_chichi_comment_slot_param.dat");

                // Only the base name is compared, so an opened file with one of these names in any
                // folder makes the matching source read from OpenedTempFile.
                string id = Path.GetFileNameWithoutExtension(OpenedFile);

                // If the file being edited is one of these three, its temp copy is read instead,
                // so values not yet saved are shown.
                switch (id)
                {
                    // Either order-file name makes the temp copy the source of the order value, so
                    // values not yet saved are shown.
                    case "16_chara_order":
                    case "16_character_select_order":
                        FileTemp = OpenedTempFile;
                        break;

                    case "25_chichi_comment_id_param":
                        FileIDTemp = OpenedTempFile;
                        break;

                    case "27_chichi_comment_slot_param":
                        FileSlotTemp = OpenedTempFile;
                        break;
                }

                // The initial contents of this buffer are never read, because every use comes
                // after a read that replaces it.
                byte[] Temporal = new byte[4];

                // The order file passed the check above unless it was swapped for OpenedTempFile,
                // so this test only matters in that case.
                if (File.Exists(FileTemp))
                {
                    // Entry i sits at byte i * 4. A value outside the combo's range makes
                    // SelectedIndex throw.
                    Temporal = F.GetBytesFromFile(FileTemp, (listView1.SelectedItems[0].Index * 4), 4);
                    // Example: selecting the third list item (Index 2) reads bytes 8 to 11, and
                    // the value there becomes ReferencePJ's index.
                    ReferencePJ.SelectedIndex = C.GetIntFrom4Bytes(0, Temporal);
                }

                if (File.Exists(FileIDTemp))
                {
                    // Same layout as the order file: one 4-byte value per entry, indexed by list
                    // position.
                    Temporal = F.GetBytesFromFile(FileIDTemp, (listView1.SelectedItems[0].Index * 4), 4);
                    // A value of -1 clears CR_TextID's selection; any value below -1, or at or
                    // past its item count, throws.
                    CR_TextID.SelectedIndex = C.GetIntFrom4Bytes(0, Temporal);
                }

                if (File.Exists(FileSlotTemp))
                {
                    // The slot file uses the same layout, so list Index 0 reads bytes 0 to 3 and
                    // Index 5 reads bytes 20 to 23.
                    Temporal = F.GetBytesFromFile(FileSlotTemp, (listView1.SelectedItems[0].Index * 4), 4);
                    // The slot value goes into a text box as a number, so any value is shown
                    // without range limits.
                    CR_TextAmount.Text = (C.GetIntFrom4Bytes(0, Temporal)).ToString();
                }
            }
        }

        /// <summary>
        /// Loads the selected mission's 32-byte record into the mission form. The record starts at
        /// missionIndex * MisionSelectBox.SelectedIndex, so missionIndex is the record size and the
        /// first mission is at 0.
        /// </summary>
        public void SelectMissionMain(Object sender, EventArgs e)
        {
            // The record is read from OpenedTempFile, so edits already written there show up. With
            // no selection SelectedIndex is -1 and the start position is negative.
            byte[] TempArray = F.GetBytesFromFile(OpenedTempFile, (missionIndex * MisionSelectBox.SelectedIndex), 32);

            // Byte 0 is read as a single byte, so only values 0 to 255 are possible. A value
            // beyond the list size throws.
            MisionRefereeBox.SelectedIndex = TempArray[0];

            // Bytes 4 to 7 hold a 4-byte int with no range check.
            MisionByte04.SelectedIndex = C.GetIntFrom4Bytes(4, TempArray);

            // Byte 8 is a single byte. Bytes 9 to 11 are not read.
            MisionTimeBox.SelectedIndex = TempArray[8];

            // Map ids past the list are clamped to the last entry. For example, id 40 with 30
            // items selects index 29. Negative values are not clamped.
            if (C.GetIntFrom4Bytes(12, TempArray) > MisionMapBox.Items.Count - 1)
                MisionMapBox.SelectedIndex = MisionMapBox.Items.Count - 1;
            else
                MisionMapBox.SelectedIndex = C.GetIntFrom4Bytes(12, TempArray);

            // Song ids are clamped to the last entry in the same way.
            if (C.GetIntFrom4Bytes(16, TempArray) > MisionSongBox.Items.Count - 1)
                MisionSongBox.SelectedIndex = MisionSongBox.Items.Count - 1;
            else
                MisionSongBox.SelectedIndex = C.GetIntFrom4Bytes(16, TempArray);

            // Bytes 20 to 23 are shown as raw text with no range limits.
            MisionByte14.Text = C.GetIntFrom4Bytes(20, TempArray).ToString();

            // The limit and DP fields are only read when their boxes are enabled. Otherwise the
            // boxes keep their previous selection.
            if (MisionLimitBox.Enabled)
            {
                // Values above 13 select the last item in the list, whatever its count.
                if (C.GetIntFrom4Bytes(24, TempArray) > 13)
                    MisionLimitBox.SelectedIndex = MisionLimitBox.Items.Count - 1;
                else
                    MisionLimitBox.SelectedIndex = C.GetIntFrom4Bytes(24, TempArray);
            }

            // Example: a stored value of 3 selects index 3, and a value of 9 selects index 5.
            if (MisionDPBox.Enabled)
            {
                // Values above 4 select index 5, so this box must hold at least 6 items.
                if (C.GetIntFrom4Bytes(28, TempArray) > 4)
                {
                    // Any stored value above 4 collapses to index 5, so 5 and 9 show the same
                    // entry.
                    MisionDPBox.SelectedIndex = 5;
                }
                else
                {
                    // Negative values reach SelectedIndex unchanged: -1 clears the selection, and
                    // anything lower throws.
                    MisionDPBox.SelectedIndex = C.GetIntFrom4Bytes(28, TempArray);
                }
            }
        }
    }
}
