/*
 * Extension methods for hashing a byte array, turning a short array into raw bytes, and joining
 * any array's elements into one delimited string; the methods share no state.
 */
using System;
using System.Linq;
using System.Text;


namespace Telnedex.Extensions
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Runs FNV-1a over each byte, then mixes the bits further with shifts; an empty array
        /// returns just the mixed starting value.
        /// </summary>
        public static int GetArrayHashCode(this byte[] byteArray)
        {
            const int FNV32_INITIAL = -2128831035;
            const int FNV32_PRIME = 16777619;
            int hash = FNV32_INITIAL;
            for (int i = 0; i < byteArray.Length; i++)
                hash = unchecked((hash ^ byteArray[i]) * FNV32_PRIME);
            hash += hash << 13;
            hash ^= hash >> 7;
            hash += hash << 3;
            hash ^= hash >> 17;
            hash += hash << 5;
            return hash;
        }

        public static byte[] ToByteArray(this short[] inputArray)
        {
            // Each element takes two bytes, so three shorts give six bytes; BitConverter sets the
            // byte order, so on little-endian hardware 1 becomes 0x01 0x00.
            int byteArraySize = inputArray.Length * sizeof(short);
            byte[] outputArray = new byte[byteArraySize];
            int byteArrayIndex = 0;
            byte[] shortBytes;
            foreach (short value in inputArray)
            {
                shortBytes = BitConverter.GetBytes(value);
                Array.Copy(shortBytes, 0, outputArray, byteArrayIndex, sizeof(short));
                byteArrayIndex += sizeof(short);
            }
            return outputArray;
        }

        public static string ToStringDelimited(this Array list)
        {
            StringBuilder list_str = new StringBuilder();
            bool first = true;
            foreach (object i in list)
            {
                // Puts the current culture's list separator before every element except the first;
                // an empty array gives an empty string.
                if (!first)
                    list_str.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                else
                    first = false;
                list_str.Append(i.ToString());
            }
            return list_str.ToString();
        }
    }
}
