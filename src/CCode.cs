namespace Packing_Tool
{
    /// <summary>
    /// Static access to the Convertir and FileManager helpers, for the parts that import it with
    /// "using static Packing_Tool.CCode".
    /// </summary>
    internal static class CCode
    {
        private static readonly Convertir C = new Convertir();
        internal static readonly FileManager FCode = new FileManager();

        public static byte[] processArray(byte[] _array) => C.processArray(_array);
        public static float ByteToFloat(byte[] byteArray, int startIndex) => C.ByteToFloat(byteArray, startIndex);
        public static bool[] ByteToBoolArray(byte[] _Array, int pointer) => C.ByteToBoolArray(_Array, pointer);
        public static int GetIntFrom4Bytes(int index, byte[] MainSource) => C.GetIntFrom4Bytes(index, MainSource);
        public static int GetIntFromByteArray(byte[] Source) => C.GetIntFromByteArray(Source);
    }
}
