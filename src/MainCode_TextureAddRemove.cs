/*
 * Edits the texture (DBT) block of the opened temp file and the model files that use it. Removing
 * or adding an image, palette or shading ramp does not patch in place. Each of these reads the
 * whole temp file, builds a resized FinalFile in which UpdateDBTHeader copies everything before
 * the affected 64-byte image header, shifts the following headers and data, splices blocks in or
 * drops them, writes the file back and calls UpdateDBT to reload. Texture and palette blocks are
 * each a 96-byte PlantillaQRS header, the data and a 32-byte PlantillaQRS trailer, which is where
 * the 128 and the 192 and 1152 palette sizes come from. The ImportarTex512 helpers break 512-wide
 * textures down for the 256-wide converters, and UpdateModelResource rewrites counts and texture
 * ids in the .mdl files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Packing_Tool.Conversion;
#pragma warning disable CS0219, CS0649, CS0414, CS0169
namespace Packing_Tool
{
	public partial class MainCode : Form
	{
		/// <summary>
		/// Splits each 512-byte row of a 512x128 texture into its left and right 256 bytes,
		/// converts each half with ImportarTex256x128 and interleaves the results. The loops read
		/// 128 rows of 512 bytes, so fileTex needs at least 65536 bytes or the indexing throws
		/// IndexOutOfRangeException.
		/// </summary>
		public byte[] ImportarTex512x128(byte[] fileTex)
		{
			byte[] EvenBlocks = new byte[fileTex.Length / 2];
			byte[] OddBlocks = new byte[fileTex.Length / 2];
			int Offset = 0;
			int BlockOffset = 0;
			for (int Y = 0; Y < 128; Y++)
			{
				for (int X = 0; X < 256; X++)
				{
					// Example: in row Y=1 Offset is 512, so X=10 copies fileTex[522] to
					// EvenBlocks[266] and fileTex[778] to OddBlocks[266].
					EvenBlocks[BlockOffset] = fileTex[Offset + X];
					OddBlocks[BlockOffset] = fileTex[Offset + X + 256];
					BlockOffset++;
				}
				Offset += 512;
			}
			// Each half is converted on its own and the returned arrays replace the split buffers,
			// so NewTEX is sized from what ImportarTex256x128 returns, not from the input.
			EvenBlocks = ImportarTex256x128(EvenBlocks);
			OddBlocks = ImportarTex256x128(OddBlocks);
			byte[] NewTEX = new byte[EvenBlocks.Length * 2];
			int NewOffset = 0;
			int NewBlockOffset = 0;
			// Each half comes back at 4 bits per pixel, as 32 rows of 512 bytes. The output
			// alternates them, with the even half in the first 512 bytes and the odd half in the
			// next, so every step covers 1024 bytes. 32*1024 = 32768 bytes, half the 65536-byte
			// input.
			for (int Y = 0; Y < 32; Y++)
			{
				for (int X = 0; X < 512; X++)
				{
					NewTEX[NewOffset + X] = EvenBlocks[NewBlockOffset];
					NewTEX[NewOffset + X + 512] = OddBlocks[NewBlockOffset];
					NewBlockOffset++;
				}
				NewOffset += 1024;
			}
			return NewTEX;
		}

		/// <summary>
		/// Same split, convert and interleave as ImportarTex512x128, but over 256 rows, so fileTex
		/// needs at least 131072 bytes; the halves go through ImportarTex256x256.
		/// </summary>
		public byte[] ImportarTex512x256(byte[] fileTex)
		{
			byte[] EvenBlocks = new byte[fileTex.Length / 2];
			byte[] OddBlocks = new byte[fileTex.Length / 2];
			int Offset = 0;
			int BlockOffset = 0;
			for (int Y = 0; Y < 256; Y++)
			{
				for (int X = 0; X < 256; X++)
				{
					// Row Y starts at Y*512; its first 256 bytes go to EvenBlocks and the next 256
					// to OddBlocks, both at Y*256.
					EvenBlocks[BlockOffset] = fileTex[Offset + X];
					OddBlocks[BlockOffset] = fileTex[Offset + X + 256];
					BlockOffset++;
				}
				Offset += 512;
			}
			EvenBlocks = ImportarTex256x256(EvenBlocks);
			OddBlocks = ImportarTex256x256(OddBlocks);
			byte[] NewTEX = new byte[EvenBlocks.Length * 2];
			int NewOffset = 0;
			int NewBlockOffset = 0;
			// 64 output pairs of 512 bytes, 64*1024 = 65536 bytes, half the 131072-byte input.
			for (int Y = 0; Y < 64; Y++)
			{
				for (int X = 0; X < 512; X++)
				{
					NewTEX[NewOffset + X] = EvenBlocks[NewBlockOffset];
					NewTEX[NewOffset + X + 512] = OddBlocks[NewBlockOffset];
					NewBlockOffset++;
				}
				NewOffset += 1024;
			}

			return NewTEX;
		}

		/// <summary>
		/// Cuts the input into its first and second 131072-byte halves, converts each with
		/// ImportarTex512x256 and stores the converted second half first.
		/// </summary>
		public byte[] ImportarTex512x512(byte[] fileTex)
		{
			byte[] BaseTexture = new byte[fileTex.Length / 2];
			for (int i = 0; i < BaseTexture.Length; i++)
			{
				BaseTexture[i] = fileTex[i];
			}
			BaseTexture = ImportarTex512x256(BaseTexture);
			byte[] OddData = new byte[fileTex.Length / 2];
			for (int i = 0; i < OddData.Length; i++)
			{
				// The second half is read from the fixed offset 131072, which equals
				// fileTex.Length / 2 only for a 262144-byte input; that size also lets each half
				// fill the 256 rows of 512 bytes that ImportarTex512x256 reads.
				OddData[i] = fileTex[i + 131072];
			}
			OddData = ImportarTex512x256(OddData);
			// Each 512x256 half comes back as 65536 bytes, so FinalTex is half the input length:
			// the odd half first, then BaseTexture at +65536.
			byte[] FinalTex = new byte[fileTex.Length / 2];
			for (int i = 0; i < OddData.Length; i++)
			{
				FinalTex[i] = OddData[i];
			}
			for (int i = 0; i < BaseTexture.Length; i++)
			{
				FinalTex[i + 65536] = BaseTexture[i];
			}
			return FinalTex;
		}

		/// <summary>
		/// Returns, in list order from imageId (inclusive) to the end of ImagesDBT, every entry
		/// with a palette type other than 0 that is not translucent; an imageId at or past Count
		/// gives an empty list.
		/// </summary>
		public List<Textura> GetModifiedImages(int imageId)
		{
			List<Textura> moddedImages = new List<Textura>();

			for (int i = imageId; i < ImagesDBT.Count; i++)
			{
				if (ImagesDBT[i].PaletteType != 0 && !ImagesDBT[i].Translucent)
				{
					moddedImages.Add(ImagesDBT[i]);
				}
			}

			return moddedImages;
		}

		/// <summary>
		/// Converts the Material hex string of each opaque paletted entry to bytes with
		/// C.HexToByte. The filter is applied again, so any list yields ids only for entries with a
		/// non-zero palette type that are not translucent, in list order.
		/// </summary>
		public List<byte[]> GetTexIDs(List<Textura> list)
		{
			List<byte[]> temptexIds = new List<byte[]>();

			foreach (Textura img in list)
			{
				if (img.PaletteType != 0 && !img.Translucent)
					temptexIds.Add(C.HexToByte(img.Material));
			}

			return temptexIds;
		}

		/// <summary>
		/// Rewrites the material counts in the pmdl header of mdlResource, then swaps texture ids
		/// in it and in any _face_ meshes in the same folder. ogId and replacements are paired by
		/// index, so replacements needs at least ogId.Count entries.
		/// </summary>
		public void UpdateModelResource(List<byte[]> ogId, List<byte[]> replacements, bool ColorRamps)
		{
            // Edit the .mdl file.
            if (string.IsNullOrEmpty(mdlResource))
                return;

			bool HasTranslucentMats = false;
			int numOpaque = 0;
			int mxOpaque = 0;
			int numFace = 0;
			int numTransparent = 0;
			int mxTransparent = 0;
			int mxTransparentHex = 0;

			// Every ImagesDBT entry falls into one group: palette type 0 counts as face,
			// translucent as transparent and everything else as opaque, so numOpaque and mxOpaque
			// always end equal.
			foreach (Textura tx in ImagesDBT)
			{
				if (tx.PaletteType == 0)
					numFace++;
				else if (tx.Translucent)
				{
					HasTranslucentMats = true;
					numTransparent++;
				}
				else
				{
					numOpaque++;
					mxOpaque++;
				}
			}

            // Example: 5 opaque, 2 face and 3 translucent entries give mxTransparent 7,
            // numTransparent 2 and mxTransparentHex 9; with no translucent entries mxTransparent
            // and numTransparent stay 0.
            if (HasTranslucentMats)
            {
                mxTransparent = numOpaque + numFace; // get new max opaque
                numTransparent -= 1; // decrement num transparent
                mxTransparentHex = mxTransparent + numTransparent; // get new max transluscent
            }
            else
                mxTransparentHex = 0x0;

            // Reader and writer share one FileStream. Reading the 4-byte magic moves the position
            // to 4, and the absolute Seek to 0x4D undoes that before writing.
            using (FileStream fsModel = new FileStream(mdlResource, FileMode.Open))
            using (BinaryWriter writerModel = new BinaryWriter(fsModel))
            using (BinaryReader brModel = new BinaryReader(fsModel))
            {
                // A file whose first four characters are not pmdl is left untouched, and this
                // return also skips the texture-id replacement below.
                if (!brModel.ReadChars(4).SequenceEqual("pmdl".ToCharArray(0, 4)))
                    return;

                writerModel.Seek(0x4D, SeekOrigin.Begin);

                // Seven consecutive bytes are written from 0x4D; each count is cast to byte, so
                // values above 255 wrap (256 becomes 0).
                writerModel.Write((byte)mxTransparentHex);
                writerModel.Write((byte)0x0);
                writerModel.Write((byte)numOpaque);
                writerModel.Write((byte)mxOpaque);
                writerModel.Write((byte)numFace);
                writerModel.Write((byte)mxTransparent);
                writerModel.Write((byte)numTransparent);
            }
            // The same pattern mappings are reused for the main model and for every face mesh.
            BinaryReplacer stex = new BinaryReplacer();
            
            for (int di = 0; di < ogId.Count; di++)
                stex.AddPatternMapping(ogId[di], replacements[di]);
            // Update mesh texids.
            stex.SearchAndReplaceTexIDPattern(mdlResource, ColorRamps);

            // Also do the same to face meshes generated by rbx1 mode.
            if (!Directory.EnumerateFiles(Path.GetDirectoryName(mdlResource), "*_face_*").Any())
                return;
            
            // The check above matches _face_ files of any extension, but only .mdl files whose
            // name without extension contains _face_ are processed here.
            var files = Directory.EnumerateFiles(Path.GetDirectoryName(mdlResource), "*.mdl");
            foreach (string mdl in files)
            {
                if (!Path.GetFileNameWithoutExtension(mdl).Contains("_face_"))
                    continue;
                
                // Update texture ids for face meshes.
                stex.SearchAndReplaceTexIdPatternFace(mdl, ColorRamps);
            }
        }

		/// <summary>
		/// Removes the selected image by cutting its 64-byte header and the block sizes stored in
		/// that header from the temp file. Entries whose list text contains Palette go to
		/// EliminarPaletaExtra instead. ImageList.Items is indexed before the try, so an item must
		/// be selected.
		/// </summary>
		public void EliminarImagen(object sender, EventArgs e)
		{
			if (ImageList.Items[ImageList.SelectedIndex].ToString().Contains("Palette"))
			{
				EliminarPaletaExtra(null, null);
				return;
			}

			try
			{
				// All edits happen on the in-memory FinalFile and are written only after every
				// copy succeeds, so an exception before WriteAllBytes leaves the temp file
				// unchanged and ends in the generic error box.
				byte[] HangingFile = File.ReadAllBytes(OpenedTempFile);

				int Offset = 0;
				if (typeModel == "map")
				{
					// In map files the DBT starts at the offset GetMapDBTOffset reads. For models it
					// starts at 0.
					Offset = GetMapDBTOffset(HangingFile);
				}

				int ByteDifference = 0;
				int TempStart = Offset + 32 + 64 * ImageList.SelectedIndex;
				int CurrentImageOffset4 = TempStart + 8;
				int CurrentImageOffset5 = TempStart + 12;

				// Header words +8 and +12 hold the texture and palette block sizes as
				// GenerarNuevaImagen writes them (data + 128, and 192 or 1152). Example: 4096 and
				// 192 make ByteDifference 4288, so FinalFile is 4352 bytes shorter once the header
				// is included.
				ByteDifference += C.GetIntFrom4Bytes(CurrentImageOffset4, HangingFile) + C.GetIntFrom4Bytes(CurrentImageOffset5, HangingFile);

				byte[] FinalFile = new byte[HangingFile.Length - 64 - ByteDifference];

				int ImageSelectedIndex = ImageList.SelectedIndex;
				int Offset2 = Offset + 32 + ImageSelectedIndex * 64;

				// Copies everything before the removed header, lowers the image count byte and
				// pulls the two block pointers of each earlier header back by 16 four-byte units,
				// the 64 removed header bytes.
				UpdateDBTHeader(HangingFile, FinalFile, Offset, Offset2, ImageSelectedIndex, -1);
				#region First Part
				//Crear algo primero de la baseDBT chunkheader hasta el imagechunk header
				int HeaderStart = Offset2;
				int Layer2Start = HeaderStart;
				#region 'Final'
				// Header word 0 is the image's data position in 4-byte units, so temp2 counts the
				// bytes from the end of the removed header to that position; all of them move 64
				// bytes earlier.
				int temp2 = (C.GetIntFrom4Bytes(Offset + 32 + 64 * ImageList.SelectedIndex, HangingFile) * 4) - HeaderStart - 64;
				for (int i = 0; i < temp2; i++)
				{
					FinalFile[HeaderStart + i] = HangingFile[HeaderStart + 64 + i]; // We need the 64 header from it, this is stupid
					Layer2Start++;
				}
				#endregion

				// temp1 is the number of headers after the removed one. They now start at
				// HeaderStart and are given the negative data shift and the -64 header shift.
				int temp1 = ImageList.Items.Count - 1 - ImageList.SelectedIndex;
				UpdateImageHeaderInfo(temp1, HeaderStart, ByteDifference * -1, -64, FinalFile); //	Update All Headers starting to imgheader offset2 until the end of IMG HDRS
																								//Here Ending Base Header Creation, now move the textures
				#endregion
				#region Move Textures
				int NewLayerStart = ImagesDBT[ImageList.SelectedIndex].Offset_Image + ByteDifference;
				// Reading from the old file resumes ByteDifference bytes past the removed image's
				// Offset_Image, skipping its blocks, and continues until FinalFile is full.
				for (int i = 0; i < FinalFile.Length - Layer2Start; i++)
				{
					FinalFile[Layer2Start + i] = HangingFile[NewLayerStart + i]; // Copia todo lo q tengo en el antiguo L0_B7 con el offset +token q tiene la textura a borrar
				}
				#endregion

				File.WriteAllBytes(OpenedTempFile, FinalFile); // Guarda los datos antes de volver a cargar el menu

				// tamañoReal is negative here (minus 64 and the block sizes); map files outside
				// ChuchoMap mode also pass it to FixMAPIndexData.
				int tamañoReal = FinalFile.Length - HangingFile.Length;

				if (!ChuchoMap && tamañoReal != 0 && typeModel == "map")
					FixMAPIndexData(tamañoReal, 6);

				// SelectedTexture steps back before UpdateDBT reloads from the entry after the
				// removed one.
				SelectedTexture -= 1;
				UpdateDBT(ImageList.SelectedIndex + 1, -1);
			}
			catch (Exception)
			{
				MessageBox.Show("An Error has Occurred", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Removes the selected palette-only entry, meaning its 64-byte header and a palette block
		/// sized from its palette type. Unlike EliminarImagen it has no try, so read and copy
		/// errors reach the caller.
		/// </summary>
		public void EliminarPaletaExtra(object sender, EventArgs e)
		{
			byte[] HangingFile = File.ReadAllBytes(OpenedTempFile);

			int Offset = 0;
			if (typeModel == "map")
			{
				Offset = GetMapDBTOffset(HangingFile);
			}

			int ByteDifference = ImagesDBT[ImageList.SelectedIndex].PaletteType;
			// 8 maps to 192 (96 header + 16 colours * 4 + 32 trailer), and 16 or 0 map to 1152 (96
			// + 256 * 4 + 32); any other value is used unchanged as a byte count.
			switch (ByteDifference)
			{
				case 8:
					ByteDifference = 192;
					break;
				case 16:
					ByteDifference = 1152;
					break;
				case 0:
					ByteDifference = 1152;
					break;
			}

			byte[] FinalFile = new byte[HangingFile.Length - ByteDifference - 64];

			int ImageSelectedIndex = ImageList.SelectedIndex;
			int Offset2 = Offset + 32 + ImageSelectedIndex * 64;

			UpdateDBTHeader(HangingFile, FinalFile, Offset, Offset2, ImageSelectedIndex, -1);
			#region Copy Headers
			// TempStart2 + 32 is the selected header, so the +36 and +32 reads below are its words
			// 1 and 0, the palette and texture positions in 4-byte units.
			int TempStart2 = Offset + ImageSelectedIndex * 64;
			int Layer2Start = TempStart2 + 32;
			// The offsets here include the map DBT offset. When the word at +36 gives a negative
			// span, the word at +32 is used instead.
			int temp2 = C.GetIntFrom4Bytes(TempStart2 + 36, HangingFile) * 4 - TempStart2 - 32 - 64;

			if (temp2 < 0)
			{
				temp2 = C.GetIntFrom4Bytes(TempStart2 + 32, HangingFile) * 4 - TempStart2 - 32 - 64;
			}

			// Everything from the end of the removed header up to that position moves 64 bytes
			// earlier; Layer2Start ends where copying from the old file resumes.
			for (int i = 0; i < temp2; i++)
			{
				FinalFile[TempStart2 + 32 + i] = HangingFile[TempStart2 + 32 + 64 + i]; // We need the 64 header from it, this is stupid
				Layer2Start++;
			}

			int temp1 = ImageList.Items.Count - 1 - ImageList.SelectedIndex;
			UpdateImageHeaderInfo(temp1, TempStart2 + 32, ByteDifference * -1, -64, FinalFile);
			#endregion
			#region Move Textures
			// Reading resumes right after the removed palette block, at Offset_Palette plus its
			// size.
			int NewLayerStart = ImagesDBT[ImageList.SelectedIndex].Offset_Palette + ByteDifference;
			for (int i = 0; i < FinalFile.Length - Layer2Start; i++)
			{
				FinalFile[Layer2Start + i] = HangingFile[NewLayerStart + i]; // Copia todo lo q tengo en el antiguo L0_B7 con el offset +token q tiene la textura a borrar
			}
			#endregion
			File.WriteAllBytes(OpenedTempFile, FinalFile); // Guarda los datos antes de volver a cargar el menu

			SelectedTexture -= 1;
			UpdateDBT(ImageList.SelectedIndex + 1, -1);
		}

		/// <summary>
		/// Zeroes the selected image's texture and palette in place, skipping each block's 96-byte
		/// header, then reloads with OpenDBT; the file size does not change. The texture write
		/// covers half of Bytexture's length, and palette entries become all-zero bytes, alpha
		/// included.
		/// </summary>
		public void MakeTransparentBtn(object sender, EventArgs e)
		{
			byte[] Base = new byte[ImagesDBT[ImageList.SelectedIndex].Bytexture.Length / 2]; // Gets the Textures Bytes and Makes them zeros
			F.UpdateBytesInFile(OpenedTempFile, Base, ImagesDBT[ImageList.SelectedIndex].Offset_Image + 96);

			byte[] BasePal = new byte[ImagesDBT[ImageList.SelectedIndex].BytePal.Length];
			F.UpdateBytesInFile(OpenedTempFile, BasePal, ImagesDBT[ImageList.SelectedIndex].Offset_Palette + 96);

			OpenDBT(typeModel);
		}

		/// <summary>
		/// An empty path from F.OpenFile means no file was chosen. The extension test is
		/// case-sensitive, so .PNG or .BMP match neither branch and nothing is imported.
		/// </summary>
		public void ImportarNuevaImagen(object sender, EventArgs e)
		{
			string Filter = "All Supported|*.png;*.bmp|PNG Indexed Image (*.png)|*.png" + "|BMP Indexed Image (*.bmp)|*.bmp";
			string Title = "Select the new Image"; // A Title Box

            string Path1 = F.OpenFile(Filter, Title, "");
			if (Path1 == "")
			{
				return;
			}

            if (Path.GetExtension(Path1) == ".png")
            {
                // Convert PNG to BMP
                ConvertirPNGtoBMP(Path1, true);
            }
            else if (Path.GetExtension(Path1) == ".bmp")
            {
                AddNewBMPImage(Path1);
            }
        }

		/// <summary>
		/// Expects a BMP with a full 256-entry palette. The palette starts at 54 (14-byte file
		/// header plus 40-byte info header) and the pixel data at 1078 = 54 + 256 * 4.
		/// </summary>
		public void AddNewBMPImage(string rutaBMP)
		{
			byte[] NewBMP = File.ReadAllBytes(rutaBMP);
			Alpha = new byte[256];

			for (int Index = 0; Index < Alpha.Length; Index++)
			{
				// The fourth byte of each BGRX palette entry (54 + 3) is taken as that colour's
				// alpha; the Alpha field keeps it for UpdateImagePalette in GenerarNuevaImagen.
				Alpha[Index] = NewBMP[57 + Index * 4]; // *4 is the Pattern
			}

			byte[] Pixels = new byte[NewBMP.Length - 1078];
			byte[] fileTex2 = new byte[Pixels.Length / 2];
			Array.Copy(NewBMP, 1078, Pixels, 0, NewBMP.Length - 1078); // Extrae

			// 0x12 and 0x16 are the BITMAPINFOHEADER width and height.
			int Width = C.GetIntFrom4Bytes(0x12, NewBMP);
			int Height = C.GetIntFrom4Bytes(0x16, NewBMP);
			// Offset 50 is biClrImportant. At 16 or fewer, the pixels go through ReorderBMP into a
			// half-size buffer and get a 16-colour palette (pal256 false); larger values go
			// through TransformToPS2Order with a 256-colour palette. A null result aborts the
			// import.
			if (C.GetIntFrom4Bytes(50, NewBMP) <= 16) //8 o 16 (descarta 24 o 32)
			{
				fileTex2 = ReorderBMP(Pixels, fileTex2, Width, Height);
				if (fileTex2 == null)
				{
					return;
				}
				GenerarNuevaImagen(Width, Height, fileTex2, false, NewBMP);
			}
			else // BitmapToIndexTexture
			{
				fileTex2 = TransformToPS2Order(Pixels, Width, Height);
				if (fileTex2 == null)
				{
					return;
				}
				GenerarNuevaImagen(Width, Height, fileTex2, true, NewBMP);
			}
		}

		/// <summary>
		/// Inserts a 16-colour palette-only entry after the selected one: a new 64-byte header in
		/// the next header slot and a 192-byte palette block right after the selected entry's
		/// palette, so the file grows by 256 bytes.
		/// </summary>
		public void AddNewPalette(object sender, EventArgs e)
		{
			string Filter = "BMP Indexed Image (*.bmp)|*.bmp"; // A filetype Selector box
			string Title = "Select the new Image"; // A Title Box
			string Path = F.OpenFile(Filter, Title, "");
			if (Path == "")
			{
				return;
			}

			byte[] ImageBytes = File.ReadAllBytes(Path);
			byte[] HangingFile = File.ReadAllBytes(OpenedTempFile);

			int offsetdata = 0;
			if (typeModel == "map")
			{
				offsetdata = GetMapDBTOffset(HangingFile);
			}

			int ByteDifference = 192;
			int OriginalByteDifference = ByteDifference;

			int PaletteSize = ImagesDBT[ImageList.SelectedIndex].PaletteType;
			switch (PaletteSize)
			{
				case 8:
					PaletteSize = 192;
					break;
				case 16:
					PaletteSize = 1152;
					break;
				case 0:
					PaletteSize = 1152;
					break;
			}

			// Position of the new palette block in 4-byte units, with 64 added for the header
			// inserted ahead of it; example: Offset_Palette 8192 and a 192-byte palette give (8192
			// + 192 + 64) / 4 = 2112.
			int newTokenPosition = (ImagesDBT[ImageList.SelectedIndex].Offset_Palette + PaletteSize + 64) / 4;
			byte[] FinalFile = new byte[HangingFile.Length + OriginalByteDifference + 64];

			int QPointer = ImageList.SelectedIndex + 1;
			int Offset2 = offsetdata + 32 + QPointer * 64; // This is offset for the Referenced Image

			// Copies up to the new header slot, raises the count byte by one and moves the two
			// pointers of each earlier header (QPointer of them, the selected one included) on by
			// 16 units.
			UpdateDBTHeader(HangingFile, FinalFile, offsetdata, Offset2, QPointer, 1);
			int TempVar1 = Offset2 - 32; // Obtain how much bytes we need to move for it to fold

			Array.Copy(PlantillaA, 0, FinalFile, TempVar1 + 32, PlantillaA.Length);

			// Header words are stored as the bytes of C.HexToByte(C.IntToHex8(value)) in reverse
			// order: word 0 (texture position) 0, word 1 (palette position) newTokenPosition, word
			// 2 (texture size) 0 and word 3 (palette size) 192, the layout GenerarNuevaImagen
			// uses.
			bloque = C.HexToByte(C.IntToHex8(0)); // Calce, C is Convert
			FinalFile[TempVar1 + 32] = bloque[3];
			FinalFile[TempVar1 + 33] = bloque[2];
			FinalFile[TempVar1 + 34] = bloque[1];
			FinalFile[TempVar1 + 35] = bloque[0];
			bloque = C.HexToByte(C.IntToHex8(newTokenPosition));
			FinalFile[TempVar1 + 36] = bloque[3];
			FinalFile[TempVar1 + 37] = bloque[2];
			FinalFile[TempVar1 + 38] = bloque[1];
			FinalFile[TempVar1 + 39] = bloque[0];
			bloque = C.HexToByte(C.IntToHex8(0));
			FinalFile[TempVar1 + 40] = bloque[3];
			FinalFile[TempVar1 + 41] = bloque[2];
			FinalFile[TempVar1 + 42] = bloque[1];
			FinalFile[TempVar1 + 43] = bloque[0];
			bloque = C.HexToByte(C.IntToHex8(ByteDifference));
			FinalFile[TempVar1 + 44] = bloque[3];
			FinalFile[TempVar1 + 45] = bloque[2];
			FinalFile[TempVar1 + 46] = bloque[1];
			FinalFile[TempVar1 + 47] = bloque[0];
			// Header bytes +16 to +18 copy bytes 1 to 3 of word 2, all zero here, and the fields
			// at +24, +32, +36 and +48 to +52 are cleared.
			FinalFile[TempVar1 + 48] = FinalFile[TempVar1 + 41];
			FinalFile[TempVar1 + 49] = FinalFile[TempVar1 + 42];
			FinalFile[TempVar1 + 50] = FinalFile[TempVar1 + 43];
			FinalFile[TempVar1 + 56] = 0x0;

			bloque = C.HexToByte(C.IntToHex8(0));
			FinalFile[TempVar1 + 64] = bloque[3];
			FinalFile[TempVar1 + 65] = bloque[2];
			FinalFile[TempVar1 + 66] = bloque[1];
			FinalFile[TempVar1 + 67] = bloque[0];
			FinalFile[TempVar1 + 68] = 0x0;
			FinalFile[TempVar1 + 80] = 0x0;
			FinalFile[TempVar1 + 81] = 0x0;
			FinalFile[TempVar1 + 82] = 0x0;
			FinalFile[TempVar1 + 83] = 0x0;
			FinalFile[TempVar1 + 84] = 0x0;

			#region First Part
			//Crear algo primero de la baseDBT chunkheader hasta el imagechunk header
			int DXStart = TempVar1 + 32 + 64;
			// IntStart spans from the new header slot to the end of the selected palette, which
			// covers the later headers and all blocks up to that point; they are copied 64 bytes
			// later.
			int IntStart = ImagesDBT[ImageList.SelectedIndex].Offset_Palette + PaletteSize - TempVar1 - 32;
			for (int QWE = 0; QWE < IntStart; QWE++)
			{
				FinalFile[TempVar1 + 32 + 64 + QWE] = HangingFile[TempVar1 + 32 + QWE]; // We need the 64 header from it, this is stupid
				DXStart++;
			}
			#endregion

			int temp1 = ImageList.Items.Count - 1 - ImageList.SelectedIndex;
			// The temp1 following headers get the 192-byte data shift and the 64-byte header
			// shift.
			UpdateImageHeaderInfo(temp1, TempVar1 + 32 + 64, OriginalByteDifference, 0x40, FinalFile);

			#region Move Headers and Palette
			Array.Copy(PlantillaQRS, 0, FinalFile, DXStart, 96);
			DXStart += 96;
			long ColorByte = 0;

			// These offsets count back from the end of the 96-byte block header: -84 is +12, -48
			// is +48, -44 is +52 and -16 is +80. 11 is 64 / 16 + 7, and 4 with 128 (0x80) is
			// 0x8000 + 64 / 16, the formulas GenerarNuevaImagen applies to block sizes.
			FinalFile[DXStart - 84] = 11;
			FinalFile[DXStart - 83] = 0;

			FinalFile[DXStart - 48] = 8;
			FinalFile[DXStart - 47] = 0;

			FinalFile[DXStart - 46] = 0;
			FinalFile[DXStart - 45] = 0;

			FinalFile[DXStart - 44] = 2; // aka width/16*2
			FinalFile[DXStart - 43] = 0;

			FinalFile[DXStart - 42] = 0;
			FinalFile[DXStart - 41] = 0;

			FinalFile[DXStart - 16] = 4;
			FinalFile[DXStart - 15] = 128;

			// 16 colours are read from the BMP palette at 54, reordered from BGR to RGB and given
			// a fixed alpha of 128.
			for (int i = 0; i < 16; i++)
			{
				FinalFile[DXStart + 0] = ImageBytes[54 + ColorByte + 2]; // R
				FinalFile[DXStart + 1] = ImageBytes[54 + ColorByte + 1]; // G
				FinalFile[DXStart + 2] = ImageBytes[54 + ColorByte + 0]; // B
				FinalFile[DXStart + 3] = 128; // A
				ColorByte += 4;
				DXStart += 4;
			}

			for (int i = 0; i < 32; i++)
			{
				FinalFile[DXStart + i] = PlantillaQRS[96 + i];
			}

			DXStart += 32;

			// The rest of the old file, from the end of the selected palette, fills FinalFile; 96
			// + 64 + 32 bytes were inserted, equal to ByteDifference.
			var PaletteEnd = ImagesDBT[ImageList.SelectedIndex].Offset_Palette + PaletteSize;

			for (int i = 0; i < (FinalFile.Length - DXStart); i++)
			{
				FinalFile[DXStart + i] = HangingFile[PaletteEnd + i]; // Do all the stuff down here
			}
			File.WriteAllBytes(OpenedTempFile, FinalFile); // Guarda los datos antes de volver a cargar el menu
			#endregion

			UpdateDBT(ImageList.SelectedIndex + 1, 1);
			VerImagen(null, null);
		}

		/// <summary>
		/// Inserts a 256-entry shading ramp after the selected entry in the same way AddNewPalette
		/// inserts a palette: a 64-byte header plus a 1152-byte block (96 + 1024 + 32). Colours
		/// come from the palette of the BMP at ShadePath, rearranged in 8-entry runs.
		/// </summary>
		private void AddShading(string ShadePath)
		{
			byte[] ColorMap = System.IO.File.ReadAllBytes(ShadePath);
			byte[] HangingFile = File.ReadAllBytes(OpenedTempFile);

			int offsetdata = 0;
			if (typeModel == "map")
			{
				offsetdata = GetMapDBTOffset(HangingFile);
			}

			int FullByteDifference = 1024 + 128;
			int PaletteDifference = 1024;
			int PaletteSize = ImagesDBT[ImageList.SelectedIndex].PaletteType;

			switch (PaletteSize)
			{
				case 8:
					PaletteSize = 192;
					break;
				case 16:
					PaletteSize = 1152;
					break;
				case 0:
					PaletteSize = 1152;
					break;
			}

			// Position of the inserted block in 4-byte units, including the 64-byte header
			// inserted before it.
			int newTokenPosition = (ImagesDBT[ImageList.SelectedIndex].Offset_Palette + PaletteSize + 64) / 4;
			int BaseTokenPosition = 0;

			byte[] FinalFile = new byte[HangingFile.Length + FullByteDifference + 64];

			int QPointer = ImageList.SelectedIndex + 1;
			int Offset2 = offsetdata + 32 + QPointer * 64; // This is offset for the Referenced Image

			UpdateDBTHeader(HangingFile, FinalFile, offsetdata, Offset2, QPointer, 1);
			int TempVar1 = Offset2 - 32; // Obtain how much bytes we need to move for it to fold

			Array.Copy(PlantillaA, 0, FinalFile, TempVar1 + 32, PlantillaA.Length);

			// Unlike AddNewPalette, the new block is registered in word 0 with size 1152 in word
			// 2, while words 1 and 3 are 0.
			bloque = C.IntToByteArray(newTokenPosition); // Calce, C is Convert
			Array.Copy(bloque, 0, FinalFile, TempVar1 + 32, 4);

			bloque = C.IntToByteArray(BaseTokenPosition);
			Array.Copy(bloque, 0, FinalFile, TempVar1 + 36, 4);

			bloque = C.IntToByteArray(PaletteDifference + 128);
			Array.Copy(bloque, 0, FinalFile, TempVar1 + 40, 4);

			bloque = C.IntToByteArray(0);
			Array.Copy(bloque, 0, FinalFile, TempVar1 + 44, 4);

			FinalFile[TempVar1 + 48] = FinalFile[TempVar1 + 41];
			FinalFile[TempVar1 + 49] = FinalFile[TempVar1 + 42];
			FinalFile[TempVar1 + 50] = FinalFile[TempVar1 + 43];

			// Get Original Texture's Position from 64 index, add 64 Bytes, Check a File Structure for more details
			int lastoffsetpal = C.GetIntFrom4Bytes(ImageList.SelectedIndex * 64 + 48, HangingFile) + C.GetIntFrom4Bytes(ImageList.SelectedIndex * 64 + 64, HangingFile);
			// idx*64 + 48 and idx*64 + 64 are words +16 and +32 of the selected header when the
			// DBT starts at 0. Their sum is kept only for palette type 0; otherwise the new
			// header's field at +32 is 0.
			if (ImagesDBT[ImageList.SelectedIndex].PaletteType != 0)
			{
				lastoffsetpal = 0;
			}

			bloque = C.IntToByteArray(lastoffsetpal);
			Array.Copy(bloque, 0, FinalFile, TempVar1 + 64, 4);

			FinalFile[TempVar1 + 52] = 0x0;
			FinalFile[TempVar1 + 68] = 0x0;

			FinalFile[TempVar1 + 80] = 0x0;
			FinalFile[TempVar1 + 81] = 0x0;
			FinalFile[TempVar1 + 82] = 0x0;
			// Header bytes +48 to +52 become 0, 0, 0, 0x10, 0x01.
			FinalFile[TempVar1 + 83] = 0x10;
			FinalFile[TempVar1 + 84] = 0x1;
			int DXStart = TempVar1 + 32 + 64;
			int IntStart = ImagesDBT[ImageList.SelectedIndex].Offset_Palette + PaletteSize - TempVar1 - 32;
			Array.Copy(HangingFile, TempVar1 + 32, FinalFile, TempVar1 + 32 + 64, IntStart);
			DXStart += IntStart;

			int temp1 = ImageList.Items.Count - 1 - ImageList.SelectedIndex;
			UpdateImageHeaderInfo(temp1, TempVar1 + 32 + 64, FullByteDifference, 0x40, FinalFile);

			#region Controller♥
			Array.Copy(PlantillaQRS, 0, FinalFile, DXStart, 96);
			DXStart += 96;

			// For 1024 colour bytes, FarValue is 1024 / 16 + 7 = 71 and SuperFar is 0x8000 + 64,
			// the values GenerarNuevaImagen writes for a 256-colour palette; the words at -48 and
			// -44 both become 16.
			int FarValue = (PaletteDifference / 16) + 7;
			bloque = C.HexToByte(C.IntToHex8(FarValue));
			FinalFile[DXStart - 84] = bloque[3];
			FinalFile[DXStart - 83] = bloque[2];

			bloque = C.IntToByteArray(16);
			Array.Copy(bloque, 0, FinalFile, DXStart - 48, 4);
			bloque = C.IntToByteArray(16);
			Array.Copy(bloque, 0, FinalFile, DXStart - 44, 4);

			int SuperFar = 0x8000 + (PaletteDifference / 16);
			bloque = C.HexToByte(C.IntToHex8(SuperFar));
			FinalFile[DXStart - 16] = bloque[3];
			FinalFile[DXStart - 15] = bloque[2];

			long ColorByte = 0;
			// The first 8 entries copy source entries 0 to 7 unchanged.
			for (int i = 0; i < 8; i++)
			{
				FinalFile[DXStart + 0] = ColorMap[54 + ColorByte + 2]; // R
				FinalFile[DXStart + 1] = ColorMap[54 + ColorByte + 1]; // G
				FinalFile[DXStart + 2] = ColorMap[54 + ColorByte + 0]; // B
				FinalFile[DXStart + 3] = 128; // A
				ColorByte += 4;
				DXStart += 4;
			}

			// The 256 entries are rearranged from the ramp file in 8-colour runs: each row of 32
			// takes two runs of 8 and then 16 further colours, with RampByte stepping back and forth
			// to swap the middle runs.
			long RampByte = 64;
			// Trace: the first pass writes output entries 8-15 from source 16-23, 16-23 from 8-15
			// and 24-39 from 24-39. RampByte gains a net 128 bytes (32 entries) per pass, so after
			// seven passes it is 960 (entry 240).
			for (int i = 0; i < 7; ++i)
			{
				for (int j = 0; j < 8; ++j)
				{
					FinalFile[DXStart + 0] = ColorMap[54 + RampByte + 2]; // R
					FinalFile[DXStart + 1] = ColorMap[54 + RampByte + 1]; // G
					FinalFile[DXStart + 2] = ColorMap[54 + RampByte + 0]; // B
					FinalFile[DXStart + 3] = 128; // A
					// ColorByte counts every entry written, in bytes, whichever source entry was
					// read.
					ColorByte += 4;
					DXStart += 4;
					RampByte += 4;
				}
				RampByte -= 64;
				for (int j = 0; j < 8; ++j)
				{
					FinalFile[DXStart + 0] = ColorMap[54 + RampByte + 2]; // R
					FinalFile[DXStart + 1] = ColorMap[54 + RampByte + 1]; // G
					FinalFile[DXStart + 2] = ColorMap[54 + RampByte + 0]; // B
					FinalFile[DXStart + 3] = 128; // A
					ColorByte += 4;
					DXStart += 4;
					RampByte += 4;
				}
				RampByte += 32;
				for (int j = 0; j < 16; ++j)
				{
					FinalFile[DXStart + 0] = ColorMap[54 + RampByte + 2]; // R
					FinalFile[DXStart + 1] = ColorMap[54 + RampByte + 1]; // G
					FinalFile[DXStart + 2] = ColorMap[54 + RampByte + 0]; // B
					FinalFile[DXStart + 3] = 128; // A
					ColorByte += 4;
					DXStart += 4;
					RampByte += 4;
				}
				RampByte += 32;
			}

			// Output 232-239 takes source 240-247; after the step back by 64, output 240-247 takes
			// source 232-239.
			for (int i = 0; i < 8; i++)
			{
				FinalFile[DXStart + 0] = ColorMap[54 + RampByte + 2]; // R
				FinalFile[DXStart + 1] = ColorMap[54 + RampByte + 1]; // G
				FinalFile[DXStart + 2] = ColorMap[54 + RampByte + 0]; // B
				FinalFile[DXStart + 3] = 128; // A
				ColorByte += 4;
				DXStart += 4;
				RampByte += 4;
			}

			RampByte -= 64;
			for (int i = 0; i < 8; i++)
			{
				FinalFile[DXStart + 0] = ColorMap[54 + RampByte + 2]; // R
				FinalFile[DXStart + 1] = ColorMap[54 + RampByte + 1]; // G
				FinalFile[DXStart + 2] = ColorMap[54 + RampByte + 0]; // B
				FinalFile[DXStart + 3] = 128; // A
				ColorByte += 4;
				DXStart += 4;
				RampByte += 4;
			}

			// ColorByte is now 248 * 4 = 992, so the last 8 entries are source 248-255 unchanged.
			// In total 8 + 224 + 8 + 8 + 8 = 256 entries, or 1024 bytes.
			for (int i = 0; i < 8; i++)
			{
				FinalFile[DXStart + 0] = ColorMap[54 + ColorByte + 2]; // R
				FinalFile[DXStart + 1] = ColorMap[54 + ColorByte + 1]; // G
				FinalFile[DXStart + 2] = ColorMap[54 + ColorByte + 0]; // B
				FinalFile[DXStart + 3] = 128; // A
				ColorByte += 4;
				DXStart += 4;
			}

			Array.Copy(PlantillaQRS, 96, FinalFile, DXStart, 32);
			DXStart += 32;

			var PaletteEnd = ImagesDBT[ImageList.SelectedIndex].Offset_Palette + PaletteSize;
			// The rest of the old file, from the end of the selected palette, fills FinalFile; 64
			// + 96 + 1024 + 32 bytes were inserted.
			Array.Copy(HangingFile, PaletteEnd, FinalFile, DXStart, FinalFile.Length - DXStart);
			#endregion

			File.WriteAllBytes(OpenedTempFile, FinalFile); // Guarda los datos antes de volver a cargar el menu

			UpdateDBT(ImageList.SelectedIndex + 1, 1);
			VerImagen(null, null);
		}

		/// <summary>
		/// Inserts a new image after the selected one, or as the first image when nothing is
		/// selected. It adds a 64-byte header, a texture block (96 + fileTex2.Length + 32) and a
		/// palette block of 192 or 1152 bytes. NewBMP supplies the colours through
		/// UpdateImagePalette, together with the Alpha field set by AddNewBMPImage.
		/// </summary>
		public void GenerarNuevaImagen(int Ancho, int Alto, byte[] fileTex2, bool pal256, byte[] NewBMP)
		{
			// This local hides the class field bloque inside this method.
			byte[] bloque = null;

			byte[] HangingFile = File.ReadAllBytes(OpenedTempFile);
			bool EmptyMdl = (ImageList.SelectedIndex == -1); // Check if we edited a file with no textures before

			int offsetdata = 0;
			if (typeModel == "map")
			{
				offsetdata = GetMapDBTOffset(HangingFile);
			}

			int BaseChunkSize = 32;

			int TempImage64Size = 0;
			if (EmptyMdl == false)
			{
				TempImage64Size = 64;
			}

			// NewPalSize holds fileTex2.Length, the texture data size; ByteDifference adds the 128
			// header and trailer bytes and the palette block.
			int NewPalSize = fileTex2.Length;
			int PSize = 192;
			if (pal256)
			{
				PSize = 1152;
			}

			int ByteDifference = NewPalSize + 128 + PSize;

			int PaletteSize = 0;
			// Defaults for a model with no selection put the data after the 32-byte DBT base, the
			// existing headers and the new one. Example: no images and 8192 texture bytes give (32
			// + 0 + 64) / 4 = 24 and (96 + 8192 + 128) / 4 = 2104.
			int newTokenPosition = (BaseChunkSize + (ImageList.Items.Count * 64) + 64) / 4;
			int newPointer = ((newTokenPosition * 4) + NewPalSize + 128) / 4;

			int NewBaseToken = 0;
			int QPointer = ImageList.SelectedIndex + 1;
			int Temp64xValue = QPointer * 64;

			int NextTextureBase = 0;
			// TempSpot is the selected image's header, one slot before the new header at Offset2;
			// with no selection TempImage64Size is 0 and both point at the first slot.
			int TempSpot = (offsetdata + BaseChunkSize + Temp64xValue) - TempImage64Size;
			int Offset2 = offsetdata + BaseChunkSize + Temp64xValue; // This is offset for the Referenced Image

			byte[] FinalFile = new byte[HangingFile.Length + ByteDifference + 64];
			if (EmptyMdl == false)
			{
				PaletteSize = ImagesDBT[ImageList.SelectedIndex].PaletteType;
				switch (PaletteSize)
				{
					case 8:
						PaletteSize = 192;
						break;
					case 16:
						PaletteSize = 1152;
						break;
					case 0:
						PaletteSize = 1152;
						break;
				}

				// With a selection, the new texture block goes right after the selected palette,
				// and its position counts the new 64-byte header; the palette block follows the
				// texture block of 128 + NewPalSize bytes.
				NewBaseToken = ImagesDBT[ImageList.SelectedIndex].Offset_Palette + PaletteSize; // PalOffset;
				int BasePointer = ImagesDBT[ImageList.SelectedIndex].Offset_Palette + PaletteSize + 64;
				newTokenPosition = BasePointer / 4;
				newPointer = ((newTokenPosition * 4) + NewPalSize + 128) / 4;
			}

			// Imagereplacerstuff
			UpdateDBTHeader(HangingFile, FinalFile, offsetdata, Offset2, QPointer, 1);

			// UpdateDBTHeader has already copied the file up to Offset2, so the TempSpot reads
			// from FinalFile below see the selected header's original bytes; PlantillaA then seeds
			// the new header.
			Array.Copy(PlantillaA, 0, FinalFile, Offset2, PlantillaA.Length);

			// Header words: +0 texture position and +4 palette position (both in 4-byte units), +8
			// texture block size, +12 palette block size, +16 texture bytes / 256.
			bloque = C.IntToByteArray(newTokenPosition); // Calce, C is Convert
			Array.Copy(bloque, 0, FinalFile, Offset2 + 0, 4);
			bloque = C.IntToByteArray(newPointer);
			Array.Copy(bloque, 0, FinalFile, Offset2 + 4, 4);
			bloque = C.IntToByteArray(NewPalSize + 128);
			Array.Copy(bloque, 0, FinalFile, Offset2 + 8, 4);
			bloque = C.IntToByteArray(PSize);
			Array.Copy(bloque, 0, FinalFile, Offset2 + 12, 4);
			bloque = C.IntToByteArray((NewPalSize / 256));
			Array.Copy(bloque, 0, FinalFile, Offset2 + 16, 4);
			if (EmptyMdl == false)
			{
				// Field +32 becomes the sum of the selected header's words +16 and +32, and byte
				// +36 the sum of its bytes +20 and +36, cut to 8 bits; a first image gets 0 for
				// both.
				NextTextureBase = C.GetIntFrom4Bytes(TempSpot + 16, HangingFile) + C.GetIntFrom4Bytes(TempSpot + 32, HangingFile);
			}
			bloque = C.IntToByteArray(NextTextureBase);
			Array.Copy(bloque, 0, FinalFile, Offset2 + 32, 4);

			if (EmptyMdl == false)
			{
				FinalFile[Offset2 + 36] = (byte)(FinalFile[TempSpot + 20] + FinalFile[TempSpot + 36]);
			}
			else
			{
				FinalFile[Offset2 + 36] = 0x0;
			}

			// GetTextureHeaderParams returns seven bytes, which are spread over header bytes +20,
			// +24 and +48 to +52.
			byte[] paramss = GetTextureHeaderParams(PSize, Ancho, Alto);
			FinalFile[Offset2 + 20] = paramss[0];
			FinalFile[Offset2 + 24] = paramss[5];
			FinalFile[Offset2 + 48] = paramss[1];
			FinalFile[Offset2 + 49] = paramss[2];
			FinalFile[Offset2 + 50] = paramss[3];
			FinalFile[Offset2 + 51] = paramss[4];
			FinalFile[Offset2 + 52] = paramss[6];

			#region First Part
			int DXStart2 = Offset2 + 64;
			// With no selection NewBaseToken is 0, so IntStart is negative and nothing is copied;
			// otherwise the following headers and blocks up to the end of the selected palette
			// move 64 bytes later.
			int IntStart = NewBaseToken - Offset2;
			for (int QWE = 0; QWE < IntStart; QWE++)
			{
				FinalFile[DXStart2++] = HangingFile[QWE + Offset2]; // We need the 64 header from it, this is stupid
			}
			#endregion

			int temp1 = ImageList.Items.Count - 1 - ImageList.SelectedIndex;
			UpdateImageHeaderInfo(temp1, Offset2 + 64, ByteDifference, 64, FinalFile);

			int DXStart = DXStart2;
			Array.Copy(PlantillaQRS, 0, FinalFile, DXStart, 96);
			DXStart += 96;

			// Example: 8192 texture bytes give FarValue 8192 / 16 + 7 = 519 and SuperFar 0x8000 +
			// 512; only two of the four converted bytes of each are stored.
			int FarValue = (NewPalSize / 16) + 7;
			bloque = C.HexToByte(C.IntToHex8(FarValue)); // Seven is for the MainHeader
			FinalFile[DXStart - 84] = bloque[3];
			FinalFile[DXStart - 83] = bloque[2];

			int Width2 = (Ancho / 2);
			bloque = C.HexToByte(C.IntToHex8(Width2));
			FinalFile[DXStart - 48] = bloque[3];
			FinalFile[DXStart - 47] = bloque[2];
			FinalFile[DXStart - 46] = bloque[1];
			FinalFile[DXStart - 45] = bloque[0];

			// The -44 word is height / 4 for a 16-colour image and height / 2 for 256 colours,
			// while -48 is always width / 2.
			int Height2 = 0;
			if (pal256 == false)
			{
				Height2 = (Alto / 4);
			}
			else if (pal256 == true)
			{
				Height2 = (Alto / 2);
			}

			bloque = C.HexToByte(C.IntToHex8(Height2));
			FinalFile[DXStart - 44] = bloque[3];
			FinalFile[DXStart - 43] = bloque[2];
			FinalFile[DXStart - 42] = bloque[1];
			FinalFile[DXStart - 41] = bloque[0];

			int SuperFar = 0x8000 + (NewPalSize / 16); //The Space from the Offset to the Texture, it's also the Position
			bloque = C.HexToByte(C.IntToHex8(SuperFar));
			FinalFile[DXStart - 16] = bloque[3];
			FinalFile[DXStart - 15] = bloque[2];

			Array.Copy(fileTex2, 0, FinalFile, DXStart, NewPalSize);
			DXStart += fileTex2.Length;

			Array.Copy(PlantillaQRS, 96, FinalFile, DXStart, 32);
			DXStart += 32;

			Array.Copy(PlantillaQRS, 0, FinalFile, DXStart, 96);
			DXStart += 96;

			// Palette block header: 11 and 4/128 come from 64 colour bytes (64 / 16 + 7, 0x8000 +
			// 64 / 16), and 71 and 64/128 come from 1024 (1024 / 16 + 7, 0x8000 + 64).
			if (pal256 == false)
			{
				FinalFile[DXStart - 84] = 11;
				FinalFile[DXStart - 83] = 0;

				FinalFile[DXStart - 48] = 8;
				FinalFile[DXStart - 47] = 0;

				FinalFile[DXStart - 46] = 0;
				FinalFile[DXStart - 45] = 0;

				FinalFile[DXStart - 44] = 2; // aka width/16*2
				FinalFile[DXStart - 43] = 0;

				FinalFile[DXStart - 42] = 0;
				FinalFile[DXStart - 41] = 0;

				FinalFile[DXStart - 16] = 4;
				FinalFile[DXStart - 15] = 128;
			}
			else if (pal256 == true)
			{
				FinalFile[DXStart - 84] = 71;
				FinalFile[DXStart - 83] = 0;

				FinalFile[DXStart - 48] = 16;
				FinalFile[DXStart - 47] = 0;

				FinalFile[DXStart - 46] = 0;
				FinalFile[DXStart - 45] = 0;

				FinalFile[DXStart - 44] = 16; // aka width/16*2
				FinalFile[DXStart - 43] = 0;

				FinalFile[DXStart - 42] = 0;
				FinalFile[DXStart - 41] = 0;

				FinalFile[DXStart - 16] = 64;
				FinalFile[DXStart - 15] = 128;
			}

			UpdateImagePalette(FinalFile, NewBMP, Alpha, DXStart, pal256);

			// DXStart steps over the palette written by UpdateImagePalette: 256 * 4 or 16 * 4
			// bytes.
			if (pal256 == true)
			{
				DXStart += 1024;
			}
			else
			{
				DXStart += 64;
			}

			Array.Copy(PlantillaQRS, 96, FinalFile, DXStart, 32);
			DXStart += 32;

			// Only an existing DBT has data after the insertion point to copy; a first image
			// leaves the tail as written.
			if (EmptyMdl == false)
			{
				var PaletteEnd = ImagesDBT[ImageList.SelectedIndex].Offset_Palette + PaletteSize;
				Array.Copy(HangingFile, PaletteEnd, FinalFile, DXStart, FinalFile.Length - DXStart);
			}

			File.WriteAllBytes(OpenedTempFile, FinalFile); // Guarda los datos antes de volver a cargar el menu

			// tamañoReal is the growth, ByteDifference + 64; map files outside ChuchoMap mode pass
			// it to FixMAPIndexData.
			int tamañoReal = FinalFile.Length - HangingFile.Length;
			if (typeModel == "map" && !ChuchoMap && tamañoReal != 0)
				FixMAPIndexData(tamañoReal, 6);

			UpdateDBT(ImageList.SelectedIndex + 1, 1);
		}

		/// <summary>
		/// Copies SourceFile up to ImgHdrOffset into NewFile and adds ImgDifference to the count
		/// byte at DBTOffset, where byte arithmetic makes 255 + 1 wrap to 0. It then moves words 0
		/// and 1 of the first PrevImgs headers by ImgDifference * 16 four-byte units, one 64-byte
		/// header per image added or removed.
		/// </summary>
		private void UpdateDBTHeader(byte[] SourceFile, byte[] NewFile, int DBTOffset, int ImgHdrOffset,int PrevImgs, int ImgDifference)
		{
			Array.Copy(SourceFile, NewFile, ImgHdrOffset);
			NewFile[DBTOffset] = (byte)(NewFile[DBTOffset] + ImgDifference);

			// Example: DBTOffset 0 stores 8, the position of the first header (byte 32) in 4-byte
			// units.
			Array.Copy(C.IntToByteArray(((DBTOffset + 32) / 4)), 0, NewFile, DBTOffset + 4, 4); /*  DBT2*/

			int ImgHdrPtr = DBTOffset + 32;
			// With ImgDifference 0, only the copy, the count byte and this word are written.
			if (ImgDifference == 0)
                return;
            for (int i = 0; i < PrevImgs; i++)
            {
                int t0 = C.GetIntFrom4Bytes(ImgHdrPtr, NewFile);
                // A zero pointer stays zero, so a palette-only header written by AddNewPalette
                // keeps its texture word at 0.
                if (t0 != 0)
                {
                    bloque = C.IntToByteArray(t0 + ImgDifference * 16);
                    Array.Copy(bloque, 0, NewFile, ImgHdrPtr, 4);
                }

                int t1 = C.GetIntFrom4Bytes(ImgHdrPtr + 4, NewFile);
                if (t1 != 0)
                {
                    bloque = C.IntToByteArray(t1 + ImgDifference * 16);
                    Array.Copy(bloque, 0, NewFile, ImgHdrPtr + 4, 4);
                }
                ImgHdrPtr += 64;
            }
    }
    }
}
