/*
 * Computes a file's SHA-1 digest as uppercase hex text, reading the file through a buffered
 * stream.
 */
namespace branelor {
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;

	public class HashingUtils {
		/// <summary>
		/// Found at: http://stackoverflow.com/a/9763845.
		/// </summary>
		public static string GetSHA1HashForFile(string path) {
			var hash = "";
			// A missing file gives an empty string rather than an exception.
			if (File.Exists(path)) {
				using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read)) {
					using (var bufferedStream = new BufferedStream(stream)) {
						using (var sha1 = new SHA1Managed()) {
							byte[] toHash = sha1.ComputeHash(bufferedStream);
							var sb = new StringBuilder(2 * toHash.Length);
							foreach (byte b in toHash) {
								// X2 writes each byte as two uppercase hex digits, so the 20-byte
								// digest becomes 40 characters.
								sb.AppendFormat("{0:X2}", b);
							}
							hash = sb.ToString();
						}
					}
				}
			}
			return hash;
		} //end 'GetSHA1HashForFile' method.
	} //end 'HashingUtils' class.
} //end 'branelor' namespace.
