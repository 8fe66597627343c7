/*
 * Lists the per-kind column settings for the current organization and saves back only their isused
 * flags. RetrieveRow joins each setting row to its dictionary label. SaveData turns every modified
 * row of the first table into one UPDATE, sends them to the database as a single batch, and marks
 * the DataSet clean when that batch reports a positive count.
 */
using System.Data;
using BaseClient;

namespace SettingLogic
{
    public class OparateBilltranset
    {
        #region 获取数据的方法
        public DataSet RetrieveRow()
        {

            string strsql;

            // kindname joins the two dictionary descriptions, and isnull turns a missing one into
            // an empty string so a single null does not blank the whole name.
            strsql = @"SELECT  isnull(dmdatadict.edesc,'') + isnull(dmdatadict.cdesc,'') as kindname , 
                     billtranshelper.kindcode, 
                      billtranshelper.colcode , isalterabl, billtranshelper.isused
                     FROM billtranshelper INNER JOIN
                     dmdatadict ON billtranshelper.colcode = dmdatadict.ecode ";


            strsql = strsql + " WHERE dmdatadict.orgid  = " + BaseOp.Orgid.ToString();

            // Rows with isalterabl set come first, then rows sort by kind code.
            strsql = strsql + " order by isalterabl desc,billtranshelper.kindcode asc";

            return BaseOp.ReturnDataSet(strsql);
        }
        #endregion

        #region 保存的方法
        public int SaveData(DataSet Arg_Set)
        {

            //变量定义

            int intret = 0;

            string strsql = "";

            foreach (DataRow row in Arg_Set.Tables[0].Rows)
            {
                // Added or deleted rows produce no SQL; only edits to existing rows do. Each
                // update is keyed by kindcode plus colcode, with quotes doubled.
                if (row.RowState == DataRowState.Modified)
                {
                    strsql = strsql + "update billtranshelper set isused = " + row["isused"] + " where kindcode = '" + row["kindcode"].ToString().Replace("'", "''") + "' and colcode = '" + row["colcode"].ToString().Replace("'", "''") + "';";
                }
            }

            if (strsql.Length > 0)
            {
                intret = BaseOp.ExcSql(strsql);

                // AcceptChanges runs only on a positive result, so on zero the rows stay Modified
                // and the same updates are rebuilt on the next save.
                if (intret > 0)
                {
                    Arg_Set.AcceptChanges();
                    BaseOp.OpenSaved();
                }
            }

            return intret;

        }
        #endregion

    }

}
