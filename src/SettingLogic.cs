/*
 * Provides the data access behind the settings screens: operators, the operator merge list, user
 * warehouse links, system parameters, report layouts and numbering rules. Each class builds SQL
 * text and passes it to static BaseOp helpers, returning a DataSet or DataTable for the caller to
 * edit. For editable records, InsertRow creates an empty-schema set with one prefilled new row, or
 * RetrieveRow loads a record by TableId. After the caller edits it, SaveData turns the table's
 * changes into statements with BaseOp.ReturnSaveSql, runs them, and on a positive count calls
 * AcceptChanges and BaseOp.OpenSaved. BaseOp.Orgid scopes many queries and new rows.
 */
namespace SettingLogic
{
	using BaseClient;
    using System.Data;
    
    
    /// <summary>
    /// Works with operator records in UserProfile; the queries here read and count only rows with
    /// Bill = 0.
    /// </summary>
    public class OparateEmp
    {
        /// <summary>
        /// 生成操作员主记录的检索条件
        /// </summary>
        /// <param name="arg_where">原始过滤条件</param>
        /// <returns>生成后的条件</returns>
        private string CreateWhere(string arg_where)
        {
            // The result is arg_where with an optional suffix. With Datarang "部门数据权限" and Orgid 5,
            // " And Used = '1'" becomes " And Used = '1' And Dept = 5"; any other Datarang returns
            // arg_where unchanged.
            string where = "";
            switch (BaseOp.Datarang)
            {
                case "部门数据权限":
                    where += " And Dept = " + BaseOp.Orgid.ToString();
                    break;
                case "部门及下级数据权限":
                    where += " And Dept = " + BaseOp.Orgid.ToString();
                    break;
            }
            return (arg_where + where);
        }
        
        /// <summary>
        /// 判断某员工编号是否存在
        /// </summary>
        /// <param name="Arg_No">员工编号</param>
        /// <returns>存在的员工数量</returns>
        public int IsExist(string Arg_No)
        {
            // Quotes are doubled so the code stays inside the SQL literal, and null counts as an
            // empty code. The count is read with int.Parse, so a non-numeric return value throws.
            // A result above 0 means the Id is already used by a Bill = 0 row.
            return (int.Parse(BaseOp.ReturnValu("Select Count(*) From UserProfile Where Id = \'" + (Arg_No ?? "").Replace("\'", "\'\'") + "\' And Bill = 0")));
        }
        
        /// <summary>
        ///  取回初始空白主数据集
        /// </summary>
        /// <returns>返回一个空白主数据集</returns>
        public System.Data.DataSet InsertRow()
        {
            // "0 = 1" matches no rows, so only the column schema comes back, and NewRow gets the
            // real UserProfile columns.
            string Sql = "Select * From UserProfile Where 0 = 1 ";
            System.Data.DataSet Row_Set = BaseOp.ReturnDataSet (Sql);
            System.Data.DataRow Row_data = Row_Set.Tables[0].NewRow ();
            // The key is assigned before saving because SaveData builds its statements keyed on
            // TableId.
            Row_data["TableId"] = BaseOp.GetTableId ("UserProfile");
            Row_data["Dept"] = BaseOp.Orgid;
            Row_data["Bill"] = 0;
            Row_data["Used"] = "1";
            // The row stays in the Added state until a successful SaveData calls AcceptChanges.
            Row_Set.Tables[0].Rows.Add (Row_data);
            return Row_Set;
        }
        
        /// <summary>
        /// 取回检索出的空白数据集
        /// </summary>
        /// <param name="arg_where">查询条件</param>
        /// <returns>返回查询后的数据集</returns>
        public System.Data.DataTable RetrieveList(string arg_where)
        {
            // arg_where is placed between the Bill and Dept filters, so it must be empty or start
            // with " And". For example, "" with Orgid 5 gives "Where Bill = 0  And Dept = 5".
            string Sql = "Select * From UserProfile Where Bill = 0 " + arg_where + " And Dept = " + BaseOp.Orgid.ToString();
            return BaseOp.ReturnDataTable(Sql);
        }

        /// <summary>
        /// 根据TableId检索空白主数据集
        /// </summary>
        /// <param name="Arg_TableId">TableId</param>
        /// <returns>返回检索出的数据集</returns>
        public System.Data.DataSet RetrieveRow(long Arg_TableId)
        {
            string Sql = "Select * From UserProfile Where TableId = " + Arg_TableId.ToString();
            return BaseOp.ReturnDataSet (Sql);
        }
        
        /// <summary>
        /// 删除该员工
        /// </summary>
        /// <param name="arg_Userid">用户标识</param>
        public void  DelUser(long arg_Userid)
        {
            // Deletes directly by TableId without going through a DataSet, so no later SaveData or
            // AcceptChanges is needed.
            string Sql = "Delete From UserProfile Where TableId = " + arg_Userid.ToString();
            BaseOp.ExcSql(Sql);
        }
        
        /// <summary>
        /// 保存数据库
        /// </summary>
        /// <param name="Arg_Set">数据集</param>
        /// <returns>>0执行成功，否则为出错</returns>
        public int SaveData(System.Data.DataSet Arg_Set)
        {
            string Sql = "";
            int Result = 0;
            // An empty statement string means there is nothing to run, and the method returns 0
            // without touching the database.
            Sql = BaseOp.ReturnSaveSql (Arg_Set.Tables[0], "UserProfile", "TableId");
            if (Sql.Length > 0)
            {
                try 
                {
                    Result = BaseOp.ExcSql (Sql);
                    // Changes are accepted only after a positive count, so a failed save keeps the
                    // row states and a retry regenerates the same statements. Because any
                    // exception becomes -1, callers can tell 0 (nothing saved) apart from -1
                    // (error).
                    if (Result > 0)
                    {
                        Arg_Set.AcceptChanges ();
                        BaseOp.OpenSaved ();
                    }
                }
                catch (System.Exception) 
                {
                    Result = -1;
                }
            }
            return Result;
        }
        
        /// <summary>
        /// 取回部门列表数据集
        /// </summary>
        /// <returns>返回部门列表数据集</returns>
        public System.Data.DataTable DeptList()
        {
            // Departments are Customer rows flagged IsDept whose Owner is the current Orgid.
            return (BaseOp.ReturnDataTable("Select Cust_Code,Description From Customer Where Owner = " + BaseOp.Orgid + " And IsDept = 1 And Bill = 0"));
        }
    }

    /// <summary>
    /// Manages OperatorMerge rows for the current Orgid, listed in SortNumber order.
    /// </summary>
    public class OparateMerge
    {
        /// <summary>
        /// 检索归并数据集
        /// </summary>
        /// <returns>返回检索结果</returns>
        public System.Data.DataTable RetrieveList()
        {
            string Sql = "Select * From OperatorMerge Where Orgid = " + BaseOp.Orgid.ToString() + " Order By SortNumber";
            return BaseOp.ReturnDataTable (Sql);
        }

        /// <summary>
        /// 保存数据库数据
        /// </summary>
        /// <param name="Arg_table">要保存的数据表</param>
        /// <returns>返回执行结果</returns>
        public int SaveData(System.Data.DataTable Arg_table)
        {
            string Sql = "";
            int Result = 0;
            // Takes a DataTable directly, so the statements come from that table's own row states.
            Sql = BaseOp.ReturnSaveSql (Arg_table, "OperatorMerge", "TableId");
            if (Sql.Length > 0)
            {
                try
                {
                    Result = BaseOp.ExcSql(Sql);
                    if (Result > 0)
                    {
                        Arg_table.AcceptChanges ();
                        // After a successful save, a second ExcSql call runs the text "Exit"
                        // before OpenSaved; its return value is ignored.
                        BaseOp.ExcSql("Exit");
                        BaseOp.OpenSaved();
                    }
                }
                catch (System.Exception)
                {
                    Result = -1;
                }
            }
            return Result;
        }
    }

    /// <summary>
    /// Reads and saves User_whs rows, which pair a Cust_Code with a Storage_No.
    /// </summary>
    public class OparateUserWhs
    {
        /// <summary>
        /// 检索员工用户权限
        /// </summary>
        /// <returns>返回检索结果</returns>
        public System.Data.DataSet RetrieveList()
        {
            string Sql = "Select TableId,Cust_Code,Storage_No From User_whs ";
            Sql += "Where UserSecret = \'\'";
            return BaseOp.ReturnDataSet (Sql);

        }
        
        /// <summary>
        /// 保存权限
        /// </summary>
        /// <param name="Arg_Set">记录集</param>
        /// <returns>返回操作结果</returns>
        public int SaveData(System.Data.DataSet Arg_Set)
        {
            int Result = 0;
            string Sql = "";
            Sql = BaseOp.ReturnSaveSql (Arg_Set.Tables[0], "User_whs", "TableId");
            if (Sql.Length > 0)
            {
                // There is no try/catch here, so an exception from ExcSql reaches the caller
                // instead of becoming -1.
                Result = BaseOp.ExcSql(Sql);
                if (Result > 0)
                {
                    Arg_Set.AcceptChanges();
                    BaseOp.OpenSaved();
                }
            }
            return Result;
        }

    }

    public class OparateSyspara
    {
        /// <summary>
        /// 返回单据类型
        /// </summary>
        /// <returns>返回单据类型数据集</returns>
        public System.Data.DataSet ReturnSystemCode()
        {
            string Sql = "Select * From Syspara_c";
            return BaseOp.ReturnDataSet (Sql);
        }
        
        /// <summary>
        /// 保存是否使用数据
        /// </summary>
        /// <param name="Arg_Set">记录集</param>
        /// <returns>返回执行结果</returns>
        public int SaveCode(System.Data.DataSet Arg_Set)
        {
            int Result = 0;
            // Saves through BaseOp.PublicSaveData instead of ReturnSaveSql plus ExcSql; only a
            // positive result counts as success.
            Result = BaseOp.PublicSaveData (Arg_Set.Tables[0], "Syspara_c", "TableId");
            if (Result > 0)
            {
                Arg_Set.AcceptChanges ();
                BaseOp.OpenSaved ();
                // Replaces the cached BaseOp.Syspara with the saved table, so code reading that
                // property sees the new values. This runs after AcceptChanges, so the cached table
                // carries no pending changes.
                BaseOp.Syspara = Arg_Set.Tables[0];
            }
            return Result;
        }
    }

    /// <summary>
    /// Manages report layouts in ReportXml, marked by Bill = 1; none of these queries filter by
    /// Orgid.
    /// </summary>
    public class OparateReportXml
    {
        /// <summary>
        /// 判断某布局是否已经存在
        /// </summary>
        /// <param name="arg_CopCode">报表编码</param>
        /// <returns>存在的报表格式行数</returns>
        public int isExist(string arg_CopCode)
        {
            // Works like the operator check, but matches on Report_No and Bill = 1; a result above
            // 0 means the layout code exists.
            return (int.Parse(BaseOp.ReturnValu("Select Count(*) From ReportXml Where Report_No = \'" + (arg_CopCode ?? "").Replace("\'", "\'\'") + "\' And Bill = 1")));
        }
        
        /// <summary>
        /// 初始化一行报表格式的空白数据集
        /// </summary>
        /// <returns>返回数据集</returns>
        public System.Data.DataSet InsertRow()
        {
            string Sql = "Select * From ReportXml Where 0 = 1 ";
            System.Data.DataSet Row_Set = BaseOp.ReturnDataSet (Sql);
            System.Data.DataRow Row_data = Row_Set.Tables[0].NewRow ();
            Row_data["TableId"] = BaseOp.GetTableId ("ReportXml");
            // Bill 1 matches the filters in isExist and RetrieveList, so a saved new layout
            // appears in both.
            Row_data["Bill"] = 1;
            Row_Set.Tables[0].Rows.Add (Row_data);
            return Row_Set;
        }
        
        /// <summary>
        /// 取回布局列表
        /// </summary>
        /// <param name="arg_where">查询条件</param>
        /// <returns>返回数据集</returns>
        public System.Data.DataTable RetrieveList(string arg_where)
        {
            // arg_where follows the Bill filter, so it must be empty or start with " And"; layouts
            // from every organization are returned.
            string Sql = "Select * From ReportXml Where Bill = 1 " + arg_where;
            return BaseOp.ReturnDataTable (Sql);
        }
        
        /// <summary>
        /// 根据TableId检索某报表格式
        /// </summary>
        /// <param name="Arg_TableId">TableId值</param>
        /// <returns>返回查询到的数据集</returns>
        public System.Data.DataSet RetrieveRow(long Arg_TableId)
        {
            string Sql = "Select * From ReportXml Where TableId = " + Arg_TableId.ToString();
            return BaseOp.ReturnDataSet (Sql);
        }
        
        /// <summary>
        /// 保存单据布局
        /// </summary>
        /// <param name="Arg_Set">数据集</param>
        /// <returns>返回执行结果</returns>
        public int SaveData(System.Data.DataSet Arg_Set)
        {
            string Sql = "";
            int Result = 0;
            Sql = BaseOp.ReturnSaveSql (Arg_Set.Tables[0], "ReportXml", "TableId");
            if (Sql.Length > 0)
            {
                try 
                {
                    Result = BaseOp.ExcSql (Sql);
                    if (Result > 0)
                    {
                        Arg_Set.AcceptChanges ();
                        BaseOp.OpenSaved ();
                    }
                }
                catch (System.Exception) 
                {
                    Result = -1;
                }
            }
            return Result;
        }
    }

    /// <summary>
    /// Manages numbering rules in NoRule, scoped to the current Orgid with Bill = 0.
    /// </summary>
    public class OparateNoRule
    {
        /// <summary>
        /// 判断编码规则是否已经存在
        /// </summary>
        /// <param name="Arg_No">编码规则编号</param>
        /// <returns>如果存在则返回>0的数</returns>
        public int IfExist(string Arg_No)
        {
            return int.Parse(BaseOp.ReturnValu("Select Count(*) From NoRule Where Id = \'" + (Arg_No ?? "").Replace("\'", "\'\'") + "\' And Bill = 0"));
        }
        
        /// <summary>
        /// 取空白的编码规则数据集
        /// </summary>
        /// <returns>返回空白的编码规则数据集</returns>
        public System.Data.DataSet InsertRow()
        {
            string Sql = "Select * From NoRule Where 0 = 1 ";
            System.Data.DataSet Row_Set = BaseOp.ReturnDataSet (Sql);
            System.Data.DataRow Row_data = Row_Set.Tables[0].NewRow ();
            Row_data["TableId"] = BaseOp.GetTableId ("NoRule");
            Row_data["Orgid"] = BaseOp.Orgid;
            Row_data["Bill"] = 0;
            // A new rule starts with MaxCount 4, which the editor can change before saving.
            Row_data["MaxCount"] = 4;
            Row_Set.Tables[0].Rows.Add (Row_data);
            return Row_Set;
        }
        
        /// <summary>
        /// 取回编码规则列表
        /// </summary>
        /// <returns>返回列表编码规则集</returns>
        public System.Data.DataTable RetrieveList()
        {
            string Sql = "Select * From NoRule Where Orgid = " + BaseOp.Orgid.ToString() + " And Bill = 0";
            return BaseOp.ReturnDataTable (Sql);
        }
        
        /// <summary>
        /// 取回某编码规则
        /// </summary>
        /// <param name="Arg_TableId">查询的记录标识</param>
        /// <returns>返回某编码规则</returns>
        public System.Data.DataSet RetrieveRow(long Arg_TableId)
        {
            string Sql = "Select * From NoRule Where TableId = " + Arg_TableId.ToString();
            return BaseOp.ReturnDataSet (Sql);
        }
        
        /// <summary>
        /// 保存编码规则数据集
        /// </summary>
        /// <param name="Arg_Set">编码规则数据集</param>
        /// <returns>如果>0则保存正确，否则保存出错</returns>
        public int SaveData(System.Data.DataSet Arg_Set)
        {
            string Sql = "";
            int Result = 0;
            Sql = BaseOp.ReturnSaveSql (Arg_Set.Tables[0], "NoRule", "TableId");
            if (Sql.Length > 0)
            {
                try 
                {
                    Result = BaseOp.ExcSql (Sql);
                    if (Result > 0)
                    {
                        Arg_Set.AcceptChanges ();
                        BaseOp.OpenSaved ();
                    }
                }
                catch (System.Exception) 
                {
                    Result = -1;
                }
            }
            return Result;
        }
        
        /// <summary>
        /// 获取欲复制的数据库名
        /// </summary>
        /// <returns>返回欲复制的数据库名空白数据集</returns>
        public System.Data.DataTable GetOrgList()
        {
        // Lists the other organizations with Orgid below 100, excluding the current one, as
        // targets for SaveAs.
        string Sql = "Select Orgid, OrgName From SysDbFile Where Orgid < 100 " + "And Orgid <> " + BaseOp.Orgid.ToString();
        return BaseOp.ReturnDataTable (Sql);
        }

        /// <summary>
        /// 把该机构的编码规则复制到其他机构中去
        /// </summary>
        /// <param name="arg_neworgid">要复制的机构标识</param>
        public void SaveAs(int arg_neworgid)
        {
            // Calls the database routine SaveNoRule with the source Orgid first and the target
            // second; the ExcSql result is discarded, so the caller gets no count.
            BaseOp.ExcSql("Call SaveNoRule(" + BaseOp.Orgid.ToString() + "," + arg_neworgid.ToString() + ")");
        }
    }
}
