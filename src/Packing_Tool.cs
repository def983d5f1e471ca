/*
 * Provides a fixed-size window showing two embedded images, parsers that turn an animation binary
 * into command and bone objects, byte-order helpers, dark menu rendering, and a wrapper that packs
 * or unpacks files through BPE and launches external tools. Animation is the entry point for
 * parsing: it reads the header, positions the stream for each AnimCommand and AnimBone, and lets
 * each of them read its own record. The static flag Settings._WiiMode is read at call time by
 * AnimCommand and Convertir; when it is set, they reverse multi-byte values relative to
 * BitConverter's host order. quickbms relies on Convertir for the 8-byte size header it writes and
 * reads around BPE data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Packing_Tool { public class About : Form { private System.ComponentModel.IContainer components = null; protected override void Dispose(bool disposing) { if (disposing && (components != null)) { components.Dispose(); } base.Dispose(disposing); } private void InitializeComponent() { System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(About)); this.pictureBox1 = new System.Windows.Forms.PictureBox(); this.pictureBox3 = new System.Windows.Forms.PictureBox(); ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit(); ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit(); this.SuspendLayout(); this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill; this.pictureBox1.Image = global::Packing_Tool.Properties.Resources.credits2; this.pictureBox1.Location = new System.Drawing.Point(0, 118); this.pictureBox1.Name = "pictureBox1"; this.pictureBox1.Size = new System.Drawing.Size(552, 342); this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize; this.pictureBox1.TabIndex = 19; this.pictureBox1.TabStop = false; this.pictureBox3.Dock = System.Windows.Forms.DockStyle.Top; this.pictureBox3.Image = global::Packing_Tool.Properties.Resources.MainLogo; this.pictureBox3.Location = new System.Drawing.Point(0, 0); this.pictureBox3.Name = "pictureBox3"; this.pictureBox3.Size = new System.Drawing.Size(552, 118); this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage; this.pictureBox3.TabIndex = 18; this.pictureBox3.TabStop = false; this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F); this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font; this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30))))); this.ClientSize = new System.Drawing.Size(552, 460); this.Controls.Add(this.pictureBox1); this.Controls.Add(this.pictureBox3); this.Font = new System.Drawing.Font("SCE-PS3 Rodin LATIN", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0))); this.ForeColor = System.Drawing.SystemColors.ControlLight; this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle; this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon"))); this.Margin = new System.Windows.Forms.Padding(4); this.MaximizeBox = false; this.MinimizeBox = false; this.Name = "Sobre"; this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen; this.Text = "Sobre"; ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit(); ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit(); this.ResumeLayout(false); this.PerformLayout(); } private System.Windows.Forms.PictureBox pictureBox3; private System.Windows.Forms.PictureBox pictureBox1; public About() { InitializeComponent(); } } }

namespace Packing_Tool
{
    /// <summary>
    /// Holds one parsed animation file; all reading happens in the constructor, and the properties
    /// only expose or replace the results.
    /// </summary>
    class Animation
    {
        /// <summary>
        /// Count of command records, taken from a single byte, so 0 to 255.
        /// </summary>
        int _CommandLines;
        Int16 _FrameCount;
        AnimCommand[] Commands;
        /// <summary>
        /// One slot per bone; a slot stays null when the file's offset table gives 0 for that bone.
        /// </summary>
        AnimBone[] Bones = new AnimBone[71];

        /// <summary>
        /// Expects the file to hold a 4-byte header, a 71-entry Int16 offset table from 0x06, and
        /// 16-byte command records from 148. The table ends exactly at 6 + 2 * 71 = 148.
        /// </summary>
        public Animation(string FileID)
        {
            using (FileStream fs = new FileStream(FileID, FileMode.Open, FileAccess.Read))
            using (BinaryReader br = new BinaryReader(fs))
            {

                // Skips the first header byte.
                br.ReadByte();
                _CommandLines = br.ReadByte();
                _FrameCount = br.ReadInt16();
                if (_CommandLines > 0)
                {
                    Commands = new AnimCommand[_CommandLines];
                    for (int i = 0; i < _CommandLines; i++)
                    {
                        // Each AnimCommand consumes 4 + 4 + 2 + 2 + 4 = 16 bytes, which matches
                        // this stride; record 2 therefore starts at 148 + 32 = 180.
                        br.BaseStream.Position = 148 + 16 * i;
                        Commands[i] = new AnimCommand(br);
                    }
                }

                for (int i = 0; i < 71; i++)
                {
                    br.BaseStream.Position = 0x06 + 2 * i;
                    // Table entries are counted in 4-byte units, so an entry of 0x0030 moves the
                    // stream to 0xC0 before the bone is read.
                    br.BaseStream.Position = br.ReadInt16() << 2;
                    // A zero entry lands on position 0 and means the bone has no data.
                    if (br.BaseStream.Position != 0)
                    {
                        Bones[i] = new AnimBone(br);
                    }
                }
            }
        }
        public int CommandAmount { get { return _CommandLines; } set { _CommandLines = value; } }
        public Int16 LoopFrame { get { return _FrameCount; } set { _FrameCount = value; } }
        public AnimBone[] BoneData { get { return Bones; } set { Bones = value; } }
        public AnimCommand[] CommandData { get { return Commands; } set { Commands = value; } }
    }

    /// <summary>
    /// Reads one bone's keyframes from the current stream position; the caller must have placed the
    /// stream at the bone's record.
    /// </summary>
    class AnimBone
    {
        /// <summary>
        /// Read as an Int16 and treated as true when it is nonzero; it selects between the two
        /// frame layouts below.
        /// </summary>
        bool _RotationType;
        Int16 _BoneFrameCount;
        /// <summary>
        /// Each element is an object[4]: [0] the type flag, [1] the per-frame int or short, [2] a
        /// float[4] quaternion, and [3] a float[3] vector that stays null when the type flag is
        /// true.
        /// </summary>
        object[] _BoneFrameData;

        public AnimBone(BinaryReader Bin)
        {
            // Builds the scale factor for the packed rotation fields from four raw bytes in the
            // host's byte order.
            float fac = BitConverter.ToSingle(new byte[] { 0x08, 0, 0x80, 0x35 }, 0);

            _RotationType = Convert.ToBoolean(Bin.ReadInt16());
            _BoneFrameCount = Bin.ReadInt16();
            _BoneFrameData = new object[_BoneFrameCount];

            for (int i = 0; i < _BoneFrameCount; i++)
            {
                object[] data = new object[4];
                data[0] = _RotationType;

                // With the flag false, every frame stores three floats and an Int32 before its
                // packed rotation; with it true, a frame holds only the 8-byte rotation.
                if (!_RotationType)
                {
                    data[3] = (new float[] { Bin.ReadSingle(), Bin.ReadSingle(), Bin.ReadSingle() });
                    data[1] = Bin.ReadInt32();
                }

                float[] Quaternion = new float[4];
                // Packs three 20-bit components in bits 0–59, and the index of the omitted
                // component in the top 4 bits.
                long Rotation = Bin.ReadInt64();

                for (int x = 0; x < 3; x++)
                {
                    // For x = 1 this takes bits 20–39, masked to a value from 0 to 0xFFFFF before
                    // scaling.
                    float RotationValue = Convert.ToSingle((Rotation >> x * 20 + 0 & 0xFFFFF));
                    RotationValue = (RotationValue * fac - 0.5f - 2.98023e-08f) * 1.414214f;
                    Quaternion[x] = RotationValue;
                }

                float Total = 0;
                for (int x = 0; x < 3; x++)
                {
                    Total += Quaternion[x] * Quaternion[x];
                }

                // A unit quaternion's squared components sum to 1, so the omitted component is
                // rebuilt as the square root of 1 minus the other three squares; a total above 1
                // makes Math.Sqrt return NaN.
                float Result = (float)System.Math.Sqrt(1d - Total);

                if ((float)(Rotation >> 60) < 3)
                {
                    // Shifts the stored components up to free the slot named by the top bits. With
                    // index 1, Q3 = Q2 and then Q2 = Q1, so the three read values end in slots 0,
                    // 2 and 3 and slot 1 receives Result. Index 3 needs no shift.
                    for (int x = 3; (float)(Rotation >> 60) < x; x--)
                    {
                        Quaternion[x] = Quaternion[x - 1];
                    }
                }

                Quaternion[(Rotation >> 60)] = Result;
                data[2] = Quaternion;
                _BoneFrameData[i] = data;
            }

            // Rotation-only bones keep their per-frame Int16 values in one block after all the
            // rotations, so they are filled into slot [1] only once every frame has been read.
            if (_RotationType)
            {
                for (int i = 0; i < _BoneFrameCount; i++)
                {
                    (_BoneFrameData[i] as object[])[1] = Bin.ReadInt16();
                }
            }
        }

        public bool Type { get { return _RotationType; } set { _RotationType = value; } }
        public Int16 Frames { get { return _BoneFrameCount; } set { _BoneFrameCount = value; } }
        public object[] FrameData { get { return _BoneFrameData; } set { _BoneFrameData = value; } }
    }

    /// <summary>
    /// One 16-byte animation command: three 32-bit flag words and a frame number.
    /// </summary>
    class AnimCommand
    {
        Int16 Frame;
        bool[] FlagSet1 = new bool[32];
        bool[] FlagSet2 = new bool[32];
        bool[] FlagSet3 = new bool[32];

        /// <summary>
        /// Reads the command from the current stream position and consumes exactly 16 bytes.
        /// </summary>
        public AnimCommand(BinaryReader Bin)
        {
            Int32 Pointer;

            byte[] bytes = Bin.ReadBytes(4);
            if (Settings._WiiMode)
            {
                // In Settings._WiiMode the four bytes are reversed first, so flag 0 then comes
                // from the last byte as stored in the file.
                Array.Reverse(bytes);
            }

            Pointer = 0;
            // Pointer cycles 0 to 7 and equals i % 8, so flag i is bit i % 8 of byte i / 8; flag 9
            // is bit 1 of bytes[1].
            for (int i = 0; i < 32; i++)
            {
                if (Pointer > 7)
                {
                    Pointer = 0;
                }

                FlagSet1[i] = (bytes[i / 8] & (1 << Pointer++)) != 0;
            }

            bytes = Bin.ReadBytes(4);
            if (Settings._WiiMode)
            {
                Array.Reverse(bytes);
            }

            Pointer = 0;
            for (int i = 0; i < 32; i++)
            {
                if (Pointer > 7)
                {
                    Pointer = 0;
                }

                FlagSet2[i] = (bytes[i / 8] & (1 << Pointer++)) != 0;
            }

            Frame = Bin.ReadInt16();
            // Skips two bytes between the frame number and the third flag word.
            Bin.ReadInt16();

            bytes = Bin.ReadBytes(4);
            if (Settings._WiiMode)
            {
                Array.Reverse(bytes);
            }

            Pointer = 0;
            for (int i = 0; i < 32; i++)
            {
                if (Pointer > 7)
                {
                    Pointer = 0;
                }

                FlagSet3[i] = (bytes[i / 8] & (1 << Pointer++)) != 0;
            }
        }

        /// <summary>
        /// Makes an empty command with all 96 flags false and frame 0.
        /// </summary>
        public AnimCommand()
        {
            FlagSet1 = new bool[32];
            FlagSet2 = new bool[32];
            FlagSet3 = new bool[32];
            Frame = 0;
        }

        public Int16 ActionFrame { get { return Frame; } set { Frame = value; } }
        public bool[] FlagSet_1 { get { return FlagSet1; } set { FlagSet1 = value; } }
        public bool[] FlagSet_2 { get { return FlagSet2; } set { FlagSet2 = value; } }
        public bool[] FlagSet_3 { get { return FlagSet3; } set { FlagSet3 = value; } }
    }

    /// <summary>
    /// Byte and number conversions that read Settings._WiiMode on every call to decide whether to
    /// reverse byte order.
    /// </summary>
    class Convertir
    {
        /// <summary>
        /// Reverses the given array in place and returns that same array, so callers passing their
        /// own buffer see it changed.
        /// </summary>
        public byte[] processArray(byte[] _array)
        {
            if (Settings._WiiMode == true)
            {
                Array.Reverse(_array);
            }

            return _array;
        }

        public byte[] IntToByteArray(int number)
        {
            byte[] DataArray = BitConverter.GetBytes(number);
            return processArray(DataArray);
        }

        public byte[] ShortToByteArray(short number)
        {
            byte[] DataArray = BitConverter.GetBytes(number);
            return processArray(DataArray);
        }

        /// <summary>
        /// Copies four bytes from Index, reversing them when Settings._WiiMode is not set, which is
        /// the opposite condition from the other helpers.
        /// </summary>
        public byte[] BloqueDe4Bytes(int Index, byte[] File)
        {
            byte[] Temp = new byte[4];
            Array.Copy(File, Index, Temp, 0, 4);

            if (!Settings._WiiMode)
            {
                Array.Reverse(Temp);
            }

            return Temp;
        }
        /// <summary>
        /// Writes the four bytes of Number into Origin at Index in place, then returns Origin
        /// itself.
        /// </summary>
        public byte[] UpdateIntToByteArray(byte[] Origin, int Index, int Number)
        {
            byte[] DataArray = BitConverter.GetBytes(Number);

            if (Settings._WiiMode)
            {
                Array.Reverse(DataArray);
            }

            Array.Copy(DataArray, 0, Origin, Index, 4);

            return Origin;
        }

        /// <summary>
        /// Reads two hex digits per byte, so "0A1B" gives { 0x0A, 0x1B }; with an odd length the
        /// last digit is ignored because of the integer division.
        /// </summary>
        public byte[] HexToByte(string hex)
        {
            byte[] DataArray = Enumerable.Range(0, hex.Length / 2).Select(x => Convert.ToByte(hex.Substring(x * 2, 2), 16)).ToArray();
            return processArray(DataArray);
        }

        /// <summary>
        /// Parses with the invariant culture, so "1,5" or spacing from other locales is not
        /// accepted; malformed text throws from int.Parse.
        /// </summary>
        public byte[] StringIntToByte(string Text)
        {
            byte[] DataArray = BitConverter.GetBytes(int.Parse(Text, CultureInfo.InvariantCulture)).ToArray();
            return processArray(DataArray);
        }

        public byte[] StringFloatToByte(string Text)
        {
            byte[] DataArray = BitConverter.GetBytes(float.Parse(Text, CultureInfo.InvariantCulture)).ToArray();
            return processArray(DataArray);
        }

        public Int16 TwoByteArrayToInt(int index, byte[] MainSource)
        {
            byte[] DataArray = new byte[2];
            Array.Copy(MainSource, index, DataArray, 0, DataArray.Length);
            return (BitConverter.ToInt16(processArray(DataArray), 0));
        }

        /// <summary>
        /// Weights the flags 1, 2, 4 … 128 from first to last, so Checked1 and Checked3 alone give
        /// 5.
        /// </summary>
        public int BoolArrayToInt(bool Checked1, bool Checked2, bool Checked3, bool Checked4, bool Checked5, bool Checked6, bool Checked7, bool Checked8)
        {
            int Final = 0;
            if (Checked1) Final = Final + 1;
            if (Checked2) Final = Final + 2;
            if (Checked3) Final = Final + 4;
            if (Checked4) Final = Final + 8;
            if (Checked5) Final = Final + 16;
            if (Checked6) Final = Final + 32;
            if (Checked7) Final = Final + 64;
            if (Checked8) Final = Final + 128;

            return Final;
        }

        /// <summary>
        /// Needs at least eight elements; b[i] becomes bit i, so { true, false, true, false… }
        /// gives 5.
        /// </summary>
        public byte BoolArrayToByte(bool[] b)
        {
            byte b2 = 0;
            for (int i = 0; i < 8; i++)
            {
                if (b[i]) b2 += (byte)(1 << i);
            }
            return b2;
        }

        /// <summary>
        /// Prints eight uppercase hex digits; negative numbers show their two's-complement form, so
        /// -1 gives "FFFFFFFF".
        /// </summary>
        public string IntToHex8(int numero)
        {
            return numero.ToString("X8");
        }

        /// <summary>
        /// Joins the bytes as uppercase hex with the dashes from BitConverter.ToString removed, so
        /// { 0x0A, 0xFF } gives "0AFF".
        /// </summary>
        public string ByteToHex(byte[] byteArray)
        {
            return BitConverter.ToString(byteArray).Replace("-", string.Empty);
        }

        /// <summary>
        /// Works on a copy of four bytes, so the source array is not reversed by the byte-order
        /// step.
        /// </summary>
        public float ByteToFloat(byte[] byteArray, int startIndex)
        {
            byte[] DataArray = new byte[4];
            Array.Copy(byteArray, startIndex, DataArray, 0, DataArray.Length);

            if (Settings._WiiMode)
            {
                Array.Reverse(DataArray);
            }

            return BitConverter.ToSingle(DataArray, 0);
        }

        public char[] ToCharArray(string hex)
        {
            char[] charArray = new char[hex.Length];
            using (StringReader stringReader = new StringReader(hex))
            {
                stringReader.Read(charArray, 0, hex.Length);
            }
            return charArray;
        }

        /// <summary>
        /// Reverses ByteToBoolArray's counterpart BoolArrayToByte: bit n of _Array[pointer] becomes
        /// element n.
        /// </summary>
        public bool[] ByteToBoolArray(byte[] _Array, int pointer)
        {
            bool[] bits = new bool[8];
            for (int byteBit = 0; byteBit < 8; byteBit++)
            {
                bits[byteBit] = ((_Array[pointer] & (1 << byteBit)) != 0);
            }

            return bits;
        }

        /// <summary>
        /// Copies four bytes before processArray, so only the copy is reversed and MainSource stays
        /// as it is.
        /// </summary>
        public int GetIntFrom4Bytes(int index, byte[] MainSource)
        {
            byte[] DataArray = new byte[4];
            Array.Copy(MainSource, index, DataArray, 0, DataArray.Length);
            return (BitConverter.ToInt32(processArray(DataArray), 0));
        }

        /// <summary>
        /// Reverses Source in place when Settings._WiiMode is set, keeps only its first four bytes,
        /// then assembles them least significant first; { 0x01, 0x02 } gives 0x0201 = 513 when the
        /// flag is off.
        /// </summary>
        public int GetIntFromByteArray(byte[] Source)
        {
            Int32 intValue = 0;
            Int32 LoopCount = 0;

            Source = processArray(Source);
            if (Source.Length > 4)
            {
                byte[] MyArray = new byte[4];
                Array.Copy(Source, MyArray, 4);
                Source = MyArray;
            }

            for (int i = 0; i < Source.Length; i++)
            {
                intValue |= Source[i] << LoopCount;
                LoopCount += 8;
            }

            return intValue;
        }
    }

    /// <summary>
    /// Draws a selected menu item as a solid dark grey fill with a black outline one pixel in from
    /// the left edge; unselected items use the base drawing with TestColorTable's colours.
    /// </summary>
    public class MyRenderer : ToolStripProfessionalRenderer
    {
        public MyRenderer() : base(new TestColorTable()) { }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            if (!e.Item.Selected)
            {
                base.OnRenderMenuItemBackground(e);
            }
            else
            {
                // A new brush is created on each paint of a selected item.
                SolidBrush Color = new SolidBrush(System.Drawing.Color.FromArgb(76, 74, 72));
                System.Drawing.Rectangle Rect = new System.Drawing.Rectangle(System.Drawing.Point.Empty, e.Item.Size);
                e.Graphics.FillRectangle(Color, Rect);
                e.Graphics.DrawRectangle(Pens.Black, 1, 0, Rect.Width - 2, Rect.Height - 1);
            }
        }
    }

    /// <summary>
    /// Paints menu, strip, margin and border areas black, and gives pressed, selected and button
    /// highlights a two-colour gradient.
    /// </summary>
    public class TestColorTable : ProfessionalColorTable
    {
        public override Color MenuItemBorder { get { return Color.Black; } }
        public override Color MenuBorder { get { return Color.Black; } }
        public override Color ToolStripBorder { get { return Color.Black; } }
        public override Color ToolStripDropDownBackground { get { return Color.Black; } }

        public override Color MenuStripGradientBegin { get { return Color.Black; } }

        public override Color MenuStripGradientEnd { get { return Color.Black; } }

        public override Color ImageMarginGradientBegin { get { return Color.Black; } }

        public override Color ImageMarginGradientEnd { get { return Color.Black; } }

        public override Color MenuItemPressedGradientBegin { get { return System.Drawing.ColorTranslator.FromHtml("#9C4A98"); } }

        public override Color MenuItemPressedGradientEnd { get { return System.Drawing.ColorTranslator.FromHtml("#8F5D5B"); } }

        public override Color MenuItemSelectedGradientBegin { get { return System.Drawing.ColorTranslator.FromHtml("#9C4A98"); } }  
       
        public override Color MenuItemSelectedGradientEnd { get { return System.Drawing.ColorTranslator.FromHtml("#8F5D5B"); } }    
        
        public override Color ButtonSelectedGradientBegin { get { return System.Drawing.ColorTranslator.FromHtml("#9C4A98"); } }   
        
        public override Color ButtonSelectedGradientEnd { get { return System.Drawing.ColorTranslator.FromHtml("#8F5D5B"); } } 
        
        public override Color ButtonPressedGradientBegin { get { return System.Drawing.ColorTranslator.FromHtml("#9C4A98"); } }   
        
        public override Color ButtonPressedGradientEnd { get { return System.Drawing.ColorTranslator.FromHtml("#8F5D5B"); } } 
        
        public override Color ButtonSelectedHighlight { get { return System.Drawing.ColorTranslator.FromHtml("#9C4A98"); } }    

        public override Color ButtonSelectedBorder { get { return Color.Transparent; } }
    }

    /// <summary>
    /// Packs and unpacks files in a layout of two 4-byte sizes followed by BPE data, and launches
    /// external programs.
    /// </summary>
    public class quickbms
    {
        Convertir C = new Convertir();
        /// <summary>
        /// Expects the unpacked size at offset 0 and the packed size at offset 4, the reverse of
        /// their order in memory; BPE.decompress signals failure with null.
        /// </summary>
        public bool descomprimir(string archivo, string output)
        {
            byte[] entrada = File.ReadAllBytes(archivo);
            int size = C.GetIntFrom4Bytes(4, entrada);
            int salida = C.GetIntFrom4Bytes(0, entrada);
            byte[] Buffer2 = new byte[salida];
            // Moves the packed data to the start of the same array; the last eight bytes keep
            // their old contents.
            Array.Copy(entrada, 8, entrada, 0, entrada.Length - 8);
            Buffer2 = BPE.decompress(entrada, size, Buffer2, salida, false);
            if (Buffer2 == null)
            {
                return false;
            }
            else
            {
                // Drops the character after the dot in the extension, so "x.cbin" is written as
                // "x.bin" in the output folder.
                File.WriteAllBytes(System.IO.Path.Combine(output, System.IO.Path.GetFileNameWithoutExtension(archivo)) + System.IO.Path.GetExtension(archivo).Remove(1, 1), Buffer2);
                return true;
            }
        }
        /// <summary>
        /// Writes the packed result beside the input, with "c" added before the old extension:
        /// "a.bin" becomes "a.cbin".
        /// </summary>
        public bool comprimir(string archivo)
        {
            byte[] Buffer = File.ReadAllBytes(archivo);
            // The output buffer is only as large as the input.
            byte[] Buffer2 = new byte[Buffer.Length];
            Buffer = BPE.compress(Buffer, Buffer.Length, Buffer2, Buffer2.Length, false);
            if (Buffer == null)
            {
                return false;
            }
            else
            {
                string output = Path.Combine(Path.GetDirectoryName(archivo), Path.GetFileNameWithoutExtension(archivo)) + ".c" + Path.GetExtension(archivo).Remove(0, 1);
                byte[] file = new byte[Buffer.Length + 8];
                System.Array.Copy(Buffer, 0, file, 8, Buffer.Length);
                byte[] a, b;
                // Reads the input file again to get its length for the header.
                a = C.IntToByteArray(File.ReadAllBytes(archivo).Length);
                b = C.IntToByteArray(Buffer.Length);
                // Header order matches descomprimir: original size first, then packed size, each
                // byte-ordered by Convertir.
                Array.Copy(a, file, 4);
                Array.Copy(b, 0, file, 4, 4);
                File.WriteAllBytes(output, file);
                using (FileStream fs = new FileStream(output, FileMode.Open, FileAccess.ReadWrite))
                {
                    fs.Position = fs.Length;
                    // Pads with zero bytes to a multiple of 16; 8 header bytes plus 37 data bytes
                    // give 45, so three zeros are added for 48.
                    while(fs.Length % 16 != 0)
                    {
                        fs.WriteByte(0);
                    }
                }
                    return true;
            }
        }

        /// <summary>
        /// Converts a fixed file name in the temporary folder from .vag to .wav, so the caller must
        /// write bt3vag.vag there first. The tool's path is relative and resolves against the
        /// current working directory, and the call blocks until the tool exits.
        /// </summary>
        public void vag2wav()
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = @"tools/vag2wav.exe";
            p.StartInfo.Arguments = "\"" + System.IO.Path.GetTempPath() + "bt3vag.vag" + "\" \"" + System.IO.Path.GetTempPath() + "bt3vag.wav" + "\"";
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            p.StartInfo.UseShellExecute = false;
            p.Start();
            p.WaitForExit();
            if (!p.HasExited)
            {
                if (p.Responding)
                {
                    p.CloseMainWindow();
                }
                else
                {
                    p.Kill();
                }
            }
        }

        /// <summary>
        /// Hands the name to the shell, so a document opens in its associated program.
        /// </summary>
        public void StartProcess(string filename)
        {
            System.Diagnostics.Process.Start(filename);
        }
       
    }
}
