using System;
using BaseClient;
using Xunit;

// BaseOp's session is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SettingLogic.Tests
{
    public static class Session
    {
        /// <summary>Sets the session as login does, for a new organisation, and returns its id.</summary>
        public static int Login()
        {
            // SETTINGLOGIC_DB overrides the local default database.
            BaseOp.ConnectionString = Environment.GetEnvironmentVariable("SETTINGLOGIC_DB")
                ?? "Host=127.0.0.1;Username=postgres;Password=postgres;Database=settinglogic";
            // A fresh id keeps each test's rows apart from earlier runs.
            BaseOp.Orgid = (int)BaseOp.GetTableId("orgcs");
            // Tests change Userid and Datarang; resetting them stops one test leaking into the
            // next.
            BaseOp.Userid = 0;
            BaseOp.Username = "admin";
            BaseOp.OrgShortName = "HQ";
            BaseOp.Datarang = "";
            return BaseOp.Orgid;
        }
    }
}
