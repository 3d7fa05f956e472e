using System;
using System.Collections.Generic;

namespace ValtaNex.Helpers
{
	public class ItemGroup<T> where T : IGroupItem
	{
		public void sortItems()
		{
			// Culture-sensitive comparison of Title; null titles sort first.
			Items.Sort((x, y) => String.Compare(x.Title, y.Title));
		}

		public string Title;

		public int ID;

		public List<T> Items = new List<T>();
	}
}
