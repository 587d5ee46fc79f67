/*
 * An abstract, serializable pager data source that describes grid columns from a ConditionParam.
 * ExpandColumns appends up to three ColumnExpandInfo entries: two for a two-dimensional layout and
 * one main column list. It reads the param's BaseConditions and CollectionColumns hashes through
 * the keys "name" and "dataField".
 */
using System.Runtime.Serialization.Formatters.Binary;
using Galbenia.Web.Script;

namespace Galbenia.Web.UI.Collection
{
	[System.Serializable]
	public abstract class GridCollectionPagerDataSource : DbPagerDataSource, IPagerDataColumnExpands
	{
		public GridCollectionPagerDataSource(string conn, ConditionParam param = null)
			:base(conn)
		{
			this.param = param;
		}

		private ConditionParam param;
		public ConditionParam ConditionParam
		{
			get
			{
				return param;
			}
			set
			{
				param = value;
			}
		}



		public void ExpandColumns(ColumnExpandInfoList info)
		{
			//设置主左轴左侧显示的列名
			ColumnExpandInfo infoTopOne = new ColumnExpandInfo();
			infoTopOne.Name = TwoDDetailExpandColumnName;
			// This unbraced if guards only the following if. With no param, neither
			// two-dimensional entry is evaluated or added.
			if (param != null)

			if (this.ExpandTwoDDetailColumns(infoTopOne))
			{
				info.Add(infoTopOne);
			}

			ColumnExpandInfo infoTopTwo = new ColumnExpandInfo();
			infoTopTwo.Name = TwoDHeaderExpandColumnName;
			
			if(param != null)
			if (this.ExpandTwoDHeaderColumns(infoTopTwo))
			{
				info.Add(infoTopTwo);
			}

			//输出要显示的列名，按需求显示
			ColumnExpandInfo expandInfo = new ColumnExpandInfo();
			expandInfo.Name = ExpandColumnName;
			ExpandColumn(expandInfo);
			// The main entry is always added, and it stays empty when param is null.
			info.Add(expandInfo);
		}

		/// <summary>
		/// 需要主左上角需要显示的列名
		/// </summary>
		/// <param name="info"></param>
		public virtual void ExpandColumn(ColumnExpandInfo info) 
		{
			if (param == null) return;
			//设置基础列
			var colBase = this.ConditionParam.BaseConditions;
			foreach (IHashObject hash in colBase)
			{
				var xBase = hash;
				var fieldName = xBase.GetValue<string>(ColumnNameField);
				//彩种主左轴标头中有传送特殊字段
				if (!fieldName.Equals(this.ConditionParam.TransverseSummaryField))
				{
					info.Captions.Add(fieldName);
					// Captions, DataFields and ReportFields each get one item per column, so the
					// three lists stay aligned by index.
					info.DataFields.Add(xBase.GetValue<string>(ColumnDataField));
					info.ReportFields.Add(xBase.GetValue<string>(ColumnDataField));
				}
			}

			//如果没有二维表时需要输出详细列表
			if (!this.ConditionParam.TwoDShow)
			{
				var xBaseCol = this.ConditionParam.CollectionColumns;
				foreach (IHashObject hash in xBaseCol)
				{
					var xBase = hash;
					info.Captions.Add(xBase.GetValue<string>(ColumnNameField));
					info.DataFields.Add(xBase.GetValue<string>(ColumnDataField));
					info.ReportFields.Add(xBase.GetValue<string>(ColumnDataField));
				}
			}
		}




        /// <summary>
        /// 需要导出Excel的列
        /// </summary>
        /// <param name="info"></param>
        public virtual bool ExpandTwoDHeaderColumns(ColumnExpandInfo info) 
		{
			// ConditionParam must be non-null. ExpandColumns calls this only when it is, but
			// direct callers and overrides get no check.
			if (this.ConditionParam.TwoDShow)
			{
				info.Captions.Add(this.ConditionParam.TransverseSummaryField);
			}

			return this.ConditionParam.TwoDShow;
		}

        /// <summary>
        /// 需要导出Excel的列
        /// </summary>
        /// <param name="info"></param>
        public virtual bool ExpandTwoDDetailColumns(ColumnExpandInfo info) 
		{
			var colCol = this.ConditionParam.CollectionColumns;
			foreach (IHashObject hash in colCol)
			{
				var xBaseCol = hash;
				info.Captions.Add(xBaseCol.GetValue<string>(ColumnNameField));
			}
			return this.ConditionParam.TwoDShow;
		}




		/// <summary>
		/// 列名
		/// </summary>
		public string ColumnNameField 
		{ 
			get
			{
				// The hash key holding a column's caption; ColumnDataField below is the key for
				// its data field.
				return "name";
			}
		}

		/// <summary>
		/// 数据字段名
		/// </summary>
		public string ColumnDataField
		{
			get
			{
				return "dataField";
			}
		}

		/// <summary>
		/// 扩展列的名称
		/// </summary>
		public string ExpandColumnName
		{
			get
			{
				return "expandColumn";
			}
		}

		public string TwoDHeaderExpandColumnName
		{
			get
			{
				return "levelExpandColumnTopOne";
			}
		}

		public string TwoDDetailExpandColumnName
		{
			get
			{
				return "levelExpandColumnTopTwo";
			}
		}
	}
}
