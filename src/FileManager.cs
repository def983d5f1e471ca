/*
 * Wraps the Windows file dialogs and raw byte access for a tool that patches binary files. The
 * open dialogs remember the last chosen filter, keeping one index for "crypt" picks and a separate
 * one for all other picks. Every dialog method returns the chosen path, or an empty string on
 * cancel. The byte helpers open the file again on each call and read or overwrite bytes at
 * absolute offsets. QuickSave copies a working temp file over the opened file.
 */
namespace Packing_Tool
{
    using Microsoft.WindowsAPICodePack.Dialogs;
    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    internal class FileManager
    {
        private Convertir C = new Convertir();
        private int cryptIndex;
        private int lastUsed;

        public string OpenFile(string filters, string topText, string type)
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = filters
            };
            // "crypt" picks and all other picks each restore their own remembered filter, so
            // switching between the two kinds does not reset either one.
            if (type == "crypt")
            {
                dialog.FilterIndex = this.cryptIndex;
            }
            else
            {
                dialog.FilterIndex = this.lastUsed;
            }
            dialog.Title = topText;
            // The filter index is stored only on OK, so a cancel keeps the previous choice.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                if (type == "crypt")
                {
                    this.cryptIndex = dialog.FilterIndex;
                }
                else
                {
                    this.lastUsed = dialog.FilterIndex;
                }
                return dialog.FileName;
            }
            return "";
        }

        public string OpenFolder(string topText)
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog
            {
                Title = topText,
                IsFolderPicker = true
            };
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                return dialog.FileName;
            }
            return "";
        }

        public string SaveNewFile(byte[] GuardarArchivo, string extension)
        {
            SaveFileDialog dialog = new SaveFileDialog
            {
                Filter = "New (*" + extension + ")|*" + extension,
                Title = "Save New File"
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                File.WriteAllBytes(dialog.FileName, GuardarArchivo);
                return dialog.FileName;
            }
            return "";
        }

        public void QuickSave(string OpenedFile, string OpenedTempFile)
        {
            // The temp file is left in place, and an existing target is overwritten.
            File.Copy(OpenedTempFile, OpenedFile, true);
            MessageBox.Show("Saved Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public byte[] GetBytesFromFile(string Archivo, int index, int count)
        {
            byte[] buffer = new byte[count];
            using (FileStream input = new FileStream(Archivo, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(input, new ASCIIEncoding()))
                {
                    // Skips the first index bytes by reading and discarding them. On a short file
                    // the result can hold fewer than count bytes: with index 10 and count 4 on a
                    // 12-byte file, two bytes come back.
                    reader.ReadBytes(index);
                    buffer = reader.ReadBytes(count);
                }
            }
            return buffer;
        }

        public void UpdateBytesInFile(string Archivo, byte[] ByteArray, int Index)
        {
            using (FileStream stream = new FileStream(Archivo, FileMode.Open, FileAccess.ReadWrite))
            {
                for (int i = 0; i < ByteArray.Length; i++)
                {
                    // Writes cover Index to Index+Length-1, and positions past the end lengthen
                    // the file.
                    stream.Position = Index + i;
                    stream.WriteByte(ByteArray[i]);
                }
            }
        }

        public void UpdateIntInFile(int PJSel, int Tipo, string Archivo, int Valor, byte[] Valores = null)
        {
            using (FileStream stream = new FileStream(Archivo, FileMode.Open, FileAccess.ReadWrite))
            {
                if (Valores == null)
                {
                    // Values above 255 are clamped, so 300 writes 0xFF. A negative value wraps in
                    // the cast, so -1 also writes 0xFF.
                    if (Valor > 0xff)
                    {
                        Valor = 0xff;
                    }
                    // The target offset is the sum Tipo + PJSel.
                    stream.Position = Tipo + PJSel;
                    stream.WriteByte((byte) Valor);
                }
                else
                {
                    // A short array is right-aligned into four bytes with leading zeros, so
                    // {0x12,0x34} becomes {0,0,0x12,0x34}.
                    if (Valores.Length < 4)
                    {
                        byte[] buffer = new byte[4];
                        Array.Copy(Valores, 0, buffer, 4 - Valores.Length, Valores.Length);
                        Valores = buffer;
                    }
                    // Exactly four bytes are written in array order, and any bytes beyond the
                    // fourth are ignored.
                    stream.Position = Tipo + PJSel;
                    stream.WriteByte(Valores[0]);
                    stream.WriteByte(Valores[1]);
                    stream.WriteByte(Valores[2]);
                    stream.WriteByte(Valores[3]);
                }
            }
        }
    }
}
