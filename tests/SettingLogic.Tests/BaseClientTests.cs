/*
 * Checks BaseOp and PublicClass against a live database: generated SQL and save round trips,
 * rollback of a failed batch, unique ids under parallel calls, and encryption round trips with
 * tamper detection.
 */
using System.Data;
using System.Threading.Tasks;
using System.Linq;
using BaseClient;
using Xunit;

namespace SettingLogic.Tests
{
    public class BaseClientTests
    {
        [Fact]
        public void ReturnSaveSqlWritesDefaultsChangedColumnsAndOriginalKeys()
        {
            int orgid = Session.Login();
            long id = BaseOp.GetTableId("NoRule");
            // The false condition gives an empty table that still has NoRule's columns, in the
            // order Rows.Add fills them.
            DataTable table = BaseOp.ReturnDataTable("select * from NoRule where 1 = 2");
            // Columns after the third stay NULL and are left out of the insert, which is why Bill
            // reads back as 0 from the database.
            table.Rows.Add(id, "O'Hara", orgid);
            Assert.Equal(1, BaseOp.PublicSaveData(table, "NoRule", "TableId"));
            Assert.Equal("", BaseOp.ReturnSaveSql(table, "NoRule", "TableId"));

            // The extra alias column is never changed, so it never appears in the generated
            // update.
            DataTable read = BaseOp.ReturnDataTable("select *, Id as alias from NoRule where TableId = " + id);
            Assert.Equal("O'Hara", read.Rows[0]["Id"]);
            Assert.Equal(0, read.Rows[0]["Bill"]);
            read.Rows[0]["MaxCount"] = 6;
            Assert.Equal(1, BaseOp.PublicSaveData(read, "NoRule", "TableId"));
            Assert.Equal("6", BaseOp.ReturnValu("select MaxCount from NoRule where TableId = " + id));

            // The key is changed before Delete, so the removal of row id shows that the delete
            // uses the original key.
            read.Rows[0]["TableId"] = -id;
            read.Rows[0].Delete();
            Assert.Equal(1, BaseOp.PublicSaveData(read, "NoRule", "TableId"));
            Assert.Equal("0", BaseOp.ReturnValu("select count(*) from NoRule where TableId = " + id));

            DataTable flags = new DataTable();
            flags.Columns.Add("isused", typeof(bool));
            flags.Columns.Add("guid", typeof(System.Guid));
            flags.Rows.Add(true, System.Guid.Empty);
            Assert.Equal("insert into t (isused, guid) values (1, '00000000-0000-0000-0000-000000000000');", BaseOp.ReturnSaveSql(flags, "t", "guid"));
        }

        [Fact]
        public void ExcSqlReturnsMinusOneAndRollsBackARefusedBatch()
        {
            int orgid = Session.Login();
            // The first insert succeeds and the second fails; a count of 0 shows that the rollback
            // undid the first insert too.
            Assert.Equal(-1, BaseOp.ExcSql("insert into org (orgid) values (" + orgid + "); insert into nosuchtable values (1)"));
            Assert.Equal("0", BaseOp.ReturnValu("select count(*) from org where orgid = " + orgid));
        }

        [Fact]
        public void GetTableIdNeverGivesAnIdTwice()
        {
            Session.Login();
            long[] ids = new long[20];
            // Twenty concurrent calls on one counter must give twenty distinct ids.
            Parallel.For(0, ids.Length, i => ids[i] = BaseOp.GetTableId("orgcs"));
            Assert.Equal(ids.Length, ids.Distinct().Count());
        }

        [Fact]
        public void DecryptUndoesEncrypt()
        {
            string secret = PublicClass.Encrypt("邮箱密码 pass", "EMAIL_PASSWORD_KEY");
            Assert.NotEqual("邮箱密码 pass", secret);
            Assert.Equal("邮箱密码 pass", PublicClass.Decrypt(secret, "EMAIL_PASSWORD_KEY"));
            Assert.Equal("", PublicClass.Decrypt("", "EMAIL_PASSWORD_KEY"));
            // A fresh random nonce makes each encryption of the same text differ.
            Assert.NotEqual(secret, PublicClass.Encrypt("邮箱密码 pass", "EMAIL_PASSWORD_KEY"));
            byte[] changed = System.Convert.FromBase64String(secret);
            // Flipping one nonce bit makes the authentication check fail.
            changed[0] ^= 1;
            Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => PublicClass.Decrypt(System.Convert.ToBase64String(changed), "EMAIL_PASSWORD_KEY"));
        }
    }
}
