/*
 * Builds, at run time, a class that derives from HashEntity and implements an entity interface.
 * The interface must extend IEntity and declare only properties. Property reads and writes on that
 * interface become lookups in the object's key/value entries. Create gets or builds the proxy type
 * for the interface, instantiates it, records the interface and optional accessor, then copies the
 * entries in. Each generated getter calls GetPropertyValue with the property name and its Type,
 * and each setter calls SetPropertyValue. Those methods go to the accessor when one is set, and to
 * the stored entries otherwise. Proxy types are cached per interface and all live in one dynamic
 * module, created on first need.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using Galbenia.Web.Ajax.Serialization;
using Galbenia.Web.Script;

namespace Galbenia.Web.ORM
{
	/// <summary>
	/// 以 HashObject 保存值的实体：实体接口（继承 IEntity）的属性由运行时生成的类实现，
	/// 读写属性时交给 IHashEntityValueAccesser；没有时直接读写同名的键。
	/// </summary>
	[Serializable]
	public abstract class HashEntity : HashObject
	{
		/// <summary>
		/// Guarded by locking this dictionary in GetProxyType. BuildProxyType runs only under that
		/// lock, which also covers moduleBuilder and the Count used in generated type names.
		/// </summary>
		private static readonly Dictionary<Type, Type> proxyTypes = new Dictionary<Type, Type>();
		private static ModuleBuilder moduleBuilder;

		/// <summary>
		/// Not serialized, so a deserialized entity has no accessor and reads and writes its stored
		/// entries directly.
		/// </summary>
		[NonSerialized]
		private IHashEntityValueAccesser accesser;
		private Type entityType;

		/// <summary>
		/// 实体接口的类型
		/// </summary>
		public Type EntityType
		{
			get { return entityType; }
		}

		public static T Create<T>(IHashObject from, IHashEntityValueAccesser accesser) where T : IEntity
		{
			return (T)Create(typeof(T), from, accesser);
		}

		/// <summary>
		/// A new entity implementing entityType, holding a copy of the entries of from (may be
		/// null).
		/// </summary>
		public static object Create(Type entityType, IHashObject from, IHashEntityValueAccesser accesser)
		{
			if (entityType == null)
				throw new ArgumentNullException("entityType");
			// The builder defines no constructor, so CreateType supplies a default one that calls
			// the base parameterless constructor. Activator uses that one.
			HashEntity entity = (HashEntity)Activator.CreateInstance(GetProxyType(entityType));
			entity.entityType = entityType;
			entity.accesser = accesser;
			if (from != null)
				from.CopyTo(entity);
			return entity;
		}

		/// <summary>
		/// The stored value of key converted to type; a missing value gives the type's default.
		/// </summary>
		public static object GetValue(HashEntity instance, string key, Type type)
		{
			return ObjectConverter.ConvertObjectToType(instance[key], type, null, key);
		}

		public static void SetValue(HashEntity instance, string key, object value)
		{
			instance[key] = value;
		}

		/// <summary>
		/// Called by the generated property getters.
		/// </summary>
		protected object GetPropertyValue(string propertyName, Type propertyType)
		{
			// Without an accessor, the property name is used directly as the key. For example,
			// IOrder.Amount reads the entry "Amount".
			return accesser != null ? accesser.GetValue(this, propertyName, propertyType) : GetValue(this, propertyName, propertyType);
		}

		/// <summary>
		/// Called by the generated property setters.
		/// </summary>
		protected void SetPropertyValue(string propertyName, object value)
		{
			if (accesser != null)
				accesser.SetValue(this, propertyName, value);
			else
				SetValue(this, propertyName, value);
		}

		#region 生成实现类

		private static Type GetProxyType(Type entityType)
		{
			lock (proxyTypes)
			{
				Type proxy;
				if (!proxyTypes.TryGetValue(entityType, out proxy))
				{
					// The type is built and added inside the lock, so each interface gets exactly
					// one proxy type. A failed build caches nothing.
					proxy = BuildProxyType(entityType);
					proxyTypes.Add(entityType, proxy);
				}
				return proxy;
			}
		}

		private static Type BuildProxyType(Type entityType)
		{
			if (!entityType.IsInterface || !typeof(IEntity).IsAssignableFrom(entityType))
				throw new InvalidOperationException(string.Format("{0} 不是继承 IEntity 的接口", entityType.FullName));
			// The proxy lives in a separate dynamic assembly, so it can only implement an
			// interface visible from outside its own assembly.
			if (!entityType.IsPublic && !entityType.IsNestedPublic)
				throw new InvalidOperationException(string.Format("实体接口 {0} 必须是公共的", entityType.FullName));

			if (moduleBuilder == null)
			{
				AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Galbenia.Web.ORM.HashEntities"), AssemblyBuilderAccess.Run);
				moduleBuilder = assembly.DefineDynamicModule("Galbenia.Web.ORM.HashEntities");
			}

			// "+" in nested type names is replaced, and the cache count is appended to keep names
			// unique within the module. For example, Outer+IOrder as the first proxy becomes
			// "HashEntities.Outer_IOrder_0".
			TypeBuilder tb = moduleBuilder.DefineType("HashEntities." + entityType.FullName.Replace('+', '_') + "_" + proxyTypes.Count,
				TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.Class | TypeAttributes.Serializable, typeof(HashEntity), new[] { entityType });

			MethodInfo getValue = typeof(HashEntity).GetMethod("GetPropertyValue", BindingFlags.Instance | BindingFlags.NonPublic);
			MethodInfo setValue = typeof(HashEntity).GetMethod("SetPropertyValue", BindingFlags.Instance | BindingFlags.NonPublic);
			MethodInfo getTypeFromHandle = typeof(Type).GetMethod("GetTypeFromHandle");

			List<Type> interfaces = new List<Type> { entityType };
			// GetMethods and GetProperties on an interface return only that interface's own
			// members, so the base interfaces are walked explicitly.
			interfaces.AddRange(entityType.GetInterfaces());
			foreach (Type itf in interfaces)
			{
				foreach (MethodInfo method in itf.GetMethods())
				{
					// Property accessors are special-name methods. Any other method would be left
					// with no implementation, so it is rejected before building.
					if (!method.IsSpecialName)
						throw new InvalidOperationException(string.Format("实体接口 {0} 只能声明属性，不能声明方法 {1}", itf.FullName, method.Name));
				}
				foreach (PropertyInfo pi in itf.GetProperties())
				{
					string name = pi.Name;
					// Members are named with the interface's full name, as explicit
					// implementations are, so same-named properties from two interfaces do not
					// collide.
					PropertyBuilder pb = tb.DefineProperty(itf.FullName + "." + name, PropertyAttributes.None, pi.PropertyType, null);
					// Private, virtual, final and NewSlot together make an explicit interface
					// implementation. DefineMethodOverride then binds each method to its interface
					// accessor.
					MethodAttributes attrs = MethodAttributes.Private | MethodAttributes.HideBySig | MethodAttributes.NewSlot | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.SpecialName;
					MethodInfo getter = pi.GetGetMethod();
					if (getter != null)
					{
						MethodBuilder mb = tb.DefineMethod(itf.FullName + ".get_" + name, attrs, pi.PropertyType, Type.EmptyTypes);
						ILGenerator il = mb.GetILGenerator();
						il.Emit(OpCodes.Ldarg_0);
						il.Emit(OpCodes.Ldstr, name);
						il.Emit(OpCodes.Ldtoken, pi.PropertyType);
						// Ldtoken plus Type.GetTypeFromHandle pushes the property's Type as the
						// second argument to GetPropertyValue.
						il.Emit(OpCodes.Call, getTypeFromHandle);
						il.Emit(OpCodes.Call, getValue);
						// For value types, unbox.any turns the returned object into the value.
						// This requires a boxed value, not null, for value-type properties.
						// Reference types are cast with castclass.
						il.Emit(pi.PropertyType.IsValueType ? OpCodes.Unbox_Any : OpCodes.Castclass, pi.PropertyType);
						il.Emit(OpCodes.Ret);
						tb.DefineMethodOverride(mb, getter);
						pb.SetGetMethod(mb);
					}
					MethodInfo setter = pi.GetSetMethod();
					if (setter != null)
					{
						MethodBuilder mb = tb.DefineMethod(itf.FullName + ".set_" + name, attrs, typeof(void), new[] { pi.PropertyType });
						ILGenerator il = mb.GetILGenerator();
						il.Emit(OpCodes.Ldarg_0);
						il.Emit(OpCodes.Ldstr, name);
						il.Emit(OpCodes.Ldarg_1);
						// Value-type arguments are boxed to fit SetPropertyValue's object
						// parameter.
						if (pi.PropertyType.IsValueType)
							il.Emit(OpCodes.Box, pi.PropertyType);
						il.Emit(OpCodes.Call, setValue);
						il.Emit(OpCodes.Ret);
						tb.DefineMethodOverride(mb, setter);
						pb.SetSetMethod(mb);
					}
				}
			}
			return tb.CreateType();
		}

		#endregion
	}
}
