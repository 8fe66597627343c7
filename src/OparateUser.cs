/*
 * Manages Person records for the current organisation, taken from BaseOp.Orgid. It covers
 * phone-number lookup, blank user creation, lists, a single-user load, deletion, saving and
 * password change. InsertRow or RetrieveRow produces a DataSet whose first table SaveData writes
 * back as Person keyed by personid.
 */
using System;
using System.Data;
using System.Text;
using BaseClient;

namespace SettingLogic
{
    public class OparateUser
    {
        /// <summary>
        /// For data ranges "2" and "3" it appends a filter on the current organisation, which
        /// assumes the query aliases Person as c. Any other range returns arg_where unchanged.
        /// </summary>
        private string CreateWhere(string arg_where)
        {
            string ls_rang = "";
            switch (BaseOp.Datarang)
            {
                case "2":   //门店
                    ls_rang = " and c.forgid = " + BaseOp.Orgid;
                    break;
                case "3":   //营业点
                    ls_rang = " and c.forgid = " + BaseOp.Orgid;
                    break;
                default:
                    break;
            }

            return arg_where + ls_rang;
        }
        //判断编号是否已存在
        public int IsExist(string Arg_No)
        {
            // Returns the number of persons whose tel equals Arg_No, so 0 means the number is
            // free.
            return int.Parse(BaseOp.ReturnValu("select count(*) from Person where tel ='" + (Arg_No ?? "").Replace("'", "''") + "'"));
        }
        //增加新行
        public DataSet InsertRow(Int64 Arg_GroupID, int arg_orgid)
        {
            Int64 l_ID = 0;
            // The always-false condition returns no rows but gives a table with Person's full
            // schema, to which the new row is added.
            string ls_SQL = "select * from person where 1 <> 1 ";

            DataSet ls_Ds = BaseOp.ReturnDataSet(ls_SQL);
            DataRow l_Row = ls_Ds.Tables[0].NewRow();
            l_ID = BaseOp.GetTableId("Person");

            l_Row["personid"] = l_ID;
            l_Row["PersonTypeId"] = Arg_GroupID;
            l_Row["forgid"] = arg_orgid;
            l_Row["Password"] = "123456";
            l_Row["FlowNo"] = 0;
            l_Row["IsWeak"] = "";
            l_Row["ffullname"] = "";
            l_Row["privatetag"] = "0";
            l_Row["datarang"] = "2";
            l_Row["deltag"] = 0;
            l_Row["basetag"] = 0;
            l_Row["singletag"] = 0;
            l_Row["othertag"] = 0;
            l_Row["contribute"] = 0;

            ls_Ds.Tables[0].Rows.Add(l_Row);
            return ls_Ds;
        }
        //获取用户列表
        public DataSet RetrieveList()
        {
            StringBuilder ls_SQL = new StringBuilder();

            // Limits the list to non-assistant persons of the current organisation. progressday is
            // computed from the current server time minus OverDate.
            ls_SQL.Append(" select c.*,convert(varchar,GETDATE()-c.OverDate) progressday from Person C where c.forgid=");
            ls_SQL.Append(BaseOp.Orgid);
            ls_SQL.Append(" and c.isassistant = 0 and c.forgid=");
            ls_SQL.Append(BaseOp.Orgid);
            ls_SQL.Append(" ");
            ls_SQL.Append("and c.forgid=");
            ls_SQL.Append(BaseOp.Orgid);


            return BaseOp.ReturnDataSet(ls_SQL.ToString());
        }
        //返回用户组列表
        public DataTable ReturnGroupList()
        {
            string ls_SQL;
            ls_SQL = "select * from PersonType where forgid = " + BaseOp.Orgid;
            return BaseOp.ReturnDataTable(ls_SQL);
        }

        public DataTable RetrieveList(string arg_where)
        {
            string ls_SQL;
            // arg_where is appended directly, so it must be empty or start with "where".
            ls_SQL = "select * from Person " + arg_where;
            return BaseOp.ReturnDataTable(ls_SQL);
        }

        //返回单个用户列表
        public DataSet RetrieveRow(Int64 Arg_TableId)
        {
            string ls_SQL;
            // deltag is selected a second time under the alias deldefloat, adding an extra column
            // to the row.
            ls_SQL = "select *,deltag deldefloat from Person where personid =" + Arg_TableId;

            return BaseOp.ReturnDataSet(ls_SQL);
        }

        //删除用户
        public void DelUser(Int64 arg_Userid)
        {
            string ls_SQL;
            // Deletes the row outright rather than setting deltag.
            ls_SQL = "delete from Person where personid =" + arg_Userid;

            BaseOp.ExcSql(ls_SQL);

        }
        //保存数据
        public int SaveData(DataSet Arg_Set)
        {
            string ls_SQL = "";
            int l_num = 0;

            // Only Tables[0] is saved. On success its changes are accepted, and any exception
            // turns the result into -1.
            ls_SQL = BaseOp.ReturnSaveSql(Arg_Set.Tables[0], "Person", "personid");

            if (ls_SQL.Length > 0)
            {
                try
                {
                    l_num = BaseOp.ExcSql(ls_SQL);
                    if (l_num > 0)
                    {
                        Arg_Set.AcceptChanges();
                        BaseOp.OpenSaved();
                    }
                }
                catch (Exception)
                {
                    l_num = -1;
                }
            }
            return l_num;
        }

        //修改密码

        public int ModfiyPwd(string oldpwd, string newpwd)
        {
            string ls_sql;

            // The old password is part of the WHERE clause, so a wrong old password matches no row
            // and leaves the stored one unchanged.
            ls_sql = "update person set Password = '" + (newpwd ?? "").Replace("'", "''") + "' where personid = " + BaseOp.Userid + " and Password = '" + (oldpwd ?? "").Replace("'", "''") + "'";
            return BaseOp.ExcSql(ls_sql);
        }
        public DataTable SetAudit(string Arg_where)
        {
            string ls_sql;
            // Arg_where follows the organisation filter with no separator, so it must begin with a
            // clause such as " and deltag = 0". deltag values of 2 and above are excluded.
            ls_sql = "select * from person where deltag < 2 and forgid =" + BaseOp.Orgid + Arg_where + " order by personid desc";
            DataTable dt = BaseOp.ReturnDataTable(ls_sql);
            return dt;
        }

        public DataTable DeptList()
        {
            return BaseOp.ReturnDataTable("select * from org where orgid =" + BaseOp.Orgid + " ");
        }
    }
}
