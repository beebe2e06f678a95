/*
 * Turns a password into a hex string using AES with a key derived from a server salt and a client
 * salt, and also creates random 64-bit salts. Nothing random enters EncryptPasswort, so the same
 * password and salt pair always give the same string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Scada.WebEngine.CryptShared
{
    public class PasswordCrypt
    {
        public static ulong GetNewSalt()
        {
            using (var random = new RNGCryptoServiceProvider())
            {
                var salt = new byte[8];
                random.GetBytes(salt);
                // The eight random bytes are read in the machine's byte order.
                return BitConverter.ToUInt64(salt, 0);
            }
        }

        private static string GetHexString(ulong salt)
        {
            // Produces 16 lowercase, zero-padded hex digits, so 255 becomes "00000000000000ff" and
            // the joined key input is always 32 characters.
            return string.Format("{0:x16}",salt);
        }

        public static string EncryptPasswort(string password, ulong serverSalt, ulong clientSalt)
        {
            var strServerSalt = GetHexString(serverSalt);
            var strclientSalt = GetHexString(clientSalt);
            return EncryptPasswort(password, strServerSalt, strclientSalt);
        }
    

        public static string EncryptPasswort(string password, string strServerSalt, string strclientSalt)
        {
            byte[] initialisationVector ={
                                                     0x7, 0x7, 0x7, 0x7,
                                                     0x7, 0x7, 0x7, 0x7,
                                                     0x7, 0x7, 0x7, 0x7,
                                                     0x7, 0x7, 0x7, 0x7
                                                 };


            var keyinput = strServerSalt + strclientSalt;
            byte[] keyinputbytes = Encoding.Unicode.GetBytes(keyinput);

            using (var sha1 = SHA1.Create())
            {
                // The first round hashes the 64 UTF-16 bytes of the joined salts, and each later
                // round hashes the previous 20-byte SHA-1 result.
                for (var i = 0; i < 102; i++)
                {
                    keyinputbytes = sha1.ComputeHash(keyinputbytes);
                }
            }
            // Keeps the first 16 of the 20 hash bytes to fit the 128-bit key.
            Array.Resize(ref keyinputbytes, 16);


            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                aes.KeySize = 128;
                aes.Key = keyinputbytes;
                aes.IV = initialisationVector;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                var plainTextBytes = Encoding.Unicode.GetBytes(password);
                // PKCS7 always pads to the next multiple of 16 bytes. So "abc" (6 UTF-16 bytes)
                // gives 16 bytes, or 32 hex characters, and an 8-character password (16 bytes)
                // gives 32 bytes.
                byte[] encryptedBytes = aes.CreateEncryptor().TransformFinalBlock(plainTextBytes, 0, plainTextBytes.Length);

                var hex = new StringBuilder(encryptedBytes.Length * 2);

                foreach (byte b in encryptedBytes)
                    hex.AppendFormat("{0:x2}", b);

                return hex.ToString();
            }
        }
    }

    public class KeysForAutologin
    {
        public static readonly ulong ServerHash = 0UL;
        public static readonly ulong ClientHash = 0UL;
    }
}
