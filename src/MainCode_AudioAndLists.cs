using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Packing_Tool
{
	//##########################################
	//############################## MAIN PROGRAM
	public partial class MainCode : Form
	{

		#region /// Packing Tool Functions ///

		#region ===> Audio Functions
/// <summary>
/// This method allows us to convert all the present files to .wav and saving them
/// into the ADPCM Audio folder.
/// </summary>		
public void ConvertAll2Wav(Object sender, EventArgs e)
{
	Directory.CreateDirectory(Path.GetDirectoryName(OpenedFile) + "/ADPCM Audio");
	//Performing the operation
	for (int i = 0; i < (AudioSelector.Items.Count); i++)
	{
		// Changing SelectedIndex is what makes GetAudio pick this clip, and it also raises any
		// handler hooked to the selection change.
		AudioSelector.SelectedIndex = i;		//Selecting the audio to process
		// Every clip reuses the same temp file names, so each pass overwrites the previous clip
		// before it is copied out.
		GetAudio(Path.GetTempPath() + "bt3vag.vag");	//Extracting the Audio
		Encrypt.vag2wav();		//Converting the audio
		//Copying the .wav audio to the ADPCM Audio folder
		File.Copy((Path.GetTempPath() + "bt3vag.wav"), (Path.GetDirectoryName(OpenedFile) + "/ADPCM Audio/" + i.ToString("000") + ".wav"), true);
	}
	System.Windows.Forms.MessageBox.Show("All Sounds Extracted Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
}
/// <summary>
/// This function loads the selected sound into the Player, this audio is actually
/// in the temp folder and it won't be saved on the disc.
/// </summary>
public void LoadAudioPlayer(Object sender, EventArgs e)
{
	GetAudio(Path.GetTempPath() + "bt3vag.vag");	//Extracting the Audio
	Encrypt.vag2wav();		//Converting the audio
	// The player reads the temp .wav, so the next extraction replaces what it plays.
	splayer.SoundLocation = (Path.GetTempPath() + "bt3vag.wav");	//Loading the .wav file into the player.
	PlayAudio(null, null);	//Playing the Audio after conversion
}
/// <summary>
/// This function plays the Audio in the BT3Tool player, this allow us to
/// play, stop and restart the sound.
/// </summary>
public void PlayAudio(Object sender, EventArgs e)	{
	// SoundLocation stays empty until a clip has been loaded, so Play is skipped before the first
	// load.
	if (splayer.SoundLocation != "")
	{			//Playing the audio
		splayer.Play();		//Executing the audio
	}
}
/// <summary>
/// This operation allow us to extract the selected audio into the path typed by the user		
/// </summary>
public void ExtractAudio(object sender, EventArgs e)	{
	// GetAudio indexes VAGAudios by the selection, so nothing runs while the list has no
	// selection.
	if (AudioSelector.SelectedIndex != -1)		//This confirm if there is any audio selected in the list
	{
		SaveFileDialog SaveDir = new SaveFileDialog();		//Opening the dialog
		SaveDir.FileName = AudioSelector.SelectedIndex.ToString("000") + ".vag";		//Adding the name selected in the list
		SaveDir.Title = "Save the audio file selected";	//Adding a title to the dialog
		SaveDir.DefaultExt = ".vag";					//Adding the correct format
		SaveDir.AddExtension = true;					//Activating the option that guarantee the correct format in the file
		if (SaveDir.ShowDialog() == DialogResult.OK)	//Asking for the correct dialog result
		{
			GetAudio(SaveDir.FileName);		//Saving the file after all pieces are merged
			System.Windows.Forms.MessageBox.Show("File Extracted Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}
	}
}
/// <summary>
/// This function allow us to extract the audio we have selected
/// </summary>
public void GetAudio(string SavePath)
{
	//Creating necesary variables
	byte[] RetAudio = new byte[vagHeader.Length + VAGAudios[AudioSelector.SelectedIndex].ADPCM.Length];
	//Adding the header parts of the Vag
	byte[] orderbuffer;
	//Adding the Header
	for (int i = 0; i < vagHeader.Length; i++)
	{
		RetAudio[i] = vagHeader[i];
	}
	//Adding the Raw Data
	for (int i = 0; i < VAGAudios[AudioSelector.SelectedIndex].ADPCM.Length; i++)
	{
		// The 48 here assumes vagHeader is exactly 48 bytes; the raw ADPCM data always starts
		// right after the header.
		RetAudio[48 + i] = VAGAudios[AudioSelector.SelectedIndex].ADPCM[i];
	}
	//Adding the lenght of the Raw Audio
	orderbuffer = C.IntToByteArray((VAGAudios[AudioSelector.SelectedIndex].ADPCM.Length-16));
	// IntToByteArray's result is reversed before it is copied so that the length lands at offset
	// 12 in the opposite byte order.
	Array.Reverse(orderbuffer);
	Array.Copy(orderbuffer, 0, RetAudio, 12, orderbuffer.Length);
	//Adding the frequency of the Audio
	orderbuffer = C.IntToByteArray(VAGAudios[AudioSelector.SelectedIndex].Frequency);
	// The frequency is reversed the same way before it goes to offset 16, so a reader must reverse
	// it back, as ImportAudio does.
	Array.Reverse(orderbuffer);
	Array.Copy(orderbuffer, 0, RetAudio, 16, orderbuffer.Length);
	//Saving the file
	File.WriteAllBytes(SavePath, RetAudio);
}
/// <summary>
/// This function allow us to extract all audio present in the VH/VB files		
/// </summary>
public void ExtractAllAudios(object sender, EventArgs e)	{
	Directory.CreateDirectory(Path.GetDirectoryName(OpenedFile) + "/ADPCM Audio");
	for (int i = 0; i < (AudioSelector.Items.Count); i++)
	{
		//Creating the variables we are going to use
		string SavePath = Path.GetDirectoryName(OpenedFile) + "/ADPCM Audio/" + i.ToString("000") + ".vag";		//Setting the file name
		// The file gets one header plus this clip's raw data, so every clip is written with the
		// same header layout as GetAudio uses.
		byte[] RetAudio = new byte[vagHeader.Length + VAGAudios[i].ADPCM.Length];		//Setting the lenght of the file to save
		//Adding the header parts of the Vag
		byte[] orderbuffer;
		//Adding the Header
		for (int j = 0; j < vagHeader.Length; j++)
		{
			RetAudio[j] = vagHeader[j];
		}
		//Adding the Raw Data
		for (int j = 0; j < VAGAudios[i].ADPCM.Length; j++)
		{
			// Raw data starts at 48, the same fixed header size GetAudio uses.
			RetAudio[48 + j] = VAGAudios[i].ADPCM[j];
		}
		//Adding the lenght of the Raw Audio
		orderbuffer = C.IntToByteArray((VAGAudios[i].ADPCM.Length-16));
		Array.Reverse(orderbuffer);
		Array.Copy(orderbuffer, 0, RetAudio, 12, orderbuffer.Length);
		//Adding the frequency of the Audio
		orderbuffer = C.IntToByteArray(VAGAudios[i].Frequency);
		Array.Reverse(orderbuffer);
		Array.Copy(orderbuffer, 0, RetAudio, 16, orderbuffer.Length);
		//Saving the file
		File.WriteAllBytes(SavePath, RetAudio);
	}
	System.Windows.Forms.MessageBox.Show("All Sounds Extracted Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
}
/// <summary>
/// This function allow us to import a single audio and make all the proper changes to the 
/// VB/VH audios		
/// </summary>
public void ImportAudio(Object sender, EventArgs e)	{
	
	if (AudioSelector.SelectedIndex == -1)		//This confirm if there is any audio selected in the list
	{
		return;
	}
	//Creating the necessary variables
	string Filter = "Vag Audio File|*.vag";	//Setting the filter for any file type with the correct extension given in file filter menu
	string Title = "Select the Audio file to import";		//Title for file dialog window box
	string FileToImport = F.OpenFile(Filter, Title, "");

	// OpenFile returns an empty string when the user cancels, which ends the import.
	if (FileToImport != "")		//Confirm if there is a path 
	{
		byte[] file2Import = File.ReadAllBytes(FileToImport);
		// Offset 16 holds the frequency that GetAudio wrote in reversed byte order; reversing
		// again recovers the value.
		byte[] retValue = F.GetBytesFromFile(FileToImport, 16, 4);
		Array.Reverse(retValue, 0, retValue.Length);
		int ImportFrequency = C.GetIntFrom4Bytes(0, retValue);
		//Import Frequency
		if (ImportFrequency != VAGAudios[AudioSelector.SelectedIndex].Frequency)
		{
			VAGAudios[AudioSelector.SelectedIndex].Frequency = ImportFrequency;
			byte[] Conversion = C.StringIntToByte(ImportFrequency.ToString());
			byte[] temp = new byte[2];
			temp[0] = Conversion[0];
			temp[1] = Conversion[1];
			// Only the first two bytes of the converted frequency are written, at 0x50 past this
			// clip's header entry plus 4, so the index keeps a 16 bit frequency.
			F.UpdateBytesInFile(OpenedTempFile, temp, ((0x50 + VAGAudios[AudioSelector.SelectedIndex].Header_Offset) + 4));
		}
		//Getting the raw data from the vag
		byte[] RawAudio = new byte[(file2Import.Length - 48)];
		for (int i = 0; i < RawAudio.Length; i++)
		{
			RawAudio[i] = file2Import[48 + i];
		}
		//Setting the import part of the file
		byte[] TempFile = File.ReadAllBytes(OpenedTempRaw);
		//Adding the new bytes to the file
		if (RawAudio.Length != VAGAudios[AudioSelector.SelectedIndex].ADPCM.Length)
		{
			//First let's adjust the KB Table size
			int KB_Diference = 0;
			// A length of 1 marks "no resize chosen"; the check below relies on no real resized
			// file being exactly one byte long.
			byte[] newTempFile = new byte[1];
			string TypeOperation = "";
			if (RawAudio.Length > VAGAudios[AudioSelector.SelectedIndex].ADPCM.Length)
			{
				KB_Diference = RawAudio.Length - VAGAudios[AudioSelector.SelectedIndex].ADPCM.Length;
				newTempFile = new byte[TempFile.Length + KB_Diference];
				TypeOperation = "add";
			}
			else if (RawAudio.Length < VAGAudios[AudioSelector.SelectedIndex].ADPCM.Length)
			{
				KB_Diference = VAGAudios[AudioSelector.SelectedIndex].ADPCM.Length - RawAudio.Length;
				newTempFile = new byte[TempFile.Length - KB_Diference];
				TypeOperation = "substract";
			}
			//If the table has proper lenght then process
			if (newTempFile.Length != 1)
			{
				//Inserting the new audio
				int index = 0;
				// Bytes before this clip are copied unchanged, and index ends equal to
				// ADPCM_Offset.
				for (int i = 0; i < VAGAudios[AudioSelector.SelectedIndex].ADPCM_Offset; i++)
				{
					newTempFile[i] = TempFile[i];
					index++;
				}
				for (int i = 0; i < RawAudio.Length; i++)
				{
					newTempFile[index + i] = RawAudio[i];
				}
				//Setting the rest of the file back at it was
				int IndexPlus = VAGAudios[AudioSelector.SelectedIndex].ADPCM_Offset + VAGAudios[AudioSelector.SelectedIndex].ADPCM.Length;
				for (int i = 0; i < ((newTempFile.Length - RawAudio.Length) - index); i++)
				{
					newTempFile[index + RawAudio.Length + i] = TempFile[IndexPlus + i];
				}
				//Saving the file
				File.WriteAllBytes(OpenedTempRaw, newTempFile);
				//Fixing the header index
				FixHeaderIndex(TypeOperation, AudioSelector.SelectedIndex, KB_Diference);
				//Read new audio offsets
				ReadSCEIData();
			}
		}
		else
		{
			// A same-size clip is overwritten in place, so no offsets change and the header index
			// is left alone.
			for (int i = 0; i < RawAudio.Length; i++)
			{
				TempFile[VAGAudios[AudioSelector.SelectedIndex].ADPCM_Offset + i] = RawAudio[i];
			}
			//Saving the file
			File.WriteAllBytes(OpenedTempRaw, TempFile);
			//Read new audio offsets
			ReadSCEIData();
		}
		System.Windows.Forms.MessageBox.Show("Sound File Imported Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
	}
}
/// <summary>
/// This function allow us to import a folder full of audio files, which results handy
/// when changing the soundtrack of the game.		
/// </summary>
public void ImportAllAudios(Object sender, EventArgs e)	{
	//First we get the folder path and apply a foreach
	string FolderPath = F.OpenFolder("Select the folder with all the audio files");
	if (FolderPath != "")
	{
		var FilesEntries = Directory.EnumerateFiles(FolderPath, "*.vag");
		foreach (var file in FilesEntries)
		{
			//Creating the necessary variables
			byte[] file2Import = File.ReadAllBytes(file);
			// File names must be plain decimal clip numbers such as 007.vag; any other .vag name
			// makes Convert.ToInt32 throw.
			int Audio_Index = Convert.ToInt32(Path.GetFileNameWithoutExtension(file));
			//Import Frequency
			byte[] retValue = F.GetBytesFromFile(file, 16, 4);
			Array.Reverse(retValue, 0, retValue.Length);
			int ImportFrequency = C.GetIntFrom4Bytes(0, retValue);
			if (ImportFrequency != VAGAudios[Audio_Index].Frequency)
			{
				VAGAudios[Audio_Index].Frequency = ImportFrequency;
				byte[] Conversion = C.StringIntToByte(ImportFrequency.ToString());
				byte[] temp = new byte[2];
				temp[0] = Conversion[0];
				temp[1] = Conversion[1];
				F.UpdateBytesInFile(OpenedTempFile, temp, ((0x50 + VAGAudios[Audio_Index].Header_Offset) + 4));
			}
			//Getting the raw data from the vag
			byte[] RawAudio = new byte[(file2Import.Length - 48)];
			for (int i = 0; i < RawAudio.Length; i++)
			{
				RawAudio[i] = file2Import[48 + i];
			}
			//Setting the import part of the file
			byte[] TempFile = File.ReadAllBytes(OpenedTempRaw);
			//Adding the new bytes to the file
			if (RawAudio.Length != VAGAudios[Audio_Index].ADPCM.Length)
			{
				//First let's adjust the KB Table size
				int KB_Diference = 0;
				byte[] newTempFile = new byte[1];
				string TypeOperation = "";
				if (RawAudio.Length > VAGAudios[Audio_Index].ADPCM.Length)
				{
					KB_Diference = RawAudio.Length - VAGAudios[Audio_Index].ADPCM.Length;
					newTempFile = new byte[TempFile.Length + KB_Diference];
					TypeOperation = "add";
				}
				else if (RawAudio.Length < VAGAudios[Audio_Index].ADPCM.Length)
				{
					KB_Diference = VAGAudios[Audio_Index].ADPCM.Length - RawAudio.Length;
					newTempFile = new byte[TempFile.Length - KB_Diference];
					TypeOperation = "substract";
				}
				//If the table has proper lenght then process
				if (newTempFile.Length != 1)
				{
					//Inserting the new audio
					int index = 0;
					for (int i = 0; i < VAGAudios[Audio_Index].ADPCM_Offset; i++)
					{
						newTempFile[i] = TempFile[i];
						index++;
					}
					for (int i = 0; i < RawAudio.Length; i++)
					{
						newTempFile[index + i] = RawAudio[i];
					}
					//Setting the rest of the file back at it was
					int IndexPlus = VAGAudios[Audio_Index].ADPCM_Offset + VAGAudios[Audio_Index].ADPCM.Length;
					for (int i = 0; i < ((newTempFile.Length - RawAudio.Length) - index); i++)
					{
						newTempFile[index + RawAudio.Length + i] = TempFile[IndexPlus + i];
					}
					//Saving the file
					File.WriteAllBytes(OpenedTempRaw, newTempFile);
					//Fixing the header index
					FixHeaderIndex(TypeOperation, Audio_Index, KB_Diference);
					//Read new audio offsets
					ReadSCEIData();
				}
			}
			else
			{
				for (int i = 0; i < RawAudio.Length; i++)
				{
					TempFile[VAGAudios[Audio_Index].ADPCM_Offset + i] = RawAudio[i];
				}
				//Saving the file
				File.WriteAllBytes(OpenedTempRaw, TempFile);
				//Read new audio offsets
				ReadSCEIData();
			}
		}
		System.Windows.Forms.MessageBox.Show("Sound Files Imported Successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
	}
}
/// <summary>
/// This function fixes the header index		
/// </summary>
public void FixHeaderIndex(string operation, int SelectedAudio, int SizeDifference)
{
	int index = 0;
	byte[] IndexRawFile;
	switch (operation)
	{
		case "add":
			//Starting to change the ADPCM audios offset index
			for (int i = SelectedAudio + 1; i < AudioSelector.Items.Count; i++)
			{
				//Updating the offset index
				index = VAGAudios[i].ADPCM_Offset + SizeDifference;
				//Saving the file
				IndexRawFile = C.StringIntToByte(index.ToString()); 
				// Each clip's offset is written at 0x50 plus its Header_Offset, the same entry
				// area whose frequency ImportAudio patches at +4.
				F.UpdateIntInFile(0x50, VAGAudios[i].Header_Offset, OpenedTempFile, 0, IndexRawFile);
			}
			//Changing the header Lenght data
			index = ADPCMLenght + SizeDifference;
			//Saving the file
			IndexRawFile = C.StringIntToByte(index.ToString()); 
			// ADPCMLenght is the value held before this import, so it must match the file for the
			// new total to be right.
			F.UpdateIntInFile(0x20, 0, OpenedTempFile, 0, IndexRawFile);			
		break;
		case "substract": 
			//Starting to change the ADPCM audios offset index
			for (int i = SelectedAudio + 1; i < AudioSelector.Items.Count; i++)
			{
				//Updating the offset index
				index = VAGAudios[i].ADPCM_Offset - SizeDifference;
				//Saving the file
				IndexRawFile = C.StringIntToByte(index.ToString()); 
				F.UpdateIntInFile(0x50, VAGAudios[i].Header_Offset, OpenedTempFile, 0, IndexRawFile);
			}
			//Changing the header Lenght data
			index = ADPCMLenght - SizeDifference;
			//Saving the file
			IndexRawFile = C.StringIntToByte(index.ToString()); 
			F.UpdateIntInFile(0x20, 0, OpenedTempFile, 0, IndexRawFile);
		break;
	}
}

		#endregion

		#region ===> File Map Functions
/// <summary>
/// This operation allows us to generate a batch of rows with 6 combobox each
/// </summary>
public void GenerateRows(object sender, EventArgs e)
	{
		//Initializing operations
		MapRowSelector.BeginUpdate();
		MapRowSelector.Items.Clear();		//Cleaning the Combobox items
		//Assigning new rows
		int NumberOfRows = Convert.ToInt32(MapsAmount.Text) / 6;		//First determine howmany rows the selected amount will generate
		if (Convert.ToInt32(MapsAmount.Text) % 6 != 0)		//If there is a remainder we need to add an extra row
		{
			NumberOfRows++;
		}
		//Creating the rows
		for (int i = 0; i < NumberOfRows; i++)
		{
			MapRowSelector.Items.Add("Row " + (i + 1));		//Adding the Map Row IDs
		}
		//Updating the number of maps in the file
		F.UpdateIntInFile(0, 0, OpenedTempFile, 0, C.StringIntToByte(MapsAmount.Text));
		//Generating 0 in empty slots
		int MapsIndexLenght = (Convert.ToInt32(MapsAmount.Text) * 4) + 0x10;	//Determine the file map index size based on th number of maps imported
		while (MapsIndexLenght % 0x10 != 0)
		{
			MapsIndexLenght++;		//Align the file to a complete block of 0x10
		}
		if (MapsIndexLenght != new FileInfo(OpenedTempFile).Length)		//Confirm if the file has the correct size
		{
			Byte[] newMapsIndex = new Byte[MapsIndexLenght];
			Byte[] MapsIndexTemp = File.ReadAllBytes(OpenedTempFile);
			// A larger size keeps the old bytes and leaves new slots as zero; a smaller size cuts
			// the file down to the new size.
			if (MapsIndexLenght > MapsIndexTemp.Length)
			{
				Array.Copy(MapsIndexTemp, 0, newMapsIndex, 0, MapsIndexTemp.Length);
			}
			else if (MapsIndexLenght < MapsIndexTemp.Length)
			{
				Array.Copy(MapsIndexTemp, 0, newMapsIndex, 0, newMapsIndex.Length);
			}
			File.WriteAllBytes(OpenedTempFile, newMapsIndex);
		}
		MapRowSelector.EndUpdate();
		//Updating the data
		if (MapRowSelector.SelectedIndex != 0)
		{
			MapRowSelector.SelectedIndex = 0;				//Changing to the first record will allow us to start modifying a new 6 map files row
		}
		else
		{
			GetMapRosterData(null, null);
		}
	}
/// <summary>
/// This function updates the map data in the images and the probabilities		
/// </summary>
public void GetMapRosterData(object sender, EventArgs e)
{
	//Setting the Initial Enable conditions for the files
	MapSlot1.Enabled = true;
	MapSlot2.Enabled = true;
	MapSlot3.Enabled = true;
	MapSlot4.Enabled = true;
	MapSlot5.Enabled = true;
	MapSlot6.Enabled = true;
	//Setting Combo box values and deactivating invalid slots
	if (MapRowSelector.SelectedIndex != (MapRowSelector.Items.Count - 1))
	{
		// Each row is 24 bytes after the 16 byte header, with one 4 byte map id per slot.
		byte[] File_Txt = F.GetBytesFromFile(OpenedTempFile, 16 + (MapRowSelector.SelectedIndex * 24), 24);
		MapSlot1.SelectedIndex = C.GetIntFrom4Bytes(0x00, File_Txt);
		MapSlot2.SelectedIndex = C.GetIntFrom4Bytes(0x04, File_Txt);
		MapSlot3.SelectedIndex = C.GetIntFrom4Bytes(0x08, File_Txt);
		MapSlot4.SelectedIndex = C.GetIntFrom4Bytes(0x0C, File_Txt);
		MapSlot5.SelectedIndex = C.GetIntFrom4Bytes(0x10, File_Txt);
		MapSlot6.SelectedIndex = C.GetIntFrom4Bytes(0x14, File_Txt);
	}
	else
	{
		// The last row may be partial; the difference is how many bytes of map ids remain, for
		// example 13 maps on row 2 leave 52 - 48 = 4 bytes, one slot.
		int ValueDiference = (Convert.ToInt32(MapsAmount.Text) * 4) - (MapRowSelector.SelectedIndex * 24);
		if (ValueDiference >= 24)
		{
			byte[] File_Txt = F.GetBytesFromFile(OpenedTempFile, 16 + (MapRowSelector.SelectedIndex * 24), 24);
			MapSlot1.SelectedIndex = C.GetIntFrom4Bytes(0x00, File_Txt);
			MapSlot2.SelectedIndex = C.GetIntFrom4Bytes(0x04, File_Txt);
			MapSlot3.SelectedIndex = C.GetIntFrom4Bytes(0x08, File_Txt);
			MapSlot4.SelectedIndex = C.GetIntFrom4Bytes(0x0C, File_Txt);
			MapSlot5.SelectedIndex = C.GetIntFrom4Bytes(0x10, File_Txt);
			MapSlot6.SelectedIndex = C.GetIntFrom4Bytes(0x14, File_Txt);
		}
		else
		{
			byte[] File_Txt = F.GetBytesFromFile(OpenedTempFile, (16 + (MapRowSelector.SelectedIndex * 24)), ValueDiference);
			switch (File_Txt.Length)
			{
				case 4:
					MapSlot2.Enabled = false;
					MapSlot3.Enabled = false;
					MapSlot4.Enabled = false;
					MapSlot5.Enabled = false;
					MapSlot6.Enabled = false;
					MapSlot1.SelectedIndex = C.GetIntFrom4Bytes(0x00, File_Txt);
					//Putting not change in remaining slots
					MapSlot2.SelectedIndex = 37;
					MapSlot3.SelectedIndex = 37;
					MapSlot4.SelectedIndex = 37;
					MapSlot5.SelectedIndex = 37;
					MapSlot6.SelectedIndex = 37;
				break;
				case 8:
					MapSlot3.Enabled = false;
					MapSlot4.Enabled = false;
					MapSlot5.Enabled = false;
					MapSlot6.Enabled = false;
					MapSlot1.SelectedIndex = C.GetIntFrom4Bytes(0x00, File_Txt);
					MapSlot2.SelectedIndex = C.GetIntFrom4Bytes(0x04, File_Txt);			
					//Putting not change in remaining slots
					MapSlot3.SelectedIndex = 37;
					MapSlot4.SelectedIndex = 37;
					MapSlot5.SelectedIndex = 37;
					MapSlot6.SelectedIndex = 37;
				break;
				case 12:
					MapSlot4.Enabled = false;
					MapSlot5.Enabled = false;
					MapSlot6.Enabled = false;
					MapSlot1.SelectedIndex = C.GetIntFrom4Bytes(0x00, File_Txt);
					MapSlot2.SelectedIndex = C.GetIntFrom4Bytes(0x04, File_Txt);
					MapSlot3.SelectedIndex = C.GetIntFrom4Bytes(0x08, File_Txt);
					//Putting not change in remaining slots
					MapSlot4.SelectedIndex = 37;
					MapSlot5.SelectedIndex = 37;
					MapSlot6.SelectedIndex = 37;
				break;
				case 16:
					MapSlot5.Enabled = false;
					MapSlot6.Enabled = false;
					MapSlot1.SelectedIndex = C.GetIntFrom4Bytes(0x00, File_Txt);
					MapSlot2.SelectedIndex = C.GetIntFrom4Bytes(0x04, File_Txt);
					MapSlot3.SelectedIndex = C.GetIntFrom4Bytes(0x08, File_Txt);
					MapSlot4.SelectedIndex = C.GetIntFrom4Bytes(0x0C, File_Txt);
					//Putting not change in remaining slots
					MapSlot5.SelectedIndex = 37;
					MapSlot6.SelectedIndex = 37;
				break;
				case 20:
					MapSlot6.Enabled = false;
					MapSlot1.SelectedIndex = C.GetIntFrom4Bytes(0x00, File_Txt);
					MapSlot2.SelectedIndex = C.GetIntFrom4Bytes(0x04, File_Txt);
					MapSlot3.SelectedIndex = C.GetIntFrom4Bytes(0x08, File_Txt);
					MapSlot4.SelectedIndex = C.GetIntFrom4Bytes(0x0C, File_Txt);
					MapSlot5.SelectedIndex = C.GetIntFrom4Bytes(0x10, File_Txt);
					//Putting not change in remaining slots
					MapSlot6.SelectedIndex = 37;
				break;
				case 24:
					MapSlot1.SelectedIndex = C.GetIntFrom4Bytes(0x00, File_Txt);
					MapSlot2.SelectedIndex = C.GetIntFrom4Bytes(0x04, File_Txt);
					MapSlot3.SelectedIndex = C.GetIntFrom4Bytes(0x08, File_Txt);
					MapSlot4.SelectedIndex = C.GetIntFrom4Bytes(0x0C, File_Txt);
					MapSlot5.SelectedIndex = C.GetIntFrom4Bytes(0x10, File_Txt);
					MapSlot6.SelectedIndex = C.GetIntFrom4Bytes(0x14, File_Txt);
				break;
			}
		}
	}
}
/// <summary>
/// This function updates the map data in the images and the probabilities		
/// </summary>
public void UpdateMaps(object sender, EventArgs e)
{
	//Preparing Operation
	var SelectedMap = sender as ComboBox;			//Confirming selection
	string Name = SelectedMap.Name;					//Getting name
	string imgName = Path.Combine(ExePath, ("resource/images/Maps/" + SelectedMap.SelectedIndex + ".png"));	//Image file
	string NoimgName = Path.Combine(ExePath, "resource/images/Maps/37.png");													//Empty file
	// The slot number is read as hex from the text after 't' in the control name, so a control
	// name must hold exactly one 't' before its number.
	int MapIndex = int.Parse(Name.Split('t')[1], System.Globalization.NumberStyles.HexNumber);					//Confirming Index
	PictureBox pic = TabPage_Maps.Controls["MapImage" + MapIndex] as PictureBox;					//Confirming image
	//Setting the necessary data
	if (SelectedMap.Enabled == false)
	{
		pic.Image = Image.FromFile(NoimgName);			//Confirm if the Maps should be visible or not 
	}
	else
	{
		pic.Image = Image.FromFile(imgName);			//Confirm if the Maps should be visible or not 
		//Updating the file
		F.UpdateIntInFile((16 + (MapRowSelector.SelectedIndex * 24)), ((MapIndex - 1) * 4), OpenedTempFile, 0, C.IntToByteArray(SelectedMap.SelectedIndex));
	}
}
		#endregion

		#region ===> File Song Functions
/// <summary>
/// This function allows us to bring the correct Song Slot ID		
/// </summary>
public void SongTextList_SelectItem(object sender, EventArgs e)
{
	//Selecting the Song slot ID
	if (songTextList.SelectedItem != null)
	{
		SongsSlot.SelectedIndex = SongsSlot.FindStringExact(songTextList.SelectedItem.ToString());
	}
}
/// <summary>
/// This function updates the amount of songs in the file
/// </summary>
public void UpdateSongAmount(object sender, EventArgs e)
{
	//Updating the file
	F.UpdateIntInFile(0, 0, OpenedTempFile, Convert.ToInt32(SongsTotal.Text), null);
	//Generating 0 in empty slots
	int SongIndexLenght = (Convert.ToInt32(SongsTotal.Text) * 4) + 0x10;	//Determine the file song index size based on th number of songs
	while (SongIndexLenght % 0x10 != 0)
	{
		SongIndexLenght++;		//Align the file to a complete block of 0x10
	}
	if (SongIndexLenght != new FileInfo(OpenedTempFile).Length)		//Confirm if the file has the correct size
	{
		Byte[] newSongIndex = new Byte[SongIndexLenght];
		Byte[] SongIndexTemp = File.ReadAllBytes(OpenedTempFile);
		if (SongIndexLenght > SongIndexTemp.Length)
		{
			Array.Copy(SongIndexTemp, 0, newSongIndex, 0, SongIndexTemp.Length);
		}
		else if (SongIndexLenght < SongIndexTemp.Length)
		{
			Array.Copy(SongIndexTemp, 0, newSongIndex, 0, newSongIndex.Length);
		}
		File.WriteAllBytes(OpenedTempFile, newSongIndex);
	}
	//Refreshing the song List
	ReadFile("Song Roster");
}
		#endregion

		#region ===> File Quotes Functions
/// <summary>
/// Executes the sets values from quotes file
/// </summary>		
public void ReadQuotes(object sender, EventArgs e)
{
	//Setting the bivant values
	byte[] temp = F.GetBytesFromFile(OpenedTempFile, QuotesChara.SelectedIndex * 4, 4);	//Obtain the correct sets of bytes
	QuotesByte_0.Text = temp[0].ToString();		//Print the Byte 0 data as integer
	QuotesByte_1.Checked = Convert.ToBoolean(temp[1]);	//Print the byte 1 data as bivant 1 or 0
	QuotesByte_2.Text = temp[2].ToString();		//Print the Byte 2 data as integer
	QuotesByte_3.Checked = Convert.ToBoolean(temp[3]); //Print the byte 3 data as bivant 1 or 0
}
		#endregion

		#region ===> File Tournament Functions
/// <summary>
/// This function will set the values in Tournament settings
/// </summary>	
public void SetTourOpValues(Object sender, EventArgs e)
{
	//Setting up Indexes incase of some unexpected error
	if (TourDif.SelectedIndex == -1 || TourOpBattle.SelectedIndex == -1) 
	{
		TourDif.SelectedIndex = 0;
		TourOpBattle.SelectedIndex = 0;
	}
	//Executing the operations
	int offset = (TourDif.SelectedIndex * 100) + (TourOpBattle.SelectedIndex * 20);
	byte[] temp = F.GetBytesFromFile(OpenedTempFile, offset, 20);
	TourOpDif.Text = C.GetIntFrom4Bytes(0, temp).ToString();
	int charaID = C.TwoByteArrayToInt(4, temp);
	// Ids above 351 are shown as entry 350, so any out-of-range id still maps to a valid list
	// entry.
	if (charaID > 351)
	{
		TourOpItem1.SelectedIndex = 350;
	}
	else
	{
		TourOpItem1.SelectedIndex = charaID;
	}
	charaID = C.TwoByteArrayToInt(6, temp);
	if (charaID > 351)
	{
		TourOpItem2.SelectedIndex = 350;
	}
	else
	{
		TourOpItem2.SelectedIndex = charaID;
	}
	charaID = C.TwoByteArrayToInt(8, temp);
	if (charaID > 351)
	{
		TourOpItem3.SelectedIndex = 350;
	}
	else
	{
		TourOpItem3.SelectedIndex = charaID;
	}
	charaID = C.TwoByteArrayToInt(10, temp);
	if (charaID > 351)
	{
		TourOpItem4.SelectedIndex = 350;
	}
	else
	{
		TourOpItem4.SelectedIndex = charaID;
	}
	charaID = C.TwoByteArrayToInt(12, temp);
	if (charaID > 351)
	{
		TourOpItem5.SelectedIndex = 350;
	}
	else
	{
		TourOpItem5.SelectedIndex = charaID;
	}
	charaID = C.TwoByteArrayToInt(14, temp);
	if (charaID > 351)
	{
		TourOpItem6.SelectedIndex = 350;
	}
	else
	{
		TourOpItem6.SelectedIndex = charaID;
	}
	charaID = C.TwoByteArrayToInt(16, temp);
	if (charaID > 351)
	{
		TourOpItem7.SelectedIndex = 350;
	}
	else
	{
		TourOpItem7.SelectedIndex = charaID;
	}
	charaID = C.TwoByteArrayToInt(18, temp);
	if (charaID > 351)
	{
		TourOpItem8.SelectedIndex = 350;
	}
	else
	{
		TourOpItem8.SelectedIndex = charaID;
	}
}
/// <summary>
/// This function will set the values in the unlock item settings
/// </summary>	
public void SetUnlockData(Object sender, EventArgs e)
{
	//Setting up Indexes incase of some unexpected error
	if (UnlockItemTourDif.SelectedIndex == -1 || UnlockItemTourSelect.SelectedIndex == -1) 
	{
		UnlockItemTourDif.SelectedIndex = 0;
		UnlockItemTourSelect.SelectedIndex = 0;
	}
	//Executing the operations
	int offset = UnlockItemTourSelect.SelectedIndex * 100;
	int KindShift = UnlockItemTourDif.SelectedIndex * 4;
	byte[] temp = F.GetBytesFromFile(OpenedTempFile, offset, 100);
	UnlockItem_Byte00.Text = C.GetIntFrom4Bytes(0, temp).ToString();
	UnlockItem_Byte04.Text = C.GetIntFrom4Bytes(4, temp).ToString();
	UnlockItem_Byte08.Text = C.GetIntFrom4Bytes(8, temp).ToString();
	UnlockItem_Byte0C.Text = C.GetIntFrom4Bytes(12, temp).ToString();
	UnlockItem_Byte10.Text = C.GetIntFrom4Bytes(16 + KindShift, temp).ToString();
	UnlockItem_Byte1C.Text = C.GetIntFrom4Bytes(28 + KindShift, temp).ToString();
	//Setting the Unique Value
	//Value 1
	int test = C.GetIntFrom4Bytes(40 + KindShift, temp);
	// A stored -1 is shown as the last item of the list, since -1 cannot be a list index.
	if (test != -1)
	{
		UnlockItem_Byte28.SelectedIndex = test;
	}
	else
	{
		UnlockItem_Byte28.SelectedIndex = UnlockItem_Byte28.Items.Count - 1;
	}
	//Value 2
	test = C.GetIntFrom4Bytes(52 + KindShift, temp);
	if (test != -1)
	{
		UnlockItem_Byte34.SelectedIndex = test;
	}
	else
	{
		UnlockItem_Byte34.SelectedIndex = UnlockItem_Byte34.Items.Count - 1;
	}
	//Value 3
	test = C.GetIntFrom4Bytes(64 + KindShift, temp);
	if (test != -1)
	{
		UnlockItem_Byte40.SelectedIndex = test;
	}
	else
	{
		UnlockItem_Byte40.SelectedIndex = UnlockItem_Byte40.Items.Count - 1;
	}
	//Value 4
	test = C.GetIntFrom4Bytes(76 + KindShift, temp);
	if (test != -1)
	{
		UnlockItem_Byte4C.SelectedIndex = test;
	}
	else
	{
		UnlockItem_Byte4C.SelectedIndex = UnlockItem_Byte4C.Items.Count - 1;
	}
	//Value 5
	test = C.GetIntFrom4Bytes(88 + KindShift, temp);
	if (test != -1)
	{
		UnlockItem_Byte58.SelectedIndex = test;
	}
	else
	{
		UnlockItem_Byte58.SelectedIndex = UnlockItem_Byte58.Items.Count - 1;
	}
}
		#endregion

		#region ===> File Chichi Functions
/// <summary>
/// This function will set the values for chichi_text
/// </summary>	
public void loadChichi(object sender, EventArgs e)
{
	if (chichi_SelectText.SelectedIndex == -1) 
	{
		chichi_SelectText.SelectedIndex = 0;
	}
	//Getting the chichi data from OpenedTempFile
	byte[] temp1 = F.GetBytesFromFile(OpenedTempFile, (chichi_SelectText.SelectedIndex * 4), 4);
	switch (C.GetIntFrom4Bytes(0, temp1))
	{
		case 0:
			chichi_Normal.Checked = true;
			break;
		case 1:
			chichi_Angry.Checked = true;
			break;
		default:
			break;
	}
	//Getting the text from the text file
	string ChichiTextFile = "20_cr_msg.pak";
	// Older archives keep the text in a differently named pack, chosen by this setting.
	if (Settings._old)
	{
		ChichiTextFile = "20_chichi_text.pak";
	}
	string ChichiText = Path.Combine(Path.GetDirectoryName(OpenedFile), ChichiTextFile);
	try
	{
		if (new FileInfo(ChichiText).Exists)
		{
			// The text offset table starts at byte 40; an entry's length is the next entry's
			// offset minus its own, read as UTF-16 text.
			byte[] temp2 = F.GetBytesFromFile(ChichiText, (chichi_SelectText.SelectedIndex * 4) + 40, 4);
			int OffsetStart = C.GetIntFrom4Bytes(0, temp2);
			temp2 = F.GetBytesFromFile(ChichiText, (chichi_SelectText.SelectedIndex * 4) + 44, 4);
			int OffsetFinish = C.GetIntFrom4Bytes(0, temp2) - OffsetStart;
			temp2 = F.GetBytesFromFile(ChichiText, OffsetStart, OffsetFinish);
			chichi_TextBox.Text = UnicodeEncoding.Unicode.GetString(temp2);
		}
		else if (new DirectoryInfo(Path.Combine(Path.GetDirectoryName(ChichiText), Path.GetFileNameWithoutExtension(ChichiTextFile))).Exists)
		{
			string[] CharFiles = Directory.GetFiles(Path.Combine(Path.GetDirectoryName(ChichiText), Path.GetFileNameWithoutExtension(ChichiTextFile)));
			Array.Sort(CharFiles, StringComparer.OrdinalIgnoreCase);
			//The files are listed by name and the texts start at entry 9, so we need to set an adjustment
			chichi_TextBox.Text = UnicodeEncoding.Unicode.GetString(File.ReadAllBytes(CharFiles[(chichi_SelectText.SelectedIndex) + 9]));
		}
	}
	catch (Exception)
	{
		MessageBox.Show("Error loading chichi_text file", "File not found", MessageBoxButtons.OK, MessageBoxIcon.Error);
	}
}
		#endregion
		#endregion	
	}
}
