// Stand-in for Syncfusion's Windows Forms grid, which no registry here serves: the grid control
// with its stored cells, drawing, current cell, mouse, keys and scrolling, written from its callers
// in src/.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.ComponentModel;
using Syncfusion.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid {
	/// <summary>
	/// A grid of cells. Row 0 is the column header row and column 0 the row header column; rows
	/// 1..RowCount and columns 1..ColCount hold data.
	/// </summary>
	public class GridControlBase : Control {
		private int rowCount, colCount, updateCount, curRow = -1, curCol = -1;
		private bool editing;
		private GridCellRendererBase editRenderer;
		private readonly Dictionary<Tuple<int, int>, GridStyleInfo> cells = new Dictionary<Tuple<int, int>, GridStyleInfo>();
		private readonly Dictionary<string, GridCellRendererBase> renderers = new Dictionary<string, GridCellRendererBase>();
		private readonly HashSet<Control> hosted = new HashSet<Control>(), placed = new HashSet<Control>();
		private readonly VScrollBar vbar = new VScrollBar();
		private readonly System.Windows.Forms.HScrollBar hbar = new System.Windows.Forms.HScrollBar();

		public GridControlBase() {
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			Rows = new GridRowsCols(this);
			Cols = new GridRowsCols(this);
			ColWidths = new GridColWidths(this);
			Properties = new GridProperties(this);
			ViewLayout = new GridViewLayout(this);
			CurrentCell = new GridCurrentCell(this);
			HScrollBar = new ScrollBarWrapper(hbar);
			CellModels.Add("Static", new GridStaticCellModel(Model));
			CellModels.Add("OriginalTextBox", new GridEditCellModel(Model, (g, m) => new GridTextBoxCellRenderer(g, m)));
			CellModels.Add("ComboBox", new GridEditCellModel(Model, (g, m) => new GridComboBoxCellRenderer(g, m)));
			CellModels.Add("Control", new GridEditCellModel(Model, (g, m) => new GridGenericControlCellRenderer(g, m)));
			vbar.TabStop = hbar.TabStop = false;
			vbar.ValueChanged += delegate { Changed(); };
			hbar.ValueChanged += delegate { Changed(); };
			Controls.Add(vbar);
			Controls.Add(hbar);
		}

		#region Stored data
		public int RowCount {
			get { return rowCount; }
			set {
				rowCount = Math.Max(value, 0);
				DropPast(rowCount, true);
			}
		}

		public int ColCount {
			get { return colCount; }
			set {
				colCount = Math.Max(value, 0);
				DropPast(colCount, false);
			}
		}

		/// <summary>The style stored for a cell; a cell past the ends gives a new empty style.</summary>
		public GridStyleInfo this[int row, int col] {
			get {
				GridStyleInfo style;
				Tuple<int, int> key = Tuple.Create(row, col);
				if (!cells.TryGetValue(key, out style)) {
					style = new GridStyleInfo();
					if (row >= 0 && row <= rowCount && col >= 0 && col <= colCount)
						cells[key] = style;
				}
				return style;
			}
		}

		public GridColStyles ColStyles { get; } = new GridColStyles();
		public GridColWidths ColWidths { get; private set; }
		public GridRowsCols Rows { get; private set; }
		public GridRowsCols Cols { get; private set; }
		public GridCoveredRanges CoveredRanges { get; } = new GridCoveredRanges();
		public Dictionary<string, GridCellModelBase> CellModels { get; } = new Dictionary<string, GridCellModelBase>();
		public GridModel Model { get; } = new GridModel();
		public GridProperties Properties { get; private set; }
		public GridViewLayout ViewLayout { get; private set; }
		public GridCurrentCell CurrentCell { get; private set; }
		public ScrollBarWrapper HScrollBar { get; private set; }

		private void DropPast(int end, bool rows) {
			foreach (Tuple<int, int> key in cells.Keys.Where(k => (rows ? k.Item1 : k.Item2) > end).ToList())
				cells.Remove(key);
			(rows ? Rows : Cols).Hidden.Indexes.RemoveWhere(i => i > end);
			CoveredRanges.Ranges.RemoveAll(r => (rows ? r.Top : r.Right) > end);
			if (!rows) {
				foreach (int col in ColStyles.Styles.Keys.Where(c => c > end).ToList())
					ColStyles.Styles.Remove(col);
				foreach (int col in ColWidths.Widths.Keys.Where(c => c > end).ToList())
					ColWidths.Widths.Remove(col);
			}
			Changed();
		}
		#endregion

		#region Updates and repainting
		/// <summary>
		/// The options argument is ignored here and only the nesting is counted; in Syncfusion the
		/// options choose how the grid is redrawn when the update ends.
		/// </summary>
		public void BeginUpdate(BeginUpdateOptions options) { updateCount++; }

		public void EndUpdate() {
			updateCount = Math.Max(updateCount - 1, 0);
			Changed();
		}

		/// <summary>
		/// Both overloads ignore the range and options and invalidate the whole control, unless an
		/// update is open; Syncfusion redraws only the given range.
		/// </summary>
		public void RefreshRange(GridRangeInfo range) { Changed(); }

		public void RefreshRange(GridRangeInfo range, GridRangeOptions options) { Changed(); }

		public override void Refresh() {
			if (updateCount == 0)
				base.Refresh();
		}

		/// <summary>Repaints, or waits for the outer EndUpdate.</summary>
		internal void Changed() {
			if (updateCount == 0)
				Invalidate();
		}
		#endregion

		#region Events
		public event GridQueryCellInfoEventHandler QueryCellInfo;
		public event GridPrepareViewStyleInfoEventHandler PrepareViewStyleInfo;
		public event GridDrawCellEventHandler DrawCell;
		public event GridCurrentCellMovingEventHandler CurrentCellMoving;
		public event GridCurrentCellMovedEventHandler CurrentCellMoved;
		public event EventHandler CurrentCellActivated;
		public event GridCurrentCellDeactivatedEventHandler CurrentCellDeactivated;
		public event CancelEventHandler CurrentCellStartEditing;
		public event GridCurrentCellShowingDropDownEventHandler CurrentCellShowingDropDown;
		public event EventHandler CurrentCellShowedDropDown;
		public event PopupClosedEventHandler CurrentCellCloseDropDown;
		public event KeyEventHandler CurrentCellKeyDown;
		public event KeyPressEventHandler CurrentCellKeyPress;
		public event ControlEventHandler CurrentCellControlLostFocus;

		internal void RaiseCurrentCellKeyDown(KeyEventArgs e) { CurrentCellKeyDown?.Invoke(this, e); }
		internal void RaiseCurrentCellKeyPress(KeyPressEventArgs e) { CurrentCellKeyPress?.Invoke(this, e); }
		internal void RaiseCurrentCellCloseDropDown(PopupCloseType type) {
			CurrentCellCloseDropDown?.Invoke(this, new PopupClosedEventArgs(type));
		}

		/// <summary>An editor lost the focus while its edit is open.</summary>
		internal void EditorLostFocus(Control editor) {
			if (editing)
				CurrentCellControlLostFocus?.Invoke(this, new ControlEventArgs(editor));
		}
		#endregion

		#region Styles and renderers
		/// <summary>The style of a cell: column style, cell style, then QueryCellInfo.</summary>
		internal GridStyleInfo GetStyle(int row, int col) {
			GridStyleInfo style = new GridStyleInfo();
			GridStyleInfo stored;
			if (row > 0 && ColStyles.Styles.TryGetValue(col, out stored))
				style.MergeFrom(stored);
			if (cells.TryGetValue(Tuple.Create(row, col), out stored))
				style.MergeFrom(stored);
			QueryCellInfo?.Invoke(this, new GridQueryCellInfoEventArgs(row, col, style));
			return style;
		}

		/// <summary>The style a data cell is drawn with.</summary>
		internal GridStyleInfo GetViewStyle(int row, int col) {
			GridStyleInfo style = GetStyle(row, col);
			PrepareViewStyleInfo?.Invoke(this, new GridPrepareViewStyleInfoEventArgs(row, col, style));
			return style;
		}

		internal GridCellRendererBase GetRenderer(string cellType) {
			GridCellRendererBase renderer;
			if (!renderers.TryGetValue(cellType, out renderer)) {
				GridCellModelBase model;
				if (!CellModels.TryGetValue(cellType, out model))
					model = CellModels["Static"];
				renderers[cellType] = renderer = model.CreateRenderer(this);
			}
			return renderer;
		}
		#endregion

		#region Layout
		internal int RowHeight { get { return Font.Height + 5; } }

		private int HeaderHeight { get { return Properties.ColHeaders ? RowHeight : 0; } }

		private int ColWidth(int col) {
			return Cols.Hidden[col] || (col == 0 && !Properties.RowHeaders) ? 0 : ColWidths[col];
		}

		private int TotalWidth { get { return Enumerable.Range(0, colCount + 1).Sum(c => ColWidth(c)); } }

		/// <summary>The data rows that are not hidden, top to bottom.</summary>
		private List<int> ShownRows() {
			return Enumerable.Range(1, rowCount).Where(r => !Rows.Hidden[r]).ToList();
		}

		/// <summary>The client area less the scroll bars.</summary>
		internal Rectangle ViewArea() {
			int width = Math.Max(ClientSize.Width - vbar.Width, 0);
			bool hscroll = TotalWidth > width;
			return new Rectangle(0, 0, width, Math.Max(ClientSize.Height - (hscroll ? hbar.Height : 0), 0));
		}

		/// <summary>The whole rows that fit below the header.</summary>
		private int PageRows { get { return Math.Max((ViewArea().Height - HeaderHeight) / RowHeight, 1); } }

		private void UpdateScrollBars() {
			Rectangle area = ViewArea();
			hbar.Visible = area.Height < ClientSize.Height;
			hbar.SetBounds(0, area.Bottom, area.Width, hbar.Height);
			hbar.LargeChange = Math.Max(area.Width, 1);
			hbar.Maximum = Math.Max(TotalWidth - 1, 0);
			hbar.Value = Math.Min(hbar.Value, Math.Max(hbar.Maximum - hbar.LargeChange + 1, 0));
			vbar.SetBounds(area.Right, 0, vbar.Width, area.Height);
			vbar.LargeChange = PageRows;
			vbar.Maximum = Math.Max(ShownRows().Count - 1, 0);
			vbar.Value = Math.Min(vbar.Value, Math.Max(vbar.Maximum - vbar.LargeChange + 1, 0));
		}

		/// <summary>A cell's rectangle in client coordinates, covered cells merged, at a row's top.</summary>
		private Rectangle CellRect(int row, int col, int top) {
			int left = -hbar.Value;
			for (int c = 0; c < col; c++)
				left += ColWidth(c);
			int width = ColWidth(col);
			GridRangeInfo cover = row > 0 ? CoveredRanges.Find(row, col) : null;
			if (cover != null)
				for (int c = col + 1; c <= Math.Min(cover.Right, colCount); c++)
					width += ColWidth(c);
			return new Rectangle(left, top, width - 1, RowHeight - 1);
		}

		/// <summary>A cell's rectangle in client coordinates; empty when it is scrolled out.</summary>
		internal Rectangle CellBounds(int row, int col) {
			int index = ShownRows().IndexOf(row) - vbar.Value;
			if (row > 0 && index < 0)
				return Rectangle.Empty;
			return CellRect(row, col, row == 0 ? 0 : HeaderHeight + index * RowHeight);
		}

		/// <summary>The cell under a point: the first cell of a covered range.</summary>
		private bool HitCell(Point pt, out int row, out int col) {
			List<int> shown = ShownRows();
			int index = pt.Y < HeaderHeight ? -1 : vbar.Value + (pt.Y - HeaderHeight) / RowHeight;
			row = index < 0 ? 0 : index < shown.Count ? shown[index] : -1;
			col = -1;
			for (int c = 0, left = -hbar.Value; c <= colCount && row >= 0; left += ColWidth(c), c++) {
				if (pt.X >= left && pt.X < left + ColWidth(c)) {
					GridRangeInfo cover = CoveredRanges.Find(row, c);
					col = cover != null ? cover.Left : c;
				}
			}
			return row >= 0 && col >= 0 && pt.X < ViewArea().Right;
		}

		/// <summary>Scrolls so that a row is in view.</summary>
		private void ScrollInView(int row) {
			UpdateScrollBars();
			int index = ShownRows().IndexOf(row);
			if (index >= 0 && index < vbar.Value)
				vbar.Value = index;
			else if (index >= vbar.Value + PageRows)
				vbar.Value = index - PageRows + 1;
		}
		#endregion

		#region Drawing
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			UpdateScrollBars();
			Graphics g = e.Graphics;
			Rectangle area = ViewArea();
			g.SetClip(area);
			g.Clear(BackColor);
			placed.Clear();
			if (HeaderHeight > 0)
				DrawRow(g, 0, 0, area);
			List<int> shown = ShownRows();
			for (int i = vbar.Value, top = HeaderHeight; i < shown.Count && top < area.Bottom; i++, top += RowHeight)
				DrawRow(g, shown[i], top, area);
			foreach (Control control in hosted.Where(c => !placed.Contains(c)))
				control.Visible = false;
			if (editing && editRenderer is GridTextBoxCellRenderer) {
				// the text box keeps its own height: follow the cell's place and width only
				Rectangle cell = CellBounds(curRow, curCol);
				if (editRenderer.Control.Location != cell.Location || editRenderer.Control.Width != cell.Width)
					editRenderer.Control.Bounds = cell;
			}
		}

		private void DrawRow(Graphics g, int row, int top, Rectangle area) {
			for (int col = 0; col <= colCount; col++) {
				GridRangeInfo cover = row > 0 ? CoveredRanges.Find(row, col) : null;
				if (ColWidth(col) <= 0 || (cover != null && cover.Left != col))
					continue;
				Rectangle rect = CellRect(row, col, top);
				if (rect.Right >= 0 && rect.Left < area.Right) {
					if (row == 0)
						DrawHeader(g, rect, GetStyle(row, col));
					else {
						GridStyleInfo style = GetViewStyle(row, col);
						DrawCell?.Invoke(this, new GridDrawCellEventArgs(row, col, style));
						using (Brush back = new SolidBrush(style.BackColor))
							g.FillRectangle(back, rect);
						GetRenderer(style.CellType).Draw(g, rect, row, col, style);
					}
					g.DrawLine(SystemPens.ControlLight, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
					g.DrawLine(SystemPens.ControlLight, rect.Right, rect.Top, rect.Right, rect.Bottom);
				}
			}
		}

		private void DrawHeader(Graphics g, Rectangle rect, GridStyleInfo style) {
			g.FillRectangle(SystemBrushes.Control, rect);
			TextRenderer.DrawText(g, style.Text, Font, rect, SystemColors.ControlText,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		}

		/// <summary>Places a cell's control over the cell while the cell is in view.</summary>
		internal void HostControl(Control control, Rectangle rect) {
			if (control.Parent != this)
				Controls.Add(control);
			if (control.Bounds != rect)
				control.Bounds = rect;
			if (!control.Visible)
				control.Visible = true;
			hosted.Add(control);
			placed.Add(control);
		}
		#endregion

		#region Current cell
		internal int CurrentRow { get { return curRow; } }
		internal int CurrentCol { get { return curCol; } }

		internal GridCellRendererBase CurrentRenderer {
			get { return editing ? editRenderer : GetRenderer(GetViewStyle(curRow, curCol).CellType); }
		}

		internal bool MoveCurrentCell(int row, int col, GridSetCurrentCellOptions options) {
			if (row != curRow || col != curCol) {
				GridCurrentCellMovingEventArgs moving = new GridCurrentCellMovingEventArgs(row, col);
				CurrentCellMoving?.Invoke(this, moving);
				if (moving.Cancel)
					return false;
				StopEdit(false);
				if (curRow >= 0)
					CurrentCellDeactivated?.Invoke(this, new GridCurrentCellDeactivatedEventArgs(curRow, curCol));
				curRow = row;
				curCol = col;
				CurrentCellMoved?.Invoke(this, new GridCurrentCellMovedEventArgs());
				CurrentCellActivated?.Invoke(this, EventArgs.Empty);
			}
			if ((options & GridSetCurrentCellOptions.ScrollInView) != 0)
				ScrollInView(row);
			Changed();
			return true;
		}

		/// <summary>Opens the current cell's editor, unless CurrentCellStartEditing cancels.</summary>
		internal bool StartEdit(bool focus) {
			if (editing || curRow < 1)
				return editing;
			CancelEventArgs start = new CancelEventArgs();
			CurrentCellStartEditing?.Invoke(this, start);
			if (start.Cancel)
				return false;
			GridStyleInfo style = GetViewStyle(curRow, curCol);
			editRenderer = GetRenderer(style.CellType);
			editing = editRenderer.StartEdit(style, CellBounds(curRow, curCol), focus);
			Changed();
			return editing;
		}

		/// <summary>Closes the editor, keeping its value or dropping the change.</summary>
		internal bool StopEdit(bool keep) {
			if (!editing)
				return false;
			editing = false;
			editRenderer.StopEdit(keep);
			Changed();
			return true;
		}

		internal bool IsModified { get { return editRenderer != null && editRenderer.IsModified; } }

		internal void ShowDropDown() {
			GridComboBoxCellRenderer renderer = CurrentRenderer as GridComboBoxCellRenderer;
			if (renderer == null || (!editing && !StartEdit(true)))
				return;
			GridCurrentCellShowingDropDownEventArgs showing = new GridCurrentCellShowingDropDownEventArgs();
			CurrentCellShowingDropDown?.Invoke(this, showing);
			if (showing.Cancel)
				return;
			renderer.ShowList(CellBounds(curRow, curCol));
			CurrentCellShowedDropDown?.Invoke(this, EventArgs.Empty);
		}
		#endregion

		#region Mouse and keys
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			int row, col;
			if (e.Button != MouseButtons.Left || !HitCell(e.Location, out row, out col) || row < 1 || col < 1)
				return;
			Focus();
			MoveCurrentCell(row, col, GridSetCurrentCellOptions.None);
			GridCellRendererBase renderer = GetRenderer(GetViewStyle(row, col).CellType);
			if (renderer.HitTest(row, col, e, null) != 0)
				renderer.MouseDown(row, col, e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e) {
			base.OnMouseDoubleClick(e);
			int row, col;
			if (e.Button != MouseButtons.Left || !HitCell(e.Location, out row, out col) || row != curRow || col != curCol)
				return;
			if (CurrentRenderer is GridComboBoxCellRenderer)
				ShowDropDown();
			else
				StartEdit(true);
		}

		protected override void OnMouseWheel(MouseEventArgs e) {
			base.OnMouseWheel(e);
			UpdateScrollBars();
			vbar.Value = Math.Max(0, Math.Min(vbar.Value - e.Delta / 40, vbar.Maximum - vbar.LargeChange + 1));
		}

		/// <summary>The keys the grid and its editors take for themselves.</summary>
		internal static bool IsGridKey(Keys keyData) {
			switch (keyData & Keys.KeyCode) {
				case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right: case Keys.PageUp:
				case Keys.PageDown: case Keys.Home: case Keys.End: case Keys.Return: case Keys.Escape:
					return true;
			}
			return false;
		}

		protected override bool IsInputKey(Keys keyData) {
			return IsGridKey(keyData) || base.IsInputKey(keyData);
		}

		/// <summary>
		/// Only Up, Down, PageUp and PageDown move the current cell here. Left, Right, Home and End
		/// are taken as input keys but do not move it, unlike Syncfusion, where the arrow keys also
		/// move across columns.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			RaiseCurrentCellKeyDown(e);
			List<int> shown = ShownRows();
			int index = shown.IndexOf(curRow);
			int step = e.KeyCode == Keys.Up ? -1 : e.KeyCode == Keys.Down ? 1
				: e.KeyCode == Keys.PageUp ? -PageRows : e.KeyCode == Keys.PageDown ? PageRows : 0;
			if (e.Handled || step == 0 || index < 0)
				return;
			MoveCurrentCell(shown[Math.Max(0, Math.Min(index + step, shown.Count - 1))], curCol,
				GridSetCurrentCellOptions.ScrollInView);
			e.Handled = true;
		}

		protected override void OnKeyPress(KeyPressEventArgs e) {
			base.OnKeyPress(e);
			RaiseCurrentCellKeyPress(e);
		}
		#endregion
	}

	/// <summary>The grid control with the settings src/ makes; those it only sets are stored.</summary>
	public class GridControl : GridControlBase, ISupportInitialize {
		/// <summary>
		/// These settings are only stored and change nothing in this stub. In Syncfusion they drive
		/// selection, scrolling, header numbering and the current cell border.
		/// </summary>
		public GridSelectionFlags AllowSelection { get; set; }
		public Color AlphaBlendSelectionColor { get; set; }
		public GridControllerOptions ControllerOptions { get; set; }
		public MouseButtons DragSelectedCellsMouseButtonsMask { get; set; }
		public GridDirectionType EnterKeyBehavior { get; set; }
		public GridScrollbarMode HScrollBehavior { get; set; }
		public GridScrollbarMode VScrollBehavior { get; set; }
		public SelectionMode ListBoxSelectionMode { get; set; }
		public bool NumberedColHeaders { get; set; }
		public bool NumberedRowHeaders { get; set; }
		public MouseButtons SelectCellsMouseButtonsMask { get; set; }
		public GridShowCurrentCellBorder ShowCurrentCellBorderBehavior { get; set; }
		public bool SmartSizeBox { get; set; }
		public bool DisableScrollWindow { get; set; }

		/// <summary>
		/// BeginInit and EndInit do nothing here.
		/// </summary>
		public void BeginInit() { }
		public void EndInit() { }
	}

	/// <summary>The grid's current cell and its edit.</summary>
	public class GridCurrentCell {
		private readonly GridControlBase grid;

		internal GridCurrentCell(GridControlBase grid) { this.grid = grid; }

		public int RowIndex { get { return grid.CurrentRow; } }
		public int ColIndex { get { return grid.CurrentCol; } }
		public bool HasCurrentCell { get { return grid.CurrentRow >= 0 && grid.CurrentCol >= 0; } }
		public bool HasCurrentCellAt(int row) { return HasCurrentCell && grid.CurrentRow == row; }
		/// <summary>The renderer of the current cell's type; its Control is the editor.</summary>
		public GridCellRendererBase Renderer { get { return grid.CurrentRenderer; } }
		public bool IsModified { get { return grid.IsModified; } }

		public bool MoveTo(int row, int col) { return MoveTo(row, col, GridSetCurrentCellOptions.None); }
		public bool MoveTo(int row, int col, GridSetCurrentCellOptions options) {
			return grid.MoveCurrentCell(row, col, options);
		}

		public bool BeginEdit(bool focus) { return grid.StartEdit(focus); }
		public bool EndEdit() { return grid.StopEdit(true); }
		public void CancelEdit() { grid.StopEdit(false); }
		public void ShowDropDown() { grid.ShowDropDown(); }
		public void Refresh() { grid.Changed(); }
	}
}
