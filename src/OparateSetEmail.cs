/*
 * Loads and saves the mail-sending settings row for the current organization, keeping the password
 * encrypted in the database. RetrieveRow returns the stored row with EmailPwd decrypted, or a new
 * unsaved row with defaults when none exists. SaveData writes the table through ReturnSaveSql,
 * then overwrites EmailPwd separately with the encrypted form of the password the caller passes.
 */
using System;
using System.Data;
using BaseClient;

namespace SettingLogic
{
    public class OparateSetEmail
    {

        #region  //获取单个邮箱设置

        public DataTable RetrieveRow()
        {

            string vsql = "select * from dmSetEmail where orgid =" + BaseOp.Orgid.ToString();

            DataTable rs = BaseOp.ReturnDataTable(vsql);

            // With no stored row, a prefilled row is added but not saved; its key comes from
            // GetTableId and its password stays empty.
            if (rs.Rows.Count == 0)
            {

                DataRow row = rs.NewRow();

                long lngTableId;
                lngTableId = BaseOp.GetTableId("dmSetEmail");

                row["orgid"] = BaseOp.Orgid;
                row["SetEmailId"] = lngTableId;
                row["SmtpServerPort"] = 0;
                row["SenderServerAddress"] = "smtp.qq.com";
                row["Sendername"] = "";
                row["Sortno"] = "1";

                rs.Rows.Add(row);
            }
            else
            {

                // Only the first row is decrypted, with the key from application settings, so the
                // table then holds the plain password; SaveData therefore writes the password in a
                // separate update.
                string strPwd = rs.Rows[0]["EmailPwd"].ToString();

                rs.Rows[0]["EmailPwd"] = PublicClass.Decrypt(strPwd, Properties.Settings.Default.EmailPasswordKey);
            }

            return rs;
        }
        #endregion

        #region 保存
        public int SaveData(DataTable arg_table, string arg_emailpwd, long arg_Setemailid)
        {

            string strsql = "";

            int intret = 0;

            strsql = BaseOp.ReturnSaveSql(arg_table, "dmSetEmail", "SetEmailId");

            if (strsql.Length > 0)
            {
                try
                {

                    intret = BaseOp.ExcSql(strsql);

                    if (intret > 0)
                    {
                        arg_table.AcceptChanges();
                        // The password is encrypted with the same key RetrieveRow decrypts with,
                        // and its quotes are doubled. This update runs after AcceptChanges, so if
                        // it throws, the catch returns -1 even though the row is already saved.
                        string strupdate = "update dmSetEmail set EmailPwd= '" + SqlText(PublicClass.Encrypt(arg_emailpwd, Properties.Settings.Default.EmailPasswordKey)) + "' where SetEmailId=" + arg_Setemailid.ToString();
                        BaseOp.ExcSql(strupdate);

                        BaseOp.OpenSaved();
                    }
                }
                catch (Exception)
                {

                    intret = -1;
                }

            }

            return intret;
        }

        #endregion

        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
