using System;

namespace Packing_Tool
{
    /// <summary>
    /// One sound of a .snd bank: where its record sits in the Vagi chunk, where its ADPCM data
    /// starts in the raw sound file, its sample rate, its loop flag and the ADPCM data itself.
    /// </summary>
    class VAGSound
    {
        private int VAGOffset;
        private int VAGPos;
        private int VAGFrequency;
        private bool Looping;
        private byte[] RawVAGData;

        /// <summary>
        /// VAGOffset is the record's offset from the start of the Vagi chunk; VAGPos is the
        /// start of the sound's data in the raw sound file.
        /// </summary>
        public VAGSound(int VAGOffset, int VAGPos, Int16 VAGFrequency, bool Looping, byte[] RawVAGData)
        {
            this.VAGOffset = VAGOffset;
            this.VAGPos = VAGPos;
            // The record keeps the rate in 16 bits without a sign, so rates such as 44100 read
            // right.
            this.VAGFrequency = (UInt16)VAGFrequency;
            this.Looping = Looping;
            this.RawVAGData = RawVAGData;
        }

        public int Header_Offset { get { return VAGOffset; } }
        public int ADPCM_Offset { get { return VAGPos; } }
        public int Frequency { get { return VAGFrequency; } set { VAGFrequency = value; } }
        public bool Loop { get { return Looping; } set { Looping = value; } }
        public byte[] ADPCM { get { return RawVAGData; } }
    }
}
