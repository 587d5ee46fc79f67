/*
 * Builds a tree of validation rules. Each node holds validator attributes for its own target and
 * child rules for named members of that target. AddChild by name looks up a public instance
 * property, then a public instance field, on the parent's target type, and stores the accessor,
 * the name and the child in the parent. A child made by the name-only overload has no target type,
 * so its own named children get no accessor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Galbenia.Common;
using Galbenia.Web.Validation.Validators;

namespace Galbenia.Web.Validation
{
    /// <summary>
    /// 校验规则。
    /// </summary>
    public class ValidationRule
    {
        private Type targetType;
        /// <summary>
        /// Set only through a parent's AddChild(name, rule). It is null on a root rule and on
        /// children of a rule without a target type.
        /// </summary>
        private MemberValueAccess valueAccess;
        private string name;

        /// <summary>
        /// Exposed directly by ValidatorAttributes, so callers can change the list outside Add.
        /// </summary>
        private List<ValidatorAttribute> validatorAttributes = new List<ValidatorAttribute>();
        private List<ValidationRule> childRules = new List<ValidationRule>();

        /// <summary>
        /// 初始化ValidationRule实例。
        /// </summary>
        public ValidationRule()
        {
        }

        /// <summary>
        /// 初始化ValidationRule实例。
        /// </summary>
        /// <param name="targetType">要校验的目标的类型。</param>
        public ValidationRule(Type targetType)
        {
            this.targetType = targetType;
        }

        /// <summary>
        /// 添加一个校验器。
        /// </summary>
        /// <param name="attribute">校验器。</param>
        public void Add(ValidatorAttribute attribute)
        {
            this.validatorAttributes.Add(attribute);
        }
        /// <summary>
        /// 添加一个子校验规则。
        /// </summary>
        /// <param name="rule">要添加的校验规则。</param>
        /// <returns>添加的校验规则。</returns>
        public ValidationRule AddChild(ValidationRule rule)
        {
            this.childRules.Add(rule);
            return rule;
        }
        /// <summary>
        /// 获取要校验的目标的名称。
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        internal MemberValueAccess ValueAccess
        {
            get { return this.valueAccess; }
        }

        /// <summary>
        /// 获取要校验的目标的类型。
        /// </summary>
        public Type TargetType
        {
            get { return this.targetType; }
        }

        /// <summary>
        /// 获取子校验规则的个数。
        /// </summary>
        public int ChildCount
        {
            get
            {
                return this.childRules.Count;
            }
        }

        /// <summary>
        /// 获取校验器列表。
        /// </summary>
        public List<ValidatorAttribute> ValidatorAttributes
        {
            get
            {
                return this.validatorAttributes;
            }
        }

        /// <summary>
        /// 获取子校验规则列表。
        /// </summary>
        public List<ValidationRule> ChildRules
        {
            get
            {
                return this.childRules;
            }
        }
        /// <summary>
        /// 添加一个子校验规则。
        /// </summary>
        /// <param name="name">要校验的属性或字段的名称。</param>
        /// <param name="rule">要添加的子校验规则。</param>
        /// <returns>添加的校验规则。</returns>
        public ValidationRule AddChild(string name, ValidationRule rule)
        {
			MemberValueAccess memberValueAccess = null;
            if (targetType != null)
            {
                BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
                // Properties are tried before fields, so a property wins over a field of the same
                // name. A name matching neither one throws.
                PropertyInfo prop = targetType.GetProperty(name, flags);
				if (prop != null)
				{
					memberValueAccess = new PropertyValueAccess(prop);
				}
				else
				{
					FieldInfo field = targetType.GetField(name, flags);
					if (field != null)
					{
						memberValueAccess = new FieldValueAccess(field);
					}
					else
					{
						throw new InvalidOperationException(ReflectionUtils.GetNoPropMessage(targetType, name));
					}
				}
            }
            // This overwrites any name and accessor the rule had, so reusing one rule under two
            // parents keeps only the last values.
            rule.name = name;
            rule.valueAccess = memberValueAccess;
            return this.AddChild(rule);
        }
        /// <summary>
        /// 添加一个子校验规则。
        /// </summary>
        /// <param name="name">要校验的属性或字段的名称。</param>
        /// <returns>添加的校验规则。</returns>
		public ValidationRule AddChild(string name)
        {
            // The new child has no target type, so names added under it are not checked against
            // any type.
            return this.AddChild(name, new ValidationRule());
        }

        /// <summary>
        /// 添加一个子校验规则并且使用指定的校验器初始化。
        /// </summary>
        /// <param name="name">要校验的属性或字段的名称。</param>
        /// <param name="attribute">要使用的校验器。</param>
        /// <returns>添加的校验规则。</returns>
        public ValidationRule AddChild(string name, ValidatorAttribute attribute)
        {
            // Returns the child, not the parent, so further calls chain on the new rule.
            ValidationRule rule = this.AddChild(name);
            rule.Add(attribute);
            return rule;
        }
    }
}
