/*
 * Drives the settings window the way a user would and checks that all six values survive a save
 * and a reopen. The window is opened from the main window's Settings menu item, every input is
 * changed and Save is clicked. The test then checks the changed values in three places: the config
 * file's lines, the static Settings fields, and the controls of a freshly opened window. The
 * shipped config text is read before anything changes and written back in the finally block,
 * followed by Settings.ReadUserSettings, so later tests see the original file and fields again.
 */
using System.IO;
using System.Linq;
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
            // The original lines keep their labels; each expected line is the original text up to
            // and including its last space, followed by the new value.
            string[] labels = File.ReadAllLines(path);
            var m = Harness.NewMainCode();
            // The window opens from the Settings menu item, as a person opens it.
            System.Func<SystemSettings> open = () =>
            {
                Harness.Get<ToolStripMenuItem>(m, "SettingsMenuItem").PerformClick();
                // Single throws unless exactly one settings window is open. The second open
                // therefore relies on the Save click having closed the first window.
                return Application.OpenForms.OfType<SystemSettings>().Single();
            };
            try
            {
                Harness.OnUI(() =>
                {
                    var w = open();
                    // Every input is turned away from the shipped value.
                    Harness.Get<CheckBox>(w, "DeleteFBox").Checked = true;
                    Harness.Get<CheckBox>(w, "BlastModeBox").Checked = true;
                    Harness.Get<CheckBox>(w, "WiiModeBox").Checked = true;
                    Harness.Get<ComboBox>(w, "AssetsBox").SelectedIndex = 0;
                    Harness.Get<CheckBox>(w, "OldBox").Checked = false;
                    Harness.Get<CheckBox>(w, "RecursiveUnpackBox").Checked = true;
                    Harness.Get<Button>(w, "SaveBtn").PerformClick();
                });
                // The values are in file order. The combo box's index 0 is expected to be written
                // as "1", one more than the index, and to read back as index 0.
                string[] values = { "True", "1", "1", "1", "False", "True" };
                string[] lines = File.ReadAllLines(path);
                for (int i = 0; i < 6; i++)
                    Assert.Equal(labels[i].Substring(0, labels[i].LastIndexOf(' ') + 1) + values[i], lines[i]);
                // Saving must update the static fields as well as the file; checking the file
                // alone would miss a save that never refreshed Settings.
                Assert.True(Settings._deleteF && Settings._blastMode && Settings._WiiMode && Settings._recursiveUnpack);
                Assert.Equal(1, Settings._assets);
                Assert.False(Settings._old);
                // Opened again, the window shows what was saved.
                Harness.OnUI(() =>
                {
                    var w = open();
                    Assert.True(Harness.Get<CheckBox>(w, "WiiModeBox").Checked);
                    Assert.Equal(0, Harness.Get<ComboBox>(w, "AssetsBox").SelectedIndex);
                    Assert.False(Harness.Get<CheckBox>(w, "OldBox").Checked);
                    w.Close();
                });
            }
            finally
            {
                // The file is restored before ReadUserSettings, so the reloaded fields match the
                // shipped values rather than the ones this test wrote.
                File.WriteAllText(path, shipped);
                Settings.ReadUserSettings();
                Harness.OnUI(() => m.Close());
            }
        }
    }
}
