using System.Security.Cryptography;
using Microsoft.AspNetCore.Cryptography.KeyDerivation;

namespace HMITicket.Business
{
    /// <summary>
    /// A collection of methods to encrypt/decrypt data according to the rules set by the Caravanas API
    /// </summary>
    public static class CaravanasEncrypt
    {
        public const int SALT_SIZE = 0;
        public const int HASH_SIZE = 64;
        public const int ITERATIONS = 100;

        #region Derive Key and IV

        public static void DeriveKeyAndIV(byte[] data, byte[] salt, int count, out byte[] key, out byte[] iv)
        {
            List<byte> concat = new();
            byte[] result = new byte[0];

            int totalLength = data.Length + (salt != null ? salt.Length : 0);
            byte[] input = new byte[totalLength];

            Buffer.BlockCopy(data, 0, input, 0, data.Length);
            if (salt != null)
            {
                Buffer.BlockCopy(salt, 0, input, data.Length, salt.Length);
            }

            SHA1 messageDigest = SHA1.Create();

            result = messageDigest.ComputeHash(input);
            for (int i = 1; i < count; i++)
            {
                result = messageDigest.ComputeHash(result);
            }
            concat.AddRange(result);

            while (concat.Count < 48)
            {
                // parsing the password and salt (and the previous hash)
                totalLength = result.Length + data.Length + (salt != null ? salt.Length : 0);
                input = new byte[totalLength];

                Buffer.BlockCopy(result, 0, input, 0, result.Length);
                Buffer.BlockCopy(data, 0, input, result.Length, data.Length);
                if (salt != null)
                {
                    Buffer.BlockCopy(salt, 0, input, result.Length + data.Length, salt.Length);
                }

                result = messageDigest.ComputeHash(input);
                for (int j = 1; j < count; j++)
                {
                    result = messageDigest.ComputeHash(result);
                }
                concat.AddRange(result);
            }

            // make sure the messagedigest is cleared
            messageDigest.Clear();

            key = new byte[32];
            iv = new byte[16];
            concat.CopyTo(0, key, 0, 32);
            concat.CopyTo(32, iv, 0, 16);
        }

        #endregion

        #region Decrypt

        /// <summary>
        /// A method to decrypt data encrypted with a password using the conventions used in a USB Card
        /// </summary>
        /// <param name="password">A string containing the idCategoria</param>
        /// <param name="token">A string containing the card data</param>
        public static string Decrypt(string password, string token)
        {
            byte[] key;
            byte[] iv;

            CreateHash(password, out key, out iv);

            return Decrypt(token, key, iv);
        }

        /// <summary>
        /// A method to encrypt data using a password using the conventions used in a USB Card
        /// </summary>
        /// <param name="password">A string containing the idCategoria</param>
        /// <param name="data">A string containing the card data</param>
        public static string Encrypt(string password, string data)
        {
            byte[] key;
            byte[] iv;

            CreateHash(password, out key, out iv);

            return Encrypt(data, key, iv);
        }

        #endregion

        public static void CreateHash(string input, out byte[] passHash, out byte[] iv)
        {
            byte[] salt = new byte[SALT_SIZE];
            byte[] tmpHash = KeyDerivation.Pbkdf2(
                password: input,
                salt: salt,
                prf: KeyDerivationPrf.HMACSHA512,
                iterationCount: ITERATIONS,
                numBytesRequested: 48);

            passHash = new byte[32];
            iv = new byte[16];
            Array.Copy(tmpHash, 0, passHash, 0, 32);
            Array.Copy(tmpHash, 32, iv, 0, 16);
        }

        public static string Decrypt(string cipherData, byte[] key, byte[] iv)
        {
            try
            {
                // Create an RijndaelManaged object with the specified key and IV.
                using (RijndaelManaged rijAlg = new RijndaelManaged())
                {
                    rijAlg.Key = key;
                    rijAlg.IV = iv;
                    rijAlg.Mode = CipherMode.CBC;

                    // Create a decryptor to perform the stream transform.
                    // Create the streams used for decryption.
                    using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(cipherData)))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, rijAlg.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                        {
                            var streamReader = new StreamReader(csDecrypt);
                            return streamReader.ReadToEnd();
                        }
                    }
                }
            }

            catch (CryptographicException e)
            {
                Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
                return null;
            }
        }

        public static string Encrypt(string data, byte[] key, byte[] iv)
        {
            byte[] encryptedBytes;

            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;

                aes.Mode = CipherMode.CBC;

                // Create an encryptor to perform the stream transform.
                var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(data);
                    }

                    encryptedBytes = msEncrypt.ToArray();
                }
            }

            // Return the encrypted bytes from the memory stream.
            return Convert.ToBase64String(encryptedBytes);
        }
    }
}
