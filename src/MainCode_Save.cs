/*
 * Save handlers for the main form, picked by the extension of the currently opened file.
 * SaveNewFile asks for a new destination, while QuickSaveFile writes back to OpenedFile. Both read
 * the working copy kept in OpenedTempFile and, for .snd, its companion in OpenedTempRaw. .cdbt and
 * .canm data is staged in the temp folder and passed through Encrypt.comprimir first, and .AFL
 * text is processed on a BackgroundWorker. GoBackToEditor returns the tab control to the page
 * saved in SelectedTabPage.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        /// <summary>
        /// Any exception on any branch is caught here and shown as one generic error box, so the
        /// caller never sees it.
        /// </summary>
        public void SaveNewFile(object sender, EventArgs e)
        {
            try
            {
                if (this.OpenedExt == ".cdbt" || this.OpenedExt == ".canm")
                {
                    SaveFileDialog SaveFile = new SaveFileDialog();
                    SaveFile.Title = "Choose the path to save the new file";
                    // The filter offers only the opened extension, so the chosen name keeps the
                    // compressed type.
                    SaveFile.Filter = "Compressed File (*" + this.OpenedExt + ")|*" + this.OpenedExt;

                    if (SaveFile.ShowDialog() == DialogResult.OK)
                    {
                        // Maps the compressed extension to its uncompressed staging one, for
                        // example .cdbt gives .dbt and .canm gives .anm.
                        string extr = "";
                        switch (OpenedExt)
                        {
                            case ".cdbt":
                                extr = ".dbt";
                                break;


                            case ".canm":
                                extr = ".anm";
                                break;
                        }
                        MessageBox.Show("This file needs to be compressed first, wait a moment.", "Compressed File", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        byte[] file = File.ReadAllBytes(OpenedTempFile);
                        // Path.Combine gets a single already-joined string, so this is plain
                        // concatenation; GetTempPath ends with a separator, giving for .cdbt
                        // "<temp>CompressedTmp.dbt".
                        string tmp = Path.Combine(Path.GetTempPath() + "CompressedTmp" + extr);
                        File.WriteAllBytes(tmp, file);
                        Encrypt.comprimir(Path.GetFullPath(tmp));
                        // Same base name with the original extension, for example
                        // "<temp>CompressedTmp.cdbt", is what gets handed on after compression.
                        string tmpE = Path.Combine(Path.GetTempPath() + "CompressedTmp" + OpenedExt);
                        F.QuickSave(SaveFile.FileName, tmpE);
                    }
                }
                else if (this.OpenedExt == ".snd")
                {
                    string file = F.SaveNewFile(File.ReadAllBytes(OpenedTempFile), OpenedExt);
                    if (file != "")
                    {
                        // Recording the new path makes later QuickSaveFile calls write to this
                        // location.
                        this.OpenedFile = file;
                        string file2 = "";
                        do
                        {
                            // The .raw companion call is repeated for as long as it returns an
                            // empty string, so the loop ends only once a non-empty path comes
                            // back.
                            file2 = F.SaveNewFile(File.ReadAllBytes(OpenedTempRaw), ".raw");
                        } while (file2 == "");
                        if (file2 != "")
                        {
                            MessageBox.Show("Saved Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
                else if (this.OpenedExt == ".AFL")
                {
                    // The text box is disabled before the worker starts so the lines being
                    // processed are not edited mid-run.
                    AFLTextBox.Enabled = false;
                    NewProgressWindow = new ProgressWindow();
                    NewProgressWindow.Show();
                    NewProgressWindow.SetProgressBarParams(AFLTextBox.Lines.Length);
                    // A fresh worker is built on each save, so handlers from an earlier save are
                    // not attached to it twice.
                    BgWorker = new BackgroundWorker();
                    BgWorker.WorkerReportsProgress = true;
                    BgWorker.WorkerSupportsCancellation = true;
                    BgWorker.DoWork += MakeAFL;
                    BgWorker.RunWorkerCompleted += AFL_CloseProgress_MakeNew;
                    BgWorker.ProgressChanged += Default_ReportProgress;
                    // The whole Lines array is the worker argument, and its length set the
                    // progress bar range above.
                    BgWorker.RunWorkerAsync(AFLTextBox.Lines);
                }
                else
                {
                    string file = F.SaveNewFile(File.ReadAllBytes(OpenedTempFile), OpenedExt);
                    if (file != "")
                    {
                        this.OpenedFile = file;
                        MessageBox.Show("Saved Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went wrong, please \nrestart the program.", "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        public void QuickSaveFile(object sender, EventArgs e)
        {
            try
            {
                if (OpenedExt == ".cdbt" || OpenedExt == ".canm")
                {
                    string extr = "";
                    switch (OpenedExt)
                    {
                        case ".cdbt":
                            extr = ".dbt";
                            break;


                        case ".canm":
                            extr = ".anm";
                            break;
                    }
                    MessageBox.Show("This file needs to be compressed first, wait a moment", "Compressed File", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    byte[] file = File.ReadAllBytes(OpenedTempFile);
                    string tmp = Path.Combine(Path.GetTempPath() + "CompressedTmp" + extr);
                    File.WriteAllBytes(tmp, file);
                    // Same staging as in SaveNewFile, but the result is written over OpenedFile
                    // instead of a newly chosen path.
                    Encrypt.comprimir(Path.GetFullPath(tmp));
                    string tmpE = Path.Combine(Path.GetTempPath() + "CompressedTmp" + OpenedExt);
                    F.QuickSave(OpenedFile, tmpE);
                }
                else if (OpenedExt == ".snd")
                {
                    F.QuickSave(OpenedFile, OpenedTempFile);
                    // The raw target is the first file in the opened file's folder by
                    // case-insensitive ordinal name order, for example "a.raw" before "B.snd"; an
                    // empty listing would throw and land in the catch.
                    F.QuickSave(Directory.GetFiles(Path.GetDirectoryName(OpenedFile)).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).First(), OpenedTempRaw);
                }
                else if (this.OpenedExt == ".AFL")
                {
                    AFLTextBox.Enabled = false;
                    NewProgressWindow = new ProgressWindow();
                    NewProgressWindow.Show();
                    NewProgressWindow.SetProgressBarParams(AFLTextBox.Lines.Length);
                    BgWorker = new BackgroundWorker();
                    BgWorker.WorkerReportsProgress = true;
                    BgWorker.WorkerSupportsCancellation = true;
                    BgWorker.DoWork += MakeAFL;
                    // Identical to the AFL branch of SaveNewFile except for this completion
                    // handler.
                    BgWorker.RunWorkerCompleted += AFL_CloseProgress_MakeExistent;
                    BgWorker.ProgressChanged += Default_ReportProgress;
                    BgWorker.RunWorkerAsync(AFLTextBox.Lines);
                }
                else
                {
                    F.QuickSave(OpenedFile, OpenedTempFile);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went wrong, please \nrestart the program.", "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        public void GoBackToEditor(object sender, EventArgs e)
        {
            // SelectedTabPage must already hold the editor page; the button is then hidden and
            // disabled until shown again elsewhere.
            TabControlManager.SelectedTab = SelectedTabPage;
            GoBackBtn.Enabled = false;
            GoBackBtn.Visible = false;
        }
    }
}
