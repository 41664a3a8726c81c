// Stands in for UnityScript.Lang.dll, the part of the script runtime that Unity ships with UnityScript
// (its Boo.Lang.dll comes from the Boo.Lang package): the helpers that UnityScript-converted code calls.
using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;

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
