// Stands in for the workbook classes of the paid Aspose.Excel component: an in-memory workbook
// with one sheet that saves as an Excel 2003 XML spreadsheet.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Aspose.Excel
{
    public enum FileFormatType
    {
        Excel2003
    }

    public enum TextAlignmentType
    {
        General,
        Center
    }

    public class Excel
    {
        private readonly List<Worksheet> worksheets = new List<Worksheet> { new Worksheet("Sheet1") };

        public IList<Worksheet> Worksheets
        {
            get { return worksheets; }
        }

        /// <summary>
        /// Writes the workbook as an Excel 2003 XML spreadsheet.
        /// </summary>
        public void Save(Stream stream, FileFormatType format)
        {
            // The format argument is ignored and the output is always an Excel 2003 XML
            // spreadsheet, unlike Aspose, which writes a binary workbook for this format. Styles,
            // fonts and number formats are never written, so setting them has no effect on the
            // saved file.
            XmlWriterSettings settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = false, CloseOutput = false };
            const string ss = "urn:schemas-microsoft-com:office:spreadsheet";
            using (XmlWriter w = XmlWriter.Create(stream, settings))
            {
                w.WriteStartDocument();
                w.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                w.WriteStartElement("Workbook", ss);
                w.WriteAttributeString("xmlns", "ss", null, ss);
                foreach (Worksheet sheet in worksheets)
                {
                    w.WriteStartElement("Worksheet", ss);
                    w.WriteAttributeString("Name", ss, sheet.Name);
                    w.WriteStartElement("Table", ss);
                    w.WriteAttributeString("DefaultColumnWidth", ss, (sheet.Cells.StandardWidth * 7).ToString(CultureInfo.InvariantCulture));
                    foreach (KeyValuePair<int, SortedDictionary<int, Cell>> row in sheet.Cells.Rows)
                    {
                        w.WriteStartElement("Row", ss);
                        w.WriteAttributeString("Index", ss, (row.Key + 1).ToString(CultureInfo.InvariantCulture));
                        double height;
                        if (sheet.Cells.RowHeights.TryGetValue(row.Key, out height))
                            w.WriteAttributeString("Height", ss, height.ToString(CultureInfo.InvariantCulture));
                        foreach (KeyValuePair<int, Cell> cell in row.Value)
                        {
                            w.WriteStartElement("Cell", ss);
                            w.WriteAttributeString("Index", ss, (cell.Key + 1).ToString(CultureInfo.InvariantCulture));
                            if (cell.Value.MergeAcross > 0)
                                w.WriteAttributeString("MergeAcross", ss, cell.Value.MergeAcross.ToString(CultureInfo.InvariantCulture));
                            if (cell.Value.Value != null)
                            {
                                w.WriteStartElement("Data", ss);
                                w.WriteAttributeString("Type", ss, cell.Value.DataType);
                                w.WriteString(cell.Value.Text);
                                w.WriteEndElement();
                            }
                            w.WriteEndElement();
                        }
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndDocument();
            }
        }
    }

    public class Worksheet
    {
        private readonly Cells cells = new Cells();

        internal Worksheet(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public Cells Cells
        {
            get { return cells; }
        }
    }

    public class Cells
    {
        internal readonly SortedDictionary<int, SortedDictionary<int, Cell>> Rows = new SortedDictionary<int, SortedDictionary<int, Cell>>();
        internal readonly Dictionary<int, double> RowHeights = new Dictionary<int, double>();

        public Cells()
        {
            StandardWidth = 8.43;
        }

        /// <summary>
        /// Default column width, in characters.
        /// </summary>
        public double StandardWidth { get; set; }

        public void SetRowHeight(int row, double height)
        {
            RowHeights[row] = height;
        }

        public Range CreateRange(int firstRow, int firstColumn, int rowCount, int columnCount)
        {
            return new Range(this, firstRow, firstColumn, rowCount, columnCount);
        }

        internal Cell GetCell(int row, int column)
        {
            SortedDictionary<int, Cell> cols;
            if (!Rows.TryGetValue(row, out cols))
            {
                cols = new SortedDictionary<int, Cell>();
                Rows.Add(row, cols);
            }
            Cell cell;
            if (!cols.TryGetValue(column, out cell))
            {
                cell = new Cell();
                cols.Add(column, cell);
            }
            return cell;
        }
    }

    public class Range
    {
        private readonly Cells cells;
        private readonly int firstRow, firstColumn, rowCount, columnCount;

        internal Range(Cells cells, int firstRow, int firstColumn, int rowCount, int columnCount)
        {
            this.cells = cells;
            this.firstRow = firstRow;
            this.firstColumn = firstColumn;
            this.rowCount = rowCount;
            this.columnCount = columnCount;
        }

        /// <summary>
        /// The cell at the given offsets from the range's top left corner.
        /// </summary>
        public Cell this[int row, int column]
        {
            get
            {
                if (row < 0 || row >= rowCount || column < 0 || column >= columnCount)
                    throw new ArgumentOutOfRangeException("row/column");
                return cells.GetCell(firstRow + row, firstColumn + column);
            }
        }

        /// <summary>
        /// Merges the range across its columns (one row at a time).
        /// </summary>
        public void Merge()
        {
            // Each row is merged on its own, so a range of several rows becomes several one-row
            // merges, unlike Aspose, which merges the whole range into one area.
            for (int r = 0; r < rowCount; r++)
            {
                cells.GetCell(firstRow + r, firstColumn).MergeAcross = columnCount - 1;
            }
        }
    }

    public class Cell
    {
        private readonly Style style = new Style();

        internal object Value;
        internal int MergeAcross;

        public Style Style
        {
            get { return style; }
        }

        public void PutValue(string value)
        {
            Value = value;
        }

        public void PutValue(int value)
        {
            Value = value;
        }

        public void PutValue(double value)
        {
            Value = value;
        }

        public void PutValue(DateTime value)
        {
            Value = value;
        }

        internal string DataType
        {
            get
            {
                if (Value is string) return "String";
                if (Value is DateTime) return "DateTime";
                return "Number";
            }
        }

        internal string Text
        {
            get
            {
                if (Value is DateTime) return ((DateTime)Value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                return Convert.ToString(Value, CultureInfo.InvariantCulture);
            }
        }
    }

    public class Style
    {
        private readonly Font font = new Font();

        public TextAlignmentType HorizontalAlignment { get; set; }

        public TextAlignmentType VerticalAlignment { get; set; }

        /// <summary>
        /// Custom number format.
        /// </summary>
        public string Custom { get; set; }

        public Font Font
        {
            get { return font; }
        }
    }

    public class Font
    {
        public string Name { get; set; }

        public int Size { get; set; }

        public bool IsBold { get; set; }
    }
}
