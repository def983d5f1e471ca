/*
 * Turns mission combo box choices into integer values and hands them to F.UpdateIntInFile,
 * together with a fixed field offset and a base position in OpenedTempFile. The base position
 * depends on the mission chosen in MisionSelectBox. FillFileBytes reloads Mission100OpponentParam
 * from the same file for the selected opponent. It then either resets MisionOpSetBox to 0 or calls
 * ReadMisionOpParams directly.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        #region ComboBoxes Controls
        /// <summary>
        /// Shared handler for several combo boxes: the switch on the sender's Name picks the byte
        /// offset, then one call passes the value on.
        /// </summary>
        public void UpdateMainMissionValues(object sender, EventArgs e)
        {
            Control senderObject = sender as Control;
            String senderName = senderObject.Name;
            // Disabled controls are ignored, so nothing is passed on for them.
            if (senderObject.Enabled)
            {
                Byte[] intToInsert = null;
                int comboBoxIndex = 0;
                int intOffSet = 0;
                #region ComboBoxes Values Updater
                // A sender whose name matches no case keeps offset 0 and index 0.
                switch (senderName)
                {
                    case "MisionRefereeBox":
                        intOffSet = 0;
                        comboBoxIndex = MisionRefereeBox.SelectedIndex;
                        break;
                    case "MisionByte04":
                        intOffSet = 4;
                        comboBoxIndex = MisionByte04.SelectedIndex;
                        break;
                    case "MisionTimeBox":
                        intOffSet = 8;
                        comboBoxIndex = MisionTimeBox.SelectedIndex;
                        break;
                    case "MisionMapBox":
                        intOffSet = 12;
                        // The last item is sent as 998 instead of its index. With 10 items, index
                        // 9 sends 998 and index 3 sends 3. Here comboBoxIndex stays 0 and
                        // intToInsert is set.
                        if (MisionMapBox.SelectedIndex != (MisionMapBox.Items.Count - 1))
                        {
                            intToInsert = C.IntToByteArray(MisionMapBox.SelectedIndex);
                        }
                        else
                        {
                            intToInsert = C.IntToByteArray(998);
                        }
                        break;
                    case "MisionSongBox":
                        intOffSet = 16;
                        if (MisionSongBox.SelectedIndex != (MisionSongBox.Items.Count - 1))
                        {
                            intToInsert = C.IntToByteArray(MisionSongBox.SelectedIndex);
                        }
                        else
                        {
                            intToInsert = C.IntToByteArray(998);
                        }
                        break;
                    case "MisionLimitBox":
                        intOffSet = 24;
                        comboBoxIndex = MisionLimitBox.SelectedIndex;
                        break;
                    case "MisionDPBox":
                        intOffSet = 28;
                        comboBoxIndex = MisionDPBox.SelectedIndex;
                        break;
                }
                #endregion
                // The mission's base position is missionIndex times the selected mission. The
                // field offset is passed separately.
                F.UpdateIntInFile((missionIndex * MisionSelectBox.SelectedIndex), intOffSet, OpenedTempFile, comboBoxIndex, intToInsert);
            }
        }
        #endregion
        #region General Functions
        public void FillFileBytes(object sender, EventArgs e)
        {
            // Reads OpponentIndex bytes starting at OpponentIndex times the selected opponent.
            Mission100OpponentParam = F.GetBytesFromFile(OpenedTempFile, (OpponentIndex*MisionOpSelectBox.SelectedIndex), OpponentIndex);
            // If the set box is not at 0, it is reset to 0; otherwise ReadMisionOpParams runs
            // directly on the reloaded bytes.
            if (MisionOpSetBox.SelectedIndex != 0)
            {
                MisionOpSetBox.SelectedIndex = 0;
            }
            else
            {
                ReadMisionOpParams(null, null);
            }
        }
        #endregion
    }
}
