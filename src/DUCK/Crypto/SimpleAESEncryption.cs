/*
 * Encrypts and decrypts text with AES under a key made straight from a password string, and passes
 * both ciphertext and IV around as Base64. Encrypt draws a fresh IV and returns it with the
 * ciphertext. Either Decrypt overload needs that same IV and password back. Both directions turn
 * the password into key bytes the same way, by fitting its UTF-8 bytes to the algorithm's key
 * length.
 */
using System;
using System.Security.Cryptography;
using System.Text;


namespace DUCK.Crypto
{
    public static class SimpleAESEncryption
    {
        /// <summary>
        /// Both fields hold Base64 text. The IV must travel with the ciphertext, because decryption
        /// cannot recover the text without it.
        /// </summary>
        public struct AESEncryptedText
        {
            public string IV;
            public string EncryptedText;
        }

        public static AESEncryptedText Encrypt(string plainText, string password)
        {
            using (Aes algorithm = Aes.Create())
            {
                // A new random IV on each call means the same text and password encrypt to
                // different ciphertext.
                algorithm.GenerateIV();
                algorithm.Key = ConvertToKeyBytes(algorithm, password);

                byte[] textBytes = Encoding.UTF8.GetBytes(plainText);
                using ICryptoTransform transform = algorithm.CreateEncryptor();
                byte[] encryptedBytes = transform.TransformFinalBlock(textBytes, 0, textBytes.Length);

                AESEncryptedText result = new AESEncryptedText();
                result.IV = Convert.ToBase64String(algorithm.IV);
                result.EncryptedText = Convert.ToBase64String(encryptedBytes);
                return result;
            }
        }

        public static string Decrypt(AESEncryptedText encryptedText, string password)
        {
            return Decrypt(encryptedText.EncryptedText, encryptedText.IV, password);
        }

        public static string Decrypt(string encryptedText, string iv, string password)
        {
            using (Aes algorithm = Aes.Create())
            {
                byte[] ivBytes = Convert.FromBase64String(iv);
                byte[] encryptedBytes = Convert.FromBase64String(encryptedText);
                using ICryptoTransform transform = algorithm.CreateDecryptor(ConvertToKeyBytes(algorithm, password), ivBytes);

                byte[] textBytes = transform.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                return Encoding.UTF8.GetString(textBytes);
            }
        }

        private static byte[] ConvertToKeyBytes(SymmetricAlgorithm algorithm, string password)
        {
            // GenerateKey is called only so the default key length can be read; the returned bytes
            // replace the key it makes.
            algorithm.GenerateKey();
            byte[] keyBytes = Encoding.UTF8.GetBytes(password);
            int keySize = algorithm.Key.Length;
            // Password bytes are cut or zero-padded to the key length. With a 32-byte key, the
            // 5-byte password "REBFN" fills the first five bytes and 27 zeros follow. A 40-byte
            // password keeps only its first 32 bytes.
            if (keyBytes.Length != keySize)
            {
                byte[] newArray = new byte[keySize];
                Array.Copy(keyBytes, newArray, Math.Min(keyBytes.Length, newArray.Length));
                keyBytes = newArray;
            }

            return keyBytes;
        }
    }
}
