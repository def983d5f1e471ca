/*
 * Loads a game data file into an editing window and routes it to the matching reader and tab page.
 * Files arrive through the open dialog, drag-and-drop, the constructor argument or Ctrl+O. GetFile
 * copies each file's bytes, or its decompressed bytes, to a temp file, then chooses a reader by
 * extension and file name. Along the way it resets or sets state the readers share, such as
 * missionSel, typeModel, mdlResource, OpenedFile and OpenedExt. The constructors first load
 * template bytes from the resource folder and name lists from an embedded resource. Packed
 * archives and AFL lists are handled outside the normal tab flow.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.ComponentModel;

using System.Media;


namespace Packing_Tool
{
    public partial class MainCode : Form
    {
        private SoundPlayer splayer = new SoundPlayer();

        /// <summary>
        /// Unpacks .pak and .cpak archives and repacks from a .hep list in GetFile.
        /// </summary>
        Empaquetado Archivo = new Empaquetado();
        /// <summary>
        /// Supplies the hex and integer conversions used to check the AFL header and read its file
        /// count.
        /// </summary>
        Convertir C = new Convertir();
        /// <summary>
        /// Decompresses .cdbt and .canm files into the temp folder before they are read.
        /// </summary>
        quickbms Encrypt = new quickbms();
        /// <summary>
        /// Shows the open dialog and reads byte ranges from files, for the templates and the AFL
        /// signature.
        /// </summary>
        FileManager F = new FileManager();
        /// <summary>
        /// Replaced by a new window on each AFL load, so an earlier window is never reused.
        /// </summary>
        ProgressWindow NewProgressWindow = new ProgressWindow();

        List<VAGSound> VAGAudios = new List<VAGSound>();
        List<Textura> ImagesDBT = new List<Textura>();
        List<Animation> AnimList = new List<Animation>();

        List<Model3D> ListaPartes3D = new List<Model3D>();
        List<Model3D> ListaFaces3D = new List<Model3D>();
        List<Falda> ListaSkirts = new List<Falda>();

        List<TerrainModel> Map3DModel = new List<TerrainModel>();
        List<TerrainCollision> Map3DCol = new List<TerrainCollision>();

        List<TreeNode> ModelPartNodes = new List<TreeNode>();
        List<TreeNode> AllNodes = new List<TreeNode>();

        private int[] Terrain_Index = new int[10];

        /// <summary>
        /// GetFile overwrites this working copy on every open, so it always holds the latest file's
        /// bytes. The temp path already ends in a separator, which is why plain concatenation gives
        /// a valid path.
        /// </summary>
        private string OpenedTempFile = Path.Combine(Path.GetTempPath() + "Temp.bt3");
        /// <summary>
        /// Holds the raw sound data that goes with an opened .snd file.
        /// </summary>
        private string OpenedTempRaw = Path.Combine(Path.GetTempPath() + "VAGTemp.bt3");
        private string imagen = Path.Combine(Path.GetTempPath(), "BmpBase.bmp");
        /// <summary>
        /// Full path of a companion 002_model.mdl for some .dbt files. It is cleared for every .dbt
        /// and .cdbt open.
        /// </summary>
        private string mdlResource = string.Empty;

        /// <summary>
        /// Reset to empty by every GetFile. Only the mission and ranking .dat cases set it, and
        /// they do so before calling ReadFile.
        /// </summary>
        private string missionSel = "";
        /// <summary>
        /// Reset to empty by every GetFile and passed to OpenDBT for .dbt and .cdbt files. This
        /// window never assigns any other value to it.
        /// </summary>
        private string typeModel = "";
        private string CharCamera = "";

        /// <summary>
        /// Filled by UpdateResources. Its index is Settings._assets minus one, so a setting of 1, 2
        /// or 3 picks characters_z1, characters_z2 or characters.
        /// </summary>
        string[] NameAssets = new string[3];
        string[] MinisAssets = new string[3];

        /// <summary>
        /// The lengths of these arrays match the line counts ReadDlls takes from the embedded text:
        /// 256, 64 and 57.
        /// </summary>
        string[] Parte3D = new string[256];
        string[] BT13DParts = new string[64];
        string[] VAGChars = new string[57];
        string[] RAGING = new string[46];

        /// <summary>
        /// Cleared before each AFL file is read in the background.
        /// </summary>
        StringBuilder AFLString = new StringBuilder();

        byte[] bloque = new byte[4];
        byte[] Alpha = new byte[256];

        /// <summary>
        /// InitializeComponent must run first because it creates the strips that get the custom
        /// renderer. Templates and name lists load before the user settings are read.
        /// </summary>
        public MainCode()
        {
            InitializeComponent();
            menuStrip1.Renderer = new MyRenderer();
            toolStrip1.Renderer = new MyRenderer();
            ReadDlls();
            Settings.ReadUserSettings();
        }

        /// <summary>
        /// Same setup as the default constructor, then the given file opens at once. GetFile is not
        /// wrapped in a try here, so a failed read throws out of the constructor.
        /// </summary>
        public MainCode(string _FileName)
        {
            InitializeComponent();
            menuStrip1.Renderer = new MyRenderer();
            toolStrip1.Renderer = new MyRenderer();
            ReadDlls();
            Settings.ReadUserSettings();
            GetFile(_FileName);
        }

        /// <summary>
        /// Loads the byte templates from the resource folder and the part and sound name tables
        /// from an embedded text resource. Any failure, including a missing embedded resource,
        /// shows the same "Missing 'resource' folder" message. Fields assigned before the failure
        /// keep their new values, and the rest keep their old ones.
        /// </summary>
        public void ReadDlls()
        {
            try
            {
                PlantillaShade = File.ReadAllBytes(Path.Combine(ExePath, "resource/ShadeBase.dll"));
                // The three reads from DataBaseTex.dll use offset and length pairs that follow on
                // from each other: 0+64 is 64 and 64+128 is 192. So the file is split into
                // consecutive blocks of 64, 128 and 54 bytes.
                PlantillaA = F.GetBytesFromFile(Path.Combine(ExePath, "resource/DataBaseTex.dll"), 0, 64);
                PlantillaQRS = F.GetBytesFromFile(Path.Combine(ExePath, "resource/DataBaseTex.dll"), 64, 128);
                PlantillaBMP = F.GetBytesFromFile(Path.Combine(ExePath, "resource/DataBaseTex.dll"), 192, 54);
                MeshHeader = File.ReadAllBytes(Path.Combine(ExePath, "resource/MeshHeader.dll"));
                vagHeader = File.ReadAllBytes(Path.Combine(ExePath, "resource/VagHeader.dll"));

                StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Packing_Tool.Resources.TextStreamRes.txt"));
                for (int i = 0; i < 0x100; i++) Parte3D[i] = sr.ReadLine();
                for (int i = 0; i < 64; i++) BT13DParts[i] = sr.ReadLine();
                for (int i = 0; i < 57; i++) VAGChars[i] = sr.ReadLine();
                sr.Close();
            }
            catch (Exception) { MessageBox.Show("Missing 'resource' folder", "File not Found", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Handles shortcuts before the focused control sees the key, and returning true marks the
        /// key as used. keyData includes the modifiers, so Ctrl+S and Ctrl+Shift+S are told apart
        /// by exact comparison. Keys not matched here go on to the base handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.O)) { GenerateUI(null, null); return true; }
            if (keyData == (Keys.Control | Keys.S)) { QuickSaveFile(null, null); return true; }
            if (keyData == (Keys.Control | Keys.Shift | Keys.S)) { SaveNewFile(null, null); return true; }
            if (keyData == (Keys.Control | Keys.U)) { UnpackBtn_Click(null, null); return true; }
            if (keyData == (Keys.Control | Keys.R)) { MakePakBtn_Click(null, null); return true; }
            if (keyData == (Keys.Control | Keys.Shift | Keys.R)) { PakAll(null, null); return true; }
            if (keyData == (Keys.Control | Keys.Shift | Keys.Q))
            {
                // Ctrl+Shift+Q only shows the hidden test button. Nothing in this window hides it
                // again.
                ShowHddenButton();
                return true;
            }

            if (TabControlManager.SelectedTab == TabPage_DBT)
            {
                if (keyData == Keys.Delete) { EliminarImagen(null, null); return true; }
                if (keyData == (Keys.Control | Keys.I)) { ImportarImagen(null, null); return true; }
            }

            if (TabControlManager.SelectedTab == TabPage_VAG)
            {
                // A bare P starts playback whenever the sound page is selected, unless a text
                // field on that page has focus.
                if (keyData == Keys.P && !(Control.FromHandle(msg.HWnd) is TextBoxBase)) { LoadAudioPlayer(null, null); return true; }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Walks the control tree depth first and collects only text boxes, combo boxes, check
        /// boxes and checked list boxes. It still descends into every child, so inputs nested in
        /// panels or group boxes are found too. A child's descendants are added before the child
        /// itself. For example, a Panel that holds a TextBox contributes just the TextBox.
        /// </summary>
        public List<Control> GetAllSubControls(Control control) 
        {
            List<Control> controls = new List<Control>();
            foreach (Control contro in control.Controls)
            {
                controls.AddRange(GetAllSubControls(contro));
                if (contro is TextBox || contro is ComboBox || contro is CheckBox || contro is CheckedListBox)
                    controls.Add(contro);
            }
            
            return controls;
        }

        /// <summary>
        /// Menu handler that acts only on the item named SettingsMenuItem. That item opens a
        /// non-modal settings window, and other items do nothing. If the sender is not a
        /// ToolStripMenuItem, the `as` cast yields null and reading Name throws. The catch then
        /// reports it as an unexpected error.
        /// </summary>
        public void ChangeAssets(object sender, EventArgs e)
        {
            try
            {
                string assetSel = (sender as ToolStripMenuItem).Name;


                if (assetSel == "SettingsMenuItem")
                {
                    SystemSettings SS = new SystemSettings();
                    SS.Show();
                }
            }
            catch (Exception) { MessageBox.Show("Something went wrong, please \nrestart the program.", "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        private void AboutBtn_Click(object sender, EventArgs e)
        {
            new About().ShowDialog();
        }

        /// <summary>
        /// Reloads the name lists from the resource/txt folder, picking the character list by the
        /// asset setting. For example, Settings._assets = 2 reads characters_z2.txt. A value
        /// outside 1 to 3 indexes past NameAssets and throws, and nothing here catches that.
        /// </summary>
        public void UpdateResources()
        {
            NameAssets[0] = "characters_z1";
            NameAssets[1] = "characters_z2";
            NameAssets[2] = "characters";
            MinisAssets[0] = "MinisBT1";
            MinisAssets[1] = "MinisBT2";
            MinisAssets[2] = "MinisBT3";
            charaNames = File.ReadAllLines(Path.Combine(ExePath, ("resource/txt/" + NameAssets[Settings._assets - 1]) + ".txt"));
            zItemsNames = File.ReadAllLines(Path.Combine(ExePath, "resource/txt/items.txt"));
            mapsNames = File.ReadAllLines(Path.Combine(ExePath, "resource/txt/maps.txt"));
            songsNames = File.ReadAllLines(Path.Combine(ExePath, "resource/txt/songs.txt"));
            MeleeNames = File.ReadAllLines(Path.Combine(ExePath, "resource/txt/moves.txt"));
        }

        /// <summary>
        /// Hides the import and image menu items that belong to one file type. GenerateUI calls
        /// this before opening a new file, so items from the previous file do not stay on screen.
        /// The cases in GetFile turn the right ones back on. Drag-and-drop and the constructor call
        /// GetFile without this reset.
        /// </summary>
        public void HideButtons()
        {
            importSuperAttackMenu.Enabled = false;
            importSuperAttackMenu.Visible = false;
            importSkillMenu.Enabled = false;
            importSkillMenu.Visible = false;
            ZoomBtn.Enabled = false;
            ZoomBtn.Visible = false;
            imageToolStripMenuItem.Enabled = false;
            imageToolStripMenuItem.Visible = false;
        }

        public void ShowHddenButton()
        {
            TESTToolStripBtn.Enabled = true;
            TESTToolStripBtn.Visible = true;
        }

        /// <summary>
        /// Accepts only file-list drops and shows them as copies. Other drag data gets no effect
        /// and cannot be dropped.
        /// </summary>
        private void Main_DragEnterEvent(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) { e.Effect = DragDropEffects.Copy; }
        }
        private void Main_DragDropEvent(object sender, DragEventArgs e)
        {
            // Only the first dropped file is opened. Any further files in the same drop are
            // ignored.
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            GetFile(files.FirstOrDefault());
        }

        /// <summary>
        /// Shows the open dialog and passes the chosen path to GetFile. Any exception from GetFile,
        /// including a failed read or decompression, is caught here and shown as a generic error.
        /// </summary>
        public void GenerateUI(object sender, EventArgs e)
        {
            try
            {
                StringBuilder BigFilt = new StringBuilder();
                // Each filter entry is a "description|patterns" pair, and patterns within one
                // entry are separated by semicolons. .fod has its own entry but is not in All
                // Supported, and .hep is reachable only through All Files.
                BigFilt.Append("All Supported|*.anm;*.canm;*.cdbt;*.dat;*.dbt;*.mdl;*.snd;*.pak;*.cpak;*.AFL|");
                BigFilt.Append("Animations (*.anm)|*.anm|");
                BigFilt.Append("Compressed Anims (*.canm)|*.canm|");
                BigFilt.Append("Compressed Images (*.cdbt)|*.cdbt|");
                BigFilt.Append("Data (*.dat)|*.dat|");
                BigFilt.Append("Images (*.dbt)|*.dbt|");
                BigFilt.Append("Models (*.mdl)|*.mdl|");
                BigFilt.Append("Packed Files (*.pak)|*.pak|");
                BigFilt.Append("Compressed Packed Files (*.cpak)|*.cpak|");
                BigFilt.Append("Sound (*.snd)|*.snd|");
                BigFilt.Append("Menu Configuration (*.fod)|*.fod|");
                BigFilt.Append("AFS File List (*.AFL)|*.AFL|");
                BigFilt.Append("All Files (*.*)|*.*");

                string FullFilter = BigFilt.ToString();
                string selectFile = F.OpenFile(FullFilter, "Open File", "");
                // An empty string from the dialog means it was cancelled. Returning here leaves
                // the current file and buttons as they were.
                if (selectFile == "") return;
                HideButtons();

                GetFile(selectFile);
            }
            catch (Exception) { MessageBox.Show("Something went wrong, please \nrestart the program.", "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Reads the whole file, resets the mission and model type state, then switches on the
        /// lowercase extension. So ".AFL" and ".afl" both match the ".afl" case. Cases that end in
        /// break fall through to the common tail, which enables saving and shows the tabs.
        /// Archives, .hep lists, AFL files and unsupported files return early and skip that tail.
        /// </summary>
        public void GetFile(string selectFile)
        {
            byte[] Selected = File.ReadAllBytes(selectFile);

            missionSel = "";
            typeModel = "";

            switch (Path.GetExtension(selectFile).ToLower())
            {
                case ".cdbt":
                    OpenedFile = selectFile;
                    mdlResource = string.Empty;

                    // Path.Combine with a single argument just returns it, so this is the temp
                    // folder path plus the file name.
                    string CompressedFile = Path.Combine(Path.Combine(Path.GetTempPath() + "CompressedTmp.cdbt"));
                    File.WriteAllBytes(CompressedFile, Selected);
                    // Decompression writes its output next to the input in the temp folder. The
                    // next read expects it under the same base name with a .dbt extension.
                    Encrypt.descomprimir(CompressedFile, Path.GetDirectoryName(CompressedFile));

                    Selected = File.ReadAllBytes(Path.Combine(Path.Combine(Path.GetTempPath()+"CompressedTmp.dbt")));
                    File.WriteAllBytes(OpenedTempFile, Selected);
                    OpenedExt = ".cdbt";

                    ZoomBtn.Visible = true;
                    ZoomBtn.Enabled = true;
                    imageToolStripMenuItem.Enabled = true;
                    imageToolStripMenuItem.Visible = true;

                    TabControlManager.SelectedTab = TabPage_DBT;
                    // typeModel was reset to empty at the top, so compressed images always open
                    // with an empty model type.
                    OpenDBT(typeModel);
                    break;
                case ".dbt":
                    OpenedFile = selectFile;
                    File.WriteAllBytes(OpenedTempFile, Selected);
                    OpenedExt = ".dbt";

                    ZoomBtn.Visible = true;
                    ZoomBtn.Enabled = true;
                    imageToolStripMenuItem.Enabled = true;
                    imageToolStripMenuItem.Visible = true;

                    TabControlManager.SelectedTab = TabPage_DBT;
                    mdlResource = string.Empty;
                    // Links a companion model only when the image's name contains "011_" and a
                    // file named exactly 002_model.mdl sits in the same folder. For example, with
                    // 011_face.dbt and 002_model.mdl side by side, mdlResource becomes the model's
                    // full path. Otherwise it stays empty.
                    if (Path.GetFileNameWithoutExtension(OpenedFile).Contains("011_") && Directory.EnumerateFiles(Path.GetDirectoryName(OpenedFile), "002_model.mdl").Any())
                    {
                        mdlResource = Directory.EnumerateFiles(Path.GetDirectoryName(OpenedFile), "002_model.mdl").FirstOrDefault();
                    }

                    OpenDBT(typeModel);
                    break;
                case ".canm":
                    OpenedFile = selectFile;
                    // The notice is modal, so decompression starts only after the user closes it.
                    MessageBox.Show("This is a Compressed Animation, so the process can\ntake a while, be patient please.", "Loading Time Alert", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    string CompressedAnim = Path.Combine(Path.GetTempPath(), "CompressedTmp.canm");
                    File.WriteAllBytes(CompressedAnim, Selected);
                    Encrypt.descomprimir(CompressedAnim, Path.GetDirectoryName(CompressedAnim));

                    // As with .cdbt, the decompressed animation is expected under the same base
                    // name, here with .anm, and becomes the working copy.
                    Selected = File.ReadAllBytes(Path.Combine(Path.Combine(Path.GetTempPath() + "CompressedTmp.anm")));
                    File.WriteAllBytes(OpenedTempFile, Selected);
                    OpenedExt = ".canm";

                    AnimationFileName.Text = Path.GetFileName(selectFile);
                    ReadFile("Anim");
                    TabControlManager.SelectedTab = TabPage_Anims;
                    break;
                case ".anm":
                    OpenedFile = selectFile;
                    AnimationFileName.Text = Path.GetFileName(selectFile);
                    File.WriteAllBytes(OpenedTempFile, Selected);
                    ReadFile("Anim");
                    OpenedExt = ".anm";
                    TabControlManager.SelectedTab = TabPage_Anims;
                    break;
                case ".snd":
                    OpenedFile = selectFile;
                    OpenedExt = ".snd";
                    File.WriteAllBytes(OpenedTempFile, Selected);
                    // The raw sound data is taken from the first file by name in the .snd file's
                    // folder, not from the .snd itself. The result depends on what else sits in
                    // that folder. An empty folder cannot occur here, because the .snd file is in it.
                    Selected = File.ReadAllBytes(Directory.GetFiles(Path.GetDirectoryName(OpenedFile)).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).First());
                    // The group box then shows the name of the folder holding the .snd file.
                    File.WriteAllBytes(OpenedTempRaw, Selected);
                    VAGEditor_FileOpened.Text = Path.GetFileName(Path.GetDirectoryName(OpenedFile));
                    ReadFile("VAG");
                    TabControlManager.SelectedTab = TabPage_VAG;
                    break;
                case ".mdl":
                    OpenedFile = selectFile;
                    OpenedExt = ".mdl";

                    // The image tab and its buttons are enabled first. Only the default branch
                    // below turns them off again for ordinary models.
                    ZoomBtn.Visible = true;
                    ZoomBtn.Enabled = true;
                    imageToolStripMenuItem.Enabled = true;
                    imageToolStripMenuItem.Visible = true;

                    TabControlManager.SelectedTab = TabPage_DBT;
                    File.WriteAllBytes(OpenedTempFile, Selected);
                    // Three map-related file names go to the image viewer with a type string.
                    // Every other model opens in the model tab.
                    switch (Path.GetFileNameWithoutExtension(OpenedFile))
                    {
                        case "00_map_main_data":
                            OpenDBT("map");
                            break;
                        case "12_map_water_model":
                            OpenDBT("water");
                            break;
                        case "01_cmdl":
                            OpenDBT("cmdl");
                            break;
                        default:
                            ReadFile("Model");

                            ZoomBtn.Visible = false;
                            ZoomBtn.Enabled = false;
                            imageToolStripMenuItem.Enabled = false;
                            imageToolStripMenuItem.Visible = false;

                            TabControlManager.SelectedTab = TabPage_Model;
                            // The group box shows the parent folder's name, not the model's own
                            // file name.
                            ModelFileGroupBox.Text = Path.GetFileName(Path.GetDirectoryName(OpenedFile));
                            break;
                    }
                    break;
                case ".dat":
                    OpenedFile = selectFile;
                    OpenedExt = ".dat";
                    File.WriteAllBytes(OpenedTempFile, Selected);
                    // These tests look at the full path, so folder names can match too, and
                    // Contains is case-sensitive. The order matters: song and map order files also
                    // contain "_order". They must be tested before the generic "_order" branch, or
                    // they would open as rosters.
                    if (OpenedFile.Contains("z_items_param") || OpenedFile.Contains("zitem_parameter"))
                    {

                        ReadFile("Z Items");
                        TabControlManager.SelectedTab = TabPage_ZITems;

                    }
                    else if (OpenedFile.Contains("_songs_order"))
                    {

                        ReadFile("Song Roster");
                        TabControlManager.SelectedTab = TabPage_Songs;
                        
                    }
                    else if (OpenedFile.Contains("_map_select_order") || OpenedFile.Contains("maps_order"))
                    {

                        ReadFile("Map Roster");
                        TabControlManager.SelectedTab = TabPage_Maps;
                        
                    }
                    else if (OpenedFile.Contains("_order"))
                    {
                        // An order file inside a folder path containing "collection" or "ref"
                        // opens as a roster reference. Any other order file opens as a plain
                        // roster.
                        if (Path.GetDirectoryName(OpenedFile).Contains("collection") || Path.GetDirectoryName(OpenedFile).Contains("ref"))
                        {
                            CRF_File.Text = Path.GetFileName(OpenedFile);
                            ReadFile("Roster Reference");
                            TabControlManager.SelectedTab = TabPage_RosterCRF;
                        }
                        else
                        {
                            ReadFile("Roster");
                            TabControlManager.SelectedTab = TabPage_Roster;
                        }

                    }
                    else
                    {

                        // Most cases list two file names that share one reader and tab. For
                        // mission, survival, ranking, circuit and simulation files, missionSel is
                        // set first so it is in place when ReadFile runs.
                        switch (Path.GetFileNameWithoutExtension(OpenedFile))
                        {
                            case "007_common_character_info":
                            case "007_common_character_param":
                                ReadFile("HKB Param");
                                TabControlManager.SelectedTab = TabPage_HKBParam;
                                break;
                            case "00_progress_chara_param":
                            case "00_chara_param":
                                ReadFile("chara_param");
                                TabControlManager.SelectedTab = TabPage_CNF3;
                                break;
                            case "017_common_param":
                            case "017_character_param":
                                Param017FileGroupBox.Text = Path.GetFileName(Path.GetDirectoryName(OpenedFile));
                                ReadFile("Character Parameters");
                                TabControlManager.SelectedTab = TabPage_017Param;
                                break;
                            case "018_melee_param":
                            case "018_character_melee_param":
                                MvsetFileGroupbox.Text = Path.GetFileName(Path.GetDirectoryName(OpenedFile));
                                ReadFile("Melee");
                                TabControlManager.SelectedTab = TabPage_Moveset;
                                break;
                            case "019_kidan_param":
                            case "019_character_ki_blast_param":
                                ReadFile("Ki Blasts");
                                TabControlManager.SelectedTab = TabPage_KiBlast;
                                break;
                            case "020_movement_param":
                            case "020_character_movement_param":
                                ReadFile("Movement");
                                TabControlManager.SelectedTab = TabPage_Movement;
                                break;
                            case "021_voice_speaker":
                            case "021_character_voice_speaker":
                                QuotesFileGB.Text = Path.GetFileName(Path.GetDirectoryName(OpenedFile));
                                ReadFile("Special Quotes");
                                TabControlManager.SelectedTab = TabPage_Quotes;
                                break;
                            case "023_blast_param":
                            case "023_character_blast_2_param":
                                Blast2FileGB.Text = Path.GetFileName(Path.GetDirectoryName(OpenedFile));

                                // For both blast files, the tab is selected before ReadFile. The
                                // matching import menu is enabled only after the read returns.
                                TabControlManager.SelectedTab = TabPage_Blast2;
                                ReadFile("Blast 2");

                                importSuperAttackMenu.Enabled = true;
                                importSuperAttackMenu.Visible = true;
                                break;
                            case "024_skill_param":
                            case "024_character_blast_1_param":
                                Blast1FileGB.Text = Path.GetFileName(Path.GetDirectoryName(OpenedFile));

                                TabControlManager.SelectedTab = TabPage_Blast1;
                                ReadFile("Blast 1");

                                importSkillMenu.Enabled = true;
                                importSkillMenu.Visible = true;
                                break;
                            case "027_camera_param":
                            case "027_character_cameras":
                                MiniCamFileGroupBox.Text = Path.GetFileName(Path.GetDirectoryName(OpenedFile));
                                ReadFile("Cameras");
                                TabControlManager.SelectedTab = TabPage_MiniCam;
                                break;
                            case "09_ub_mission_param":
                            case "09_mission_param":
                                missionSel = "Mission100";
                                ReadFile("MainMissionParam");
                                TabControlManager.SelectedTab = TabPage_MissionMain;
                                break;
                            case "10_ub_mission_opponent_param":
                            case "10_mission_opponent_param":
                                missionSel = "Mission100";
                                ReadFile("OpponentMissionParam");
                                TabControlManager.SelectedTab = TabPage_Opponent;
                                break;
                            case "11_ub_survivor_param":
                            case "11_survivor_param":
                                missionSel = "Survival";
                                ReadFile("MainMissionParam");
                                TabControlManager.SelectedTab = TabPage_MissionMain;
                                break;
                            case "12_ub_survivor_opponent_param":
                            case "12_survivor_opponent_param":
                                missionSel = "Survival";
                                ReadFile("OpponentMissionParam");
                                TabControlManager.SelectedTab = TabPage_Opponent;
                                break;
                            case "07_ub_ranking_prm":
                            case "07_rank_param":
                                missionSel = "Ranking";
                                ReadFile("MainMissionParam");
                                TabControlManager.SelectedTab = TabPage_MissionMain;
                                break;
                            case "08_ub_ranking_challenge_prm":
                            case "08_rank_challenge_param":
                                missionSel = "Challenger";
                                ReadFile("MainMissionParam");
                                TabControlManager.SelectedTab = TabPage_MissionMain;
                                break;
                            case "09_ub_ranking_enemy_prm":
                            case "09_rank_opponent_param":
                                missionSel = "Ranking";
                                ReadFile("OpponentMissionParam");
                                TabControlManager.SelectedTab = TabPage_Opponent;
                                break;
                            case "10_ub_ranking_challenge_enemy_prm":
                            case "10_rank_opponent_challenge_param":
                                missionSel = "Challenger";
                                ReadFile("OpponentMissionParam");
                                TabControlManager.SelectedTab = TabPage_Opponent;
                                break;
                            case "07_ub_circuit_prm":
                            case "07_circuit_param":
                                missionSel = "Circuit";
                                ReadFile("MainMissionParam");
                                TabControlManager.SelectedTab = TabPage_MissionMain;
                                break;
                            case "08_ub_circuit_enemy_prm":
                            case "08_circuit_opponent_param":
                                missionSel = "Circuit";
                                ReadFile("OpponentMissionParam");
                                TabControlManager.SelectedTab = TabPage_Opponent;
                                break;
                            case "24_sim_param":
                                missionSel = "Sim Dragon";
                                ReadFile("MainMissionParam");
                                TabControlManager.SelectedTab = TabPage_MissionMain;
                                break;
                            case "25_sim_opponent_param":
                                missionSel = "Sim Dragon";
                                ReadFile("OpponentMissionParam");
                                TabControlManager.SelectedTab = TabPage_Opponent;
                                break;
                            case "30_opponent_param":
                                TourOpFile.Text = Path.GetFileName(Path.GetDirectoryName(OpenedFile));
                                ReadFile("Tournament Opponent");
                                TabControlManager.SelectedTab = TabPage_Tournament;
                                break;
                            case "40_unlock_item_param":
                                TourUnlockFile.Text = Path.GetFileName(Path.GetDirectoryName(OpenedFile));
                                ReadFile("Tournament Unlock");
                                TabControlManager.SelectedTab = TabPage_TourUnlock;
                                break;
                            case "25_chichi_comment_id_param":
                                CRF_File.Text = Path.GetFileName(OpenedFile);
                                ReadFile("Chichi Comment ID");
                                TabControlManager.SelectedTab = TabPage_RosterCRF;
                                break;
                            case "26_chichi_comment_anim":
                                ReadFile("Chichi Comment Anim");
                                TabControlManager.SelectedTab = TabPage_CRFChichi;
                                break;
                            case "27_chichi_comment_slot_param":
                                CRF_File.Text = Path.GetFileName(OpenedFile);
                                ReadFile("Chichi Comment Slot");
                                TabControlManager.SelectedTab = TabPage_RosterCRF;
                                break;
                            case "progress_chara_param":
                                ReadFile("progress");
                                TabControlManager.SelectedTab = TabPage_Progress;
                                break;
                            default:
                                TabControlManager.Visible = false;
                                // Returning here skips the tail, so the save buttons keep their
                                // earlier state. OpenedFile, OpenedExt and the temp copy already
                                // point at this unsupported file.
                                MessageBox.Show("File not Supported yet\nCheck the 'How to Use' file.", "Wrong File", MessageBoxButtons.OK, MessageBoxIcon.Error); return;
                        }
                    }
                    break;
                case ".cpak":
                case ".pak":
                    // Archives are unpacked at once with the flag set to false. No tab opens,
                    // OpenedFile is not changed, and the success message appears only after
                    // ProcessFile returns.
                    Archivo.ProcessFile(selectFile, false);
                    MessageBox.Show("File was unpacked successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Information); return;
                case ".hep":
                    // A .hep list holds a number on its first line and a string on its second.
                    // Both go to EnlistarBytes together with the list's folder. A first line that
                    // is not a number makes Convert.ToInt32 throw a FormatException.
                    string Location = Path.GetDirectoryName(selectFile);
                    StreamReader HepReader = new StreamReader(selectFile);
                    string Get1 = HepReader.ReadLine();
                    string Get2 = HepReader.ReadLine();
                    HepReader.Close();
                    Archivo.EnlistarBytes(Convert.ToInt32(Get1), Get2, Location);
                    MessageBox.Show("File was repacked successfully", "Process Completed", MessageBoxButtons.OK, MessageBoxIcon.Information); return;
                case ".afl":
                    OpenedFile = selectFile;
                    File.WriteAllBytes(OpenedTempFile, Selected);

                    // Compares the first four bytes, as hex, against a fixed signature. On a
                    // mismatch it returns before OpenedExt is set, but the temp copy has already
                    // been overwritten.
                    byte[] AFL_Identifier = F.GetBytesFromFile(OpenedTempFile, 0, 4);
                    if (C.ByteToHex(C.BloqueDe4Bytes(0, AFL_Identifier)) != "004C4641")
                    {
                        MessageBox.Show("File is not an AFL File", "Error", MessageBoxButtons.OK);
                        return;
                    }

                    OpenedExt = ".AFL";
                    TextFileBox.Text = Path.GetFileName(OpenedFile);
                    TabControlManager.SelectedTab = TabPage_TextReader;
                    // The file count is read from byte offset 12 of the file. It becomes the
                    // maximum of the progress bar and is shown in the count box.
                    AFLFiles = C.GetIntFrom4Bytes(12, Selected);

                    NewProgressWindow = new ProgressWindow();
                    NewProgressWindow.Show();
                    NewProgressWindow.SetProgressBarParams(AFLFiles);
                    AFL_FilesBox.Text = AFLFiles.ToString();

                    // The text box is cleared and disabled, and the string builder emptied, before
                    // the worker starts. This keeps text from a previous AFL out of the new
                    // result.
                    AFLTextBox.ResetText();
                    AFLTextBox.Enabled = false;
                    AFLString.Clear();

                    // A new worker is built on each load, so each worker gets its three handlers
                    // only once. ReadAFL runs on the worker thread, and progress and completion
                    // come back through AFL_UpdateProgress and AFL_CloseProgress_Open.
                    BgWorker = new BackgroundWorker();
                    BgWorker.WorkerReportsProgress = true;
                    BgWorker.WorkerSupportsCancellation = true;

                    BgWorker.DoWork += new DoWorkEventHandler(ReadAFL);
                    BgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AFL_CloseProgress_Open);
                    BgWorker.ProgressChanged += new ProgressChangedEventHandler(AFL_UpdateProgress);

                    BgWorker.RunWorkerAsync();
                    // Returns at once while the worker is still running. The common tail below
                    // does not run for AFL files.
                    return;
                case ".fod":
                    OpenedFile = selectFile;
                    File.WriteAllBytes(OpenedTempFile, Selected);
                    TabControlManager.SelectedTab = TabPage_FodEditor;
                    // The file name is shown without its extension.
                    FOD_FileName.Text = Path.GetFileNameWithoutExtension(OpenedFile);
                    ReadFile("FOD");
                    break;
                default:
                    // Unknown extensions hide the whole tab control and leave the save buttons
                    // unchanged. Unlike the .dat fallback, OpenedFile and the temp copy are left
                    // untouched.
                    TabControlManager.Visible = false;
                    MessageBox.Show("File not Supported yet.\nCheck the 'How to Use' file.", "Wrong File", MessageBoxButtons.OK, MessageBoxIcon.Error); return;
            }

            // Reached only by cases that ended in break, meaning a file was read into a tab.
            QuickSaveBtn.Enabled = true;
            saveAsBtn.Enabled = true;

            // A header height of one pixel makes the tab headers almost invisible. The page shown
            // is the one chosen through SelectedTab in the cases above.
            TabControlManager.ItemSize = new Size(0, 1);
            TabControlManager.Visible = true;
            MessageBox.Show("File Loaded Successfully", "Ready", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
