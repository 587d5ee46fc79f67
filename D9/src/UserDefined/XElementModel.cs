/*
 * Applies user-defined field settings to page-layout XML. The constructor keeps the field list and
 * root element and creates a BillDefinedControl for the given type. When the root is a "Page", it
 * also collects, recursively, every element tagged Tag="userparam" as a basic module.
 * DealBasModulXElement then walks those modules and rewrites Label and LabelCssClass on
 * descendants whose DataField or ID matches a field's ColumnName. CreateMoldelXElement builds new
 * controls for the named fields, and SetAttributeByUserParam applies caption, visibility and
 * required style to one control.
 */
using D9.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace D9.UserDefined
{
    public class XElementModel
    {
        private List<UserDefinedModel> _modelUserParam;       
        public XElement _xElement { get; }
        private BillDefinedControl _billDefinedControl;

        public bool IsBasModule { get; }
        public List<XElement> _basModuleXElement { get; }
        /// <summary>
        /// The type argument is passed only to BillDefinedControl, which chooses how controls are
        /// built.
        /// </summary>
        public XElementModel(List<UserDefinedModel> modelUserParam, XElement xElement,int type)
        {
            _modelUserParam = modelUserParam;
            _xElement = xElement;
            _billDefinedControl = new BillDefinedControl(type);

            //初始化基础模块XElement
            if (xElement.Name.LocalName == "Page")
            {
                IsBasModule = true;
                _basModuleXElement = new List<XElement>();
                GetUserParamXElement(xElement);

            }           
        }

        /// <summary>
        /// 根据自定义字段UserParamModel定义pagecontrol
        /// </summary>
        public XElement SetAttributeByUserParam(UserDefinedModel controlUserParam, XElement pageControl)
        {     
            //文本框设置标签，其他控件设置标题
            if (controlUserParam.DefinedType == CONTROLTYPE.TEXTBOX)
                pageControl.SetAttributeValue("Label", controlUserParam.DisplayName + "：");
            else
                pageControl.SetAttributeValue("Caption", controlUserParam.DisplayName);

            //是否显示
            if (!controlUserParam.IsShow)
                pageControl.SetAttributeValue("Visible", "false");


            //修改前端样式，必填的修改样式，选填的将样式清除
            if (controlUserParam.DefinedType == CONTROLTYPE.TEXTBOX && controlUserParam.IsRequired)
                pageControl.SetAttributeValue("LabelCssClass", "RequiredLabelStyle");
            else if (controlUserParam.DefinedType == CONTROLTYPE.TEXTBOX && !controlUserParam.IsRequired)
                pageControl.SetAttributeValue("LabelCssClass", null);
          
            return pageControl;
        }
        /// <summary>
        /// 处理基础模块
        /// </summary>
        public List<XElement> CreateMoldelXElement()
        {
            List<XElement> xelements = new List<XElement>();

            // A null field list returns null rather than an empty list, so callers must check for
            // it.
            if (_modelUserParam == null) return null;

            foreach (var item in _modelUserParam)
            {
                //过滤掉未定义名称的字段
                if (item.DefinedName == null)
                    continue;

                // CreateControl may return null for a field; such fields are left out of the
                // result.
                XElement xElement = _billDefinedControl.CreateControl(item);              
               

                if (xElement!=null)
                {                   
                    xelements.Add(xElement);
                }                
               
            }         

            return xelements;
        }

        public void DealBasModulXElement()
        {
            //无扩展字段或者无基础模块，无需处理
            if (_basModuleXElement.Count == 0 || _modelUserParam.Count == 0) return;
            foreach (XElement xElement in _basModuleXElement)
            {
                SetAllChildXElementUserParam(xElement);
            }
        }     

        private void GetUserParamXElement(XElement xElement)
        {
            foreach (XElement xEle in xElement.Elements())
            {
                //有Tag=“userparam”的属性为基本项目控件
                if (xEle.Attribute("Tag") != null&& xEle.Attribute("Tag").Value== "userparam")
                {                    
                    _basModuleXElement.Add(xEle);
                    continue;                    
                }
                //无Tag="userparam"且有子节点的往下继续寻找
                if (xEle.HasElements)
                {
                    GetUserParamXElement(xEle);
                }                
            }
        }
        private void SetAllChildXElementUserParam(XElement xElement)
        {
            //需要遍历当前节点下面的所有节点
            string dataField = string.Empty;
            UserDefinedModel keyModel=new UserDefinedModel();
            foreach (XElement xEle in xElement.Elements())
            {
                //有DataField的属性为基本项目控件
                //有ID的属性为调拨单的基础模块
                dataField= (xEle.Attribute("DataField") != null || xEle.Attribute("ID")!=null) ? (xEle.Attribute("DataField") ?? xEle.Attribute("ID")).Value : string.Empty;

                if (!string.IsNullOrEmpty(dataField))
                {
                    // Only elements that already carry a Label are relabelled; an element with a
                    // matching key but no Label is searched through its children instead.
                    if(xEle.Attribute("Label") != null)
                    {
                        //获取找到的控件对应的UserParam并赋值
                        keyModel = _modelUserParam.FirstOrDefault(item => item.ColumnName == dataField);
                        if (keyModel != null)
                        {
                            xEle.SetAttributeValue("Label", keyModel.DisplayName);
                            //修改前端显示Label加粗
                            if (keyModel.IsRequired)
                            {
                                xEle.SetAttributeValue("LabelCssClass", "RequiredLabelStyle");
                            }
                            else if (!keyModel.IsRequired)
                            {
                                xEle.SetAttributeValue("LabelCssClass", null);
                            }
                            // A relabelled element's children are not visited; unmatched elements
                            // fall through to the recursive search below.
                            continue;
                        }                           
                    }                   

                }
                //未找到对应字段且有子元素继续往下找                
                if (xEle.HasElements)
                {
                    SetAllChildXElementUserParam(xEle);
                }

            }
        }
    }
}
