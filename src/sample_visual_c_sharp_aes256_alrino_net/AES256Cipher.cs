/*
 * Encrypts and decrypts strings with AES-256 in CBC mode and PKCS7 padding. The key is taken as
 * UTF-8 text, and the ciphertext is passed in and out as Base64. Both methods set identical
 * parameters and build the IV the same way, which is what lets AES_decrypt reverse AES_encrypt
 * when given the same key string.
 */
using System;

using System.Text;
using System.IO;

using System.Security.Cryptography;

namespace sample_visual_c_sharp_aes256_alrino_net
{
     class AES256Cipher
    {
        public string AES_encrypt(string Input, string key)
        {
            var aes = new RijndaelManaged();
            aes.KeySize = 256;
            aes.BlockSize = 128;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            // Setting Key fixes the key length from the byte count, so 32 UTF-8 bytes are needed
            // for the 256-bit size set above.
            aes.Key = System.Text.Encoding.UTF8.GetBytes(key);
            aes.IV = new byte[16];
            var encrypt = aes.CreateEncryptor(aes.Key, aes.IV);
            byte[] encrypted = null;

            // Create the streams used for encryption.
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                // Disposing the CryptoStream writes the final padded block, so ToArray has to run
                // after this inner using ends.
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encrypt, CryptoStreamMode.Write))
                {
                    //Write all data to the stream.
                    byte[] bytes = Encoding.UTF8.GetBytes(Input);
                    csEncrypt.Write(bytes, 0, bytes.Length);
                }
                encrypted = msEncrypt.ToArray();
            }
            // Base64 lets the ciphertext be kept in a string field such as _Secretkey.
            string bytesString = Convert.ToBase64String(encrypted);
            return bytesString;
        }

        public string AES_decrypt(string Input, string key)
        {
            var aes = new RijndaelManaged();
            aes.KeySize = 256;
            aes.BlockSize = 128;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = System.Text.Encoding.UTF8.GetBytes(key);
            aes.IV = new byte[16];
            // With no arguments, this uses the Key and IV already set on aes.
            var decrypt = aes.CreateDecryptor();
            byte[] fromEncrypt = null;
            string plaintext = null;
            using (MemoryStream msDecrypt = new MemoryStream())
            {
                // Works in write mode: ciphertext goes in, plaintext collects in msDecrypt, and
                // the padding is removed when the stream is disposed.
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decrypt, CryptoStreamMode.Write))
                {
                    // Input has to be Base64 as produced by AES_encrypt.
                    byte[] encryptedBytes = Convert.FromBase64String(Input);
                    csDecrypt.Write(encryptedBytes, 0, encryptedBytes.Length);
                }
                fromEncrypt = msDecrypt.ToArray();

                // Decoded as UTF-8 to match the encoding used in AES_encrypt.
                plaintext = Encoding.UTF8.GetString(fromEncrypt);
            }
            return plaintext;

        }
       

    }
}
