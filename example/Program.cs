/*
 * Builds a small store tree in memory and shows it in a TreeGridControl docked in a form.
 * ExampleModel answers the control's ITreeStructureProvider calls for columns, children, cell
 * flags, values, node images, edits and cell styles, reading and writing the Item objects
 * directly. Group rows show only their name, while leaf rows get an editable quantity text and an
 * editable unit list. Main sets the model on the control and calls ExpandAll(true) before the form
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BelneVel.KrcTreeGridLib;

namespace BelneVel.KrcTreeGridExample {
	/// <summary>
	/// An item of the example's store: groups hold items, items have a quantity and a unit.
	/// </summary>
	class Item {
		/// <summary>
		/// Quantity is null for groups; leaves hold it as text, and OnCustomizeStyle parses it with
		/// int.Parse.
		/// </summary>
		public string Name, Quantity;
		/// <summary>
		/// Each item gets its own list of units, starting at index 0, "piece".
		/// </summary>
		public ListCellData Unit = new ListCellData(new[] { "piece", "kg", "litre" }, 0);
		public List<Item> Children;

		public Item(string name, string quantity, params Item[] children) {
			Name = name;
			Quantity = quantity;
			Children = new List<Item>(children);
		}
	}

	/// <summary>
	/// The example's in-memory model: an item column with node images, an editable quantity
	/// checked by a ValueChecker, an editable unit list, and low stock coloured.
	/// </summary>
	class ExampleModel : ITreeStructureProvider {
		/// <summary>
		/// Only leaves have a quantity, and every leaf quantity here parses as an integer, which
		/// the int.Parse in OnCustomizeStyle relies on.
		/// </summary>
		private readonly Item root = new Item("Store", null,
			new Item("Fruit", null, new Item("Apples", "12"), new Item("Pears", "7")),
			new Item("Drinks", null, new Item("Water", "30"), new Item("Juice", "4")));
		private readonly Dictionary<NodeState, Image> images = new Dictionary<NodeState, Image>();

		public ExampleModel() {
			// Draws one 12x12 image per NodeState, a 10-pixel circle: sea green for a leaf,
			// goldenrod when expanded, steel blue for any other state.
			foreach (NodeState state in Enum.GetValues(typeof(NodeState))) {
				Bitmap image = new Bitmap(12, 12);
				using (Graphics g = Graphics.FromImage(image)) {
					Brush brush = state == NodeState.Leaf ? Brushes.SeaGreen
						: state == NodeState.Expanded ? Brushes.Goldenrod : Brushes.SteelBlue;
					g.FillEllipse(brush, 1, 1, 10, 10);
				}
				images[state] = image;
			}
		}

		public int GetNumColumns() { return 3; }

		/// <summary>
		/// Column 0 is the only Dynamic column; quantity and unit are Fixed at 80.
		/// </summary>
		public ColumnInfo GetColumnInfo(int col) {
			if (col == 0)
				return new ColumnInfo.Dynamic("Item", TextAlignment.Left, 120, 1);
			return col == 1 ? new ColumnInfo.Fixed("Quantity", TextAlignment.Right, 80)
				: (ColumnInfo)new ColumnInfo.Fixed("Unit", TextAlignment.Left, 80);
		}

		public object GetRoot() { return root; }
		public bool HasChildren(object node) { return ((Item)node).Children.Count > 0; }
		public IList GetChildren(object node) { return ((Item)node).Children; }

		/// <summary>
		/// Group rows get plain text in columns 1 and 2, with a null value from GetCellValue; leaf
		/// cells there are editable and custom styled, and column 2 is a list.
		/// </summary>
		public CellFlags GetCellFlags(object node, int col) {
			if (col == 0)
				return CellFlags.TypeText | CellFlags.HasImage;
			if (HasChildren(node))
				return CellFlags.TypeText;
			return (col == 1 ? CellFlags.TypeText : CellFlags.TypeList) | CellFlags.Editable | CellFlags.CustomStyle;
		}

		public object GetCellValue(object node, int col) {
			Item item = (Item)node;
			if (col == 0)
				return item.Name;
			if (HasChildren(node))
				return null;
			return col == 1 ? (object)item.Quantity : item.Unit;
		}

		public Image GetImage(object node, NodeState state) { return images[state]; }
		public bool OnBeginEdit(object node, int col) { return true; }

		/// <summary>
		/// A cancelled edit returns true and leaves the item as it was. For the unit column, a null
		/// value clears the choice to -1. For quantity, returning false rejects the text, so the
		/// quantity is kept.
		/// </summary>
		public bool OnEndEdit(object node, int col, bool confirmed, object newValue) {
			Item item = (Item)node;
			if (!confirmed)
				return true;
			if (col == 2) {
				item.Unit.SelectedIdx = newValue == null ? -1 : (int)newValue;
				return true;
			}
			// The checker is built from the current quantity and the bounds "0" and "1000", and
			// its FormatValue gives the text that is stored.
			ValueChecker checker = ValueChecker.CreateHeuristic(item.Quantity, "0", "1000");
			if (!checker.CheckValue((string)newValue))
				return false;
			item.Quantity = checker.FormatValue((string)newValue);
			return true;
		}

		public void OnCustomizeStyle(object node, int col, CustomCellStyle style) {
			// low stock shows red while the row is not selected
			if (style.State == CustomCellStyle.CellState.Normal && int.Parse(((Item)node).Quantity) < 10)
				style.BackColor = Color.MistyRose;
		}

		/// <summary>
		/// The accessors are empty, so handlers are dropped and the model never raises Update.
		/// </summary>
		public event TreeUpdateEventHandler Update { add { } remove { } }
	}

	static class Program {
		[STAThread]
		static void Main() {
			Form form = new Form { Text = "KrcTreeGridLib example", ClientSize = new Size(420, 240) };
			TreeGridControl tree = new TreeGridControl { Dock = DockStyle.Fill, EditOnReturnColumn = 1 };
			form.Controls.Add(tree);
			tree.SetModel(new ExampleModel());
			tree.ExpandAll(true);
			Application.Run(form);
		}
	}
}
