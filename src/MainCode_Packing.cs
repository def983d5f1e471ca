using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        #region PACKING FUNCTIONS
        /// <summary>
        /// Unpacks a .pak or .cpak into the folder of the same name beside it, as opening it does.
        /// Also Ctrl+U, so sender is not used.
        /// </summary>
        private void UnpackBtn_Click(object sender, EventArgs e)
        {
            string selectFile = F.OpenFile("Packed Files (*.pak;*.cpak)|*.pak;*.cpak", "Select the Packed File", "");
            if (selectFile == "") return;
            if (Archivo.ProcessFile(selectFile, false))
                MessageBox.Show("File was unpacked successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show("The file could not be unpacked", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        /// <summary>
        /// Builds the pak of an unpacked folder (the one holding type.hep) beside it. Also Ctrl+R.
        /// </summary>
        private void MakePakBtn_Click(object sender, EventArgs e)
        {
            string selectedFolder = F.OpenFolder("Select the Unpacked Folder");
            if (selectedFolder == "") return;
            Archivo.RepackFolder(selectedFolder);
            MessageBox.Show("File was repacked successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Builds the pak of every sub-folder that holds a type.hep. Also Ctrl+Shift+R.
        /// </summary>
        private void PakAll(object sender, EventArgs e)
        {
            string selectedFolder = F.OpenFolder("Select the Folder with Unpacked Folders");
            if (selectedFolder == "") return;
            RunPackingJob(Directory.GetDirectories(selectedFolder).Where(d => File.Exists(Path.Combine(d, "type.hep"))).ToArray(), Archivo.RepackFolder);
        }
        /// <summary>
        /// Unpacks every .pak and .cpak of a folder, each into its own folder.
        /// </summary>
        private void UnpackAllFiles(object sender, EventArgs e)
        {
            string selectedFolder = F.OpenFolder("Select the Folder with Packed Files");
            if (selectedFolder == "") return;
            string[] paks = Directory.GetFiles(selectedFolder).Where(f => Path.GetExtension(f).ToLower() == ".pak" || Path.GetExtension(f).ToLower() == ".cpak").ToArray();
            RunPackingJob(paks, pak => Archivo.ProcessFile(pak, false));
        }
        /// <summary>
        /// Decompresses a file beside itself: "x.cdbt" gives "x.dbt".
        /// </summary>
        private void DecompressFile(object sender, EventArgs e)
        {
            string selectFile = F.OpenFile("Compressed Files (*.cdbt;*.canm;*.cpak)|*.cdbt;*.canm;*.cpak|All Files (*.*)|*.*", "Select the File to Decompress", "crypt");
            if (selectFile == "") return;
            if (Encrypt.descomprimir(selectFile, Path.GetDirectoryName(selectFile)))
                MessageBox.Show("File was decompressed successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show("The file could not be decompressed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        /// <summary>
        /// Compresses a file beside itself: "x.dbt" gives "x.cdbt".
        /// </summary>
        private void CompressFile(object sender, EventArgs e)
        {
            string selectFile = F.OpenFile("All Files (*.*)|*.*", "Select the File to Compress", "crypt");
            if (selectFile == "") return;
            if (Encrypt.comprimir(selectFile))
                MessageBox.Show("File was compressed successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show("The file could not be compressed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        /// <summary>
        /// Decompresses every compressed file of a folder beside itself. Compressed files are the
        /// ones whose extension starts with "c", the name comprimir gives them.
        /// </summary>
        private void DecompressAllFiles(object sender, EventArgs e)
        {
            string selectedFolder = F.OpenFolder("Select the Folder with Compressed Files");
            if (selectedFolder == "") return;
            RunPackingJob(Directory.GetFiles(selectedFolder).Where(f => Path.GetExtension(f).ToLower().StartsWith(".c")).ToArray(), file => Encrypt.descomprimir(file, selectedFolder));
        }
        /// <summary>
        /// Compresses every file of a folder that is not compressed yet (see DecompressAllFiles).
        /// </summary>
        private void CompressAllFiles(object sender, EventArgs e)
        {
            string selectedFolder = F.OpenFolder("Select the Folder with Files to Compress");
            if (selectedFolder == "") return;
            RunPackingJob(Directory.GetFiles(selectedFolder).Where(f => !Path.GetExtension(f).ToLower().StartsWith(".c")).ToArray(), file => Encrypt.comprimir(file));
        }
        /// <summary>
        /// Runs the job on each item in the background behind a progress window, one step per item.
        /// </summary>
        private void RunPackingJob(string[] items, Action<string> job)
        {
            NewProgressWindow = new ProgressWindow();
            NewProgressWindow.Show();
            NewProgressWindow.SetProgressBarParams(items.Length);

            BgWorker = new BackgroundWorker();
            BgWorker.WorkerReportsProgress = true;
            BgWorker.WorkerSupportsCancellation = true;

            BgWorker.DoWork += (s, args) =>
            {
                for (int i = 0; i < items.Length; i++)
                {
                    (s as BackgroundWorker).ReportProgress(i);
                    job(items[i]);
                }
            };
            BgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Default_Complete);
            BgWorker.ProgressChanged += new ProgressChangedEventHandler(Default_ReportProgress);

            BgWorker.RunWorkerAsync();
        }
        #endregion
    }
}
