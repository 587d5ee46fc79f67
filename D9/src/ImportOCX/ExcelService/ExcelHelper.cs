/*
 * Maps an Excel file name to an edition code (2003 for .xls, 2007 for .xlsx) and builds the
 * matching NPOI workbook from that code. GetExcelEdition and GetExcelType both yield the code that
 * CreateWorkBook switches on, but they read the name differently. CreateWorkBook loads from a
 * stream when one is given and otherwise creates an empty workbook.
 */
using System;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;

namespace D9.ImportOCX.ExcelService
{
    /// <summary>
    /// NPOI 读取Excel公共类
    /// </summary>
    public class ExcelHelper
    {
        /// <summary>
        /// 得到Excel文件的版本
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        protected int GetExcelEdition(string fileName)
        {
            // 0 is kept when the extension matches neither case, e.g. "data.csv" gives 0, for
            // which CreateWorkBook returns null.
            int edition = 0;
            string[] fileNameArray = fileName.Split('.');
            int fileNameArrayLength = fileNameArray.Length;
            // Takes the text after the last dot. The match below is case-sensitive, so "a.XLS"
            // gives 0, and a name with no dot is compared whole.
            string postfixName = fileNameArray[fileNameArrayLength - 1];
            switch (postfixName)
            {
                case "xls":
                    edition = 2003;
                    break;

                case "xlsx":
                    edition = 2007;
                    break;
            }
            return edition;
        }

        /// <summary>
        /// 根据excel版本，实例IWorkBook
        /// </summary>
        /// <param name="edition"></param>
        /// <param name="excelFileStream"></param>
        /// <returns></returns>
        protected IWorkbook CreateWorkBook(int edition, Stream excelFileStream = null)
        {
            // Any code other than 2003 or 2007 falls through to null.
            switch (edition)
            {
                case 2003:
                    // HSSF reads or creates the binary .xls format; XSSF below does the same for
                    // the .xlsx (OOXML) format.
                    if (excelFileStream != null)
                    {
                        return new HSSFWorkbook(excelFileStream);
                    }
                    else
                    {
                        return new HSSFWorkbook();
                    }

                case 2007:
                    if (excelFileStream != null)
                    {
                        return new XSSFWorkbook(excelFileStream);
                    }
                    else
                    {
                        return new XSSFWorkbook();
                    }

            }
            return null;
        }

        /// <summary>
        /// 判断 excel版本
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        protected int GetExcelType(string fileName)
        {
            // Case-insensitive search anywhere after the first character: "report.xlsx.bak" gives
            // 2007, and every other name, including "data.csv", gives 2003.
            if (fileName.ToUpper().IndexOf(".xlsx".ToUpper()) > 0)
            {
                return 2007;
            }
            else
            {
                return 2003;
            }
        }
    }
}
