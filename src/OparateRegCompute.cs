/*
 * Lists RegCompute rows together with their organisation, and sets the state of a single row.
 */
using System;
using System.Data;
namespace SettingLogic
{
   public class OparateRegCompute
    {
        public DataTable RetrieveList(string arg_where)
        {
            // The left join keeps rows that have no matching orgcs entry; arg_where follows where
            // 1=1, so it should start with and.
            string strSql = "select RegComputeID, RegCompute,RegCompute.state,orgcs.orgno,orgcs.orgname " +
                "from RegCompute left join orgcs on RegCompute.orgid=orgcs.orgid where 1=1 " + arg_where + " order by RegComputeID";
            return BaseClient.BaseOp.ReturnDataTable(strSql);

        }
        public int SaveData(long arg_RegComputeID,string arg_state)
        {
            string strSql = "update RegCompute set state='"+(arg_state ?? "").Replace("'", "''")+"' where  RegComputeID = "+arg_RegComputeID  ;
            return BaseClient.BaseOp.ExcSql(strSql);
        }
    }
}
