using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        /// <summary>
        /// Primero - Coger Primera Parte parte entera (palleta segun corresponda + el parche de 64 bytes)
        /// ANTES-Segundo toma todos los datos desde ese punto en adelante (que son la parte de PS2, que se ponen entre la paleta y la textura)
        /// segundo - Copiar los 32 bytes finales desde los datos iniciales del dat (Se debe aumentar el tamaño de SENCOUNT en +32 para no causar conflicto con el programa)
        /// Tercero - Copiar los 64 bytes dibujados amarillos y actualizar los valores 10 10 09 03 y el 00 del TIPO DE DATOS (tamaño del data palear con paddin bits divididos entre 16)
        /// para actualizar tipo y así lidiar con el bug visto y nombre del blender
        /// OPCIONAL - tambien integar texturas
        /// QRS - Esa informacion es del pointer table del map, te tienes que ir al final de la ultima textura en el dat original (suma (-cambiar a +) 256 al begin del map)
        /// AQUI termina el mapa ya no hay más texturas pues son estas despues de un padding y comienzan tipos diferentes de bloques
        /// Se calcula el limite del map Maximo = 256 + Limitemapa original + BEGIN + 256
        /// 08-02-80-02 primero (-12 cuenta))
        /// 00-01-C7-44 segundo+ x2   (-8   cuenta)) LIMITE Cuando ve la textura
        /// 08-01-C7-44 tercero  x2 (-4  cuenta)) TAMAÑO
        /// 10-01-C7-44 cuarto   x2 (cuenta)) (REHICE bytes faltante 8000 0201 C746, necesario para ver bien elementos, si no lo haces no ves la imagen o texturas co nefecto extraño)
        /// 01-00 x2 tix ty del data size --- despues de este (42 bytes de VIF+datos codigo ps2)
        /// 80 relleno de 800 bytes
        /// 02-00 QRS otra vez  --- indica que el tamaño es de 800 bytes
        /// 00 00 10 tamaño de textura de 32x32 pixels e igual a 10h
        /// 98 del indextable (offset de la palleta, a partir del comienzo del indexed, lo mismo 49 QRS del indextable es cuadruple de textsize 400 y QRS dos ultimos son lo mismo que 0x10h + palleta lenght (400) + offset indextable (49)
        /// 02-20-80-00 x2 --- padding de 16 bytes que contien la info de la textura
        /// 00-10-00-00 x2 tamaño 32x32 pixels en tipo data size (10 y 61 en 64x64) y se usa para calcular pointer table del mapa
        /// 01-00 x2 tix ty del data size
        /// 00-00-03-00 del tipo quinto x2, poner patch aqui y sobreescribir 05 en este tipo
        /// 68-00 QRS -- mapa comienza aqui
        /// 00-00-00-00-08-01-C7-44 -- tipo
        /// 10-10-01-00 -- padding 16 ceros, se suma luego como limite de la ultima textura en el extended mipmap 32x32 de nuevo con 96 + 32 de pading finales + 16 bytes del otro padding + 128 = 272 bytes
        /// 01-00-08-02-80-02 sexto -- tipo comparten header como tu y mi yo - tix ty que comparten
        /// 60 60 -- 38 
        /// 30-d8-ff-ff tamaño de 25616 bytes / 16 segun point / 2 segun H
        /// 101 bytes hasta agora es lo normal tips
        /// ps2 dump
        /// 05-00-00 -- ultimos 3 bytes antes del padding, cambiar a 08 en caso de map
        /// padding de DF88 ceros 57225 bytes y termina en 07-00 empieza en 02-00 tipo 800 bytes 
        /// </summary>
        private void ReplaceImage(bool colflag256, byte[] fileTex2, byte[] NewBMP, int Ancho, int Alto)
        {
            byte[] num;
            byte[] DatosBinariosDBT = File.ReadAllBytes(OpenedTempFile);
            int begin = 0;
            int tamañoPal = 192;
            if (colflag256)//quiere decir que elegimos una paleta de 256 colores, por lo que el tamaño debe ser diferente
                tamañoPal = 1152;

            //ELEJIMOS EL INDICE DE MAP
            switch (typeModel)
            {
                case "map":
                    {
                        // For maps, the texture table starts at the offset GetMapDBTOffset reads.
                        // For other types begin stays 0.
                        begin = GetMapDBTOffset(DatosBinariosDBT);
                        break;
                    }
                case "cmdl":
                    {
                        // cmdl files cannot change palette type or size here, so nothing is
                        // written to disk.
                        MessageBox.Show("BMP has different Palette Amount or Image Size", "Not Supported Here", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
            }


            //Buscamos si cumple con la condición para tomar la textura de 256 colores
            bool err = false;
            int ImagenSize = fileTex2.Length;
            int newOffsetPalette = 0;
            // newOffsetPalette is the number of bytes the file grows. It is sized against the old
            // texture data. For type 8, half the old length is used. Example: an old 4096-byte
            // texture against a new 2048-byte one under type 8 gives 2048 − 2048 = 0.
            switch (ImagesDBT[ImageList.SelectedIndex].PaletteType)
            {
                //Paleta de 16 a 256
                case 0:
                    {
                        newOffsetPalette = fileTex2.Length -
                            (ImagesDBT[ImageList.SelectedIndex].Bytexture.Length);
                        break;
                    }
                //Paleta de 256 a 16
                case 8:
                    {
                        newOffsetPalette = fileTex2.Length -
                            (ImagesDBT[ImageList.SelectedIndex].Bytexture.Length / 2);
                        break;
                    }
                //Paleta de 256  a 256
                case 16:
                    {
                        newOffsetPalette = fileTex2.Length -
                            (ImagesDBT[ImageList.SelectedIndex].Bytexture.Length);
                        break;
                    }
            }


            //Verificamos condiciones de texturas
            if (colflag256 == true && ImagesDBT[ImageList.SelectedIndex].PaletteType != 16)
            {
                err = true;

            }
            else if (colflag256 == false && ImagesDBT[ImageList.SelectedIndex].PaletteType != 8)
            {
                err = true;
            }
            if (err == true)
            {
                //Calculamos nuevo offset a base del pading
                newOffsetPalette += tamañoPal - (ImagesDBT[ImageList.SelectedIndex].BytePal.Length + 128);
            }
            // Offsets in the header are stored in 4-byte words. newQRS is the word just past the
            // texture plus its 128 extra bytes. Example: offset 4096 with a 512-byte image gives
            // 1024 and (4096+512+128)/4 = 1184.
            int newOffset = ImagesDBT[ImageList.SelectedIndex].Offset_Image / 4;//el Offset se tiene que calcular en múltiplos de 4
            int newQRS = (newOffset * 4 + ImagenSize + 128) / 4;
            // The new file must be exactly old length + newOffsetPalette. The final copy of the
            // trailing data fills it to the end, so any error in the growth figure shifts or
            // truncates that tail.
            byte[] NewDBTFile = new byte[DatosBinariosDBT.Length + newOffsetPalette];
            // Each texture header entry is 64 bytes, starting 32 bytes after begin.
            int idx = ImageList.SelectedIndex * 64;
            // Everything up to the selected entry is kept as is; the entry itself is overwritten
            // with the template before its fields are patched.
            Array.Copy(DatosBinariosDBT, 0, NewDBTFile, 0, begin + 32 + idx);
            Array.Copy(PlantillaA, 0, NewDBTFile, (begin + 32 + idx), PlantillaA.Length);

            //Datos de 32bits que se pondran en las personalizables
            var identificadores = new List<byte[]>();
            num = new byte[4];//numero de 32 bits estara en Hex
            num = C.IntToByteArray(newOffset);
            identificadores.Add(num);
            num = new byte[4];//numero de 32 bits estara en Hex
            num = C.IntToByteArray(newQRS);
            identificadores.Add(num);
            num = new byte[4];//numero de 32 bits estara en Hex
            num = C.IntToByteArray(ImagenSize + 128);
            identificadores.Add(num);
            num = new byte[4];//numero de 32 bits estara en Hex
            num = C.IntToByteArray(tamañoPal);
            identificadores.Add(num);

            //Reemplazamos los valores
            int cont = 32;//índice de plantilla
            // Fields at entry bytes 32–47, in this order: offset in words, end in words, image
            // size plus 128, and palette block size.
            for (int idx2 = 0; idx2 < identificadores.Count; idx2++)
            {
                for (int cntnum = 0; cntnum < 4; cntnum++)
                {
                    NewDBTFile[begin + idx + cont++] = identificadores[idx2][cntnum];
                }
            }
            // Bytes 48–50 repeat bytes 41–43, the upper three bytes of the end-in-words field just
            // written.
            NewDBTFile[begin + idx + 48] = NewDBTFile[begin + idx + 41];
            NewDBTFile[begin + idx + 49] = NewDBTFile[begin + idx + 42];
            NewDBTFile[begin + idx + 50] = NewDBTFile[begin + idx + 43];


            //Calculamos tamaño del nuevo mapa
            if (idx > 0)
            {
                // For every entry after the first, field 68 is this entry's field 4 plus the
                // previous entry's field 68 (which lies 80 bytes back, at −12). Field 64 is the
                // previous entry's fields 48 and 64 added together, as read from the unmodified
                // file. This chains each entry onto the one before it.
                int sumsizes = C.GetIntFrom4Bytes(begin + idx + 4, NewDBTFile) +
                    C.GetIntFrom4Bytes(begin + idx - 12, NewDBTFile);
                num = new byte[4];//numero de 32 bits estara en Hex
                num = C.IntToByteArray(sumsizes);
                Array.Copy(num, 0, NewDBTFile, begin + idx + 68, 4);
                int sumoffset = C.GetIntFrom4Bytes(begin + (ImageList.SelectedIndex - 1) * 64 + 48, DatosBinariosDBT) +
                    C.GetIntFrom4Bytes(begin + (ImageList.SelectedIndex - 1) * 64 + 64, DatosBinariosDBT);
                num = new byte[4];//numero de 32 bits estara en Hex
                num = C.IntToByteArray(sumoffset);
                Array.Copy(num, 0, NewDBTFile, begin + idx + 64, 4);
            }
            else
            {
                // The first entry keeps its original field 68 and always gets 0 at field 64.
                Array.Copy(DatosBinariosDBT, begin + idx + 68, NewDBTFile, begin + idx + 68, 4);
                Array.Copy(new byte[] { 0, 0, 0, 0 }, 0, NewDBTFile, begin + idx + 64, 4);
            }
            NewDBTFile[begin + idx + 76] = (byte)ImagesDBT[ImageList.SelectedIndex].Union;
            NewDBTFile[begin + idx + 77] = (byte)ImagesDBT[ImageList.SelectedIndex].Glow;
            // The 7 bytes go to entry offsets 52, 80–84 and 56. A palette size or width/height not
            // listed in the table returns seven zero bytes, which are then written as they are.
            byte[] pallTexture0x10 = GetTextureHeaderParams(tamañoPal, Ancho, Alto);

            NewDBTFile[begin + idx + 52] = pallTexture0x10[0];
            NewDBTFile[begin + idx + 80] = pallTexture0x10[1];
            NewDBTFile[begin + idx + 81] = pallTexture0x10[2];
            NewDBTFile[begin + idx + 82] = pallTexture0x10[3];
            NewDBTFile[begin + idx + 83] = pallTexture0x10[4];

            //NUEVO OFFSET
            NewDBTFile[begin + idx + 56] = pallTexture0x10[5];
            NewDBTFile[begin + idx + 84] = pallTexture0x10[6];

            //Cargamos el Extradata de Preview Image (32 a 64 caracteres)    
            int cntr = begin + 32 + idx + 64;//obtiene el idx del fin del id
            // Everything from the end of the header table up to the old image offset is copied
            // unchanged. Because of that, the image data keeps its old start position, and only
            // data after it moves.
            int difOffset = ImagesDBT[ImageList.SelectedIndex].Offset_Image - (begin + 32 + idx + 64);
            Array.Copy(DatosBinariosDBT, (begin + 32 + idx + 64), NewDBTFile, (begin + 32 + idx + 64), difOffset);
            cntr += difOffset;


            // UpdateImageHeaderInfo is given the list position counted from the end, not the
            // selected index.
            int indexItem = ImageList.Items.Count - 1 - ImageList.SelectedIndex;

            //Actualiza la informacion de los LOD
            UpdateImageHeaderInfo(indexItem, (begin + idx + 32 + 64), newOffsetPalette, 0, NewDBTFile);

            //Agregamos los bytes del QRS entre Padding y de 32bits x Cada Textura
            Array.Copy(PlantillaQRS, 0, NewDBTFile, cntr, 96);
            cntr += 96;

            //Ahora actualizamos los datos del QRS ------------------------------
            int valQRS = ImagenSize / 16 + 7;
            var QRS = C.HexToByte(C.IntToHex8(valQRS));
            NewDBTFile[cntr - 84] = QRS[3];
            NewDBTFile[cntr - 83] = QRS[2];


            //Si es 256 alto en lugar de 512
            int refdim = Ancho / 2;
            var dimTex = C.IntToByteArray(refdim);
            Array.Copy(dimTex, 0, NewDBTFile, cntr - 48, 4);

            //Si es 256 alto en lugar de 512
            refdim = Alto / 4;
            if (colflag256 == true)
            {
                refdim = Alto / 2;
            }
            dimTex = C.IntToByteArray(refdim);
            Array.Copy(dimTex, 0, NewDBTFile, cntr - 44, 4);

            //Ponemos QRS previo a la Imagen
            int QRSImg = 32768 + ImagenSize / 16;
            QRS = C.HexToByte(C.IntToHex8(QRSImg));
            NewDBTFile[cntr - 16] = QRS[3];
            NewDBTFile[cntr - 15] = QRS[2];

            //Colocamos textura en su nueva posición
            Array.Copy(fileTex2, 0, NewDBTFile, cntr, ImagenSize);
            cntr += ImagenSize;

            //Agregamos los bytes del QRS entre Padding y de 32bits x Cada Textura
            Array.Copy(PlantillaQRS, 96, NewDBTFile, cntr, 32);
            cntr += 32;


            //Agregamos los bytes del QRS entre Padding y de 32bits x Cada Textura
            Array.Copy(PlantillaQRS, 0, NewDBTFile, cntr, 96);
            cntr += 96;

            //Ahora actualizamos los datos del QRS
            var QRStam = C.ShortToByteArray(11);
            var qrstam2 = C.IntToByteArray(8);
            var qrstam3 = C.IntToByteArray(2);
            var qrstam4 = C.IntToByteArray(32772);
            if (colflag256 == true)
            {
                QRStam = C.ShortToByteArray(71);
                qrstam2 = C.IntToByteArray(16);
                qrstam3 = C.IntToByteArray(16);
                qrstam4 = C.IntToByteArray(32832);
            }
            //Actualiza tamaño PS2 A 11 y 71
            Array.Copy(QRStam, 0, NewDBTFile, (cntr - 84), 2);
            //actualiza tamaño en x de la imagen
            Array.Copy(qrstam2, 0, NewDBTFile, (cntr - 48), 4);
            //actualiza tamaño en y de la imagen
            Array.Copy(qrstam3, 0, NewDBTFile, (cntr - 44), 4);
            //actualiza tamaño en byte de la imagen
            Array.Copy(qrstam4, 0, NewDBTFile, (cntr - 16), 4);

            //Actualizamos datos de la paleta
            UpdateImagePalette(NewDBTFile, NewBMP, Alpha, cntr, colflag256);

            if (colflag256 == true)
            {
                cntr += 1024;
            }
            else
            {
                cntr += 64;
            }
            //Agregamos los bytes del Padding entre de la Paleta y La imagen
            Array.Copy(PlantillaQRS, 96, NewDBTFile, cntr, 32);
            cntr += 32;
            //Ponemos el resto de información del data file debajo de la palleta
            int bitnn = ImagesDBT[ImageList.SelectedIndex].Offset_Palette +
                ImagesDBT[ImageList.SelectedIndex].BytePal.Length + 128;
            Array.Copy(DatosBinariosDBT, bitnn, NewDBTFile, cntr, (NewDBTFile.Length - cntr));

            //Finalmente guardamos el nuevo DBT con todo y sus cambios
            File.WriteAllBytes(OpenedTempFile, NewDBTFile);


            // The map index is fixed only when the size really changed and ChuchoMap is false. The
            // map index holds offsets past this texture, and those offsets shift by exactly this
            // many bytes.
            int sizeChangedOffset = NewDBTFile.Length - DatosBinariosDBT.Length;
            //Actualizamos el BYTE Data TEMP File con el que se guardo, no con el anterior
            DatosBinariosDBT = NewDBTFile;
            //Si no se trata del ChuchoMAP
            if (ChuchoMap == false && sizeChangedOffset != 0)
            {
                switch (typeModel)
                {
                    case "map":
                        {
                            FixMAPIndexData(sizeChangedOffset, 6);
                            break;
                        }
                }
            }
            // The file on disk has already been rewritten, so the selected texture is reloaded
            // from it.
            UpdateDBT(ImageList.SelectedIndex, 0);
        }


        /// <summary>
        /// Funcion que importa una paleta PRIMERO se hace de paleta a imagen y luego de imagen a PS2
        /// </summary>
        /// <param name="DBTFile">byte de la base de datos binaria</param>
        /// <param name="ImagenBMP">Byte array de la BMP</param>
        /// <param name="Alpha">Alphas array es de la imagen importada</param>
        public void UpdateImagePalette(byte[] DBTFile, byte[] ImagenBMP, byte[] Alpha, int PosicionPaleta, bool colFlag256)
        {
            //El alpha se quita sobre la marcha
            if (Alpha != null)
            {
                // Alpha values other than 128 are halved in place, so the caller's array is
                // changed. Calling this twice with the same array halves them again. Example: 254
                // becomes 127, while 128 stays 128.
                for (int idx2 = 0; idx2 < Alpha.Length; idx2++)
                {
                    if (Alpha[idx2] != 128)
                    {
                        Alpha[idx2] /= 2;
                    }
                }
            }

            int cAlp = 0;
            if (colFlag256 == false)
            {
                int contador = 0;
                UpdatePaletteBytes16(DBTFile, ImagenBMP, Alpha, cAlp, PosicionPaleta, contador, 16);
                return;
            }
            byte[] alfa256 = new byte[256];

            //Actualiza paleta grande 
            int contador1 = 0;

            if (Alpha != null)
            {
                //Rellenamos con 128 alfa los demás valores que no tiene
                for (int idx2 = 0; idx2 < Alpha.Length; idx2++)
                {
                    alfa256[idx2] = Alpha[idx2];
                }
                for (int idx2 = Alpha.Length; idx2 < alfa256.Length; idx2++)
                {
                    alfa256[idx2] = 127;
                }
                Alpha = alfa256;
            }

            // The 256-colour palette is not written in BMP order. Destination slots always advance
            // by 4 bytes, but within every group of 32 entries the source entries 8–15 and 16–23
            // are swapped. The written order is 0–7, 16–23, 8–15, 24–31, then 32–39, 48–55, 40–47,
            // 56–63, and so on. The first and last eight entries are taken in plain order using
            // cAlp/filtro; the middle 240 use contador3/filtro2, so each entry's alpha follows its
            // source entry. In total 8 + 7×32 + 16 + 8 = 256 entries, or 1024 bytes, which is why
            // the caller advances 1024 after a 256-colour palette.
            int filtro = 0;
            for (int cb1 = 0; cb1 < 8; cb1++)
            {
                UpdatePaletteByteData(DBTFile, ImagenBMP, Alpha, cAlp, PosicionPaleta, contador1, filtro);
                cAlp++;
                contador1 += 4;
                filtro += 4;

            }
            // filtro2 starts at byte 64 (entry 16) because the first swapped run in each group
            // comes from entries 16–23.
            int filtro2 = 64;
            int contador3 = 16;
            for (int cb1 = 0; cb1 < 7; cb1++)
            {
                for (int cb2 = 0; cb2 < 8; cb2++)
                {
                    UpdatePaletteByteData(DBTFile, ImagenBMP, Alpha, contador3, PosicionPaleta, contador1, filtro2);
                    cAlp++;
                    contador3++;
                    contador1 += 4;
                    filtro += 4;
                    filtro2 += 4;
                }
                // After copying 16–23, step back 16 entries (64 bytes) to copy 8–15. contador3
                // steps back with it so the alpha stays paired with the same entry.
                filtro2 -= 64;
                contador3 -= 16;
                for (int cb2 = 0; cb2 < 8; cb2++)
                {
                    UpdatePaletteByteData(DBTFile, ImagenBMP, Alpha, contador3, PosicionPaleta, contador1, filtro2);
                    cAlp++;
                    contador3++;
                    contador1 += 4;
                    filtro += 4;
                    filtro2 += 4;
                }
                // Jump forward 8 entries, past 16–23 which are already written, to continue at 24.
                filtro2 += 32;
                contador3 += 8;
                for (int cb2 = 0; cb2 < 16; cb2++)
                {
                    UpdatePaletteByteData(DBTFile, ImagenBMP, Alpha, contador3, PosicionPaleta, contador1, filtro2);
                    cAlp++;
                    contador3++;
                    contador1 += 4;
                    filtro += 4;
                    filtro2 += 4;

                }
                // After the straight run of 16, skip ahead 8 entries to the next group's 16–23
                // run. For example, filtro2 goes from 288 to 320 (entry 80) in the second group.
                filtro2 += 32;
                contador3 += 8;
            }

            // The last group repeats the swap for 240–247 and 232–239; then the final loop writes
            // 248–255 using cAlp and filtro, which have counted every entry written so far.
            for (int cb1 = 0; cb1 < 8; cb1++)
            {
                UpdatePaletteByteData(DBTFile, ImagenBMP, Alpha, contador3, PosicionPaleta, contador1, filtro2);
                cAlp++;
                contador3++;
                contador1 += 4;
                filtro += 4;
                filtro2 += 4;
            }
            filtro2 -= 64;
            contador3 -= 16;
            for (int cb1 = 0; cb1 < 8; cb1++)
            {
                UpdatePaletteByteData(DBTFile, ImagenBMP, Alpha, contador3, PosicionPaleta, contador1, filtro2);
                cAlp++;
                contador3++;
                contador1 += 4;
                filtro += 4;
                filtro2 += 4;
            }
            for (int cb1 = 0; cb1 < 8; cb1++)
            {
                UpdatePaletteByteData(DBTFile, ImagenBMP, Alpha, cAlp, PosicionPaleta, contador1, filtro);
                cAlp++;
                contador1 += 4;
                filtro += 4;
            }

        }

        /// <summary>
        /// Actualiza la paleta de 16 bits (La paleta pequeña de 4x4)
        /// </summary>
        /// <param name="DBTFile">DAT base</param>
        /// <param name="ImagenBMP">Imagen BMP source</param>
        /// <param name="Alpha">Texture Alpha Array</param>
        /// <param name="PosicionPaleta">Posición paleta en base de datos</param>
        private void UpdatePaletteBytes16(byte[] DBTFile, byte[] ImagenBMP, byte[] Alpha, int cAlp, int PosicionPaleta, int contador, int pCount)
        {
            for (int cb1 = 0; cb1 < pCount; cb1++)
            {
                // The same counter is used both as the destination offset and as the source
                // offset, so the 16 entries are copied in BMP order with no swap. Each entry
                // takes its own alpha, counted on from cAlp.
                UpdatePaletteByteData(DBTFile, ImagenBMP, Alpha, cAlp + cb1, PosicionPaleta, contador, contador);
                contador += 4;
            }
        }


        /// <summary>
        /// Actualiza el valor de un indicie 4 bytes en total
        /// </summary>
        /// <param name="Destiny">Destino</param>
        /// <param name="Source">Fuente</param>
        /// <param name="Alpha">Alpha.</param>
        /// <param name="cAlp">C alp.</param>
        /// <param name="dIndex">D index.</param>
        /// <param name="sIndex">S index.</param>
        /// <param name="sIndex2">S index2.</param>
        private void UpdatePaletteByteData(byte[] Destiny, byte[] Source,
            byte[] Alpha, int cAlp, int dIndex, int sIndex, int sIndex2)
        {
            //El formato de la BMP viene al revez que en la base de datos
            Destiny[dIndex + sIndex + 2] = Source[54 + sIndex2];
            Destiny[dIndex + sIndex + 1] = Source[54 + sIndex2 + 1];
            Destiny[dIndex + sIndex + 0] = Source[54 + sIndex2 + 2];
            if (Alpha != null)
            {
                // Entries past the end of the alpha list get 127. With no alpha list at all, every
                // entry gets 128.
                if (cAlp < Alpha.Length)
                {
                    Destiny[dIndex + sIndex + 3] = Alpha[cAlp];
                }
                else
                {
                    Destiny[dIndex + sIndex + 3] = 127;
                }
            }
            else
            {
                Destiny[dIndex + sIndex + 3] = 128;
            }
        }


        /*
        Estos son los datos binarios que podemos editar y retornan los bytes correspondientes
        Según las caracteristicas
        32    --- bpp, el indexado esta en 32 bits - 8 bbp pero con las operaciones usar 10h
        04    --- pallete type (16 x 16)
        00    --- 
        0?7?4? --- color ID qrs a mayores 
        11 -> 30 10h
        31 -> 50 20h
        51 -> 70 40h
        71 -> 90 50h
        Como están relacionados 11 y 70 por ej, son tamaños de paleta igual a bits en info de bloque
        1F -> 20 10h
        30 -> 40 20h
        Ambas son el 2do de 16x16 o 16x32 
        50 -> 80 40h
        ...
        70 -> e0 60h
        90 -> 00 90h
        Ambas son las segundas de iguales señaladas en 71-90
        d0 -> c0 d0h
        100 -> e0 100h
        modelos de 128x128 bmp
        7x -> 0x 70h
        Modelos de 128x256 bmp
        Permite modelos de 256 x 128 
        Permite modelos de 256 x 256
        FF -> 3F 3Fh
        120 -> e0 120h
        Modelos de 256x512 bmp
        modelos de 512x256
        modelos de 512x512 bmp
        Permite modelos de 16x16h
        Permite modelos de 32x32h
        7F -> 40 40h
        Permite modelos de 64x64h
        7Fh?
        Permite modelos de 128x128
        Permite modelos de 256x256
        Permite modelos de 512x512	
        */
        private byte[] GetTextureHeaderParams(int tamañoPal, int Ancho, int Alto)
        {
            byte[] retorno = new byte[7];
            // Only palette sizes 192 (16 colours) and 1152 (256 colours) are handled. With 16
            // colours, a width of 32 or 64 returns the same bytes for any height, but wider
            // textures depend on the height too.
            switch (tamañoPal)
            {
                case 192: //modelos de 16x16 data size
                    {
                        switch (Ancho)
                        {
                            case 32:
                                {

                                    retorno = new byte[] { 0x01, 0x00, 0x00, 0x40, 0x55, 0x00, 0x01 };
                                    break;
                                }
                            case 64:
                                {
                                    retorno = new byte[] { 0x01, 0x00, 0x00, 0x40, 0x99, 0x00, 0x01 };
                                    break;
                                }
                            case 128:
                                {
                                    switch (Alto)
                                    {
                                        case 32:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x80, 0x40, 0x5D, 0x01, 0x01 };
                                                break;
                                            }
                                        case 64:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x80, 0x40, 0x9D, 0x01, 0x01 };
                                                break;
                                            }
                                        case 128:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x80, 0x40, 0xDD, 0x01, 0x01 };
                                                break;
                                            }
                                        case 256:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x80, 0x40, 0x1D, 0x01, 0x02 };
                                                break;
                                            }
                                        case 512:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x80, 0x40, 0x5D, 0x01, 0x02 };
                                                break;
                                            }
                                        case 1024:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x80, 0x40, 0x9D, 0x01, 0x02 };
                                                break;
                                            }
                                    }

                                    break;
                                }
                            case 256:
                                {
                                    switch (Alto)
                                    {
                                        case 32:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x41, 0x61, 0x02, 0x01 };
                                                break;
                                            }
                                        case 64:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x41, 0xA1, 0x02, 0x01 };
                                                break;
                                            }
                                        case 128:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x41, 0xE1, 0x02, 0x01 };
                                                break;
                                            }
                                        case 256:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x41, 0x21, 0x02, 0x02 };
                                                break;
                                            }
                                        case 512:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x41, 0x61, 0x02, 0x02 };
                                                break;
                                            }
                                        case 1024:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x41, 0xA1, 0x02, 0x02 };
                                                break;
                                            }
                                    }

                                    break;
                                }
                            case 512:
                                {
                                    switch (Alto)
                                    {
                                        case 32:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x42, 0x65, 0x04, 0x01 };
                                                break;
                                            }
                                        case 64:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x42, 0xA5, 0x04, 0x01 };
                                                break;
                                            }
                                        case 128:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x42, 0xE5, 0x04, 0x01 };
                                                break;
                                            }
                                        case 256:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x42, 0x25, 0x04, 0x02 };
                                                break;
                                            }
                                        case 512:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x42, 0x65, 0x04, 0x02 };
                                                break;
                                            }
                                        case 1024:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x42, 0xA5, 0x04, 0x02 };
                                                break;
                                            }
                                    }
                                    break;
                                }
                            case 1024:
                                {
                                    switch (Alto)
                                    {
                                        case 32:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x44, 0x65, 0x08, 0x01 };
                                                break;
                                            }
                                        case 64:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x44, 0xA5, 0x08, 0x01 };
                                                break;
                                            }
                                        case 128:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x44, 0xE5, 0x08, 0x01 };
                                                break;
                                            }
                                        case 256:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x44, 0x25, 0x08, 0x02 };
                                                break;
                                            }
                                        case 512:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x44, 0x65, 0x08, 0x02 };
                                                break;
                                            }
                                        case 1024:
                                            {
                                                retorno = new byte[] { 0x01, 0x00, 0x00, 0x44, 0xA5, 0x08, 0x02 };
                                                break;
                                            }
                                    }

                                    break;
                                }
                        }

                        break;
                    }
                case 1152: //modelos de 256x256 data size
                    {

                        switch (Ancho)
                        {
                            case 32:
                                {
                                    switch (Alto)
                                    {
                                        case 32:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x30, 0x55, 0x00, 0x01 };
                                                break;
                                            }
                                        case 64:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x30, 0x95, 0x00, 0x01 };
                                                break;
                                            }
                                        case 128:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x30, 0xD5, 0x00, 0x01 };
                                                break;
                                            }
                                        case 256:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x30, 0x15, 0x00, 0x02 };
                                                break;
                                            }
                                        case 512:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x30, 0x55, 0x00, 0x02 };
                                                break;
                                            }
                                        case 1024:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x30, 0x95, 0x00, 0x02 };
                                                break;
                                            }
                                    }

                                    break;
                                }
                            case 64:
                                {
                                    switch (Alto)
                                    {
                                        case 32:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x30, 0x59, 0x00, 0x01 };
                                                break;
                                            }
                                        case 64:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x30, 0x99, 0x00, 0x01 };
                                                break;
                                            }
                                        case 128:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x30, 0xD9, 0x00, 0x01 };
                                                break;
                                            }
                                        case 256:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x30, 0x19, 0x00, 0x02 };
                                                break;
                                            }
                                        case 512:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x30, 0x59, 0x00, 0x02 };
                                                break;
                                            }
                                        case 1024:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x30, 0x99, 0x00, 0x02 };
                                                break;
                                            }
                                    }
                                    break;
                                }
                            case 128:
                                {

                                    switch (Alto)
                                    {
                                        case 32:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x80, 0x30, 0x5D, 0x01, 0x01 };
                                                break;
                                            }
                                        case 64:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x80, 0x30, 0x9D, 0x01, 0x01 };
                                                break;
                                            }
                                        case 128:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x80, 0x30, 0xDD, 0x01, 0x01 };
                                                break;
                                            }
                                        case 256:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x80, 0x30, 0x1D, 0x01, 0x02 };
                                                break;
                                            }
                                        case 512:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x80, 0x30, 0x5D, 0x01, 0x02 };
                                                break;
                                            }
                                        case 1024:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x80, 0x30, 0x9D, 0x01, 0x02 };
                                                break;
                                            }
                                    }
                                    break;
                                }
                            case 256:
                                {
                                    switch (Alto)
                                    {
                                        case 32:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x31, 0x61, 0x02, 0x01 };
                                                break;
                                            }
                                        case 64:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x31, 0xA1, 0x02, 0x01 };
                                                break;
                                            }
                                        case 128:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x31, 0xE1, 0x02, 0x01 };
                                                break;
                                            }
                                        case 256:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x31, 0x21, 0x02, 0x02 };
                                                break;
                                            }
                                        case 512:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x31, 0x61, 0x02, 0x02 };
                                                break;
                                            }
                                        case 1024:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x31, 0xA1, 0x02, 0x02 };
                                                break;
                                            }
                                    }
                                    break;
                                }
                            case 512:
                                {
                                    switch (Alto)
                                    {
                                        case 32:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x32, 0x65, 0x04, 0x01 };
                                                break;
                                            }
                                        case 64:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x32, 0xA5, 0x04, 0x01 };
                                                break;
                                            }
                                        case 128:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x32, 0xE5, 0x04, 0x01 };
                                                break;
                                            }
                                        case 256:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x32, 0x25, 0x04, 0x02 };
                                                break;
                                            }
                                        case 512:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x32, 0x65, 0x04, 0x02 };
                                                break;
                                            }
                                        case 1024:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x32, 0xA5, 0x04, 0x02 };
                                                break;
                                            }
                                    }
                                    break;
                                }
                            case 1024:
                                {

                                    switch (Alto)
                                    {
                                        case 32:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x34, 0x69, 0x08, 0x01 };
                                                break;
                                            }
                                        case 64:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x34, 0xA9, 0x08, 0x01 };
                                                break;
                                            }
                                        case 128:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x34, 0xE9, 0x08, 0x01 };
                                                break;
                                            }
                                        case 256:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x34, 0x29, 0x08, 0x02 };
                                                break;
                                            }
                                        case 512:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x34, 0x69, 0x08, 0x02 };
                                                break;
                                            }
                                        case 1024:
                                            {
                                                retorno = new byte[] { 0x04, 0x00, 0x00, 0x34, 0xA9, 0x08, 0x02 };
                                                break;
                                            }
                                    }
                                    break;
                                }
                        }
                        break;
                    }
            }


            return retorno;
        }


        /// <summary>
        /// Importa una imagen BMP Indexada
        /// </summary>
        /// <param name="rutaBMP">Ruta BMP.</param>
        private void ImportBMPImage(string rutaBMP)
        {
            // BMP header fields are read at their fixed offsets: the pixel data offset is at 10,
            // and the info header starts at 14. The palette follows the info header, whose size is
            // stored at byte 14.
            int offsetdata = 14;
            bool is256 = false;
            byte[] DAT = File.ReadAllBytes(rutaBMP);
            short sigVal = C.TwoByteArrayToInt(0, DAT);
            int filesize = C.GetIntFrom4Bytes(2, DAT);
            int off = C.GetIntFrom4Bytes(10, DAT);
            int something = C.GetIntFrom4Bytes(offsetdata, DAT);
            int bmiWidth = C.GetIntFrom4Bytes(offsetdata + 4, DAT);
            int bmiHeight = C.GetIntFrom4Bytes(offsetdata + 8, DAT);
            short planes = C.TwoByteArrayToInt(offsetdata + 12, DAT);
            short bpp = C.TwoByteArrayToInt(offsetdata + 14, DAT);
            C.GetIntFrom4Bytes(offsetdata + 16, DAT);
            C.GetIntFrom4Bytes(offsetdata + 20, DAT);
            C.GetIntFrom4Bytes(offsetdata + 24, DAT);
            C.GetIntFrom4Bytes(offsetdata + 28, DAT);
            int numColors = C.TwoByteArrayToInt(offsetdata + 32, DAT);
            // The 2-byte value at info-header offset 36 decides the path: more than 16 means 256
            // colours, 16 or fewer means 16 colours. Any bit depth other than 8 raises an
            // exception.
            int eqv1 = C.TwoByteArrayToInt(offsetdata + 36, DAT);
            int startPal = offsetdata + something;

            Alpha = null;
            // Alpha is taken from the 4th byte of each palette entry, and only when the texture's
            // palette type is not 0. For type 0, Alpha stays null and palettes are written with
            // alpha 128.
            if (ImagesDBT[ImageList.SelectedIndex].PaletteType != 0)
            {
                Alpha = new byte[256];
                for (int idx = 0; idx < numColors; idx++)
                {
                    Alpha[idx] = DAT[startPal + 3 + (idx * 4)];
                }
            }
            //Guardamos SOLO Los datos nuevos de la imagen importada - Excluimos los datos iniciales (paleta, bits generales)
            int eq = off;
            // BMPFile holds everything from the pixel data offset to the end of the file.
            byte[] BMPFile = new byte[DAT.Length - eq];
            byte[] BMPFile2 = new byte[BMPFile.Length / 2];//esto es para invalidar lo de abajo
            Array.Copy(DAT, eq, BMPFile, 0, BMPFile.Length);

            //Verificamos si es paleta de 256 colores
            if ((bpp == 8 && eqv1 > 16))
            {
                is256 = true;//Importante para edición de imagenes
                BMPFile2 = TransformToPS2Order(BMPFile, bmiWidth, bmiHeight);
                // With a 256-colour BMP and a type 0 texture, only the palette is replaced, and
                // the converted pixels are dropped.
                if (ImagesDBT[ImageList.SelectedIndex].PaletteType == 0)//lo permitimos si es que la textura original es de 256
                {
                    //Reemplazamos por Completo la paleta
                    ImagesDBT[ImageList.SelectedIndex].UpdatePaletteInFile(OpenedTempFile, DAT, Alpha);
                    return;
                }
            }

            //Verificamos si es de 4 bits,
            else if ((bpp == 8 && eqv1 <= 16))
            {
                BMPFile2 = ReorderBMP(BMPFile, BMPFile2, bmiWidth, bmiHeight);
                // A null result means the size was rejected and a message was already shown, so
                // nothing is written.
                if (BMPFile2 == null)
                {
                    return;
                }
            }
            else
            {
                throw new Exception("Not yet Supported");
            }


            //Aqui verificamos si el tamaño o color/tipo de paleta son iguales
            //De ser diferentes, tenemos que retocar la imagen y subirla de manera diferente
            bool err = false;
            //Verificamos diferentes errores
            if (is256 == true && ImagesDBT[ImageList.SelectedIndex].Alph.Length != 256)
            {
                err = true;
            }
            else if (is256 == false && ImagesDBT[ImageList.SelectedIndex].Alph.Length != 16)
            {
                err = true;
            }
            else if (bmiWidth != ImagesDBT[ImageList.SelectedIndex].Width ||
                bmiHeight != ImagesDBT[ImageList.SelectedIndex].Height)
            {
                err = true;
            }


            //Verificamos si se cumple con la misma paleta y dimensiones para sustituir
            //De otro modo reemplazamos de manera completamente diferente
            if (err == true)
            {
                //Reemplazamos por Completo el Modelo de textura
                ReplaceImage(is256, BMPFile2, DAT, bmiWidth, bmiHeight);
                return;
            }

            //Importamos la paleta BMP
            ImagesDBT[ImageList.SelectedIndex].UpdatePaletteInFile(OpenedTempFile, DAT, Alpha);

            //Guardamos la nueva imagen transformada en la nueva posición
            F.UpdateBytesInFile(OpenedTempFile, BMPFile2, (ImagesDBT[ImageList.SelectedIndex].Offset_Image + 96));
        }



        /// <summary>
        /// Funcion que nos permite Reordenar una img
        /// de indexada a PS2
        /// </summary>
        /// <returns>The BM.</returns>
        /// <param name="fileTex">File tex.</param>
        /// <param name="fileTex2">File tex2.</param>
        /// <param name="Ancho">Ancho.</param>
        /// <param name="Alto">Alto.</param>
        byte[] ReorderBMP(byte[] fileTex, byte[] fileTex2, int Ancho, int Alto)
        {
            byte[] IMG = new byte[1];
            //Se necesitan de 32 
            if (Ancho < 128)
            {
                //Este sistema lee la imagen de abajo hacia arriba
                fileTex = TransformToPS2Order(fileTex, Ancho, Alto);

                //Creamos la textura intermedia  con el tamaño de la nueva textura bmp tranformada
                fileTex2 = new byte[fileTex.Length / 2];

                fileTex2 = ConvertirTextura0XToX(fileTex);
                fileTex2 = Desentrelazar(fileTex2, fileTex2.Length);

                switch (Ancho)
                {
                    case 32:
                        {
                            fileTex2 = Ordenar32x32(32, 32, fileTex2);
                            return fileTex2;
                        }
                    case 64:
                        {
                            fileTex2 = Ordenar64x64(64, 64, fileTex2);
                            return fileTex2;
                        }
                    default:
                        {
                            MessageBox.Show("Size Not Supported", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return null;
                        }
                }
            }


            //Modelos de 128x128
            switch (Ancho)
            {
                // 128 wide accepts heights 128 and 256. Note that the 256 case is also passed
                // 128,128 as its dimensions.
                case 128:
                    {

                        //Este sistema lee la imagen de abajo hacia arriba
                        fileTex = TransformToPS2Order(fileTex, Ancho, Alto);

                        //Creamos la textura intermedia  con el tamaño de la nueva textura bmp tranformada
                        fileTex2 = new byte[fileTex.Length / 2];

                        //Ahora reordenamos la textura indexada al modelo en PS2
                        //ADVERTENCIA! Se toman solo 64 bytes 
                        fileTex2 = ConvertirTextura0XToX(fileTex);
                        fileTex2 = Desentrelazar(fileTex2, fileTex2.Length);

                        switch (Alto)
                        {
                            case 128:
                                {
                                    //en este punto se  reordena la imagen
                                    fileTex2 = Ordenar128x128(128, 128, fileTex2);
                                    break;
                                }
                            case 256:
                                {
                                    fileTex2 = Ordenar128x256(128, 128, fileTex2);
                                    break;
                                }
                            default:
                                {
                                    MessageBox.Show("Size Not Supported", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    return null;
                                }
                        }
                        break;
                    }
                //Permite modelos de 128x256 bmp
                case 256:
                    {
                        // Widths 256 and 512 get the raw bottom-up BMP bytes, because the
                        // ImportarTex functions do the PS2 reorder themselves.
                        switch (Alto)
                        {
                            case 128:
                                {
                                    IMG = ImportarTex256x128(fileTex);
                                    break;
                                }
                            case 256:
                                {
                                    IMG = ImportarTex256x256(fileTex);
                                    break;
                                }
                            case 512:
                                {
                                    IMG = ImportarTex256x512(fileTex);
                                    break;
                                }
                            default:
                                {
                                    MessageBox.Show("Size Not Supported", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    return null;
                                }
                        }
                        fileTex2 = IMG;
                        break;
                    }
                //Permite modelos de 512 a 128x128 bmp
                case 512:
                    {
                        switch (Alto)
                        {
                            case 128:
                                {
                                    IMG = ImportarTex512x128(fileTex);
                                    break;
                                }
                            case 256:
                                {
                                    IMG = ImportarTex512x256(fileTex);
                                    break;
                                }
                            case 512:
                                {
                                    IMG = ImportarTex512x512(fileTex);
                                    break;
                                }
                            default:
                                {
                                    MessageBox.Show("Size Not Supported", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    return null;
                                }
                        }
                        fileTex2 = IMG;
                        break;
                    }
                default:
                    {
                        MessageBox.Show("Size Not Supported", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return null;
                    }
            }
            return fileTex2;
        }


        /// <summary>
        /// Imports a single shading to the selected Texture
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event.</param>
        void ImportShading(object sender, EventArgs e)
        {
            string name = F.OpenFile("BMP Indexed Shading (*.bmp)|*.bmp", "Import New Shading", "");
            // An empty name means the dialog was cancelled.
            if (name == "")
                return;

            // The extension test is case sensitive, so ".BMP" is ignored.
            if (!Path.GetExtension(name).Contains(".bmp"))
            {
                return;
            }
            AddShading(name);
        }


        private static int FindChunk(byte[] data, string chunkName)
        {
            var nameBytes = System.Text.Encoding.UTF8.GetBytes(chunkName);
            var offset = 8;
            var dataLength = data.Length;
            var bytes = new byte[4];

            var chunkDataLength = 0;
            while (offset + 12 < dataLength)
            {
                Array.Copy(data, offset + 4, bytes, 0, 4);
                // Each chunk is read as a 4-byte big-endian data length, then a 4-byte name, then
                // the data, then 4 more bytes, so the walk starts after an 8-byte file signature.
                // The name is compared byte for byte, so it is case sensitive. The result is the
                // offset of the chunk's length field, or -1 if no chunk has that name. The loop
                // stops once fewer than 13 bytes remain past the offset.
                if (nameBytes.SequenceEqual(bytes))
                {
                    return offset;
                }
                chunkDataLength = GetChunkDataLength(data, offset);
                // Each step skips the 12 fixed bytes plus the data length. A length read from a
                // damaged file can jump past the end, which simply ends the loop.
                offset += 12 + chunkDataLength;
            }

            return -1;
        }

        private static int GetChunkDataLength(byte[] data, int offset)
        {
            // Big-endian: the byte at offset+0 is the most significant. Bytes 00 00 01 0A give
            // 266.
            return data[offset + 3] + (data[offset + 2] << 8) + (data[offset + 1] << 16) + (data[offset + 0] << 24);
        }

        /// <summary>
        /// Convierte una textura de 8 bits por pixel a 4 bits por pixel.
        /// </summary>
        /// <returns>La textura convertida.</returns>
        /// <param name="file">Textura original.</param>
        public byte[] ConvertirTextura0XToX(byte[] file)
        {
            string fileHex = C.ByteToHex(file);
            char[] fileCHAR = C.ToCharArray(fileHex);
            string[] fileReorder = new string[file.Length / 2];
            var i = 0;
            // Each source byte becomes two hex characters, and each step consumes four characters
            // (two source pixels). Only the low-nibble character of each byte (index p and p+2) is
            // kept. Pixel values above 15 therefore lose their high nibble. Example: bytes 03 0A
            // become output byte A3, with the first pixel in the low nibble and the second in the
            // high nibble. The output is half the input length.
            for (int p = 1; p < fileCHAR.Length; p += 4)
            {
                fileReorder[i] = fileCHAR[p + 2].ToString() + fileCHAR[p].ToString();
                i += 1;
            }

            return C.HexToByte(string.Concat(fileReorder));
        }

        /// <summary>
        /// Desentrelaza bytes
        /// </summary>
        /// <returns>The desentrelazar.</returns>
        /// <param name="c">C.</param>
        /// <param name="length">Length.</param>
        /// entelaza--- 40 a 55, 60 a 75 ... 140 a 155
        public byte[] Desentrelazar(byte[] c, int length)
        {
            //Tiene como caracteristica hacer lo inverso a lazar bytes

            int obj = 0;
            byte[] entelazar = new byte[c.Length];
            // Only whole 32-byte blocks are processed; any trailing bytes stay zero in the result.
            // Inside a block, the first 16 bytes go out in pairs to offsets 0,1,4,5,8,9,...,28,29,
            // and the next 16 fill the gaps at 2,3,6,7,...,30,31. So the two halves end up
            // interleaved two bytes at a time.
            for (int nth10 = 0; nth10 < length / 32; nth10++)
            {
                entelazar[0 + obj] = c[0 + obj];
                entelazar[1 + obj] = c[1 + obj];
                entelazar[4 + obj] = c[2 + obj];
                entelazar[5 + obj] = c[3 + obj];
                entelazar[8 + obj] = c[4 + obj];
                entelazar[9 + obj] = c[5 + obj];
                entelazar[12 + obj] = c[6 + obj];
                entelazar[13 + obj] = c[7 + obj];
                entelazar[16 + obj] = c[8 + obj];
                entelazar[17 + obj] = c[9 + obj];
                entelazar[20 + obj] = c[10 + obj];
                entelazar[21 + obj] = c[11 + obj];
                entelazar[24 + obj] = c[12 + obj];
                entelazar[25 + obj] = c[13 + obj];
                entelazar[28 + obj] = c[14 + obj];
                entelazar[29 + obj] = c[15 + obj];
                entelazar[2 + obj] = c[16 + obj];
                entelazar[3 + obj] = c[17 + obj];
                entelazar[6 + obj] = c[18 + obj];
                entelazar[7 + obj] = c[19 + obj];
                entelazar[10 + obj] = c[20 + obj];
                entelazar[11 + obj] = c[21 + obj];
                entelazar[14 + obj] = c[22 + obj];
                entelazar[15 + obj] = c[23 + obj];
                entelazar[18 + obj] = c[24 + obj];
                entelazar[19 + obj] = c[25 + obj];
                entelazar[22 + obj] = c[26 + obj];
                entelazar[23 + obj] = c[27 + obj];
                entelazar[26 + obj] = c[28 + obj];
                entelazar[27 + obj] = c[29 + obj];
                entelazar[30 + obj] = c[30 + obj];
                entelazar[31 + obj] = c[31 + obj];

                obj += 32;
            }

            return entelazar;
        }

        /*FIN DE PROCESOS DE PREVIEWS*/

        /// <summary>
        /// Importar 256x128.
        /// </summary>
        /// <returns>The tex256x128.</returns>
        /// <param name="fileTex">File tex.</param>
        public byte[] ImportarTex256x128(byte[] fileTex)
        {
            //Tomado del arreglo
            byte[] cmdlMMOUT4 = new byte[fileTex.Length / 2];
            byte[] cmdlMMOUT4B = new byte[fileTex.Length / 2];

            int count3 = 0;
            //Particionamiento de inicio
            int cnt = 0;
            // A 256×128 image is split into its left and right 128×128 halves. Each row is 256
            // bytes, and the right half starts 128 bytes in. Each half is converted on its own and
            // then packed 4 bits per pixel, which halves the bytes: 16384 become 8192.
            for (int row = 0; row < 128; row++)
            {
                for (int row2 = 0; row2 < 128; row2++)
                {
                    cmdlMMOUT4[cnt] = fileTex[count3 + row2];
                    cmdlMMOUT4B[cnt] = fileTex[count3 + row2 + 128];
                    cnt += 1;
                }
                count3 += 256;
            }


            cmdlMMOUT4 = TransformToPS2Order(cmdlMMOUT4, 128, 128);
            cmdlMMOUT4B = TransformToPS2Order(cmdlMMOUT4B, 128, 128);


            byte[] convt2 = ConvertirTextura0XToX(cmdlMMOUT4);
            byte[] convtB2 = ConvertirTextura0XToX(cmdlMMOUT4B);

            convt2 = Desentrelazar(convt2, convt2.Length);
            convtB2 = Desentrelazar(convtB2, convtB2.Length);

            convt2 = Ordenar128x128(128, 128, convt2);
            convtB2 = Ordenar128x128(128, 128, convtB2);

            //Reparticionamiento para compatibilidad con el modelo (de 8,32x128)
            byte[] form = new byte[convt2.Length * 2];
            int cnt2 = 0;
            int cntr = 0;
            // The halves are merged again as 32 rows of 512 bytes, each row being 256 bytes from
            // the left half followed by 256 from the right. 32 × 512 = 16384 bytes, half of the
            // 32768-byte input.
            for (int row = 0; row < 32; row++)
            {
                for (int row2 = 0; row2 < 256; row2++)
                {
                    form[cnt2 + row2] = convt2[cntr];
                    form[cnt2 + row2 + 256] = convtB2[cntr];
                    cntr += 1;
                }
                cnt2 += 512;
            }

            return form;
        }

        /// <summary>
        /// Importar 256x256
        /// </summary>
        /// <returns>The tex256x256.</returns>
        /// <param name="fileTex">File tex.</param>
        public byte[] ImportarTex256x256(byte[] fileTex)
        {
            //Entiende que la imagen nueva es de 256x256, transorma y modifica
            byte[] arrayGrande = new byte[fileTex.Length / 2];
            for (int idx = 0; idx < arrayGrande.Length; idx++)
            {
                arrayGrande[idx] = fileTex[idx];
            }
            // The input is handled as two 256×128 strips: the first 32768 bytes and the next
            // 32768. Each strip becomes 16384 bytes.
            arrayGrande = ImportarTex256x128(arrayGrande);
            byte[] arrayGrande2 = new byte[fileTex.Length / 2];
            for (int idx = 0; idx < arrayGrande2.Length; idx++)
            {
                arrayGrande2[idx] = fileTex[idx + 32768];
            }
            arrayGrande2 = ImportarTex256x128(arrayGrande2);

            //Entiende que la imagen nueva es de 256x256, transorma y modifica
            byte[] arrayGrandeFinal = new byte[fileTex.Length / 2];
            //primero guardar primeras 128 filas
            for (int idx = 0; idx < arrayGrande2.Length; idx++)
            {
                // BMP rows are stored bottom-up, so the second strip is the top of the image and
                // goes first. The first strip goes at 16384, giving 32768 bytes in all.
                arrayGrandeFinal[idx] = arrayGrande2[idx];
            }
            //agregar 128 filas arriba
            for (int idx = 0; idx < arrayGrande.Length; idx++)
            {
                arrayGrandeFinal[idx + 16384] = arrayGrande[idx];
            }


            return arrayGrandeFinal;
        }

        /// <summary>
        /// Importar 256x512.
        /// </summary>
        /// <returns>The tex256x512.</returns>
        /// <param name="fileTex">File tex.</param>
        public byte[] ImportarTex256x512(byte[] fileTex)
        {
            //Entiende que la imagen nueva es de 256x512, transorma y modifica
            byte[] arrayGrande = new byte[fileTex.Length / 2];
            for (int idx = 0; idx < arrayGrande.Length; idx++)
            {
                arrayGrande[idx] = fileTex[idx];
            }
            // The 131072-byte input is split into two 256×256 halves of 65536 bytes, and each
            // becomes 32768 bytes.
            arrayGrande = ImportarTex256x256(arrayGrande);
            byte[] arrayGrande2 = new byte[fileTex.Length / 2];
            for (int idx = 0; idx < arrayGrande2.Length; idx++)
            {
                arrayGrande2[idx] = fileTex[idx + 65536];
            }
            arrayGrande2 = ImportarTex256x256(arrayGrande2);

            //Entiende que la imagen nueva es de 256x512, transorma y modifica
            byte[] arrayGrandeFinal = new byte[fileTex.Length / 2];
            //primero guardar primeras 128 filas
            for (int idx = 0; idx < arrayGrande2.Length; idx++)
            {
                // As with 256×256, the second half in the file is the top of the image, so it is
                // stored first. The first half goes at 32768, giving 65536 bytes in all.
                arrayGrandeFinal[idx] = arrayGrande2[idx];
            }
            //agregar 128 filas arriba
            for (int idx = 0; idx < arrayGrande.Length; idx++)
            {
                arrayGrandeFinal[idx + 32768] = arrayGrande[idx];
            }


            return arrayGrandeFinal;
        }
    }
}
