/*
 * Maps an Excel file name to a format code and creates the matching NPOI workbook: 2003 selects
 * the binary HSSF format and 2007 the XML-based XSSF format.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;

namespace D9.ImportOCX.ExcelService
{
    public class NewExcelHelper
    {       
        /// <summary>
        /// Takes the text after the last dot, case-sensitively. "a.xls" gives 2003 and "a.xlsx"
        /// gives 2007, while "A.XLSX" or any other extension gives 0.
        /// </summary>
        protected int GetExcelEdition(string fileName)
        {
            int excelEdition = 0;
            string[] fileNameArr = fileName.Split('.');
            int arrCount = fileNameArr.Length;
            string endFile = fileNameArr[arrCount - 1];
            switch (endFile)
            {
                case "xls":
                    excelEdition = 2003;
                    break;
                case "xlsx":
                    excelEdition = 2007;
                    break;
            }

            return excelEdition;
        }

        /// <summary>
        /// Reads the stream when one is given, and otherwise makes an empty workbook. Any edition
        /// other than 2003 or 2007, such as the 0 from GetExcelEdition, returns null.
        /// </summary>
        protected IWorkbook CreateWorkBook(int edition, System.IO.Stream excelFileStream = null)
        {
            switch (edition)
            {
                case 2003:
                    if (excelFileStream!= null)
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
                default:
                    return null;
            }
        }

        /// <summary>
        /// Matches ".xlsx" case-insensitively anywhere past the first character, so "a.XLSX.bak"
        /// gives 2007. Everything else, including ".xlsx" with nothing before it, gives 2003.
        /// </summary>
        protected int GetExcelType(string fileName)
        {
            if (fileName.ToUpper().IndexOf(".XLSX".ToUpper()) > 0)
                return 2007;
            return 2003;
        }

       
    }
}
