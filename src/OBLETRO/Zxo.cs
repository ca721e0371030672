using System.IO;
using System.Security.Cryptography;

namespace OBLETRO
{
    /// <summary>
    /// The save file's cipher: AES with a key drawn from the given key bytes. EN puts a fresh IV
    /// before the data; DE takes it off and undoes EN.
    /// </summary>
    public static class Zxo
    {
        public static byte[] OBLETRO_EN(byte[] data, byte[] key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(key);
                aes.GenerateIV();
                using (MemoryStream output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    byte[] encrypted = aes.EncryptCbc(data, aes.IV);
                    output.Write(encrypted, 0, encrypted.Length);
                    return output.ToArray();
                }
            }
        }

        public static byte[] OBLETRO_DE(byte[] data, byte[] key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(key);
                byte[] iv = new byte[16];
                System.Array.Copy(data, iv, iv.Length);
                return aes.DecryptCbc(new System.ReadOnlySpan<byte>(data, iv.Length, data.Length - iv.Length), iv);
            }
        }
    }
}
