/*
 * Turns one edit in a form control into one write to OpenedTempFile. UpdateValue is an event
 * handler shared by many controls: it first reads the blast slot from the radio buttons of the
 * selected tab, then switches on the sender's Name to work out four values and passes them to a
 * single F.UpdateIntInFile call at the end. The four values are num, index, an integer index2 and
 * an optional byte array data. A few branches write directly with F.UpdateIntInFile or
 * F.UpdateBytesInFile and return early, and several also refresh previews, list rows or the
 * Enabled state of other controls. Any exception raised along the way is caught and shown as one
 * message box, so a failing branch writes nothing.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Packing_Tool
{
	public partial class MainCode : Form
	{
		/// <summary>
		/// Each case sets num and index to place the value and sets either index2 (a plain integer)
		/// or data (a prepared byte array). Most record-based cases put the record base in num, for
		/// example 16 × the selected character, and the field offset in index. The blast cases
		/// reverse this: num holds the field offset taken from the control name and index holds the
		/// slot. The only place this method combines the pair itself is the MeleeByte branch, which
		/// writes at num + index.
		/// </summary>
		private void UpdateValue(object sender, EventArgs e)
		{
			// These four start at 0 or null, so a case only assigns what its field needs. For
			// example, Progress_HealthBox never sets index and so writes at offset 0 of its
			// record, and every index2 case leaves data null.
			int index = 0;
			int index2 = 0;
			int num = 0;
			string text = "";
			byte[] data = null;
			// num2 is the blast slot (0, 1 or 2). It stays 0 unless one of the two blast tabs is
			// the selected tab.
			int num2 = 0;
			// num3 is the slot offset for one-byte blast fields and num4 is the slot offset for
			// four-byte fields. Both are derived from num2 once, before any case runs.
			int num3 = 0;
			int num4 = 0;
			// Only the two blast tabs choose a slot, and this depends on the tab that is showing,
			// not on which control raised the event.
			switch (TabControlManager.SelectedTab.Name)
			{
			case "TabPage_Blast1":
				// The radio buttons are tested in order, so if more than one is checked the last
				// one tested decides num2.
				if (Skill1Btn.Checked)
				{
					num2 = 0;
				}
				if (Skill2Btn.Checked)
				{
					num2 = 1;
				}
				break;
			// This tab has three slots, so num2 can reach 2 here but only 1 on the other blast
			// tab.
			case "TabPage_Blast2":
				if (Tecnica1Btn.Checked)
				{
					num2 = 0;
				}
				if (Tecnica2Btn.Checked)
				{
					num2 = 1;
				}
				if (Tecnica3Btn.Checked)
				{
					num2 = 2;
				}
				break;
			}
			// Worked example: with Tecnica3Btn checked, num2 = 2, so num3 = 2 and num4 = 8. A
			// four-byte field therefore moves by 4 per slot and a one-byte field by 1 per slot.
			num3 = num2;
			num4 = num2 * 4;
			// The as casts give null for every type the sender is not. Each case only touches the
			// variable that matches its kind of control, such as textBox for text fields or
			// comboBox for lists.
			Control control = sender as Control;
			TextBox textBox = sender as TextBox;
			ComboBox comboBox = sender as ComboBox;
			CheckBox checkBox = sender as CheckBox;
			string name = control.Name;
			// A disabled sender writes nothing. This matters for the File17Param8F–97 and 8E
			// controls, whose Enabled state is toggled further down by the checkboxes they depend
			// on.
			if (!control.Enabled)
			{
				return;
			}
			// The shared write comes after the switch, so if any parse, file load or index lookup
			// inside a case throws, the catch runs and that field is not written.
			try
			{
				switch (name)
				{
				// Progress_* fields use 16-byte records chosen by Progress_CharaSelect. The health
				// value is a four-byte integer from the text box at offset 0, and UpdateHUDImage
				// is called before the file write at the end.
				case "Progress_HealthBox":
					num = 16 * Progress_CharaSelect.SelectedIndex;
					data = C.StringIntToByte(textBox.Text);
					UpdateHUDImage();
					break;
				case "Progress_KiBars":
					num = 16 * Progress_CharaSelect.SelectedIndex;
					index = 4;
					// The ki bar count is stored as a multiple of 20000. For example, selecting
					// item 3 writes 60000 at offset 4 of the character's record.
					data = C.IntToByteArray(comboBox.SelectedIndex * 20000);
					UpdateHUDImage();
					break;
				// Both are one-byte fields written from the list selection: EZ slots at offset 8
				// and costumes at offset 9.
				case "Progress_EZSlots":
				case "Progress_Costumes":
					num = 16 * Progress_CharaSelect.SelectedIndex;
					switch (name)
					{
					case "Progress_EZSlots":
						index = 8;
						break;
					case "Progress_Costumes":
						index = 9;
						break;
					}
					index2 = comboBox.SelectedIndex;
					break;
				// The four restriction lists map to offsets 12–15. The preview image is loaded
				// from resource/images/MinisBT2/<selection>.png next to the executable. If that
				// file is missing, Image.FromFile throws and nothing is written.
				case "Progress_Restr1":
				case "Progress_Restr2":
				case "Progress_Restr3":
				case "Progress_Restr4":
				{
					string text2 = Path.Combine(ExePath, "resource/images/MinisBT2/" + comboBox.SelectedIndex + ".png");
					num = 16 * Progress_CharaSelect.SelectedIndex;
					switch (name)
					{
					case "Progress_Restr1":
						index = 12;
						Progress_Restr1Img.Image = Image.FromFile(text2);
						break;
					case "Progress_Restr2":
						index = 13;
						Progress_Restr2Img.Image = Image.FromFile(text2);
						break;
					case "Progress_Restr3":
						index = 14;
						Progress_Restr3Img.Image = Image.FromFile(text2);
						break;
					case "Progress_Restr4":
						index = 15;
						Progress_Restr4Img.Image = Image.FromFile(text2);
						break;
					}
					// The last list item is stored as 255 instead of its position. For example, in
					// a 10-item list, items 0–8 write 0–8 and item 9 writes 255.
					if (comboBox.SelectedIndex != comboBox.Items.Count - 1)
					{
						index2 = comboBox.SelectedIndex;
					}
					else
					{
						index2 = 255;
					}
					break;
				}
				// Any of the eight checkboxes rebuilds the whole byte at offset 10 from the
				// current state of all eight, so one click never writes a single bit on its own.
				case "Progress_0x0A_A":
				case "Progress_0x0A_B":
				case "Progress_0x0A_C":
				case "Progress_0x0A_D":
				case "Progress_0x0A_E":
				case "Progress_0x0A_F":
				case "Progress_0x0A_G":
				case "Progress_0x0A_H":
					num = 16 * Progress_CharaSelect.SelectedIndex;
					index = 10;
					index2 = C.BoolArrayToInt(Progress_0x0A_A.Checked, Progress_0x0A_B.Checked, Progress_0x0A_C.Checked, Progress_0x0A_D.Checked, Progress_0x0A_E.Checked, Progress_0x0A_F.Checked, Progress_0x0A_G.Checked, Progress_0x0A_H.Checked);
					break;
				// This is the same packing as above, for the byte at offset 11.
				case "Progress_0x0B_A":
				case "Progress_0x0B_B":
				case "Progress_0x0B_C":
				case "Progress_0x0B_D":
				case "Progress_0x0B_E":
				case "Progress_0x0B_F":
				case "Progress_0x0B_G":
				case "Progress_0x0B_H":
					num = 16 * Progress_CharaSelect.SelectedIndex;
					index = 11;
					index2 = C.BoolArrayToInt(Progress_0x0B_A.Checked, Progress_0x0B_B.Checked, Progress_0x0B_C.Checked, Progress_0x0B_D.Checked, Progress_0x0B_E.Checked, Progress_0x0B_F.Checked, Progress_0x0B_G.Checked, Progress_0x0B_H.Checked);
					break;
				// HealthBars, SelectKiBar and BlastNumber use 16-byte records chosen by
				// HKBCharaSel. They write the health text at offset 0, the ki bar (selection ×
				// 20000) at offset 4 and the blast count at offset 12, each as a four-byte value.
				// UpdateHealthBarImage is called before the write.
				case "HealthBars":
					num = 16 * HKBCharaSel.SelectedIndex;
					data = C.StringIntToByte(HealthBars.Text);
					UpdateHealthBarImage();
					break;
				case "SelectKiBar":
					num = 16 * HKBCharaSel.SelectedIndex;
					index = 4;
					data = C.IntToByteArray(SelectKiBar.SelectedIndex * 20000);
					UpdateHealthBarImage();
					break;
				// BlastNumber writes the raw list position as a four-byte integer, with no 20000
				// factor.
				case "BlastNumber":
					num = 16 * HKBCharaSel.SelectedIndex;
					index = 12;
					data = C.IntToByteArray(BlastNumber.SelectedIndex);
					UpdateHealthBarImage();
					break;
				// CNF3_* fields use 60-byte records chosen by CharaBox, and the offset is the hex
				// text after the underscore: "CNF3_04" gives 4.
				case "CNF3_00":
				case "CNF3_04":
					num = 60 * CharaBox.SelectedIndex;
					text = name.Split('_')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					data = C.StringIntToByte(textBox.Text);
					break;
				// Splitting at 'Z' leaves the digit, and each price is four bytes wide starting at
				// 16. For example, "PriceEZ3" gives 16 + 4 × 2 = 24, and PriceEZ5 gives 32.
				case "PriceEZ1":
				case "PriceEZ2":
				case "PriceEZ3":
				case "PriceEZ4":
				case "PriceEZ5":
					num = 60 * CharaBox.SelectedIndex;
					text = name.Split('Z')[1];
					index = 16 + 4 * (int.Parse(text, NumberStyles.HexNumber) - 1);
					data = C.StringIntToByte(textBox.Text);
					break;
				// This is the same 60-byte CharaBox record, with restriction bytes at offsets
				// 44–47. Each preview comes from resource/images/MinisBT3/<selection>.png, and a
				// missing file aborts the write.
				case "RestrictionBox1":
				case "RestrictionBox2":
				case "RestrictionBox3":
				case "RestrictionBox4":
				{
					string fileName = Path.Combine(ExePath, "resource/images/MinisBT3/" + comboBox.SelectedIndex + ".png");
					num = 60 * CharaBox.SelectedIndex;
					switch (name)
					{
					case "RestrictionBox1":
						BT3_RestrictionPic1.Image = Image.FromFile(fileName);
						index = 44;
						break;
					case "RestrictionBox2":
						BT3_RestrictionPic2.Image = Image.FromFile(fileName);
						index = 45;
						break;
					case "RestrictionBox3":
						BT3_RestrictionPic3.Image = Image.FromFile(fileName);
						index = 46;
						break;
					case "RestrictionBox4":
						BT3_RestrictionPic4.Image = Image.FromFile(fileName);
						index = 47;
						break;
					}
					// The last item again becomes 255. This test uses >= where the Progress
					// version uses !=, but both give 255 for the last item and the plain position
					// for the others.
					if (comboBox.SelectedIndex >= comboBox.Items.Count - 1)
					{
						index2 = 255;
					}
					else
					{
						index2 = comboBox.SelectedIndex;
					}
					break;
				}
				// The three camera values are four-byte floats at offsets 48, 52 and 56 of the
				// CharaBox record, parsed from text by C.StringFloatToByte.
				case "CameraBox1":
				case "CameraBox2":
				case "CameraBox3":
					switch (name)
					{
					case "CameraBox1":
						index = 48;
						break;
					case "CameraBox2":
						index = 52;
						break;
					case "CameraBox3":
						index = 56;
						break;
					}
					num = 60 * CharaBox.SelectedIndex;
					data = C.StringFloatToByte(textBox.Text);
					break;
				// Item fields use 40-byte records chosen by ItemListBox. The one-byte fields are
				// at offsets 0–3 and the four-byte fields are at offsets 4 and 8.
				case "ItemTipo":
					num = 40 * ItemListBox.SelectedIndex;
					index2 = ItemTipo.SelectedIndex;
					break;
				case "ItemID":
					num = 40 * ItemListBox.SelectedIndex;
					index = 1;
					// Convert.ToInt32 throws on text that is not an integer, which ends in the
					// "Wrong Value" message without writing.
					index2 = Convert.ToInt32(ItemID.Text);
					break;
				case "ItemLevel":
					num = 40 * ItemListBox.SelectedIndex;
					index = 2;
					index2 = ItemLevel.SelectedIndex;
					break;
				case "ItemEspacios":
					num = 40 * ItemListBox.SelectedIndex;
					index = 3;
					index2 = ItemEspacios.SelectedIndex;
					break;
				case "ItemPrice":
					num = 40 * ItemListBox.SelectedIndex;
					index = 4;
					data = C.StringIntToByte(ItemPrice.Text);
					break;
				// ItemEnable is written as a four-byte integer built from the list position, not
				// as a single byte.
				case "ItemEnable":
					num = 40 * ItemListBox.SelectedIndex;
					index = 8;
					data = C.IntToByteArray(ItemEnable.SelectedIndex);
					break;
				// Item20–Item39 are eight-checkbox flag bytes at offsets 20–39 of the item record.
				// In Wii mode each offset is mirrored inside its aligned four-byte group: 20→23,
				// 21→22, 22→21 and 23→20, and likewise for 24–27, 28–31, 32–35 and 36–39.
				case "Item20Param1":
				case "Item20Param2":
				case "Item20Param3":
				case "Item20Param4":
				case "Item20Param5":
				case "Item20Param6":
				case "Item20Param7":
				case "Item20Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 20;
					if (Settings._WiiMode)
					{
						index += 3;
					}
					index2 = C.BoolArrayToInt(Item20Param1.Checked, Item20Param2.Checked, Item20Param3.Checked, Item20Param4.Checked, Item20Param5.Checked, Item20Param6.Checked, Item20Param7.Checked, Item20Param8.Checked);
					break;
				// This is the second byte of the 20–23 group, so Wii mode moves 21 to 22.
				case "Item21Param1":
				case "Item21Param2":
				case "Item21Param3":
				case "Item21Param4":
				case "Item21Param5":
				case "Item21Param6":
				case "Item21Param7":
				case "Item21Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 21;
					if (Settings._WiiMode)
					{
						index++;
					}
					index2 = C.BoolArrayToInt(Item21Param1.Checked, Item21Param2.Checked, Item21Param3.Checked, Item21Param4.Checked, Item21Param5.Checked, Item21Param6.Checked, Item21Param7.Checked, Item21Param8.Checked);
					break;
				// This is the third byte of its group, so 22 becomes 21 in Wii mode.
				case "Item22Param1":
				case "Item22Param2":
				case "Item22Param3":
				case "Item22Param4":
				case "Item22Param5":
				case "Item22Param6":
				case "Item22Param7":
				case "Item22Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 22;
					if (Settings._WiiMode)
					{
						index--;
					}
					index2 = C.BoolArrayToInt(Item22Param1.Checked, Item22Param2.Checked, Item22Param3.Checked, Item22Param4.Checked, Item22Param5.Checked, Item22Param6.Checked, Item22Param7.Checked, Item22Param8.Checked);
					break;
				// This is the last byte of the first group, so 23 becomes 20.
				case "Item23Param1":
				case "Item23Param2":
				case "Item23Param3":
				case "Item23Param4":
				case "Item23Param5":
				case "Item23Param6":
				case "Item23Param7":
				case "Item23Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 23;
					if (Settings._WiiMode)
					{
						index -= 3;
					}
					index2 = C.BoolArrayToInt(Item23Param1.Checked, Item23Param2.Checked, Item23Param3.Checked, Item23Param4.Checked, Item23Param5.Checked, Item23Param6.Checked, Item23Param7.Checked, Item23Param8.Checked);
					break;
				// The 24–27 group starts here: 24 becomes 27 in Wii mode.
				case "Item24Param1":
				case "Item24Param2":
				case "Item24Param3":
				case "Item24Param4":
				case "Item24Param5":
				case "Item24Param6":
				case "Item24Param7":
				case "Item24Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 24;
					if (Settings._WiiMode)
					{
						index += 3;
					}
					index2 = C.BoolArrayToInt(Item24Param1.Checked, Item24Param2.Checked, Item24Param3.Checked, Item24Param4.Checked, Item24Param5.Checked, Item24Param6.Checked, Item24Param7.Checked, Item24Param8.Checked);
					break;
				case "Item25Param1":
				case "Item25Param2":
				case "Item25Param3":
				case "Item25Param4":
				case "Item25Param5":
				case "Item25Param6":
				case "Item25Param7":
				case "Item25Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 25;
					if (Settings._WiiMode)
					{
						index++;
					}
					index2 = C.BoolArrayToInt(Item25Param1.Checked, Item25Param2.Checked, Item25Param3.Checked, Item25Param4.Checked, Item25Param5.Checked, Item25Param6.Checked, Item25Param7.Checked, Item25Param8.Checked);
					break;
				case "Item26Param1":
				case "Item26Param2":
				case "Item26Param3":
				case "Item26Param4":
				case "Item26Param5":
				case "Item26Param6":
				case "Item26Param7":
				case "Item26Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 26;
					if (Settings._WiiMode)
					{
						index--;
					}
					index2 = C.BoolArrayToInt(Item26Param1.Checked, Item26Param2.Checked, Item26Param3.Checked, Item26Param4.Checked, Item26Param5.Checked, Item26Param6.Checked, Item26Param7.Checked, Item26Param8.Checked);
					break;
				case "Item27Param1":
				case "Item27Param2":
				case "Item27Param3":
				case "Item27Param4":
				case "Item27Param5":
				case "Item27Param6":
				case "Item27Param7":
				case "Item27Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 27;
					if (Settings._WiiMode)
					{
						index -= 3;
					}
					index2 = C.BoolArrayToInt(Item27Param1.Checked, Item27Param2.Checked, Item27Param3.Checked, Item27Param4.Checked, Item27Param5.Checked, Item27Param6.Checked, Item27Param7.Checked, Item27Param8.Checked);
					break;
				// The 28–31 group follows the same pattern: 28 becomes 31.
				case "Item28Param1":
				case "Item28Param2":
				case "Item28Param3":
				case "Item28Param4":
				case "Item28Param5":
				case "Item28Param6":
				case "Item28Param7":
				case "Item28Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 28;
					if (Settings._WiiMode)
					{
						index += 3;
					}
					index2 = C.BoolArrayToInt(Item28Param1.Checked, Item28Param2.Checked, Item28Param3.Checked, Item28Param4.Checked, Item28Param5.Checked, Item28Param6.Checked, Item28Param7.Checked, Item28Param8.Checked);
					break;
				case "Item29Param1":
				case "Item29Param2":
				case "Item29Param3":
				case "Item29Param4":
				case "Item29Param5":
				case "Item29Param6":
				case "Item29Param7":
				case "Item29Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 29;
					if (Settings._WiiMode)
					{
						index++;
					}
					index2 = C.BoolArrayToInt(Item29Param1.Checked, Item29Param2.Checked, Item29Param3.Checked, Item29Param4.Checked, Item29Param5.Checked, Item29Param6.Checked, Item29Param7.Checked, Item29Param8.Checked);
					break;
				case "Item30Param1":
				case "Item30Param2":
				case "Item30Param3":
				case "Item30Param4":
				case "Item30Param5":
				case "Item30Param6":
				case "Item30Param7":
				case "Item30Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 30;
					if (Settings._WiiMode)
					{
						index--;
					}
					index2 = C.BoolArrayToInt(Item30Param1.Checked, Item30Param2.Checked, Item30Param3.Checked, Item30Param4.Checked, Item30Param5.Checked, Item30Param6.Checked, Item30Param7.Checked, Item30Param8.Checked);
					break;
				case "Item31Param1":
				case "Item31Param2":
				case "Item31Param3":
				case "Item31Param4":
				case "Item31Param5":
				case "Item31Param6":
				case "Item31Param7":
				case "Item31Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 31;
					if (Settings._WiiMode)
					{
						index -= 3;
					}
					index2 = C.BoolArrayToInt(Item31Param1.Checked, Item31Param2.Checked, Item31Param3.Checked, Item31Param4.Checked, Item31Param5.Checked, Item31Param6.Checked, Item31Param7.Checked, Item31Param8.Checked);
					break;
				// The 32–35 group starts here: 32 becomes 35 in Wii mode.
				case "Item32Param1":
				case "Item32Param2":
				case "Item32Param3":
				case "Item32Param4":
				case "Item32Param5":
				case "Item32Param6":
				case "Item32Param7":
				case "Item32Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 32;
					if (Settings._WiiMode)
					{
						index += 3;
					}
					index2 = C.BoolArrayToInt(Item32Param1.Checked, Item32Param2.Checked, Item32Param3.Checked, Item32Param4.Checked, Item32Param5.Checked, Item32Param6.Checked, Item32Param7.Checked, Item32Param8.Checked);
					break;
				case "Item33Param1":
				case "Item33Param2":
				case "Item33Param3":
				case "Item33Param4":
				case "Item33Param5":
				case "Item33Param6":
				case "Item33Param7":
				case "Item33Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 33;
					if (Settings._WiiMode)
					{
						index++;
					}
					index2 = C.BoolArrayToInt(Item33Param1.Checked, Item33Param2.Checked, Item33Param3.Checked, Item33Param4.Checked, Item33Param5.Checked, Item33Param6.Checked, Item33Param7.Checked, Item33Param8.Checked);
					break;
				case "Item34Param1":
				case "Item34Param2":
				case "Item34Param3":
				case "Item34Param4":
				case "Item34Param5":
				case "Item34Param6":
				case "Item34Param7":
				case "Item34Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 34;
					if (Settings._WiiMode)
					{
						index--;
					}
					index2 = C.BoolArrayToInt(Item34Param1.Checked, Item34Param2.Checked, Item34Param3.Checked, Item34Param4.Checked, Item34Param5.Checked, Item34Param6.Checked, Item34Param7.Checked, Item34Param8.Checked);
					break;
				case "Item35Param1":
				case "Item35Param2":
				case "Item35Param3":
				case "Item35Param4":
				case "Item35Param5":
				case "Item35Param6":
				case "Item35Param7":
				case "Item35Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 35;
					if (Settings._WiiMode)
					{
						index -= 3;
					}
					index2 = C.BoolArrayToInt(Item35Param1.Checked, Item35Param2.Checked, Item35Param3.Checked, Item35Param4.Checked, Item35Param5.Checked, Item35Param6.Checked, Item35Param7.Checked, Item35Param8.Checked);
					break;
				// The last group, 36–39, starts here: 36 becomes 39.
				case "Item36Param1":
				case "Item36Param2":
				case "Item36Param3":
				case "Item36Param4":
				case "Item36Param5":
				case "Item36Param6":
				case "Item36Param7":
				case "Item36Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 36;
					if (Settings._WiiMode)
					{
						index += 3;
					}
					index2 = C.BoolArrayToInt(Item36Param1.Checked, Item36Param2.Checked, Item36Param3.Checked, Item36Param4.Checked, Item36Param5.Checked, Item36Param6.Checked, Item36Param7.Checked, Item36Param8.Checked);
					break;
				case "Item37Param1":
				case "Item37Param2":
				case "Item37Param3":
				case "Item37Param4":
				case "Item37Param5":
				case "Item37Param6":
				case "Item37Param7":
				case "Item37Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 37;
					if (Settings._WiiMode)
					{
						index++;
					}
					index2 = C.BoolArrayToInt(Item37Param1.Checked, Item37Param2.Checked, Item37Param3.Checked, Item37Param4.Checked, Item37Param5.Checked, Item37Param6.Checked, Item37Param7.Checked, Item37Param8.Checked);
					break;
				case "Item38Param1":
				case "Item38Param2":
				case "Item38Param3":
				case "Item38Param4":
				case "Item38Param5":
				case "Item38Param6":
				case "Item38Param7":
				case "Item38Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 38;
					if (Settings._WiiMode)
					{
						index--;
					}
					index2 = C.BoolArrayToInt(Item38Param1.Checked, Item38Param2.Checked, Item38Param3.Checked, Item38Param4.Checked, Item38Param5.Checked, Item38Param6.Checked, Item38Param7.Checked, Item38Param8.Checked);
					break;
				case "Item39Param1":
				case "Item39Param2":
				case "Item39Param3":
				case "Item39Param4":
				case "Item39Param5":
				case "Item39Param6":
				case "Item39Param7":
				case "Item39Param8":
					num = 40 * ItemListBox.SelectedIndex;
					index = 39;
					if (Settings._WiiMode)
					{
						index -= 3;
					}
					index2 = C.BoolArrayToInt(Item39Param1.Checked, Item39Param2.Checked, Item39Param3.Checked, Item39Param4.Checked, Item39Param5.Checked, Item39Param6.Checked, Item39Param7.Checked, Item39Param8.Checked);
					break;
				// Each listView1 row owns a four-byte entry at row × 4. Besides writing the chosen
				// position, this case updates the row's icon and text to match. If no row is
				// selected, SelectedItems[0] throws and nothing is written.
				case "ReferencePJ":
					num = listView1.SelectedItems[0].Index * 4;
					index = 0;
					data = C.IntToByteArray(comboBox.SelectedIndex);
					listView1.SelectedItems[0].ImageIndex = comboBox.SelectedIndex;
					listView1.Items[listView1.SelectedItems[0].Index].Text = comboBox.SelectedItem.ToString();
					break;
				// This uses the same row × 4 entry as ReferencePJ but only writes the list
				// position, with no change to the row.
				case "CR_TextID":
					num = listView1.SelectedItems[0].Index * 4;
					index = 0;
					data = C.IntToByteArray(comboBox.SelectedIndex);
					break;
				// The amount comes from free text and goes into the same row × 4 entry as a
				// four-byte integer.
				case "CR_TextAmount":
					num = listView1.SelectedItems[0].Index * 4;
					index = 0;
					data = C.StringIntToByte(textBox.Text);
					break;
				// Both radio buttons reach this case, and the value comes only from
				// chichi_Angry.Checked, so either event writes 0 (normal) or 1 (angry). It goes
				// into the four-byte entry of the text chosen in chichi_SelectText.
				case "chichi_Normal":
				case "chichi_Angry":
				{
					num = 0;
					index = chichi_SelectText.SelectedIndex * 4;
					data = C.IntToByteArray(Convert.ToInt32(chichi_Angry.Checked));
					// The preview is taken from an embedded resource whose name ends in
					// chichi_0.png or chichi_1.png, the same 0 or 1 that is written to the file.
					Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Packing_Tool.Resources.Image_chichi.chichi_" + Convert.ToInt32(chichi_Angry.Checked) + ".png");
					chichi_Picture.Image = new Bitmap(stream);
					break;
				}
				// The File17 fields have no record base, so num stays 0. Flag bytes 0 and 1 swap
				// places in Wii mode, which mirrors them inside a two-byte pair.
				case "File17Param00_1":
				case "File17Param00_2":
				case "File17Param00_3":
				case "File17Param00_4":
				case "File17Param00_5":
				case "File17Param00_6":
				case "File17Param00_7":
				case "File17Param00_8":
					index = 0;
					if (Settings._WiiMode)
					{
						index++;
					}
					index2 = C.BoolArrayToInt(File17Param00_1.Checked, File17Param00_2.Checked, File17Param00_3.Checked, File17Param00_4.Checked, File17Param00_5.Checked, File17Param00_6.Checked, File17Param00_7.Checked, File17Param00_8.Checked);
					break;
				// This is the partner of byte 0: offset 1 becomes 0 in Wii mode.
				case "File17Param01_1":
				case "File17Param01_2":
				case "File17Param01_3":
				case "File17Param01_4":
				case "File17Param01_5":
				case "File17Param01_6":
				case "File17Param01_7":
				case "File17Param01_8":
					index = 1;
					if (Settings._WiiMode)
					{
						index--;
					}
					index2 = C.BoolArrayToInt(File17Param01_1.Checked, File17Param01_2.Checked, File17Param01_3.Checked, File17Param01_4.Checked, File17Param01_5.Checked, File17Param01_6.Checked, File17Param01_7.Checked, File17Param01_8.Checked);
					break;
				// Flag bytes 16–19 are mirrored as a four-byte group in Wii mode: 16→19, 17→18,
				// 18→17 and 19→16.
				case "File17Param10_1":
				case "File17Param10_2":
				case "File17Param10_3":
				case "File17Param10_4":
				case "File17Param10_5":
				case "File17Param10_6":
				case "File17Param10_7":
				case "File17Param10_8":
					index = 16;
					if (Settings._WiiMode)
					{
						index += 3;
					}
					index2 = C.BoolArrayToInt(File17Param10_1.Checked, File17Param10_2.Checked, File17Param10_3.Checked, File17Param10_4.Checked, File17Param10_5.Checked, File17Param10_6.Checked, File17Param10_7.Checked, File17Param10_8.Checked);
					break;
				case "File17Param11_1":
				case "File17Param11_2":
				case "File17Param11_3":
				case "File17Param11_4":
				case "File17Param11_5":
				case "File17Param11_6":
				case "File17Param11_7":
				case "File17Param11_8":
					index = 17;
					if (Settings._WiiMode)
					{
						index++;
					}
					index2 = C.BoolArrayToInt(File17Param11_1.Checked, File17Param11_2.Checked, File17Param11_3.Checked, File17Param11_4.Checked, File17Param11_5.Checked, File17Param11_6.Checked, File17Param11_7.Checked, File17Param11_8.Checked);
					break;
				case "File17Param12_1":
				case "File17Param12_2":
				case "File17Param12_3":
				case "File17Param12_4":
				case "File17Param12_5":
				case "File17Param12_6":
				case "File17Param12_7":
				case "File17Param12_8":
					index = 18;
					if (Settings._WiiMode)
					{
						index--;
					}
					index2 = C.BoolArrayToInt(File17Param12_1.Checked, File17Param12_2.Checked, File17Param12_3.Checked, File17Param12_4.Checked, File17Param12_5.Checked, File17Param12_6.Checked, File17Param12_7.Checked, File17Param12_8.Checked);
					break;
				case "File17Param13_1":
				case "File17Param13_2":
				case "File17Param13_3":
				case "File17Param13_4":
				case "File17Param13_5":
				case "File17Param13_6":
				case "File17Param13_7":
				case "File17Param13_8":
					index = 19;
					if (Settings._WiiMode)
					{
						index -= 3;
					}
					index2 = C.BoolArrayToInt(File17Param13_1.Checked, File17Param13_2.Checked, File17Param13_3.Checked, File17Param13_4.Checked, File17Param13_5.Checked, File17Param13_6.Checked, File17Param13_7.Checked, File17Param13_8.Checked);
					break;
				// The next group, 20–23, follows the same rule: 20→23.
				case "File17Param14_1":
				case "File17Param14_2":
				case "File17Param14_3":
				case "File17Param14_4":
				case "File17Param14_5":
				case "File17Param14_6":
				case "File17Param14_7":
				case "File17Param14_8":
					index = 20;
					if (Settings._WiiMode)
					{
						index += 3;
					}
					index2 = C.BoolArrayToInt(File17Param14_1.Checked, File17Param14_2.Checked, File17Param14_3.Checked, File17Param14_4.Checked, File17Param14_5.Checked, File17Param14_6.Checked, File17Param14_7.Checked, File17Param14_8.Checked);
					break;
				case "File17Param15_1":
				case "File17Param15_2":
				case "File17Param15_3":
				case "File17Param15_4":
				case "File17Param15_5":
				case "File17Param15_6":
				case "File17Param15_7":
				case "File17Param15_8":
					index = 21;
					if (Settings._WiiMode)
					{
						index++;
					}
					index2 = C.BoolArrayToInt(File17Param15_1.Checked, File17Param15_2.Checked, File17Param15_3.Checked, File17Param15_4.Checked, File17Param15_5.Checked, File17Param15_6.Checked, File17Param15_7.Checked, File17Param15_8.Checked);
					break;
				case "File17Param16_1":
				case "File17Param16_2":
				case "File17Param16_3":
				case "File17Param16_4":
				case "File17Param16_5":
				case "File17Param16_6":
				case "File17Param16_7":
				case "File17Param16_8":
					index = 22;
					if (Settings._WiiMode)
					{
						index--;
					}
					index2 = C.BoolArrayToInt(File17Param16_1.Checked, File17Param16_2.Checked, File17Param16_3.Checked, File17Param16_4.Checked, File17Param16_5.Checked, File17Param16_6.Checked, File17Param16_7.Checked, File17Param16_8.Checked);
					break;
				case "File17Param17_1":
				case "File17Param17_2":
				case "File17Param17_3":
				case "File17Param17_4":
				case "File17Param17_5":
				case "File17Param17_6":
				case "File17Param17_7":
				case "File17Param17_8":
					index = 23;
					if (Settings._WiiMode)
					{
						index -= 3;
					}
					index2 = C.BoolArrayToInt(File17Param17_1.Checked, File17Param17_2.Checked, File17Param17_3.Checked, File17Param17_4.Checked, File17Param17_5.Checked, File17Param17_6.Checked, File17Param17_7.Checked, File17Param17_8.Checked);
					break;
				// Group 24–27 starts here, so 24 becomes 27 in Wii mode.
				case "File17Param18_1":
				case "File17Param18_2":
				case "File17Param18_3":
				case "File17Param18_4":
				case "File17Param18_5":
				case "File17Param18_6":
				case "File17Param18_7":
				case "File17Param18_8":
					index = 24;
					if (Settings._WiiMode)
					{
						index += 3;
					}
					index2 = C.BoolArrayToInt(File17Param18_1.Checked, File17Param18_2.Checked, File17Param18_3.Checked, File17Param18_4.Checked, File17Param18_5.Checked, File17Param18_6.Checked, File17Param18_7.Checked, File17Param18_8.Checked);
					break;
				case "File17Param19_1":
				case "File17Param19_2":
				case "File17Param19_3":
				case "File17Param19_4":
				case "File17Param19_5":
				case "File17Param19_6":
				case "File17Param19_7":
				case "File17Param19_8":
					index = 25;
					if (Settings._WiiMode)
					{
						index++;
					}
					index2 = C.BoolArrayToInt(File17Param19_1.Checked, File17Param19_2.Checked, File17Param19_3.Checked, File17Param19_4.Checked, File17Param19_5.Checked, File17Param19_6.Checked, File17Param19_7.Checked, File17Param19_8.Checked);
					// Bits 5 to 8 of this byte decide whether the controls for fields 8F, 90, 91
					// and 92 are enabled. While a bit is clear, its control ignores edits because
					// of the Enabled check at the top.
					File17Param8F.Enabled = File17Param19_5.Checked;
					File17Param90.Enabled = File17Param19_6.Checked;
					File17Param91.Enabled = File17Param19_7.Checked;
					File17Param92.Enabled = File17Param19_8.Checked;
					break;
				case "File17Param1A_1":
				case "File17Param1A_2":
				case "File17Param1A_3":
				case "File17Param1A_4":
				case "File17Param1A_5":
				case "File17Param1A_6":
				case "File17Param1A_7":
				case "File17Param1A_8":
					index = 26;
					if (Settings._WiiMode)
					{
						index--;
					}
					index2 = C.BoolArrayToInt(File17Param1A_1.Checked, File17Param1A_2.Checked, File17Param1A_3.Checked, File17Param1A_4.Checked, File17Param1A_5.Checked, File17Param1A_6.Checked, File17Param1A_7.Checked, File17Param1A_8.Checked);
					// In the same way, bits 1 to 5 of this byte enable the controls for fields 93
					// to 97.
					File17Param93.Enabled = File17Param1A_1.Checked;
					File17Param94.Enabled = File17Param1A_2.Checked;
					File17Param95.Enabled = File17Param1A_3.Checked;
					File17Param96.Enabled = File17Param1A_4.Checked;
					File17Param97.Enabled = File17Param1A_5.Checked;
					break;
				case "File17Param1B_1":
				case "File17Param1B_2":
				case "File17Param1B_3":
				case "File17Param1B_4":
				case "File17Param1B_5":
				case "File17Param1B_6":
				case "File17Param1B_7":
				case "File17Param1B_8":
					index = 27;
					if (Settings._WiiMode)
					{
						index -= 3;
					}
					index2 = C.BoolArrayToInt(File17Param1B_1.Checked, File17Param1B_2.Checked, File17Param1B_3.Checked, File17Param1B_4.Checked, File17Param1B_5.Checked, File17Param1B_6.Checked, File17Param1B_7.Checked, File17Param1B_8.Checked);
					break;
				// This flag byte sits at the fixed offset 173 (0xAD) and is not moved in Wii mode,
				// unlike the groups above.
				case "File17ParamAD_1":
				case "File17ParamAD_2":
				case "File17ParamAD_3":
				case "File17ParamAD_4":
				case "File17ParamAD_5":
				case "File17ParamAD_6":
				case "File17ParamAD_7":
				case "File17ParamAD_8":
					index = 173;
					index2 = C.BoolArrayToInt(File17ParamAD_1.Checked, File17ParamAD_2.Checked, File17ParamAD_3.Checked, File17ParamAD_4.Checked, File17ParamAD_5.Checked, File17ParamAD_6.Checked, File17ParamAD_7.Checked, File17ParamAD_8.Checked);
					break;
				// For these lists the offset is the hex text after the 'm' of "Param". For
				// example, "File17Param8E" splits into "File17Para" and "8E", which gives 142. The
				// value is the list position.
				case "File17Param02":
				case "File17Param03":
				case "File17Param58":
				case "File17Param59":
				case "File17Param5A":
				case "File17Param5B":
				case "File17Param84":
				case "File17Param85":
				case "File17Param86":
				case "File17Param87":
				case "File17Param88":
				case "File17Param89":
				case "File17Param8A":
				case "File17Param8B":
				case "File17Param8C":
				case "File17Param8D":
				case "File17Param8E":
				case "File17Param8F":
				case "File17Param90":
				case "File17Param91":
				case "File17Param92":
				case "File17Param93":
				case "File17Param94":
				case "File17Param95":
				case "File17Param96":
				case "File17Param97":
				case "File17ParamA0":
				case "File17ParamA1":
				case "File17ParamA2":
				case "File17ParamA3":
				case "File17ParamA4":
				case "File17ParamA5":
				case "File17ParamA6":
				case "File17ParamA7":
				case "File17ParamB1":
				case "File17ParamB2":
				case "File17ParamB3":
					text = name.Split('m')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					index2 = comboBox.SelectedIndex;
					// For field 89, any non-zero selection is stored as 5. For example, item 2
					// writes 5 and item 0 writes 0.
					if (name == "File17Param89" && comboBox.SelectedIndex != 0)
					{
						index2 = 5;
					}
					break;
				// In these lists the last item stands for 255, and every other item writes its own
				// position.
				case "File17Param98":
				case "File17Param99":
				case "File17Param9A":
				case "File17Param9B":
				case "File17ParamA8":
				case "File17ParamA9":
				case "File17ParamAA":
				case "File17ParamAB":
				case "File17ParamAC":
				case "File17ParamB4":
				case "File17ParamB5":
				case "File17ParamB6":
				case "File17ParamBB":
				case "File17ParamBC":
				case "File17ParamBD":
				case "File17ParamBF":
				case "File17ParamC0":
				case "File17ParamC1":
				case "File17ParamC3":
				case "File17ParamC4":
				case "File17ParamC5":
					text = name.Split('m')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					if (comboBox.SelectedIndex == comboBox.Items.Count - 1)
					{
						index2 = 255;
					}
					else
					{
						index2 = comboBox.SelectedIndex;
					}
					break;
				// These fields are four-byte floats parsed from text, at the hex offset in the
				// name; for example, "File17ParamC8" gives 200.
				case "File17Param04": 
				case "File17Param08":
				case "File17Param0C":
				case "File17Param50":
				case "File17Param54":
				case "File17Param5C":
				case "File17Param60":
				case "File17Param64":
				case "File17Param68":
				case "File17Param6C":
				case "File17Param74":
				case "File17Param78":
				case "File17Param7C":
				case "File17ParamC8":
					text = name.Split('m')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					data = C.StringFloatToByte(textBox.Text);
					break;
				// These are four-byte integers parsed from text at the hex offset in the name; for
				// example, "File17Param4C" gives 76.
				case "File17Param1C":
				case "File17Param20":
				case "File17Param24":
				case "File17Param30":
				case "File17Param34":
				case "File17Param38":
				case "File17Param3C":
				case "File17Param40":
				case "File17Param44":
				case "File17Param48":
				case "File17Param4C":
					text = name.Split('m')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					data = C.StringIntToByte(textBox.Text);
					break;
				// The selection is scaled by 20000 and sent through text, so C.StringIntToByte
				// receives, for example, "80000" for item 4.
				case "File17Param28":
				case "File17Param2C":
					text = name.Split('m')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					data = C.StringIntToByte((comboBox.SelectedIndex * 20000).ToString());
					break;
				// These are single-value fields from text. Convert.ToInt32 here has no culture
				// argument, so it parses with the current culture.
				case "File17Param70":
				case "File17Param72":
				case "File17Param80":
				case "File17Param82":
				case "File17Param9C":
				case "File17Param9D":
				case "File17Param9E":
				case "File17Param9F":
				case "File17ParamAE":
				case "File17ParamAF":
				case "File17ParamB0":
					text = name.Split('m')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					index2 = Convert.ToInt32(textBox.Text);
					// Only fields 70, 72, 80 and 82 are clamped to −127…255. For example, 300
					// becomes 255 and −200 becomes −127. In Wii mode their offset also moves up by
					// one, so 0x70 becomes 0x71.
					if (name == "File17Param70" || name == "File17Param72" || name == "File17Param80" || name == "File17Param82")
					{
						if (index2 > 255)
						{
							index2 = 255;
						}
						if (index2 < -127)
						{
							index2 = -127;
						}
						if (Settings._WiiMode)
						{
							index++;
						}
					}
					break;
				// This field sits at the fixed offset 0xC7, which is 199.
				case "File17ParamC7":
					text = name.Split('m')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					// The text is a fraction stored in hundredths, rounded and clamped to 0 to 255. For
					// example, "1.5" becomes 150, and any negative value becomes 0. The text is
					// parsed with the invariant culture, so a '.' separator is expected.
					index2 = (int)Math.Round(Convert.ToDouble(textBox.Text, CultureInfo.InvariantCulture) / 0.01);
					if (index2 > 255)
					{
						index2 = 255;
					}
					if (index2 < 0)
					{
						index2 = 0;
					}
					break;
				// This checkbox has no single field. When checked, it sets each of the bytes
				// 128–131 (0x80–0x83) to 0 with four separate calls and enables File17Param8E.
				// When unchecked, it only disables that control and leaves the bytes as they are.
				// The return skips the shared write.
				case "File17Param8083":
					if (File17Param8083.Checked)
					{
						F.UpdateIntInFile(0, 128, OpenedTempFile, 0);
						F.UpdateIntInFile(0, 129, OpenedTempFile, 0);
						F.UpdateIntInFile(0, 130, OpenedTempFile, 0);
						F.UpdateIntInFile(0, 131, OpenedTempFile, 0);
						File17Param8E.Enabled = true;
					}
					else
					{
						File17Param8E.Enabled = false;
					}
					return;
				// Each of these lists writes the same value to two places: B7 to 183 and 186, B8
				// to 184 and 190, and B9 to 185 and 194. The last item becomes 255. Both writes
				// happen here, and the return skips the shared write.
				case "File17ParamB7":
				case "File17ParamB8":
				case "File17ParamB9":
					if (comboBox.SelectedIndex == comboBox.Items.Count - 1)
					{
						switch (name)
						{
						case "File17ParamB7":
							F.UpdateIntInFile(0, 183, OpenedTempFile, 255);
							F.UpdateIntInFile(0, 186, OpenedTempFile, 255);
							break;
						case "File17ParamB8":
							F.UpdateIntInFile(0, 184, OpenedTempFile, 255);
							F.UpdateIntInFile(0, 190, OpenedTempFile, 255);
							break;
						case "File17ParamB9":
							F.UpdateIntInFile(0, 185, OpenedTempFile, 255);
							F.UpdateIntInFile(0, 194, OpenedTempFile, 255);
							break;
						}
					}
					else
					{
						switch (name)
						{
						case "File17ParamB7":
							F.UpdateIntInFile(0, 183, OpenedTempFile, comboBox.SelectedIndex);
							F.UpdateIntInFile(0, 186, OpenedTempFile, comboBox.SelectedIndex);
							break;
						case "File17ParamB8":
							F.UpdateIntInFile(0, 184, OpenedTempFile, comboBox.SelectedIndex);
							F.UpdateIntInFile(0, 190, OpenedTempFile, comboBox.SelectedIndex);
							break;
						case "File17ParamB9":
							F.UpdateIntInFile(0, 185, OpenedTempFile, comboBox.SelectedIndex);
							F.UpdateIntInFile(0, 194, OpenedTempFile, comboBox.SelectedIndex);
							break;
						}
					}
					return;
				// From here the roles are reversed: num holds the flag byte's offset and index
				// holds the slot offset num4. In Wii mode the four bytes 0–3 are mirrored (0→3,
				// 1→2, 2→1, 3→0). For example, slot 2 with Byte01 in Wii mode gives num 2 and
				// index 8.
				case "Blast2_Byte00_A":
				case "Blast2_Byte00_B":
				case "Blast2_Byte00_C":
				case "Blast2_Byte00_D":
				case "Blast2_Byte00_E":
				case "Blast2_Byte00_F":
				case "Blast2_Byte00_G":
				case "Blast2_Byte00_H":
					num = 0;
					if (Settings._WiiMode)
					{
						num += 3;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast2_Byte00_A.Checked, Blast2_Byte00_B.Checked, Blast2_Byte00_C.Checked, Blast2_Byte00_D.Checked, Blast2_Byte00_E.Checked, Blast2_Byte00_F.Checked, Blast2_Byte00_G.Checked, Blast2_Byte00_H.Checked);
					break;
				// The second flag byte: 1 becomes 2 in Wii mode, and it is still paired with num4
				// for the slot.
				case "Blast2_Byte01_A":
				case "Blast2_Byte01_B":
				case "Blast2_Byte01_C":
				case "Blast2_Byte01_D":
				case "Blast2_Byte01_E":
				case "Blast2_Byte01_F":
				case "Blast2_Byte01_G":
				case "Blast2_Byte01_H":
					num = 1;
					if (Settings._WiiMode)
					{
						num++;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast2_Byte01_A.Checked, Blast2_Byte01_B.Checked, Blast2_Byte01_C.Checked, Blast2_Byte01_D.Checked, Blast2_Byte01_E.Checked, Blast2_Byte01_F.Checked, Blast2_Byte01_G.Checked, Blast2_Byte01_H.Checked);
					break;
				case "Blast2_Byte02_A":
				case "Blast2_Byte02_B":
				case "Blast2_Byte02_C":
				case "Blast2_Byte02_D":
				case "Blast2_Byte02_E":
				case "Blast2_Byte02_F":
				case "Blast2_Byte02_G":
				case "Blast2_Byte02_H":
					num = 2;
					if (Settings._WiiMode)
					{
						num--;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast2_Byte02_A.Checked, Blast2_Byte02_B.Checked, Blast2_Byte02_C.Checked, Blast2_Byte02_D.Checked, Blast2_Byte02_E.Checked, Blast2_Byte02_F.Checked, Blast2_Byte02_G.Checked, Blast2_Byte02_H.Checked);
					break;
				case "Blast2_Byte03_A":
				case "Blast2_Byte03_B":
				case "Blast2_Byte03_C":
				case "Blast2_Byte03_D":
				case "Blast2_Byte03_E":
				case "Blast2_Byte03_F":
				case "Blast2_Byte03_G":
				case "Blast2_Byte03_H":
					num = 3;
					if (Settings._WiiMode)
					{
						num -= 3;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast2_Byte03_A.Checked, Blast2_Byte03_B.Checked, Blast2_Byte03_C.Checked, Blast2_Byte03_D.Checked, Blast2_Byte03_E.Checked, Blast2_Byte03_F.Checked, Blast2_Byte03_G.Checked, Blast2_Byte03_H.Checked);
					break;
				// The second flag group, bytes 12–15, is mirrored the same way: 12→15, 13→14,
				// 14→13, 15→12.
				case "Blast2_Byte0C_A":
				case "Blast2_Byte0C_B":
				case "Blast2_Byte0C_C":
				case "Blast2_Byte0C_D":
				case "Blast2_Byte0C_E":
				case "Blast2_Byte0C_F":
				case "Blast2_Byte0C_G":
				case "Blast2_Byte0C_H":
					num = 12;
					if (Settings._WiiMode)
					{
						num += 3;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast2_Byte0C_A.Checked, Blast2_Byte0C_B.Checked, Blast2_Byte0C_C.Checked, Blast2_Byte0C_D.Checked, Blast2_Byte0C_E.Checked, Blast2_Byte0C_F.Checked, Blast2_Byte0C_G.Checked, Blast2_Byte0C_H.Checked);
					break;
				case "Blast2_Byte0D_A":
				case "Blast2_Byte0D_B":
				case "Blast2_Byte0D_C":
				case "Blast2_Byte0D_D":
				case "Blast2_Byte0D_E":
				case "Blast2_Byte0D_F":
				case "Blast2_Byte0D_G":
				case "Blast2_Byte0D_H":
					num = 13;
					if (Settings._WiiMode)
					{
						num++;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast2_Byte0D_A.Checked, Blast2_Byte0D_B.Checked, Blast2_Byte0D_C.Checked, Blast2_Byte0D_D.Checked, Blast2_Byte0D_E.Checked, Blast2_Byte0D_F.Checked, Blast2_Byte0D_G.Checked, Blast2_Byte0D_H.Checked);
					break;
				case "Blast2_Byte0E_A":
				case "Blast2_Byte0E_B":
				case "Blast2_Byte0E_C":
				case "Blast2_Byte0E_D":
				case "Blast2_Byte0E_E":
				case "Blast2_Byte0E_F":
				case "Blast2_Byte0E_G":
				case "Blast2_Byte0E_H":
					num = 14;
					if (Settings._WiiMode)
					{
						num--;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast2_Byte0E_A.Checked, Blast2_Byte0E_B.Checked, Blast2_Byte0E_C.Checked, Blast2_Byte0E_D.Checked, Blast2_Byte0E_E.Checked, Blast2_Byte0E_F.Checked, Blast2_Byte0E_G.Checked, Blast2_Byte0E_H.Checked);
					break;
				case "Blast2_Byte0F_A":
				case "Blast2_Byte0F_B":
				case "Blast2_Byte0F_C":
				case "Blast2_Byte0F_D":
				case "Blast2_Byte0F_E":
				case "Blast2_Byte0F_F":
				case "Blast2_Byte0F_G":
				case "Blast2_Byte0F_H":
					num = 15;
					if (Settings._WiiMode)
					{
						num -= 3;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast2_Byte0F_A.Checked, Blast2_Byte0F_B.Checked, Blast2_Byte0F_C.Checked, Blast2_Byte0F_D.Checked, Blast2_Byte0F_E.Checked, Blast2_Byte0F_F.Checked, Blast2_Byte0F_G.Checked, Blast2_Byte0F_H.Checked);
					break;
				// The offset is the hex text after the lowercase 'e' of "Byte". Split is
				// case-sensitive, so an uppercase E in the hex part stays intact: "Blast2_Byte13E"
				// gives "13E", which is 318. These one-byte lists use the slot number num3.
				case "Blast2_Byte13E":
				case "Blast2_Byte159":
				case "Blast1_Byte64":
				case "Blast1_Byte66":
					text = name.Split('e')[1];
					num = int.Parse(text, NumberStyles.HexNumber);
					index = num3;
					index2 = comboBox.SelectedIndex;
					break;
				// These are four-byte floats paired with num4. Their offsets step by 0x0C (0x24,
				// 0x30, 0x3C…), which is three times the four-byte step of num4.
				case "Blast2_Byte24":
				case "Blast2_Byte30":
				case "Blast2_Byte3C":
				case "Blast2_Byte48":
				case "Blast2_Byte54":
				case "Blast2_Byte60":
				case "Blast2_Byte6C":
				case "Blast2_Byte78":
				case "Blast2_Byte84":
				case "Blast2_ByteD4":
				case "Blast2_ByteE0":
				case "Blast2_ByteEC":
				case "Blast2_ByteF8":
				case "Blast2_Byte104":
				case "Blast2_Byte110":
				case "Blast2_Byte11C":
				case "Blast2_Byte128":
				case "Blast2_Byte16C":
				case "Blast2_Byte178":
				case "Blast2_Byte1C0":
				case "Blast2_Byte1CC":
				case "Blast2_Byte1D8":
				case "Blast2_Byte1E4":
				case "Blast2_Byte1F0":
				case "Blast2_Byte1FC":
				case "Blast2_Byte214":
				case "Blast2_Byte22C":
				case "Blast2_Byte238":
				case "Blast1_Byte18":
				case "Blast1_Byte20":
				case "Blast1_Byte28":
				case "Blast1_Byte30":
				case "Blast1_Byte74":
				case "Blast1_ByteA0":
					text = name.Split('e')[1];
					num = int.Parse(text, NumberStyles.HexNumber);
					index = num4;
					data = C.StringFloatToByte(textBox.Text);
					break;
				// Item 40 of this list is stored as 255, and every other item writes its own
				// position.
				case "Blast2_Byte14D":
					text = name.Split('e')[1];
					num = int.Parse(text, NumberStyles.HexNumber);
					index = num3;
					index2 = ((comboBox.SelectedIndex != 40) ? comboBox.SelectedIndex : 255);
					break;
				// The sender is cast directly to NumericUpDown, and its decimal Value is truncated
				// to an int. These one-byte fields use num3, and their offsets step by 3 (0x90,
				// 0x93, 0x96), one byte per slot.
				case "Blast2_Byte90":
				case "Blast2_Byte93":
				case "Blast2_Byte96":
				case "Blast2_Byte9C":
				case "Blast2_Byte99":
				case "Blast2_Byte9F":
				case "Blast2_ByteA2":
				case "Blast2_ByteA5":
				case "Blast2_ByteA8":
				case "Blast2_ByteAB":
				case "Blast2_ByteAE":
				case "Blast2_ByteB1":
				case "Blast2_ByteB4":
				case "Blast2_ByteB7":
				case "Blast2_ByteBA":
				case "Blast2_ByteBD":
				case "Blast2_ByteC0":
				case "Blast2_ByteC3":
				case "Blast2_ByteC6":
				case "Blast2_ByteC9":
				case "Blast2_ByteCC":
				case "Blast2_ByteCF":
				case "Blast2_Byte138":
				case "Blast2_Byte13B":
				case "Blast2_Byte150":
				case "Blast2_Byte153":
				case "Blast2_Byte156":
				case "Blast2_Byte15C":
				case "Blast2_Byte15F":
				case "Blast2_Byte162":
				case "Blast2_Byte165":
				case "Blast2_Byte223":
				case "Blast2_Byte226":
				case "Blast2_Byte229":
					text = name.Split('e')[1];
					num = int.Parse(text, NumberStyles.HexNumber);
					index = num3;
					index2 = (int)((NumericUpDown)sender).Value;
					// Field 9C is stored one below the shown value, so a displayed 1 is written as
					// 0. The damage labels below use the displayed value.
					if (name == "Blast2_Byte9C")
					{
						index2--;
					}
					// The label is field 184 divided by the product of 93, 96 and 9C, using
					// integer division. For example, 12000 / (2 × 3 × 4) = 500. A zero divisor or
					// non-numeric text throws here, which also cancels the write of the field
					// being edited.
					if (Blast2_Byte190.Text != "")
					{
						BLAST2_RealDMG.Text = (Convert.ToInt32(Blast2_Byte184.Text) / ((int)Blast2_Byte93.Value * (int)Blast2_Byte96.Value * (int)Blast2_Byte9C.Value)).ToString(CultureInfo.InvariantCulture);
						BLAST2_RealDMGGuard.Text = (Convert.ToInt32(Blast2_Byte190.Text) / ((int)Blast2_Byte93.Value * (int)Blast2_Byte96.Value * (int)Blast2_Byte9C.Value)).ToString(CultureInfo.InvariantCulture);
					}
					break;
				// This is the Blast1 counterpart. Field 40 is stored one below its shown value,
				// and the labels divide 84 and 8C by the product of 3A, 3C and 40.
				case "Blast1_Byte3A":
				case "Blast1_Byte3C":
				case "Blast1_Byte40":
					text = name.Split('e')[1];
					num = int.Parse(text, NumberStyles.HexNumber);
					index = num3;
					index2 = (int)((NumericUpDown)sender).Value;
					if (name == "Blast1_Byte40")
					{
						index2--;
					}
					if (Blast1_Byte8C.Text != "")
					{
						BLAST1_RealDMG.Text = (Convert.ToInt32(Blast1_Byte84.Text) / ((int)Blast1_Byte3A.Value * (int)Blast1_Byte3C.Value * (int)Blast1_Byte40.Value)).ToString(CultureInfo.InvariantCulture);
						BLAST1_RealDMGGuard.Text = (Convert.ToInt32(Blast1_Byte8C.Text) / ((int)Blast1_Byte3A.Value * (int)Blast1_Byte3C.Value * (int)Blast1_Byte40.Value)).ToString(CultureInfo.InvariantCulture);
					}
					break;
				// These are one-byte slot fields taken from text and parsed with the invariant
				// culture, paired with num3.
				case "Blast2_Byte141":
				case "Blast2_Byte144":
				case "Blast2_Byte147":
				case "Blast2_Byte14A":
				case "Blast2_Byte168":
				case "Blast1_Byte38":
				case "Blast1_Byte3E":
				case "Blast1_Byte42":
				case "Blast1_Byte44":
				case "Blast1_Byte46":
				case "Blast1_Byte48":
				case "Blast1_Byte4A":
				case "Blast1_Byte4C":
				case "Blast1_Byte4E":
				case "Blast1_Byte50":
				case "Blast1_Byte52":
				case "Blast1_Byte54":
				case "Blast1_Byte56":
				case "Blast1_Byte58":
				case "Blast1_Byte5A":
				case "Blast1_Byte5C":
				case "Blast1_Byte5E":
				case "Blast1_Byte60":
				case "Blast1_Byte62":
				case "Blast1_Byte68":
				case "Blast1_Byte6A":
				case "Blast1_Byte6C":
				case "Blast1_Byte9E":
				case "Blast1_Byte94":
					text = name.Split('e')[1];
					num = int.Parse(text, NumberStyles.HexNumber);
					index = num3;
					index2 = Convert.ToInt32(textBox.Text, CultureInfo.InvariantCulture);
					break;
				// These are four-byte integers paired with num4. Editing any of them recomputes
				// both the Blast2 and the Blast1 damage labels, each only when its guard text box
				// is not empty.
				case "Blast2_Byte184":
				case "Blast2_Byte190":
				case "Blast2_Byte19C":
				case "Blast2_Byte1A8":
				case "Blast2_Byte1B4":
				case "Blast1_Byte84":
				case "Blast1_Byte8C":
				case "Blast1_ByteA8":
				case "Blast1_ByteB0":
				case "Blast1_ByteB8":
				case "Blast1_ByteC0":
					text = name.Split('e')[1];
					num = int.Parse(text, NumberStyles.HexNumber);
					index = num4;
					data = C.StringIntToByte(textBox.Text);
					if (Blast2_Byte190.Text != "")
					{
						BLAST2_RealDMG.Text = (Convert.ToInt32(Blast2_Byte184.Text) / ((int)Blast2_Byte93.Value * (int)Blast2_Byte96.Value * (int)Blast2_Byte9C.Value)).ToString(CultureInfo.InvariantCulture);
						BLAST2_RealDMGGuard.Text = (Convert.ToInt32(Blast2_Byte190.Text) / ((int)Blast2_Byte93.Value * (int)Blast2_Byte96.Value * (int)Blast2_Byte9C.Value)).ToString(CultureInfo.InvariantCulture);
					}
					if (Blast1_Byte8C.Text != "")
					{
						BLAST1_RealDMG.Text = (Convert.ToInt32(Blast1_Byte84.Text) / ((int)Blast1_Byte3A.Value * (int)Blast1_Byte3C.Value * (int)Blast1_Byte40.Value)).ToString(CultureInfo.InvariantCulture);
						BLAST1_RealDMGGuard.Text = (Convert.ToInt32(Blast1_Byte8C.Text) / ((int)Blast1_Byte3A.Value * (int)Blast1_Byte3C.Value * (int)Blast1_Byte40.Value)).ToString(CultureInfo.InvariantCulture);
					}
					break;
				// 544 is 0x220, written here as a literal. Item 6 of the list is stored as 254,
				// and other items write their own position.
				case "Blast2_Byte220":
					num = 544;
					index = num3;
					index2 = ((Blast2_Byte220.SelectedIndex != 6) ? Blast2_Byte220.SelectedIndex : 254);
					break;
				// The Blast1 flag bytes 0–3 follow the same pattern as Blast2: num is mirrored in
				// Wii mode and index is num4.
				case "Blast1_Byte00_1":
				case "Blast1_Byte00_2":
				case "Blast1_Byte00_3":
				case "Blast1_Byte00_4":
				case "Blast1_Byte00_5":
				case "Blast1_Byte00_6":
				case "Blast1_Byte00_7":
				case "Blast1_Byte00_8":
					num = 0;
					if (Settings._WiiMode)
					{
						num += 3;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast1_Byte00_1.Checked, Blast1_Byte00_2.Checked, Blast1_Byte00_3.Checked, Blast1_Byte00_4.Checked, Blast1_Byte00_5.Checked, Blast1_Byte00_6.Checked, Blast1_Byte00_7.Checked, Blast1_Byte00_8.Checked);
					break;
				case "Blast1_Byte01_1":
				case "Blast1_Byte01_2":
				case "Blast1_Byte01_3":
				case "Blast1_Byte01_4":
				case "Blast1_Byte01_5":
				case "Blast1_Byte01_6":
				case "Blast1_Byte01_7":
				case "Blast1_Byte01_8":
					num = 1;
					if (Settings._WiiMode)
					{
						num++;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast1_Byte01_1.Checked, Blast1_Byte01_2.Checked, Blast1_Byte01_3.Checked, Blast1_Byte01_4.Checked, Blast1_Byte01_5.Checked, Blast1_Byte01_6.Checked, Blast1_Byte01_7.Checked, Blast1_Byte01_8.Checked);
					break;
				case "Blast1_Byte02_1":
				case "Blast1_Byte02_2":
				case "Blast1_Byte02_3":
				case "Blast1_Byte02_4":
				case "Blast1_Byte02_5":
				case "Blast1_Byte02_6":
				case "Blast1_Byte02_7":
				case "Blast1_Byte02_8":
					num = 2;
					if (Settings._WiiMode)
					{
						num--;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast1_Byte02_1.Checked, Blast1_Byte02_2.Checked, Blast1_Byte02_3.Checked, Blast1_Byte02_4.Checked, Blast1_Byte02_5.Checked, Blast1_Byte02_6.Checked, Blast1_Byte02_7.Checked, Blast1_Byte02_8.Checked);
					break;
				case "Blast1_Byte03_1":
				case "Blast1_Byte03_2":
				case "Blast1_Byte03_3":
				case "Blast1_Byte03_4":
				case "Blast1_Byte03_5":
				case "Blast1_Byte03_6":
				case "Blast1_Byte03_7":
				case "Blast1_Byte03_8":
					num = 3;
					if (Settings._WiiMode)
					{
						num -= 3;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast1_Byte03_1.Checked, Blast1_Byte03_2.Checked, Blast1_Byte03_3.Checked, Blast1_Byte03_4.Checked, Blast1_Byte03_5.Checked, Blast1_Byte03_6.Checked, Blast1_Byte03_7.Checked, Blast1_Byte03_8.Checked);
					break;
				// The second Blast1 flag group, bytes 8–11, is mirrored as 8→11, 9→10, 10→9 and
				// 11→8 in Wii mode.
				case "Blast1_Byte08_A":
				case "Blast1_Byte08_B":
				case "Blast1_Byte08_C":
				case "Blast1_Byte08_D":
				case "Blast1_Byte08_E":
				case "Blast1_Byte08_F":
				case "Blast1_Byte08_G":
				case "Blast1_Byte08_H":
					num = 8;
					if (Settings._WiiMode)
					{
						num += 3;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast1_Byte08_A.Checked, Blast1_Byte08_B.Checked, Blast1_Byte08_C.Checked, Blast1_Byte08_D.Checked, Blast1_Byte08_E.Checked, Blast1_Byte08_F.Checked, Blast1_Byte08_G.Checked, Blast1_Byte08_H.Checked);
					break;
				case "Blast1_Byte09_A":
				case "Blast1_Byte09_B":
				case "Blast1_Byte09_C":
				case "Blast1_Byte09_D":
				case "Blast1_Byte09_E":
				case "Blast1_Byte09_F":
				case "Blast1_Byte09_G":
				case "Blast1_Byte09_H":
					num = 9;
					if (Settings._WiiMode)
					{
						num++;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast1_Byte09_A.Checked, Blast1_Byte09_B.Checked, Blast1_Byte09_C.Checked, Blast1_Byte09_D.Checked, Blast1_Byte09_E.Checked, Blast1_Byte09_F.Checked, Blast1_Byte09_G.Checked, Blast1_Byte09_H.Checked);
					break;
				case "Blast1_Byte0A_A":
				case "Blast1_Byte0A_B":
				case "Blast1_Byte0A_C":
				case "Blast1_Byte0A_D":
				case "Blast1_Byte0A_E":
				case "Blast1_Byte0A_F":
				case "Blast1_Byte0A_G":
				case "Blast1_Byte0A_H":
					num = 10;
					if (Settings._WiiMode)
					{
						num--;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast1_Byte0A_A.Checked, Blast1_Byte0A_B.Checked, Blast1_Byte0A_C.Checked, Blast1_Byte0A_D.Checked, Blast1_Byte0A_E.Checked, Blast1_Byte0A_F.Checked, Blast1_Byte0A_G.Checked, Blast1_Byte0A_H.Checked);
					break;
				case "Blast1_Byte0B_A":
				case "Blast1_Byte0B_B":
				case "Blast1_Byte0B_C":
				case "Blast1_Byte0B_D":
				case "Blast1_Byte0B_E":
				case "Blast1_Byte0B_F":
				case "Blast1_Byte0B_G":
				case "Blast1_Byte0B_H":
					num = 11;
					if (Settings._WiiMode)
					{
						num -= 3;
					}
					index = num4;
					index2 = C.BoolArrayToInt(Blast1_Byte0B_A.Checked, Blast1_Byte0B_B.Checked, Blast1_Byte0B_C.Checked, Blast1_Byte0B_D.Checked, Blast1_Byte0B_E.Checked, Blast1_Byte0B_F.Checked, Blast1_Byte0B_G.Checked, Blast1_Byte0B_H.Checked);
					break;
				case "Blast1_Byte96":
				case "Blast1_Byte98":
				case "Blast1_Byte9A":
				case "Blast1_Byte9C":
					// The offset comes from the hex after 'e', as in the other blast fields, for
					// example "Blast1_Byte9A" gives 154, and the slot is num3.
					text = name.Split('e')[1];
					num = int.Parse(text, NumberStyles.HexNumber);
					index = num3;
					index2 = Convert.ToInt32(textBox.Text);
					// These fields are clamped to the signed byte range −128 to 127 before writing.
					if (index2 > 127)
					{
						index2 = 127;
					}
					else if (index2 < -128)
					{
						index2 = -128;
					}
					break;
				// Melee fields use 48-byte records chosen by ListaMelee, with the hex offset after
				// the underscore. The text is parsed with Convert.ToInt32 before the type-specific
				// handling, so non-integer text fails before any write.
				case "MeleeByte_04":
				case "MeleeByte_06":
				case "MeleeByte_08":
				case "MeleeByte_0A":
				case "MeleeByte_0C":
				case "MeleeByte_0E":
				case "MeleeByte_10":
				case "MeleeByte_12":
				case "MeleeByte_13":
				case "MeleeByte_14":
				case "MeleeByte_15":
				case "MeleeByte_16":
				case "MeleeByte_17":
				case "MeleeByte_18":
				case "MeleeByte_19":
				case "MeleeByte_1A":
				case "MeleeByte_20":
				case "MeleeByte_25":
				case "MeleeByte_26":
				case "MeleeByte_27":
				case "MeleeByte_28":
				case "MeleeByte_2A":
				case "MeleeByte_2B":
				case "MeleeByte_2D":
				case "MeleeByte_2E":
				case "MeleeByte_2F":
					num = 48 * ListaMelee.SelectedIndex;
					text = name.Split('_')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					index2 = Convert.ToInt32(textBox.Text);
					switch (name)
					{
					// These seven fields are two bytes wide and are written directly rather than
					// through the shared call.
					case "MeleeByte_04":
					case "MeleeByte_06":
					case "MeleeByte_08":
					case "MeleeByte_0A":
					case "MeleeByte_0C":
					case "MeleeByte_0E":
					case "MeleeByte_10":
					{
						data = C.StringIntToByte(textBox.Text);
						// Two of the four bytes from C.StringIntToByte are kept: bytes 2 and 3 in
						// Wii mode, bytes 0 and 1 otherwise. They are written at num + index, and
						// the return skips the shared write.
						byte[] array = new byte[2];
						if (Settings._WiiMode)
						{
							array[0] = data[2];
							array[1] = data[3];
						}
						else
						{
							array[0] = data[0];
							array[1] = data[1];
						}
						F.UpdateBytesInFile(OpenedTempFile, array, num + index);
						return;
					}
					}
					break;
				// These are one-byte melee fields taken from the list position.
				case "MeleeByte_1B":
				case "MeleeByte_1C":
				case "MeleeByte_1D":
				case "MeleeByte_1E":
				case "MeleeByte_1F":
				case "MeleeByte_21":
				case "MeleeByte_22":
				case "MeleeByte_23":
				case "MeleeByte_24":
				case "MeleeByte_29":
				case "MeleeByte_2C":
					num = 48 * ListaMelee.SelectedIndex;
					text = name.Split('_')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					index2 = comboBox.SelectedIndex;
					break;
				// The model fields have no record base, so num stays 0 and only typeModel picks
				// the offset. BT2Model is handled apart from every other model type.
				case "BonesBox":
					switch (typeModel)
					{
					case "BT2Model":
						index = 32;
						break;
					default:
						index = 8;
						break;
					}
					index2 = Convert.ToInt32(BonesBox.Text);
					break;
				// The four camera floats sit at 16, 20, 24 and 28 for BT2Model and at 24, 28, 32
				// and 36 otherwise.
				case "Camara1pmdl":
					switch (typeModel)
					{
					case "BT2Model":
						index = 16;
						break;
					default:
						index = 24;
						break;
					}
					data = C.StringFloatToByte(Camara1pmdl.Text);
					break;
				case "Camara2pmdl":
					switch (typeModel)
					{
					case "BT2Model":
						index = 20;
						break;
					default:
						index = 28;
						break;
					}
					data = C.StringFloatToByte(Camara2pmdl.Text);
					break;
				case "Camara3pmdl":
					switch (typeModel)
					{
					case "BT2Model":
						index = 24;
						break;
					default:
						index = 32;
						break;
					}
					data = C.StringFloatToByte(Camara3pmdl.Text);
					break;
				case "Camara4pmdl":
					switch (typeModel)
					{
					case "BT2Model":
						index = 28;
						break;
					default:
						index = 36;
						break;
					}
					data = C.StringFloatToByte(Camara4pmdl.Text);
					break;
				// These flag bytes are at 0–3 for BT1Model and BT2Model and at 12–15 for other
				// types. Unlike the other flag groups, they are not mirrored in Wii mode.
				case "PMDL_Byte0C_1":
				case "PMDL_Byte0C_2":
				case "PMDL_Byte0C_3":
				case "PMDL_Byte0C_4":
				case "PMDL_Byte0C_5":
				case "PMDL_Byte0C_6":
				case "PMDL_Byte0C_7":
				case "PMDL_Byte0C_8":
					switch (typeModel)
					{
					case "BT1Model":
					case "BT2Model":
						index = 0;
						break;
					default:
						index = 12;
						break;
					}
					index2 = C.BoolArrayToInt(PMDL_Byte0C_1.Checked, PMDL_Byte0C_2.Checked, PMDL_Byte0C_3.Checked, PMDL_Byte0C_4.Checked, PMDL_Byte0C_5.Checked, PMDL_Byte0C_6.Checked, PMDL_Byte0C_7.Checked, PMDL_Byte0C_8.Checked);
					break;
				case "PMDL_Byte0D_1":
				case "PMDL_Byte0D_2":
				case "PMDL_Byte0D_3":
				case "PMDL_Byte0D_4":
				case "PMDL_Byte0D_5":
				case "PMDL_Byte0D_6":
				case "PMDL_Byte0D_7":
				case "PMDL_Byte0D_8":
					switch (typeModel)
					{
					case "BT1Model":
					case "BT2Model":
						index = 1;
						break;
					default:
						index = 13;
						break;
					}
					index2 = C.BoolArrayToInt(PMDL_Byte0D_1.Checked, PMDL_Byte0D_2.Checked, PMDL_Byte0D_3.Checked, PMDL_Byte0D_4.Checked, PMDL_Byte0D_5.Checked, PMDL_Byte0D_6.Checked, PMDL_Byte0D_7.Checked, PMDL_Byte0D_8.Checked);
					break;
				case "PMDL_Byte0E_1":
				case "PMDL_Byte0E_2":
				case "PMDL_Byte0E_3":
				case "PMDL_Byte0E_4":
				case "PMDL_Byte0E_5":
				case "PMDL_Byte0E_6":
				case "PMDL_Byte0E_7":
				case "PMDL_Byte0E_8":
					switch (typeModel)
					{
					case "BT1Model":
					case "BT2Model":
						index = 2;
						break;
					default:
						index = 14;
						break;
					}
					index2 = C.BoolArrayToInt(PMDL_Byte0E_1.Checked, PMDL_Byte0E_2.Checked, PMDL_Byte0E_3.Checked, PMDL_Byte0E_4.Checked, PMDL_Byte0E_5.Checked, PMDL_Byte0E_6.Checked, PMDL_Byte0E_7.Checked, PMDL_Byte0E_8.Checked);
					break;
				case "PMDL_Byte0F_1":
				case "PMDL_Byte0F_2":
				case "PMDL_Byte0F_3":
				case "PMDL_Byte0F_4":
				case "PMDL_Byte0F_5":
				case "PMDL_Byte0F_6":
				case "PMDL_Byte0F_7":
				case "PMDL_Byte0F_8":
					switch (typeModel)
					{
					case "BT1Model":
					case "BT2Model":
						index = 3;
						break;
					default:
						index = 15;
						break;
					}
					index2 = C.BoolArrayToInt(PMDL_Byte0F_1.Checked, PMDL_Byte0F_2.Checked, PMDL_Byte0F_3.Checked, PMDL_Byte0F_4.Checked, PMDL_Byte0F_5.Checked, PMDL_Byte0F_6.Checked, PMDL_Byte0F_7.Checked, PMDL_Byte0F_8.Checked);
					break;
				// These fields use a three-way choice of offset: BT1Model, BT2Model, or any other
				// type. Here that gives 16, 34 or 76.
				case "IDTexParpadeo":
					switch (typeModel)
					{
					case "BT1Model":
						index = 16;
						break;
					case "BT2Model":
						index = 34;
						break;
					default:
						index = 76;
						break;
					}
					index2 = Convert.ToInt32(IDTexParpadeo.Text);
					break;
				case "SumatoriaTotalBox":
					switch (typeModel)
					{
					case "BT1Model":
						index = 18;
						break;
					case "BT2Model":
						index = 35;
						break;
					default:
						index = 77;
						break;
					}
					index2 = Convert.ToInt32(SumatoriaTotalBox.Text);
					break;
				case "CantTexturasBox":
					switch (typeModel)
					{
					case "BT1Model":
						index = 20;
						break;
					case "BT2Model":
						index = 37;
						break;
					default:
						index = 79;
						break;
					}
					index2 = Convert.ToInt32(CantTexturasBox.Text);
					break;
				case "CantPaletasBox":
					switch (typeModel)
					{
					case "BT1Model":
						index = 21;
						break;
					case "BT2Model":
						index = 38;
						break;
					default:
						index = 80;
						break;
					}
					index2 = Convert.ToInt32(CantPaletasBox.Text);
					break;
				case "CantSombreadosBox":
					switch (typeModel)
					{
					case "BT1Model":
						index = 22;
						break;
					case "BT2Model":
						index = 39;
						break;
					default:
						index = 81;
						break;
					}
					index2 = Convert.ToInt32(CantSombreadosBox.Text);
					break;
				case "SumatoriaBox":
					switch (typeModel)
					{
					case "BT1Model":
						index = 23;
						break;
					case "BT2Model":
						index = 40;
						break;
					default:
						index = 82;
						break;
					}
					index2 = Convert.ToInt32(SumatoriaBox.Text);
					break;
				case "CantBrillosBox":
					switch (typeModel)
					{
					case "BT1Model":
						index = 24;
						break;
					case "BT2Model":
						index = 41;
						break;
					default:
						index = 83;
						break;
					}
					index2 = Convert.ToInt32(CantBrillosBox.Text);
					break;
				// AlphaTexID has only two layouts: 44 for BT2Model and 84 for all others.
				case "AlphaTexID":
					switch (typeModel)
					{
					case "BT2Model":
						index = 44;
						break;
					default:
						index = 84;
						break;
					}
					index2 = Convert.ToInt32(AlphaTexID.Text);
					break;
				// The part's base comes from GetModelStartIndex, and the field is at offset 10
				// from it. The text is read as hex, so "1F" gives 31. If TryParse fails, it leaves
				// 0, and 0 is written without the error message. The in-memory BoneID is updated
				// to the same value.
				case "IDBox":
					if (IDBox.Enabled)
					{
						num = GetModelStartIndex(SelectedModel);
						index = 10;
						int result = 0;
						int.TryParse(IDBox.Text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result);
						index2 = result;
						ListaPartes3D[SelectedModel].BoneID = index2;
					}
					break;
				// The in-memory Reflective flag is set first, then 1 or 0 is written at offset 12
				// of the part's block.
				case "BrilloParte3DCheckBox":
					ListaPartes3D[SelectedModel].Reflective = BrilloParte3DCheckBox.Checked;
					num = GetModelStartIndex(SelectedModel);
					index = 12;
					if (BrilloParte3DCheckBox.Checked == false)
					{
						index2 = 0;
					}
					else if (BrilloParte3DCheckBox.Checked)
					{
						index2 = 1;
					}
					break;
				// The offset is 12, 8 or 112 depending on typeModel. The value is a four-byte
				// integer from the text, and index2 is reset to 0 alongside it.
				case "FaldaOffsetText":
					switch (typeModel)
					{
					case "BT1Model":
						index = 12;
						break;
					case "BT2Model":
						index = 8;
						break;
					default:
						index = 112;
						break;
					}
					index2 = 0;
					data = C.StringIntToByte(FaldaOffsetText.Text);
					break;
				// Ki blast fields use 52-byte records chosen by KiBlastSelectorBox. The first two
				// flag bytes swap places in Wii mode.
				case "KiBlast_Byte00_A":
				case "KiBlast_Byte00_B":
				case "KiBlast_Byte00_C":
				case "KiBlast_Byte00_D":
				case "KiBlast_Byte00_E":
				case "KiBlast_Byte00_F":
				case "KiBlast_Byte00_G":
				case "KiBlast_Byte00_H":
					num = 52 * KiBlastSelectorBox.SelectedIndex;
					index = 0;
					if (Settings._WiiMode)
					{
						index++;
					}
					index2 = C.BoolArrayToInt(KiBlast_Byte00_A.Checked, KiBlast_Byte00_B.Checked, KiBlast_Byte00_C.Checked, KiBlast_Byte00_D.Checked, KiBlast_Byte00_E.Checked, KiBlast_Byte00_F.Checked, KiBlast_Byte00_G.Checked, KiBlast_Byte00_H.Checked);
					break;
				case "KiBlast_Byte01_A":
				case "KiBlast_Byte01_B":
				case "KiBlast_Byte01_C":
				case "KiBlast_Byte01_D":
				case "KiBlast_Byte01_E":
				case "KiBlast_Byte01_F":
				case "KiBlast_Byte01_G":
				case "KiBlast_Byte01_H":
					num = 52 * KiBlastSelectorBox.SelectedIndex;
					index = 1;
					if (Settings._WiiMode)
					{
						index--;
					}
					index2 = C.BoolArrayToInt(KiBlast_Byte01_A.Checked, KiBlast_Byte01_B.Checked, KiBlast_Byte01_C.Checked, KiBlast_Byte01_D.Checked, KiBlast_Byte01_E.Checked, KiBlast_Byte01_F.Checked, KiBlast_Byte01_G.Checked, KiBlast_Byte01_H.Checked);
					break;
				// These are one-byte fields from text. The offset is the hex after 'e', for
				// example "KiBlast_Byte30" gives 48.
				case "KiBlast_Byte03":
				case "KiBlast_Byte30":
				case "KiBlast_Byte32":
				case "KiBlast_Byte33":
					num = 52 * KiBlastSelectorBox.SelectedIndex;
					text = name.Split('e')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					index2 = Convert.ToInt32(textBox.Text);
					break;
				// These are four-byte integers from text at offsets 4, 8 and 12 of the record.
				case "KiBlast_Byte04":
				case "KiBlast_Byte08":
				case "KiBlast_Byte0C":
					num = 52 * KiBlastSelectorBox.SelectedIndex;
					text = name.Split('e')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					data = C.StringIntToByte(textBox.Text);
					break;
				// These are four-byte floats from text, from offset 16 (0x10) up to 44 (0x2C).
				case "KiBlast_Byte10":
				case "KiBlast_Byte14":
				case "KiBlast_Byte18":
				case "KiBlast_Byte1C":
				case "KiBlast_Byte20":
				case "KiBlast_Byte28":
				case "KiBlast_Byte2C":
					num = 52 * KiBlastSelectorBox.SelectedIndex;
					text = name.Split('e')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					data = C.StringFloatToByte(textBox.Text);
					break;
				// These are one-byte fields taken from the list position.
				case "KiBlast_Byte02":
				case "KiBlast_Byte24":
				case "KiBlast_Byte25":
				case "KiBlast_Byte26":
				case "KiBlast_Byte27":
				case "KiBlast_Byte31":
					num = 52 * KiBlastSelectorBox.SelectedIndex;
					text = name.Split('e')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					index2 = comboBox.SelectedIndex;
					break;
				// Camera edit entries are 36-byte records chosen by CamEdit_MainSelect. "CamEdit"
				// contains only an uppercase E, so splitting at 'e' breaks only in "Byte", and
				// index [1] is the hex offset.
				case "CamEdit_Byte00":
				case "CamEdit_Byte01":
				case "CamEdit_Byte02":
				case "CamEdit_Byte03":
					num = CamEdit_MainSelect.SelectedIndex * 36;
					text = name.Split('e')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					index2 = Convert.ToInt32(textBox.Text);
					break;
				// These are four-byte floats from offset 4 to 28 (0x1C).
				case "CamEdit_Byte04":
				case "CamEdit_Byte08":
				case "CamEdit_Byte0C":
				case "CamEdit_Byte10":
				case "CamEdit_Byte14":
				case "CamEdit_Byte18":
				case "CamEdit_Byte1C":
					num = CamEdit_MainSelect.SelectedIndex * 36;
					text = name.Split('e')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					data = C.StringFloatToByte(textBox.Text);
					break;
				// The loop flag is written at the selected audio's header offset plus 6, with num
				// fixed at 80. Convert.ToInt16 turns the checkbox into 0 or 1, and the in-memory
				// entry's Loop is updated too.
				case "AudioLoop":
					num = 80;
					index = VAGAudios[AudioSelector.SelectedIndex].Header_Offset + 6;
					index2 = Convert.ToInt16(AudioLoop.Checked);
					VAGAudios[AudioSelector.SelectedIndex].Loop = AudioLoop.Checked;
					break;
				// BeginUpdate and EndUpdate batch the list redraw while the row's text is replaced
				// by the chosen slot's entry. The selection is written as a four-byte integer at
				// row × 4, with num fixed at 16.
				case "SongsSlot":
					songTextList.BeginUpdate();
					num = 16;
					index = songTextList.SelectedIndex * 4;
					data = C.IntToByteArray(comboBox.SelectedIndex);
					songTextList.Items[songTextList.SelectedIndex] = SongsSlot.Items[comboBox.SelectedIndex];
					songTextList.EndUpdate();
					break;
				// "Movement" has two lowercase e's, so splitting at 'e' gives "Mov", "m", "nt_Byt"
				// and the offset. For example, "Movement_Byte9C" gives element [3] "9C", which is
				// 156. There is no record base, and these fields are floats.
				case "Movement_Byte00":
				case "Movement_Byte04":
				case "Movement_Byte08":
				case "Movement_Byte0C":
				case "Movement_Byte10":
				case "Movement_Byte14":
				case "Movement_Byte18":
				case "Movement_Byte1C":
				case "Movement_Byte20":
				case "Movement_Byte24":
				case "Movement_Byte28":
				case "Movement_Byte2C":
				case "Movement_Byte30":
				case "Movement_Byte34":
				case "Movement_Byte38":
				case "Movement_Byte3C":
				case "Movement_Byte40":
				case "Movement_Byte44":
				case "Movement_Byte48":
				case "Movement_Byte4C":
				case "Movement_Byte50":
				case "Movement_Byte54":
				case "Movement_Byte58":
				case "Movement_Byte5C":
				case "Movement_Byte60":
				case "Movement_Byte74":
				case "Movement_Byte78":
				case "Movement_Byte7C":
				case "Movement_Byte80":
				case "Movement_Byte84":
				case "Movement_Byte88":
				case "Movement_Byte8C":
				case "Movement_Byte90":
				case "Movement_Byte94":
				case "Movement_Byte98":
				case "Movement_Byte9C":
					text = name.Split('e')[3];
					index = int.Parse(text, NumberStyles.HexNumber);
					data = C.StringFloatToByte(textBox.Text);
					break;
				// The same name split applies, but these four fields hold four-byte integers
				// instead of floats.
				case "Movement_Byte64":
				case "Movement_Byte68":
				case "Movement_Byte6C":
				case "Movement_Byte70":
					text = name.Split('e')[3];
					index = int.Parse(text, NumberStyles.HexNumber);
					data = C.StringIntToByte(textBox.Text);
					break;
				// Quote settings use four-byte records chosen by QuotesChara. Bytes 0 and 2 come
				// from text, and bytes 1 and 3 come from checkboxes.
				case "QuotesByte_0":
				case "QuotesByte_2":
					num = QuotesChara.SelectedIndex * 4;
					text = name.Split('_')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					index2 = Convert.ToInt32(textBox.Text);
					break;
				case "QuotesByte_1":
				case "QuotesByte_3":
					num = QuotesChara.SelectedIndex * 4;
					text = name.Split('_')[1];
					index = int.Parse(text, NumberStyles.HexNumber);
					// Convert.ToInt32 on a bool gives 1 or 0. This case reads checkBox, so its
					// sender must be a CheckBox.
					index2 = Convert.ToInt32(checkBox.Checked);
					break;
				// Tournament entries are 100 bytes per difficulty, with 20 bytes per battle
				// inside. For example, difficulty 2 and battle 3 give num 200 and index 60.
				case "TourOpDif":
					num = TourDif.SelectedIndex * 100;
					index = TourOpBattle.SelectedIndex * 20;
					index2 = Convert.ToInt32(TourOpDif.Text);
					break;
				// "UnlockItem" has one lowercase e before "Byte", so the hex offset is element
				// [2]: "UnlockItem_Byte0C" gives "0C", which is 12. The base is 100 bytes per
				// tournament.
				case "UnlockItem_Byte00":
				case "UnlockItem_Byte04":
				case "UnlockItem_Byte08":
				case "UnlockItem_Byte0C":
					num = UnlockItemTourSelect.SelectedIndex * 100;
					text = name.Split('e')[2];
					index = int.Parse(text, NumberStyles.HexNumber);
					data = C.StringIntToByte(textBox.Text);
					break;
				// These fields add 4 bytes per difficulty to the tournament base. For example,
				// tournament 1 and difficulty 2 give 100 + 8 = 108.
				case "UnlockItem_Byte10":
				case "UnlockItem_Byte1C":
					num = UnlockItemTourSelect.SelectedIndex * 100 + UnlockItemTourDif.SelectedIndex * 4;
					text = name.Split('e')[2];
					index = int.Parse(text, NumberStyles.HexNumber);
					data = C.StringIntToByte(textBox.Text);
					break;
				case "UnlockItem_Byte28":
				case "UnlockItem_Byte34":
				case "UnlockItem_Byte40":
				case "UnlockItem_Byte4C":
				case "UnlockItem_Byte58":
					num = UnlockItemTourSelect.SelectedIndex * 100 + UnlockItemTourDif.SelectedIndex * 4;
					text = name.Split('e')[2];
					index = int.Parse(text, NumberStyles.HexNumber);
					// The last list item is written as −1 in four bytes, and other items write
					// their own position.
					if (comboBox.SelectedIndex == comboBox.Items.Count - 1)
					{
						data = C.IntToByteArray(-1);
					}
					else
					{
						data = C.IntToByteArray(comboBox.SelectedIndex);
					}
					break;
				// Controls whose names are not listed here return without writing anything.
				default:
					return;
				}
				// This is the single write for every case that breaks out of the switch. It always
				// receives num, index, index2 and data together, and each case has set either
				// index2 or data.
				F.UpdateIntInFile(num, index, OpenedTempFile, index2, data);
			}
			catch (Exception)
			{
				// The message does not say which field or why. Any value already written by a
				// direct call earlier in the same case stays written.
				MessageBox.Show("Wrong Value");
			}
		}
	}
}
