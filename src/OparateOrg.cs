/*
 * Reads and writes rows of the orgcs table through the static BaseClient.BaseOp helper, which runs
 * SQL text and returns values, tables or data sets. InsertRow and RetrieveRow return a DataSet
 * whose first table a caller edits and then passes to SaveData, which turns that table's changes
 * into SQL keyed on orgid. RetrieveList narrows its listing with CreateWhere, which reads the
 * operator's data range and organisation from BaseOp.
 */
using System;
using System.Data;
namespace SettingLogic
{
   public class OparateOrg
    {
        /// <summary>
        /// Adds an orgid filter only when the operator's data range equals the case label; any
        /// other value returns arg_where unchanged. With Orgid 7 and an empty arg_where, the result
        /// is " and orgid=7".
        /// </summary>
        private string  CreateWhere(string arg_where)
        {
            string lstrSql = "";
            string lstrDatarang = BaseClient.BaseOp.Datarang;
            switch (lstrDatarang)
            {
                case "本部门和下级":
                    lstrSql = lstrSql + " and orgid=" + BaseClient.BaseOp.Orgid;
                    break;
                default:
                   
                    break;
            }
            return arg_where + lstrSql;

        }
        public int IfExist(string Arg_No)
        {
            // Single quotes are doubled so the number fits inside the quoted SQL literal, and null
            // is treated as empty.
            return int.Parse(BaseClient.BaseOp.ReturnValu("select count(*) from orgcs where orgno='" + (Arg_No ?? "").Replace("'", "''") + "'"));
        }
        public DataSet InsertRow()
        {
            long tableid = 0;
            // 1=2 matches no rows, so only the orgcs column schema comes back to hold the new row.
            string strSql ="select * from orgcs where 1=2";
            DataSet lDs = BaseClient.BaseOp.ReturnDataSet(strSql);
            DataRow row = lDs.Tables[0].NewRow();
            tableid =  BaseClient.BaseOp.GetTableId("orgcs");
            row["orgid"] = tableid;
            row["state"] = "A";
            lDs.Tables[0].Rows.Add(row);
            return lDs;
        }
       
        public DataTable RetrieveList()
        {
            string strSql = "select * from orgcs where 1=1" + CreateWhere("");
            return BaseClient.BaseOp.ReturnDataTable(strSql);
        }
        public DataSet RetrieveRow(long Arg_TableId)
        {
            string strSql = "select * from orgcs where orgid=" + Arg_TableId.ToString();
            return BaseClient.BaseOp.ReturnDataSet(strSql);
        }


        public int SaveData(DataSet Arg_Set)
        {
          
            string strSql = "";
            int liReturn = 0;
            strSql = BaseClient.BaseOp.ReturnSaveSql(Arg_Set.Tables[0], "orgcs", "orgid");

            // When ReturnSaveSql yields empty text, nothing runs and 0 is returned.
            if (strSql.Length > 0)
            {
                try
                {
                    liReturn = BaseClient.BaseOp.ExcSql(strSql);
                    // Changes are accepted only after rows were affected, so a zero-row save keeps
                    // them pending; any exception is reported as -1.
                    if (liReturn > 0)
                    {
                        Arg_Set.AcceptChanges();
                        BaseClient.BaseOp.OpenSaved();
                    }
                }
                catch (Exception)
                {
                    liReturn = -1;
                }
            }

            return liReturn;
        }
    }
}
