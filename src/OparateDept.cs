/*
 * Manages dmbaseset rows whose GroupTableName is 'imsconfig' and whose DmBaseId is below 200,
 * scoped by organization. InsertRow builds a DataSet with the table's schema and one prefilled
 * row, and RetrieveList and RetrieveRow read existing rows. SaveData writes the caller's changes
 * and then rebuilds ezcode through SysnDeptName. StopDept appends text to memo, and ReturnSubject
 * reads active dmSubject rows for one EzCode.
 */
using System;
using System.Data;
using BaseClient;

namespace SettingLogic
{
    public class OparateDept
    {
        #region 检查是否已经存在
        public int isExist(long arg_orgid, string Arg_dept)
        {

            string strsql;
            // Counts only active imsconfig rows with DmBaseId below 200 in the given organization
            // whose grouptype matches, so a result above zero means the name is taken; int.Parse
            // throws if the value is not numeric.
            strsql = "SELECT COUNT(*) FROM dmbaseset WHERE grouptype = '" + SqlText(Arg_dept) + "' and orgid = " + arg_orgid + " and GroupTableName ='imsconfig' and Isused =1 and DmBaseId <200";
            return int.Parse(BaseOp.ReturnValu(strsql));
        }
        #endregion

        #region 新增一行数据
        public DataSet InsertRow()
        {

            //变量定义
            long lngTableId = 0;


            string strsql;

            // The always-false condition returns no rows but keeps the column schema, so NewRow
            // gets the table's columns.
            strsql = "select * from dmbaseset where 1=2";

            DataSet returnset;

            returnset = BaseOp.ReturnDataSet(strsql);

            DataRow row = returnset.Tables[0].NewRow();

            // The key is taken from BaseOp.GetTableId before saving, so the new row already
            // carries its DmbaseId.
            lngTableId = BaseOp.GetTableId("dmbaseset");

            row["DmbaseId"] = lngTableId;
            row["GroupTableName"] = "imsconfig";
            row["Sortno"] = "1";
            row["Orgid"] = BaseClient.BaseOp.Orgid;
            returnset.Tables[0].Rows.Add(row);
            return returnset;
        }
        #endregion

        #region 检索所有
        public DataTable RetrieveList(string arg_where)
        {

            string strsql;
            // arg_where is inserted verbatim between the fixed filters, so it must be empty or
            // begin with " and ".
            strsql = "select DmbaseId,GroupType,cast(isused as numeric) as isused,memo,ezcode,Orgid,len1,len2,len3,len4,grouptablename from dmbaseset where GroupTableName ='imsconfig' and DmBaseId < 200 " + arg_where + " And Orgid = " + BaseClient.BaseOp.Orgid.ToString();
            return BaseOp.ReturnDataTable(strsql);
        }

        #endregion

        #region 检索单行
        public DataSet RetrieveRow(long Arg_TableId)
        {

            string strsql;
            strsql = "select * from dmbaseset Where DmbaseId = " + Arg_TableId.ToString();
            return BaseOp.ReturnDataSet(strsql);
        }
        #endregion

        #region 保存
        public int SaveData(DataSet Arg_Set)
        {

            string strsql = "";

            int intret = 0;

            // ReturnSaveSql builds statements from the row states, keyed by DmbaseId; an empty
            // string means nothing changed and the method returns 0 without touching the database.
            strsql = BaseOp.ReturnSaveSql(Arg_Set.Tables[0], "dmbaseset", "DmbaseId");

            if (strsql.Length > 0)
            {
                try
                {

                    intret = BaseOp.ExcSql(strsql);

                    if (intret > 0)
                    {
                        // Only the first row is checked, and its DmbaseId is parsed as int before
                        // ezcode is rebuilt.
                        if (BaseClient.PublicClass.IsModifyData(Arg_Set.Tables[0].Rows[0], "dmbaseset"))
                        {

                            int intDeptId = int.Parse(Arg_Set.Tables[0].Rows[0]["DmbaseId"].ToString());

                            SysnDeptName(intDeptId);
                        }
                        Arg_Set.AcceptChanges();
                        BaseOp.OpenSaved();
                    }
                }
                catch (Exception)
                {

                    // Any exception becomes -1; if it is thrown before AcceptChanges, the DataSet
                    // keeps its pending changes.
                    intret = -1;
                }

            }
            return intret;
        }

        #endregion

        #region 获取登录部门

        public DataTable ReturnOrgName()
        {
            return BaseOp.ReturnDataTable("select * from dmorg where isused=1");
        }
        #endregion

        #region 同步销售部门名称
        public void SysnDeptName(int arg_deptid)
        {

            // ezcode becomes orgid-grouptype-memo, e.g. orgid 3, grouptype 'A' and memo 'B' give
            // '3-A-B'; under default SQL Server settings a NULL grouptype or memo makes the whole
            // value NULL.
            BaseOp.ExcStr("update  dmbaseset  set  ezcode = cast(orgid as varchar) +'-'+grouptype+'-'+ memo  where dmbaseid =" + arg_deptid);
        }

        #endregion

        #region 停用和启用
        public bool StopDept(long arg_deptid, string arg_isUse)
        {
            string strSql;
            int intOut;
            // arg_isUse plus four spaces is appended to memo and nothing is removed, so each call
            // lengthens memo; true means at least one row changed.
            strSql = "update dmbaseset set memo = memo+'" + SqlText(arg_isUse) + "    ' where dmbaseid =" + arg_deptid;
            intOut = BaseOp.ExcSql(strSql);
            if (intOut > 0)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region 查询KIND
        public DataTable ReturnSubject(string arg_subject)
        {
            // The sort key is the text Level.GroupCol.GroupId, so ordering is textual and '10.1.1'
            // sorts before '2.1.1'.
            return BaseOp.ReturnDataTable(@"SELECT *
                  FROM dmSubject where EzCode ='" + SqlText(arg_subject) + @"' and isused=1 ORDER BY 
                      CONVERT(VARCHAR,dmSubject.Level)+'.'+ CONVERT(VARCHAR,dmSubject.GroupCol)+'.'+ CONVERT(VARCHAR,dmSubject.GroupId) ");
        }
        #endregion

        private static string SqlText(string value)
        {
            // Doubles single quotes so the value can sit inside a quoted SQL literal; null stays
            // null.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
