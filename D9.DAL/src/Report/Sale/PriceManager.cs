/*
 * Looks up and saves goods prices by running stored procedures on the Db task handed to the
 * constructor. Parameters come from hash objects whose keys match the procedure parameter names.
 * SaveGoodsPrice merges each grid row over the form's scalar values and writes every row in one
 * transaction. UpdateAll and UpdateRowData each run a single procedure and open no transaction.
 * Failures in the save and update methods are caught and reported as IsSuccess false with the
 * exception message rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using D9.Interface.Model;
using Galbenia.Task;
using Galbenia.Web.Script;

namespace D9.DAL.Report.Sale
{
    /// <summary>
    /// 商品价格（价格查询、单个商品的价格设置），在调用者打开的连接上执行；
    /// 列表由页面直接调用 UP_BD_GoodsPriceList。
    /// </summary>
    public class PriceManager : DALParent
    {
        public PriceManager(Task db)
            : base(db)
        {
        }

        /// <summary>
        /// 一个商品的各价格，一种价格一行（含 PriceID）；参数取自页面参数中与过程参数同名的项
        /// </summary>
        public IHashObjectList QueryGoodsPrice(IHashObject param)
        {
            return Db.ProcedureSelect("UP_BD_QueryGoodsPrice", param);
        }

        /// <summary>
        /// 保存价格设置：表单的 gridData 每行一条，行里没有的项取表单的值（如 GoodsID），在一个事务中写入
        /// </summary>
        public IResultData SaveGoodsPrice(IHashObject param)
        {
            IResultData result = new ResultData();
            // A form with no gridData, or a null one, yields an empty list, so the transaction is
            // opened and committed with nothing written and the save still reports success.
            IList rows = param.GetValue<IList>("gridData", null) ?? new ArrayList();
            Db.BeginTransaction();
            try
            {
                foreach (IHashObject row in rows)
                {
                    // Form values are rebuilt for each row so a key set by one row never carries
                    // into the next. Row keys then overwrite form keys of the same name, while
                    // keys the row lacks, such as GoodsID, keep the form's value.
                    IHashObject values = FormValues(param);
                    foreach (KeyValuePair<string, object> pair in row)
                    {
                        values[pair.Key] = pair.Value;
                    }
                    Db.ExecuteProcedure("UP_BD_SaveGoodsPrice", values);
                }
                Db.CommitTransaction();
                result.IsSuccess = true;
                result.CustomData = "保存成功";
            }
            catch (Exception ex)
            {
                // A failing row undoes the rows already written in this save.
                Db.RollbackTransaction();
                result.IsSuccess = false;
                result.CustomData = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 批量调价：按表单的价格公式（Fumula，由页面从价格列表生成）和表单的条件更新商品价格，结果写入 result
        /// </summary>
        public void UpdateAll(IHashObject data, ref IResultData result)
        {
            // The caller must pass a non-null result object, because both branches write into it.
            try
            {
                Db.ExecuteProcedure("UP_BD_UpdateAllGoodsPrice", FormValues(data));
                result.IsSuccess = true;
                result.CustomData = "更新成功";
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.CustomData = ex.Message;
            }
        }

        /// <summary>
        /// 表单中不是列表的项（过程参数）
        /// </summary>
        private static IHashObject FormValues(IHashObject form)
        {
            IHashObject values = new HashObject();
            foreach (KeyValuePair<string, object> pair in form)
            {
                // List values such as gridData are dropped so only scalar items reach the
                // procedure as parameters; a null value is not a list and is kept.
                if (!(pair.Value is IList))
                {
                    values[pair.Key] = pair.Value;
                }
            }
            return values;
        }

        /// <summary>
        /// 修改价格查询中的一行（参数取自行数据）
        /// </summary>
        public IResultData UpdateRowData(IHashObject data)
        {
            IResultData result = new ResultData();
            try
            {
                Db.ExecuteProcedure("UP_BD_UpdateGoodsPrice", data);
                result.IsSuccess = true;
                result.CustomData = "保存成功";
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.CustomData = ex.Message;
            }
            return result;
        }
    }
}
