/*
 * Converts an object graph to indented XML text and parses such text back into objects, using
 * reflection over public instance properties. When writing, each object becomes an element named
 * after its runtime type, simple property values become attributes, list properties become wrapper
 * elements of child objects, and other object properties become elements named after the property.
 * When reading, a stack tracks the open elements: every start tag creates or fetches an object
 * under the parent on top of the stack, fills it from the tag's attributes, and each closing tag
 * pops and validates it. Element names are resolved to types in the namespace and assembly of the
 * requested root type. The root fields are set on every call, and the line fields change while
 * parsing, so errors carry the position of the most recent start tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;
using System.Xml;
using System.ComponentModel;
using Galbenia.Common;
using Galbenia.Web.Validation.Validators;

namespace Galbenia.Serialization.Xml {
    /// <summary>
    /// 当序列化一个对象时，对象里的公共实例属性每个都会序列化为XML节点，
    /// 属性名映射为标签名，属性值映射为标签值，所有IList类型的属性值都映射到
    /// 名字为属性名的内嵌标签中， 其它类型的属性值将生称名字为属性名的新标签。
    /// Note: 在设计这些类型时，请注意属性名和简单类型必须支持直接映射为XML标签。
    /// <br />如果被序列化的对象是根对象，且应用程序指明了rootNamespace（对应类的命名空间）
    /// 将按下面的规则创建标签名：rootNamespace.nameOfType, 当rootNamespace为
    /// 空字符串或null时，在反序列化时将使用type参数的命名空间加类名作为根标签名。
    /// ＊采用TryXXX风格写，用于构造异常
    /// </summary>
    public class XmlSerializer {

        /// <summary>
        /// 如果该标签只有n多子集的IList实例属性，
        /// 那么这些子集的无需单独列出集合标签
        /// 缓存对象的ContentList
        /// </summary>
        private IDictionary<object, IList> contentListCache =
            new Dictionary<object, IList>();

        /// <summary>
        /// Set at the start of each Serialize call; the object is compared by reference so that
        /// only the top element gets the namespace.
        /// </summary>
        private object rootObj;
        private string rootNamespace;
        /// <summary>
        /// Type passed to Deserialize; its namespace and assembly are the only places
        /// TryCreateInstance looks up element types.
        /// </summary>
        private Type rootType;

        /// <summary>
        /// Updated at each start tag and copied into every XmlSerializerException, so an error
        /// raised at an end tag reports where that element began.
        /// </summary>
        private int lineNumber;
        private int linePosition;


        /// <summary>
        /// 获得xml字串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string Serialize(object obj) {
            return Serialize(obj, (string)null);
        }

        /// <summary>
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="rootNamespace">作为根节点的命名空间值，可以为null </param>
        /// <returns></returns>
        public string Serialize(object obj, string rootNamespace) {
            StringBuilder sb = new StringBuilder();
            Serialize(obj, sb, rootNamespace);
            return sb.ToString();
        }

        /// <summary>
        /// 输出xml字串到output串
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="output"></param>
        public void Serialize(object obj, StringBuilder output) {
            Serialize(obj, output, (string)null);
        }

        /// <summary>
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="output">构造xml标签的输出串</param>
        /// <param name="rootNamespace">作为根节点的命名空间值，可以为null </param>
        public void Serialize(object obj, StringBuilder output, string rootNamespace) {
            if (obj == null)
                throw new ArgumentNullException("obj");

            // Two-space indenting and no XML declaration; WriteStartDocument below therefore emits
            // nothing visible.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "  ";
            settings.OmitXmlDeclaration = true; // 取消XML头，<?xml version="1.0" encoding="GB2312">


            // These fields must be set before SerializeObject runs, because SerializeObject checks
            // each element against rootObj and rootNamespace.
            rootObj = obj;
            this.rootNamespace = rootNamespace;
            // 使用XmlWriter将对象实例的数据序列化为XML串
            using (XmlWriter writer = XmlWriter.Create(output, settings)) {
                writer.WriteStartDocument();
                SerializeObject(obj, writer);
                writer.WriteEndDocument();
            }
        }

        /// <summary>
        /// File name copied into thrown XmlSerializerException instances, for messages only; it is
        /// never read from.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// 反序列化XML字串创建类对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="input">包含XML标签及属性信息的字符串</param>
        /// <returns></returns>
        public T Deserialize<T>(string input) {
            // The root element's type must be assignable to T, or this cast throws
            // InvalidCastException outside the wrapping try block.
            return (T)Deserialize(input, typeof(T));
        }


        #region 解析

        /// <summary>
        /// Empty or null input throws ArgumentNullException before any parsing. Other failures come
        /// out as XmlSerializerException: the serializer's own errors are rethrown with missing
        /// position and file details filled in, and any other exception is wrapped.
        /// </summary>
        private object Deserialize(string input, Type type) {
            if (string.IsNullOrEmpty(input))
                throw new ArgumentNullException("input");

            this.rootType = type;

            try {
                // 使用XmlReader解析XML节点
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                // Whitespace and comments are dropped by the reader, so Parse sees only elements,
                // end elements, text and CDATA.
                using (XmlReader reader = XmlReader.Create(new StringReader(input), settings)) {
                    return Parse(reader);
                }
            }
            catch (XmlSerializerException ex) {
                // A zero position means the thrower had none, so the position of the last start
                // tag is used instead.
                if (ex.LineNumber == 0)
                    ex.LineNumber = lineNumber;
                if (ex.LinePosition == 0)
                    ex.LinePosition = linePosition;
                if (string.IsNullOrEmpty(ex.Filename))
                    ex.Filename = Filename;
                throw;
            }
            catch (Exception ex) {
                // This wraps reflection, conversion and XmlReader errors, including the
                // InvalidOperationException from NotSupportedType.
                throw new XmlSerializerException(ex);
            }
        }

        // 因为需要作用于不同类型的实例对象，所以不能实现为泛型方法
        private object Parse(XmlReader reader) {
            // The stack holds one entry per open element, even when that entry is null, so every
            // push has a matching pop at the end tag or at a self-closing tag.
            Stack<object> stack = new Stack<object>();
            object rootInstance = null;
            // 不断读取XML节点
            while (reader.Read()) {
                switch (reader.NodeType) {
                    case XmlNodeType.Element:
                        string tagName = reader.LocalName;
                        bool isEmptyElement = reader.IsEmptyElement;

                        //记录解析行信息
                        //reader派生自IXmlLineInfo
                        IXmlLineInfo lineInfo = reader as IXmlLineInfo;
                        // XmlReader.Create returns a reader that implements IXmlLineInfo, which is
                        // why the cast result is used without a null check.
                        lineNumber = lineInfo.LineNumber;
                        linePosition = lineInfo.LinePosition;

                        // 读取节点属性，但是注意：如果有重复属性名，将会得到第一个属性的值
                        XmlAttributes attributes = new XmlAttributes();
                        // Attributes are collected before the object is created, because moving
                        // across them leaves the reader on an attribute node.
                        if (reader.MoveToFirstAttribute()) {
                            do {
                                attributes.Add(reader.Name, reader.Value);
                            } while (reader.MoveToNextAttribute());
                        }

                        // An empty stack means this is the root element, and TryCreateNewObject
                        // then resolves the tag name as a type name.
                        object lastObject = null;
                        if (stack.Count > 0)
                            lastObject = stack.Peek();

                        // 创建类的实例，
                        // 如果TryCreateNewObject返回null则该标签只是包含属性，
                        // 而没有一个子集集合，同时缓存该对象的contentList
                        object curInstance = TryCreateNewObject(lastObject, tagName);
                        // The result is pushed even when null, so that the end tag's pop stays
                        // balanced.
                        stack.Push(curInstance);
                        if (curInstance != null) {
                            // 创建实例后，读取节点属性并设置到对象的属性里
                            DeserializeTo(curInstance, attributes);

                            // A list property's element puts the list itself on the stack, so its
                            // children arrive here with the list as parent and are appended.
                            if (lastObject is IList) {
                                (lastObject as IList).Add(curInstance);
                            }

                            // The first non-null object created is the root element's, and that
                            // object is the result of the parse.
                            if (rootInstance == null) {
                                rootInstance = curInstance;
                            }
                        }

                        // A self-closing tag produces no EndElement node, so the object is popped
                        // and validated here.
                        if (isEmptyElement) {
                            ValidateInstance(stack.Pop());
                        }
                        break;

                    case XmlNodeType.EndElement:
                        // Validation runs at the end tag, after every child element has been
                        // attached, so checks can look at complete collections.
                        ValidateInstance(stack.Pop());
                        break;

                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                        // Element text is rejected; every value has to come from an attribute.
                        ThrowError("不支持嵌入文本“{0}”", reader.Value);
                        break;
                    //该子树下所有父级标签的属性信息
                    case XmlNodeType.Attribute:
                    //该标签下的属性信息
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        break;
                }
            }

            return rootInstance;
        }

        /// <summary>
        /// Null stack entries are skipped. NotEmpty properties are checked first, then the object's
        /// own IValidation logic gets a helper bound to this serializer.
        /// </summary>
        private void ValidateInstance(object instance) {
            if (instance == null) return;
            ValidateNotEmptyProperties(instance);
            IValidation validation = instance as IValidation;
            if (validation != null) {
                validation.Validate(new ValidationHelper(this, instance));
            }
        }

        /// <summary>
        /// A tag under a parent is handled in this order: a parent property with that name, then
        /// the parent's content list, then a lookup of a top-level type by the tag name. For
        /// example, &lt;Form&gt;&lt;Fields&gt; on a Form with a list property Fields returns the
        /// existing list.
        /// </summary>
        private object TryCreateNewObject(object lastObject, string tagOrPropName) {
            if (lastObject == null)
                return TryCreateInstance(tagOrPropName);

            IList contentList = null;

            const BindingFlags propFlags = BindingFlags.Instance | BindingFlags.Public;
            Type lastType = lastObject.GetType();
            PropertyInfo lastProp = lastType.GetProperty(tagOrPropName, propFlags);
            if (lastProp != null) {
                Type propType = lastProp.PropertyType;
                // The list is never replaced: the parent has to create it itself, and a null value
                // raises an error instead of a new list.
                if (typeof(IList).IsAssignableFrom(propType)) {
                    object answer = lastProp.GetValue(lastObject, null);
                    if (answer == null)
                        ThrowError("“{0}.{1}”属性值为IList类型，该属性必须只读并且实例由类自己提供",
                                   lastType.Name,
                                   tagOrPropName);
                    return answer;
                }
                // Dictionaries and other non-list enumerables throw InvalidOperationException
                // here, so the return below is not reached.
                if (typeof(IDictionary).IsAssignableFrom(propType) || typeof(IEnumerable).IsAssignableFrom(propType)) {
                    NotSupportedType(propType);
                    return null;
                }

                // 为简单的子集创建一个新实例
                object instance = Activator.CreateInstance(propType);
                // The new object replaces whatever value the property held, and its type must have
                // a public parameterless constructor.
                lastProp.SetValue(lastObject, instance, null);
                return instance;
            }

            // 如果该标签只有上级类的contentList属性构成，无需单独列出包含集合的标签
            // 该标签下的所有子集都转到上级类的contentList缓存集合中
            if (TryGetContentList(lastObject, out contentList)) {
                // Here the tag names a type instead of a property, and the object goes straight
                // into the parent's content list.
                object instance = TryCreateInstance(tagOrPropName);

                contentList.Add(instance);
                return instance;
            }

            // The parent has no matching property and no content list. The object is created but
            // only attached if the parent is itself an IList.
            return TryCreateInstance(tagOrPropName);
        }

        /// <summary>
        /// Results are cached per parent object, null included, so the attribute and property
        /// lookups run at most once for each instance.
        /// </summary>
        private bool TryGetContentList(object lastObject, out IList contentList) {
            // The dictionary uses the object's own Equals and GetHashCode, so objects that compare
            // equal share one cache entry.
            if (!contentListCache.TryGetValue(lastObject, out contentList)) {
                contentList = null;
                Type lastType = lastObject.GetType();
                object[] attrs = lastType.GetCustomAttributes(typeof(ContentPropertyAttribute), true);
                if (attrs.Length > 0) {
                    ContentPropertyAttribute attr = (ContentPropertyAttribute)attrs[0];

                    const BindingFlags propFlags = BindingFlags.Instance | BindingFlags.Public;
                    PropertyInfo lastProp = lastType.GetProperty(attr.Name, propFlags);
                    if (lastProp != null) {
                        Type propType = lastProp.PropertyType;
                        object contentObj = lastProp.GetValue(lastObject, null);
                        contentList = contentObj as IList;
                        if (contentList == null) {
                            ThrowError("“{0}.{1}”属性值必须为IList类型，该属性必须只读并且实例由类自己提供", lastType.Name, attr.Name);
                        }
                    }
                    else {
                        ThrowError("“{0}.{1}”属性不存在", lastType.Name, attr.Name);
                    }
                }
                // A type without ContentPropertyAttribute caches null, so later calls return false
                // without reflecting again.
                contentListCache[lastObject] = contentList;
            }
            return contentList != null;
        }

        /// <summary>
        /// For example, with a root type in namespace Acme.Forms, tag "TextBox" is looked up as
        /// "Acme.Forms.TextBox" in the same assembly. The XML namespace on the element is not used.
        /// </summary>
        private object TryCreateInstance(string tagName) {
            // XML根标签命名为类的命名空间 + '.' + 类名
            // 所以创建对象时应该用类的命名空间加标签名作为类名
            string newTypeName = rootType.Namespace + '.' + tagName;
            Type newType = rootType.Assembly.GetType(newTypeName, false);
            if (newType == null) ThrowError("找不到“{0}”对应的类“{1}”", tagName, newTypeName);
            return Activator.CreateInstance(newType);
        }

        /// <summary>
        /// Only writable simple properties are set. A missing attribute falls back to the
        /// property's DefaultValue, and with no default the constructor's value is kept.
        /// </summary>
        private void DeserializeTo(object obj, XmlAttributes attributes) {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            Type objType = obj.GetType();
            PropertyInfo[] props = objType.GetProperties(flags);
            foreach (PropertyInfo prop in props) {
                if (!prop.CanWrite) continue;

                string propName = prop.Name;
                Type propType = prop.PropertyType;
                Type underlyingType;
                if (IsSimpleType(propType, out underlyingType)) {
                    string strValue;
                    // Keys are matched with the dictionary's default ordinal comparison, so
                    // attribute names must match property names exactly, including case.
                    if (!attributes.TryGetValue(propName, out strValue)) {
                        strValue = null;
                    }
                    object value;
                    // A false result leaves the property untouched; this happens when the enum
                    // text does not parse or there is no attribute and no DefaultValue.
                    if (GetXmlAttrValue(prop, underlyingType, strValue, out value)) {
                        prop.SetValue(obj, value, null);
                    }
                }
            }
        }

        /// <summary>
        /// The check covers only writable properties marked NotEmpty, and emptiness is decided by
        /// ValidationHelper.IsNullOrEmpty.
        /// </summary>
        private void ValidateNotEmptyProperties(object obj) {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            Type objType = obj.GetType();
            PropertyInfo[] props = objType.GetProperties(flags);
            foreach (PropertyInfo prop in props) {
                if (!prop.CanWrite) continue;

                if (prop.IsDefined(typeof(NotEmptyAttribute), true)) {
                    object propValue = prop.GetValue(obj, null);
                    if (ValidationHelper.IsNullOrEmpty(propValue))
                        ThrowError("“{0}”必须指定“{1}”属性", obj.GetType().Name, prop.Name);
                }
            }
        }

        /// <summary>
        /// 解析XML字符串并转成类实例的成员类型，这里只支持简单类型
        /// </summary>
        /// <param name="type">类的成员定义的类型，如果是struct或enum，请传入其UnderlyingType</param>
        /// <param name="strValue">XML属性或标签值，如果为null时，返回该成员的默认值</param>
        /// <param name="value">转换后的实例，如果返回false则value为传入的type的默认值</param>
        private static bool GetXmlAttrValue(MemberInfo member, Type type, string strValue, out object value) {
            // byte[] and char[] are refused before anything else, whether or not a value is
            // present.
            value = null;

            if (type == typeof(byte[]) || type == typeof(char[])) {
                NotSupportedType(type);
            }
            if (strValue != null) {
                if (type.IsEnum) {
                    try {
                        // Parsing is case-sensitive; a name that does not match makes the method
                        // return false, and no error is raised.
                        value = Enum.Parse(type, strValue, false);
                    }
                    catch (ArgumentException) {
                        return false;
                    }
                }
                else {
                    // Convert.ChangeType with a null provider uses the current culture, so numbers
                    // and dates are read with its separators and formats.
                    value = Convert.ChangeType(strValue, type, null);
                }
                return true;
            }

            // The attribute is missing: the DefaultValue is used if one exists. For example
            // [DefaultValue(5)] on a long property gives int 5, which becomes long 5 below.
            if (!GetDefaultValueFromAttribute(member, out value)) return false;
            // Enum defaults are used as declared, with no conversion.
            if (value != null && !type.IsEnum) value = Convert.ChangeType(value, type, null);
            return true;
        }

        #endregion


        #region 异常处理

        /// <summary>
        /// Formats the message and throws through the internal overload, so the exception always
        /// carries the current position and file name.
        /// </summary>
        private void ThrowError(string format, params object[] args) {
            ThrowError(string.Format(format, args));
        }

        /// <summary>
        /// Internal, so other code in the assembly holding this serializer can raise errors that
        /// carry the current element's position.
        /// </summary>
        internal void ThrowError(string message) {
            throw new XmlSerializerException(message, lineNumber, linePosition, Filename);
        }

        #endregion





        #region 序列化
        
        #region 序列化XML字符串

        /// <summary>
        /// Attribute name to value map for one element, with ordinal key comparison.
        /// </summary>
        private class XmlAttributes : Dictionary<string, string> {
        }

        #endregion


        /// <summary>
        /// Used for the root and for list items. The tag is the runtime type's short name, which
        /// TryCreateInstance turns back into a type when reading.
        /// </summary>
        private void SerializeObject(object obj, XmlWriter writer) {
            Type type = obj.GetType();

            // 获取XML标签名
            string tagName = GetTagName(type);

            SerializeObject(tagName, type, obj, writer);
        }

        private void SerializeObject(string tagName, Type type, object obj, XmlWriter writer) {
            // XML根标签命名为“类的命名空间 + '.' + 类名 ”
            if (obj == rootObj && !string.IsNullOrEmpty(rootNamespace)) {
                // Passing the value as the namespace URI writes an xmlns declaration on the root
                // element only; reading matches local names and ignores it.
                writer.WriteStartElement(tagName, rootNamespace);
            }
            else {
                writer.WriteStartElement(tagName);
            }

            WriteProperties(obj, type, writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes all attributes in one pass before any child element in a second pass, since
        /// XmlWriter cannot add attributes to an element after its content has started.
        /// </summary>
        private void WriteProperties(object obj, Type type, XmlWriter writer) {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            PropertyInfo[] props = type.GetProperties(flags);

            foreach (PropertyInfo prop in props) {
                PropertyInfo property = prop;
                Type propType = property.PropertyType;
                object propValue = property.GetValue(obj, null);
                if (!GetPropNeedWrite(property, propType, propValue)) continue;

                string propName = property.Name;

                Type underlyingType;
                if (IsSimpleType(propType, out underlyingType)) {
                    bool needWriteAttribute = true;
                    // DefaultValue attribute: only the value that loading gives a missing attribute is left out
                    object defaultValue;
                    // Leaving out a value equal to DefaultValue is safe for round trips, because
                    // loading assigns that default to a missing attribute. For example
                    // [DefaultValue(0)] with a value of 0 writes no attribute.
                    GetDefaultValueFromAttribute(property, out defaultValue);
                    if (defaultValue != null) {
                        defaultValue = Convert.ChangeType(defaultValue, underlyingType, null);
                        // The default is converted first so that Equals compares the same boxed
                        // type; an int default is never equal to a boxed long.
                        if (defaultValue.Equals(propValue)) {
                            needWriteAttribute = false;
                        }
                    }
                    if (needWriteAttribute) {
                        string propStr = GetPropStr(propValue, underlyingType);
                        writer.WriteAttributeString(propName, propStr);
                    }
                }
            }

            IList contentList;
            // Fetched once so that the content list can be recognised among the properties by
            // reference.
            TryGetContentList(obj, out contentList);

            foreach (PropertyInfo prop in props) {
                PropertyInfo property = prop;
                Type propType = property.PropertyType;
                object propValue = property.GetValue(obj, null);
                if (!GetPropNeedWrite(property, propType, propValue)) continue;

                string propName = property.Name;

                Type underlyingType;
                if (!IsSimpleType(propType, out underlyingType)) {
                    IList list = propValue as IList;
                    if (list != null) {
                        // contentList允许将子集直接放一级
                        bool isContentList = ReferenceEquals(list, contentList);
                        // Items of the content list are written directly under the owner element
                        // without a wrapper, which is what the content-list path in
                        // TryCreateNewObject expects when reading.
                        if (!isContentList) {
                            writer.WriteStartElement(propName);
                        }

                        foreach (object _obj in list) {
                            // Null items are skipped, so a list with nulls reads back shorter.
                            if (_obj == null) continue;

                            SerializeObject(_obj, writer);
                        }

                        if (!isContentList) {
                            writer.WriteEndElement();
                        }
                    }
                    else if (propValue is IDictionary || propValue is IEnumerable) {
                        // A non-list collection value throws InvalidOperationException here.
                        NotSupportedType(propType);
                    }
                    else {
                        // The nested element is named after the property and written with the
                        // declared property type's properties, not the runtime type's.
                        SerializeObject(propName, propType, propValue, writer);
                    }
                }
            }
        }

        /// <summary>
        /// A type counts as simple when ReflectionUtils.IsPrimitiveType accepts it or the
        /// underlying type it reports out is an enum.
        /// </summary>
        private static bool IsSimpleType(Type propType, out Type underlyingType) {
            return ReflectionUtils.IsPrimitiveType(propType, out underlyingType) || underlyingType.IsEnum;
        }

        private static bool GetPropNeedWrite(PropertyInfo prop, Type propType, object value) {
            if (value == null) return false;

            IList list = value as IList;

            // Read-only properties are written only when they hold a list, matching the reader,
            // which fills existing lists but sets only writable properties.
            if (prop.CanWrite || list != null) {
                return !prop.IsDefined(typeof(XmlIgnoreAttribute), false);
            }

            return false;
        }

        /// <summary>
        /// byte[] and char[] are refused here just as on reading.
        /// </summary>
        private string GetPropStr(object value, Type type) {
            if (type == typeof(byte[]) || type == typeof(char[])) {
                NotSupportedType(type);
            }

            if (type == typeof(DateTime)) {
                // DateTime values are formatted by DateUtils, while reading parses them with
                // Convert.ChangeType.
                return DateUtils.DateTimeToStr(value);
            }

            string s = value.ToString();
            // bool.ToString gives "True", which is lowercased to "true"; Convert.ChangeType reads
            // either case back.
            if (value is bool) {
                s = s.ToLower();
            }
            return s;
        }

        /// <summary>
        /// This always throws, so callers never continue after it.
        /// </summary>
        private static void NotSupportedType(Type type) {
            throw new InvalidOperationException("不支持类型 " + type.FullName);
        }

        /// <summary>
        /// Only the first DefaultValueAttribute declared directly on the member is used; inherited
        /// ones are ignored.
        /// </summary>
        private static bool GetDefaultValueFromAttribute(MemberInfo member, out object answer) {
            object[] attrs = member.GetCustomAttributes(typeof(DefaultValueAttribute), false);
            if (attrs.Length > 0) {
                answer = (attrs[0] as DefaultValueAttribute).Value;
                return true;
            }

            answer = null;
            return false;
        }

        #endregion


        #region 辅助方法

        /// <summary>
        /// The name has no namespace, so reading depends on the type sitting in the root type's
        /// namespace.
        /// </summary>
        private static string GetTagName(Type type) {
            return type.Name;
        }

        #endregion


    }
}
