// Stands in for the script runtime that Unity ships with UnityScript (Boo.Lang.dll, UnityScript.Lang.dll):
// the helpers that UnityScript-converted code calls, with the Boo/UnityScript semantics.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		static bool IsNumeric(object o) { var c = Type.GetTypeCode(o.GetType()); return c >= TypeCode.SByte && c <= TypeCode.Decimal && !o.GetType().IsEnum; }
		static bool IsFloating(object o) { return o is float || o is double; }

		public static bool EqualityOperator(object a, object b)
		{
			if (a == b) return true;
			if (a == null || b == null) return (a ?? b).Equals(null);
			if (IsNumeric(a) && IsNumeric(b))
				return IsFloating(a) || IsFloating(b) ? Convert.ToDouble(a) == Convert.ToDouble(b) : Convert.ToDecimal(a) == Convert.ToDecimal(b);
			if (a is Array x && b is Array y) return op_Equality(x, y);
			return a.Equals(b) || b.Equals(a);
		}

		public static bool op_Equality(Array a, Array b)
		{
			if (a == b) return true;
			if (a == null || b == null || a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++) if (!EqualityOperator(a.GetValue(i), b.GetValue(i))) return false;
			return true;
		}

		public static bool ToBool(object o)
		{
			switch (o)
			{
				case null: return false;
				case bool b: return b;
				case string s: return s.Length > 0;
				case UnityEngine.Object u: return u;
			}
			return IsNumeric(o) ? Convert.ToDouble(o) != 0 : true;
		}

		public static object Coerce(object value, Type to)
		{
			if (value == null || to.IsInstanceOfType(value)) return value;
			if (IsNumeric(value))
			{
				if (to.IsEnum) return Enum.ToObject(to, value);
				var c = Type.GetTypeCode(to);
				if (c >= TypeCode.SByte && c <= TypeCode.Decimal) return Convert.ChangeType(value, to, CultureInfo.InvariantCulture);
			}
			var from = value.GetType();
			foreach (var name in new[] { "op_Implicit", "op_Explicit" })
				foreach (var t in new[] { from, to })
					foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
						if (m.Name == name && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from))
							return m.Invoke(null, new[] { value });
			return value;
		}

		public static Array AddArrays(Type elementType, Array a, Array b)
		{
			var r = Array.CreateInstance(elementType, a.Length + b.Length);
			Array.Copy(a, 0, r, 0, a.Length);
			Array.Copy(b, 0, r, a.Length, b.Length);
			return r;
		}

		public static string op_Addition(string a, string b) { return a + b; }
		public static string op_Addition(string a, object b) { return a + Convert.ToString(b, CultureInfo.InvariantCulture); }
	}
}

namespace UnityScript.Lang
{
	public class Array : CollectionBase
	{
		public Array() {}
		public Array(IEnumerable items) { foreach (var o in items) InnerList.Add(o); }
		public Array(params object[] items) { InnerList.AddRange(items); }

		public int length { get { return Count; } }
		public object this[int i]
		{
			get { return InnerList[i]; }
			set { while (Count <= i) InnerList.Add(null); InnerList[i] = value; }
		}
		public void Add(object o) { InnerList.Add(o); }
		public void Remove(object o) { InnerList.Remove(o); }
		public Array Concat(ICollection items, params object[] more)
		{
			var r = new Array((IEnumerable)InnerList);
			r.InnerList.AddRange(items);
			foreach (var o in more) if (o is ICollection c) r.InnerList.AddRange(c); else r.InnerList.Add(o);
			return r;
		}
		public string Join(string separator) { return string.Join(separator, (object[])InnerList.ToArray()); }
		public System.Array ToBuiltin(Type type)
		{
			var r = System.Array.CreateInstance(type, Count);
			InnerList.CopyTo(r);
			return r;
		}
	}

	public static class UnityBuiltins
	{
		static readonly Regex Float = new Regex(@"^\s*[+-]?(Infinity|(\d+\.?\d*|\.\d+)([eE][+-]?\d+)?)"), Int = new Regex(@"^\s*[+-]?\d+");

		public static float parseFloat(string s)
		{
			var m = Float.Match(s ?? "");
			return m.Success ? float.Parse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture) : float.NaN;
		}
		public static float parseFloat(double v) { return (float)v; }
		public static int parseInt(string s)
		{
			var m = Int.Match(s ?? "");
			return m.Success && int.TryParse(m.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var r) ? r : 0;
		}
		public static int parseInt(double v) { return (int)v; }
	}

	public static class UnityRuntimeServices
	{
		public static IEnumerator EmptyEnumerator { get { return new object[0].GetEnumerator(); } }
	}
}
