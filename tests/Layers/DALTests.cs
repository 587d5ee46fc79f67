/*
 * Checks that PanelConfigDAL reads back the grid settings it saved for a grid, number and key. It
 * also checks that BaseInfoParentDAL.GetNewTypeID rejects a table name that is not a plain
 * identifier.
 */
using D9.Common;
using D9.DAL.BaseInfo;
using D9.DAL.GridConfig;
using Galbenia.Web.Script;
using System;
using Xunit;

namespace D9.Tests.Layers
{
    public class DALTests
    {
        [Fact]
        public void SavedGridSettingsAreServedFromTheCacheOfTheirProfile()
        {
            string conn = LoadDataAccess.GetConnection("ZT_PANEL");
            new PanelConfigDAL(conn, "grid1_7_zt_panel").SaveData("grid1", 7, new HashObject { { "design", "a,b" }, { "popup", "c" } });

            // A new instance is built with the same connection and key as the save, so the load
            // finds what the save stored.
            HashObject loaded = new PanelConfigDAL(conn, "grid1_7_zt_panel").LoadData("grid1", 7);

            Assert.Equal("a,b", loaded["design"]);
            Assert.Equal("c", loaded["popup"]);
        }

        [Fact]
        public void NewTypeIdRefusesNamesThatAreNotPlainIdentifiers()
        {
            Assert.Throws<ArgumentException>(() => new BaseInfoParentDAL().GetNewTypeID("TypeID", "BD_Area;drop table BD_Area"));
        }
    }
}
