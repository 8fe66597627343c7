/*
 * Sets the static login session in BaseOp, then creates, saves and lists one organisation and one
 * department, printing each save result and the rows each list returns.
 */
using System;
using System.Data;
using BaseClient;
using SettingLogic;

// As a screen of the program uses the library, once login has set the session.
BaseOp.ConnectionString = Environment.GetEnvironmentVariable("SETTINGLOGIC_DB")
    ?? "Host=127.0.0.1;Username=postgres;Password=postgres;Database=settinglogic";
BaseOp.Orgid = 1;
BaseOp.Userid = 1;
BaseOp.Username = "admin";
BaseOp.OrgShortName = "HQ";
BaseOp.Datarang = "";

// InsertRow returns a DataSet whose first table holds one new row; only the columns set below are
// filled before SaveData writes it.
OparateOrg org = new OparateOrg();
DataSet orgSet = org.InsertRow();
orgSet.Tables[0].Rows[0]["orgno"] = "001";
orgSet.Tables[0].Rows[0]["orgname"] = "Head office";
Console.WriteLine("organisation saved: " + org.SaveData(orgSet));
foreach (DataRow row in org.RetrieveList().Rows)
    Console.WriteLine("  orgid " + row["orgid"] + ", orgno " + row["orgno"] + ", orgname " + row["orgname"]);

OparateDept dept = new OparateDept();
DataSet deptSet = dept.InsertRow();
deptSet.Tables[0].Rows[0]["grouptype"] = "Sales";
deptSet.Tables[0].Rows[0]["memo"] = "North";
Console.WriteLine("department saved: " + dept.SaveData(deptSet));
foreach (DataRow row in dept.RetrieveList("").Rows)
    Console.WriteLine("  dmbaseid " + row["DmbaseId"] + ", grouptype " + row["GroupType"] + ", ezcode " + row["ezcode"]);
