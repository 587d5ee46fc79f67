/*
 * Turns each public master-data operation into a guarded database call for subclasses. A public
 * method such as Add(model) runs its virtual counterpart, which takes a ref IResultData, inside
 * Execute. Execute creates a success result and opens a connection through CreateDbHelper. If
 * anything throws, it rolls back an open transaction and turns the exception into a failed result.
 * Subclasses override only the ref overloads they support, and the rest report the operation as
 * unsupported. The class also finds the custom-data type from the model's key field by reflection,
 * and saves or deletes custom data on the DAL's own connection.
 */
using System;
using System.Reflection;
using Galbenia.Web.Script;
using D9.DAL.BaseInfo;
using D9.Interface.BLL;
using D9.Interface.DAL;
using D9.Interface.Model;
using D9.Model;
using D9.Model.BaseInfo;
using StructureMap;

namespace D9.BLL.BaseInfo
{
    /// <summary>
    /// 基础资料BLL基类：对外的方法打开数据库连接后调用子类重写的同名方法
    /// </summary>
    /// <typeparam name="Tdal">数据访问层</typeparam>
    /// <typeparam name="Tmodel">数据模型</typeparam>
    [Serializable]
    public abstract class BaseInfoParent<Tdal, Tmodel> : BLLParent<Tdal, Tmodel>, IBaseInfo<Tmodel>
        where Tdal : IDataContext
        where Tmodel : IModel
    {
        #region 对外方法

        /// <summary>
        /// 增加
        /// </summary>
        public IResultData Add(Tmodel model)
        {
            // The lambda resolves to the virtual Add(model, ref result) overload, so a subclass
            // override runs inside Execute's connection and error handling.
            return Execute((ref IResultData result) => Add(model, ref result));
        }

        /// <summary>
        /// 修改
        /// </summary>
        public IResultData Update(Tmodel model)
        {
            return Execute((ref IResultData result) => Update(model, ref result));
        }

        /// <summary>
        /// 删除
        /// </summary>
        public IResultData Delete(Tmodel model)
        {
            return Execute((ref IResultData result) => Delete(model, ref result));
        }

        /// <summary>
        /// 查询
        /// </summary>
        public IResultData QueryData<T>(T queryFilter)
        {
            return Execute((ref IResultData result) => QueryData<T>(queryFilter, ref result));
        }

        /// <summary>
        /// 停用(0)或启用(1)
        /// </summary>
        public IResultData IsOperability<T>(int isEnable, T OperaData)
        {
            return Execute((ref IResultData result) => IsOperability<T>(isEnable, OperaData, ref result));
        }

        /// <summary>
        /// 树节点的下级数据
        /// </summary>
        public IResultData QueryTypeChildData(IHashObject data)
        {
            return Execute((ref IResultData result) => QueryTypeChildData(data, ref result));
        }

        /// <summary>
        /// 分页参数源，每页数据由 QueryData 取得
        /// </summary>
        public virtual SpPagerDataSource PageDataSource<T>(T _params)
        {
            return new TypeSpPagerSource(_params, QueryData<IHashObject>);
        }

        #endregion

        #region 子类重写的业务方法

        /// <summary>
        /// 增加
        /// </summary>
        public virtual void Add(Tmodel model, ref IResultData resultData)
        {
            NotSupported("增加", ref resultData);
        }

        /// <summary>
        /// 修改
        /// </summary>
        public virtual void Update(Tmodel model, ref IResultData resultData)
        {
            NotSupported("修改", ref resultData);
        }

        /// <summary>
        /// 删除
        /// </summary>
        public virtual void Delete(Tmodel model, ref IResultData resultData)
        {
            NotSupported("删除", ref resultData);
        }

        /// <summary>
        /// 查询
        /// </summary>
        public virtual void QueryData<T>(T queryFilter, ref IResultData resultData)
        {
            NotSupported("查询", ref resultData);
        }

        /// <summary>
        /// 停用(0)或启用(1)
        /// </summary>
        public virtual void IsOperability<T>(int isEnable, T OperaData, ref IResultData resultData)
        {
            // Any isEnable other than 0 is reported as 启用, so for example 2 gives the enable
            // message.
            NotSupported(isEnable == 0 ? "停用" : "启用", ref resultData);
        }

        /// <summary>
        /// 树节点的下级数据
        /// </summary>
        public virtual void QueryTypeChildData(IHashObject data, ref IResultData resultData)
        {
            NotSupported("查询下级", ref resultData);
        }

        /// <summary>
        /// 打印
        /// </summary>
        public virtual void Print(IHashObject model, ref IResultData resultData)
        {
            NotSupported("打印", ref resultData);
        }

        #endregion

        #region 操作记录

        /// <summary>
        /// 刚新增的资料的 ID：表 tableName 中列 columnName 的最大值
        /// </summary>
        public int GetNewTypeID(string columnName, string tableName)
        {
            // id is set inside the callback because the lambda returns nothing; it stays 0 if the
            // callback never assigns it.
            int id = 0;
            CreateDbHelper(db =>
            {
                id = new BaseOperatedRecordDAL(db).GetNewTypeID(columnName, tableName);
            });
            return id;
        }

        /// <summary>
        /// 写基本资料操作记录
        /// </summary>
        public void WriteOperatedRecord(BaseOperatedRecordModel model)
        {
            CreateDbHelper(db =>
            {
                new BaseOperatedRecordDAL(db).WriteOperatedRecord(model);
            });
        }

        #endregion

        #region 自定义资料

        /// <summary>
        /// 查询自定义项目及其值（baseID 为 0 时只有项目）
        /// </summary>
        public IHashObjectList QueryCustomItems(int baseID)
        {
            // Starts as an empty list, so a model without a custom-data key field gets an empty
            // list and no connection is opened.
            IHashObjectList items = new HashObjectList();
            CustBaseType type = CustomBaseType;
            if (type == CustBaseType.None)
            {
                return items;
            }
            CreateDbHelper(db =>
            {
                // The DAL's list replaces the empty one, and whatever the DAL returns is what the
                // caller gets.
                items = new BaseCustomDAL(db).QueryCustomItems(type, baseID);
            });
            return items;
        }

        /// <summary>
        /// 保存自定义资料，用 DAL 已打开的连接（和事务）
        /// </summary>
        protected void SaveCustomData(Tmodel model, ref IResultData resultData)
        {
            CustBaseType type = CustomBaseType;
            if (type == CustBaseType.None)
            {
                return;
            }
            // CurrentTask reuses the Task object the DAL is already using instead of opening a new
            // one, so this write goes through any transaction begun on it.
            new BaseCustomDAL(CurrentTask()).SaveCustomData<Tmodel>(type, model, ref resultData);
        }

        /// <summary>
        /// 删除自定义资料，用 DAL 已打开的连接（和事务）
        /// </summary>
        protected void DeleteCustomData(int baseID, ref IResultData resultData)
        {
            CustBaseType type = CustomBaseType;
            if (type == CustBaseType.None)
            {
                return;
            }
            new BaseCustomDAL(CurrentTask()).DeleteCustomData(type, baseID, ref resultData);
        }

        /// <summary>
        /// 本资料的自定义资料类型：模型上有哪个类型的主键字段（如 GoodsID、BTypeID）就是哪个类型
        /// </summary>
        private static CustBaseType CustomBaseType
        {
            get
            {
                // Enum.GetValues yields the values ordered by their underlying value. The first
                // type whose caption names a public instance field of Tmodel wins; properties are
                // not matched. Example: if a type's caption is GoodsID and Tmodel declares a
                // public field GoodsID, that type is returned.
                foreach (CustBaseType type in Enum.GetValues(typeof(CustBaseType)))
                {
                    if (type == CustBaseType.None)
                    {
                        continue;
                    }
                    string keyField = EnumDescription.GetFieldCaption(type);
                    if (!string.IsNullOrEmpty(keyField)
                        && typeof(Tmodel).GetField(keyField, BindingFlags.Public | BindingFlags.Instance) != null)
                    {
                        return type;
                    }
                }
                // Reached when no caption matches, which makes all the custom-data methods do
                // nothing.
                return CustBaseType.None;
            }
        }

        /// <summary>
        /// DAL 正在用的连接
        /// </summary>
        private Galbenia.Task.Task CurrentTask()
        {
            // The as-cast yields null when DAL.Db is null or is not a Galbenia.Task.Task, and
            // either case throws below instead of writing anywhere.
            Galbenia.Task.Task task = DAL.Db as Galbenia.Task.Task;
            if (task == null)
            {
                throw new InvalidOperationException("自定义资料只能在已打开的数据库连接中保存");
            }
            return task;
        }

        #endregion

        #region 内部

        /// <summary>
        /// 对结果的操作
        /// </summary>
        private delegate void ResultAction(ref IResultData result);

        /// <summary>
        /// 新建结果（默认成功），打开连接执行 action；异常时回滚未结束的事务，结果为失败并带上异常信息
        /// </summary>
        private IResultData Execute(ResultAction action)
        {
            // The result comes from the StructureMap container and starts as success; an override
            // reports a business failure by setting IsSuccess false and a message, without
            // throwing.
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            result.IsSuccess = true;
            try
            {
                CreateDbHelper(db =>
                {
                    try
                    {
                        // The action receives result by ref, so an override may replace the
                        // object, and Execute returns whatever it ends up holding.
                        action(ref result);
                    }
                    catch
                    {
                        // Rolls back only a transaction the action started and left open, then
                        // rethrows so the outer catch records the error.
                        if (db.HasBegunTransaction)
                        {
                            db.RollbackTransaction();
                        }
                        throw;
                    }
                });
            }
            catch (Exception ex)
            {
                // An override may have set result to null through the ref before throwing, so a
                // fresh one is fetched before it is filled in.
                if (result == null)
                {
                    result = ObjectFactory.GetInstance<IResultData>();
                }
                result.IsSuccess = false;
                result.ExResult = ex;
                result.Msg = ex.Message;
                // Msg and CustomData both carry the exception message, and ExResult keeps the
                // exception object itself.
                result.CustomData = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 本资料没有这项操作
        /// </summary>
        private void NotSupported(string action, ref IResultData resultData)
        {
            resultData.IsSuccess = false;
            // GetType() gives the runtime subclass, so the message names the concrete business
            // class followed by 不支持 and the action.
            resultData.Msg = string.Format("{0}不支持{1}", GetType().Name, action);
            resultData.CustomData = resultData.Msg;
        }

        #endregion
    }
}
