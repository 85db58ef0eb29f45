using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BelneVel.KrcTreeGridLib;
using Syncfusion.Windows.Forms.Grid;

// Controls are made on one thread at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace KrcTreeGridLib.Tests {
	/// <summary>A node of the test model: a name, a text value and a choice.</summary>
	public class Node {
		public string Name, Value;
		public ListCellData Choice = new ListCellData(new[] { "red", "green", "blue" }, 0);
		public List<Node> Children;

		public Node(string name, string value, params Node[] children) {
			Name = name;
			Value = value;
			Children = new List<Node>(children);
		}
	}

	/// <summary>
	/// The caller's model, as a program hands it in: columns name (tree), value (text) and
	/// choice (list).
	/// </summary>
	public class TestModel : ITreeStructureProvider {
		public Node Root = new Node("root", "0",
			new Node("A", "1", new Node("A1", "11", new Node("A1x", "111")), new Node("A2", "12")),
			new Node("B", "2", new Node("B1", "21")),
			new Node("C", "3"));
		public ColumnInfo[] Columns = {
			new ColumnInfo.Fixed("Name", TextAlignment.Left, 120),
			new ColumnInfo.Fixed("Value", TextAlignment.Right, 80),
			new ColumnInfo.Fixed("Choice", TextAlignment.Left, 80) };
		public CellFlags ValueFlags = CellFlags.TypeText | CellFlags.Editable;
		public bool AllowEdit = true, Accept = true;
		public Color? CustomBack;
		/// <summary>Drawn in the tree column after the prefix, where set.</summary>
		public Image NodeImage;
		/// <summary>Flags and value of column 2 for the nodes named here, in place of the choice.</summary>
		public Dictionary<string, Tuple<CellFlags, object>> Special = new Dictionary<string, Tuple<CellFlags, object>>();
		public int ChildRequests;
		/// <summary>What OnEndEdit got: confirmed and the value.</summary>
		public List<Tuple<bool, object>> Ends = new List<Tuple<bool, object>>();

		public Node this[string name] { get { return Find(Root, name); } }

		private static Node Find(Node node, string name) {
			if (node.Name == name)
				return node;
			foreach (Node child in node.Children) {
				Node found = Find(child, name);
				if (found != null)
					return found;
			}
			return null;
		}

		public int GetNumColumns() { return Columns.Length; }
		public ColumnInfo GetColumnInfo(int col) { return Columns[col]; }
		public object GetRoot() { return Root; }
		public bool HasChildren(object node) { return ((Node)node).Children.Count > 0; }

		public IList GetChildren(object node) {
			ChildRequests++;
			return ((Node)node).Children;
		}

		public CellFlags GetCellFlags(object node, int col) {
			Tuple<CellFlags, object> special;
			if (col == 0)
				return CellFlags.TypeText | (CustomBack != null ? CellFlags.CustomStyle : CellFlags.None)
					| (NodeImage != null ? CellFlags.HasImage : CellFlags.None);
			if (col == 2 && Special.TryGetValue(((Node)node).Name, out special))
				return special.Item1;
			return col == 1 ? ValueFlags : CellFlags.TypeList | CellFlags.Editable;
		}

		public object GetCellValue(object node, int col) {
			Node n = (Node)node;
			Tuple<CellFlags, object> special;
			if (col == 2 && Special.TryGetValue(n.Name, out special))
				return special.Item2;
			return col == 0 ? n.Name : col == 1 ? (object)n.Value : n.Choice;
		}

		public Image GetImage(object node, NodeState state) { return NodeImage; }
		public bool OnBeginEdit(object node, int col) { return AllowEdit; }

		public bool OnEndEdit(object node, int col, bool confirmed, object newValue) {
			Ends.Add(Tuple.Create(confirmed, newValue));
			if (confirmed && Accept) {
				if (col == 1)
					((Node)node).Value = (string)newValue;
				else
					((Node)node).Choice.SelectedIdx = (int)newValue;
			}
			return Accept;
		}

		public void OnCustomizeStyle(object node, int col, CustomCellStyle style) {
			style.BackColor = CustomBack.Value;
		}

		public event TreeUpdateEventHandler Update;

		public void Fire(TreeUpdateEventArgs e) { Update(this, e); }

		/// <summary>A bitmap of one colour.</summary>
		public static Bitmap Fill(Color color, int size) {
			Bitmap bitmap = new Bitmap(size, size);
			using (Graphics g = Graphics.FromImage(bitmap))
				g.Clear(color);
			return bitmap;
		}
	}

	/// <summary>The control with its grid in reach.</summary>
	public class TestGrid : TreeGridControl {
		public GridControl Grid { get { return gridCtrl; } }
	}

	/// <summary>A shown form holding a TestGrid bound to a TestModel.</summary>
	public class GridFixture : IDisposable {
		protected readonly Form Form = new Form { ClientSize = new Size(400, 300) };
		protected readonly TestGrid Tree = new TestGrid { Dock = DockStyle.Fill };
		protected TestModel Model = new TestModel();

		public GridFixture() {
			Form.Controls.Add(Tree);
			Form.Show();
			Tree.SetModel(Model);
		}

		public void Dispose() { Form.Dispose(); }

		protected int Row(string name) { return Tree.GetRowOfNode(Model[name]); }

		/// <summary>Hands an event to a control's own handler, as Windows Forms does on input.</summary>
		protected static void Send(Control control, string handler, EventArgs e) {
			typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance, null,
				new[] { e.GetType() }, null).Invoke(control, new object[] { e });
		}

		protected void Key(Control control, Keys key) { Send(control, "OnKeyDown", new KeyEventArgs(key)); }
	}
}
