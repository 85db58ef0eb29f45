using System;
using System.Globalization;

namespace BelneVel.KrcTreeGridLib {
	/// <summary>
	/// Determines the validity of edited values. This class provides class
	/// methods to heuristically set the properties and value ranges of edited
	/// values, which offer useful defaults in most cases.
	/// </summary>
	public abstract class ValueChecker {
		#region Abstract methods
		/// <summary>
		/// Checks if the given input is a valid value.
		/// </summary>
		/// <param name="valInput">User input.</param>
		/// <returns><c>true</c> iff the input is valid.</returns>
		public abstract bool CheckValue(string valInput);

		/// <summary>
		/// Formats the given input to its normalized representation.
		/// </summary>
		/// <param name="valInput">User input.</param>
		/// <returns>The formatted value.</returns>
		public abstract string FormatValue(string valInput);
		#endregion

		#region Class methods
		/// <summary>
		/// Heuristically create a value checker for a given (natural, non-empty)
		/// start value and (optional, possibly empty) value range.
		/// </summary>
		/// <param name="val">Start value.</param>
		/// <param name="low">Smallest allowed value.</param>
		/// <param name="high">Greatest allowed value.</param>
		/// <returns>The value checker.</returns>
		public static ValueChecker CreateHeuristic(String val, String low, String high) {
			bool hasLow = low != null && low.Length > 0;
			bool hasHigh = high != null && high.Length > 0;
			// Without bounds the start value alone decides the checker type.
			if (!hasLow && !hasHigh)
				return CreateHeuristicUnchecked(val);
			ValueType[] types = { EstimateValueType(val),
				hasLow ? EstimateValueType(low) : ValueType.Unknown,
				hasHigh ? EstimateValueType(high) : ValueType.Unknown };
			// Double wins over Int if any of the three values looks like a double, e.g. "5", "0",
			// "2.5" gives a double range.
			for (int i = 0; i < 3; i++) {
				if (types[i] == ValueType.Double)
					return CreateDouble(low, high);
			} // end for
			for (int i = 0; i < 3; i++) {
				if (types[i] == ValueType.Int)
					return CreateInteger(low, high);
			} // end for
			// Reached when no value parses as a number; the bounds are then ignored.
			return new UncheckedString();
		} // end of CreateHeuristic()

		/// <summary>
		/// Heuristically create a value checker without any range for a given
		/// start value. Inappropriate objects within the unchecked boundaries
		/// are silently discarded.
		/// </summary>
		/// <param name="val">The start value.</param>
		/// <returns>The value checker.</returns>
		public static ValueChecker CreateHeuristicUnchecked(String val) {
			switch (EstimateValueType(val)) {
				case ValueType.Int:
					return new UncheckedInt();
				case ValueType.Double:
					return new UncheckedDouble();
				default:
					return new UncheckedString();
			} // end switch
		} // end of CreateHeuristicUnchecked()

		/// <summary>
		/// Creates a value checker for a given type. The type can be either a primitive type
		/// or a string. Inappropriate objects within the unchecked boundaries
		/// and within range are silently discarded.
		/// </summary>
		/// <param name="valueType">The type of the start value.</param>
		/// <param name="low">The smallest allowed value.</param>
		/// <param name="high">The greatest allowed value.</param>
		/// <returns>The value checker.</returns>
		public static ValueChecker CreateTyped(Type valueType, String low, String high) {
			// Only Int32 and Double are range checked; every other type, such as Int64 or Decimal,
			// accepts any string.
			TypeCode code = Type.GetTypeCode(valueType);
			switch (code) {
			case TypeCode.Int32:
				return CreateInteger(low, high);
			case TypeCode.Double:
				return CreateDouble(low, high);
			default:
				return new UncheckedString();
			} // end switch
		} // end of CreateTyped()
		#endregion

		#region Parsing utilities
		/// <summary>
		/// Tests if the input string matches the given regular expression.
		/// </summary>
		/// <param name="input">User input.</param>
		/// <param name="pattern">Regular expression Perl syntax.</param>
		/// <returns><c>true</c> iff the input string matches the pattern.</returns>
		public static bool MatchesRegex(String input, String pattern) {
			if (input == null)
				throw new ArgumentNullException("input");
			if (pattern == null)
				throw new ArgumentNullException("pattern");
			String trimmed = input.Trim();
			if (trimmed.Length == 0)
				return false;
			System.Text.RegularExpressions.Match match =
				System.Text.RegularExpressions.Regex.Match(trimmed, pattern);
			// The match must cover the whole trimmed input; a partial match such as "12" inside
			// "12a" fails.
			return match != null && match.Index == 0 && match.Length == trimmed.Length;
		} // end of MatchesRegex()

		/// <summary>
		/// Parses the given input to an integer value.
		/// </summary>
		/// <param name="input">User input.</param>
		/// <param name="val">Integer value.</param>
		/// <returns><c>true</c> iff successful.</returns>
		public static bool ParseInt(String input, out int val) {
			val = 0;
			// Accepts only an optional minus and digits, so "+5", "1e3" and thousands separators
			// are rejected.
			if (!MatchesRegex(input, "[-]?[0-9]+"))
				return false;
			try {
				// Values beyond Int32 range pass the regex but throw OverflowException, reported
				// here as false.
				val = Int32.Parse(input, NumberFormatInfo.InvariantInfo);
				return true;
			} catch (FormatException) {
			} catch (OverflowException) {
			} // end try-catch
			return false;
		} // end of ParseInt()

		/// <summary>
		/// Parses the given input to an double value.
		/// </summary>
		/// <param name="input">User input.</param>
		/// <param name="val">Double value.</param>
		/// <returns><c>true</c> iff successful.</returns>
		public static bool ParseDouble(String input, out double val) {
			val = 0.0;
			// A decimal point requires digits after it, so "5." and ".5" are rejected; exponents
			// are never accepted.
			if (!MatchesRegex(input, "[-]?[0-9]+([.][0-9]+)?"))
				return false;
			try {
				val = Double.Parse(input, NumberFormatInfo.InvariantInfo);
				// Rejects infinity so out-of-range inputs are not accepted.
				return !Double.IsNaN(val) && !Double.IsInfinity(val);
			} catch (FormatException) {
			} catch(OverflowException) {
			} // end try-catch
			return false;
		} // end of ParseDouble()
		#endregion

		#region Internal class UncheckedString
		/// <summary>
		/// Value checker accepting any string.
		/// </summary>
		public class UncheckedString : ValueChecker {
			/// <see cref="ValueChecker.CheckValue"/>
			public override bool CheckValue(string valInput) {
				return true;
			} // end of CheckValue()

			/// <see cref="ValueChecker.FormatValue"/>
			public override string FormatValue(string valInput) {
				if (valInput == null)
					throw new ArgumentNullException("valInput");
				// Any input is accepted; only leading and trailing white space is removed.
				return valInput.Trim();
			} // end of FormatValue()
		} // end of class UncheckedString
		#endregion

		#region Internal class UncheckedInt
		/// <summary>
		/// Creates an unchecked integer value checker.
		/// </summary>
		public class UncheckedInt : ValueChecker {
			/// <see cref="ValueChecker.CheckValue"/>
			public override bool CheckValue(string valInput) {
				int val;
				return ParseInt(valInput, out val);
			} // end of CheckValue()

			/// <see cref="ValueChecker.FormatValue"/>
			public override string FormatValue(string valInput) {
				int val;
				// Invalid input leaves val at 0, so it is formatted as "0".
				ParseInt(valInput, out val);
				return val.ToString(NumberFormatInfo.InvariantInfo);
			} // end of FormatValue()
		} // end of class UncheckedInt
		#endregion

		#region Internal class RangeCheckedInt
		/// <summary>
		/// Creates a range checked integer value checker.
		/// </summary>
		public class RangeCheckedInt : UncheckedInt {
			/// <summary>
			/// Creates an integer value checker with the given range.
			/// </summary>
			/// <param name="min">Minimum value.</param>
			/// <param name="max">Maximum value.</param>
			public RangeCheckedInt(int min, int max) {
				this.min = min;
				this.max = max;
			} // end of initialization

			/// <see cref="ValueChecker.CheckValue"/>
			public override bool CheckValue(string valInput) {
				int val;
				// The range is inclusive at both ends.
				return ParseInt(valInput, out val) && val >= min && val <= max;
			} // end of CheckValue()

			private int min;
			private int max;
		} // end of RangeCheckedInt
		#endregion

		#region Internal class UncheckedDouble
		/// <summary>
		/// Creates an unchecked double value checker.
		/// </summary>
		public class UncheckedDouble : ValueChecker {
			/// <see cref="ValueChecker.CheckValue"/>
			public override bool CheckValue(string valInput) {
				double val;
				return ParseDouble(valInput, out val);
			} // end of CheckValue()

			/// <see cref="ValueChecker.FormatValue"/>
			public override string FormatValue(string valInput) {
				double val;
				// Invalid input leaves val at 0.0, so it is formatted as "0".
				ParseDouble(valInput, out val);
				return val.ToString(NumberFormatInfo.InvariantInfo);
			} // end of FormatValue()
		} // end of class UncheckedDouble
		#endregion

		#region Internal class RangeCheckedDouble
		/// <summary>
		/// Creates a range checked double value checker.
		/// </summary>
		public class RangeCheckedDouble : UncheckedDouble {
			/// <summary>
			/// Creates a double value checker with the given range.
			/// </summary>
			/// <param name="min">Minimum value.</param>
			/// <param name="max">Maximum value.</param>
			public RangeCheckedDouble(double min, double max) {
				this.min = min;
				this.max = max;
			} // end of initialization

			/// <see cref="ValueChecker.CheckValue"/>
			public override bool CheckValue(string valInput) {
				double val = 0;
				// The range is inclusive at both ends.
				return ParseDouble(valInput, out val) && val >= min && val <= max;
			} // end of CheckValue()

			private double min;
			private double max;
		} // end of RangeCheckedDouble
		#endregion

		#region Enumeration ValueType
		private enum ValueType {
			Unknown, Int, Double
		} // end of ValueType
		#endregion

		#region Utility methods
		/// <summary>
		/// Tests a value to find out it's type if possible.
		/// </summary>
		private static ValueType EstimateValueType(String val) {
			int intRes;
			// Int is tested first because every integer string also matches the double pattern.
			if (ParseInt(val, out intRes))
				return ValueType.Int;
			double dblRes;
			if (ParseDouble(val, out dblRes))
				return ValueType.Double;
			return ValueType.Unknown;
		} // end of EstimateValueType()

		/// <summary>
		/// Creates an integer value checker using the given range.
		/// </summary>
		private static ValueChecker CreateInteger(String low, String high) {
			bool hasLow = low != null && low.Length > 0;
			bool hasHigh = high != null && high.Length > 0;
			if (!hasLow && !hasHigh)
				return new UncheckedInt();
			int iLow;
			// A bound that is missing or does not parse becomes open, e.g. low "abc", high "10"
			// gives Int32.MinValue to 10.
			if (!hasLow || !ParseInt(low, out iLow))
				iLow = Int32.MinValue;
			int iHigh;
			if (!hasHigh || !ParseInt(high, out iHigh))
				iHigh = Int32.MaxValue;
			return new RangeCheckedInt(iLow, iHigh);
		} // end of CreateInteger()

		/// <summary>
		/// Creates a double value checker using the given range.
		/// </summary>
		private static ValueChecker CreateDouble(String low, String high) {
			bool hasLow = low != null && low.Length > 0;
			bool hasHigh = high != null && high.Length > 0;
			if (!hasLow && !hasHigh)
				return new UncheckedDouble();
			double dLow;
			// A bound that is missing or does not parse becomes open at Double.MinValue or
			// Double.MaxValue.
			if (!hasLow || !ParseDouble(low, out dLow))
				dLow = Double.MinValue;
			double dHigh;
			if (!hasHigh || !ParseDouble(high, out dHigh))
				dHigh = Double.MaxValue;
			return new RangeCheckedDouble(dLow, dHigh);
		} // end of CreateDouble()
		#endregion
	} // end of class ValueChecker
} // end of namespace
