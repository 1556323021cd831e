namespace branelor {
	using System;

	public static class EnumUtils {
		/// <summary>
		/// Works for bitflags or tests of pure literal equality (when there aren't bitflags).
		/// </summary>
		public static bool Has<T>(this Enum type, T value) {
			// The int casts only succeed for int-backed enums; any other underlying type throws
			// and is reported as false. A zero value always matches, since x & 0 == 0.
			try { return (((int)(object)type & (int)(object)value) == (int)(object)value); } catch { return false; }
		} //end 'Has' method.

		/// <summary>
		/// Returns true if values are exactly equal, otherwise returns false. Only interesting for zero values.
		/// </summary>
		public static bool Is<T>(this Enum type, T value) {
			// Unlike Has, this tells a zero value apart: None.Is(None) is true, Read.Is(None) is
			// false.
			try { return (int)(object)type == (int)(object)value; } catch { return false; }
		} //end 'Is' method.

		/// <summary>
		/// Justification for indicating failure with an exception: http://programmers.stackexchange.com/q/262051.
		/// </summary>
		public static T Add<T>(this Enum type, T value) {
			// Combines the two with bitwise OR, e.g. 1 | 4 gives 5; a non-int enum fails the cast
			// and is rethrown as ArgumentException.
			try { return (T)(object)((int)(object)type | (int)(object)value); } catch (Exception ex) { throw new ArgumentException(
				string.Format("Could not append value from enumerated type '{0}'.", typeof(T).Name), ex); }
		} //end 'Add' method.

		/// <summary>
		/// Justification for indicating failure with an exception: http://programmers.stackexchange.com/q/262051.
		/// </summary>
		public static T Remove<T>(this Enum type, T value) {
			// Clears the given bits with AND NOT, e.g. 7 & ~2 gives 5; clearing bits that are not
			// set leaves the value unchanged.
			try { return (T)(object)((int)(object)type & ~(int)(object)value); } catch (Exception ex) { throw new ArgumentException(
				string.Format("Could not remove value from enumerated type '{0}'.", typeof(T).Name), ex); }
		} //end 'Remove' method.

		/// <summary>
		/// Returns true only if one type contains any of the flags of another flag.  This is a ton better than Has because it allows type flags to 
		/// be subsets of the main flag, perfect for creating groups of flags, like "Protected Members" where internal, public, etc. don't matter.
		/// </summary>
		public static bool HasAnyFlags<T>(this Enum type, T value) {
			// Uses > 0, so a result whose sign bit is set reads as false, and a zero value never
			// matches anything.
			try { return (((int)(object)type & (int)(object)value) > 0); } catch { return false; }
		} //end 'HasAnyFlags' method.

	} //end 'EnumUtils' class.

} //end 'branelor' namespace.
