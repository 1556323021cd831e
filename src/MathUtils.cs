namespace branelor {
	using System;
	using System.Linq;

	public static class MathUtils {
		private const string mathSymbols = "()+-*/^, .";

		public static int DistanceSquared(System.Drawing.Point pt1, System.Drawing.Point pt2) {
			// No overflow check: coordinate differences above about 46,340 overflow int.
			return (pt1.X - pt2.X) * (pt1.X - pt2.X) + (pt1.Y - pt2.Y) * (pt1.Y - pt2.Y);
		} //end 'DistanceSquared' method.

		/// <summary>
		/// Utterly unnecessary.
		/// </summary>
		public static int Max(params int[] args) {
			if (args.Length == 0) {
				throw new ArgumentException(typeof(MathUtils).FullName + " requires at least one argument.");
			}
			int max = args[0];
			for (int i = 1; i < args.Length; i++) {
				if (args[i] > max) max = args[i];
			}
			return max;
		} //end 'Max' method.


		/// <summary>
		/// Combination filter for non-nulls, nonempty (all space) strings and any possible start of input we would encounter interpreting math.
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static bool ShouldAttemptMathForInput(string text) {
			// Rejects a lone "." because it passes every character check below yet cannot be
			// evaluated.
			return !string.IsNullOrWhiteSpace(text) && text.Trim() != ".";
		} //end 'ShouldAttemptMathForInput' method.

		/// <summary>
		/// Composition of IsFirstCharMathChar with ContainsNonMathChars test. Checks that the string is made of digits and math symbols, but doesn't really check that the composition makes a real, complete math expression or whether the expression contains mismatched braces, etc.
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static bool CouldBeMathExpressionForming(string text) {
			// Both parts return false for null or whitespace, so the first check is the one that
			// rejects it.
			return IsFirstCharMathChar(text) && !ContainsNonMathChars(text);
		} //end 'CouldBeMathExpressionForming' method.

		public static bool ContainsNonMathChars(string text) {
			if (string.IsNullOrWhiteSpace(text)) return false;
			foreach (char ch in text) {
				// Spaces, commas and '.' are allowed, so "1, 2" passes; char.IsDigit also accepts
				// non-ASCII Unicode digits.
				if (false == char.IsDigit(ch) && false == mathSymbols.Contains(ch)) {
					return true;
				}
			}
			return false;
		} //end 'ContainsNonMathChars' method.

		public static bool IsFirstCharMathChar(string mathExpression) {
			// Only the first character is checked; a leading space fails even though
			// ContainsNonMathChars allows spaces.
			return !string.IsNullOrWhiteSpace(mathExpression) &&
				(mathExpression[0] == '.' || mathExpression[0] == '-' || mathExpression[0] == '+' || mathExpression[0] == '(' || (mathExpression[0] >= '0' && mathExpression[0] <= '9')); //true when str starts with any of those chars. That's the best I can manage matching a math expression.
		} //end 'IsFirstCharMathChar' method.
	} //end 'MathUtils' class.

} //end 'branelor' namespace.
