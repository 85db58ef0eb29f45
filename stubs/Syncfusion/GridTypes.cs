// Stand-in for Syncfusion's Windows Forms grid, which no registry here serves: the enums, event
// arguments, styles, ranges and stored collections that src/ uses, written from those callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.ComponentModel {
	/// <summary>How a grid update repaints; the stand-in repaints everything at the end.</summary>
	[Flags]
	public enum BeginUpdateOptions { None = 0, Invalidate = 1, InvalidateAndScroll = 3, SynchronizeScrollBars = 4 }
}

namespace Syncfusion.Windows.Forms {
	/// <summary>Why a drop-down list closed.</summary>
	public enum PopupCloseType { Done, Canceled, Deactivated }

	/// <summary>Arguments of a closed drop-down list.</summary>
	public class PopupClosedEventArgs : EventArgs {
		public PopupClosedEventArgs(PopupCloseType type) { PopupCloseType = type; }
		public PopupCloseType PopupCloseType { get; private set; }
	}

	public delegate void PopupClosedEventHandler(object sender, PopupClosedEventArgs e);

	/// <summary>Passed to a renderer's hit test; the stand-in passes none.</summary>
	public interface IMouseController { }

	/// <summary>Scrolls the grid's horizontal scroll bar.</summary>
	public class ScrollBarWrapper {
		private readonly ScrollBar bar;

		internal ScrollBarWrapper(ScrollBar bar) { this.bar = bar; }

		/// <summary>Scrolls by a page: LargeIncrement or LargeDecrement.</summary>
		public void SendScrollMessage(ScrollEventType type) {
			int step = type == ScrollEventType.LargeIncrement ? bar.LargeChange
				: type == ScrollEventType.LargeDecrement ? -bar.LargeChange : 0;
			bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Value + step, bar.Maximum - bar.LargeChange + 1));
		}
	}
}

namespace Syncfusion.Windows.Forms.Grid {
	public enum GridHorizontalAlignment { Left, Center, Right }
	[Flags]
	public enum GridSelectionFlags { None = 0, Row = 1, AlphaBlend = 2 }
	public enum GridControllerOptions { None, ClickCells }
	public enum GridDirectionType { None, Down, Right }
	public enum GridScrollbarMode { Disabled, Enabled, Automatic }
	public enum GridShowCurrentCellBorder { AlwaysVisible, HideAlways }
	public enum GridRangeOptions { None, MergeAllSpannedCells }
	[Flags]
	public enum GridSetCurrentCellOptions { None = 0, ScrollInView = 1 }

	/// <summary>A rectangle of grid cells, both ends included.</summary>
	public class GridRangeInfo {
		public int Top { get; internal set; }
		public int Left { get; private set; }
		public int Bottom { get; internal set; }
		public int Right { get; private set; }

		public static GridRangeInfo Cells(int top, int left, int bottom, int right) {
			return new GridRangeInfo { Top = top, Left = left, Bottom = bottom, Right = right };
		}
		public static GridRangeInfo Cell(int row, int col) { return Cells(row, col, row, col); }
		public static GridRangeInfo Row(int row) { return Cells(row, 0, row, int.MaxValue); }
		public static GridRangeInfo Col(int col) { return Cells(0, col, int.MaxValue, col); }

		internal bool Contains(int row, int col) {
			return row >= Top && row <= Bottom && col >= Left && col <= Right;
		}
	}

	/// <summary>
	/// The style of a cell or column. Only what was set is kept, so a column's style and a cell's
	/// style can be laid over each other.
	/// </summary>
	public class GridStyleInfo {
		private string cellType;
		private object cellValue;
		private IList dataSource;
		private bool? exclusiveChoiceList, enabled;
		private Control control;
		private Color? textColor, backColor;
		private GridHorizontalAlignment? horizontalAlignment;

		public string CellType { get { return cellType ?? "Static"; } set { cellType = value; } }
		public object CellValue { get { return cellValue; } set { cellValue = value; } }
		public string Text {
			get { return cellValue == null ? String.Empty : cellValue.ToString(); }
			set { cellValue = value; }
		}
		public IList DataSource { get { return dataSource; } set { dataSource = value; } }
		public bool ExclusiveChoiceList { get { return exclusiveChoiceList ?? false; } set { exclusiveChoiceList = value; } }
		public bool Enabled { get { return enabled ?? true; } set { enabled = value; } }
		public Control Control { get { return control; } set { control = value; } }
		public Color TextColor { get { return textColor ?? SystemColors.WindowText; } set { textColor = value; } }
		public Color BackColor { get { return backColor ?? SystemColors.Window; } set { backColor = value; } }
		public GridHorizontalAlignment HorizontalAlignment {
			get { return horizontalAlignment ?? GridHorizontalAlignment.Left; }
			set { horizontalAlignment = value; }
		}
		public object Tag { get; set; }

		/// <summary>Takes over what the other style has set.</summary>
		internal void MergeFrom(GridStyleInfo other) {
			if (other == null)
				return;
			cellType = other.cellType ?? cellType;
			cellValue = other.cellValue ?? cellValue;
			dataSource = other.dataSource ?? dataSource;
			exclusiveChoiceList = other.exclusiveChoiceList ?? exclusiveChoiceList;
			enabled = other.enabled ?? enabled;
			control = other.control ?? control;
			textColor = other.textColor ?? textColor;
			backColor = other.backColor ?? backColor;
			horizontalAlignment = other.horizontalAlignment ?? horizontalAlignment;
		}
	}

	/// <summary>Arguments that name a cell and its style.</summary>
	public class GridCellEventArgs : EventArgs {
		internal GridCellEventArgs(int row, int col, GridStyleInfo style) {
			RowIndex = row;
			ColIndex = col;
			Style = style;
		}
		public int RowIndex { get; private set; }
		public int ColIndex { get; private set; }
		public GridStyleInfo Style { get; private set; }
		public bool Handled { get; set; }
	}

	public class GridQueryCellInfoEventArgs : GridCellEventArgs {
		internal GridQueryCellInfoEventArgs(int row, int col, GridStyleInfo style) : base(row, col, style) { }
	}
	public class GridPrepareViewStyleInfoEventArgs : GridCellEventArgs {
		internal GridPrepareViewStyleInfoEventArgs(int row, int col, GridStyleInfo style) : base(row, col, style) { }
	}
	public class GridDrawCellEventArgs : GridCellEventArgs {
		internal GridDrawCellEventArgs(int row, int col, GridStyleInfo style) : base(row, col, style) { }
	}
	public class GridCurrentCellDeactivatedEventArgs : GridCellEventArgs {
		internal GridCurrentCellDeactivatedEventArgs(int row, int col) : base(row, col, null) { }
	}

	/// <summary>The cell the current cell is about to move to.</summary>
	public class GridCurrentCellMovingEventArgs : CancelEventArgs {
		internal GridCurrentCellMovingEventArgs(int row, int col) {
			RowIndex = row;
			ColIndex = col;
		}
		public int RowIndex { get; private set; }
		public int ColIndex { get; private set; }
	}

	public class GridCurrentCellMovedEventArgs : EventArgs { }
	public class GridCurrentCellShowingDropDownEventArgs : CancelEventArgs { }

	public delegate void GridQueryCellInfoEventHandler(object sender, GridQueryCellInfoEventArgs e);
	public delegate void GridPrepareViewStyleInfoEventHandler(object sender, GridPrepareViewStyleInfoEventArgs e);
	public delegate void GridDrawCellEventHandler(object sender, GridDrawCellEventArgs e);
	public delegate void GridCurrentCellDeactivatedEventHandler(object sender, GridCurrentCellDeactivatedEventArgs e);
	public delegate void GridCurrentCellMovingEventHandler(object sender, GridCurrentCellMovingEventArgs e);
	public delegate void GridCurrentCellMovedEventHandler(object sender, GridCurrentCellMovedEventArgs e);
	public delegate void GridCurrentCellShowingDropDownEventHandler(object sender, GridCurrentCellShowingDropDownEventArgs e);

	/// <summary>What a cell model's constructor receives.</summary>
	public class GridModel {
		internal GridModel() { }
	}

	/// <summary>The header row and column, and the hidden rows or columns.</summary>
	public class GridRowsCols {
		internal GridRowsCols(GridControlBase grid) { Hidden = new GridHiddenCollection(grid); }
		/// <summary>Stored only: the grid always has one header row and one header column.</summary>
		public int HeaderCount { get; set; }
		public GridHiddenCollection Hidden { get; private set; }
	}

	/// <summary>Which rows or columns take no room.</summary>
	public class GridHiddenCollection {
		private readonly GridControlBase grid;
		internal readonly HashSet<int> Indexes = new HashSet<int>();

		internal GridHiddenCollection(GridControlBase grid) { this.grid = grid; }

		public bool this[int index] {
			get { return Indexes.Contains(index); }
			set {
				if (value)
					Indexes.Add(index);
				else
					Indexes.Remove(index);
				grid.Changed();
			}
		}

		public void SetRange(int from, int to, bool hide) {
			for (int i = from; i <= to; i++)
				this[i] = hide;
		}

		public void ResetRange(int from, int to) { SetRange(from, to, false); }
	}

	/// <summary>Cells of one row merged into one.</summary>
	public class GridCoveredRanges {
		internal readonly List<GridRangeInfo> Ranges = new List<GridRangeInfo>();

		public void Add(GridRangeInfo range) { Ranges.Add(range); }
		public void Clear() { Ranges.Clear(); }

		/// <summary>Moves every range at or below a row down by count rows.</summary>
		public void InsertRows(int row, int count) {
			foreach (GridRangeInfo r in Ranges) {
				if (r.Top >= row) {
					r.Top += count;
					r.Bottom += count;
				}
			}
		}

		internal GridRangeInfo Find(int row, int col) {
			return Ranges.Find(r => r.Contains(row, col));
		}
	}

	/// <summary>The style laid under every data cell of a column.</summary>
	public class GridColStyles {
		internal readonly Dictionary<int, GridStyleInfo> Styles = new Dictionary<int, GridStyleInfo>();

		public GridStyleInfo this[int col] {
			get {
				GridStyleInfo style;
				if (!Styles.TryGetValue(col, out style))
					Styles[col] = style = new GridStyleInfo();
				return style;
			}
		}
	}

	/// <summary>Column widths in pixels.</summary>
	public class GridColWidths {
		private readonly GridControlBase grid;
		internal readonly Dictionary<int, int> Widths = new Dictionary<int, int>();

		internal GridColWidths(GridControlBase grid) { this.grid = grid; }

		public int this[int col] {
			get {
				int width;
				return Widths.TryGetValue(col, out width) ? width : 65;
			}
			set {
				Widths[col] = value;
				grid.Changed();
			}
		}
	}

	/// <summary>Whether the header row and the header column are drawn.</summary>
	public class GridProperties {
		private readonly GridControlBase grid;
		private bool colHeaders = true, rowHeaders = true;

		internal GridProperties(GridControlBase grid) { this.grid = grid; }

		public bool ColHeaders { get { return colHeaders; } set { colHeaders = value; grid.Changed(); } }
		public bool RowHeaders { get { return rowHeaders; } set { rowHeaders = value; grid.Changed(); } }
	}

	/// <summary>Where the cells lie.</summary>
	public class GridViewLayout {
		private readonly GridControlBase grid;

		internal GridViewLayout(GridControlBase grid) { this.grid = grid; }

		/// <summary>The client area less the scroll bars.</summary>
		public Rectangle VscrollAreaBounds { get { return grid.ViewArea(); } }
	}
}
