using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Packing_Tool.Tests
{
    public class SettingsWindowTests
    {
        [Fact]
        public void SavesThenReloadsTheSixValues()
        {
            const string path = "resource/user_config.cnf";
            string shipped = File.ReadAllText(path);
            string[] labels = File.ReadAllLines(path);
            try
            {
                Settings.ReadUserSettings();
                Harness.OnUI(() =>
                {
                    var w = new SystemSettings();
                    w.Show();
                    // Every input is turned away from the shipped value.
                    Harness.Get<CheckBox>(w, "DeleteFBox").Checked = true;
                    Harness.Get<CheckBox>(w, "BlastModeBox").Checked = true;
                    Harness.Get<CheckBox>(w, "WiiModeBox").Checked = true;
                    Harness.Get<ComboBox>(w, "AssetsBox").SelectedIndex = 0;
                    Harness.Get<CheckBox>(w, "OldBox").Checked = false;
                    Harness.Get<CheckBox>(w, "RecursiveUnpackBox").Checked = true;
                    Harness.Get<Button>(w, "SaveBtn").PerformClick();
                });
                string[] values = { "True", "1", "1", "1", "False", "True" };
                string[] lines = File.ReadAllLines(path);
                for (int i = 0; i < 6; i++)
                    Assert.Equal(labels[i].Substring(0, labels[i].LastIndexOf(' ') + 1) + values[i], lines[i]);
                Assert.True(Settings._deleteF && Settings._blastMode && Settings._WiiMode && Settings._recursiveUnpack);
                Assert.Equal(1, Settings._assets);
                Assert.False(Settings._old);
                // A new window shows what was saved.
                Harness.OnUI(() =>
                {
                    var w = new SystemSettings();
                    Assert.True(Harness.Get<CheckBox>(w, "WiiModeBox").Checked);
                    Assert.Equal(0, Harness.Get<ComboBox>(w, "AssetsBox").SelectedIndex);
                    Assert.False(Harness.Get<CheckBox>(w, "OldBox").Checked);
                    w.Dispose();
                });
            }
            finally
            {
                File.WriteAllText(path, shipped);
                Settings.ReadUserSettings();
            }
        }
    }
}
