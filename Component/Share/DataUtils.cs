using System;

namespace Component.Share
{
    /// <summary>
    /// Helpers for showing raw data.
    /// </summary>
    public static class DataUtils
    {
        /// <summary>
        /// The first len bytes as upper-case hex pairs separated by spaces, e.g. "00 00 F4 41".
        /// </summary>
        public static string HexStr(byte[] data, int len)
        {
            return BitConverter.ToString(data, 0, len).Replace('-', ' ');
        }
    }
}
