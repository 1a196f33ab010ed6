/*
 * Static helpers that turn strings into Base64 ciphertext and back using a passphrase. Encrypt and
 * Decrypt use Triple DES in ECB mode, keyed with the MD5 hash of the UTF-8 key. AESEncrypt and
 * AESDecrypt use AES in CBC mode, keyed with the first 16 bytes of the SHA-256 hash of the ASCII
 * key, with a random IV placed before the ciphertext. Each pair must be used together, since the
 * two output formats differ.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace uJOpsWK3254iGNe6623BCbHs6602QhqikoQ
{
    public static class Crypt
    {
        /*
        Encrypted using TripleDESCryptoService - a popular encryption algorithm.
        */
        public static string Encrypt(string value, string _key)
        {
            // Only the key is checked here, and a null or empty key returns null. A null value
            // reaches Encoding.GetBytes, which throws.
            if (!string.IsNullOrEmpty(_key))
            {
                byte[] keyArray = Encoding.UTF8.GetBytes(_key);
                byte[] toEncryptArray = Encoding.UTF8.GetBytes(value);

                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();

                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                // MD5 yields 16 bytes, which Triple DES takes as a two-part key. Decrypt uses the
                // same derivation, so the pair matches.
                tdes.Key = hashmd5.ComputeHash(keyArray);
                // ECB uses no IV, so equal input and key always give equal output. Padding stays
                // at the provider default of PKCS7.
                tdes.Mode = CipherMode.ECB;
                ICryptoTransform cTransform = tdes.CreateEncryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();

                return Convert.ToBase64String(resultArray, 0, resultArray.Length);
            }
            return null;
        }

        /*
        DEcrypted using TripleDESCryptoService - a popular encryption algorithm.
        */
        public static string Decrypt(string value, string _key)
        {
            // Unlike Encrypt, an empty value also returns null. A value that is not valid Base64
            // makes FromBase64String throw.
            if (!string.IsNullOrEmpty(_key) && !string.IsNullOrEmpty(value))
            {
                byte[] keyArray = Encoding.UTF8.GetBytes(_key);
                byte[] toEncryptArray = Convert.FromBase64String(value);

                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();

                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = hashmd5.ComputeHash(keyArray);
                tdes.Mode = CipherMode.ECB;
                ICryptoTransform cTransform = tdes.CreateDecryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();

                return Encoding.UTF8.GetString(resultArray);
            }
            return null;
        }

        public static string AESEncrypt(string data, string key)
        {
            if (!string.IsNullOrEmpty(data) && !string.IsNullOrEmpty(key))
            {
                SHA256 sha = SHA256.Create();
                var hash = sha.ComputeHash(Encoding.ASCII.GetBytes(key));

                // Takes the first 16 of the 32 hash bytes, giving a 128-bit AES key.
                var newKey = new byte[16];
                Array.Copy(hash, newKey, 16);

                var aes = Aes.Create();
                aes.Mode = CipherMode.CBC;
                aes.Key = newKey;
                aes.GenerateIV();

                MemoryStream ms = new MemoryStream();
                // The 16-byte IV is written first so AESDecrypt can read it back. Example: a
                // 5-byte string pads to 16 bytes of ciphertext, so the output is 16 + 16 = 32
                // bytes before Base64.
                ms.Write(aes.IV, 0, aes.IV.Length);
                var encryptor = aes.CreateEncryptor();
                CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
                var buffer = Encoding.UTF8.GetBytes(data);

                cs.Write(buffer, 0, buffer.Length);
                cs.FlushFinalBlock();

                var buff = ms.ToArray();
                ms.Close();
                cs.Close();

                var result = Convert.ToBase64String(buff, 0, buff.Length);
                return result;
            }
            return null;
        }


        public static string AESDecrypt(string data, string key)
        {
            if (!string.IsNullOrEmpty(data) && !string.IsNullOrEmpty(key))
            {
                SHA256 sha = SHA256.Create();
                var hash = sha.ComputeHash(Encoding.ASCII.GetBytes(key));

                var newKey = new byte[16];
                Array.Copy(hash, newKey, 16);

                var aes = Aes.Create();
                aes.Mode = CipherMode.CBC;
                aes.Key = newKey;

                MemoryStream ms = new MemoryStream();
                CryptoStream cs = null;

                string result = string.Empty;

                try
                {
                    var buffer = Convert.FromBase64String(data);
                    var iv = new byte[16];
                    // Reads the IV from the first 16 bytes, matching the layout AESEncrypt writes,
                    // and treats the rest as ciphertext.
                    Array.Copy(buffer, iv, 16);
                    aes.IV = iv;
                    var decryptor = aes.CreateDecryptor();
                    cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write);
                    cs.Write(buffer, 16, buffer.Length - 16);
                    cs.FlushFinalBlock();

                    var buff = ms.ToArray();
                    result = Encoding.UTF8.GetString(buff, 0, buff.Length);
                }
                finally
                {
                    // Both streams are closed even when decoding or decryption throws, and that
                    // exception still reaches the caller.
                    ms.Close();
                    if (cs != null)
                        cs.Close();
                }
                return result;
            }
            return null;
        }

    }
}
