/*
 * Drives cell edits through the tree control by key presses, direct calls and focus loss. Each
 * test checks whether an edit is open, what the editor shows, what reached the model through
 * OnEndEdit, and the TreeEditEvent sequence. Every TreeEditEvent is logged as its action followed
 * by the edited node's name, so whole sequences can be compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelneVel.KrcTreeGridLib;
using Syncfusion.Windows.Forms.Grid;
using Xunit;

namespace KrcTreeGridLib.Tests {
	public class EditingTests : GridFixture {
		private readonly List<string> edits = new List<string>();

		public EditingTests() {
			Tree.TreeEditEvent += (s, e) => edits.Add(e.Action + " " + ((Node)e.EditNode).Name);
		}

		/// <summary>
		/// The editor is the control of the current cell's renderer: a TextBox for text cells, a
		/// drop-down part for list cells.
		/// </summary>
		private Control Editor { get { return Tree.Grid.CurrentCell.Renderer.Control; } }

		[Fact]
		public void ReturnStartsAndCommitsATextEdit() {
			// a dynamic column lays the grid out again whenever the editor is placed
			Model.Columns[1] = new ColumnInfo.Dynamic("Value", TextAlignment.Right, 80, 1);
			Model.Fire(TreeUpdateEventArgs.All());
			// Return now starts an edit in column 1 of the selected row.
			Tree.EditOnReturnColumn = 1;
			Tree.SelectNode(Model["B"], false);
			Key(Tree.Grid, Keys.Return);
			Assert.True(Tree.IsEditing);

			// the open edit lets the grid go idle: endless repaints would end it here
			int paints = 0;
			// After ten paints the edit is ended. A grid that kept repainting while the editor is
			// open would therefore fail the check after the wait.
			Tree.Grid.Paint += delegate { if (++paints > 10) Tree.EndEdit(false); };
			// About half a second of message pumping, at 25 rounds of 20 ms.
			for (int i = 0; i < 25; i++) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			Assert.True(Tree.IsEditing);
			TextBox box = (TextBox)Editor;
			// The editor opens on B's value, "2", with its whole text selected.
			Assert.Equal("2", box.Text);
			Assert.Equal(1, box.SelectionLength);

			// Left and Right stay inside the text
			Key(box, Keys.Right);
			// Right only collapses the text selection to the caret after the one character. The
			// current cell does not move.
			Assert.Equal(1, box.SelectionStart);
			Assert.Equal(0, box.SelectionLength);
			box.Text = "42";
			Key(box, Keys.Return);
			Assert.False(Tree.IsEditing);
			Assert.Equal("42", Model["B"].Value);
			// Committing writes "42" into the model through OnEndEdit, and the log shows a begin
			// and a confirm.
			Assert.Equal(new[] { "Begin B", "Confirmed B" }, edits);
		}

		[Fact]
		public void EscapeCancels() {
			Assert.True(Tree.BeginEdit(Row("B"), 1, true));
			((TextBox)Editor).Text = "42";
			Key(Editor, Keys.Escape);
			Assert.False(Tree.IsEditing);
			Assert.Equal("2", Model["B"].Value);
			Assert.Equal(new[] { "Begin B", "Canceled B" }, edits);
			// The model is told the edit was not confirmed.
			Assert.False(Model.Ends[0].Item1);
		}

		[Fact]
		public void ARefusedValueStartsTheEditAgain() {
			// With Accept false, OnEndEdit refuses the value.
			Model.Accept = false;
			Tree.SelectNode(Model["C"], false);
			Assert.True(Tree.BeginEdit(1, true));
			((TextBox)Editor).Text = "bad";
			Tree.EndEdit(true);
			Assert.Equal(Tuple.Create(true, (object)"bad"), Model.Ends[0]);
			Assert.True(Tree.IsEditing);
			// The refused edit reopens with the model's unchanged value "3" and is reported as a
			// fresh Begin.
			Assert.Equal("3", ((TextBox)Editor).Text);
			Assert.Equal(new[] { "Begin C", "Confirmed C", "Begin C" }, edits);
		}

		[Fact]
		public void AListPickReachesTheModelAsItsIndex() {
			Assert.True(Tree.BeginEdit(Model["B"], 2, true));
			GridComboBoxCellRenderer list = (GridComboBoxCellRenderer)Tree.Grid.CurrentCell.Renderer;
			// The list cell opens already dropped down, filled from B's ListCellData with its
			// chosen index 0 selected.
			Assert.True(((GridDropDownEditPartControl)list.Control).DroppedDown);
			Assert.Equal(new object[] { "red", "green", "blue" }, list.ListBoxPart.Items.Cast<object>());
			Assert.Equal(0, list.ListBoxPart.SelectedIndex);
			list.ListBoxPart.SelectedIndex = 2;
			Key(list.ListBoxPart, Keys.Return);
			Assert.False(Tree.IsEditing);
			Assert.Equal(2, Model["B"].Choice.SelectedIdx);
			// The model receives the pick as the int index 2, which TestModel casts and stores.
			Assert.Equal(Tuple.Create(true, (object)2), Model.Ends[0]);

			// Escape in the list cancels
			Assert.True(Tree.BeginEdit(Model["B"], 2, true));
			list.ListBoxPart.SelectedIndex = 0;
			Key(list.ListBoxPart, Keys.Escape);
			// Escape leaves the stored index at 2 and closes the drop-down.
			Assert.Equal(2, Model["B"].Choice.SelectedIdx);
			Assert.False(((GridDropDownEditPartControl)list.Control).DroppedDown);
		}

		[Fact]
		public void CellsNotEditableOrRefusedByTheModelAreNotEdited() {
			// Column 0 is TypeText without Editable, so no edit starts.
			Assert.False(Tree.BeginEdit(Model["B"], 0, true));
			Model.ValueFlags = CellFlags.TypeText;
			Assert.False(Tree.BeginEdit(Model["B"], 1, true));
			Model.ValueFlags |= CellFlags.Editable;
			Model.AllowEdit = false;
			// Even an editable cell is refused when the model's OnBeginEdit returns false.
			Assert.False(Tree.BeginEdit(Model["B"], 1, true));
			Tree.BeginEdit(Model["B"], 2, true);
			Assert.False(Tree.IsEditing);
			// Refused edits raise no events at all, not even Begin.
			Assert.Empty(edits);
		}

		[Fact]
		public void LosingFocusCancelsOnlyWhenAsked() {
			Tree.BeginEdit(Model["B"], 1, true);
			// By default the editor losing focus cancels the edit.
			Send(Editor, "OnLostFocus", EventArgs.Empty);
			Assert.False(Tree.IsEditing);

			Tree.CancelOnFocusLost = false;
			Tree.BeginEdit(Model["B"], 1, true);
			Send(Editor, "OnLostFocus", EventArgs.Empty);
			Assert.True(Tree.IsEditing);
			// With cancel on focus loss turned off, the edit stays open until the selection moves,
			// which cancels it.
			Tree.SelectNode(Model["C"], false);
			Assert.False(Tree.IsEditing);
			Assert.Equal(new[] { "Begin B", "Canceled B", "Begin B", "Canceled B" }, edits);
		}
	}
}
