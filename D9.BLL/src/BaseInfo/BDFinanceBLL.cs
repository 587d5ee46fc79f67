/*
 * Business rules for finance items, which are kept as a tree and stored through BDFinanceDAL. Add,
 * Update and Delete hand the caller's result to the DAL, QueryData wraps the DAL's tree rows in a
 * DbTreeDataSource, and paging goes through GetPagerData. BeforeCheck gates an action in order:
 * general checks on the item, then mapping the first five characters of its Path to a FinanceItem
 * category, then the one category check that matches. IsOperability changes the enabled state only
 * after FindState reports that the record is not already in the requested state. ActionType
 * carries the action code the checks compare and the name their messages show.
 */
using Galbenia.Web.Script;
using D9.DAL.BaseInfo;
using D9.Model;
using D9.Interface.Model;
using StructureMap;
using D9.Common;

namespace D9.BLL.BaseInfo
{
    /// <summary>
    /// 财务项目维护
    /// </summary>
    [AutoCreateDAL]
    [Pluggable("BDFinanceBLL")]
    public class BDFinanceBLL : BaseInfoParent<BDFinanceDAL, BDFinanceModel>
    {
        public BDFinanceBLL()
        {
        }

        /// <summary>
        /// 增加方法
        /// </summary>
        /// <param name="model">数据类</param>
        /// <param name="result">返回类</param>
        public override void Add(BDFinanceModel model, ref IResultData result)
        {
            // Because result is passed by ref, the object Save returns replaces the caller's
            // result outright. In Update and Delete, by contrast, the DAL writes into the object
            // it is given.
            result = DAL.Save(model);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="model">数据类</param>
        /// <param name="result">返回类</param>
        public override void Update(BDFinanceModel model, ref IResultData result)
        {
            DAL.UpdateData(model, result);
        }

        /// <summary>
        /// 获取树数据源
        /// </summary>
        /// <typeparam name="T">条件类</typeparam>
        /// <param name="queryFilter">条件类</param>
        /// <param name="re">返回类</param>
        public override void QueryData<T>(T queryFilter, ref IResultData re)
        {
            // The three column names and the root value 0 tell DbTreeDataSource how to link the
            // rows from GetTreeData into a tree.
            ITreeNode data = new DbTreeDataSource(DAL.GetTreeData(), "typename", "typeid", "parid", 0);
            // Success is set without any condition, and the tree goes back in CustomData, not in
            // Data.
            re.IsSuccess = true;
            re.CustomData = data;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="model">要删除记录默认数据类</param>
        /// <param name="resultData">返回值实体类</param>
        public override void Delete(BDFinanceModel model, ref IResultData resultData)
        {
            DAL.DeleteRowData(model, resultData);
        }

        public IResultData GetPagerData(IHashObject pars)
        {
            // Each call gets a new result from the StructureMap container, and only Data is
            // filled, so IsSuccess keeps whatever that instance starts with.
            IResultData data = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db => {
                data.Data = DAL.GetData(pars);
            });
            return data;
        }

        /// <summary>
        /// 页数据源
        /// </summary>
        /// <typeparam name="T">参数类</typeparam>
        /// <param name="_params">参数类</param>
        /// <returns>关于分页的数据</returns>
        public override SpPagerDataSource PageDataSource<T>(T _params)
        {
            // The caller's parameters join the pager's own query parameters, which go to
            // GetPagerData on each page request.
            return new TypeSpPagerSource(_params as IHashObject, GetPagerData);
        }

        /// <summary>
        /// 操作前检验是否有效数据
        /// </summary>
        /// <param name="model"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public IResultData BeforeCheck(BDFinanceModel model, ActionType action)
        {
            // Checks run in a fixed order, and the first failure returns at once with IsSuccess
            // false and the message in ExResult. Later checks rely on earlier ones; for example,
            // Path is known to be non-null and at least five characters long by the time Substring
            // runs.
            var data = ObjectFactory.GetInstance<IResultData>();
            if (model == null)
            {
                data.ExResult = new CustomAbortException("请选择具体的财务项目进行操作");
                data.IsSuccess = false;
                return data;
            }
            if (model.FinanceID <= 0)
            {
                data.ExResult = new CustomAbortException("请选择具体的财务项目进行操作");
                data.IsSuccess = false;
                return data;
            }
            if (model.ParID <= 0)
            {
                data.ExResult = new CustomAbortException("当前财务项目没有指定所属分类，请重试");
                data.IsSuccess = false;
                return data;
            }
            // Only items at level 2 or deeper pass, so a level-1 item is rejected whatever the
            // action.
            if (model.Lvl < 2)
            {
                data.ExResult = new CustomAbortException(string.Format("当前项目层级不允许进行相应的操作", action.actionName));
                data.IsSuccess = false;
                return data;
            }
            var path = "";
            // The length test guards the Substring below, which would throw on a path shorter than
            // five characters.
            if (string.IsNullOrWhiteSpace(model.Path)|| (model.Path??"").Length<5)
            {
                data.ExResult = new CustomAbortException("当前财务项目数据异常，请重试");
                data.IsSuccess = false;
                return data;
            }
            // The first five characters choose the top-level category; for example, the path
            // "0000300003..." gives the prefix "00003".
            path = model.Path.Substring(0, 5);
            // The error text names this prefix as asset items, and every action on them is refused
            // before the category lookup.
            if (path == "00004")
            {
                data.ExResult = new CustomAbortException(string.Format("资产类项目下不允许进行相应的[{0}]操作", action.actionName));
                data.IsSuccess = false;
                return data;
            }
            if (path.Length != 5)
            {
                data.ExResult = new CustomAbortException("当前财务项目所属分类异常，请重试");
                data.IsSuccess = false;
                return data;
            }
            // The prefix is looked up against FinanceItem, and a prefix with no matching member
            // gives null and is rejected.
            var em=EnumDescription.GetField(path, typeof(FinanceItem));
            if (em == null)
            {
                data.ExResult = new CustomAbortException("当前财务项目所属分类异常，请重试");
                data.IsSuccess = false;
                return data;
            }
            var isUse = false;
            // Usage is read from the database only after all the in-memory checks above have
            // passed.
            CreateDbHelper(db =>
            {
                isUse = DAL.CheckUseData((DbHelper)db, model.FinanceID);
            });
            // An item already in use cannot be reclassified. Other actions on items in use are
            // restricted further only in LiabilitiesCheck.
            if (isUse&&action.action == "class")
            {
                data.IsSuccess = false;
                data.ExResult = new CustomAbortException("当前财务项目已被使用，禁止分类");
                return data;
            }
            var temp = true;
            // Each category check returns false after filling data with the error. A FinanceItem
            // value with no case here leaves temp true, and the item passes.
            switch ((FinanceItem)em.EnumValue)
            {
                case FinanceItem.BOfP:
                    {
                        temp = BOfPCheck(model, em, action, ref data);
                        break;
                    }
                case FinanceItem.InCome:
                    {
                        temp = InComeCheck(model, em, action, ref data);
                        break;
                    }
                case FinanceItem.Expenses:
                    {
                        temp = ExpensesCheck(model, em, action, ref data);
                        break;
                    }
                case FinanceItem.Liabilities:
                    {
                        temp = LiabilitiesCheck(model, em, action, ref data);
                        break;
                    }
            }
            if (!temp)return data;
            data.IsSuccess = true;
            return data;
        }

        /// <summary>
        /// 检验损益类项目
        /// </summary>
        /// <param name="model"></param>
        /// <param name="em"></param>
        /// <param name="action"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private bool BOfPCheck(BDFinanceModel model, EnumDescription em, ActionType action, ref IResultData result)
        {
            // BeforeCheck already rejected any Lvl below 2, so this test catches preset rows at
            // exactly level 2, for every action.
            if (model.Lvl < 3 && model.SysRow)
            {
                result.ExResult = new CustomAbortException(string.Format("当前不允许进行相应的操作，请在下级进行[{0}]", action.actionName));
                result.IsSuccess = false;
                return false;
            }
            // Action codes are compared as exact, case-sensitive strings such as "del", "add",
            // "class" and "edit". In this category a preset row can never be deleted.
            if (action.action == "del" && model.SysRow)
            {
                result.ExResult = new CustomAbortException(string.Format("当前【{0}】预置数据不允许删除", model.FinanceName));
                result.IsSuccess = false;
                return false;
            }
            // Item 42 accepts only "add", and every other action on it is refused whether or not
            // it is a preset row.
            if (model.FinanceID == 42 && action.action != "add")
            {
                result.ExResult = new CustomAbortException(string.Format("当前【{0}】预置数据不允许进行[{1}]", model.FinanceName, action.actionName));
                result.IsSuccess = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检验财务项目收入类
        /// </summary>
        /// <param name="model"></param>
        /// <param name="em"></param>
        /// <param name="action"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private bool InComeCheck(BDFinanceModel model, EnumDescription em, ActionType action, ref IResultData result)
        {
            // Under parent 3 the only action allowed is "class".
            if (model.ParID == 3 && action.action != "class")
            {
                result.ExResult = new CustomAbortException(string.Format("当前预置数据不允许进行[{0}]，只允许对【其它收入】的下级进行操作", action.actionName));
                result.IsSuccess = false;
                return false;
            }
            // A path shorter than ten characters leaves temp empty and so fails the test below.
            // For example, "00002000030005" gives "0000200003" and passes, while "0000200001..."
            // is refused.
            var temp = "";
            if ((model.Path ?? "").Length >= 10)
            {
                temp = (model.Path ?? "").Substring(0, 10);
            }
            if (temp != "0000200003")
            {
                result.ExResult = new CustomAbortException(string.Format("当前预置数据不允许进行[{0}]，只允许对【其它收入】的下级进行操作", action.actionName));
                result.IsSuccess = false;
                return false;
            }
            // Preset rows directly under parent 10 accept only "add".
            if (model.ParID == 10 && model.SysRow && action.action != "add")
            {
                result.ExResult = new CustomAbortException(string.Format("当前【{0}】下不允许[{1}]相应的预置数据", em.EnumCaption, action.actionName));
                result.IsSuccess = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检验财务项目费用类
        /// </summary>
        /// <param name="model"></param>
        /// <param name="em"></param>
        /// <param name="action"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private bool ExpensesCheck(BDFinanceModel model, EnumDescription em, ActionType action, ref IResultData result)
        {
            // Follows the same steps as InComeCheck, using parent 4, the prefix "0000300003" and
            // parent 13 in place of 3, "0000200003" and 10.
            if (model.ParID == 4 && action.action != "class")
            {
                result.ExResult = new CustomAbortException(string.Format("当前预置数据不允许进行[{0}]，只允许对【其它收入】的下级进行操作", action.actionName));
                result.IsSuccess = false;
                return false;
            }
            var temp = "";
            if ((model.Path ?? "").Length >= 10)
            {
                temp = (model.Path ?? "").Substring(0, 10);
            }
            if (temp != "0000300003")
            {
                result.ExResult = new CustomAbortException(string.Format("当前预置数据不允许进行[{0}]，只允许对【费用合计】的下级进行操作", action.actionName));
                result.IsSuccess = false;
                return false;
            }
            if (model.ParID == 13 && model.SysRow && action.action != "add")
            {
                result.ExResult = new CustomAbortException(string.Format("当前【{0}】下不允许[{1}]相应的预置数据", em.EnumCaption, action.actionName));
                result.IsSuccess = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检验财务项目负债类
        /// </summary>
        /// <param name="model"></param>
        /// <param name="em"></param>
        /// <param name="action"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private bool LiabilitiesCheck(BDFinanceModel model, EnumDescription em, ActionType action, ref IResultData result)
        {
            // Adding to a preset row whose parent is 36 is refused before the general preset test
            // below.
            if (model.ParID == 36 && model.SysRow && action.action == "add")
            {
                result.ExResult = new CustomAbortException(string.Format("当前【{0}】下不允许[{1}]相应的预置数据", em.EnumCaption, action.actionName));
                result.IsSuccess = false;
                return false;
            }
            // After this test, the only preset row still being checked is item 41.
            if (model.SysRow && model.FinanceID != 41)
            {
                result.ExResult = new CustomAbortException(string.Format("当前预置数据不允许进行[{0}]，只允许对【会员储值】及其下级进行操作", action.actionName));
                result.IsSuccess = false;
                return false;
            }
            // Usage is queried again because BeforeCheck does not pass its own isUse on to the
            // category checks.
            var isUse = false;
            CreateDbHelper(db =>
            {
                isUse = DAL.CheckUseData((DbHelper)db, model.FinanceID);
            });
            // Once item 41 is in use it cannot be edited. Other actions on it still go through,
            // apart from "class", which BeforeCheck already refused.
            if (model.FinanceID == 41 && isUse && action.action == "edit")
            {
                result.ExResult = new CustomAbortException(string.Format("【会员储值】已被使用，不允许进行[{0}]", action.actionName));
                result.IsSuccess = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 添加财务项目分类数据
        /// </summary>
        /// <param name="model">默认数据</param>
        /// <param name="result">返回结果集</param>
        public void AddClassData(BDFinanceModel model, IResultData result)
        {
            // The DAL fills the result object it is given, and the helper only supplies the
            // database scope around the call.
            CreateDbHelper(db =>
            {
                DAL.AddClassData(model, result);
            });
        }

        /// <summary>
        /// 使启用 停用
        /// </summary>
        /// <param name="isEnable">指定使用状态 0停用 1启用</param>
        /// <param name="OperaData">操作数据</param>
        /// <param name="result">返回结果</param>
        public override void IsOperability<T>(int isEnable, T OperaData, ref IResultData result)
        {
            // OperaData is cast with as, so a value that is not a BDFinanceModel reaches the DAL
            // as null. When FindState returns false, the record already has the requested state
            // and nothing is changed.
            if (!DAL.FindState(isEnable, OperaData as BDFinanceModel))
            {
                result.IsSuccess = false;
                // The {0} placeholder appears twice and reads "启用" only when isEnable is 1. Any
                // other value, not just 0, is reported as "停用".
                result.CustomData = string.Format("{0}失败，该记录已经是{0}状态", isEnable == 1 ? "启用" : "停用");
                return;
            }
            result.IsSuccess = DAL.ChangeState(isEnable, OperaData as BDFinanceModel);
            // A failed state change gets a generic retry message, and on success CustomData is
            // left untouched.
            if (!result.IsSuccess)result.CustomData = "操作失败，请重试";
        }
    }

    /// <summary>
    /// 财务项目操作数据
    /// </summary>
    public class ActionType
    {
        /// <summary>
        /// 操作动作
        /// </summary>
        public string action = string.Empty;
        /// <summary>
        /// 操作名称
        /// </summary>
        public string actionName = string.Empty;
    }
}
