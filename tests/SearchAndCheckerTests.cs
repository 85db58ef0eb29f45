/*
 * Exercises TreeGridSearch over the fixture's tree, and ValueChecker and ListCellData on their
 * own. Search tests check the row and column found, and that the match is selected and made
 * visible. Checker tests cover which checker kind is picked from a value and its bounds, inclusive
 * range checks, formatting, and strict number parsing.
 */
using BelneVel.KrcTreeGridLib;
using Xunit;

namespace KrcTreeGridLib.Tests {
	public class SearchTests : GridFixture {
		[Fact]
		public void SearchFindsSelectsAndWrapsAround() {
			Tree.SetModel(Model, false);
			TreeGridSearch search = new TreeGridSearch(Tree);

			// ignoring case, the hidden row found is selected and shown
			TreeGridSearch.Result found = search.Search(0, " a1X ");
			// The pattern matches A1x even with spaces around it and different case. A1x sits
			// under collapsed A1 and is shown once found.
			Assert.Equal(Row("A1x"), found.Row);
			Assert.Equal(0, found.Column);
			Assert.Same(Model["A1x"], Tree.SelectedNode);
			Assert.True(Tree.IsVisibleNode(Model["A1x"]));

			search.IgnoreCase = false;
			// Case-sensitive, nothing matches. The result is null and the selection stays put.
			Assert.Null(search.Search(0, "a1X"));
			Assert.Same(Model["A1x"], Tree.SelectedNode);

			// upwards from A: the root, then round to the end, up to B's value
			search.Mode = TreeGridSearch.SearchMode.EndsWith;
			search.Direction = TreeGridSearch.SearchDir.Up;
			found = search.Search(Row("A"), "2");
			// Upwards from A, root does not end in "2", so the search wraps to the last row, C,
			// then reaches B. B's name fails and its value "2" matches in column 1.
			Assert.Equal(Row("B"), found.Row);
			Assert.Equal(1, found.Column);

			search.ExcludedColumns.Add(1);
			// With column 1 excluded, B is skipped, and A2 matches on its name.
			Assert.Equal(Row("A2"), search.Search(Row("A"), "2").Row);

			// a list cell's chosen item, searched on from the row after the selection
			search.Mode = TreeGridSearch.SearchMode.Equals;
			search.Direction = TreeGridSearch.SearchDir.Down;
			Model["C"].Choice.SelectedIdx = 2;
			// Without a start row, the search begins after the selection. C matches in column 2
			// because its list cell's chosen item is now "blue".
			found = search.Search("blue");
			Assert.Equal(Row("C"), found.Row);
			Assert.Equal(2, found.Column);
		}
	}

	public class ValueCheckerTests {
		[Fact]
		public void HeuristicsPickTheCheckerFromValueAndRange() {
			// A whole number with empty or null bounds gets an int checker without a range.
			Assert.IsType<ValueChecker.UncheckedInt>(ValueChecker.CreateHeuristic("5", "", null));
			Assert.IsType<ValueChecker.UncheckedDouble>(ValueChecker.CreateHeuristic("5.5", null, ""));
			Assert.IsType<ValueChecker.UncheckedString>(ValueChecker.CreateHeuristic("five", "", ""));
			Assert.IsType<ValueChecker.RangeCheckedInt>(ValueChecker.CreateHeuristic("5", "0", "10"));
			// One fractional bound turns an int value's checker into a double range.
			Assert.IsType<ValueChecker.RangeCheckedDouble>(ValueChecker.CreateHeuristic("5", "0", "2.5"));
			Assert.IsType<ValueChecker.UncheckedString>(ValueChecker.CreateHeuristic("a", "b", "c"));
			Assert.IsType<ValueChecker.RangeCheckedInt>(ValueChecker.CreateTyped(typeof(int), "1", ""));
			// A typed int gets a range even with one empty bound. Long is not a handled type, so
			// it falls back to string.
			Assert.IsType<ValueChecker.UncheckedString>(ValueChecker.CreateTyped(typeof(long), "1", "2"));
		}

		[Fact]
		public void RangesIncludeTheirEndsAndOpenOnABadBound() {
			ValueChecker ints = ValueChecker.CreateHeuristic("5", "0", "10");
			Assert.True(ints.CheckValue("0"));
			// Both ends count, and surrounding spaces are ignored.
			Assert.True(ints.CheckValue(" 10 "));
			Assert.False(ints.CheckValue("11"));
			Assert.False(ints.CheckValue("2.5"));
			// Formatting trims the text and drops leading zeros.
			Assert.Equal("7", ints.FormatValue(" 007 "));

			ValueChecker doubles = ValueChecker.CreateHeuristic("1.5", "x", "2.5");
			// The unparsable lower bound leaves the range open below, while the upper bound 2.5
			// still holds.
			Assert.True(doubles.CheckValue("-1000000"));
			Assert.False(doubles.CheckValue("2.51"));
			// Text that is not a number formats as "0".
			Assert.Equal("0", doubles.FormatValue("abc"));
			Assert.Equal("trim me", ValueChecker.CreateHeuristicUnchecked("s").FormatValue(" trim me "));
		}

		[Fact]
		public void ParsingRefusesWhatIsNotAPlainNumber() {
			int i;
			double d;
			Assert.True(ValueChecker.ParseInt(" -42 ", out i));
			Assert.Equal(-42, i);
			// A plus sign, an exponent, a thousands separator, trailing letters, empty or blank
			// text, and values past the int range are all refused.
			foreach (string bad in new[] { "+5", "1e3", "1,000", "12a", "", "   ", "99999999999" })
				Assert.False(ValueChecker.ParseInt(bad, out i), bad);
			Assert.True(ValueChecker.ParseDouble("-2.25", out d));
			Assert.Equal(-2.25, d);
			// A decimal point needs digits on both sides. A 1 followed by 400 zeros is beyond the
			// double range.
			foreach (string bad in new[] { "5.", ".5", "1e3", "2,5", "1" + new string('0', 400) })
				Assert.False(ValueChecker.ParseDouble(bad, out d), bad);
		}

		[Fact]
		public void ListCellDataSelectedItemFollowsTheIndex() {
			ListCellData data = new ListCellData(new[] { "a", "b" }, 1);
			Assert.Equal("b", data.SelectedItem);
			data.SelectedItem = "x";
			// An item missing from the list sets the index to -1, and the item reads back as null.
			Assert.Equal(-1, data.SelectedIdx);
			Assert.Null(data.SelectedItem);
			data.SelectedIdx = 5;
			// An index past the list's end also reads back as a null item.
			Assert.Null(data.SelectedItem);
			data.Items = null;
			data.SelectedItem = "a";
			Assert.Equal(-1, data.SelectedIdx);
		}
	}
}
