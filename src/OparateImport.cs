/*
 * Builds, loads, deletes and saves import records, each a header row in Import with detail rows in
 * Importdetail keyed by ImportID. AddRow creates a new in-memory header, and RetrieveRow loads an
 * existing header with its details. Both produce a DataSet whose first table is the header and
 * second the details, and SaveData depends on that order. SaveData turns both tables into SQL
 * through BaseOp and runs it as one batch. Setdef and ClearDef maintain a settlemodetype flag
 * across the imports of one organisation and imptype.
 */
using System;
using System.Data;
using BaseClient;

namespace SettingLogic
{
    public class OparateImport
    {
        /// <summary>
        /// Defines the header schema by hand so that AddRow can build a new record without querying
        /// the database.
        /// </summary>
        public void IniImport(DataTable arg_table)
        {
            arg_table.Columns.Add("ImportID", Type.GetType("System.Int64"));
            arg_table.Columns.Add("ffullname", Type.GetType("System.String"));
            arg_table.Columns.Add("Edittime", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("deltag", Type.GetType("System.Int32"));
            arg_table.Columns.Add("fname", Type.GetType("System.String"));
            arg_table.Columns.Add("forgname", Type.GetType("System.Int32"));
            arg_table.Columns.Add("imptype", Type.GetType("System.String"));
            arg_table.Columns.Add("flinkkind", Type.GetType("System.String"));
            arg_table.Columns.Add("flastcheck", Type.GetType("System.String"));
            arg_table.Columns.Add("Editor", Type.GetType("System.String"));
            arg_table.Columns.Add("fparent", Type.GetType("System.String"));

        }
        /// <summary>
        /// Defines the detail schema; ImportID links each detail row to its header row.
        /// </summary>
        public void IniImportdetail(DataTable arg_table)
        {
            arg_table.Columns.Add("ImportDetailID", Type.GetType("System.Int64"));
            arg_table.Columns.Add("ImportID", Type.GetType("System.Int64"));
            arg_table.Columns.Add("ffullname", Type.GetType("System.String"));
            arg_table.Columns.Add("fitemclass", Type.GetType("System.Int32"));
            arg_table.Columns.Add("isdef", Type.GetType("System.Int32"));
            arg_table.Columns.Add("fitemage", Type.GetType("System.String"));
            arg_table.Columns.Add("ischeck", Type.GetType("System.Int32"));
            arg_table.Columns.Add("fbirthday", Type.GetType("System.String"));
            arg_table.Columns.Add("fcountry", Type.GetType("System.String"));
            arg_table.Columns.Add("fleader", Type.GetType("System.String"));
            arg_table.Columns.Add("fparent", Type.GetType("System.String"));
            arg_table.Columns.Add("fvice", Type.GetType("System.String"));
        }

        /// <summary>
        /// Creates the header and detail tables in that order, because SaveData reads Tables[0] as
        /// Import and Tables[1] as Importdetail. Only a header row is added, with a fresh id, the
        /// server time, the current user and forgname 1; the detail table starts empty.
        /// </summary>
        public DataSet AddRow()
        {
            long l_ID = 0;
            DateTime l_time;
            DataSet ds = new DataSet();
            DataTable ldt_Import = new DataTable();
            DataTable ldt_Importdetail = new DataTable();

            IniImport(ldt_Import);
            IniImportdetail(ldt_Importdetail);
            ds.Tables.Add(ldt_Import);
            ds.Tables.Add(ldt_Importdetail);

            DataRow l_row = ldt_Import.NewRow();
            l_ID = BaseOp.GetTableId("Import");
            l_time = BaseOp.GetServerDateTime();
            l_row["ImportID"] = l_ID;
            // The column is DateTime, so this text is converted back to a date on assignment, at
            // whole-second precision.
            l_row["Edittime"] = l_time.ToString("yyyy-MM-dd HH:mm:ss");
            l_row["Editor"] = BaseOp.Username;
            l_row["forgname"] = 1;
            l_row["ffullname"] = "";
            ldt_Import.Rows.Add(l_row);
            return ds;
        }
        public DataTable RetrieveList(string Arg_where)
        {
            string ls_SQL;
            // Arg_where goes between the table name and ORDER BY, so it must be empty or a full
            // clause such as "where deltag = 0".
            ls_SQL = "select * from Import " + Arg_where + " order by Import.ImportID desc";
            return BaseOp.ReturnDataTable(ls_SQL);
        }
        public DataSet RetrieveRow(Int64 Arg_ImportID)
        {
            string ls_SQL;

            // Two SELECTs run in one batch so the returned DataSet holds the header table first
            // and the details, sorted by ImportDetailID, second, which matches the layout SaveData
            // expects.
            ls_SQL = "select * from Import where ImportID = ";
            ls_SQL += Arg_ImportID + " ";

            ls_SQL += "select * from Importdetail where ImportID = ";
            ls_SQL += Arg_ImportID + " order by Importdetail.ImportDetailID";

            return BaseOp.ReturnDataSet(ls_SQL);
        }
        public int DelBill(Int64 arg_ImportID)
        {
            int l_num;
            string ls_SQL;
            // Details are deleted before their header, and both statements go in one batch, so one
            // BaseOp call returns the combined result.
            ls_SQL = "delete from Importdetail where ImportID=" + arg_ImportID;

            ls_SQL += " delete from Import where ImportId=" + arg_ImportID;
            l_num = BaseOp.ExcSql(ls_SQL);
            return l_num;
        }
        public int ClearDef(string arg_storetype, Int64 arg_csid)
        {
            int l_num;
            string ls_SQL;
            // Resets settlemodetype to 0 on every non-deleted import of organisation arg_csid with
            // the given imptype. Quotes in arg_storetype are doubled so the value stays inside its
            // SQL literal.
            ls_SQL = " update Import set settlemodetype = 0 where forgid = " + arg_csid + " and deltag = 0 and imptype = '" + (arg_storetype ?? "").Replace("'", "''") + "'";
            l_num = BaseOp.ExcSql(ls_SQL);
            return l_num;
        }

        public int Setdef(string arg_storetype, Int64 arg_csid, Int64 arg_importid)
        {
            int l_num;
            string ls_SQL;
            // The reset runs first and the target row is then set to 1 in the same batch, so at
            // most one matching import per organisation and type keeps the flag; for example, if
            // imports 5 and 9 share a type, Setdef(type, org, 9) leaves only 9 set to 1.
            ls_SQL = " update Import set settlemodetype = 0 where forgid = " + arg_csid + " and deltag = 0 and imptype = '" + (arg_storetype ?? "").Replace("'", "''") + "'";
            ls_SQL = ls_SQL + " update Import set settlemodetype = 1 where ImportID = " + arg_importid;
            l_num = BaseOp.ExcSql(ls_SQL);
            return l_num;
        }

        public int SaveData(DataSet Arg_Set)
        {
            string ls_SQL = "";
            int l_num = 0;
            ls_SQL = BaseOp.ReturnSaveSql(Arg_Set.Tables[0], "Import", "ImportID");
            ls_SQL += BaseOp.ReturnSaveSql(Arg_Set.Tables[1], "Importdetail", "ImportDetailID");
            // If neither table yields SQL, nothing runs and 0 is returned.
            if (ls_SQL.Length > 0)
            {
                try
                {
                    l_num = BaseOp.ExcSql(ls_SQL);
                    if (l_num > 0)
                    {
                        // Follow-up work runs only when the batch reports more than 0.
                        // AcceptChanges marks every row Unchanged, and the Batch and Stockinfo
                        // updates that follow are not part of the returned count.
                        Arg_Set.AcceptChanges();
                        BaseOp.OpenSaved();
                        BaseOp.ExcSql(" Update Batch set smallpacknum = packagenum*packagesize where smallpacknum < packagenum*packagesize and isnull(packagenum,0)>0");
                        BaseOp.ExcSql(" update Stockinfo set wasted = 0,limitUper = 0 where wasted = 1  ");
                    }
                }
                catch (Exception)
                {
                    // Any failure during execution or follow-up is reported as -1 and is not
                    // rethrown.
                    l_num = -1;
                }
            }
            return l_num;
        }
    }
}
