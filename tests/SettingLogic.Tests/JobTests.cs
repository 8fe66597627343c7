/*
 * Runs each Oparate class end to end against the database. Every test first calls Session.Login,
 * which sets BaseOp's static session for a new organisation whose id also makes codes and names
 * unique per run. The tests then insert, save, read back and delete through each class, and check
 * both the counts it returns and the rows it reads. Some rows are seeded directly with
 * BaseOp.ExcSql so that lookups and joins have data to find.
 */
using System;
using System.Data;
using System.Linq;
using BaseClient;
using Xunit;

namespace SettingLogic.Tests
{
    public class JobTests
    {
        /// <summary>
        /// Compares values as strings, so a long id matches an int or decimal column holding the
        /// same number, for example 5 and "5".
        /// </summary>
        private static DataRow[] Rows(DataTable table, string column, object value)
        {
            return table.Rows.Cast<DataRow>().Where(r => r[column].ToString() == value.ToString()).ToArray();
        }

        [Fact]
        public void Organisations()
        {
            Session.Login();
            OparateOrg op = new OparateOrg();
            DataSet ds = op.InsertRow();
            // InsertRow has already assigned the new id, typed as long.
            long orgid = (long)ds.Tables[0].Rows[0]["orgid"];
            ds.Tables[0].Rows[0]["orgno"] = "O" + orgid;
            ds.Tables[0].Rows[0]["orgname"] = "Branch";
            Assert.True(op.SaveData(ds) > 0);
            Assert.Equal(1, op.IfExist("O" + orgid));
            Assert.Single(Rows(op.RetrieveList(), "orgid", orgid));

            BaseOp.Orgid = (int)orgid;
            BaseOp.Datarang = "本部门和下级";
            // With Orgid set to the new organisation and this Datarang value, RetrieveList returns
            // exactly one row, that organisation.
            Assert.Equal(orgid, (long)Assert.Single(op.RetrieveList().Rows.Cast<DataRow>())["orgid"]);
        }

        [Fact]
        public void RegisteredComputers()
        {
            int orgid = Session.Login();
            // Both seeded rows use the session orgid as their id so they cannot collide with
            // earlier runs.
            BaseOp.ExcSql("insert into orgcs (orgid, orgno, orgname, state) values (" + orgid + ", 'R', 'Shop', 'A');" +
                "insert into RegCompute (RegComputeID, RegCompute, state, orgid) values (" + orgid + ", 'PC-1', 'A', " + orgid + ")");
            OparateRegCompute op = new OparateRegCompute();
            // RetrieveList appends the passed clause, so the clause starts with " and "; the row
            // also carries orgname, taken from the seeded orgcs row.
            DataRow row = Assert.Single(op.RetrieveList(" and RegCompute.orgid = " + orgid).Rows.Cast<DataRow>());
            Assert.Equal("Shop", row["orgname"]);
            // SaveData(id, state) sets the state of that computer and returns 1 for the one row
            // changed.
            Assert.Equal(1, op.SaveData(orgid, "B"));
            Assert.Equal("B", op.RetrieveList(" and RegCompute.orgid = " + orgid).Rows[0]["state"]);
        }

        [Fact]
        public void UserRoles()
        {
            int orgid = Session.Login();
            BaseOp.Userid = 1;
            OparateUserCs op = new OparateUserCs();
            DataSet ds = op.AddRow();
            long roleid = (long)ds.Tables[0].Rows[0]["userroleid"];
            // The user id reuses the new role id only so that it is unique.
            ds.Tables[0].Rows[0]["userid"] = roleid;
            ds.Tables[0].Rows[0]["username"] = "Clerks";

            DataTable templates = new DataTable();
            foreach (string column in new[] { "PdIrtemId", "pdtemplateid", "orgid", "pdtemplatename" }) templates.Columns.Add(column);
            templates.Rows.Add(1, 10, orgid, "Sales");
            templates.Rows.Add(2, 20, orgid, "Stock");
            DataRow current = ds.Tables[1].NewRow();
            current["usritemid"] = BaseOp.GetTableId("usritem");
            current["userroleid"] = roleid;
            ds.Tables[1].Rows.Add(current);
            // AddInCs is given the detail table, its current row, 0 and the two template rows, and
            // returns 2, one for each template.
            Assert.Equal(2, op.AddInCs(ds.Tables[1], current, 0, templates.Select()));
            Assert.True(op.SaveData(ds) > 0);
            Assert.Single(Rows(op.RetrieveList(""), "userroleid", roleid));
            Assert.Equal(1, op.IsExist(roleid));

            DataSet opened = op.Retrieve(roleid);
            // The names are sorted before comparing because the order of the retrieved rows is not
            // fixed.
            Assert.Equal(new[] { "Sales", "Stock" }, opened.Tables[1].Rows.Cast<DataRow>().Select(r => r["pdtemplatename"]).OrderBy(n => n));
            // Table 3 of the retrieved set starts empty for a new role; one row is added and saved
            // through the same SaveData.
            opened.Tables[3].Rows.Add(opened.Tables[3].NewRow());
            opened.Tables[3].Rows[0]["UsrComid"] = BaseOp.GetTableId("UsrCom");
            opened.Tables[3].Rows[0]["userroleid"] = roleid;
            Assert.True(op.SaveData(opened) > 0);
            Assert.Single(op.Retrieve(roleid).Tables[3].Rows.Cast<DataRow>());

            // DelBill removes the role, so IsExist then counts 0.
            Assert.True(op.DelBill(roleid) > 0);
            Assert.Equal(0, op.IsExist(roleid));
        }

        [Fact]
        public void Persons()
        {
            int orgid = Session.Login();
            OparateUser op = new OparateUser();
            DataSet ds = op.InsertRow(1, orgid);
            long personid = (long)ds.Tables[0].Rows[0]["personid"];
            // A tel built from the new id keeps IsExist's count at 1.
            ds.Tables[0].Rows[0]["tel"] = "T" + personid;
            Assert.True(op.SaveData(ds) > 0);
            Assert.Equal(1, op.IsExist("T" + personid));
            Assert.Single(Rows(op.RetrieveList().Tables[0], "personid", personid));

            BaseOp.Userid = (int)personid;
            // With Userid set to this person, the first call matches the old password and returns
            // 1; the second returns 0 because the password is now "secret".
            Assert.Equal(1, op.ModfiyPwd("123456", "secret"));
            Assert.Equal(0, op.ModfiyPwd("123456", "other"));
            Assert.Equal("secret", op.RetrieveRow(personid).Tables[0].Rows[0]["Password"]);
            op.DelUser(personid);
            Assert.Equal(0, op.IsExist("T" + personid));
        }

        [Fact]
        public void Employees()
        {
            Session.Login();
            OparateEmp op = new OparateEmp();
            // Employees follow the same insert, save, check and delete pattern as persons.
            DataSet ds = op.InsertRow();
            long tableid = (long)ds.Tables[0].Rows[0]["TableId"];
            ds.Tables[0].Rows[0]["Id"] = "E" + tableid;
            Assert.True(op.SaveData(ds) > 0);
            Assert.Equal(1, op.IsExist("E" + tableid));
            Assert.Single(Rows(op.RetrieveList(""), "TableId", tableid));
            op.DelUser(tableid);
            Assert.Equal(0, op.IsExist("E" + tableid));
        }

        [Fact]
        public void Departments()
        {
            int orgid = Session.Login();
            OparateDept op = new OparateDept();
            DataSet ds = op.InsertRow();
            long deptid = (long)ds.Tables[0].Rows[0]["DmbaseId"];
            ds.Tables[0].Rows[0]["grouptype"] = "Sales";
            ds.Tables[0].Rows[0]["memo"] = "North";
            Assert.True(op.SaveData(ds) > 0);
            // ezcode is expected as orgid, grouptype and memo joined by hyphens, so orgid 7 gives
            // "7-Sales-North".
            Assert.Equal(orgid + "-Sales-North", Rows(op.RetrieveList(""), "DmbaseId", deptid)[0]["ezcode"]);
            Assert.True(op.StopDept(deptid, "停用"));
            // The expected memo is the old memo with the passed text appended and followed by four
            // trailing spaces.
            Assert.Equal("North停用    ", Rows(op.RetrieveList(""), "DmbaseId", deptid)[0]["memo"]);

            string subject = "S" + orgid;
            // Four subject rows share one EzCode; the last has isused 0 and positions 1.1.1.
            BaseOp.ExcSql("insert into dmSubject (EzCode, isused, Level, GroupCol, GroupId) values ('" + subject + "', 1, 2, 1, 1), ('" +
                subject + "', 1, 1, 2, 1), ('" + subject + "', 1, 1, 1, 2), ('" + subject + "', 0, 1, 1, 1)");
            // Only the three used rows come back, ordered by Level, then GroupCol, then GroupId;
            // the unused 1.1.1 row is absent.
            Assert.Equal(new[] { "1.1.2", "1.2.1", "2.1.1" },
                op.ReturnSubject(subject).Rows.Cast<DataRow>().Select(r => r["Level"] + "." + r["GroupCol"] + "." + r["GroupId"]));
        }

        [Fact]
        public void BaseSettingGroups()
        {
            Session.Login();
            DataSet dept = new OparateDept().InsertRow();
            long id = (long)dept.Tables[0].Rows[0]["DmbaseId"];
            // A department saved through OparateDept must then show up in OparateGroup's first
            // table.
            new OparateDept().SaveData(dept);
            OparateGroup op = new OparateGroup();
            DataSet ds = op.RetrieveList();
            Rows(ds.Tables[0], "DmbaseId", id)[0]["memo"] = "changed";
            // Editing one memo and saving returns 1, because only the changed row is written.
            Assert.Equal(1, op.SaveData(ds));
            Assert.Equal("changed", Rows(op.RetrieveList().Tables[0], "DmbaseId", id)[0]["memo"]);
        }

        [Fact]
        public void EmailSettings()
        {
            Session.Login();
            OparateSetEmail op = new OparateSetEmail();
            DataTable table = op.RetrieveRow();
            DataRow row = Assert.Single(table.Rows.Cast<DataRow>());
            // With no settings saved yet, RetrieveRow returns a single new Added row that already
            // holds default values and an id.
            Assert.Equal(DataRowState.Added, row.RowState);
            Assert.Equal("smtp.qq.com", row["SenderServerAddress"]);
            long id = (long)row["SetEmailId"];
            // The password, which contains a quote, is passed apart from the table along with the
            // row's id.
            Assert.Equal(1, op.SaveData(table, "p@ss'word", id));
            string stored = BaseOp.ReturnValu("select EmailPwd from dmSetEmail where SetEmailId = " + id);
            Assert.NotEqual("", stored);
            // The stored value is not the plain password but decrypts to it with this key, and
            // RetrieveRow hands the plain value back.
            Assert.Equal("p@ss'word", PublicClass.Decrypt(stored, "test key"));
            Assert.Equal("p@ss'word", op.RetrieveRow().Rows[0]["EmailPwd"]);
        }

        [Fact]
        public void ImportBills()
        {
            int orgid = Session.Login();
            OparateImport op = new OparateImport();
            // AddRow returns a header table with a new ImportID and an empty detail table.
            DataSet ds = op.AddRow();
            long id = (long)ds.Tables[0].Rows[0]["ImportID"];
            ds.Tables[0].Rows[0]["imptype"] = "T";
            ds.Tables[1].Rows.Add(BaseOp.GetTableId("Importdetail"), id, "Line");
            // One header and one detail insert give 2.
            Assert.Equal(2, op.SaveData(ds));
            DataSet bill = op.RetrieveRow(id);
            Assert.Equal(2, bill.Tables.Count);
            Assert.Equal("Line", Assert.Single(bill.Tables[1].Rows.Cast<DataRow>())["ffullname"]);
            long other = BaseOp.GetTableId("Import");
            BaseOp.ExcSql("insert into Import (ImportID, forgid, imptype, settlemodetype) values (" + other + ", " + orgid + ", 'T', 1)");
            BaseOp.ExcSql("update Import set forgid = " + orgid + " where ImportID = " + id);
            // Setdef marks this bill as the default for its organisation and import type.
            Assert.True(op.Setdef("T", orgid, id) > 0);
            Assert.Equal(1, op.RetrieveRow(id).Tables[0].Rows[0]["settlemodetype"]);
            // The other bill of the same organisation and type is reset to 0.
            Assert.Equal("0", BaseOp.ReturnValu("select settlemodetype from Import where ImportID = " + other));
            // DelBill removes both the header and its detail, hence 2.
            Assert.Equal(2, op.DelBill(id));
            bill = op.RetrieveRow(id);
            Assert.Empty(bill.Tables[0].Rows);
            Assert.Empty(bill.Tables[1].Rows);
        }

        [Fact]
        public void ExportBills()
        {
            int orgid = Session.Login();
            string code = "X" + orgid;
            // The session Username doubles as a unique code that the seeded lookup rows share.
            BaseOp.Username = code;
            DataSet ds = new OparateExport().AddRow();
            long id = (long)ds.Tables[0].Rows[0]["ExportId"];
            DateTime docdate = (DateTime)ds.Tables[0].Rows[0]["DocDate"];
            ds.Tables[0].Rows[0]["StoreTypeCode"] = code;
            ds.Tables[0].Rows[0]["rdocCode"] = code;
            DataRow detail = ds.Tables[1].NewRow();
            detail["ExportDetailId"] = BaseOp.GetTableId("imsaletranscashdtl");
            detail["ExportId"] = id;
            detail["Qty"] = 4;
            detail["Price"] = "2.5";
            ds.Tables[1].Rows.Add(detail);
            // Seeds the lookups for store name, calendar, day and customer name, plus two groups
            // rows, one of which has Isdef 1.
            BaseOp.ExcSql("insert into dmdatadict (ecode, edesc) values ('" + code + "', 'Main store');" +
                "insert into dmvcal (ecode, engName) values ('" + code + "', 'Cal');" +
                "insert into dmvcalrr (orderdate, engName) values ('" + docdate.ToString("yyyy-MM-dd") + "', 'Day');" +
                "insert into dmcustomer (ecode, edesc) values ('" + code + "', 'Ann');" +
                "insert into groups (groupid, csid, grouptype, Isdef) values (" + orgid + ", " + orgid + ", 'T', 0), (-" + orgid + ", " + orgid + ", 'T', 1)");
            OparateExport op = new OparateExport();
            Assert.Equal(2, op.SaveData(ds));

            DataSet bill = op.RetrieveRow(id);
            // totals is expected as Qty times Price, 4 × 2.5 = 10, with the price given as the
            // text "2.5".
            Assert.Equal(10m, bill.Tables[0].Rows[0]["totals"]);
            bill.Tables[1].Rows[0]["SubjectScale"] = 0.5m;
            // Only SubjectScale changed, so the save writes one row.
            Assert.Equal(1, op.SaveData(bill));
            bill = op.RetrieveRow(id);
            Assert.Equal("Main store", bill.Tables[0].Rows[0]["storename"]);
            Assert.Equal("Ann", bill.Tables[0].Rows[0]["empname"]);
            // SubjectAmount is expected as totals times the scale: 10 × 0.5 = 5.
            Assert.Equal(5m, bill.Tables[0].Rows[0]["SubjectAmount"]);
            Assert.Equal(10m, Assert.Single(bill.Tables[1].Rows.Cast<DataRow>())["Amounts"]);

            Assert.Equal(2, op.DelBill(id));
            // After DelBill the bill is still listed, with Isused 2.
            Assert.Equal(2, op.RetrieveList(" and ExportId = " + id).Rows[0]["Isused"]);
            // Setdef touches both seeded groups rows and leaves Isdef 1 on the group passed in.
            Assert.Equal(2, op.Setdef("T", orgid, orgid));
            Assert.Equal("1", BaseOp.ReturnValu("select Isdef from groups where groupid = " + orgid));
        }

        [Fact]
        public void BillTransferHelper()
        {
            int orgid = Session.Login();
            string code = "C" + orgid;
            BaseOp.ExcSql("insert into dmdatadict (ecode, edesc, cdesc, orgid) values ('" + code + "', 'Qty', '数量', " + orgid + ");" +
                "insert into billtranshelper (kindcode, colcode, isalterabl, isused) values ('K', '" + code + "', 1, 0)");
            OparateBilltranset op = new OparateBilltranset();
            DataSet ds = op.RetrieveRow();
            DataRow row = Assert.Single(ds.Tables[0].Rows.Cast<DataRow>());
            // kindname is expected as edesc followed directly by cdesc.
            Assert.Equal("Qty数量", row["kindname"]);
            row["isused"] = 1;
            Assert.Equal(1, op.SaveData(ds));
            Assert.Equal(1, op.RetrieveRow().Tables[0].Rows[0]["isused"]);
        }

        [Fact]
        public void WeChatNumbers()
        {
            Session.Login();
            OparateWeChatNo op = new OparateWeChatNo();
            // The false clause gives an empty table with the right columns, filled in order by
            // Rows.Add: id, number, time.
            DataTable table = op.RetrieveList("where 1 = 2");
            long id = BaseOp.GetTableId("RegWeChatNo");
            table.Rows.Add(id, "wx" + id, DateTime.Now);
            Assert.Equal(1, op.SaveData(table));
            // Retrieve finds the saved row by its number.
            Assert.Single(op.Retrieve("wx" + id).Rows.Cast<DataRow>());
            Assert.Single(Rows(op.RetrieveList(""), "RegWeChatNoID", id));
        }

        [Fact]
        public void OperatorMerge()
        {
            int orgid = Session.Login();
            OparateMerge op = new OparateMerge();
            DataTable table = op.RetrieveList();
            // The second value on each row is the SortNumber, added here out of order.
            table.Rows.Add(BaseOp.GetTableId("OperatorMerge"), orgid, 2);
            table.Rows.Add(BaseOp.GetTableId("OperatorMerge"), orgid, 1);
            Assert.Equal(2, op.SaveData(table));
            // The exact sequence expects only this organisation's two rows, ordered by SortNumber.
            Assert.Equal(new[] { 1, 2 }, op.RetrieveList().Rows.Cast<DataRow>().Select(r => (int)r["SortNumber"]));
        }

        [Fact]
        public void WarehouseRights()
        {
            int orgid = Session.Login();
            OparateUserWhs op = new OparateUserWhs();
            DataSet ds = op.RetrieveList();
            DataRow row = ds.Tables[0].NewRow();
            row["Cust_Code"] = "W" + orgid;
            row["Storage_No"] = "01";
            ds.Tables[0].Rows.Add(row);
            Assert.Equal(1, op.SaveData(ds));
            ds = op.RetrieveList();
            // Deleting the row in the DataSet and saving again removes it from the database.
            Assert.Single(Rows(ds.Tables[0], "Cust_Code", "W" + orgid)).Delete();
            Assert.Equal(1, op.SaveData(ds));
            Assert.Empty(Rows(op.RetrieveList().Tables[0], "Cust_Code", "W" + orgid));
        }

        [Fact]
        public void SystemParameters()
        {
            Session.Login();
            long id = BaseOp.GetTableId("Syspara_c");
            // The parameter row is seeded with isused 0 so that the change to 1 can be seen.
            BaseOp.ExcSql("insert into Syspara_c (TableId, isused) values (" + id + ", 0)");
            OparateSyspara op = new OparateSyspara();
            DataSet ds = op.ReturnSystemCode();
            Rows(ds.Tables[0], "TableId", id)[0]["isused"] = 1;
            Assert.Equal(1, op.SaveCode(ds));
            // SaveCode also publishes the saved table as BaseOp.Syspara.
            Assert.Same(ds.Tables[0], BaseOp.Syspara);
            Assert.Equal(1, Rows(op.ReturnSystemCode().Tables[0], "TableId", id)[0]["isused"]);
        }

        [Fact]
        public void ReportLayouts()
        {
            Session.Login();
            OparateReportXml op = new OparateReportXml();
            DataSet ds = op.InsertRow();
            long id = (long)ds.Tables[0].Rows[0]["TableId"];
            ds.Tables[0].Rows[0]["Report_No"] = "R" + id;
            Assert.Equal(1, op.SaveData(ds));
            Assert.Equal(1, op.isExist("R" + id));
            Assert.Single(op.RetrieveList(" and TableId = " + id).Rows.Cast<DataRow>());
            Assert.Equal("R" + id, op.RetrieveRow(id).Tables[0].Rows[0]["Report_No"]);
        }

        [Fact]
        public void NumberingRules()
        {
            Session.Login();
            // Fixed ids 98 and 99 stand for the session's own database entry and one other.
            BaseOp.Orgid = 98;
            BaseOp.ExcSql("insert into SysDbFile (Orgid, OrgName) values (98, 'Own'), (99, 'Other')");
            OparateNoRule op = new OparateNoRule();
            DataSet ds = op.InsertRow();
            string no = "N" + ds.Tables[0].Rows[0]["TableId"];
            ds.Tables[0].Rows[0]["Id"] = no;
            Assert.Equal(1, op.SaveData(ds));
            Assert.Equal(1, op.IfExist(no));
            Assert.Single(Rows(op.RetrieveList(), "Id", no));

            DataTable orgs = op.GetOrgList();
            Assert.NotEmpty(Rows(orgs, "Orgid", 99));
            // GetOrgList excludes the session's own organisation.
            Assert.Empty(Rows(orgs, "Orgid", 98));
            // SaveAs(99) copies this organisation's rules to organisation 99, so the same Id is
            // then counted twice.
            op.SaveAs(99);
            Assert.Equal(2, op.IfExist(no));
            BaseOp.Orgid = 99;
            // Viewed as organisation 99, the copied rule is expected with MaxCount 4.
            Assert.Equal(4, (int)Assert.Single(Rows(op.RetrieveList(), "Id", no))["MaxCount"]);
        }
    }
}
