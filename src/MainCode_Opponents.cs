using System;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Media;
using System.Windows.Forms;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        // Set while ReadMisionOpParams fills the boxes, so the handlers below leave the temp file
        // alone when they fire for values that were only read.
        private bool ReadingOpSet = false;

        /// <summary>
        /// Shows the selected set of the record FillFileBytes loaded, the inverse of
        /// UpdateOpponentChar and UpdateOpponentItems: per slot the character id at +0, the
        /// costume at +4, the AI level at +8 and eight items from +12. Stored ids 998 and 999 go
        /// back to list positions 161/162 for characters and 350/351 for items.
        /// </summary>
        public void ReadMisionOpParams(object sender, EventArgs e)
        {
            ComboBox[] charBoxes = { MisionCharBox1, MisionCharBox2, MisionCharBox3, MisionCharBox4, MisionCharBox5 };
            ComboBox[] skinBoxes = { MisionCharSkinBox1, MisionCharSkinBox2, MisionCharSkinBox3, MisionCharSkinBox4, MisionCharSkinBox5 };
            TextBox[] iaBoxes = { MisionCharIABox1, MisionCharIABox2, MisionCharIABox3, MisionCharIABox4, MisionCharIABox5 };
            ComboBox[,] itemBoxes = {
                { MisionCharItem1Box1, MisionCharItem2Box1, MisionCharItem3Box1, MisionCharItem4Box1, MisionCharItem5Box1, MisionCharItem6Box1, MisionCharItem7Box1, MisionCharItem8Box1 },
                { MisionCharItem1Box2, MisionCharItem2Box2, MisionCharItem3Box2, MisionCharItem4Box2, MisionCharItem5Box2, MisionCharItem6Box2, MisionCharItem7Box2, MisionCharItem8Box2 },
                { MisionCharItem1Box3, MisionCharItem2Box3, MisionCharItem3Box3, MisionCharItem4Box3, MisionCharItem5Box3, MisionCharItem6Box3, MisionCharItem7Box3, MisionCharItem8Box3 },
                { MisionCharItem1Box4, MisionCharItem2Box4, MisionCharItem3Box4, MisionCharItem4Box4, MisionCharItem5Box4, MisionCharItem6Box4, MisionCharItem7Box4, MisionCharItem8Box4 },
                { MisionCharItem1Box5, MisionCharItem2Box5, MisionCharItem3Box5, MisionCharItem4Box5, MisionCharItem5Box5, MisionCharItem6Box5, MisionCharItem7Box5, MisionCharItem8Box5 } };
            // Same 220-byte set stride as the writers.
            var offset = (220 * MisionOpSetBox.SelectedIndex);

            // Each box set here fires its handler, which still refreshes the slot image; the
            // flag only keeps the record from being written back.
            ReadingOpSet = true;
            try
            {
                // Only slots that lie inside the loaded record are read and enabled. A slot past
                // it (2 to 5 in the one-opponent modes, which load 44 bytes, and 4 and 5 of the
                // second circuit set) is disabled and shown "Empty", as ReadFile does.
                for (int n = 0; n < 5; n++)
                {
                    var slot = offset + 44 * n;
                    bool inside = slot + 44 <= Mission100OpponentParam.Length;
                    charBoxes[n].Enabled = skinBoxes[n].Enabled = iaBoxes[n].Enabled = inside;
                    for (int i = 0; i < 8; i++) itemBoxes[n, i].Enabled = inside;
                    if (!inside) { charBoxes[n].SelectedIndex = 162; continue; }
                    var charId = C.GetIntFrom4Bytes(slot, Mission100OpponentParam);
                    switch (charId)
                    {
                        case 998: charBoxes[n].SelectedIndex = 161; break;
                        case 999: charBoxes[n].SelectedIndex = 162; break;
                        default: charBoxes[n].SelectedIndex = charId; break;
                    }
                    skinBoxes[n].SelectedIndex = C.GetIntFrom4Bytes(slot + 4, Mission100OpponentParam);
                    iaBoxes[n].Text = C.GetIntFrom4Bytes(slot + 8, Mission100OpponentParam).ToString();
                    for (int i = 0; i < 8; i++)
                    {
                        var itemId = C.GetIntFrom4Bytes(slot + 12 + 4 * i, Mission100OpponentParam);
                        switch (itemId)
                        {
                            case 998: itemBoxes[n, i].SelectedIndex = 350; break;
                            case 999: itemBoxes[n, i].SelectedIndex = 351; break;
                            default: itemBoxes[n, i].SelectedIndex = itemId; break;
                        }
                    }
                }
            }
            finally { ReadingOpSet = false; }
        }

        public void UpdateOpponentChar(object sender, EventArgs e)
        {
            // Settings._assets is 1-based, so subtracting one picks the matching entry in
            // MinisAssets; a value of 0 would index -1 and throw.
            var imagesFolder = Path.Combine(ExePath, "resource/images/" + MinisAssets[Settings._assets - 1] + "/");
            // A fixed placeholder image shown when a slot's box is disabled, so the preview never
            // keeps a stale character.
            var emptyImage = Path.Combine(ExePath, "resource/images/" + MinisAssets[Settings._assets - 1] + "/164.png");
            // Each opponent set takes 220 bytes in Mission100OpponentParam: five slots of 44 bytes
            // each. For example, set index 2 starts at 2 * 220 = 440.
            var offset = (220 * MisionOpSetBox.SelectedIndex);
            var charVariable = 0;
            var charId = 0;
            var charIaVariable = 0;
            var charSkinVariable = 0;

            // The same handler serves every character, costume and AI box, so the sender's control
            // name picks both the slot and the field to write. Renaming a control in the designer
            // silently drops it from this switch.
            switch (((Control)sender).Name)
            {
                case "MisionCharBox1":
                    // A disabled slot only shows the placeholder and returns before any byte is
                    // changed or the file is rewritten.
                    if (!MisionCharBox1.Enabled)
                    {
                        MisionImgChar1.Image = Image.FromFile(emptyImage);
                        return;
                    }

                    charVariable = MisionCharBox1.SelectedIndex;
                    charSkinVariable = MisionCharSkinBox1.SelectedIndex;
                    // List positions 161 and 162 are stored as 998 and 999 rather than as their
                    // index. Every other position is written as the index itself, so the list
                    // order must match the game's id order.
                    switch (charVariable)
                    {
                        case 161: charId = 998; break;
                        case 162: charId = 999; break;
                        default: charId = charVariable; break;
                    }

                    // The character id sits at byte 0 of slot 1. Slot n starts at (n - 1) * 44, so
                    // slot 3 in set 2 writes at 88 + 440 = 528.
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, (0 + offset), charId);
                    // The base image uses the list index, not the stored id, so 161 and 162 still
                    // need their own png files. The costume image, if present, is loaded
                    // afterwards and replaces it.
                    MisionImgChar1.Image = Image.FromFile($"{imagesFolder}{charVariable}.png");
                    if (File.Exists($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png"))
                        MisionImgChar1.Image = Image.FromFile($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png");
                    break;
                case "MisionCharBox2":
                    if (!MisionCharBox2.Enabled)
                    {
                        MisionImgChar2.Image = Image.FromFile(emptyImage);
                        return;
                    }

                    charVariable = MisionCharBox2.SelectedIndex;
                    charSkinVariable = MisionCharSkinBox2.SelectedIndex;
                    switch (charVariable)
                    {
                        case 161: charId = 998; break;
                        case 162: charId = 999; break;
                        default: charId = charVariable; break;
                    }

                    // Slot 2 starts 44 bytes after slot 1; its character id is at 44 + offset.
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, (44 + offset), charId);
                    MisionImgChar2.Image = Image.FromFile($"{imagesFolder}{charVariable}.png");
                    if (File.Exists($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png"))
                        MisionImgChar2.Image = Image.FromFile($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png");
                    break;
                case "MisionCharBox3":
                    if (!MisionCharBox3.Enabled)
                    {
                        MisionImgChar3.Image = Image.FromFile(emptyImage);
                        return;
                    }

                    charVariable = MisionCharBox3.SelectedIndex;
                    charSkinVariable = MisionCharSkinBox3.SelectedIndex;
                    switch (charVariable)
                    {
                        case 161: charId = 998; break;
                        case 162: charId = 999; break;
                        default: charId = charVariable; break;
                    }

                    // Slot 3 character id, at 2 * 44 = 88 within the set.
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, (88 + offset), charId);
                    MisionImgChar3.Image = Image.FromFile($"{imagesFolder}{charVariable}.png");
                    if (File.Exists($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png"))
                        MisionImgChar3.Image = Image.FromFile($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png");
                    break;
                case "MisionCharBox4":
                    if (!MisionCharBox4.Enabled)
                    {
                        MisionImgChar4.Image = Image.FromFile(emptyImage);
                        return;
                    }

                    charVariable = MisionCharBox4.SelectedIndex;
                    charSkinVariable = MisionCharSkinBox4.SelectedIndex;
                    switch (charVariable)
                    {
                        case 161: charId = 998; break;
                        case 162: charId = 999; break;
                        default: charId = charVariable; break;
                    }

                    // Slot 4 character id, at 3 * 44 = 132 within the set.
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, (132 + offset), charId);
                    MisionImgChar4.Image = Image.FromFile($"{imagesFolder}{charVariable}.png");
                    if (File.Exists($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png"))
                        MisionImgChar4.Image = Image.FromFile($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png");
                    break;
                case "MisionCharBox5":
                    if (!MisionCharBox5.Enabled)
                    {
                        MisionImgChar5.Image = Image.FromFile(emptyImage);
                        return;
                    }

                    charVariable = MisionCharBox5.SelectedIndex;
                    charSkinVariable = MisionCharSkinBox5.SelectedIndex;
                    switch (charVariable)
                    {
                        case 161: charId = 998; break;
                        case 162: charId = 999; break;
                        default: charId = charVariable; break;
                    }

                    // Slot 5 character id, at 4 * 44 = 176; the slot runs to 219, the last byte of
                    // the 220-byte set.
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, (176 + offset), charId);
                    MisionImgChar5.Image = Image.FromFile($"{imagesFolder}{charVariable}.png");
                    if (File.Exists($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png"))
                        MisionImgChar5.Image = Image.FromFile($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png");
                    break;
                case "MisionCharSkinBox1":
                    if (!MisionCharSkinBox1.Enabled)
                    {
                        MisionImgChar1.Image = Image.FromFile(emptyImage);
                        return;
                    }

                    charVariable = MisionCharBox1.SelectedIndex;
                    charSkinVariable = MisionCharSkinBox1.SelectedIndex;
                    // The costume is stored 4 bytes after the character id as the zero-based list
                    // index. The image file name uses index + 1, so costume index 0 loads
                    // "<char>_1.png".
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, 4 + offset, charSkinVariable);
                    // Prefer the costume-specific image and fall back to the plain character image
                    // when no such file exists.
                    if (File.Exists($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png"))
                        MisionImgChar1.Image = Image.FromFile($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png");
                    else
                        MisionImgChar1.Image = Image.FromFile($"{imagesFolder}{charVariable}.png");
                    break;
                case "MisionCharSkinBox2":
                    if (!MisionCharSkinBox2.Enabled)
                    {
                        MisionImgChar2.Image = Image.FromFile(emptyImage);
                        return;
                    }

                    charVariable = MisionCharBox2.SelectedIndex;
                    charSkinVariable = MisionCharSkinBox2.SelectedIndex;
                    // Slot 2 costume, at 44 + 4 = 48.
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, 48 + offset, charSkinVariable);
                    if (File.Exists($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png"))
                        MisionImgChar2.Image = Image.FromFile($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png");
                    else
                        MisionImgChar2.Image = Image.FromFile($"{imagesFolder}{charVariable}.png");
                    break;
                case "MisionCharSkinBox3":
                    if (!MisionCharSkinBox3.Enabled)
                    {
                        MisionImgChar3.Image = Image.FromFile(emptyImage);
                        return;
                    }

                    charVariable = MisionCharBox3.SelectedIndex;
                    charSkinVariable = MisionCharSkinBox3.SelectedIndex;
                    // Slot 3 costume, at 88 + 4 = 92.
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, 92 + offset, charSkinVariable);
                    if (File.Exists($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png"))
                        MisionImgChar3.Image = Image.FromFile($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png");
                    else
                        MisionImgChar3.Image = Image.FromFile($"{imagesFolder}{charVariable}.png");
                    break;
                case "MisionCharSkinBox4":
                    if (!MisionCharSkinBox4.Enabled)
                    {
                        MisionImgChar4.Image = Image.FromFile(emptyImage);
                        return;
                    }

                    charVariable = MisionCharBox4.SelectedIndex;
                    charSkinVariable = MisionCharSkinBox4.SelectedIndex;
                    // Slot 4 costume, at 132 + 4 = 136.
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, 136 + offset, charSkinVariable);
                    if (File.Exists($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png"))
                        MisionImgChar4.Image = Image.FromFile($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png");
                    else
                        MisionImgChar4.Image = Image.FromFile($"{imagesFolder}{charVariable}.png");
                    break;
                case "MisionCharSkinBox5":
                    if (!MisionCharSkinBox5.Enabled)
                    {
                        MisionImgChar5.Image = Image.FromFile(emptyImage);
                        return;
                    }

                    charVariable = MisionCharBox5.SelectedIndex;
                    charSkinVariable = MisionCharSkinBox5.SelectedIndex;
                    // Slot 5 costume, at 176 + 4 = 180.
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, 180 + offset, charSkinVariable);
                    if (File.Exists($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png"))
                        MisionImgChar5.Image = Image.FromFile($"{imagesFolder}{charVariable}_{charSkinVariable + 1}.png");
                    else
                        MisionImgChar5.Image = Image.FromFile($"{imagesFolder}{charVariable}.png");
                    break;

                case "MisionCharIABox1":
                    // AI level boxes change no image, so a disabled box just returns without
                    // writing.
                    if (!MisionCharIABox1.Enabled) return;
                    // The AI level is taken from the box text. Empty or non-numeric text returns
                    // before anything is written.
                    if (!int.TryParse(MisionCharIABox1.Text, out charIaVariable)) return;
                    // The AI level sits 8 bytes into the slot, after the character id and costume.
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, (8 + offset), charIaVariable);
                    break;
                case "MisionCharIABox2":
                    if (!MisionCharIABox2.Enabled) return;
                    if (!int.TryParse(MisionCharIABox2.Text, out charIaVariable)) return;
                    // Slot 2 AI level, at 44 + 8 = 52.
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, (52 + offset), charIaVariable);
                    break;
                case "MisionCharIABox3":
                    if (!MisionCharIABox3.Enabled) return;
                    if (!int.TryParse(MisionCharIABox3.Text, out charIaVariable)) return;
                    // Slot 3 AI level, at 88 + 8 = 96.
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, (96 + offset), charIaVariable);
                    break;
                case "MisionCharIABox4":
                    if (!MisionCharIABox4.Enabled) return;
                    if (!int.TryParse(MisionCharIABox4.Text, out charIaVariable)) return;
                    // Slot 4 AI level, at 132 + 8 = 140.
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, (140 + offset), charIaVariable);
                    break;
                case "MisionCharIABox5":
                    if (!MisionCharIABox5.Enabled) return;
                    if (!int.TryParse(MisionCharIABox5.Text, out charIaVariable)) return;
                    // Slot 5 AI level, at 176 + 8 = 184.
                    Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, (184 + offset), charIaVariable);
                    break;
            }

            // The whole updated parameter block is written back to the temp file at OpponentIndex
            // times the selected entry. This covers every set, not only the 220 bytes just
            // changed.
            if (!ReadingOpSet) F.UpdateBytesInFile(OpenedTempFile, Mission100OpponentParam, (OpponentIndex * MisionOpSelectBox.SelectedIndex));
        }

        /// <summary>
        /// Writes one carried item for one slot. Each slot holds eight 4-byte item fields at slot
        /// start + 12 through slot start + 40.
        /// </summary>
        public void UpdateOpponentItems(object sender, EventArgs e)
        {
            var itemVariable = 0;
            var itemOffset = 0;
            // Same 220-byte set stride as the character handler; the item offsets below are
            // relative to the start of the set.
            var offset = (220 * MisionOpSetBox.SelectedIndex);

            // The sender name picks both the slot (the BoxN suffix) and the item field (the ItemN
            // number).
            switch (((Control)sender).Name)
            {
                //Opponent 1 - Ally 1
                case "MisionCharItem1Box1": 
                    // A disabled item box returns before anything is written, so the stored item
                    // stays as it was.
                    if (!MisionCharItem1Box1.Enabled) return;
                    // Item list positions 350 and 351 are stored as 998 and 999. Every other
                    // position is stored as the index itself, so the list order must match the
                    // game's item ids.
                    switch (MisionCharItem1Box1.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem1Box1.SelectedIndex; break;
                    }

                    // Item 1 of slot 1 follows the character id, costume and AI level: 0 + 12.
                    itemOffset = 12;
                    break;
                case "MisionCharItem2Box1":
                    if (!MisionCharItem2Box1.Enabled) return;
                    switch (MisionCharItem2Box1.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem2Box1.SelectedIndex; break;
                    }

                    // Each later item field is 4 bytes further on: item 2 of slot 1 is at 12 + 4 =
                    // 16.
                    itemOffset = 16;
                    break;
                case "MisionCharItem3Box1":
                    if (!MisionCharItem3Box1.Enabled) return;
                    switch (MisionCharItem3Box1.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem3Box1.SelectedIndex; break;
                    }

                    itemOffset = 20;
                    break;
                case "MisionCharItem4Box1":
                    if (!MisionCharItem4Box1.Enabled) return;
                    switch (MisionCharItem4Box1.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem4Box1.SelectedIndex; break;
                    }

                    itemOffset = 24;
                    break;
                case "MisionCharItem5Box1":
                    if (!MisionCharItem5Box1.Enabled) return;
                    switch (MisionCharItem5Box1.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem5Box1.SelectedIndex; break;
                    }

                    itemOffset = 28;
                    break;
                case "MisionCharItem6Box1":
                    if (!MisionCharItem6Box1.Enabled) return;
                    switch (MisionCharItem6Box1.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem6Box1.SelectedIndex; break;
                    }

                    // Item 6 of slot 1 is at 12 + 5 * 4 = 32.
                    itemOffset = 32;
                    break;
                case "MisionCharItem7Box1":
                    if (!MisionCharItem7Box1.Enabled) return;
                    switch (MisionCharItem7Box1.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem7Box1.SelectedIndex; break;
                    }

                    itemOffset = 36;
                    break;
                case "MisionCharItem8Box1":
                    if (!MisionCharItem8Box1.Enabled) return;
                    switch (MisionCharItem8Box1.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem8Box1.SelectedIndex; break;
                    }

                    // The last item of slot 1, at 40, ends at byte 43, just before slot 2 begins
                    // at 44.
                    itemOffset = 40;
                    break;

                //Opponent 2 - Ally 2
                case "MisionCharItem1Box2":
                    if (!MisionCharItem1Box2.Enabled) return;
                    switch (MisionCharItem1Box2.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem1Box2.SelectedIndex; break;
                    }

                    // Slot 2 items begin at 44 + 12 = 56.
                    itemOffset = 56;
                    break;
                case "MisionCharItem2Box2":
                    if (!MisionCharItem2Box2.Enabled) return;
                    switch (MisionCharItem2Box2.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem2Box2.SelectedIndex; break;
                    }

                    itemOffset = 60;
                    break;
                case "MisionCharItem3Box2":
                    if (!MisionCharItem3Box2.Enabled) return;
                    switch (MisionCharItem3Box2.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem3Box2.SelectedIndex; break;
                    }

                    itemOffset = 64;
                    break;
                case "MisionCharItem4Box2":
                    if (!MisionCharItem4Box2.Enabled) return;
                    switch (MisionCharItem4Box2.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem4Box2.SelectedIndex; break;
                    }

                    itemOffset = 68;
                    break;
                case "MisionCharItem5Box2":
                    if (!MisionCharItem5Box2.Enabled) return;
                    switch (MisionCharItem5Box2.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem5Box2.SelectedIndex; break;
                    }

                    itemOffset = 72;
                    break;
                case "MisionCharItem6Box2":
                    if (!MisionCharItem6Box2.Enabled) return;
                    switch (MisionCharItem6Box2.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem6Box2.SelectedIndex; break;
                    }

                    itemOffset = 76;
                    break;
                case "MisionCharItem7Box2":
                    if (!MisionCharItem7Box2.Enabled) return;
                    switch (MisionCharItem7Box2.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem7Box2.SelectedIndex; break;
                    }

                    itemOffset = 80;
                    break;
                case "MisionCharItem8Box2":
                    if (!MisionCharItem8Box2.Enabled) return;
                    switch (MisionCharItem8Box2.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem8Box2.SelectedIndex; break;
                    }

                    // Slot 2 item 8, at 56 + 7 * 4 = 84.
                    itemOffset = 84;
                    break;

                //Opponent 3 - Ally 3
                case "MisionCharItem1Box3":
                    if (!MisionCharItem1Box3.Enabled) return;
                    switch (MisionCharItem1Box3.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem1Box3.SelectedIndex; break;
                    }

                    // Slot 3 items begin at 88 + 12 = 100.
                    itemOffset = 100;
                    break;
                case "MisionCharItem2Box3":
                    if (!MisionCharItem2Box3.Enabled) return;
                    switch (MisionCharItem2Box3.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem2Box3.SelectedIndex; break;
                    }

                    itemOffset = 104;
                    break;
                case "MisionCharItem3Box3":
                    if (!MisionCharItem3Box3.Enabled) return;
                    switch (MisionCharItem3Box3.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem3Box3.SelectedIndex; break;
                    }

                    itemOffset = 108;
                    break;
                case "MisionCharItem4Box3":
                    if (!MisionCharItem4Box3.Enabled) return;
                    switch (MisionCharItem4Box3.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem4Box3.SelectedIndex; break;
                    }

                    itemOffset = 112;
                    break;
                case "MisionCharItem5Box3":
                    if (!MisionCharItem5Box3.Enabled) return;
                    switch (MisionCharItem5Box3.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem5Box3.SelectedIndex; break;
                    }

                    itemOffset = 116;
                    break;
                case "MisionCharItem6Box3":
                    if (!MisionCharItem6Box3.Enabled) return;
                    switch (MisionCharItem6Box3.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem6Box3.SelectedIndex; break;
                    }

                    itemOffset = 120;
                    break;
                case "MisionCharItem7Box3":
                    if (!MisionCharItem7Box3.Enabled) return;
                    switch (MisionCharItem7Box3.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem7Box3.SelectedIndex; break;
                    }

                    itemOffset = 124;
                    break;
                case "MisionCharItem8Box3":
                    if (!MisionCharItem8Box3.Enabled) return;
                    switch (MisionCharItem8Box3.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem8Box3.SelectedIndex; break;
                    }

                    itemOffset = 128;
                    break;

                //Opponent 4 - Ally 4
                case "MisionCharItem1Box4":
                    if (!MisionCharItem1Box4.Enabled) return;
                    switch (MisionCharItem1Box4.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem1Box4.SelectedIndex; break;
                    }

                    // Slot 4 items begin at 132 + 12 = 144.
                    itemOffset = 144;
                    break;
                case "MisionCharItem2Box4":
                    if (!MisionCharItem2Box4.Enabled) return;
                    switch (MisionCharItem2Box4.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem2Box4.SelectedIndex; break;
                    }

                    itemOffset = 148;
                    break;
                case "MisionCharItem3Box4":
                    if (!MisionCharItem3Box4.Enabled) return;
                    switch (MisionCharItem3Box4.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem3Box4.SelectedIndex; break;
                    }

                    itemOffset = 152;
                    break;
                case "MisionCharItem4Box4":
                    if (!MisionCharItem4Box4.Enabled) return;
                    switch (MisionCharItem4Box4.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem4Box4.SelectedIndex; break;
                    }

                    itemOffset = 156;
                    break;
                case "MisionCharItem5Box4":
                    if (!MisionCharItem5Box4.Enabled) return;
                    switch (MisionCharItem5Box4.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem5Box4.SelectedIndex; break;
                    }

                    itemOffset = 160;
                    break;
                case "MisionCharItem6Box4":
                    if (!MisionCharItem6Box4.Enabled) return;
                    switch (MisionCharItem6Box4.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem6Box4.SelectedIndex; break;
                    }

                    itemOffset = 164;
                    break;
                case "MisionCharItem7Box4":
                    if (!MisionCharItem7Box4.Enabled) return;
                    switch (MisionCharItem7Box4.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem7Box4.SelectedIndex; break;
                    }

                    itemOffset = 168;
                    break;
                case "MisionCharItem8Box4":
                    if (!MisionCharItem8Box4.Enabled) return;
                    switch (MisionCharItem8Box4.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem8Box4.SelectedIndex; break;
                    }

                    itemOffset = 172;
                    break;

                //Opponent 5 - Ally 5
                case "MisionCharItem1Box5":
                    if (!MisionCharItem1Box5.Enabled) return;
                    switch (MisionCharItem1Box5.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem1Box5.SelectedIndex; break;
                    }

                    // Slot 5 items begin at 176 + 12 = 188.
                    itemOffset = 188;
                    break;
                case "MisionCharItem2Box5":
                    if (!MisionCharItem2Box5.Enabled) return;
                    switch (MisionCharItem2Box5.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem2Box5.SelectedIndex; break;
                    }

                    itemOffset = 192;
                    break;
                case "MisionCharItem3Box5":
                    if (!MisionCharItem3Box5.Enabled) return;
                    switch (MisionCharItem3Box5.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem3Box5.SelectedIndex; break;
                    }

                    itemOffset = 196;
                    break;
                case "MisionCharItem4Box5":
                    if (!MisionCharItem4Box5.Enabled) return;
                    switch (MisionCharItem4Box5.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem4Box5.SelectedIndex; break;
                    }

                    itemOffset = 200;
                    break;
                case "MisionCharItem5Box5":
                    if (!MisionCharItem5Box5.Enabled) return;
                    switch (MisionCharItem5Box5.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem5Box5.SelectedIndex; break;
                    }

                    itemOffset = 204;
                    break;
                case "MisionCharItem6Box5":
                    if (!MisionCharItem6Box5.Enabled) return;
                    switch (MisionCharItem6Box5.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem6Box5.SelectedIndex; break;
                    }

                    itemOffset = 208;
                    break;
                case "MisionCharItem7Box5":
                    if (!MisionCharItem7Box5.Enabled) return;
                    switch (MisionCharItem7Box5.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem7Box5.SelectedIndex; break;
                    }

                    itemOffset = 212;
                    break;
                case "MisionCharItem8Box5":
                    if (!MisionCharItem8Box5.Enabled) return;
                    switch (MisionCharItem8Box5.SelectedIndex)
                    {
                        case 350: itemVariable = 998; break;
                        case 351: itemVariable = 999; break;
                        default: itemVariable = MisionCharItem8Box5.SelectedIndex; break;
                    }

                    // Slot 5 item 8, at 188 + 28 = 216, is the last 4-byte field of the 220-byte
                    // set.
                    itemOffset = 216;
                    break;
            }

            // Set offset plus field offset. For example, item 3 of slot 2 in set 1 is 64 + 220 =
            // 284.
            Mission100OpponentParam = C.UpdateIntToByteArray(Mission100OpponentParam, (itemOffset + offset), itemVariable);
            // The whole parameter block is written back to the temp file, as in the character
            // handler.
            if (!ReadingOpSet) F.UpdateBytesInFile(OpenedTempFile, Mission100OpponentParam, (OpponentIndex * MisionOpSelectBox.SelectedIndex));
        }

        /// <summary>
        /// Loads the special move chosen by one of three buttons, using the temp file as currently
        /// saved on disk.
        /// </summary>
        public void SetBlast2Index(object sender, EventArgs e)
        {
            // The 640-byte buffer is replaced by the full file contents two lines later.
            var vanillaFile = new byte[640];
            var item = sender as Control;
            var variable = "";
            // The file is read fresh each time, so earlier writes from the opponent handlers are
            // included.
            vanillaFile = File.ReadAllBytes(OpenedTempFile);

            // A sender that is not a Control leaves the name empty. ReadFile passes none when Super 1
            // is already checked, so an empty name reloads Super 1 as its button does.
            if (item != null) variable = item.Name;

            switch (variable)
            {
                // The handler can also run when a button is being cleared, so only the button that
                // is now checked loads its move. Buttons 1 to 3 map to move indexes 0 to 2.
                case "Tecnica1Btn": default: if (Tecnica1Btn.Checked) GetBlast2Values(vanillaFile, 0);
                    break;
                case "Tecnica2Btn": if (Tecnica2Btn.Checked) GetBlast2Values(vanillaFile, 1);
                    break;
                case "Tecnica3Btn": if (Tecnica3Btn.Checked) GetBlast2Values(vanillaFile, 2);
                    break;
            }
        }
    }
}
