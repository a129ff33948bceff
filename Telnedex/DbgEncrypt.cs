/*
 * Encrypts a string with Triple DES under a fixed key and returns the ciphertext as Base64 text,
 * so identifying values can be masked; null or empty input returns an empty string.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Telnedex
{
    /// <summary>
    /// Support for anonymizing private info (customers can't send us models through outlook if an anti-virus program detects something suspicious).
    /// </summary>
    public class DbgEncrypt
    {
        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            // Null or empty input skips encryption, so callers get "" back, never null.
            string ret = "";

            if (toEncrypt != null && toEncrypt.Length>0)
            {
                string keyString = "REPLACE_WITH_24CHAR_KEY!";
                byte[] keyArray;
                byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

                // With hashing, the key is the 16-byte MD5 digest of the key string; without it,
                // the string's UTF-8 bytes are used directly and must be 16 or 24 bytes long for
                // Triple DES.
                if (useHashing)
                {
                    MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                    keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(keyString));
                }
                else
                    keyArray = UTF8Encoding.UTF8.GetBytes(keyString);

                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                // PKCS7 pads to the 8-byte block size: a 5-byte input becomes one block, giving 12
                // Base64 characters, while an 8-byte input gains a full extra block.
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateEncryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                ret = Convert.ToBase64String(resultArray, 0, resultArray.Length);
            }

            return ret;
        }
    }
}
