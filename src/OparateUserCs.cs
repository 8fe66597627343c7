/*
 * Manages users and four child tables through BaseClient.BaseOp. AddRow and Retrieve return five
 * tables in a fixed order (usr, usritem, UsrReport, UsrCom, Usrcs), and SaveData reads them back
 * by index, so all three must keep that order. AddInCs spreads selected rows over the usritem
 * table.
 */
using System.Data;
using BaseClient;
namespace SettingLogic
{
   public class OparateUserCs
    {
       public int IsExist(long arg_userid)
       {
           string strSql = "select count(*) from usr where userid=" + arg_userid + " and delbill=0";
           return int.Parse(BaseClient.BaseOp.ReturnValu(strSql));
       }
       public DataTable RetrieveList(string arg_where)
       {
           string strSql = "";
           // A Userid of 0 lists users of every organisation, otherwise only the operator's Orgid.
           // arg_where is joined to "order by" with no space, so a non-empty filter must end in
           // one.
           if (BaseOp.Userid == 0)
           {
               strSql = "select userroleid, username,state from usr where delbill=0 " + arg_where + "order by username";
           }
           else
           {
               strSql = "select userroleid, username, state from usr where delbill=0 and orgid=" + BaseOp.Orgid.ToString() + arg_where + "order by username";
           }
           return BaseOp.ReturnDataTable(strSql);
       }
       public DataSet AddRow()
       {
           long tableid = 0;
           // Each 1=2 query returns only schema, giving five empty tables in SaveData's order;
           // only usr gets a new row.
           string strSql = "select * from usr where 1=2;";
           strSql += "select * from usritem where 1=2;";
           strSql += "select * from UsrReport  where 1=2;";
           strSql += "select *  from UsrCom where 1=2;";
           strSql += "select   * from Usrcs where 1=2;";
           DataSet lDs = BaseClient.BaseOp.ReturnDataSet(strSql);
           DataRow row = lDs.Tables[0].NewRow();
           tableid = BaseClient.BaseOp.GetTableId("usr");
           row["userroleid"] = tableid;
           row["state"] = "A";
           row["passwd"] = "A";
           row["delbill"] = 0;
           row["cuserid"] = "A";
           row["muserid"] = "A";
           row["orgid"] = BaseOp.Orgid;
     

           lDs.Tables[0].Rows.Add(row);
           return lDs;
       }
       public DataSet Retrieve(long arg_userroleid)
       {
           string strSql = "select * from  usr where delbill=0 and userroleid=" + arg_userroleid.ToString();
           strSql = strSql + ";select * from  usritem where  userroleid=" + arg_userroleid.ToString() + " order by 1";
           strSql = strSql + ";select * from  UsrReport where  userroleid=" + arg_userroleid.ToString() + " order by 1";
           strSql = strSql + ";select * from  UsrCom where  userroleid=" + arg_userroleid.ToString() + " order by 1";
           strSql = strSql + ";select * from  Usrcs where  userroleid=" + arg_userroleid.ToString() + " order by 1";
           return BaseClient.BaseOp.ReturnDataSet(strSql);

       }
       public int DelBill(long arg_userroleid)
       {

           int liRtn;
           // Only rows with delbill=0 are deleted, and all five statements run in one ExcSql call.
           string strSql = "delete from usr where delbill=0 and userroleid=" + arg_userroleid.ToString();
           strSql = strSql + ";delete from usritem where delbill=0 and userroleid=" + arg_userroleid.ToString();
           strSql = strSql + ";delete from Usrcs where delbill=0 and userroleid=" + arg_userroleid.ToString();
           strSql = strSql + ";delete from UsrReport where delbill=0 and userroleid=" + arg_userroleid.ToString();
           strSql = strSql + ";delete from UsrCom where delbill=0 and userroleid=" + arg_userroleid.ToString();
           liRtn = BaseOp.ExcSql(strSql);
           return liRtn ;

       }

       public int SaveData(DataSet Arg_Set)
       {
           int liReturn = 0;
           string strSql = "";
           // Save SQL for all five tables runs in one ExcSql call, and every table's changes are
           // accepted only when rows were affected.
           strSql = BaseOp.ReturnSaveSql(Arg_Set.Tables[0], "usr", "userroleid");
           strSql = strSql + BaseOp.ReturnSaveSql(Arg_Set.Tables[1], "usritem", "usritemid");
           strSql = strSql + BaseOp.ReturnSaveSql(Arg_Set.Tables[2], "UsrReport", "UsrReportid");
           strSql = strSql + BaseOp.ReturnSaveSql(Arg_Set.Tables[3], "UsrCom", "UsrComid");
           strSql = strSql + BaseOp.ReturnSaveSql(Arg_Set.Tables[4], "Usrcs", "Usrcsid");
           if (strSql.Length > 0)
           {
               liReturn = BaseOp.ExcSql(strSql);
               if (liReturn > 0)
               {
                   Arg_Set.AcceptChanges();
                   BaseOp.OpenSaved();
               }
           }

           return liReturn;
       }
       public void SetInPdItem(DataRow Arg_FromRow, DataRow Arg_ToRow)
       {

           Arg_ToRow["PdIrtemId"] = Arg_FromRow["PdIrtemId"];
           Arg_ToRow["pdtemplateid"] = Arg_FromRow["pdtemplateid"];
           Arg_ToRow["orgid"] = Arg_FromRow["orgid"];
           Arg_ToRow["pdtemplatename"] = Arg_FromRow["pdtemplatename"];
           Arg_ToRow["state"] = "A";

       }
       public int AddInCs(DataTable Arg_Table, DataRow Arg_Currentrow, int Arg_index, DataRow[] Arg_SelectRow)
       {
           int liReturn = 0;
           DataRow lRow = null;
           long lUsritemid = 0;
           // With three selected rows, the first fills Arg_Currentrow and the second and third are
           // each inserted at Arg_index+1, so the third ends up above the second. Returns the
           // count selected, 0 when none.
           foreach (DataRow lFromrow in Arg_SelectRow)
           {
               liReturn++;
               if (liReturn == 1)
               {
                   SetInPdItem(lFromrow, Arg_Currentrow);
               }
               else
               {
                   // Each extra row gets a new usritemid and the current row's userroleid.
                   lUsritemid = BaseOp.GetTableId("usritem");
                   lRow = Arg_Table.NewRow();
                   lRow["userroleid"] = Arg_Currentrow["userroleid"];
                   lRow["usritemid"] = lUsritemid;
                   SetInPdItem(lFromrow, lRow);
                   Arg_Table.Rows.InsertAt(lRow, Arg_index + 1);
               }

           }
           return liReturn;

       }

    }

}
