// Stand-in for the Boo language runtime's RuntimeServices (Boo.Lang.Runtime), which the converted scripts call for
// dynamic operators: + on strings and numbers, == on objects, and casts.
using System;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(object lhs, object rhs) { return Convert.ToString(lhs) + Convert.ToString(rhs); }
		public static bool EqualityOperator(object lhs, object rhs) { return lhs == null ? rhs == null : lhs.Equals(rhs); }
		public static object Coerce(object value, Type toType) { return value == null || toType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, toType); }
	}
}
