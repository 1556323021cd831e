/*
 * Exposes a type's public static properties and methods through dynamic member syntax, inherited
 * ones included. Reading wrapper.Name returns a static property's value, and calling
 * wrapper.Name(args) invokes the static method picked by the arguments' runtime types. A name with
 * no match returns false, which makes the runtime binder throw for that access.
 */
using System;
using System.Dynamic;
using System.Reflection;

namespace branelor
{
	public class StaticMembersDynamicWrapper : DynamicObject
	{
		public StaticMembersDynamicWrapper(Type type)
		{
			_type = type;
		}

		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			var prop = _type.GetProperty(binder.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			if (prop == null) {
				result = null;
				return false;
			}
			result = prop.GetValue(null, null);
			return true;
		}
		public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
		{
			// The arguments' types choose among overloads that share the name.
			var method = _type.GetMethod(binder.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy,
				null, Array.ConvertAll(args, arg => arg == null ? typeof(object) : arg.GetType()), null);
			if (method == null) {
				result = null;
				return false;
			}
			result = method.Invoke(null, args);
			return true;
		}

		readonly Type _type;
	}
}
