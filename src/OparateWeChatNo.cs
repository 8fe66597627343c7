/*
 * Lists, looks up and saves rows of RegWeChatNo, sorting lists newest first by CreateTime.
 */
using System;
using System.Data;
using BaseClient;
using System.Data.SqlClient;

namespace SettingLogic
{
    public class OparateWeChatNo
    {
        public DataTable RetrieveList(string arg_where)
        {
            string ls_SQL;
            ls_SQL = "select * from RegWeChatNo " + arg_where + " order by RegWeChatNo.CreateTime desc";
            return BaseOp.ReturnDataTable(ls_SQL);
        }

        public DataTable Retrieve(string arg_WeChatNo)
        {
            string ls_SQL;
            // Finds rows whose Text equals the given number, with single quotes doubled to keep it
            // inside the SQL literal.
            ls_SQL = "select * from RegWeChatNo where Text='" + (arg_WeChatNo ?? "").Replace("'", "''") + "'";
            return BaseOp.ReturnDataTable(ls_SQL);
        }

        public int SaveData(DataTable RegWeChatNo)
        {
            //保存
            return BaseOp.PublicSaveData(RegWeChatNo, "RegWeChatNo", "RegWeChatNoID");
        }
    }
}
