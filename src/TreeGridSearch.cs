using System;
using System.Collections;
using System.Globalization;

namespace BelneVel.KrcTreeGridLib {
	/// <summary>
	/// Helper class for searching a <see cref="TreeGridControl"/>.
	/// </summary>
	public class TreeGridSearch {
		#region Enumeration SearchDir
		/// <summary>
		/// Defines the direction of a search.
		/// </summary>
		public enum SearchDir {
			/// <summary>Above current position.</summary>
			Up,
			/// <summary>Below current position.</summary>
			Down
		} // end of enumeration SearchDir
		#endregion

		#region Enumeration SearchMode
		/// <summary>
		/// Options for search string matching (case in/sensitive).
		/// </summary>
		public enum SearchMode {
			/// <summary>Contained somewhere in the cell's value string.</summary>
			Contains,
			/// <summary>Cell's string value starts with search string.</summary>
			StartsWith,
			/// <summary>Cell's string value ends with search string.</summary>
			EndsWith,
			/// <summary>Cell's value is the same as the search string.</summary>
			Equals,
		} // end of enumeration SearchMode
		#endregion

		#region Class Result
		/// <summary>
		/// The result of a successful search.
		/// </summary>
		public class Result {
			private int row;
			private int col;

			/// <summary>
			/// Creates a new search result.
			/// </summary>
			/// <param name="row">Row found.</param>
			/// <param name="col">Column found.</param>
			internal Result(int row, int col) {
				this.row = row;
				this.col = col;
			} // end of Result()

			/// <summary>
			/// Gets the found row.
			/// </summary>
			public int Row {
				get { return row; }
			} // end of Row()

			/// <summary>
			/// Gets the found column.
			/// </summary>
			public int Column {
				get { return col; }
			} // end of Column()
		} // end of class Result
		#endregion

		#region Construction
		/// <summary>
		/// Creates a new search helper for the given tree grid.
		/// </summary>
		/// <param name="ctrl">Tree grid to search.</param>
		public TreeGridSearch(TreeGridControl ctrl) {
			gridCtrl = ctrl;
		} // end of TreeGridSearch()
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the search directions.
		/// </summary>
		public SearchDir Direction {
			get { return direction; }
			set { direction = value; }
		} // end of Direction()

		/// <summary>
		/// Gets or sets the search mode.
		/// </summary>
		public SearchMode Mode {
			get { return mode; }
			set { mode = value; }
		} // end of Mode()

		/// <summary>
		/// Gets or sets if search is case insensitive. The default is
		/// <c>true</c>.
		/// </summary>
		public bool IgnoreCase {
			get { return ignoreCase; }
			set { ignoreCase = value; }
		} // end of IgnoreCase()

		/// <summary>
		/// Gets or sets if search trim leading and trailing white space.
		/// The default is <c>true</c>.
		/// </summary>
		public bool Trim {
			get { return trim; }
			set { trim = value; }
		} // end of Trim()

		/// <summary>
		/// Gets or sets if found cells are automatically selected. The
		/// default is <c>true</c>.
		/// </summary>
		public bool SelectFound {
			get { return selectFound; }
			set { selectFound = value; }
		} // end of SelectFound()

		/// <summary>
		/// Allows to specify columns which should not be searched, specify <c>int</c>
		/// objects giving the index of each column (starting with 0).
		/// </summary>
		public IList ExcludedColumns {
			get { return excludedColumns; }
		} // end of ExcludedColumns
		#endregion

		#region Searching
		/// <summary>
		/// Searches for a string. No result is returned when nothing can be
		/// found.
		/// </summary>
		/// <param name="start">Row to start searching with.</param>
		/// <param name="sub">String to search.</param>
		/// <returns>Result object or <c>null</c>.</returns>
		public Result Search(int start, String sub) {
			// Also covers the empty grid; without this, DoSearch would read rows that do not
			// exist.
			if (gridCtrl.NumRows <= gridCtrl.FirstVisibleRow)
				return null;   // nothing to search
			Result result = DoSearch(start, sub);
			// A failed search leaves the current selection untouched.
			if (result != null && selectFound)
				gridCtrl.SelectRow(result.Row, true);
			return result;
		} // end of Search()

		/// <summary>
		/// Searches for a string, starting after the selected row. No selection
		/// happens when the string can't be found, and <c>null</c> is returned.
		/// </summary>
		/// <param name="sub">String to search.</param>
		/// <returns>Result object or <c>null</c>.</returns>
		public Result Search(String sub) {
			if (gridCtrl.NumRows <= gridCtrl.FirstVisibleRow)
				return null;   // nothing to search
			// Starts one row past the selection so repeating a search moves on to the next match.
			int row = gridCtrl.SelectedRow, start = row < 0 ?
				gridCtrl.FirstVisibleRow : NextRow(row);
			return Search(start, sub);
		} // end of Search()

		/// <summary>
		/// Searches the whole tree grid for the given string.
		/// </summary>
		/// <param name="start">Row to start with.</param>
		/// <param name="sub">String to search.</param>
		/// <returns>The first row which contains the searched string.</returns>
		protected virtual Result DoSearch(int start, String sub) {
			// The search string is trimmed and lowered exactly like the cell values, so both sides
			// compare the same way.
			sub = PrepareString(sub);
			// A string that is empty after trimming never matches, instead of matching every cell.
			if (sub.Length <= 0)
				return null;   // nothing to search
			int row = start;
			// The scan wraps around and stops on returning to start, so every row is checked once
			// and the start row first.
			do {
				int col = FindInRow(row, sub);
				if (col >= 0)
					return new Result(row, col);
				row = NextRow(row);
			} while (row != start);
			return null;
		} // end of DoSearch()

		/// <summary>
		/// Searches a given row of the tree grid for the given string.
		/// </summary>
		/// <param name="row">Row to search.</param>
		/// <param name="sub">String to search.</param>
		/// <returns>The first column in the given row which contains the searched string.</returns>
		protected virtual int FindInRow(int row, String sub) {
			for (int col = 0; col < gridCtrl.NumColumns; ++col) {
				if (UseColumn(col)) {
					String val = GetValueString(row, col);
					// Cells with no searchable text (images, empty lists) are skipped.
					if (val != null) {
						val = PrepareString(val);
						if (Match(val, sub))
							return col;
					} // end if
				} // end if
			} // end for
			return -1;
		} // end of FindInRow()

		/// <summary>
		/// Checks if the given column should be excluded from the search.
		/// </summary>
		/// <param name="col">The column number.</param>
		/// <returns><c>true</c> iff the column should be searched.</returns>
		protected virtual bool UseColumn(int col) {
			// Contains uses Equals on boxed values, so the list must hold int values; other
			// numeric types never match.
			return !excludedColumns.Contains(col);
		} // end of UseColumn()

		/// <summary>
		/// Tests if <c>val</c> contains <c>sub</c> according to the searching preferences.
		/// </summary>
		/// <param name="val">String to test.</param>
		/// <param name="sub">String to contain.</param>
		/// <returns><c>true</c> iff contained.</returns>
		protected virtual bool Match(String val, String sub) {
			switch (mode) {
			case SearchMode.Contains:
				// Both sides are already prepared, so culture-sensitive comparison here sees the
				// same trimmed, lowered text.
				return val.IndexOf(sub) >= 0;
			case SearchMode.StartsWith:
				return val.StartsWith(sub);
			case SearchMode.EndsWith:
				return val.EndsWith(sub);
			case SearchMode.Equals:
				return val.Equals(sub);
			default:
				return false;
			} // end switch
		} // end of Match()

		/// <summary>
		/// Prepares a string for searching. Trims leading and trailing
		/// white spaces and maps the whole string to lower case.
		/// </summary>
		/// <param name="s">String to prepare.</param>
		/// <returns>The prepared string.</returns>
		protected virtual String PrepareString(String s) {
			if (trim)
				s = s.Trim();
			if (ignoreCase)
				s = s.ToLower(CultureInfo.InvariantCulture);
			return s;
		} // end of PrepareString()

		/// <summary>
		/// Gets the value of a cell as a string. Only text and list
		/// cells are searched.
		/// </summary>
		/// <param name="row">Row number.</param>
		/// <param name="col">Column number.</param>
		/// <returns>The text of the cell.</returns>
		protected virtual String GetValueString(int row, int col) {
			Object val = gridCtrl.GetCellValue(row, col);
			if (val != null) {
				// Only the cell type bits are compared; other flags are masked off.
				CellFlags flags = gridCtrl.GetCellFlags(row, col) & CellFlags.TypeCovered;
				switch (flags) {
				case CellFlags.TypeText:
					return val.ToString();
				case CellFlags.TypeList:
					if (val is ListCellData) {
						Object selected = ((ListCellData)val).SelectedItem;
						// A list cell with no valid selection is treated as having no text.
						return selected == null ? null : selected.ToString();
					} // end if
					break;
				} // end switch
			} // end if
			return null;
		} // end of GetValueString()

		/// <summary>
		/// Computes the next row according to the searching preferences.
		/// </summary>
		/// <param name="row">Current row.</param>
		/// <returns>The next row.</returns>
		private int NextRow(int row) {
			int tmp = row + (direction == SearchDir.Down ? 1 : -1);
			// Wraps to the other end, skipping rows above FirstVisibleRow, e.g. with 10 rows and
			// first visible row 1, going up from 1 gives 9.
			if (tmp >= gridCtrl.NumRows)
				tmp = gridCtrl.FirstVisibleRow;
			else if (tmp < gridCtrl.FirstVisibleRow)
				tmp = gridCtrl.NumRows - 1;
			return tmp;
		} // end of NextRow()
		#endregion

		#region Instance variables
		private TreeGridControl gridCtrl;
		private SearchDir direction;
		private SearchMode mode;
		private bool ignoreCase = true;
		private bool trim = true;
		private bool selectFound = true;
		/// <summary>
		/// Callers add excluded columns through the ExcludedColumns getter.
		/// </summary>
		private IList excludedColumns = new ArrayList();
		#endregion
	} // end of class TreeGridSearch
} // end of namespace
