/*
 * Builds bill models by reflection over public fields, never properties, converting each value to
 * its field's type with Convert.ChangeType. AssemblyBills splits flat spreadsheet rows into one
 * group per bill. AssemblyBill turns each group into a header of type T and sets its Details field
 * to a list holding one U per row, built by AssemblyDetail. AssemblyBillModel is a separate path
 * that fills a model of type B from one dictionary; it recurses through AssemblyModel for generic
 * list fields and uses DefaultForType for keys that are absent.
 */
using System.Collections.Generic;
using Galbenia.Web.Script;
using System.Reflection;
using D9.Model.Bill;
using D9.ImportOCX.Bill;
using D9.BLL;
using Galbenia.Web.Common;
using D9.Common;
using System;
using D9.SQLMapper;
using D9.DAL;
using Galbenia.Task;
using D9.BLL.SysSet;
using System.Data;
using D9.DAL.Bill;

namespace D9.ImportOCX.Bill
{
    /// <summary>
    /// 裝配實體
    /// </summary>
    public class DataAssembly
    {
        /// <summary>
        /// 裝配实体集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="U"></typeparam>
        /// <param name="ExcelData"></param>
        /// <param name="billType"></param>
        /// <param name="connectData"></param>
        /// <returns></returns>
        public static List<T> AssemblyBills<T, U>(HashObjectList ExcelData, D9.Model.Bill.BillType billType, ConnectData connectData)
        {
            // index counts processed rows so that the last row can close the final group; an empty
            // ExcelData yields an empty list.
            int index = 0;
            List<T> models = new List<T>();
            HashObjectList temp = new HashObjectList();
            foreach (HashObject item in ExcelData.AsList<HashObject>())
            {
                //添加单据类型
                item["BillType"] = (int)billType;
                // An empty Discount becomes 1, and an empty BillDate sets DataNullOrEmpty, which
                // BillProcess later rejects.
                if (string.IsNullOrEmpty(item["Discount"].ToString()))// 折扣为空默认为1
                {
                    item["Discount"] = 1;
                }
                if (string.IsNullOrEmpty(item["BillDate"].ToString()))
                {
                    item["DataNullOrEmpty"] = true;
                }
                //判断当前行是不是第一行
                if (!string.IsNullOrEmpty(item["BillDate"].ToString()) || !string.IsNullOrEmpty(item["BTypeCode"].ToString()) || !string.IsNullOrEmpty(item["ElyCode"].ToString()) || !string.IsNullOrEmpty(item["DeptCode"].ToString()) || !string.IsNullOrEmpty(item["WhsNO"].ToString()) || !string.IsNullOrEmpty(item["IsInvoiceStr"].ToString()))
                {
                    //存储上一个表头
                    if (temp.Count > 0)
                    {
                        // A row with any header column filled starts a new bill, so the rows
                        // gathered so far become the previous bill. For example, rows A(header),
                        // b, c, D(header), e give the groups [A,b,c] and [D,e]. If the first row
                        // has no header column, it simply joins the first group.
                        models.Add(AssemblyBill<T, U>(temp));
                        temp = null;
                    }
                }

                ///存储当前表头
                if (temp == null)
                {
                    temp = new HashObjectList();
                }
                temp.Add((HashObject)item);

                // The last row closes whatever group is open, whether or not that row started a
                // new bill.
                if (index + 1 == ExcelData.Count)
                {
                    models.Add(AssemblyBill<T, U>(temp));
                }
                index++;
            }
            return models;
        }

        /// <summary>
        /// 实体属性添加入库
        /// </summary>
        /// <param name="BillData"></param>
        /// <returns></returns>
        public static T AssemblyBill<T, U>(HashObjectList BillData)
        {
            // Only the first row of a group supplies the header fields, but every row, the first
            // one included, becomes a detail, so a bill with 3 rows gets 3 details.
            Type ModelType = typeof(T);
            T model = (T)Activator.CreateInstance(typeof(T));
            List<U> detailModels = new List<U>();
            FieldInfo DetailField = null;

            //表头属性
            FieldInfo[] fileds = ModelType.GetFields();

            //明细属性
            FieldInfo[] DetailFiles = typeof(U).GetFields();

            int index = 0;
            foreach (HashObject row in BillData.AsList<HashObject>())//每一行数据
            {
                if (index == 0)//第一行数据，表头数据
                {
                    foreach (FieldInfo item in fileds)
                    {
                        if (item != null)
                        {
                            // The field named Details is not filled from the row. It is remembered
                            // and receives the detail list at the end, so T must declare such a
                            // field.
                            if (item.Name != "Details")//非明细属性
                            {
                                // A missing key, or a value whose text is empty, leaves the field
                                // at its default instead of being converted.
                                if (row.ContainsKey(item.Name) && (row[item.Name]).ToString() != "")
                                {
                                    //这里需要类型转换
                                    item.SetValue(model, Convert.ChangeType(row[item.Name], item.FieldType));
                                }
                            }
                            else
                            {
                                DetailField = item;
                            }
                        }
                    }
                }
                U detailModel = AssemblyDetail<U>(row);
                detailModels.Add(detailModel);//存储明细对象
                index++;
            }
            //把明细添加到属性上
            DetailField.SetValue(model, detailModels);
            return model;
        }

        /// <summary>
        /// 处理明细属性
        /// </summary>
        /// <typeparam name="U"></typeparam>
        /// <param name="RowData"></param>
        /// <returns></returns>
        public static U AssemblyDetail<U>(HashObject RowData)
        {
            // Builds one detail from a row using the same rule as the header: only values that are
            // present and not empty are converted and set.
            Type ModelType = typeof(U);
            U model = (U)Activator.CreateInstance(typeof(U));

            //所有明细字段属性
            FieldInfo[] fileds = ModelType.GetFields();

            foreach (FieldInfo item in fileds)
            {
                if (item != null)
                {
                    if (RowData.ContainsKey(item.Name) && (RowData[item.Name]).ToString() != "")
                    {
                        //这里需要类型转换
                        item.SetValue(model, Convert.ChangeType(RowData[item.Name], item.FieldType));
                    }
                }
            }
            return model;
        }

        /// <summary>
        /// 既支持表体，又支持不带表体的业务
        /// 根据传进来的数据构造实体类
        /// 按 数据 的数量 装载到实体类中
        /// 没有映射到的数据，实体类会赋值 默认值 0 或者 NULL
        /// </summary>
        /// <typeparam name="B">构造的实体类对象 类型，由前台业务传递过来</typeparam>
        /// <param name="data">读取到的数据</param>
        /// <returns></returns>
        public static B AssemblyBillModel<B>(IHashObject data)
        {
            //提取单据描述到集合中，方便取值区分
            Type DataType = typeof(B);

            B BillModel = (B)Activator.CreateInstance(typeof(B));    //实例化B类型对象BillModel

            //通过反射获取BillModel对象里的字段集
            FieldInfo[] fields = DataType.GetFields();

            #region 遍历所有的字段
            // Fields whose name contains NumberDefined are skipped entirely and keep whatever
            // value the constructor gave them.
            foreach (FieldInfo row in fields)
            {
                //跳过扩展元字段
                if (row.Name.ToString().IndexOf("NumberDefined") < 0)
                {
                    //表单中的数据，不包含字段，需要赋值为默认值
                    if (!((IDictionary<string, object>)data).ContainsKey(row.Name))
                    {
                        // A field with no matching key is reset to the zero value of a value type,
                        // or to null for a reference type. This overwrites constructor defaults
                        // and also nulls a list field.
                        row.SetValue(BillModel, DefaultForType(row.FieldType));
                    }
                    else
                    {
                        // Non-generic fields, and generic fields whose generic definition does not
                        // implement IList, are converted directly; the ContainsKey test here
                        // repeats the outer one.
                        if (row != null && ((!row.FieldType.IsGenericType || row.FieldType.GetGenericTypeDefinition().GetInterface("IList") == null) && (((IDictionary<string, object>)data).ContainsKey(row.Name))))
                        {
                            row.SetValue(BillModel, Convert.ChangeType(((IDictionary<string, object>)data)[row.Name], row.FieldType));
                        }
                        //说明 是集合类型
                        else if (row.FieldType.IsGenericType)
                        {
                            // List fields are filled element by element from the nested data.
                            AssemblyModel(BillModel, data, row);
                        }
                    }
                }
            }
            return BillModel;
            #endregion
        }

        /// <summary>
        /// Appends one new element for each entry of the nested IHashObjectList into the list the
        /// field already holds, so the field must hold a list instance before this runs; existing
        /// items are kept. Element fields follow the same skip, convert and recurse rules, except
        /// that absent keys are left untouched instead of being reset to defaults.
        /// </summary>
        private static void AssemblyModel(object bill, IHashObject data, FieldInfo CellPro)
        {
            //获取直接指定数据类型的属性名 新建泛型对象集合 并获取他的IList<T>值
            System.Type tempType = CellPro.FieldType.GetGenericArguments()[0];
            var Details = CellPro.GetValue(bill) as System.Collections.IList;

            //绑定明细表的字段赋值响应的字段
            FieldInfo[] fieldProcDetails = tempType.GetFields();

            //IList列表中的数据结构以字典方式传递进来的
            foreach (IHashObject detailRow in ((IDictionary<string, object>)data)[CellPro.Name] as IHashObjectList)
            {
                //创建对象赋值后添加进IList集合中
                object detailsModel = Activator.CreateInstance(tempType);

                //遍历明细列表的字段，赋值到明细实体的属性上
                foreach (FieldInfo row in fieldProcDetails)
                {
                    if (row.Name.ToString().IndexOf("NumberDefined") < 0)
                    {
                        if (row != null && ((!row.FieldType.IsGenericType || row.FieldType.GetGenericTypeDefinition().GetInterface("IList") == null) && (((IDictionary<string, object>)detailRow).ContainsKey(row.Name))))
                        {
                            row.SetValue(detailsModel, Convert.ChangeType(((IDictionary<string, object>)detailRow)[row.Name], row.FieldType));
                        }
                        else if (row.FieldType.IsGenericType && ((IDictionary<string, object>)detailRow).ContainsKey(row.Name))
                        {
                            AssemblyModel(detailsModel, detailRow, row);
                        }
                    }
                }
                Details.Add(detailsModel);
            }
        }

        ///<summary>  
        ///获取基类型的默认值  
        ///</summary>  
        ///<param name="targetType"></param>  
        ///<returns></returns>  
        public static object DefaultForType(Type targetType)
        {
            // Value types give their zero value, such as 0 for int and false for bool; reference
            // types give null.
            return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
        }
    }
}
