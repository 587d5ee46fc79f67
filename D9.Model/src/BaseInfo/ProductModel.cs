/*
 * Holds one product record. It inherits the CustVal strings from CustomDataModel and adds goods
 * fields, picture slots, shelf-life settings and three IList fields for prices, stock and
 * per-Btype codes. None of the lists has an initializer, so each starts null and must be assigned
 * before use. Pictures are kept in two ways: five byte arrays that start null, and five image name
 * strings that start empty.
 */
using System;
using System.Collections.Generic;

namespace D9.Model.BaseInfo
{
    public class ProductModel : CustomDataModel
    {
        #region GoodsInfo
        public int GoodsID = default(int);

        public int GoodsTypeID = default(int);

        public string GoodsNo = string.Empty;

        public string GoodsName = string.Empty;

        public string GoodsAbbName = string.Empty;

        public string Spell = string.Empty;

        public string Type = string.Empty;

        public string Place = string.Empty;

        public string Spec = string.Empty;

        public decimal KG = default(decimal);

        public string Brand = string.Empty;

        public string Model = string.Empty;

        /// <summary>
        /// Shares its name with AttributeGroupModel.PptGroupID and starts at zero on a fresh
        /// object.
        /// </summary>
        public int PptGroupID = default(int);
        
        public string Remark = string.Empty;

        /// <summary>
        /// Starts at 1, unlike the int flags below it, which start at 0.
        /// </summary>
        public int Stt = 1;

        public int IsOS = default(int);

        public string PIC = string.Empty;

        public int IsSerial = default(int);//是否串号
        public int IsService = default(int);//是否服务
        public int CostMethod = 1;//成本核算方式
        public int InFinanceID = default(int);//默认收款帐户
        public int OutFinanceID = default(int);//默认付款帐户
        public int CreateOprId = default(int);

        public int UpdateOprId = default(int);

        #endregion

        #region PriceInfo
        /// <summary>
        /// Is null until assigned. IList fixes no element type, so each item must be cast when it
        /// is read.
        /// </summary>
        public System.Collections.IList PriceList;

        #endregion
        #region ShowPIC1
        /// <summary>
        /// Each PicN is null until bytes are assigned. It shares its index with GraphN, GraphFlagN
        /// and imageNameN below.
        /// </summary>
        public byte[] Pic1 = default(byte[]);
        public byte[] Pic2 = default(byte[]);
        public byte[] Pic3 = default(byte[]);
        public byte[] Pic4 = default(byte[]);
        public byte[] Pic5 = default(byte[]);
        public int Graph1 = default(int);
        public int Graph2 = default(int);
        public int Graph3 = default(int);
        public int Graph4 = default(int);
        public int Graph5 = default(int);
        public int GraphFlag1 = default(int);	//商品图片标志1【备用】           
        public int GraphFlag2 = default(int);	//商品图片标志2【备用】                     
        public int GraphFlag3 = default(int);	//商品图片标志3【备用】                     
        public int GraphFlag4 = default(int);	//商品图片标志4【备用】                     
        public int GraphFlag5 = default(int);	//商品图片标志5【备用】 
        #endregion

        #region 保质期
        /// <summary>
        /// 默认保质期
        /// </summary>
        public int ValidDays = 0;
        /// <summary>
        /// 临近天数
        /// </summary>
        public int NearbyDays = 0;
        /// <summary>
        /// 这个类型 1保质期，2失效期
        /// </summary>
        public int DateType = 1;
     
        #endregion
        /// <summary>
        /// 显示在采购价上面
        /// </summary>
        public float? DefaultTax = null;

        #region 商品库存
        /// <summary>
        /// Is null on a fresh object, like PriceList. A foreach over it before assignment throws
        /// NullReferenceException.
        /// </summary>
        public System.Collections.IList WhsList;
        #endregion

        #region 往来单位商品编号
        /// <summary>
        /// 商品在各往来单位的编号（往来单位商品编号页签的行），与 WhsList 一样开始为 null
        /// </summary>
        public System.Collections.IList BtypeList;
        #endregion


        #region ShowPIC2
        /// <summary>
        /// Unlike Pic1 to Pic5, these names start as empty strings, so none of them is null on a
        /// fresh object.
        /// </summary>
        public string imageName1 = string.Empty;
        public string imageName2 = string.Empty;
        public string imageName3 = string.Empty;
        public string imageName4 = string.Empty;
        public string imageName5 = string.Empty;
        #endregion
    }
}
