using System;
using System.Drawing;
using System.Windows.Forms;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

namespace BelneVel.KrcTreeGridLib {
	/// <summary>
	/// The model for a KRC tree cell.
	/// </summary>
	internal class TreeCellModel : GridStaticCellModel {
		/// <summary>
		/// Creates a new model for a KRC tree cell.
		/// </summary>
		/// <param name="grid">Owner of the model.</param>
		internal TreeCellModel(GridModel grid)
			: base(grid) {
			// Tree cells never float, so the prefix and text stay within their own column.
			AllowFloating = false;
		} // end of TreeCellModel()

		/// <see cref="GridCellModel.CreateRenderer"/>
		public override GridCellRendererBase CreateRenderer(GridControlBase control) {
			return new TreeCellRenderer(control, this);
		} // end of CreateRenderer()
	} // end of class TreeCellModel

	/// <summary>
	/// Controller for KRC tree cells. Basically, these cells are just usual
	/// text cells showing their value with some prepended tree prefix.
	/// </summary>
	internal class TreeCellRenderer : GridCellRenderer {
		#region Constructors and initialization
		/// <summary>
		/// Constructs a new renderer for a KRC tree cell.
		/// </summary>
		/// <param name="grid">Owner of the cell.</param>
		/// <param name="cellModel">Renderer model.</param>
		internal TreeCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
			: base(grid, cellModel) {
		} // end of TreeCellRenderer()
		#endregion

		#region Enumeration PrefixToken
		/// <summary>
		/// Contains token describing how to display tree prefix.
		/// </summary>
		enum PrefixToken {
			// the lower four bits uniquely define the token:
			Indent = 0,
			/// <summary>
			/// Token types 1 to 3 carry a button or leaf connector; the high bits are flags
			/// combined with |.
			/// </summary>
			Leaf = 1,
			Collapsed = 2,
			Expanded = 3,
			/// <summary>
			/// Set when the vertical line must continue down to a later sibling.
			/// </summary>
			Continue = 0x10,	// bit 2^4
			/// <summary>
			/// Set on top-level rows, which have no line coming in from above.
			/// </summary>
			First = 0x20,		// bit 2^5
		} // end of enumeration PrefixToken
		#endregion

		#region Drawing
		/// <see cref="GridStaticCellRenderer.OnDraw"/>
		protected override void OnDraw(Graphics graphics,
			Rectangle rcCell, int row, int column, GridStyleInfo cellStyle) {

			// ignore the header row
			if (rcCell.IsEmpty || row < 1)
				return;

			// look for tag
			TreeGridControl ctrl = GetTreeGridControl();
			// A null tag means the model has no row here, so nothing is drawn.
			RowTag tag = ctrl.GetRowTag(row - 1, false);
			if (tag == null)
				return;

			// some initializations
			int lPos = 0;   // space used so far
			Region clip = graphics.Clip;
			// The prefix and icon are clipped to the cell; the clip is restored before the base
			// text drawing.
			graphics.IntersectClip(rcCell);
			TreeStyle style = ctrl.TreeStyle;
			int iconW = ctrl.TreeIndentSize;

			// paint prefix of the tree
			bool lineOrButtons = (style & TreeStyle.Buttons) != 0 ||
				((int)style & 15) != 0;
			PrefixToken[] pat = MakePrefixTokens(row - 1,
				ctrl.RootVisible, lineOrButtons);
			Color colText = cellStyle.TextColor;
			for (int i = 0; i < pat.Length; i++) {
				Rectangle rcIcon = new Rectangle(rcCell.Left + i * iconW,
					rcCell.Top, iconW, rcCell.Height);
				DrawPrefixToken(graphics, rcIcon, pat[i], style, colText);
			} // end for
			// lPos now counts pixels taken by the prefix, e.g. 3 tokens at indent 16 give 48.
			lPos += pat.Length * iconW;

			// paint the image
			CellFlags flags = ctrl.Model.GetCellFlags(tag.Node, 0);
			if ((flags & CellFlags.HasImage) != 0) {
				Image image = ctrl.Model.GetImage(tag.Node, tag.State);
				if (image != null) {
					int w = image.Width;
					int h = image.Height;
					if (h > rcCell.Height) {
						w = (int)((double)image.Width * (double)rcCell.Height /
							image.Height + 0.5);
						h = rcCell.Height;
					} // end if
					// The image slot is at least as wide as the row height, so narrow icons still
					// line up text in a column.
					int w2 = Math.Max(w, h);
					int xAlign = rcCell.Left + lPos + imageOffs + w2 / 2;
					int yAlign = (rcCell.Top + rcCell.Bottom) / 2;
					graphics.DrawImage(image, xAlign - w / 2, yAlign - h / 2, w, h);
					lPos += w2 + imageOffs;
				} // end if
			} // end if

			// paint the inherited part
			graphics.Clip = clip;
			clip.Dispose();
			// If lPos exceeds the cell width the rest rectangle gets a negative width.
			Rectangle rcRest = new Rectangle(rcCell.Left + lPos, rcCell.Top,
				rcCell.Width - lPos, rcCell.Height);
			base.OnDraw(graphics, rcRest, row, column, cellStyle);
		} // end of OnDraw()
		#endregion

		#region Button clicking
		/// <see cref="GridCellModelBase.OnMouseDown"/>
		protected override void OnMouseDown(int row, int col, MouseEventArgs e) {
			base.OnMouseDown(row, col, e);
			if (row > 0 && col > 0) {
				OnCellClicked(row, col, e);
				Grid.RefreshRange(GridRangeInfo.Cell(row, col));   // repaint
			} // end if
		} // end of OnMouseDown()

		/// <see cref="GridStaticCellRenderer.OnHitTest"/>
		protected override int OnHitTest(int row, int col, MouseEventArgs e,
			IMouseController controller) {
			int rc = base.OnHitTest(row, col, e, controller);
			if (e.Button == MouseButtons.Left)
				rc = 3; // we want OnMouseDown to be called
			return rc;
		} // end of OnHitTest()

		/// <summary>
		/// Handles left clicks on a cell.
		/// </summary>
		private void OnCellClicked(int row, int col, MouseEventArgs e) {
			// determine position of prefix button
			TreeGridControl ctrl = GetTreeGridControl();
			if ((ctrl.TreeStyle & TreeStyle.Buttons) == 0)
				return;   // buttons are disabled
			// Leaf rows have no button, so clicks on them are ignored.
			RowTag tag = ctrl.GetRowTag(row - 1, false);  // -1 for header
			if (tag == null || tag.State == NodeState.Leaf)
				return;   // no button here
			Rectangle rcCell = GetCellBoundsCore(row, col);
			// Must match the token layout in MakePrefixTokens: with the root hidden every row
			// shifts one indent left.
			int depth = ctrl.RootVisible ? tag.Depth : tag.Depth - 1;
			int xAlign = rcCell.Left + depth * ctrl.TreeIndentSize +
				ctrl.TreeIndentSize / 2;
			int yAlign = (rcCell.Top + rcCell.Bottom) / 2;
			// The hit rectangle is the same box DrawPrefixToken paints, 2 * buttonSize2 pixels
			// square centred in the indent slot.
			Rectangle rcButton = new Rectangle(xAlign - buttonSize2,
				yAlign - buttonSize2, 2 * buttonSize2, 2 * buttonSize2);

			// determine if button was clicked
			if (!rcButton.Contains(e.X, e.Y))
				return;
			switch (tag.State) {
			case NodeState.Collapsed:
			case NodeState.CollapsedUnhandled:
				// expand subtree
				ctrl.ExpandRow(row - 1, true);    // -1 for header
				break;
			case NodeState.Expanded:
				// collapse subtree
				ctrl.ExpandRow(row - 1, false);   // -1 for header
				break;
			} // end switch
		} // end of OnCellClicked()
		#endregion

		#region Utility methods
		/// <summary>
		/// Creates the prefix pattern for a cell from its associated row tag.
		/// </summary>
		private PrefixToken[] MakePrefixTokens(int row,
			bool rootVisible, bool linesOrButtons) {
			TreeGridControl ctrl = GetTreeGridControl();
			RowTag tag = ctrl.GetRowTag(row, true);
			// One slot per ancestor level plus, with lines or buttons, one slot for the row's own
			// button; e.g. depth 2, root visible, buttons gives 3.
			int len = tag.Depth - (rootVisible ? 0 : 1) + (linesOrButtons ? 1 : 0);
			PrefixToken[] tokens = new PrefixToken[len];
			int i = len - 1;
			bool last = true;
			// Fills slots from right to left while walking up the parent chain, so the leftmost
			// slot belongs to the topmost ancestor.
			while (tag != null && i >= 0) {
				PrefixToken token = PrefixToken.Indent;
				if (last) {
					// show button
					if (linesOrButtons) {
						switch (tag.State) {
						case NodeState.Leaf:
							token = PrefixToken.Leaf;
							break;
						case NodeState.CollapsedUnhandled:
						case NodeState.Collapsed:
							token = PrefixToken.Collapsed;
							break;
						case NodeState.Expanded:
							token = PrefixToken.Expanded;
							break;
						} // end switch
					} // end if
				} // end if
				// must continue connection only if not last in list:
				if (!tag.IsLast)
					token |= PrefixToken.Continue;
				// With the root hidden, model row 1 is the first visible row and gets no incoming
				// line.
				if (tag.ParentRow < 0 || (!rootVisible && row == 1))
					token |= PrefixToken.First;
				tokens[i] = token;
				int iParent = tag.ParentRow;
				tag = iParent >= 0 ? ctrl.GetRowTag(iParent, true) : null;
				i--;
				last = false;   // only first icon belongs to key
			} // end while
			return tokens;
		} // end of MakePrefixTokens()

		/// <summary>
		/// Paints a prefix token.
		/// </summary>
		/// <param name="graphics">Graphics target.</param>
		/// <param name="rcIcon">Position rectangle.</param>
		/// <param name="token">Token to paint.</param>
		/// <param name="style">Prefix tree style.</param>
		/// <param name="col">Color to use.</param>
		private static void DrawPrefixToken(Graphics graphics, Rectangle rcIcon,
			PrefixToken token, TreeStyle style, Color col) {
			int xAlign = (rcIcon.Left + rcIcon.Right) / 2;
			int yAlign = (rcIcon.Top + rcIcon.Bottom) / 2;
			// Masks off the Continue and First flags, leaving the type 0 to 3.
			int tokenType = (int)token & 15;  // mask 0xF

			// draw lines
			bool button = (style & TreeStyle.Buttons) != 0 &&
				(tokenType == 2 || tokenType == 3);
			int lineStyle = (int)style & 15;  // mask 0xF
			if (lineStyle != 0) {
				// create pen
				using (Pen pen = new Pen(col, 1)) {
					// maybe make the pen dotted
					if (lineStyle == 1)
						pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

					// draw horizontal line
					if ((token & (PrefixToken)15) != 0) {
						// The horizontal connector starts at the button's right edge so it does
						// not cross the box.
						int left = button ? xAlign + buttonSize2 : xAlign;
						graphics.DrawLine(pen, left, yAlign, rcIcon.Right, yAlign);
					} // end if

					// draw first vertical line
					if ((tokenType == 0 && (token & PrefixToken.Continue) != 0) ||
						tokenType != 0 && (token & PrefixToken.First) == 0) {
						// Ancestor slots draw the upper line only while their subtree continues;
						// own-row slots draw it unless the row is top-level.
						int lower = button ? yAlign - buttonSize2 : yAlign;
						graphics.DrawLine(pen, xAlign, rcIcon.Top, xAlign, lower);
					} // end if

					// draw second vertical line
					if ((token & PrefixToken.Continue) != 0) {
						int upper = button ? yAlign + buttonSize2 : yAlign;
						graphics.DrawLine(pen, xAlign, upper, xAlign, rcIcon.Bottom);
					} // end if
				} // end using
			} // end if

			// draw the button
			if (button) {
				// create pen
				using (Pen pen = new Pen(col, 1)) {
					// draw surrounding rectangle
					graphics.DrawRectangle(pen, xAlign - buttonSize2, yAlign - buttonSize2,
						2 * buttonSize2, 2 * buttonSize2);

					// draw plus/minus cross
					graphics.DrawLine(pen, xAlign - crossSize2, yAlign,
						xAlign + crossSize2, yAlign);
					// Only collapsed nodes get the vertical stroke, turning minus into plus.
					if (tokenType == 2)
						graphics.DrawLine(pen, xAlign, yAlign - crossSize2,
							xAlign, yAlign + crossSize2);
				} // end using
			} // end if
		} // end of DrawPrefixToken()
		#endregion

		#region Internal data
		private static int buttonSize2 = 4;
		/// <summary>
		/// The cross is inset 2 pixels from the button edge on each side.
		/// </summary>
		private static int crossSize2 = buttonSize2 - 2;
		private static int imageOffs = 2;
		#endregion
	} // end of class TreeCellRenderer
} // end of namespace
