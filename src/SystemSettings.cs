using System;
using System.IO;
using System.Windows.Forms;

namespace Packing_Tool
{
    /// <summary>
    /// Options window opened from the Settings menu item. It shows the six values that
    /// Settings.ReadUserSettings reads from resource/user_config.cnf and saves them back in the
    /// same six lines.
    /// </summary>
    public class SystemSettings : Form
    {
        private CheckBox DeleteFBox;
        private CheckBox BlastModeBox;
        private CheckBox WiiModeBox;
        private Label AssetsLabel;
        private ComboBox AssetsBox;
        private CheckBox OldBox;
        private CheckBox RecursiveUnpackBox;
        private Button SaveBtn;

        public SystemSettings()
        {
            InitializeComponent();
            // The boxes start from the values of the last read, in the order of the file's lines.
            DeleteFBox.Checked = Settings._deleteF;
            BlastModeBox.Checked = Settings._blastMode;
            WiiModeBox.Checked = Settings._WiiMode;
            // Assets 1 to 3 pick the name list and image folder set, so the box index is one less.
            AssetsBox.SelectedIndex = Settings._assets - 1;
            OldBox.Checked = Settings._old;
            RecursiveUnpackBox.Checked = Settings._recursiveUnpack;
        }

        private void InitializeComponent()
        {
            this.DeleteFBox = new System.Windows.Forms.CheckBox();
            this.BlastModeBox = new System.Windows.Forms.CheckBox();
            this.WiiModeBox = new System.Windows.Forms.CheckBox();
            this.AssetsLabel = new System.Windows.Forms.Label();
            this.AssetsBox = new System.Windows.Forms.ComboBox();
            this.OldBox = new System.Windows.Forms.CheckBox();
            this.RecursiveUnpackBox = new System.Windows.Forms.CheckBox();
            this.SaveBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // DeleteFBox
            // 
            this.DeleteFBox.AutoSize = true;
            this.DeleteFBox.Location = new System.Drawing.Point(13, 13);
            this.DeleteFBox.Name = "DeleteFBox";
            this.DeleteFBox.TabIndex = 0;
            this.DeleteFBox.Text = "Delete files";
            // 
            // BlastModeBox
            // 
            this.BlastModeBox.AutoSize = true;
            this.BlastModeBox.Location = new System.Drawing.Point(13, 39);
            this.BlastModeBox.Name = "BlastModeBox";
            this.BlastModeBox.TabIndex = 1;
            this.BlastModeBox.Text = "Blast mode";
            // 
            // WiiModeBox
            // 
            this.WiiModeBox.AutoSize = true;
            this.WiiModeBox.Location = new System.Drawing.Point(13, 65);
            this.WiiModeBox.Name = "WiiModeBox";
            this.WiiModeBox.TabIndex = 2;
            this.WiiModeBox.Text = "Wii mode (big-endian files)";
            // 
            // AssetsLabel
            // 
            this.AssetsLabel.AutoSize = true;
            this.AssetsLabel.Location = new System.Drawing.Point(10, 94);
            this.AssetsLabel.Name = "AssetsLabel";
            this.AssetsLabel.TabIndex = 3;
            this.AssetsLabel.Text = "Assets (names and images)";
            // 
            // AssetsBox
            // 
            this.AssetsBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AssetsBox.Items.AddRange(new object[] { "1", "2", "3" });
            this.AssetsBox.Location = new System.Drawing.Point(200, 91);
            this.AssetsBox.Name = "AssetsBox";
            this.AssetsBox.Size = new System.Drawing.Size(60, 21);
            this.AssetsBox.TabIndex = 4;
            // 
            // OldBox
            // 
            this.OldBox.AutoSize = true;
            this.OldBox.Location = new System.Drawing.Point(13, 121);
            this.OldBox.Name = "OldBox";
            this.OldBox.TabIndex = 5;
            this.OldBox.Text = "Old chichi text pack (20_chichi_text.pak)";
            // 
            // RecursiveUnpackBox
            // 
            this.RecursiveUnpackBox.AutoSize = true;
            this.RecursiveUnpackBox.Location = new System.Drawing.Point(13, 147);
            this.RecursiveUnpackBox.Name = "RecursiveUnpackBox";
            this.RecursiveUnpackBox.TabIndex = 6;
            this.RecursiveUnpackBox.Text = "Recursive unpack";
            // 
            // SaveBtn
            // 
            this.SaveBtn.Location = new System.Drawing.Point(185, 180);
            this.SaveBtn.Name = "SaveBtn";
            this.SaveBtn.Size = new System.Drawing.Size(75, 25);
            this.SaveBtn.TabIndex = 7;
            this.SaveBtn.Text = "Save";
            this.SaveBtn.Click += new System.EventHandler(this.SaveSettings);
            // 
            // SystemSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(280, 218);
            this.Controls.Add(this.DeleteFBox);
            this.Controls.Add(this.BlastModeBox);
            this.Controls.Add(this.WiiModeBox);
            this.Controls.Add(this.AssetsLabel);
            this.Controls.Add(this.AssetsBox);
            this.Controls.Add(this.OldBox);
            this.Controls.Add(this.RecursiveUnpackBox);
            this.Controls.Add(this.SaveBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SystemSettings";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Writes the six values over the last word of their lines, so each line keeps its label
        /// as the file has it, then reloads Settings. Like ReadUserSettings, the path is relative
        /// to the working directory.
        /// </summary>
        private void SaveSettings(object sender, EventArgs e)
        {
            var lines = File.ReadAllLines("resource/user_config.cnf");
            // Lines 2 and 3 are read as 0 or 1, the others as True or False.
            string[] values = {
                DeleteFBox.Checked.ToString(),
                Convert.ToInt32(BlastModeBox.Checked).ToString(),
                Convert.ToInt32(WiiModeBox.Checked).ToString(),
                (AssetsBox.SelectedIndex + 1).ToString(),
                OldBox.Checked.ToString(),
                RecursiveUnpackBox.Checked.ToString() };
            for (int i = 0; i < 6; i++)
                lines[i] = lines[i].Substring(0, lines[i].LastIndexOf(' ') + 1) + values[i];
            File.WriteAllLines("resource/user_config.cnf", lines);
            // The new assets apply at the next file open, Wii mode at once.
            Settings.ReadUserSettings();
            MessageBox.Show("Saved Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Information);
            Close();
        }
    }
}
