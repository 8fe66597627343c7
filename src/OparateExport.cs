/*
 * Builds, loads and saves a bill held in the master table imsaletranscash and the detail table
 * imsaletranscashdtl, linked by ExportId. AddRow creates an in-memory two-table DataSet with one
 * prefilled master row, and RetrieveRow loads master and detail in one batch of two SELECTs.
 * SaveData writes both tables' changes in one ExcSql call, then runs two stored procedures.
 * DelBill marks master and detail rows with Isused 2 and Sortno 100, and ClearDef and Setdef move
 * the Isdef flag in the groups table.
 */
using System;
using System.Data;
using BaseClient;

namespace SettingLogic
{
    public class OparateExport
    {
        #region 创建表结构
        /// <summary>
        /// Adds the master columns to a table supplied by the caller; calling it twice on the same
        /// table throws, because DataColumnCollection rejects duplicate names. DocDate is typed as
        /// DateTime, while rdocDate is a string.
        /// </summary>
        public void IniExport(DataTable arg_table)
        {

            arg_table.Columns.Add("ExportId", Type.GetType("System.Int64"));
            arg_table.Columns.Add("Sortno", Type.GetType("System.String"));
            arg_table.Columns.Add("DocDate", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("OrgId", Type.GetType("System.Int32"));

            arg_table.Columns.Add("Isused", Type.GetType("System.Int32"));
            arg_table.Columns.Add("OrgShortName", Type.GetType("System.String"));

            arg_table.Columns.Add("DocCode", Type.GetType("System.String"));
            arg_table.Columns.Add("StoreTypeCode", Type.GetType("System.String"));

            arg_table.Columns.Add("docmemo", Type.GetType("System.String"));
            arg_table.Columns.Add("rdocCode", Type.GetType("System.String"));

            arg_table.Columns.Add("rdocmemo", Type.GetType("System.String"));
            arg_table.Columns.Add("rdocDate", Type.GetType("System.String"));

            arg_table.Columns.Add("EmpCode", Type.GetType("System.String"));
            arg_table.Columns.Add("SubjectAmount", Type.GetType("System.String"));


        }
        #endregion

        #region 创建表结构
        /// <summary>
        /// Adds the detail columns; ExportId links each detail row to its master row. Qty is Int32
        /// and Price is a string in this in-memory schema.
        /// </summary>
        public void IniExportdetail(DataTable arg_table)
        {

            arg_table.Columns.Add("ExportDetailId", Type.GetType("System.Int64"));
            arg_table.Columns.Add("ExportId", Type.GetType("System.Int64"));

            arg_table.Columns.Add("Sortno", Type.GetType("System.String"));
            arg_table.Columns.Add("Qty", Type.GetType("System.Int32"));

            arg_table.Columns.Add("Isused", Type.GetType("System.Int32"));
            arg_table.Columns.Add("Orgid", Type.GetType("System.Int32"));

            arg_table.Columns.Add("InvCode", Type.GetType("System.String"));
            arg_table.Columns.Add("InvName", Type.GetType("System.String"));

            arg_table.Columns.Add("Spec", Type.GetType("System.String"));
            arg_table.Columns.Add("Price", Type.GetType("System.String"));

            arg_table.Columns.Add("LabCode", Type.GetType("System.String"));
            arg_table.Columns.Add("SubjectAmount", Type.GetType("System.String"));


        }
        #endregion

        #region 新增一行无GroupID栏位
        public DataSet AddRow()
        {

            long lngTableId = 0;

            DateTime servertime;

            DataSet returnset = new DataSet();

            DataTable listtable = new DataTable();

            DataTable detailtable = new DataTable();

            IniExport(listtable);

            IniExportdetail(detailtable);

            // Tables are added master first, so Tables[0] is the master and Tables[1] the detail,
            // which is the order SaveData reads them in.
            returnset.Tables.Add(listtable);

            returnset.Tables.Add(detailtable);

            DataRow row = listtable.NewRow();

            // The new ExportId comes from BaseOp.GetTableId keyed by imsaletranscash.
            lngTableId = BaseOp.GetTableId("imsaletranscash");

            servertime = BaseClient.BaseOp.GetServerDateTime();

            row["Exportid"] = lngTableId;
            // The date string is converted to DateTime by the column type, so the row holds the
            // server date at midnight.
            row["DocDate"] = servertime.ToString("yyyy-MM-dd");
            row["EmpCode"] = BaseClient.BaseOp.Username;
            row["isused"] = 1;
            row["OrgId"] = BaseClient.BaseOp.Orgid;
            row["OrgShortName"] = BaseClient.BaseOp.OrgShortName;
            row["Sortno"] = "1";

            // Only the master row is added; the detail table starts empty.
            listtable.Rows.Add(row);

            return returnset;

        }

        #endregion



        #region 检索主表行数
        public DataTable RetrieveList(string Arg_where)
        {

            // "where 1=1" lets Arg_where be appended directly, so it must be empty or begin with "
            // and ". Newest documents come first, and ties go to the higher ExportId.
            string strsql = "select * from imsaletranscash where 1=1 " + Arg_where + " order by docdate desc,exportid desc";

            return BaseOp.ReturnDataTable(strsql);

        }
        #endregion

        #region 检索主表和明细表
        public DataSet RetrieveRow(long Arg_exportID)
        {

            // All four joins are inner joins, so a bill with no match in any one of dmdatadict,
            // dmvcal, dmvcalrr or dmcustomer returns no master row, even when it has details. The
            // isnull casts turn missing amounts into 0.
            string strsql = "select senderrow.ExportId,senderrow.DocCode,senderrow.Rdoccode,senderrow.DocDate,senderrow.EmpCode," +
                "senderrow.StoreTypecode,dmdatadict.edesc as storename,senderrow.Isused,senderrow.OrgId,senderrow.OrgShortName,senderrow.docmemo," +
                "senderrow.rdocdate,senderrow.rdocmemo,dmvcal.engName as dcalname,dmvcal.cnname as dcname," +
                "senderrow.GroupID,senderrow.Sortno,dmvcalrr.engName as rcalname,dmvcalrr.cnName as rcname, " +
                "dmcustomer.edesc as empname,cast(isnull(senderrow.totals,0) as numeric(18,2)) as totals,cast(isnull(senderrow.SubjectScale,0) as numeric(18,4)) as SubjectScale," +
                "cast(isnull(senderrow.SubjectAmount,0) as numeric(18,2)) as SubjectAmount," +
                "senderrow.lastupdatename,senderrow.lastupdatetime from imsaletranscash as senderrow" +
                " INNER JOIN dmdatadict ON senderrow.StoreTypecode = dmdatadict.ecode " +
                " INNER JOIN dmvcal ON senderrow.rdoccode = dmvcal.ecode " +
                " INNER JOIN dmvcalrr ON senderrow.Docdate = dmvcalrr.orderdate " +
                " INNER JOIN dmcustomer ON senderrow.EmpCode = dmcustomer.ecode " +
                " Where senderrow.ExportId = " + Arg_exportID.ToString() + " ";

            //明细

            strsql = strsql + "select senderdetail.ExportDetailId,senderdetail.ExportId,senderdetail.InvCode," +
                "senderdetail.InvName,senderdetail.Spec," +
                " cast(isnull(senderdetail.Qty,0) as numeric(18,3)) as Qty,cast(isnull(senderdetail.Price,0) as numeric(18,2)) as Price," +
                "cast(isnull(senderdetail.Amounts,0) as numeric(18,2)) as Amounts,cast(isnull(senderdetail.SubjectScale,0) as numeric(18,4)) as SubjectScale," +
                "cast(isnull(senderdetail.SubjectAmount,0) as numeric(18,2)) as SubjectAmount,senderdetail.Isused," +
                "senderdetail.Orgid,senderdetail.Sortno,senderdetail.LabCode,senderdetail.lastupdatename,senderdetail.lastupdatetime," +
                "senderdetail.isalias,senderdetail.invgg,senderdetail.HelpCode,senderdetail.Exporttype as TableName " +
                " from imsaletranscash as senderrow inner join imsaletranscashdtl as senderdetail " +
                " on senderrow.ExportId =senderdetail.Exportid " +
                " Where senderrow.ExportId = " + Arg_exportID.ToString() + ";";

            return BaseOp.ReturnDataSet(strsql);
        }
        #endregion

        #region 提交
        public int DelBill(long arg_ExportID)
        {

            int intOut = 0;
            string strsql = "update imsaletranscash Set Isused =2 ,Sortno =100 Where ExportId = " + arg_ExportID.ToString();
            // Both updates go to ExcSql as one batch, and intOut is whatever it reports for that
            // batch.
            strsql = strsql + " Update imsaletranscashdtl Set Isused =2,Sortno =100 Where ExportId = " + arg_ExportID.ToString();
            intOut = BaseOp.ExcSql(strsql);

            return intOut;
        }
        #endregion

        #region 清标记
        public int ClearDef(string arg_storetype, long arg_csid)
        {
            int intOut = 0;

            // Clears Isdef on every flagged groups row of this csid and group type.
            string strsql = "Update groups set Isdef =0 where csid = " + arg_csid.ToString() + " And Isdef =1 And grouptype = '" + SqlText(arg_storetype) + "'";

            intOut = BaseOp.ExcSql(strsql);

            return intOut;
        }
        #endregion

        #region 设置标记
        public int Setdef(string arg_storetype, long arg_csid, long arg_Exportid)
        {
            int intOut = 0;

            string strsql = "Update groups set Isdef =0 where csid = " + arg_csid.ToString() + " And Isdef =1 And grouptype = '" + SqlText(arg_storetype) + "'";

            // The clear runs before the set, so a target row that was already flagged ends up
            // flagged rather than cleared.
            strsql = strsql + " Update groups set Isdef =1 where groupid = " + arg_Exportid.ToString();

            intOut = BaseOp.ExcSql(strsql);

            return intOut;
        }
        #endregion

        #region 保存
        public int SaveData(DataSet Arg_Set)
        {

            string strsql = "";


            int intret = 0;

            strsql = BaseOp.ReturnSaveSql(Arg_Set.Tables[0], "imsaletranscash", "ExportId");

            // Master statements come before detail statements in the combined string, so new
            // master rows are written before their details.
            strsql = strsql + BaseOp.ReturnSaveSql(Arg_Set.Tables[1], "imsaletranscashdtl", "ExportDetailId");

            if (strsql.Length > 0)
            {
                try
                {

                    intret = BaseOp.ExcSql(strsql);

                    if (intret > 0)
                    {
                        Arg_Set.AcceptChanges();
                        BaseOp.OpenSaved();
                        // Both procedures run only after a positive save and AcceptChanges, and
                        // their results are ignored; if one throws, the catch returns -1 even
                        // though the rows are already saved and accepted.
                        BaseOp.ExcSql("exec dbo.gsp_sm_countsub ");
                        BaseOp.ExcSql("exec dbo.gsp_sm_countqty ");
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

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal; null stays null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
