/*
 * Holds a pair of strings fixed at construction, plus a plain list type for such pairs.
 */
namespace branelor
{
	public class StringKeyValuePair
	{
		public StringKeyValuePair(string key, string value)
		{
			Key = key;
			Value = value;
		}

		public readonly string Key;
		public readonly string Value;
	}

	public class StringKeyValueList : System.Collections.Generic.List<StringKeyValuePair>
	{
	}
}
