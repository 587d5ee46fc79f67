using System;
using System.Collections.Generic;
using System.Data;
using D9.ImportOCX;
using D9.ImportOCX.Bill;
using D9.ImportOCX.ExcelService;
using D9.ImportOCX.Model;
using D9.Tests.Hosting;
using Galbenia.Web.Script;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using SqlServerStub;
using Xunit;

namespace D9.Tests.Import
{
    public class ExcelImportRulesTests
    {
        [Fact]
        public void AWorkbookWithoutARequiredColumnIsRefused()
        {
            // Two columns are marked NotEmpty. The header below carries the captions of UserCode
            // and Comment but not that of FullName, so FullName is the required column that is
            // missing.
            var template = new XMLTable
            {
                Name = "部门模板",
                ColumnsData = new List<ColumnData>
                {
                    new ColumnData { DataField = "UserCode", Caption = "部门编号", NotEmpty = 1 },
                    new ColumnData { DataField = "FullName", Caption = "部门名称", NotEmpty = 1 },
                    new ColumnData { DataField = "Comment", Caption = "备注" }
                }
            };
            ISheet sheet = new HSSFWorkbook().CreateSheet("Sheet1");
            IRow header = sheet.CreateRow(0);
            header.CreateCell(0).SetCellValue("部门编号");
            header.CreateCell(1).SetCellValue("备注");
            IRow row = sheet.CreateRow(1);
            row.CreateCell(0).SetCellValue("001");
            row.CreateCell(1).SetCellValue("x");

            // The exception message is expected to name the missing column by its caption, not by
            // its DataField.
            var ex = Assert.Throws<NotSupportedException>(() => new NewExcelService(template).ExcelToDataTable(sheet, 1, false));
            Assert.Contains("部门名称", ex.Message);
        }

        [Fact]
        public void ARowOfAWarehouseWithoutADefaultSpotIsRefusedWithAMessage()
        {
            var billTables = new DataTable();
            billTables.Columns.Add("BillTable");
            billTables.Columns.Add("BillDetail");
            billTables.Rows.Add("PD_BillIndex", "PD_BillDetail");
            // Any command whose text contains "FROM PD_BillType" is answered with this one row,
            // which names the bill's header and detail tables.
            StubAnswers.Add("FROM PD_BillType", billTables);
            try
            {
                using (var db = new DbHelper(TestRequests.StubDb))
                {
                    // Storage spots are off and the row names none; the warehouse has no spot.
                    int spotId;
                    // The call passes an empty spot name, warehouse 3 and a default ConfigInfo.
                    // The refusal comes back as the returned text, and spotId is set to 0 through
                    // the out parameter.
                    string error = new BillDataCheck(db, 11).WhsPtCheck("", 3, out spotId, new ConfigInfo());

                    Assert.Equal("仓库没有可用的默认货位!", error);
                    Assert.Equal(0, spotId);
                }
            }
            finally
            {
                StubAnswers.Clear();
            }
        }
    }
}
