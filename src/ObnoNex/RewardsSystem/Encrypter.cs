/*
 * Encrypts and decrypts text with AES in CBC mode, using a 256-bit key derived from a passphrase
 * by PBKDF2-SHA256 and cached per passphrase. Encrypt and Decrypt share one layout: a 16-byte
 * random IV followed by the cipher text. The string methods carry that layout as Base64. The
 * stream methods put a fixed four-byte mark in front of it, and on reading they return unmarked
 * content as plain UTF-8 text. IsEncryptedStream consumes up to four bytes, so the stream's
 * position moves before any later read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ObnoNex.RewardsSystem
{
    /// <summary>
    /// AES (Rijndael with 128-bit blocks) in CBC mode with a 256-bit key drawn from the passphrase.
    /// Strings are encrypted to Base64 of IV + cipher text; files hold a 4-byte mark, the IV and
    /// the cipher text. A stream without the mark is read back as the plain text it is.
    /// </summary>
    public static class Encrypter
    {
        /// <summary>
        /// These bytes open every stream EncryptStream writes, and HasMark compares the start of
        /// the data against them.
        /// </summary>
        private static readonly byte[] FILE_MARK = Encoding.ASCII.GetBytes("ENX1");
        private static readonly byte[] SALT = Encoding.ASCII.GetBytes("ElmeNex.Encrypter.Salt");
        private const int KEY_ITERATIONS = 1000;
        private const int IV_SIZE = 16;

        /// <summary>
        /// Keeps derived keys by passphrase, so the 1000 PBKDF2 iterations run once per distinct
        /// passphrase.
        /// </summary>
        private static readonly Dictionary<string, byte[]> keys = new Dictionary<string, byte[]>();

        private static byte[] KeyFor(string passphrase)
        {
            byte[] key;
            if (!keys.TryGetValue(passphrase, out key))
            {
                // 32 bytes gives the 256-bit AES key. The same passphrase and salt always give the
                // same key, which decryption depends on.
                key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(passphrase), SALT, KEY_ITERATIONS, HashAlgorithmName.SHA256, 32);
                keys.Add(passphrase, key);
            }
            return key;
        }

        private static byte[] Encrypt(byte[] plain, string passphrase)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = KeyFor(passphrase);
                // A fresh random IV on each call makes the same text encrypt differently each
                // time. It is stored in front of the cipher text so Decrypt can recover it.
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(plain, aes.IV, PaddingMode.PKCS7);
                // Bytes 0 to 15 hold the IV and the rest is cipher text. For example, 5 plain
                // bytes pad to one 16-byte block, so the result is 32 bytes.
                byte[] result = new byte[IV_SIZE + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, result, 0, IV_SIZE);
                Buffer.BlockCopy(cipher, 0, result, IV_SIZE, cipher.Length);
                return result;
            }
        }

        /// <summary>
        /// Throws CryptographicException when the data was not encrypted with this passphrase.
        /// </summary>
        private static byte[] Decrypt(byte[] data, int offset, string passphrase)
        {
            // PKCS7 always adds at least one block, so valid data needs the 16-byte IV plus at
            // least 16 bytes of cipher text after offset.
            if (data.Length - offset < IV_SIZE * 2)
            {
                throw new CryptographicException("The data is too short to be encrypted.");
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = KeyFor(passphrase);
                byte[] iv = new byte[IV_SIZE];
                Buffer.BlockCopy(data, offset, iv, 0, IV_SIZE);
                // The cipher text starts after the IV and runs to the end of the array. Invalid
                // padding throws CryptographicException here.
                return aes.DecryptCbc(new ReadOnlySpan<byte>(data, offset + IV_SIZE, data.Length - offset - IV_SIZE), iv, PaddingMode.PKCS7);
            }
        }

        #region Strings
        public static string EncryptRijndael(string plainText, string passphrase)
        {
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(plainText), passphrase));
        }

        public static string DecryptRijndael(string encryptedText, string passphrase)
        {
            return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(encryptedText), 0, passphrase));
        }

        /// <summary>
        /// True when the content is Base64 that decrypts with this passphrase.
        /// </summary>
        public static bool IsEncryptedFileContent(string fileContent, string passphrase)
        {
            if (string.IsNullOrEmpty(fileContent))
            {
                return false;
            }
            try
            {
                // Trim drops surrounding whitespace, such as a trailing newline, before Base64
                // decoding. Bad Base64 (FormatException) and a failed decryption
                // (CryptographicException) both give false.
                DecryptRijndael(fileContent.Trim(), passphrase);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
        #endregion

        #region Streams
        public static void EncryptStream(Stream stream, string data, string passphrase)
        {
            // Null data is encrypted as an empty string, which writes 4 mark bytes, 16 IV bytes
            // and 16 padding bytes, 36 bytes in all.
            byte[] encrypted = Encrypt(Encoding.UTF8.GetBytes(data ?? string.Empty), passphrase);
            stream.Write(FILE_MARK, 0, FILE_MARK.Length);
            stream.Write(encrypted, 0, encrypted.Length);
            stream.Flush();
        }

        public static string DecryptStream(Stream stream, string passphrase)
        {
            // Reads everything from the current position to the end of the stream.
            byte[] data = ReadAll(stream);
            if (!HasMark(data))
            {
                // Content without the mark is returned exactly as it was read.
                return Encoding.UTF8.GetString(data);
            }
            // The offset skips the mark, so Decrypt finds the IV right after it.
            return Encoding.UTF8.GetString(Decrypt(data, FILE_MARK.Length, passphrase));
        }

        /// <summary>
        /// Reads the first bytes of the stream: an encrypted file starts with the mark.
        /// </summary>
        public static bool IsEncryptedStream(Stream stream)
        {
            byte[] head = new byte[FILE_MARK.Length];
            int read = 0;
            int count;
            // Read may return fewer bytes than requested, so the loop repeats until it has four
            // bytes or reaches the end of the stream.
            while (read < head.Length && (count = stream.Read(head, read, head.Length - read)) > 0)
            {
                read += count;
            }
            return read == head.Length && HasMark(head);
        }

        private static bool HasMark(byte[] data)
        {
            // Data shorter than the mark, including empty data, cannot carry it.
            if (data.Length < FILE_MARK.Length)
            {
                return false;
            }
            for (int i = 0; i < FILE_MARK.Length; i++)
            {
                if (data[i] != FILE_MARK[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
        #endregion
    }
}
