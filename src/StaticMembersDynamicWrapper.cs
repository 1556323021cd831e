using System;
using System.Dynamic;
using System.Reflection;

namespace branelor
{
	/// <summary>
	/// Exposes a type's public static properties and methods, including inherited ones, through
	/// dynamic member syntax.
	/// </summary>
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
			// GetMethod throws when overloads share the name; the arguments are not used to choose
			// one.
			var method = _type.GetMethod(binder.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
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
