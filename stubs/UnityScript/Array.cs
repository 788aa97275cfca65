// Stand-in for the UnityScript runtime's dynamic Array (UnityScript.Lang): a list of objects with `length`.
using System.Collections;

namespace UnityScript.Lang
{
	public class Array
	{
		readonly ArrayList items = new ArrayList();

		public Array(IEnumerable values) { foreach (object v in values) items.Add(v); }
		public object this[int index] { get { return items[index]; } set { items[index] = value; } }
		public int length { get { return items.Count; } }
	}
}
