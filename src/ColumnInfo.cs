namespace BelneVel.KrcTreeGridLib {
	/// <summary>
	/// Specification of a tree grid column.
	/// </summary>
	public class ColumnInfo {
		#region Inner classes Fixed and Dynamic
		/// <summary>
		/// Specification of a tree grid column with fixed width.
		/// </summary>
		public class Fixed : ColumnInfo {
			/// <summary>
			/// Creates a new fixed column with the given properties.
			/// </summary>
			/// <param name="headerText">Header contents.</param>
			/// <param name="columnAlign">Cell contents alignment.</param>
			/// <param name="columnWidth">Column width in pixels.</param>
			public Fixed(string headerText, TextAlignment columnAlign,
				int columnWidth) : base(headerText, columnAlign) {
				// No range is enforced; a zero or negative width is stored as given.
				this.columnWidth = columnWidth;
			} // end of Fixed()

			/// <summary>
			/// Determines or sets the column width in pixels.
			/// </summary>
			public int ColumnWidth {
				get { return columnWidth; }
				set { columnWidth = value; }
			} // end of ColumnWidth()

			private int columnWidth;
		} // end of class Fixed

		/// <summary>
		/// Specification of a tree grid column with dynamic width.
		/// </summary>
		public class Dynamic : ColumnInfo {
			/// <summary>
			/// Creates a new dynamic column with the given properties.
			/// </summary>
			/// <param name="headerText">Header contents.</param>
			/// <param name="columnAlign">Cell contents alignment.</param>
			/// <param name="minWidth">Minimum column width in pixels.</param>
			/// <param name="weight">Column width weight.</param>
			public Dynamic(string headerText, TextAlignment columnAlign,
				int minWidth, double weight)
				: base(headerText, columnAlign) {
				// Neither value is validated; a zero weight is stored as given.
				this.minWidth = minWidth;
				this.weight = weight;
			} // end of Dynamic()

			/// <summary>
			/// Determines or sets the column's minimum width in pixels.
			/// </summary>
			public int MinWidth {
				get { return minWidth; }
				set { minWidth = value; }
			} // end of MinWidth()

			/// <summary>
			/// Determines or sets the column's width weight.
			/// </summary>
			public double Weight {
				get { return weight; }
				set { weight = value; }
			} // end of Weight()

			private int minWidth;
			private double weight;
		} // end of class Dynamic
		#endregion

		#region Properties
		/// <summary>
		/// Determines or sets the header text.
		/// </summary>
		public string HeaderText {
			get { return headerText; }
			set { headerText = value; }
		} // end of HeaderText()

		/// <summary>
		/// Determines or sets the alignment of the cell contents.
		/// </summary>
		public TextAlignment ColumnAlign {
			get { return columnAlign; }
			set { columnAlign = value; }
		} // end of ColumnAlign()
		#endregion

		#region Construction
		/// <summary>
		/// Internal constructor for inherited classes.
		/// </summary>
		/// <param name="headerText">Header contents.</param>
		/// <param name="columnAlign">Cell contents alignment.</param>
		protected ColumnInfo(string headerText, TextAlignment columnAlign) {
			// The header text may be null; it is stored unchanged.
			this.headerText = headerText;
			this.columnAlign = columnAlign;
		} // end of ColumnInfo()
		#endregion

		#region Internal data
		private string headerText;
		private TextAlignment columnAlign;
		#endregion
	} // end of class ColumnInfo
} // end of namespace
