namespace branelor {
	using System;
	using System.Collections.Generic;

	public class JsonUtils {
		/// <summary>
		/// Extracts strings of the form `name(value)`, e.g. `<em>OnPropertyClick(this.id)</em>` gives the name `OnPropertyClick` and the value `this.id`.
		/// The last character of the input is assumed to be the closing parenthesis.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool ExtractFunction(string input, out string name, out string value) {
			bool ret = false; name = value = "";

			// A null input throws here.
			if (input.Length < 3) return ret;

			var openIdx = input.IndexOf('(');
			if (openIdx == -1 || openIdx == input.Length - 1) return ret;
			name = input.Substring(0, openIdx);
			// The length excludes the name, '(' and the final character, e.g. "f(ab)": 5 - 1 - 2 =
			// 2 gives "ab". A missing ')' drops the last character of the value instead.
			value = input.Substring(openIdx + 1, input.Length - name.Length - 2);
			ret = true;
			return ret;
		} //end 'ExtractFunction' method.

		/// <summary>
		/// Takes strings of the form `['123', "aBc", [1, 2]]` and returns: `{ "123", "aBc", "[1, 2]" }`.  Values must be quoted string literals or bracketed containers
		/// (of arbitrary depth); extraction stops at the first value that is neither.  `\"` or `\'` escape `"` or `'` within a string literal.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="boundingBracket"></param>
		/// <param name="values"></param>
		/// <returns></returns>
		public static bool ExtractCsvs(string input, char boundingBracket, out List<string> values)
		{
			bool ret = false; values = new List<string>();

			if (input.Length < 2)
				return ret;
			// Only the outer bracket pair is stripped; boundingBracket is never checked against
			// it.
			string inside = input.Substring(1, input.Length - 2);
			string value;
			// Stops at the first token that is neither quoted nor bracketed, but still returns
			// true with the values collected so far.
			while (extractFirstCsvValue(ref inside, out value))
			{
				values.Add(value);
			} //end while-loop extracting values
			ret = true;
			return ret;
		} //end 'ExtractCsvs' method.

		/// <param name="input"></param>
		/// <param name="offset"></param>
		/// <returns>Returns the requested item, or "", while returning true always unless the input was too short.</returns>
		public static bool ExtractOne(string input, int offset, out string value) {
			bool ret = false; value = "";

			// "[]" is treated as too short, while "[x]" works; an offset beyond the token count
			// leaves value as "" but still returns true.
			if (input.Length <= 2) return ret;
			var allButBrackets = input.Substring(1, input.Length - 2);
			List<string> tokens; List<int> tokenOffsets;
			StringUtils.Tokenize(allButBrackets, out tokens, out tokenOffsets, ",", false, true, true, false, false);
			if (tokens.Count > offset) value = tokens[offset];
			ret = true;
			return ret;
		} //end 'ExtractOne' method.

		//used by the 'ExtractCsvs' method.
		private static bool extractFirstCsvValue(ref string input, out string value)
		{
			bool ret = false;
			input = input.Trim();
			value = "";

			if (input.Length < 2)
				return ret;

			char boundingChar = input[0];
			int i = 1;
			int len = input.Length;

			switch (boundingChar)
			{
				case '\'':
				case '"':
					//extract bounded by boundingBracket(either ' or ")
					for (i = 1; i < len; i++)
					{
						// A quote counts as escaped when the previous character is a backslash.
						// The backslash itself stays in the value, and a value ending in \\ cannot
						// close.
						if (input[i] == boundingChar && !(i > 0 && input[i - 1] == '\\'))
							break;

						value += input[i].ToString();
					}
					ret = true;
					break;

				case '(':
				case '[':
				case '{':
					//extract bounded by boundingBracket variants( () [] {} )
					value += input[0].ToString();
					int num = 1;
					// Counts nesting depth of the same bracket kind only; other bracket kinds
					// inside are copied without being tracked.
					for (i = 1; i < len && num > 0; i++)
					{
						var c = input[i];
						if (c == boundingChar)
							num += 1;
						if (c == CharUtils.ComplementaryBracket(boundingChar))
							num -= 1;

						value += c.ToString();
					}
					ret = true;
					break;
			}

			//remove seperator and edges
			if (i < len && (input[i] == boundingChar || input[i] == CharUtils.ComplementaryBracket(boundingChar)))
			{
				i++;
			}
			if (i < len && input[i] == ',')
			{
				i++;
			}

			// Any other first character leaves ret false and i = 1, so the loop in ExtractCsvs
			// stops.
			input = input.Substring(i);
			return ret;
		} //end 'extractFirstCsvValue' method.
	} //end 'JsonUtils' class.

} //end 'branelor' namespace.
