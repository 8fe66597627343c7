/*
 * Reads and saves the current organization's dmbaseset rows with DmBaseId under 200, and lists
 * active organizations. SaveData passes the first table to ReturnSaveSql and marks the DataSet
 * clean only when the batch reports a positive count. CreateWhere appends an organization filter
 * chosen by BaseOp.Datarang.
 */
using System;
using System.Data;
using BaseClient;

namespace SettingLogic
{
    public class OparateGroup
    {
        #region 设置检索条件

        private string CreateWhere(string arg_where)
        {

            string strwhere = "";
            // Datarang "5" and "3" both restrict rows to the current organization; any other value
            // leaves arg_where unchanged.
            switch (BaseOp.Datarang)
            {
                case "5":
                    strwhere = strwhere + " and orgid=" + BaseOp.Orgid.ToString();
                    break;
                case "3":
                    //只能看本部门的
                    strwhere = strwhere + " and orgid=" + BaseOp.Orgid.ToString();

                    break;
                default:
                    break;
            }
            return arg_where + strwhere;

        }

        #endregion


        #region 检索系统数据的方法
        public DataSet RetrieveList()
        {
            // Unlike OparateDept.RetrieveList, there is no GroupTableName filter, so rows from
            // every group table under 200 are returned.
            string strsql = "select * from dmbaseset where DmBaseId< 200 and Orgid =" + BaseOp.Orgid.ToString();

            return BaseOp.ReturnDataSet(strsql);
        }
        #endregion

        #region 保存
        public int SaveData(DataSet Arg_Set)
        {

            string strsql = "";

            int intret = 0;

            // Statements are keyed by DmbaseId; an empty string returns 0 without touching the
            // database.
            strsql = BaseOp.ReturnSaveSql(Arg_Set.Tables[0], "dmbaseset", "DmbaseId");

            if (strsql.Length > 0)
            {
                try
                {

                    intret = BaseOp.ExcSql(strsql);

                    if (intret > 0)
                    {
                        Arg_Set.AcceptChanges();
                        BaseOp.OpenSaved();
                    }
                }
                catch (Exception)
                {

                    // An exception gives -1, and if it comes before AcceptChanges the DataSet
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
    }
}
