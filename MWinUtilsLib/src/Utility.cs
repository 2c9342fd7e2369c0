/*
 * Provides helpers for controller messages and stored secrets. It converts text to bytes in
 * Windows code page 1252, computes a one-byte checksum, frames a message with that checksum and an
 * end marker, and validates a received frame against the checksum. ValidateCheckSum undoes the
 * layouts that AddCheckSumEOT produces, including the doubled 0x01 escape. The file also encrypts
 * and decrypts with TripleDES under a key hashed from a passphrase, concatenates byte arrays and
 * converts non-negative numbers to and from base 36.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace MWinUtilsLib
{
    public static class Utility
    {
        /// <summary>
        /// Digit alphabet for base 36: a character's index is its digit value, and only lower-case
        /// letters are present.
        /// </summary>
        private const string CharList =
    "0123456789abcdefghijklmnopqrstuvwxyz";


        #region "Encoding & CheckSum utility for message passing between PC & Controllers"


        /// <summary>
        /// Code page 1252 is single-byte, so each character becomes one byte and string lengths
        /// equal byte counts.
        /// </summary>
        private static int ENCODING_CODEPAGE = 1252;

        public static string GetStringFromBytes(byte[] bytes, int index, int count)
        {

            return Encoding.GetEncoding(ENCODING_CODEPAGE).GetString(bytes, index, count);

        }

        public static byte[] GetBytesFromString(string str)
        {
            return Encoding.GetEncoding(ENCODING_CODEPAGE).GetBytes(str);
        }




        /// <summary>
        /// Computes checksum over given body of data 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte GetCheckSum(string data, int length)
        {
            byte chkSum = 0;
            // Only the first length characters are summed, and Substring throws if length exceeds
            // the string.
            byte[] bytes = GetBytesFromString(data.Substring(0, length));
            for (int i = 0; i < bytes.Length; i++)
            {
                chkSum = (byte)(chkSum + bytes[i]);
            }

            // Two's complement negation makes data plus checksum sum to 0 modulo 256. Example:
            // bytes 0x10 and 0x20 sum to 0x30, giving 0xD0, and 0x30 + 0xD0 = 0x100.
            return (byte)(~(chkSum) + 1);
        }

        public static byte GetCheckSum(byte[] data, int length)
        {
            byte chkSum = 0;
            for (int i = 0; i < length; i++)
            {
                chkSum = (byte) (chkSum + (data[i]));
            }

            return (byte)(~(chkSum) + 1);
        }

        /// <summary>
        /// Appends the checksum of the whole array and an end marker. Without binarySupport the
        /// frame ends with [checksum, 0x04]. With it, the frame ends with [checksum, 0x01, 0x04],
        /// and a checksum of 0x01 is written twice so it cannot be taken for the 0x01 of the
        /// marker.
        /// </summary>
        public static byte[] AddCheckSumEOT(byte[] data, bool binarySupport= false)
        {
            int count = data.Length;
            byte[] newData = null;
            byte chksum = GetCheckSum(data, data.Length);

            if (binarySupport)
            {
                // If checksum is 0x01 add 0x01 byte to escape it.
                int escape = (chksum == 0x01) ? 1 : 0;
                newData = new byte[count + escape + 3];
                data.CopyTo(newData, 0);
                newData[count] = chksum;
                // When escape is 1 this writes the second copy of 0x01; when it is 0 it rewrites
                // the same slot.
                newData[count + escape] = chksum;
                newData[count + escape + 1] = 0x01;
                newData[count + escape + 2] = 0x04;
            }
            else
            {
                newData = new byte[count + 2];
                data.CopyTo(newData, 0);
                newData[count] = chksum;
                newData[count + 1] = 0x04;
            }

            return newData;
        }

        /// <summary>
        /// Uses the same layouts as the byte-array overload, built as a string: the trailer bytes
        /// are turned back into characters through code page 1252 and appended to the input.
        /// </summary>
        public static string AddCheckSumEOT(string data, bool binarySupport = false)
        {
            StringBuilder buffer = new StringBuilder();
            
            byte[] bufferData = null;

            buffer.Append(data);

            byte chkSum = GetCheckSum(data, data.Length);
            int count = 0;
            if (binarySupport)
            {
                // If checksum is 0x01 add 0x01 byte to escape it.
                if(chkSum == 0x01)
                {
                    // A checksum of 0x01 is written as 0x01 0x01. The array has room for four
                    // bytes, and count tracks how many are used.
                    bufferData = new byte[4];
                    bufferData[count++] = 0x01;
                    bufferData[count++] = 0x01;
                }
                else
                {
                    bufferData = new byte[3];
                    bufferData[count++] = chkSum;
                }

                // append EOF 
                bufferData[count++] = 0x01;
                bufferData[count++] = 0x04;
                
                buffer.Append(GetStringFromBytes(bufferData, 0, count));
            }
            else
            {
                bufferData = new byte[2];
                bufferData[0] = chkSum;
                bufferData[1] = 0x04;
                buffer.Append(GetStringFromBytes(bufferData, 0, 2));
            }


            return buffer.ToString();
        }

        /// <summary>
        /// checks whether received resposne string is valid, by checksum
        /// </summary>
        /// <param name="data"></param>
        /// <param name="checkEOF"></param>
        /// <returns></returns>
        public static bool ValidateCheckSum(string data, bool checkEOF = false )
        {
            byte[] buffer = GetBytesFromString(data);
            int validatedDataLength = 0;
            return ValidateCheckSum(buffer, out validatedDataLength, checkEOF);
        }

        public static bool ValidateCheckSum(string data, out int validatedDataLength, bool checkEOF = false )
        {
            byte[] buffer = GetBytesFromString(data);

            return ValidateCheckSum(buffer, out validatedDataLength, checkEOF);
        }
        

        public static bool ValidateCheckSum(byte[] data, bool checkEOF = false)
        {
            int validatedDataLength = 0;
            return ValidateCheckSum(data, out validatedDataLength, checkEOF);
        }

        /// <summary>
        /// Returns whether the checksum matches. It reports in validatedDataLength the index of the
        /// checksum byte, which equals the length of the data that byte covers. Without checkEOF
        /// the last byte is taken as the checksum of all bytes before it, and an empty array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static bool ValidateCheckSum(byte[] data, out int validatedDataLength, bool checkEOF = false)
        {
            bool returnresult = false;

            validatedDataLength = data.Length;
            //Checking if EOF is there , remove it and its checksum
            if (checkEOF)
            {

                int dataLength = validatedDataLength - 1;
                bool eofFound = false;
                // Scans backwards for the 0x01 0x04 end marker. If the last byte is 0x04, the
                // first pass always stops: either 0x01 precedes it, or the short [checksum, 0x04]
                // form is assumed. Otherwise earlier bytes are searched, and anything after a
                // found marker is ignored.
                for (int i = dataLength; i >= 2; i--)
                {
                    if ((data[i] == 0x04) && (data[i - 1] == 0x01))
                    {
                        // Example: for [5 data bytes, chk, 0x01, 0x04] the marker ends at index 7,
                        // so the checksum sits at index 5 and covers 5 bytes.
                        validatedDataLength = i - 2;

                        // Collapses the doubled 0x01 escape by moving the checksum index back to
                        // the first 0x01. This writes into the array passed in.
                        if (((validatedDataLength - 1) > 1) && (data[validatedDataLength - 1] == 1) && (data[validatedDataLength] == 1))
                        {
                            data[validatedDataLength - 1] = data[validatedDataLength];
                            validatedDataLength = validatedDataLength - 1;
                        }
                        eofFound = true;
                        break;
                    }
                    else if (data[dataLength] == 0x04)
                    {
                        validatedDataLength = dataLength - 1;
                        eofFound = true;
                        break;
                    }
                }

                if (eofFound)
                {
                    if (GetCheckSum(data, validatedDataLength) == data[validatedDataLength])
                    {
                        returnresult = true;
                    }
                }
                else
                {
                    // With no end marker, which includes arrays shorter than three bytes, the
                    // result is true without any checksum test.
                    returnresult = true;
                }

            }
            else
            {
                if (GetCheckSum(data, data.Length - 1) == data[data.Length - 1])
                {
                    returnresult = true;
                }
            }

            return returnresult;
        }

        #endregion

      
        #region Password encryption


        /// <summary>
        /// Returns null for an empty array; otherwise encrypts the first length bytes. Array.Copy
        /// throws if length exceeds the array.
        /// </summary>
        public static Object EncryptData(byte[] data, int length, string privatekey, bool encodeString)
        {
            if (data.Length == 0)
            {
                return null;
            }
            else
            {
                byte[] src = new byte[length];
                Array.Copy(data, src, length);

                return Encrypt(src, privatekey, encodeString);
            }

        }

        /// <summary>
        /// Text becomes bytes through code page 1252 before encryption. Null or empty text yields
        /// string.Empty rather than ciphertext.
        /// </summary>
        public static Object EncryptData(string data, string privatekey, bool encodeString)
        {
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }
            else
            {
            
                return Encrypt(GetBytesFromString(data), privatekey, encodeString); 
            }

        }

        /// <summary>
        /// The key is the 16-byte MD5 hash of the UTF-8 passphrase, used as a two-key TripleDES key
        /// in ECB mode with PKCS7 padding, so equal passphrases give equal keys. The result is
        /// either a Base64 string or the raw bytes, so callers must cast the returned object.
        /// </summary>
        private static Object Encrypt(byte[] dataToEncrypt, string privatekey, bool encodeString)
        {
            byte[] src;

            UTF8Encoding encoding = new UTF8Encoding();
            MD5CryptoServiceProvider CSP = new MD5CryptoServiceProvider();

            byte[] keyArray = CSP.ComputeHash(encoding.GetBytes(privatekey));

            TripleDESCryptoServiceProvider tDESAlgorithm = new TripleDESCryptoServiceProvider();
            tDESAlgorithm.Key = keyArray;
            tDESAlgorithm.Mode = CipherMode.ECB;
            tDESAlgorithm.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tDESAlgorithm.CreateEncryptor();

            try
            {
                 src = cTransform.TransformFinalBlock(dataToEncrypt, 0, dataToEncrypt.Length);
            }
            finally
            {
                tDESAlgorithm.Clear();
                CSP.Clear();
            }
            
            
            if (encodeString)
            {
                return Convert.ToBase64String(src);
            }
            else
            {
                return src;
            }

        }


        /// <summary>
        /// Decrypt the given data with the given key
        /// </summary>
        /// <param name="content"></param>
        /// <param name="privateKey"></param>
        /// <param name="returnArray"></param>
        /// <returns></returns>
        public static Object DecryptData(byte[] content, string privateKey, bool returnArray = false)
        {
            byte[] src;

            UTF8Encoding encoding = new UTF8Encoding();
            
            MD5CryptoServiceProvider CSP = new MD5CryptoServiceProvider();

            byte[] keyArray = CSP.ComputeHash(encoding.GetBytes(privateKey));


            TripleDESCryptoServiceProvider tDESAlgorithm = new TripleDESCryptoServiceProvider();
            tDESAlgorithm.Key = keyArray;
            tDESAlgorithm.Mode = CipherMode.ECB;
            tDESAlgorithm.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tDESAlgorithm.CreateDecryptor();
            try
            {
                src = cTransform.TransformFinalBlock(content, 0, content.Length);
            }
            finally
            {
                tDESAlgorithm.Clear();
                CSP.Clear();
            }
            
            if ( returnArray)
            {
                return src;
            }
            else
            {
                return encoding.GetString(src);
            }
               
        }
        #endregion

        /// <summary>
        /// get length number of bytes of array2 appneded to the array1
        /// </summary>
        /// <param name="array1"></param>
        /// <param name="array2"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] AppendArray(byte[] array1, byte[] array2, int length)
        {
            byte[] buffer = null;
            int array1_Len = 0;
            if ( array1 != null)
            {
                array1_Len = array1.Length;
            }
            buffer = new byte[array1_Len + length];

            if (array1 != null)
            {
                Array.Copy(array1, buffer, array1_Len);
            }
            Array.Copy(array2, 0, buffer, array1_Len, length);

            return buffer;
        }

        public static string ToBase36(long input)
        {
            if (input < 0)
                throw new ArgumentOutOfRangeException("input", input,
                    "input cannot be negative");

            char[] clistarr = CharList.ToCharArray();
            // Digits come out least significant first, and the stack hands them back most
            // significant first.
            var result = new Stack<char>();
            // The do-while makes 0 still yield "0". Example: 71 pushes 'z' (71 % 36 = 35), then
            // '1', giving "1z".
            do
            {
                result.Push(clistarr[input % 36]);
                input /= 36;
            } while (input != 0);
            return new string(result.ToArray());
        }

        public static long FromBase36(string input)
        {
            if (input == null || input.Length == 0)
                return 0;

            bool isneg = false;

            if (input[0] == '-')
            { isneg = true; input = input.Substring(1); }

            // Lower-casing lets upper-case digits match CharList, and reversing makes pos the
            // power of 36 for each digit. Example: "1Z" gives 35 + 1 * 36 = 71.
            var reversed = input.ToLower().Reverse();
            long result = 0;
            int pos = 0;
            foreach (char c in reversed)
            {
                int cIndex = CharList.IndexOf(c);
                // Any character outside the alphabet makes the whole result 0.
                if (cIndex == -1)
                {
                    result = 0;
                    break;
                }

                result += cIndex * (long)Math.Pow(36, pos);
                pos++;
            }

            if (isneg)
            {
                result *= -1;
            }
            return result;
        }


    }
}
