using System;
using System.IO;

namespace Packing_Tool
{
    /// <summary>
    /// Unpacks .pak/.cpak archives into folders and builds them again from those folders.
    /// A pak is an int32 entry count N, then N+1 int32 absolute offsets: entry i is the bytes
    /// [off[i], off[i+1]), so an empty entry has two equal offsets. The ints follow _WiiMode like
    /// every Convertir call. Built paks have the table and every entry zero-padded to 16 bytes,
    /// and off[N] is the end of the file.
    ///
    /// Unpacking X.pak (or X.cpak) writes folder X beside it, keeping the archive, with one file
    /// per entry (empty ones too) and a type.hep: line 1 the entry count, line 2 "false" ("true"
    /// when the source was a .cpak, so the folder is compressed again when repacked).
    /// A pak records no entry names, so each file is named NN_X.ext: the index zero-padded to at
    /// least 2 digits (3 when the pak has over 100 entries), "_" and the pak's own name. The
    /// extension is ".lps" for entries 52 to 251 of a pak of at least 252 entries (the voice block
    /// of the Swap Tool's LPS buttons and of the BT3 to BT4 conversion), else ".pak" when the
    /// entry reads as a pak table itself, and ".dat" for everything else.
    /// </summary>
    class Empaquetado
    {
        Convertir C = new Convertir();
        quickbms Encrypt = new quickbms();

        /// <summary>
        /// Unpacks the archive into the folder of the same name beside it. lote is true for the
        /// tool jobs (Swap Tool, BT3 to BT4), which copy files between flat folders: they ignore
        /// _recursiveUnpack and keep nested paks as files. Otherwise, with _recursiveUnpack set,
        /// every nested pak becomes a sub-folder NN_X with its own type.hep instead of a file.
        /// False, with no folder written, when the bytes don't read as a pak.
        /// </summary>
        public bool ProcessFile(string pak, bool lote)
        {
            string carpeta = Path.Combine(Path.GetDirectoryName(pak), Path.GetFileNameWithoutExtension(pak));
            if (Path.GetExtension(pak).ToLower() == ".cpak")
            {
                // quickbms writes the plain X.pak into the temp folder; it is read and dropped.
                Encrypt.descomprimir(pak, Path.GetTempPath());
                string temporal = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(pak)) + ".pak";
                byte[] datos = File.ReadAllBytes(temporal);
                File.Delete(temporal);
                return Desempaquetar(datos, carpeta, "true", !lote && Settings._recursiveUnpack);
            }
            else
            {
                return Desempaquetar(File.ReadAllBytes(pak), carpeta, "false", !lote && Settings._recursiveUnpack);
            }
        }

        /// <summary>
        /// Builds the folder's pak again from its type.hep, as opening that type.hep does.
        /// The folder is left in place.
        /// </summary>
        public void RepackFolder(string folder)
        {
            string[] hep = File.ReadAllLines(Path.Combine(folder, "type.hep"));
            EnlistarBytes(Convert.ToInt32(hep[0]), hep[1], folder);
        }

        /// <summary>
        /// Writes &lt;parent&gt;/&lt;folder name&gt;.pak over any old one, with count entries: entry i is the
        /// file or sub-folder whose name starts with the number i and "_" (a sub-folder is packed
        /// from its own type.hep), or empty when there is none. Names without a leading number,
        /// such as type.hep, and numbers from count on are left out. When line2 reads "true" the pak
        /// is compressed to &lt;folder name&gt;.cpak and the plain one is deleted.
        /// </summary>
        public void EnlistarBytes(int count, string line2, string folder)
        {
            string pak = Path.Combine(Path.GetDirectoryName(folder), Path.GetFileName(folder)) + ".pak";
            File.WriteAllBytes(pak, Juntar(count, folder));
            if (Convert.ToBoolean(line2))
            {
                Encrypt.comprimir(pak);
                File.Delete(pak);
            }
        }

        bool Desempaquetar(byte[] datos, string carpeta, string linea2, bool recursivo)
        {
            if (!EsPak(datos)) return false;
            Directory.CreateDirectory(carpeta);
            int total = C.GetIntFrom4Bytes(0, datos);
            string digitos = new string('0', Math.Max(2, (total - 1).ToString().Length));
            for (int i = 0; i < total; i++)
            {
                int inicio = C.GetIntFrom4Bytes(4 + 4 * i, datos);
                byte[] entrada = new byte[C.GetIntFrom4Bytes(8 + 4 * i, datos) - inicio];
                Array.Copy(datos, inicio, entrada, 0, entrada.Length);
                string archivo = Path.Combine(carpeta, i.ToString(digitos) + "_" + Path.GetFileName(carpeta));
                if (i >= 52 && i < 252 && total >= 252)
                {
                    archivo += ".lps";
                }
                else if (EsPak(entrada))
                {
                    if (recursivo)
                    {
                        Desempaquetar(entrada, archivo, "false", true);
                        continue;
                    }
                    archivo += ".pak";
                }
                else
                {
                    archivo += ".dat";
                }
                File.WriteAllBytes(archivo, entrada);
            }
            File.WriteAllLines(Path.Combine(carpeta, "type.hep"), new string[] { total.ToString(), linea2 });
            return true;
        }

        byte[] Juntar(int count, string folder)
        {
            byte[][] entradas = new byte[count][];
            foreach (string ruta in Directory.GetFileSystemEntries(folder))
            {
                int indice;
                if (!int.TryParse(Path.GetFileName(ruta).Split('_')[0], out indice) || indice < 0 || indice >= count || entradas[indice] != null)
                {
                    continue;
                }
                if (Directory.Exists(ruta))
                {
                    string[] hep = File.ReadAllLines(Path.Combine(ruta, "type.hep"));
                    entradas[indice] = Juntar(Convert.ToInt32(hep[0]), ruta);
                }
                else
                {
                    entradas[indice] = File.ReadAllBytes(ruta);
                }
            }
            int posicion = Relleno(8 + 4 * count);
            int largo = posicion;
            foreach (byte[] entrada in entradas)
            {
                largo += entrada == null ? 0 : Relleno(entrada.Length);
            }
            byte[] pak = new byte[largo];
            Array.Copy(C.IntToByteArray(count), 0, pak, 0, 4);
            for (int i = 0; i < count; i++)
            {
                Array.Copy(C.IntToByteArray(posicion), 0, pak, 4 + 4 * i, 4);
                if (entradas[i] != null)
                {
                    Array.Copy(entradas[i], 0, pak, posicion, entradas[i].Length);
                    posicion += Relleno(entradas[i].Length);
                }
            }
            Array.Copy(C.IntToByteArray(posicion), 0, pak, 4 + 4 * count, 4);
            return pak;
        }

        /// <summary>
        /// True when the bytes read as a pak: a count of at least 1 whose table fits, and offsets
        /// that start after the table, never go back and stay inside the bytes.
        /// </summary>
        bool EsPak(byte[] datos)
        {
            if (datos.Length < 12) return false;
            int total = C.GetIntFrom4Bytes(0, datos);
            if (total < 1 || total > (datos.Length - 8) / 4) return false;
            int previo = 8 + 4 * total;
            for (int i = 0; i <= total; i++)
            {
                int offset = C.GetIntFrom4Bytes(4 + 4 * i, datos);
                if (offset < previo || offset > datos.Length) return false;
                previo = offset;
            }
            return true;
        }

        static int Relleno(int largo) { return (largo + 15) / 16 * 16; }
    }
}
