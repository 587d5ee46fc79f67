/*
 * An image cropping control, rendered as a div around its body, whose behaviour lives in script
 * properties. InitScript registers js/imageCropper.js and then sends every setting to the client
 * script: preview URL, step, mask opacity, background color, selection size, resize, minimum drag
 * area and ratio locking. Setters only store values, except ImgUrl, which keeps whatever
 * ImageCutUtitls.AddImageFile returns.
 */
using System;

using Galbenia.Web.Common;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 图片裁剪控件
    /// </summary>
    [ChildType(new Type[0], TypeName = "Control")]
    public class ImageCropper : WebControlEx
	{
        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            // Unlike BlockEx, no style is set before base.EndRender; the div opened in BeginRender
            // is closed after the body.
            base.EndRender(writer);
            InvokeBody(writer);
            writer.WriteEndTag();
        }

        protected override string GetScriptTypeName()
        {
            return "ImageCropper";
        }
        /// <summary>
        /// The CSS class is fixed as ImageCropperBox, while the script type is ImageCropper.
        /// </summary>
        protected override string GetCssClass()
        {
            return "ImageCropperBox";
        }

        //预览的图片
        private string imgUrl = null;
        private int step = 5;                     //移动步距

        //样式
        private int opacity = 50;                 //mask透明度
        /// <summary>
        /// bgColor is a CSS color string, "#000" by default.
        /// </summary>
        private string bgColor = "#000";             //背影颜色	


        //初始SelectBox
        private int width = 0;                   //选中区宽度
        private int height = 0;                  //选中区高度		


        private bool resize = true;                  //是否启用选中区拖动改变大小 

        //最小拖动区
        private bool dragMin = true;                 //是否启用最小拖动区
        /// <summary>
        /// Minimum drag area, 80 by 80 by default and switched by dragMin; both sizes are passed to
        /// AddScriptProperty whatever dragMin holds.
        /// </summary>
        private int dragMinWidth = 80;               //最小宽度
        private int dragMinHeight = 80;			    //最小高度	

        //锁定比例
        private bool scale = false;				   //是否锁定比例
        /// <summary>
        /// ratio pairs with scale, and each is passed to the script as its own property.
        /// </summary>
        private double ratio = 1;					   //缩放比例

        #region 脚本属性
        /// <summary>
        /// 预览图片
        /// </summary>
        public string ImgUrl
        {
            get { return imgUrl; }
            set 
            {
                imgUrl = value;
                // The stored URL is the return value of AddImageFile, not the value assigned, so
                // reading ImgUrl back can give a different string.
                imgUrl = ImageCutUtitls.AddImageFile(imgUrl);
            }
        }

        /// <summary>
        /// 移动步长
        /// </summary>
        public int Step
        {
            get { return step; }
            set { step = value; }
        }

        /// <summary>
        /// mask透明度
        /// </summary>
        public int Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }

        /// <summary>
        /// 底片背影色
        /// </summary>
        public string BgColor
        {
            get { return bgColor; }
            set { bgColor = value; }
        }

        /// <summary>
        /// 选中地区宽度
        /// </summary>
        public int Width
        {
            // The selection width, 0 by default, lives in its own field and goes to the script as
            // "width"; it does not touch the control's Style.
            get { return width; }
            set { width = value; }
        }


        /// <summary>
        /// 选中地区高度
        /// </summary>
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// 是否允许自由缩放
        /// </summary>
        public bool Resize
        {
            get { return resize; }
            set { resize = value; }
        }

        /// <summary>
        /// 是否启用最小拖动区
        /// </summary>
        public bool DragMin
        {
            get { return dragMin; }
            set { dragMin = value; }
        }

        /// <summary>
        /// 最小拖动区宽度
        /// </summary>
        public int DragMinWidth
        {
            get { return dragMinWidth; }
            set { dragMinWidth = value; }
        }

        /// <summary>
        /// 最小拖动区高度
        /// </summary>
        public int DragMinHeight
        {
            get { return dragMinHeight; }
            set { dragMinHeight = value; }
        }

        /// <summary>
        /// 是否锁定比例
        /// </summary>
        public bool Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        /// <summary>
        /// 比例
        /// </summary>
        public double Ratio
        {
            get { return ratio; }
            set { ratio = value; }
        }
        #endregion 脚本属性

        /// <summary>
        /// 初始客户端脚本
        /// </summary>
        protected override void InitScript()
        {
            base.InitScript();
            // Each AddScriptProperty below passes a default equal to the matching field's initial
            // value (50, 5, "#000", 0, 0, true, true, 80, 80, false, 1). Changing a field
            // initializer without its default here would put the two out of step.
            Page.RegisterGalbeniaScriptResourceInclude("js/imageCropper.js");

            //预览图片
            AddScriptProperty("imgUrl", ImgUrl);

            //mask透明度
            AddScriptProperty("opacity", Opacity, 50);

            //移动步长
            AddScriptProperty("step", Step, 5);

            //底片背影色
            AddScriptProperty("bgColor", BgColor, "#000");

            //选中地区宽度
            AddScriptProperty("width", Width, 0);

            //选中地区高度
            AddScriptProperty("height", Height, 0);

            //是否启用选中地区自由缩放
            AddScriptProperty("resize", Resize, true);

            //是否启用最小拖动区
            AddScriptProperty("dragMin", DragMin, true);

            //最小拖动区高度
            AddScriptProperty("dragMinHeight", DragMinHeight, 80);
            AddScriptProperty("dragMinWidth", DragMinWidth, 80);

            //是否锁定比例
            AddScriptProperty("scale", Scale, false);

            AddScriptProperty("ratio", Ratio, 1);
        }
    }
}
