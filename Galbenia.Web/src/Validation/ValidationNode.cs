/*
 * Builds and runs a validation tree. Each node pairs a value accessor with a list of validators
 * and a list of child nodes. Validate pulls the node's value out of the parent object and runs the
 * node's validators on it. It then descends either into the child nodes, which read members of
 * that value, or, when the accessor yields an enumerator, into each element in turn. All nodes
 * write into one shared results collection, and any failure recorded so far stops further descent.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;

namespace Galbenia.Web.Validation
{
    internal abstract class ValueAccess
    {
        /// <summary>
        /// 获得数据源中的值。
        /// </summary>
        /// <param name="source">数据源。</param>
        /// <returns>值。</returns>
        public abstract object GetValue(object source);
    }

    /// <summary>
    /// Passes the source through unchanged; used for collection elements, which are already the
    /// value to check.
    /// </summary>
    internal sealed class ObjectValueAccess : ValueAccess
    {
        public override object GetValue(object source)
        {
            return source;
        }
    }

    /// <summary>
    /// Returns a fresh enumerator so that ValidationNode checks the elements one by one. A
    /// non-IEnumerable source throws InvalidCastException, and a null source throws as well.
    /// </summary>
    internal sealed class EnumerableValueAccess : ValueAccess
    {
        public override object GetValue(object source)
        {
            return ((IEnumerable)source).GetEnumerator();
        }
    }

    /// <summary>
    /// Member accessors also report the declared type of the field or property they read.
    /// </summary>
    internal abstract class MemberValueAccess : ValueAccess
    {
        public abstract Type ValueType { get; }
    }

    internal sealed class FieldValueAccess : MemberValueAccess
    {
        private FieldInfo fieldInfo;

        public FieldValueAccess(FieldInfo fieldInfo)
        {
            this.fieldInfo = fieldInfo;
        }

        public override object GetValue(object source)
        {
            return fieldInfo.GetValue(source);
        }

        public override Type ValueType
        {
            get
            {
                return fieldInfo.FieldType;
            }
        }
    }

    internal sealed class PropertyValueAccess : MemberValueAccess
    {
        private PropertyInfo propertyInfo;

        public PropertyValueAccess(PropertyInfo propertyInfo)
        {
            this.propertyInfo = propertyInfo;
        }

        /// <summary>
        /// Passes no index arguments, so only non-indexed properties are supported.
        /// </summary>
        public override object GetValue(object source)
        {
            return propertyInfo.GetValue(source, null);
        }

        public override Type ValueType
        {
            get 
            {
                return propertyInfo.PropertyType;
            }
        }
    }

    internal sealed class ValidationNode
    {
        private List<Validator> validators = new List<Validator>();
        private List<ValidationNode> childNodes = new List<ValidationNode>();
        private ValueAccess valueAccess;
        private string tag;

        public ValidationNode(ValueAccess valueAccess, string tag)
        {
            this.valueAccess = valueAccess;
            this.tag = tag;
        }

        /// <summary>
        /// The clone gets a new accessor but shares this node's validator list and child list by
        /// reference, so adding to either node adds to both.
        /// </summary>
        public ValidationNode Clone(ValueAccess valueAccess)
        {
            return new ValidationNode(valueAccess, tag) { validators = this.validators, childNodes = this.childNodes };
        }

        public string Tag
        {
            get {
                return tag;
            }
        }

        /// <summary>
        /// 添加验证器。
        /// </summary>
        /// <param name="validator">验证器。</param>
        internal void AddValidator(Validator validator)
        {
            validators.Add(validator);
        }

        /// <summary>
        /// 添加子验证节点。
        /// </summary>
        /// <param name="node">子验证节点。</param>
        public void AddChild(ValidationNode node)
        {
            childNodes.Add(node);
        }

        /// <summary>
        /// 获得子验证节点列表。
        /// </summary>
        public List<ValidationNode> ChildNodes
        {
            get
            {
                return childNodes;
            }
        }

        /// <summary>
        /// 进行数据验证。
        /// </summary>
        /// <param name="key">项名。</param>
        /// <param name="target">待验证的目标对象。</param>
        /// <param name="validationResults">验证结果集合。</param>
        public void Validate(object target, string key, ValidationResults validationResults)
        {
            // Validators run only on a value that is not an enumerator; for a collection they are
            // applied later to each element through the clones.
            object obj = valueAccess.GetValue(target);
            if (!(obj is IEnumerator))
            foreach (Validator validator in validators)
            {
                validator.Validate(obj, key, validationResults);
            }
            // IsValid covers the whole shared results collection, so a failure from this node or
            // from any earlier node stops descent here.
            if (!validationResults.IsValid)
                return;

            // A null value ends descent without error; only this node's own validators see the
            // null.
            if (obj == null)
            {
            }
            else if (obj is IEnumerator)
            {
                var iter = (IEnumerator)obj;
                // Elements are validated in order under the key "[i]", which replaces the parent
                // key. Once an element adds results, the remaining elements are skipped; for [a,
                // b, c], a failure on b leaves c unchecked.
                int v = validationResults.Count;
                int i = 0;
                while (iter.MoveNext())
                {
                    var node = Clone(new ObjectValueAccess());
                    node.Validate(iter.Current, "[" + i + "]", validationResults);
                    if (validationResults.Count > v)
                        break;

                    ++i;
                }
            }
            else
            {
                // Child nodes read their members from this value and receive the same key.
                foreach (ValidationNode item in ChildNodes)
                {
                    item.Validate(obj, key, validationResults);
                }
            }
        }
    }
}
