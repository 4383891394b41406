/*
 * Turns a hex string into bytes two digits at a time, so "0A1F" gives {0x0A, 0x1F}.
 */
using System;

namespace WinDasControl
{
    public static class Funtions
    {
        public static Byte[] StringToByteArray(String hexstring)
        {
            Byte[] returnData = new Byte[hexstring.Length / 2];
            for (int index = 0, ArrayIndex = 0; index < hexstring.Length; index += 2, ArrayIndex++)
                returnData[ArrayIndex] = Convert.ToByte(hexstring.Substring(index, 2), 16);

            return returnData;
        }
    }
}
