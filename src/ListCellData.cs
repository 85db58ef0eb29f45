using System;
using System.Collections;

namespace BelneVel.KrcTreeGridLib {
	/// <summary>
	/// Content for a tree grid list style cell.
	/// </summary>
	public class ListCellData {
		/// <summary>
		/// Creates a new list cell data with the given class members.
		/// </summary>
		/// <param name="items">Items to choose from.</param>
		/// <param name="idxSel">Index of selected item.</param>
		public ListCellData(IList items, int idxSel) {
			// The list is stored by reference, so later changes to it are visible through this
			// object.
			this.items = items;
			this.idxSel = idxSel;
		} // end of ListCellData()

		/// <summary>
		/// Gets or sets the items to choose from.
		/// </summary>
		public IList Items {
			get { return items; }
			set { items = value; }
		} // end of Items()

		/// <summary>
		/// Gets or sets the index of the selected item.
		/// </summary>
		public int SelectedIdx {
			get { return idxSel; }
			set { idxSel = value; }
		} // end of SelectedIdx()

		/// <summary>
		/// Gets or sets the selected item.
		/// </summary>
		public Object SelectedItem {
			// An index out of range or a null list gives null rather than throwing.
			get { return idxSel >= 0 && items != null && idxSel < items.Count ? items[idxSel] : null; }
			// An item not in the list, or a null list, sets the index to -1.
			set { idxSel = items == null ? -1 : items.IndexOf(value); }
		} // end of SelectedItem()

		#region Local data
		private IList items;
		private int idxSel;
		#endregion
	} // end of class ListCellData
} // end of namespace
