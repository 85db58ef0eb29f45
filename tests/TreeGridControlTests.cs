/*
 * xUnit tests that drive the fixture's Tree and Model and check row counts, node states,
 * visibility and raised events after expanding, selecting, model updates and bad input. Each fact
 * starts from the GridFixture constructor's state, since xUnit creates a new instance of the class
 * for every test.
 */
using System.Collections.Generic;
using BelneVel.KrcTreeGridLib;
using Xunit;

namespace KrcTreeGridLib.Tests {
	public class TreeGridControlTests : GridFixture {
		[Fact]
		public void BindingLoadsDeeperLevelsOnExpandOrAllAtOnce() {
			// late binding: the root and its children
			Assert.Equal(4, Tree.NumRows);
			Assert.Same(Model["B"], Tree.GetNodeOfRow(2));
			Assert.Equal(-1, Row("A1"));
			Assert.Equal(NodeState.CollapsedUnhandled, Tree.GetNodeState(Model["A"]));

			Tree.ExpandNode(Model["A"], true);
			// Expanding A loads its two children as rows, so A1 takes row 2, B moves from 2 to 4,
			// and A1's own children stay unloaded.
			Assert.Equal(6, Tree.NumRows);
			Assert.Equal(2, Row("A1"));
			Assert.Equal(4, Row("B"));
			Assert.Equal(NodeState.CollapsedUnhandled, Tree.GetNodeState(Model["A1"]));

			// no late binding: every level, the lower ones hidden
			Model = new TestModel();
			// Passing false loads every level at once, so all 8 nodes get rows even though the
			// deeper ones are hidden.
			Tree.SetModel(Model, false);
			Assert.Equal(8, Tree.NumRows);
			Assert.Equal(NodeState.Collapsed, Tree.GetNodeState(Model["A1"]));
			Assert.True(Tree.IsVisibleNode(Model["A"]));
			Assert.False(Tree.IsVisibleNode(Model["A1x"]));
		}

		[Fact]
		public void ExpandingShowsAndHidesRowsAndReportsStates() {
			List<string> events = new List<string>();
			Tree.TreeNodeStateChangedEvent += (s, e) => events.Add(((Node)e.Node).Name + " " + e.NewState);

			Tree.ExpandNode(Model["A"], true);
			Tree.ExpandNode(Model["A1"], true);
			Assert.True(Tree.IsVisibleRow(Row("A1x")));
			Tree.ExpandRow(Row("A"), false);
			Assert.False(Tree.IsVisibleRow(Row("A1")));
			Assert.False(Tree.IsVisibleRow(Row("A1x")));
			Tree.ExpandRow(Row("A"), true);
			// the expanded child shows its children again
			Assert.True(Tree.IsVisibleRow(Row("A1x")));
			// Collapsing A raises no event for A1, which keeps its Expanded state.
			Assert.Equal(new[] { "A Expanded", "A1 Expanded", "A Collapsed", "A Expanded" }, events);

			events.Clear();
			Tree.ExpandAll(true);
			Assert.Equal(8, Tree.NumRows);
			Assert.True(Tree.IsVisibleRow(Row("B1")));
			// A and A1 were already expanded, so the event is raised only for nodes whose state
			// actually changes.
			Assert.Equal(new[] { "B Expanded" }, events);

			Tree.ExpandAll(false);
			// Collapsing everything includes the root, which hides even its direct child A.
			Assert.Equal(NodeState.Collapsed, Tree.GetNodeState(Model.Root));
			Assert.False(Tree.IsVisibleRow(Row("A")));
		}

		[Fact]
		public void SelectingReportsMayBeVetoedAndMakesVisible() {
			List<object> changed = new List<object>();
			Tree.TreeSelectionChangedEvent += (s, e) => changed.Add(e.SelectedNode);
			Assert.Same(Model.Root, Tree.SelectedNode);
			Tree.ExpandNode(Model["A"], true);
			Tree.ExpandNode(Model["A1"], true);
			Tree.ExpandNode(Model["A1"], false);
			Tree.ExpandNode(Model["A"], false);

			// Passing true expands the collapsed ancestors so the selected node can be shown, and
			// one changed event reports it.
			Tree.SelectNode(Model["A1x"], true);
			Assert.Same(Model["A1x"], Tree.SelectedNode);
			Assert.True(Tree.IsVisibleNode(Model["A1x"]));
			Assert.Equal(new object[] { Model["A1x"] }, changed);

			// a collapsed ancestor moves the selection up to it
			Tree.ExpandNode(Model["A"], false);
			Assert.Same(Model["A"], Tree.SelectedNode);
			// an expanded node hidden under a collapsed one is shown as well
			Tree.SelectNode(Model["A1x"], true);
			Assert.True(Tree.IsVisibleNode(Model["A1x"]));

			bool veto = true;
			List<object> changing = new List<object>();
			Tree.TreeSelectionChangingEvent += (s, e) => {
				changing.Add(e.SelectedNode);
				changing.Add(e.NodeToSelect);
				e.Cancel = veto;
			};
			changed.Clear();
			Tree.SelectRow(Row("C"), false);
			// The changing event receives the current and the requested node, and cancelling it
			// leaves the selection unchanged with no changed event.
			Assert.Equal(new object[] { Model["A1x"], Model["C"] }, changing);
			Assert.Same(Model["A1x"], Tree.SelectedNode);
			Assert.Empty(changed);
			veto = false;
			Tree.SelectRow(Row("C"), false);
			Assert.Same(Model["C"], Tree.SelectedNode);

			Tree.SelectRow(0, false);
			// Hiding the root while it is selected moves the selection to its first child A, and
			// row 0 stops being visible.
			Tree.RootVisible = false;
			Assert.Same(Model["A"], Tree.SelectedNode);
			Assert.False(Tree.IsVisibleRow(0));
		}

		[Fact]
		public void ModelUpdatesRebuildTheRows() {
			Tree.ExpandNode(Model["A"], true);
			Model["A"].Children.Add(new Node("A3", "13"));
			// A structure update keeps A expanded and adds one row for A3, taking the count from 6
			// to 7.
			Model.Fire(TreeUpdateEventArgs.Structure());
			Assert.Equal(NodeState.Expanded, Tree.GetNodeState(Model["A"]));
			Assert.True(Tree.IsVisibleNode(Model["A3"]));
			Assert.Equal(7, Tree.NumRows);

			// A full update drops the loaded levels and returns to the late-bound four rows.
			Model.Fire(TreeUpdateEventArgs.All());
			Assert.Equal(NodeState.CollapsedUnhandled, Tree.GetNodeState(Model["A"]));
			Assert.Equal(4, Tree.NumRows);
		}

		[Fact]
		public void ErrorsThrowOrAreIgnored() {
			// In the default mode an unknown node or a row past the end throws.
			Assert.Throws<TreeGridException>(() => Tree.SelectNode(new Node("x", "x"), false));
			Assert.Throws<TreeGridException>(() => Tree.GetNodeOfRow(9));

			// In Ignore mode the same calls return null, CellFlags.None or false instead of
			// throwing.
			Tree.ErrorHandling = TreeGridControl.ErrorHandlingMode.Ignore;
			Assert.Null(Tree.GetNodeOfRow(9));
			Assert.Equal(CellFlags.None, Tree.GetCellFlags(0, 7));
			Assert.False(Tree.IsVisibleRow(-1));
		}
	}
}
