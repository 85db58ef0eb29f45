/*
 * Checks how the tree grid draws cells and how it reacts to keys, clicks, the wheel and resizing.
 * Drawing tests render the grid into a bitmap and sample single pixels at points worked out from
 * cell bounds. Input tests hand events to the grid through the fixture's Send and Key helpers.
 * Each test starts from the fixture's shown 400 by 300 form, bound to a fresh TestModel whose root
 * has children A, B and C. Cell maps a tree row and model column to grid coordinates by adding one
 * to each, which steps over the header row and header column.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelneVel.KrcTreeGridLib;
using Syncfusion.Windows.Forms.Grid;
using Xunit;

namespace KrcTreeGridLib.Tests {
	public class DrawingAndInputTests : GridFixture {
		/// <summary>A tree row's cell, in the grid's client coordinates.</summary>
		private Rectangle Cell(string name, int col) { return Tree.Grid.CellBounds(Row(name) + 1, col + 1); }

		[Fact]
		public void DrawnCellsShowStateColoursButtonsAndHeader() {
			// Setting a back colour makes the model flag column 0 with CustomStyle, so
			// OnCustomizeStyle paints every tree-column cell red.
			Model.CustomBack = Color.Red;
			// A is expanded so its button can be checked for a minus and B's for a plus.
			Tree.ExpandNode(Model["A"], true);
			Bitmap bitmap = new Bitmap(Tree.Grid.Width, Tree.Grid.Height);
			Tree.Grid.DrawToBitmap(bitmap, new Rectangle(Point.Empty, Tree.Grid.Size));
			// The selected row's colour depends on focus: Highlight while the grid holds focus,
			// Control otherwise.
			Color selected = Tree.Grid.ContainsFocus ? SystemColors.Highlight : SystemColors.Control;

			Rectangle root = Cell("root", 1), b = Cell("B", 0), bValue = Cell("B", 1);
			// Each sample lies three pixels inside a cell's top-right corner, clear of its border.
			// Root's value cell is expected in the selection colour, so root starts selected.
			Assert.Equal(selected.ToArgb(), bitmap.GetPixel(root.Right - 3, root.Top + 3).ToArgb());
			Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(b.Right - 3, b.Top + 3).ToArgb());
			// B's value column is not custom-styled, so it keeps the plain window background.
			Assert.Equal(SystemColors.Window.ToArgb(), bitmap.GetPixel(bValue.Right - 3, bValue.Top + 3).ToArgb());
			// B's collapsed button, one indent in: its left edge and the plus's upright
			int x = b.Left + Tree.TreeIndentSize * 3 / 2, y = (b.Top + b.Bottom) / 2;
			// B lies one level down, so its button is centred one and a half indents into the
			// cell. Four pixels left of that centre falls on the box's left edge.
			Assert.Equal(SystemColors.WindowText.ToArgb(), bitmap.GetPixel(x - 4, y).ToArgb());
			Assert.Equal(SystemColors.WindowText.ToArgb(), bitmap.GetPixel(x, y - 1).ToArgb());
			// A is expanded: a minus, no upright
			Rectangle a = Cell("A", 0);
			// A sits at the same depth as B, so x is also A's button centre. Its expanded minus
			// has no upright, and the pixel above centre shows the red background.
			Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(x, (a.Top + a.Bottom) / 2 - 1).ToArgb());

			Assert.True(root.Top > 0);
			Tree.ColumnHeaders = false;
			// With the header row gone, root's row moves up to the top of the client area.
			Assert.Equal(0, Cell("root", 1).Top);
		}

		[Fact]
		public void PicturesControlsImagesAndCoveredCellsAreDrawn() {
			Button button = new Button();
			Model.NodeImage = TestModel.Fill(Color.Blue, 10);
			Model.Special["A"] = Tuple.Create(CellFlags.TypePicture, (object)TestModel.Fill(Color.Lime, 40));
			Model.Special["B"] = Tuple.Create(CellFlags.TypeControl, (object)button);
			Model.Special["C"] = Tuple.Create(CellFlags.TypeCovered, (object)null);
			// Firing an update for everything makes the grid read the new flags and values again.
			Model.Fire(TreeUpdateEventArgs.All());
			Bitmap bitmap = new Bitmap(Tree.Grid.Width, Tree.Grid.Height);
			Tree.Grid.DrawToBitmap(bitmap, new Rectangle(Point.Empty, Tree.Grid.Size));

			// the image after B's two prefix slots; the picture scaled down to the row
			Rectangle b = Cell("B", 0), a = Cell("A", 2);
			// Depth one gives B two indent-wide prefix slots, so the 10-pixel image starts at 2 *
			// indent. Six pixels further in is inside it.
			Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(b.Left + 2 * Tree.TreeIndentSize + 6, b.Top + b.Height / 2).ToArgb());
			// The 40-pixel picture is scaled to a square the height of the row. Lime shows just
			// inside that width and window colour just past it.
			Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(a.Left + a.Height - 3, a.Top + 2).ToArgb());
			Assert.Equal(SystemColors.Window.ToArgb(), bitmap.GetPixel(a.Left + a.Height + 3, a.Top + 2).ToArgb());
			Assert.Same(Tree.Grid, button.Parent);
			Assert.True(button.Visible);
			Assert.Equal(Cell("B", 2), button.Bounds);
			// The covered cell spans the value and choice columns, 80 + 80 pixels, less the one
			// pixel every cell gives up, as A2's 80 - 1 shows.
			Assert.Equal(80 + 80 - 1, Cell("C", 1).Width);

			// the covered range moves down with its row; the hidden control is taken away
			Tree.ExpandNode(Model["A"], true);
			// Expanding A inserts rows above C, and C's covered range moves down with it. A2, now
			// in C's old row, is not covered.
			Assert.Equal(80 + 80 - 1, Cell("C", 1).Width);
			Assert.Equal(80 - 1, Cell("A2", 1).Width);
			Tree.ExpandNode(Model.Root, false);
			Tree.Grid.DrawToBitmap(bitmap, new Rectangle(Point.Empty, Tree.Grid.Size));
			// Collapsing the root hides B's row, so the next draw hides B's control.
			Assert.False(button.Visible);
		}

		[Fact]
		public void KeysMoveExpandCollapseAndScroll() {
			// At 200 by 80, the eight expanded rows do not fit, and the 280 pixels of columns are
			// wider than the view.
			Form.ClientSize = new Size(200, 80);
			Key(Tree.Grid, Keys.Down);
			Assert.Same(Model["A"], Tree.SelectedNode);
			// Right on a collapsed node expands it. On an expanded node it moves to the first
			// child.
			Key(Tree.Grid, Keys.Right);
			Assert.Equal(NodeState.Expanded, Tree.GetNodeState(Model["A"]));
			Key(Tree.Grid, Keys.Right);
			Assert.Same(Model["A1"], Tree.SelectedNode);
			// Left on a child moves to its parent. On an expanded node it collapses it.
			Key(Tree.Grid, Keys.Left);
			Assert.Same(Model["A"], Tree.SelectedNode);
			Key(Tree.Grid, Keys.Left);
			Assert.Equal(NodeState.Collapsed, Tree.GetNodeState(Model["A"]));

			// End goes to the last row, scrolled into view; Home back to the top
			Tree.ExpandAll(true);
			Key(Tree.Grid, Keys.End);
			Assert.Same(Model["C"], Tree.SelectedNode);
			Rectangle view = Tree.Grid.ViewLayout.VscrollAreaBounds, c = Cell("C", 0);
			Assert.True(c.Top > 0 && c.Bottom <= view.Bottom);
			// Once End has scrolled C into view, root's row is scrolled out and its bounds are
			// empty.
			Assert.True(Cell("root", 0).IsEmpty);
			Key(Tree.Grid, Keys.Home);
			Assert.Same(Model.Root, Tree.SelectedNode);
			Assert.False(Cell("root", 0).IsEmpty);

			// the columns are wider than the view: Shift+Right scrolls them by a page
			Key(Tree.Grid, Keys.Right | Keys.Shift);
			Assert.True(Cell("root", 0).Left < 0);
			Key(Tree.Grid, Keys.Left | Keys.Shift);
			Assert.Equal(0, Cell("root", 0).Left);
		}

		[Fact]
		public void ClicksSelectAndToggleTheButtonsAndTheWheelScrolls() {
			Rectangle a = Cell("A", 0);
			int x = a.Left + Tree.TreeIndentSize * 3 / 2, y = (a.Top + a.Bottom) / 2;
			// A click five pixels from the cell's right edge misses the button. It only selects A,
			// and A's children have not been asked for yet.
			Send(Tree.Grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, a.Right - 5, y, 0));
			Assert.Same(Model["A"], Tree.SelectedNode);
			Assert.Equal(NodeState.CollapsedUnhandled, Tree.GetNodeState(Model["A"]));
			Send(Tree.Grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
			Assert.Equal(NodeState.Expanded, Tree.GetNodeState(Model["A"]));
			Send(Tree.Grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
			Assert.Equal(NodeState.Collapsed, Tree.GetNodeState(Model["A"]));
			// with the root hidden the buttons move one indent left
			Tree.RootVisible = false;
			a = Cell("A", 0);
			// With the root hidden, A lies at depth zero, so its button centre moves one indent
			// left of the earlier x.
			Send(Tree.Grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x - Tree.TreeIndentSize, a.Top + a.Height / 2, 0));
			Assert.Equal(NodeState.Expanded, Tree.GetNodeState(Model["A"]));

			Form.ClientSize = new Size(200, 80);
			Tree.ExpandAll(true);
			// A wheel delta of -120 is one notch down, which scrolls the root out of the view.
			Send(Tree.Grid, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
			Assert.True(Cell("root", 0).IsEmpty);
		}

		[Fact]
		public void DynamicColumnsShareTheRestByWeight() {
			// The first column is fixed at 100 pixels. The two dynamic columns split the remaining
			// view width by weights 1 and 3. A 380-pixel view, for example, gives rest 280, split
			// 70 and 210.
			Model.Columns = new ColumnInfo[] {
				new ColumnInfo.Fixed("Name", TextAlignment.Left, 100),
				new ColumnInfo.Dynamic("Value", TextAlignment.Right, 30, 1),
				new ColumnInfo.Dynamic("Choice", TextAlignment.Center, 150, 3) };
			Model.Fire(TreeUpdateEventArgs.All());
			GridControl grid = Tree.Grid;
			int rest = grid.ViewLayout.VscrollAreaBounds.Width - 100;
			Assert.Equal(new[] { 100, rest / 4, 3 * rest / 4 }, new[] { grid.ColWidths[1], grid.ColWidths[2], grid.ColWidths[3] });
			// A column's Right text alignment becomes the grid column style's right alignment.
			Assert.Equal(GridHorizontalAlignment.Right, grid.ColStyles[2].HorizontalAlignment);

			Form.ClientSize = new Size(250, 300);
			rest = grid.ViewLayout.VscrollAreaBounds.Width - 100;
			Assert.Equal(rest / 4, grid.ColWidths[2]);
			// At 250 pixels wide, Value still gets a quarter of the rest. Choice stays at its
			// given 150, because three quarters of the rest would be less.
			Assert.Equal(150, grid.ColWidths[3]);
		}
	}
}
