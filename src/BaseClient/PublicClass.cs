using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;

namespace BaseClient
{
    public static class PublicClass
    {
        /// <summary>
        /// 用密钥加密文本，返回Base64文本
        /// </summary>
        public static string Encrypt(string text, string key)
        {
            using (Aes aes = CreateAes(key))
            {
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV));
            }
        }

        /// <summary>
        /// 解密 Encrypt 加密的文本，空串返回空串
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(text)) return "";
            using (Aes aes = CreateAes(key))
            {
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), aes.IV));
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(key));
            return aes;
        }

        /// <summary>
        /// 判断某行是否新增或已修改
        /// </summary>
        public static bool IsModifyData(DataRow row, string table)
        {
            if (row.RowState == DataRowState.Added) return true;
            if (row.RowState != DataRowState.Modified) return false;
            foreach (DataColumn col in row.Table.Columns)
            {
                if (!Equals(row[col, DataRowVersion.Original], row[col, DataRowVersion.Current])) return true;
            }
            return false;
        }
    }
}
