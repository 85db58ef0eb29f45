// Stand-in for Syncfusion's Windows Forms grid, which no registry here serves: the cell models and
// renderers (text, text box, choice list, hosted control) and their editors, written from their
// callers in src/.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid {
	/// <summary>A cell type: makes the renderer that draws and edits its cells.</summary>
	public class GridCellModelBase {
		protected GridCellModelBase(GridModel grid) { }

		public virtual GridCellRendererBase CreateRenderer(GridControlBase control) {
			return new GridStaticCellRenderer(control, this);
		}
	}

	/// <summary>Cells showing their text.</summary>
	public class GridStaticCellModel : GridCellModelBase {
		public GridStaticCellModel(GridModel grid) : base(grid) { }

		/// <summary>Stored only: the stand-in never lets text float into the next cell.</summary>
		public bool AllowFloating { get; set; }
	}

	/// <summary>The built-in cell types with an editor or a hosted control.</summary>
	internal class GridEditCellModel : GridStaticCellModel {
		private readonly Func<GridControlBase, GridCellModelBase, GridCellRendererBase> create;

		internal GridEditCellModel(GridModel grid, Func<GridControlBase, GridCellModelBase, GridCellRendererBase> create)
			: base(grid) {
			this.create = create;
		}

		public override GridCellRendererBase CreateRenderer(GridControlBase control) {
			return create(control, this);
		}
	}

	/// <summary>Draws the cells of one type in one grid, and edits them.</summary>
	public class GridCellRendererBase {
		protected GridCellRendererBase(GridControlBase grid, GridCellModelBase cellModel) { Grid = grid; }

		public GridControlBase Grid { get; private set; }
		/// <summary>The editor; null where the cell type has none.</summary>
		public virtual Control Control { get { return null; } }
		/// <summary>The editor's value.</summary>
		public virtual object ControlValue { get { return null; } }

		protected virtual void OnDraw(Graphics graphics, Rectangle rcCell, int row, int col, GridStyleInfo style) { }
		protected virtual void OnMouseDown(int row, int col, MouseEventArgs e) { }
		protected virtual int OnHitTest(int row, int col, MouseEventArgs e, IMouseController controller) { return 0; }
		protected Rectangle GetCellBoundsCore(int row, int col) { return Grid.CellBounds(row, col); }

		internal void Draw(Graphics graphics, Rectangle rcCell, int row, int col, GridStyleInfo style) {
			OnDraw(graphics, rcCell, row, col, style);
		}
		internal int HitTest(int row, int col, MouseEventArgs e, IMouseController controller) {
			return OnHitTest(row, col, e, controller);
		}
		internal void MouseDown(int row, int col, MouseEventArgs e) { OnMouseDown(row, col, e); }

		/// <summary>Opens the editor over the cell; false where the cell type has none.</summary>
		internal virtual bool StartEdit(GridStyleInfo style, Rectangle rcCell, bool focus) { return false; }
		/// <summary>Closes the editor, keeping its value or going back to the cell's.</summary>
		internal virtual void StopEdit(bool keep) { }
		internal virtual bool IsModified { get { return false; } }

		/// <summary>Hides an editor part, giving the focus back to the grid where it had it.</summary>
		protected void HideEditor(Control editor) {
			bool focused = editor.ContainsFocus;
			editor.Visible = false;
			if (focused)
				Grid.Focus();
		}

		/// <summary>Shows an editor part over the grid, with the focus where asked.</summary>
		protected void ShowEditor(Control editor, Rectangle bounds, bool focus) {
			if (editor.Parent != Grid)
				Grid.Controls.Add(editor);
			editor.Bounds = bounds;
			editor.Visible = true;
			editor.BringToFront();
			if (focus)
				editor.Focus();
		}
	}

	/// <summary>Writes the cell's text in its colour and alignment, over the background the grid filled.</summary>
	public class GridStaticCellRenderer : GridCellRendererBase {
		public GridStaticCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel) { }

		protected override void OnDraw(Graphics graphics, Rectangle rcCell, int row, int col, GridStyleInfo style) {
			TextFormatFlags align = style.HorizontalAlignment == GridHorizontalAlignment.Right ? TextFormatFlags.Right
				: style.HorizontalAlignment == GridHorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter
				: TextFormatFlags.Left;
			TextRenderer.DrawText(graphics, style.Text, Grid.Font, rcCell, style.TextColor,
				align | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis
				| TextFormatFlags.NoPrefix);
		}
	}

	/// <summary>A text cell edited in a text box.</summary>
	internal class GridTextBoxCellRenderer : GridStaticCellRenderer {
		private readonly GridTextBoxControl box;
		private string original, value;
		private bool open;

		internal GridTextBoxCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel) {
			box = new GridTextBoxControl(grid) { Visible = false, BorderStyle = BorderStyle.None };
		}

		public override Control Control { get { return box; } }
		public override object ControlValue { get { return open ? box.Text : value; } }
		internal override bool IsModified { get { return (string)ControlValue != original; } }

		internal override bool StartEdit(GridStyleInfo style, Rectangle rcCell, bool focus) {
			original = value = style.Text;
			box.Text = original;
			box.Font = Grid.Font;
			box.ForeColor = style.TextColor;
			box.BackColor = style.BackColor;
			box.TextAlign = style.HorizontalAlignment == GridHorizontalAlignment.Right ? HorizontalAlignment.Right
				: style.HorizontalAlignment == GridHorizontalAlignment.Center ? HorizontalAlignment.Center
				: HorizontalAlignment.Left;
			open = true;
			ShowEditor(box, rcCell, focus);
			box.SelectAll();
			return true;
		}

		internal override void StopEdit(bool keep) {
			value = keep ? box.Text : original;
			open = false;
			HideEditor(box);
		}
	}

	/// <summary>The part of a list cell's editor that tells whether its list is shown.</summary>
	public class GridDropDownEditPartControl : Control {
		public bool DroppedDown { get; internal set; }
	}

	/// <summary>A choice-list cell: its value is the index of the chosen item.</summary>
	public class GridComboBoxCellRenderer : GridStaticCellRenderer {
		private readonly GridDropDownEditPartControl part = new GridDropDownEditPartControl();
		private readonly GridListBoxPart list;
		private IList items;
		private object original, value;

		public GridComboBoxCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel) {
			list = new GridListBoxPart(this) { Visible = false, IntegralHeight = false };
		}

		/// <summary>The list shown below the cell.</summary>
		public ListBox ListBoxPart { get { return list; } }
		public override Control Control { get { return part; } }
		/// <summary>The chosen index; null when nothing is chosen.</summary>
		public override object ControlValue {
			get { return !part.DroppedDown ? value : list.SelectedIndex < 0 ? null : (object)list.SelectedIndex; }
		}
		internal override bool IsModified { get { return !Equals(ControlValue, original); } }

		internal override bool StartEdit(GridStyleInfo style, Rectangle rcCell, bool focus) {
			items = style.DataSource ?? new ArrayList();
			original = null;
			for (int i = 0; i < items.Count && original == null; i++)
				if (items[i] != null && items[i].ToString() == style.Text)
					original = i;
			value = original;
			return true;
		}

		internal override void StopEdit(bool keep) {
			value = keep ? ControlValue : original;
			CloseList();
		}

		internal void ShowList(Rectangle rcCell) {
			list.Items.Clear();
			foreach (object item in items)
				list.Items.Add(item);
			list.SelectedIndex = value == null ? -1 : (int)value;
			int height = Math.Max(Math.Min(items.Count, 8), 1) * list.ItemHeight + 4;
			int top = rcCell.Bottom + height > Grid.ClientSize.Height ? rcCell.Top - height : rcCell.Bottom;
			part.DroppedDown = true;
			ShowEditor(list, new Rectangle(rcCell.Left, top, Math.Max(rcCell.Width, 80), height), true);
		}

		private void CloseList() {
			if (!part.DroppedDown)
				return;
			part.DroppedDown = false;
			HideEditor(list);
		}

		/// <summary>Closes the list: Done ends the edit, Canceled drops it, Deactivated keeps it open.</summary>
		internal void Close(PopupCloseType type) {
			value = ControlValue;
			if (type == PopupCloseType.Done)
				Grid.CurrentCell.EndEdit();
			else if (type == PopupCloseType.Canceled)
				Grid.CurrentCell.CancelEdit();
			else
				CloseList();
			Grid.RaiseCurrentCellCloseDropDown(type);
		}

		/// <summary>The drop-down list, its keys going through the grid's current cell events first.</summary>
		private class GridListBoxPart : ListBox {
			private readonly GridComboBoxCellRenderer owner;

			internal GridListBoxPart(GridComboBoxCellRenderer owner) { this.owner = owner; }

			protected override bool IsInputKey(Keys keyData) {
				return GridControlBase.IsGridKey(keyData) || base.IsInputKey(keyData);
			}

			protected override void OnKeyDown(KeyEventArgs e) {
				owner.Grid.RaiseCurrentCellKeyDown(e);
				if (!e.Handled && (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape)) {
					owner.Close(e.KeyCode == Keys.Return ? PopupCloseType.Done : PopupCloseType.Canceled);
					e.Handled = true;
				}
				if (!e.Handled)
					base.OnKeyDown(e);
			}

			protected override void OnKeyPress(KeyPressEventArgs e) {
				owner.Grid.RaiseCurrentCellKeyPress(e);
				if (!e.Handled)
					base.OnKeyPress(e);
			}

			protected override void OnMouseClick(MouseEventArgs e) {
				base.OnMouseClick(e);
				if (owner.part.DroppedDown && IndexFromPoint(e.Location) >= 0)
					owner.Close(PopupCloseType.Done);
			}

			protected override void OnLostFocus(EventArgs e) {
				base.OnLostFocus(e);
				if (owner.part.DroppedDown)
					owner.Close(PopupCloseType.Deactivated);
			}
		}
	}

	/// <summary>A cell hosting the control in its style.</summary>
	internal class GridGenericControlCellRenderer : GridStaticCellRenderer {
		internal GridGenericControlCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel) { }

		protected override void OnDraw(Graphics graphics, Rectangle rcCell, int row, int col, GridStyleInfo style) {
			if (style.Control != null)
				Grid.HostControl(style.Control, rcCell);
		}
	}

	/// <summary>The text cell's editor, its keys going through the grid's current cell events first.</summary>
	internal class GridTextBoxControl : TextBox {
		private readonly GridControlBase grid;

		internal GridTextBoxControl(GridControlBase grid) { this.grid = grid; }

		protected override bool IsInputKey(Keys keyData) {
			return GridControlBase.IsGridKey(keyData) || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			grid.RaiseCurrentCellKeyDown(e);
			if (!e.Handled)
				base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e) {
			grid.RaiseCurrentCellKeyPress(e);
			if (!e.Handled)
				base.OnKeyPress(e);
		}

		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus(e);
			grid.EditorLostFocus(this);
		}
	}
}
