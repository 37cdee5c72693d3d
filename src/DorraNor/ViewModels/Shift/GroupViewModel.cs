using System.Collections.Generic;
using MvvmHelpers;

namespace DorraNor.ViewModels.Shift
{
	/// <summary>
	/// A titled group of rows for a grouped list; Key is the group's heading.
	/// </summary>
	public class GroupViewModel<TKey, TItem> : Grouping<TKey, TItem>
	{
		public GroupViewModel(TKey key, IEnumerable<TItem> items) : base(key, items)
		{
		}
	}
}
