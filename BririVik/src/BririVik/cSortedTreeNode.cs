/*
 * A keyed tree: each node holds a key, a tag of any type and a synchronized SortedList of child
 * nodes stored under their keys, so children come back in key order.
 */
using System;
using System.Collections;

namespace BririVik
{
	// キーで囲われるツリー
	// 汎用的につかえるクラスで、ファイルのフォルダも表現可能な感じ。
	public partial class cSortedTreeNode
	{
		protected string _key;
		protected object _tag;
		protected SortedList _items;

		public cSortedTreeNode (string Key, object _tag)
		{
			_items = SortedList.Synchronized (new SortedList ());
			key = Key;
			tag = _tag;
		}

		public cSortedTreeNode ()
		{
			_items = SortedList.Synchronized (new SortedList ());
		}

		public cSortedTreeNode (string Key)
		{
			_items = SortedList.Synchronized (new SortedList ());
			key = Key;
		}

		/// <summary>
		/// Makes a deep copy: children are copied recursively, but the tag object is shared with
		/// the original.
		/// </summary>
		public cSortedTreeNode Copy ()
		{
			cSortedTreeNode Val = new cSortedTreeNode ();
			Val.key = key;
			Val.tag = tag;
			Val.items (SortedList.Synchronized (new SortedList ()));
			int i = 0;
			// The guard keeps the do-while from reading index 0 of an empty list.
			if (0 < items ().Count)
			{
				do
				{
					cSortedTreeNode c = ((cSortedTreeNode)items ().GetByIndex (i));
					Val.items ().Add (c.key, c.Copy ());
					i++;
				} while (i < items ().Count);
			}
			return Val;
		}

		public string key
		{
			get
			{
				return _key;
			}
			set
			{
				// string.Copy throws on a null key.
				_key = string.Copy (value);
			}
		}
		public cSortedTreeNode[] nodes
		{
			get
			{
				cSortedTreeNode[] Val = new cSortedTreeNode[_items.Count];
				_items.GetValueList ().CopyTo (Val, 0);
				return Val;
			}
			set
			{
				_items.Clear ();
				int i = 0;
				if (0 < value.Length)
				{
					do
					{
						// Old children are already cleared, so a duplicate key in the array makes
						// Add throw and leaves only the earlier ones.
						_items.Add (value[i].key, value[i]);
						i++;
					} while (i < value.Length);
				}
			}
		}

		public object tag
		{
			get
			{
				return _tag;
			}
			set
			{
				_tag = value;
			}
		}

		/// <summary>
		/// Uses the list as given, without wrapping it in Synchronized.
		/// </summary>
		public void items (SortedList value)
		{
			_items = value;
		}

		public SortedList items ()
		{
			return _items;
		}
		
		public void __dtor ()
		{
			System.GC.SuppressFinalize(this);
			typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null); // call finalizer
		}

	}
}
