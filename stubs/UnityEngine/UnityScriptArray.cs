// Stand-in for UnityScript's runtime library: the growable Array that TestHS pushes into.
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array
	{
		List<object> items = new List<object>();
		public int length { get { return items.Count; } }
		public void Push(object value) { items.Add(value); }
	}
}
