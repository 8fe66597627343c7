/*
 * Encrypts text with AES-GCM under a key derived from a passphrase, and tells whether a DataRow
 * holds real changes.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;

namespace BaseClient
{
    public static class PublicClass
    {
        /// <summary>
        /// 用密钥加密文本（AES-GCM，每次随机 nonce），返回Base64文本：nonce(12) + tag(16) + 密文
        /// </summary>
        public static string Encrypt(string text, string key)
        {
            byte[] plain = Encoding.UTF8.GetBytes(text);
            // Bytes 0–11 hold the nonce, 12–27 the tag, and 28 onward the ciphertext, which is as
            // long as the plaintext; 5 UTF-8 bytes give 33 bytes, or 44 Base64 characters.
            byte[] data = new byte[28 + plain.Length];
            RandomNumberGenerator.Fill(data.AsSpan(0, 12));
            using (AesGcm aes = CreateAes(key))
            {
                aes.Encrypt(data.AsSpan(0, 12), plain, data.AsSpan(28), data.AsSpan(12, 16));
            }
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// 解密 Encrypt 加密的文本，空串返回空串；文本被改动时抛出 CryptographicException
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(text)) return "";
            byte[] data = Convert.FromBase64String(text);
            // Fewer than 28 decoded bytes make this length negative, and the allocation throws.
            byte[] plain = new byte[data.Length - 28];
            using (AesGcm aes = CreateAes(key))
            {
                aes.Decrypt(data.AsSpan(0, 12), data.AsSpan(28), data.AsSpan(12, 16), plain);
            }
            return Encoding.UTF8.GetString(plain);
        }

        private static AesGcm CreateAes(string key)
        {
            // SHA-256 turns any key string into the 32 bytes that AES-256 needs; 16 is the tag
            // size in bytes.
            return new AesGcm(SHA256.HashData(Encoding.UTF8.GetBytes(key)), 16);
        }

        /// <summary>
        /// 判断某行是否新增或已修改
        /// </summary>
        public static bool IsModifyData(DataRow row, string table)
        {
            if (row.RowState == DataRowState.Added) return true;
            // A Modified row counts only if some column really differs, so a value set back to its
            // original gives false.
            if (row.RowState != DataRowState.Modified) return false;
            foreach (DataColumn col in row.Table.Columns)
            {
                if (!Equals(row[col, DataRowVersion.Original], row[col, DataRowVersion.Current])) return true;
            }
            return false;
        }
    }
}
