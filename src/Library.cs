/*
 * Encrypts and decrypts text with AES in the library's default mode and padding, exchanging Base64
 * strings. Both directions use one fixed IV, and the Concept wrappers also fix the key, so the
 * same input always yields the same output and text from EncryptConcept decrypts only with that
 * key.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace ExtratorCustomizados
{
    public class Library
    {
        private static string conceptCriptKey = @"0dcw0FBDquMGgOYSyEMd3ZTpAEWTNt8Tkh2Sm/RpzsQ=";
        private static string base64IV = @"1zHDz64HfdtclcIJ7A7wvg==";
        public static string EncryptConcept(string stringToCompress)
        {
            return EncryptString(conceptCriptKey, stringToCompress);
        }

        public static string DecryptConcept(string stringToDecompress)
        {
            return DecryptString(conceptCriptKey, stringToDecompress);
        }

        /// <summary>
        /// Writes plainText as UTF-8 through an encrypting CryptoStream into memory and
        /// Base64-encodes the resulting bytes; key must be Base64 of a valid AES key length, or
        /// decoding it or setting Key throws.
        /// </summary>
        public static string EncryptString(string key, string plainText)
        {
            byte[] array;
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.IV = Convert.FromBase64String(base64IV);
                aesAlg.Key = Convert.FromBase64String(key);
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                            streamWriter.Write(plainText);
                        // Read only after the writer's using block ends: disposing the writer
                        // closes the CryptoStream, which writes the final padded block, so reading
                        // any earlier would lose the tail of the ciphertext.
                        array = memoryStream.ToArray();
                    }
                }
            }
            return Convert.ToBase64String(array);
        }

        public static string DecryptString(string key, string cipherText)
        {
            // Malformed Base64 throws FormatException here, before any AES work starts.
            byte[] buffer = Convert.FromBase64String(cipherText);
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.IV = Convert.FromBase64String(base64IV);
                aesAlg.Key = Convert.FromBase64String(key);
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                using (MemoryStream memoryStream = new MemoryStream(buffer))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader streamReader = new StreamReader(cryptoStream))
                            return streamReader.ReadToEnd();
                    }
                }
            }
        }
    }
}
