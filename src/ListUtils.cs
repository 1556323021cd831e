namespace branelor {
	using System.Collections.Generic;
	using System.Text;

	public static class ListUtils {
		public static string ToCSV<T>(this List<T> list, char quoteChar = '\0') {
			var sb = new StringBuilder();
			foreach (var item in list) {
				// '\0' means no quoting; quote characters inside an item are not escaped.
				if (quoteChar != '\0') sb.Append(quoteChar);
				sb.Append(item.ToString());
				if (quoteChar != '\0') sb.Append(quoteChar);
				sb.Append(',');
			}
			// Removes the trailing comma; an empty list gives "".
			if (sb.Length > 0) sb.Remove(sb.Length - 1, 1);
			return sb.ToString();
		} //end 'ToCSV' method.

		/// <summary>
		/// Returns true when the list contains an item for which calling that item's .ToString() method
		/// gives a result exactly equal to the contents of `findMe` using `string.Compare(foo.ToString(), findMe, ignoreCase)`.
		/// </summary>
		public static bool Contains<T>(this List<T> list, string findMe, bool ignoreCase) {
			foreach (T item in list) {
				// A null item throws on ToString.
				if (string.Compare(item.ToString(), findMe, ignoreCase) == 0) {
					return true;
				}
			}
			return false;
		} //end 'Contains' method.
	} //end 'ListUtils' class.
} //end 'branelor' namespace.
