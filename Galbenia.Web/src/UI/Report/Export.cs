/*
 * Turns a report description posted by the browser into a spreadsheet download. Initialize reads
 * and unescapes the "data" request parameter, deserializes it into a hash object, and uses
 * Settings.WebExportMode to pick a writer: Aspose.Excel (.xls), NPOI HSSF (.xls) or NPOI XSSF
 * (.xlsx). Every writer lays the sheet out top to bottom in the same order: an optional merged
 * title row, then name/value rows for master fields plus one blank row, then a caption row for the
 * detail fields, then rows from the posted detailData item list, then rows fetched from a
 * server-side pager data source. A rowIndex passed by ref moves down as rows are written.
 * Captions, data field names and formatters are kept in three lists that must stay aligned by
 * index, including after ExpandColumn widens them. The NPOI writers cache one cell style per
 * RowKind in a dictionary created once per workbook.
 */
using System;
using System.Web;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using NPOI.HPSF;
using NPOI.POIFS.FileSystem;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Microsoft.JScript;
using Galbenia.Common;
using Galbenia.Web.Script;
using Galbenia.Web.Common;

namespace Galbenia.Web.UI.Report
{
	/// <summary>
	/// Export 的摘要说明
	/// </summary>
	public class Export : FileContent
	{
		/// <summary>
		/// File extension for the Aspose and NPOI HSSF downloads; the 2007 path uses ".xlsx"
		/// directly in SaveXlsx.
		/// </summary>
		private const string fileExt = ".xls";
		/// <summary>
		/// Column name that receives a 1-based row number when the row's data has no value under
		/// that name.
		/// </summary>
		private const string cRowNo = "行号";

		/// <summary>
		/// A missing key returns null instead of throwing, so every typed getter below treats an
		/// absent key and a null value the same way.
		/// </summary>
		private static object GetValue(IDictionary<string, object> dict, string key)
		{
			return dict.ContainsKey(key) ? dict[key] : null;
		}

		/// <summary>
		/// Falls back to defaultValue both when the key is absent and when its value is null.
		/// </summary>
		private static string GetString(IDictionary<string, object> dict, string key, string defaultValue)
		{
			string s = GetString(dict, key);
			return s ?? defaultValue;
		}

		private static string GetString(IDictionary<string, object> dict, string key)
		{
			object value = GetValue(dict, key);
			return (value != null) ? value.ToString() : null;
		}

		/// <summary>
		/// An absent key gives false; a present value must be a boxed bool, or the cast throws.
		/// </summary>
		private static bool GetBool(IDictionary<string, object> dict, string key)
		{
			object value = GetValue(dict, key);
			return (value != null) ? (bool)value : false;
		}

		/// <summary>
		/// An absent key gives -1, which GetDataFormatter's "upperCaseKind &lt;= 0" test reads as
		/// no upper-case format; a present value must be a boxed int.
		/// </summary>
		private static int GetInt(IDictionary<string, object> dict, string key)
		{
			object value = GetValue(dict, key);
			return (value != null) ? (int)value : -1;
		}

		/// <summary>
		/// Unchecked cast: an absent key gives null, and a value of any other type throws
		/// InvalidCastException.
		/// </summary>
		private static object[] GetArray(IDictionary<string, object> dict, string key)
		{
			return (object[])GetValue(dict, key);
		}

		private static IDictionary<string, object> GetDict(IDictionary<string, object> dict, string key)
		{
			return (IDictionary<string, object>)GetValue(dict, key);
		}

		public override void Initialize()
		{
			base.Initialize();

			// The client sends the report as escaped JSON in "data"; an empty value stops the
			// export with a message asking the user to retry.
			string text = Request.Params["data"];
			if (string.IsNullOrEmpty(text))
			{
				throw new InvalidOperationException("可能是网络问题导致没有取到数据，请重试！");
			}
			text = GlobalObject.unescape(text);

			// The cast assumes the JSON's top level is an object, because all later lookups read
			// keys from it.
			IHashObject data = (IHashObject)Ajax.JavaScriptSerializer.CreateInstance().DeserializeObject(text);
			string reportName = GetString(data, "reportName");

			// NPOI and NPOI2007 choose the NPOI writers; every other mode falls through to the
			// Aspose writer.
			if (Settings.WebExportMode == WebExportMode.NPOI)
			{
				NPOIExport(data, reportName);
				this.End();
			}
			else if (Settings.WebExportMode == WebExportMode.NPOI2007)
			{
				NPOIExport2007(data, reportName);
				//上面方法中是直接调用的 HttpResponse.WriteFile 和 HttpResponse.BinaryWrite 完成输出，因此需要调用 HttpResponse.End 来结束
				//这个方法会调用 HttpApplication.CompleteRequest 并抛出 ThreadAbortException
				//真正调用 CompleteRequest 的地方在 HttpApplication.ResumeSteps
				//虽然这个异常被 #try {} catch {} 过了，检测的那个条件却是 e == _stepManager.CompletionStep
				//e是真正抛出的异常类型，而CompletionStep会转到EndRequestHandler，因此ResumeSteps会因检测为false而不调用HttpApplication.CompleteRequest
				//而调用 Response.End 的代码是在语句块结束之后，因此肯定会抛 ThreadAbortException
				//如果 Reponse.End 前调用 Response.Close 则不写到客户端，否则会二次覆盖可能导致字节流损坏
				//总结：在方法中直接输出字节流的需要调用Response.End 来抛ThreadAbortException，这样既可输出数据，又可不进入 EndRequestHandler 事件
				this.End();
			}
			else
			{
				AsposeExport(data, reportName);
				this.End();
			}
		}

		/// <summary>
		/// Aspose writer: it builds the sheet in the order given in the overview, then streams it
		/// as an Excel 2003 file. It has to stay in step with CreateExcel, which follows the same
		/// steps through NPOI.
		/// </summary>
		private void AsposeExport(IHashObject data, string title)
		{
			Aspose.Excel.License license = new Aspose.Excel.License();
			// The license is set from a file name before any workbook object is created.
			license.SetLicense("Aspose.Excel.lic");

			Aspose.Excel.Excel excel = new Aspose.Excel.Excel();
			Aspose.Excel.Worksheet sheet = excel.Worksheets[0];
			sheet.Name = GetSheetName(title);
			sheet.Cells.StandardWidth = 10;

			int detailFieldsLength = 0;
			object[] detailFields = GetArray(data, "detailFields");
			detailFieldsLength = (detailFields != null) ? detailFields.Length : 0;

			int rowIndex = 0;

			//标题
			if (!string.IsNullOrEmpty(title))
			{
				// Sets how wide the merged title is: 20 detail fields give 16 columns, 5 give 5,
				// and no detail fields give 10.
				int titleColumnCount = (detailFieldsLength > 0) ? Math.Min(16, detailFieldsLength) : 10;
				sheet.Cells.SetRowHeight(rowIndex, 25);
				Aspose.Excel.Range r = CreateRow(sheet, rowIndex, titleColumnCount, new string[] { title }, true, null);
				Aspose.Excel.Cell c = r[0, 0];
				InitCell(c, /*fontSize*/16, /*isBold*/true);
				c.Style.HorizontalAlignment = Aspose.Excel.TextAlignmentType.Center;
				c.Style.VerticalAlignment = Aspose.Excel.TextAlignmentType.Center;
				++rowIndex;
			}

			//主要信息
			object[] masterFields = GetArray(data, "masterFields");
			if (masterFields != null)
			{
				foreach (IDictionary<string, object> masterField in masterFields)
				{
					string[] row = new string[] { GetString(masterField, "name"), GetString(masterField, "value") };
					Aspose.Excel.Range r = CreateRow(sheet, rowIndex, 2, row, false, null);
					Aspose.Excel.Cell c = r[0, 0];
					InitCell(c, /*fontSize*/10, /*isBold*/true);
					++rowIndex;
				}

				// The extra increment leaves one empty row between the master block and the
				// caption row.
				++rowIndex;
			}

			//详细数据
			string detailPagerId = GetString(data, "detailPagerId");
			object itemData = null;
			IList<string> dataFields = null;
			IList<IDataFormatter> dataFormatters = null;
			if (detailFields != null)
			{
				List<string> captions = new List<string>(detailFieldsLength);
				dataFields = new List<string>(detailFieldsLength);
				dataFormatters = new List<IDataFormatter>(detailFieldsLength);

				// Each detail field adds one entry to each of the three lists at the same
				// position, so captions[i], dataFields[i] and dataFormatters[i] describe the same
				// column.
				foreach (IHashObject detailField in detailFields)
				{
					captions.Add(GetString(detailField, "name"));
					dataFields.Add(GetString(detailField, "dataField"));

					IDataFormatter formatter = GetDataFormatter(detailField);
					dataFormatters.Add(formatter);
				}

				//详细列表
				if (detailPagerId != null)
				{
					IPagerDataSource ds = GetPagerDataSource(detailPagerId);
					bool fullDataMode = GetBool(data, "fullDataMode");
					// In full-data mode the cache is cleared first, so the whole result is
					// reloaded instead of being served from the cached page.
					if (fullDataMode)
					{
						ds.InvalidateCache();
					}

					ds.IsReporting = true;

					// Sources that support show-all are asked for everything with a count of -1.
					// Other sources are counted first, and a negative count leaves itemData null,
					// so no pager rows are written.
					if (ds is IPagerDataSourceSupportsShowAll)
					{
						itemData = ds.GetItemList(0, -1);
					}
					else
					{
						int itemCount = ds.GetItemCount();
						if (itemCount >= 0)
						{
							itemData = ds.GetItemList(0, itemCount);
						}
					}

					// Columns are expanded only in full-data mode, and only after data has been
					// fetched.
					if (fullDataMode && itemData != null)
					{
						if (ds is IPagerDataColumnExpand)
						{
							ColumnExpandInfo info = new ColumnExpandInfo();
							((IPagerDataColumnExpand)ds).ExpandColumn(info);

							// Expansion needs a group name and at least one caption.
							// detailFieldsLength is refreshed so the caption row covers the
							// widened column list.
							if (!string.IsNullOrEmpty(info.Name) && info.Captions.Count > 0)
							{
								ExpandColumn(info, data, detailFields, captions, dataFields, dataFormatters);
								detailFieldsLength = dataFields.Count;
							}
						}
					}

					// The cache is cleared again once the rows are in hand.
					ds.InvalidateCache();
				}

				// The caption row is written after any expansion, so it shows the final column
				// list.
				Aspose.Excel.Range r = CreateRow(sheet, rowIndex, detailFieldsLength, captions, true, null);
				++rowIndex;
			}

			//明细表数据
			IDictionary<string, object> detailData = GetDict(data, "detailData");
			if (detailData != null)
			{
				object[] itemList = GetArray(detailData, "itemList");
				if (itemList != null)
				{
					AddDetailData(sheet, ref rowIndex, itemList, dataFields, dataFormatters);
				}
			}

			//详细列表数据
			if (itemData != null)
			{
				AddDetailPagerData(sheet, ref rowIndex, itemData, dataFields, dataFormatters);
			}

			HttpResponse resp = Context.Response;
			// Clear drops any output buffered earlier, so only the workbook bytes follow the
			// headers.
			resp.Clear();
			resp.ContentType = "application/vnd.ms-excel";
			// The download name is the current time in the form yyyy_MM_dd-HH_mm_ss plus ".xls".
			string fileDownloadName = DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss") + fileExt;
			resp.AppendHeader("content-disposition", WebUtils.EncodeAttachmentFileName(fileDownloadName));
			excel.Save(resp.OutputStream, Aspose.Excel.FileFormatType.Excel2003);
		}

		#region NPOIExport2007
		/// <summary>
		/// Builds an .xlsx workbook through the shared NPOI layout code and sends it through a
		/// temporary file.
		/// </summary>
		private void NPOIExport2007(IHashObject data, string title)
		{
			XSSFWorkbook workbook = new XSSFWorkbook();
			CreateExcel(data, title, workbook);
			SaveXlsx(workbook);
		}

		/// <summary>
		/// Repeats AsposeExport's steps through NPOI interfaces, so one method serves both HSSF and
		/// XSSF workbooks. The sheet is named by GetSheetName, and rowIndex advances exactly as in
		/// the Aspose writer.
		/// </summary>
		private void CreateExcel(IHashObject data, string title, IWorkbook workbook)
		{
			ISheet sheet = workbook.CreateSheet(GetSheetName(title));
			sheet.DefaultColumnWidth = 10;
			IPrintSetup ps = sheet.PrintSetup;
			// Print setup: A4 paper, without scaling the sheet to fit one page.
			ps.PaperSize = (short)PaperSize.A4;
			sheet.FitToPage = false;

			//缓存样式
			IDictionary<RowKind, ICellStyle> styleDictionary = new Dictionary<RowKind, ICellStyle>();

			int detailFieldsLength = 0;
			object[] detailFields = GetArray(data, "detailFields");
			detailFieldsLength = (detailFields != null) ? detailFields.Length : 0;

			int rowIndex = 0;

			//标题
			if (!string.IsNullOrEmpty(title))
			{
				int titleColumnCount = (detailFieldsLength > 0) ? Math.Min(16, detailFieldsLength) : 10;
				ICell cell = CreateRow(sheet, rowIndex, titleColumnCount, new string[] { title }, true, null, RowKind.Title, styleDictionary);
				// NPOI row height is in twentieths of a point, so 500 is 25 points, the same
				// height the Aspose writer uses.
				sheet.GetRow(rowIndex).Height = 500;
				// Alignment is changed on the style cached for RowKind.Title, so every cell in the
				// title row shares it.
				cell.CellStyle.VerticalAlignment = VerticalAlignment.Center;
				cell.CellStyle.Alignment = HorizontalAlignment.Center;
				++rowIndex;
			}

			//主要信息
			object[] masterFields = GetArray(data, "masterFields");
			if (masterFields != null)
			{
				foreach (IDictionary<string, object> masterField in masterFields)
				{
					string[] row = new string[] { GetString(masterField, "name"), GetString(masterField, "value") };
					ICell cell = CreateRow(sheet, rowIndex, 2, row, false, null, RowKind.MasterFields, styleDictionary);
					InitCell(cell, /*fontSize*/10, /*isBold*/true, RowKind.MasterFields, styleDictionary);
					++rowIndex;
				}

				++rowIndex;
			}

			//详细数据
			string detailPagerId = GetString(data, "detailPagerId");
			object itemData = null;
			IList<string> dataFields = null;
			IList<IDataFormatter> dataFormatters = null;
			if (detailFields != null)
			{
				List<string> captions = new List<string>(detailFieldsLength);
				dataFields = new List<string>(detailFieldsLength);
				dataFormatters = new List<IDataFormatter>(detailFieldsLength);

				foreach (IHashObject detailField in detailFields)
				{
					captions.Add(GetString(detailField, "name"));
					dataFields.Add(GetString(detailField, "dataField"));

					IDataFormatter formatter = GetDataFormatter(detailField);
					dataFormatters.Add(formatter);
				}

				//详细列表
				if (detailPagerId != null)
				{
					IPagerDataSource ds = GetPagerDataSource(detailPagerId);
					bool fullDataMode = GetBool(data, "fullDataMode");
					if (fullDataMode)
					{
						ds.InvalidateCache();
					}

					ds.IsReporting = true;

					if (ds is IPagerDataSourceSupportsShowAll)
					{
						itemData = ds.GetItemList(0, -1);
					}
					else
					{
						int itemCount = ds.GetItemCount();
						if (itemCount >= 0)
						{
							itemData = ds.GetItemList(0, itemCount);
						}
					}

					if (fullDataMode && itemData != null)
					{
						if (ds is IPagerDataColumnExpand)
						{
							ColumnExpandInfo info = new ColumnExpandInfo();
							((IPagerDataColumnExpand)ds).ExpandColumn(info);

							if (!string.IsNullOrEmpty(info.Name) && info.Captions.Count > 0)
							{
								ExpandColumn(info, data, detailFields, captions, dataFields, dataFormatters);
								detailFieldsLength = dataFields.Count;
							}
						}
					}

					ds.InvalidateCache();
				}

				// The caption row uses the ColumnName style, which is created from the first
				// caption cell and is bold.
				ICell cell = CreateRow(sheet, rowIndex, detailFieldsLength, captions, true, null, RowKind.ColumnName, styleDictionary);
				++rowIndex;
			}

			//明细表数据
			IDictionary<string, object> detailData = GetDict(data, "detailData");
			if (detailData != null)
			{
				object[] itemList = GetArray(detailData, "itemList");
				if (itemList != null)
				{
					AddDetailData(sheet, ref rowIndex, itemList, dataFields, dataFormatters, styleDictionary);
				}
			}

			//详细列表数据
			if (itemData != null)
			{
				AddDetailPagerData(sheet, ref rowIndex, itemData, dataFields, dataFormatters, styleDictionary);
			}
		}

		/// <summary>
		/// Writes the workbook to a file named by a GUID under the application's "data" folder,
		/// sends that file, and then deletes it. File.Create throws if that folder does not exist.
		/// </summary>
		private void SaveXlsx(XSSFWorkbook workbook)
		{
			HttpResponse response = Context.Response;
			response.Clear();
			response.ContentType = "application/openxmlformats-officedocument.spreadsheetml.sheet";
			string fileDownloadName = DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss") + ".xlsx";
			response.AppendHeader("Content-Disposition", WebUtils.EncodeAttachmentFileName(fileDownloadName));

			string filePath = System.AppDomain.CurrentDomain.BaseDirectory + @"data\" + Guid.NewGuid().ToString();
			using (FileStream fs = File.Create(filePath))
			{
				workbook.Write(fs);
			}

			//先保存到当前路径，才输出，这样才正确，否则打开乱码
			response.WriteFile(filePath);
			response.Flush();
			// The delete comes after Flush, so the file contents have already been sent when it is
			// removed.
			if (File.Exists(filePath)) File.Delete(filePath);
		}
		#endregion

		/// <summary>
		/// Builds an HSSF workbook with a document summary property set, lays it out with
		/// CreateExcel, then buffers it in memory and sends the bytes with BinaryWrite.
		/// </summary>
		private void NPOIExport(IHashObject data, string title)
		{
			HSSFWorkbook hssfworkbook = new HSSFWorkbook();

			DocumentSummaryInformation dsi = PropertySetFactory.CreateDocumentSummaryInformation();
			dsi.Company = "Contoso Ltd.";
			hssfworkbook.DocumentSummaryInformation = dsi;

			CreateExcel(data, title, hssfworkbook);

			HttpResponse resp = Context.Response;
			resp.Clear();
			resp.ContentType = "application/vnd.ms-excel";
			string fileDownloadName = DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss") + fileExt;
			resp.AppendHeader("content-disposition", WebUtils.EncodeAttachmentFileName(fileDownloadName));
			using (MemoryStream file = new MemoryStream())
			{
				hssfworkbook.Write(file);
				resp.BinaryWrite(file.ToArray());
			}
		}

		#region DataFormatter
		/// <summary>
		/// Records where a requested data field sits in a source row and which formatter applies to
		/// it. GetRowValues keeps these by field name, so each name is searched for once per item
		/// list rather than once per row.
		/// </summary>
		private struct CellDataFormatter
		{
			private IDataFormatter formatter;
			private int columnIndex;

			public IDataFormatter Formatter
			{
				get { return formatter; }
				set { formatter = value; }
			}

			public int ColumnIndex
			{
				get { return columnIndex; }
				set { columnIndex = value; }
			}
		}

		/// <summary>
		/// replaceText takes priority over columnType. Otherwise the column type picks the
		/// formatter, and an unknown or missing type returns null, which leaves values unformatted.
		/// For Number, an upperCaseKind of 0 or less (or absent, -1) gives a NumberFormatter. Any
		/// higher value gives the upper-case formatter with decimalDigits when positive, or
		/// decimalScale otherwise; for example, digits absent (-1) and scale 2 gives 2.
		/// </summary>
		private static IDataFormatter GetDataFormatter(IHashObject field)
		{
			IDataFormatter formatter = null;

			string replaceText = GetString(field, "replaceText");
			if (string.IsNullOrEmpty(replaceText))
			{
				string columnType = GetString(field, "columnType");
				switch (columnType)
				{
					case "Number":
						int decimalDigits = GetDecimalDigits(field);
						int decimalScale = GetDecimalScale(field);
						int upperCaseKind = GetInt(field, "upperCaseKind");
						if (upperCaseKind <= 0)
						{
							formatter = new NumberFormatter(decimalDigits, decimalScale, GetDisplayThousandSeperator(field), false);
						}
						else
						{
							formatter = new NumberUpperCaseFormatter((decimalDigits > 0) ? decimalDigits : decimalScale, (NumberUpperCaseKind)upperCaseKind);
						}
						break;

					case "Percent":
						formatter = new NumberFormatter(GetDecimalDigits(field), GetDecimalScale(field), GetDisplayThousandSeperator(field), true);
						break;

					case "Date":
						formatter = new DateTimeFormatter(true);
						break;

					case "DateTime":
						formatter = new DateTimeFormatter(false);
						break;

					case "DropDown":
						// The "as" cast turns an itemData of any other type into null instead of
						// throwing.
						formatter = new DropDownFormatter(GetValue(field, "itemData") as IHashObject);
						break;
				}
			}
			else
			{
				formatter = new ReplaceTextFormatter(replaceText);
			}

			return formatter;
		}
		#endregion

		/// <summary>
		/// Swaps the detail columns whose groupName equals info.Name for the columns the data
		/// source reports. index is the first matching position and expandCount the number of
		/// matches. Because the removal takes expandCount entries in a row starting at index, the
		/// grouped fields are expected to be next to each other in detailFields.
		/// </summary>
		private void ExpandColumn(ColumnExpandInfo info, IHashObject data, object[] detailFields, IList<string> captions, IList<string> dataFields, IList<IDataFormatter> dataFormatters)
		{
			int expandCount = 0;
			int index = -1;
			int count = 0;

			foreach (IDictionary<string, object> detailField in detailFields)
			{
				string groupName = GetString(detailField, "groupName");
				if (groupName == info.Name)
				{
					if (index < 0)
					{
						index = count;
					}

					++expandCount;
				}

				++count;
			}

			// No detail field carries the group name, so there is nothing to replace.
			if (index < 0)
			{
				throw new InvalidOperationException("找不到展开列 " + info.Name);
			}

			int dataFieldCount = info.DataFields.Count;
			// Each caption covers groupCount data fields. For example, 2 captions and 6 data
			// fields give groupCount 3.
			int groupCount = dataFieldCount / info.Captions.Count;

			// One field per caption: captions are taken one to one, and every new column reuses
			// the formatter of the first replaced column.
			if (groupCount == 1)
			{
				IDataFormatter formatter = dataFormatters[index];

				// Removing from the last match backwards keeps the lower indices valid while
				// entries are taken out.
				for (int i = expandCount - 1; i >= 0; --i)
				{
					count = i + index;
					dataFields.RemoveAt(count);
					captions.RemoveAt(count);
					dataFormatters.RemoveAt(count);
				}

				for (int i = 0; i < dataFieldCount; ++i)
				{
					count = i + index;
					dataFields.Insert(count, info.DataFields[i]);
					captions.Insert(count, info.Captions[i]);
					dataFormatters.Insert(count, formatter);
				}
			}
			else
			{
				// For grouped expansion, the posted "columnExpands" entry for this name must hold
				// exactly groupCount items. Each item supplies a caption suffix and its own
				// formatter settings.
				IHashObject exps = data.GetValue<IHashObject>("columnExpands");
				object[] exp = null;
				if (exps != null)
				{
					exp = exps.GetValue<object[]>(info.Name);
				}

				if (exp == null)
				{
					throw new InvalidOperationException(string.Format("找不到展开信息 {0}", info.Name));
				}

				if (exp.Length != groupCount)
				{
					throw new InvalidOperationException(string.Format("展开信息 {0} 元素个数不对 {1}，应该是 {2}", info.Name, exp.Length, groupCount));
				}

				List<IDataFormatter> groupFormatters = new List<IDataFormatter>(groupCount);
				List<string> groupCaptions = new List<string>(groupCount);

				foreach (IHashObject hash in exp)
				{
					groupFormatters.Add(GetDataFormatter(hash));
					groupCaptions.Add(hash.GetValue<string>("caption"));
				}

				for (int i = expandCount - 1; i >= 0; --i)
				{
					count = i + index;
					dataFields.RemoveAt(count);
					captions.RemoveAt(count);
					dataFormatters.RemoveAt(count);
				}

				// With groupCount 3, field i=4 gets the caption info.Captions[1] +
				// groupCaptions[1] and the formatter groupFormatters[1].
				for (int i = 0; i < dataFieldCount; ++i)
				{
					count = i + index;
					dataFields.Insert(count, info.DataFields[i]);
					int index2 = i % groupCount;
					string caption = info.Captions[i / groupCount] + groupCaptions[index2];
					captions.Insert(count, caption);
					dataFormatters.Insert(count, groupFormatters[index2]);
				}
			}
		}

		#region Export
		/// <summary>
		/// These read the column's numeric settings; absent keys come back as -1 or false from
		/// GetInt and GetBool.
		/// </summary>
		private static int GetDecimalDigits(IDictionary<string, object> field)
		{
			return GetInt(field, "decimalDigits");
		}

		private static int GetDecimalScale(IDictionary<string, object> field)
		{
			return GetInt(field, "decimalScale");
		}

		private static bool GetDisplayThousandSeperator(IDictionary<string, object> field)
		{
			return GetBool(field, "displayThousandSeperator");
		}

		/// <summary>
		/// Excel does not allow '[' or ']' in sheet names, so they are replaced with full-width
		/// brackets. An empty title gets a fixed default name.
		/// </summary>
		private static string GetSheetName(string title)
		{
			return string.IsNullOrEmpty(title) ? "导出数据" : title.Replace('[', '【').Replace(']', '】');
		}

		/// <summary>
		/// Returns a boxed int, which both CreateRow overloads write as a number.
		/// </summary>
		private static object GetRowNo(int itemIndex)
		{
			return itemIndex + 1;
		}

		/// <summary>
		/// Writes one row per posted item dictionary, with values in dataFields order. A missing
		/// key leaves the cell blank, except the row-number column. rowIndex is shared by ref, so
		/// pager rows written later continue below these rows.
		/// </summary>
		private static void AddDetailData(Aspose.Excel.Worksheet sheet, ref int rowIndex, object[] itemList, IList<string> dataFields, IList<IDataFormatter> dataFormatters)
		{
			int fieldCount = dataFields.Count;
			int itemIndex = 0;

			foreach (IDictionary<string, object> itemData in itemList)
			{
				object[] row = new object[fieldCount];
				for (int i = 0; i < fieldCount; ++i)
				{
					string name = dataFields[i];
					if (itemData.ContainsKey(name))
					{
						row[i] = itemData[name];
					}
					else if (name == cRowNo)
					{
						row[i] = GetRowNo(itemIndex);
					}
				}

				CreateRow(sheet, rowIndex, fieldCount, row, false, dataFormatters);
				++rowIndex;
				++itemIndex;
			}
		}

		/// <summary>
		/// NPOI version of the posted-item writer, with the same column mapping; every cell in
		/// these rows uses the Details style.
		/// </summary>
		private static void AddDetailData(ISheet sheet, ref int rowIndex, object[] itemList, IList<string> dataFields, IList<IDataFormatter> dataFormatters, IDictionary<RowKind, ICellStyle> styleDictionary)
		{
			int fieldCount = dataFields.Count;
			int itemIndex = 0;

			foreach (IDictionary<string, object> itemData in itemList)
			{
				object[] row = new object[fieldCount];
				for (int i = 0; i < fieldCount; ++i)
				{
					string name = dataFields[i];
					if (itemData.ContainsKey(name))
					{
						row[i] = itemData[name];
					}
					else if (name == cRowNo)
					{
						row[i] = GetRowNo(itemIndex);
					}
				}

				CreateRow(sheet, rowIndex, fieldCount, row, false, dataFormatters, RowKind.Details, styleDictionary);
				++rowIndex;
				++itemIndex;
			}
		}

		/// <summary>
		/// Accepts two shapes. A _ScriptDbItemList (row arrays plus field names) is mapped through
		/// GetRowValues with a fresh per-list lookup cache. Any other IEnumerable is read per item
		/// through GetPropValues, and null items are skipped without using up a row number.
		/// Anything else throws.
		/// </summary>
		private static void AddDetailPagerData(Aspose.Excel.Worksheet sheet, ref int rowIndex, object itemData, IList<string> dataFields, IList<IDataFormatter> dataFormatters)
		{
			int itemIndex = 0;

			if (itemData is DbHelper._ScriptDbItemList)
			{
				Dictionary<string, CellDataFormatter> dict = new Dictionary<string, CellDataFormatter>();
				DbHelper._ScriptDbItemList list = (DbHelper._ScriptDbItemList)itemData;
				object[] rows = list.rows;
				foreach (object[] row in rows)
				{
					object[] row2 = GetRowValues(itemIndex, row, list.fields, dataFields, dataFormatters, dict);
					CreateRow(sheet, rowIndex, row2.Length, row2, false, dataFormatters);
					++rowIndex;
					++itemIndex;
				}
			}
			else if (itemData is IEnumerable)
			{
				foreach (object item in (IEnumerable)itemData)
				{
					if (item != null)
					{
						object[] row = GetPropValues(itemIndex, item, dataFields);
						CreateRow(sheet, rowIndex, row.Length, row, false, dataFormatters);
						++rowIndex;
						++itemIndex;
					}
				}
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// NPOI version of the pager writer. It handles the same two data shapes and writes every
		/// row with the Details style.
		/// </summary>
		private static void AddDetailPagerData(ISheet sheet, ref int rowIndex, object itemData, IList<string> dataFields, IList<IDataFormatter> dataFormatters, IDictionary<RowKind, ICellStyle> styleDictionary)
		{
			int itemIndex = 0;

			if (itemData is DbHelper._ScriptDbItemList)
			{
				DbHelper._ScriptDbItemList list = (DbHelper._ScriptDbItemList)itemData;
				object[] rows = list.rows;
				Dictionary<string, CellDataFormatter> dict = new Dictionary<string, CellDataFormatter>();
				foreach (object[] row in rows)
				{
					object[] row2 = GetRowValues(itemIndex, row, list.fields, dataFields, dataFormatters, dict);
					CreateRow(sheet, rowIndex, row2.Length, row2, false, dataFormatters, RowKind.Details, styleDictionary);
					++rowIndex;
					++itemIndex;
				}
			}
			else if (itemData is IEnumerable)
			{
				foreach (object item in (IEnumerable)itemData)
				{
					if (item != null)
					{
						object[] row = GetPropValues(itemIndex, item, dataFields);
						CreateRow(sheet, rowIndex, row.Length, row, false, dataFormatters, RowKind.Details, styleDictionary);
						++rowIndex;
						++itemIndex;
					}
				}
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Checks the cache first and reads the cached column directly; on a miss it falls back to
		/// GetRowValue, which fills the cache. For example, with dataFields ["name","amount"] and
		/// fields ["ID","Amount","Name"], the first row caches name→2 and amount→1, and later rows
		/// index straight in. Both callers pass a dictionary, so the cache lasts one item list.
		/// </summary>
		private static object[] GetRowValues(int itemIndex, object[] rowData, string[] rowFields, IList<string> dataFields, IList<IDataFormatter> dataFormatters, Dictionary<string, CellDataFormatter> dictionary = null)
		{
			int fieldCount = dataFields.Count;
			object[] row = new object[fieldCount];
			for (int i = 0; i < fieldCount; ++i)
			{
				CellDataFormatter cdf;
				if (dictionary.TryGetValue(dataFields[i], out cdf))
				{
					row[i] = cdf.Formatter != null ? cdf.Formatter.Format(rowData[cdf.ColumnIndex]) : rowData[cdf.ColumnIndex];
				}
				else
				{
					IDataFormatter formatter = (dataFormatters != null) ? dataFormatters[i] : null;
					row[i] = GetRowValue(itemIndex, rowData, rowFields, dataFields[i], formatter, dictionary);
				}
			}

			return row;
		}

		/// <summary>
		/// Field names are matched without regard to case. A match stores the column index and
		/// formatter, then returns the formatted value. The row-number branch is never cached, so
		/// each row gets its own number. Unmatched fields are not cached either: they are searched
		/// again on every row and give null.
		/// </summary>
		private static object GetRowValue(int itemIndex, object[] rowData, string[] rowFields, string dataField, IDataFormatter dataFormatter, Dictionary<string, CellDataFormatter> dictionary)
		{
			for (int i = 0; i < rowFields.Length; ++i)
			{
				if (StringUtils.EqualsIgnoreCase(rowFields[i], dataField))
				{
					CellDataFormatter cdf = new CellDataFormatter();
					cdf.ColumnIndex = i;
					cdf.Formatter = dataFormatter;
					dictionary.Add(dataField, cdf);

					object value = rowData[i];
					return (dataFormatter != null) ? dataFormatter.Format(value) : value;
				}
				else if (dataField == cRowNo)
				{
					return GetRowNo(itemIndex);
				}
			}

			return null;
		}

		/// <summary>
		/// Looks up each column by dictionary key first, then by reflected property. The row number
		/// is used only when neither source has the name. A dictionary key whose value is null
		/// still counts as found and leaves the cell blank.
		/// </summary>
		private static object[] GetPropValues(int itemIndex, object item, IList<string> dataFields)
		{
			int fieldCount = dataFields.Count;
			object[] row = new object[fieldCount];

			for (int i = 0; i < fieldCount; ++i)
			{
				string name = dataFields[i];
				bool isValid = false;
				if (item is IDictionary)
				{
					IDictionary dict = (IDictionary)item;
					if (dict.Contains(name))
					{
						row[i] = dict[name];
						isValid = true;
					}
				}

				if (!isValid)
				{
					PropInfo p = ReflectionUtils.FindProp(item, name);
					isValid = (p != null);
					row[i] = isValid ? p.Value : null;
				}

				if (!isValid && name == cRowNo)
				{
					row[i] = GetRowNo(itemIndex);
				}
			}

			return row;
		}

		private static ICell CreateRow(ISheet sheet, int rowIndex, int columnCount, IList values, bool isBold, IList<IDataFormatter> dataFormatters, RowKind kind, IDictionary<RowKind, ICellStyle> styleDictionary)
		{
			// The column cap is 500 in the 2007 mode and 256 otherwise, and 256 is the .xls column
			// limit. Values past the cap are dropped.
			var columnLimit = Settings.WebExportMode == WebExportMode.NPOI2007 ? 500 : 256;
			IRow row = sheet.CreateRow(rowIndex);
			// A single value is taken to be a title and merged across columnCount columns; for
			// example, 16 columns merge cells 0 to 15.
			if (values.Count == 1)
			{
				CellRangeAddress cellRangeAddress = new CellRangeAddress(rowIndex, rowIndex, 0, Math.Min(columnCount, columnLimit) - 1);
				sheet.AddMergedRegion(cellRangeAddress);
			}

			for (int i = 0, count = Math.Min(values.Count, columnLimit); i < count; ++i)
			{
				ICell cell = row.CreateCell(i);
				InitCell(cell, /*fontSize*/10, isBold, kind, styleDictionary);
				object value = values[i];
				if (value != null)
				{
					Type type = value.GetType();
					if (type == typeof(string))
					{
						cell.SetCellValue((string)value);
					}
					else if (type == typeof(ulong) || type == typeof(long) || type == typeof(char))
					{
						cell.SetCellValue(System.Convert.ToString(value));
					}
					else if (type == typeof(int))
					{
						cell.SetCellValue((int)value);
					}
					else if (type == typeof(bool))
					{
						// Booleans become check and cross marks rather than TRUE/FALSE.
						cell.SetCellValue((bool)value ? "√" : "×");
					}
					else if (type == typeof(decimal))
					{
						cell.SetCellValue(decimal.ToDouble((decimal)value));
					}
					else if (type == typeof(double))
					{
						cell.SetCellValue((double)value);
					}
					else if (type == typeof(DateTime))
					{
						cell.SetCellValue((DateTime)value);
					}
					else if (type == typeof(sbyte) || type == typeof(short))
					{
						cell.SetCellValue(System.Convert.ToInt32(value));
					}
					else if (type != typeof(DBNull))
					{
						throw new InvalidOperationException(string.Format("不支持的数据类型 {0}: {1}", type.Name, value));
					}
				}
			}

			// Returns the first cell so the title and master-field steps can change its style
			// further.
			return row.Cells[0];
		}

		/// <summary>
		/// Creates the style for a RowKind from the first cell of that kind and reuses it after
		/// that, so later fontSize and isBold arguments for the same kind have no effect. In NPOI
		/// mode a size of 10 becomes a font height of 200; in the 2007 mode the size is passed
		/// unchanged. The bold weight also depends on the mode.
		/// </summary>
		private static void InitCell(ICell cell, short fontSize, bool isBold, RowKind kind, IDictionary<RowKind, ICellStyle> styleDictionary)
		{
			ICellStyle style;
			if (!styleDictionary.ContainsKey(kind))
			{
				style = cell.Sheet.Workbook.CreateCellStyle();
				IFont font = cell.Sheet.Workbook.CreateFont();
				font.FontName = "宋体";
				font.FontHeight = (Settings.WebExportMode == WebExportMode.NPOI) ? (fontSize * 20) : fontSize;
				font.Boldweight = isBold ? (Settings.WebExportMode == WebExportMode.NPOI) ? (short)1000 : (short)FontBoldWeight.Bold : (short)240;
				style.SetFont(font);
				styleDictionary.Add(kind, style);
			}
			else
			{
				styleDictionary.TryGetValue(kind, out style);
			}

			cell.CellStyle = style;
		}

		/// <summary>
		/// Aspose version of the row writer: one row spanning columnCount columns, capped at 256,
		/// with the same merge and type rules. After a value is set, its column's formatter may
		/// supply a custom number format for the cell, so dataFormatters needs an entry for each
		/// written column.
		/// </summary>
		private static Aspose.Excel.Range CreateRow(Aspose.Excel.Worksheet sheet, int rowIndex, int columnCount, IList values, bool isBold, IList<IDataFormatter> dataFormatters)
		{
			Aspose.Excel.Range r = sheet.Cells.CreateRange(rowIndex, 0, 1, Math.Min(columnCount, 256));
			if (values.Count == 1)
			{
				r.Merge();
			}

			for (int i = 0; i < Math.Min(values.Count, 256); ++i)
			{
				Aspose.Excel.Cell cell = r[/*row*/0, /*column*/i];
				InitCell(cell, /*fontSize*/10, isBold);
				object value = values[i];
				if (value != null)
				{
					Type type = value.GetType();
					if (type == typeof(string))
					{
						cell.PutValue((string)value);
					}
					else if (type == typeof(ulong) || type == typeof(long) || type == typeof(char))
					{
						cell.PutValue(System.Convert.ToString(value));
					}
					else if (type == typeof(int))
					{
						cell.PutValue((int)value);
					}
					else if (type == typeof(bool))
					{
						cell.PutValue((bool)value ? "√" : "×");
					}
					else if (type == typeof(decimal))
					{
						cell.PutValue(decimal.ToDouble((decimal)value));
					}
					else if (type == typeof(double))
					{
						cell.PutValue((double)value);
					}
					else if (type == typeof(DateTime))
					{
						cell.PutValue((DateTime)value);
					}
					else if (type == typeof(sbyte) || type == typeof(short))
					{
						cell.PutValue(System.Convert.ToInt32(value));
					}
					else if (type != typeof(DBNull))
					{
						throw new InvalidOperationException(string.Format("不支持的数据类型 {0}: {1}", type.Name, value));
					}

					if (dataFormatters != null)
					{
						IDataFormatter formatter = dataFormatters[i];
						if (formatter != null)
						{
							string customFormat = formatter.GetCustomFormat(value);
							if (customFormat != null)
							{
								cell.Style.Custom = customFormat;
							}
						}
					}
				}
			}

			return r;
		}

		/// <summary>
		/// Sets the font on the cell's own style each time; this writer caches no styles.
		/// </summary>
		private static void InitCell(Aspose.Excel.Cell cell, short fontSize, bool isBold)
		{
			cell.Style.Font.Name = "宋体";
			cell.Style.Font.Size = fontSize;
			cell.Style.Font.IsBold = isBold;
		}

		/// <summary>
		/// Keys for the NPOI style cache; every row written through NPOI uses one of these four
		/// styles.
		/// </summary>
		private enum RowKind { Title, MasterFields, ColumnName, Details }
		#endregion
	}
}
