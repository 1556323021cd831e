/*
 * Static helpers that build HTTP requests with browser-style headers, check whether a URL answers
 * a HEAD request with 200, and download a page into a memory stream. The download follows
 * redirects by hand. GetPageTitle and GetMimeType both start from DownloadHtml, which builds every
 * hop with CreateWebRequest, and then inspect the returned bytes. The methods share no state apart
 * from the default timeout constant.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Numerics;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.ServiceModel.Syndication;
using System.Runtime.Serialization.Json;
using System.Data;
using System.Runtime.InteropServices;

using System.IO;
using System.Net;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Management;
using System.Text.RegularExpressions;

namespace branelor
{
	public static class WebUtils
	{
		/// <summary>
		/// Default timeout in milliseconds (10 s) for the optional timeoutMs parameters below.
		/// </summary>
		public const int DefaultHttpRequestTimeoutMs = 10000;

		/// <summary>
		/// An empty or whitespace user agent is replaced by a fixed default string, so a request
		/// never goes out without one.
		/// </summary>
		public static HttpWebRequest CreateWebRequest(string absUrl, string userAgent = "")
		{
			HttpWebRequest req = null;
			// The assertion runs only in Debug builds; in other builds an unusable URL reaches
			// Create and fails there.
			Debug.Assert(UriUtils.IsAbsUrl(absUrl, true), "HttpWebRequest.Create() requires an absolute URL.");
			req = (HttpWebRequest)HttpWebRequest.Create(absUrl);
			req.UserAgent = userAgent;
			if (string.IsNullOrWhiteSpace(req.UserAgent))
			{
				req.UserAgent = "Jane Doe's application";
			}
			req.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
			req.Headers.Add("Accept-Language", "en-US,en;q=0.5");
			req.Headers.Add("Accept-Encoding", "gzip, deflate");
			// Matches the Accept-Encoding header, so gzip or deflate bodies are already decoded
			// when the response stream is read.
			req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

			return req;
		}

		public static bool UrlExistsAsHttps(string urlAsHttp, int timeoutMs = DefaultHttpRequestTimeoutMs)
		{
			var urlAsHttps = Regex.Replace(urlAsHttp, @"^http://(.+)", "https://$1");
			return UrlExists(urlAsHttps, timeoutMs);
		}

		/// <summary>
		/// Redirects are followed automatically here, so the final response's status decides.
		/// Status codes that GetResponse treats as errors throw and end in the catch as false.
		/// </summary>
		public static bool UrlExists(string url, int timeoutMs = DefaultHttpRequestTimeoutMs)
		{
			try
			{
				//Creating the HttpWebRequest
				var request = WebRequest.Create(url) as HttpWebRequest;
				//Setting the Request method HEAD, you can also use GET too.
				request.Method = "HEAD";
				//Setting the Timeout
				request.Timeout = timeoutMs;
				//Getting the Web Response.
				using (var response = request.GetResponse() as HttpWebResponse)
				{
					//Returns TRUE if the Status code == 200
					return (response.StatusCode == HttpStatusCode.OK);
				}
			}
			//Any exception will returns FALSEs.
			catch { return false; }
		}

		/// <summary>
		/// Returns the body rewound to position 0, or null when urlParam does not parse or nothing
		/// was read. An error page such as a 404 body is returned too. The caller owns and disposes
		/// the stream.
		/// </summary>
		public static MemoryStream DownloadHtml(string urlParam, int timeoutMs = DefaultHttpRequestTimeoutMs, string userAgent = "", bool silent = false)
		{
			UriBranelor uriParam;
			if (UriBranelor.TryParse(urlParam, out uriParam) == false)
			{
				return null;
			}

			MemoryStream stream = null;
			HttpWebRequest req = null;
			HttpWebResponse resp = null;
			var copyToMemoryStream = new Func<Stream, MemoryStream>(s =>
			{
				var ms = new MemoryStream();
				s.CopyTo(ms);
				return ms;
			});

			try
			{
				var myCreateWebRequest = new Func<string, HttpWebRequest>(urlForFunc =>
				{
					#region do

					HttpWebRequest req2 = null;

					// The resolved URL is written back to the captured uriParam, so each hop
					// becomes the base for the next Location header.
					UriBranelor u = UriBranelor.EnsureAbsoluteUrlCanonicalized(urlForFunc, uriParam);
					if (u != null)
					{
						uriParam = u;
						req2 = WebUtils.CreateWebRequest(u.Url, userAgent);
						// Auto-redirect is off so each Location header comes back to the loop. The
						// timeout applies per hop, so the total time can reach timeoutMs times the
						// number of hops.
						req2.AllowAutoRedirect = false;
						req2.Timeout = timeoutMs;
						req2.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
					}

					#endregion
					return req2;
				});

				string location = "";
				string url = "";
				int redirects = 0;

				// The loop stops when a response has no Location header or the Location equals the
				// URL just requested. Past 50 redirects, as with automatic redirection, it fails.
				do
				{
					if (resp == null)
					{
						// First pass: there is no response yet, so the caller's URL is requested.
						url = urlParam;
					}
					else
					{
						// The 51st redirect throws; the WebException handler then finds no
						// Response and the method returns null.
						if (++redirects > 50)
							throw new WebException("Too many redirects from " + urlParam);
						url = location;
						// The previous response is closed before the next request so its
						// connection is released.
						resp.Close();
					}
					req = myCreateWebRequest(url);
					if (req != null)
					{
						// AllowAutoRedirect is off, so each Location header is followed here by
						// hand; relative targets are resolved against the URL just requested when
						// the next request is built.
						resp = (HttpWebResponse)req.GetResponse();
						location = resp.Headers[HttpResponseHeader.Location];
					}
				} while (location != null && location.Length > 0 && location != url);

				using (var s = resp.GetResponseStream())
				{
					stream = copyToMemoryStream(s);
				}
			}
			catch (WebException e)
			{
				// Error responses carry a body, which is returned in place of the normal page.
				if (e.Response != null)
				{
					using (e.Response)
						stream = copyToMemoryStream(e.Response.GetResponseStream());
				}
				if (e.InnerException != null)
					Debug.WriteLine(e.InnerException.Message);
			}
			catch (System.Threading.ThreadAbortException)
			{
				// Listed before the catch-all so a thread abort is never swallowed when silent is
				// true.
				throw;
			}
			catch (System.Exception)
			{
				if (silent == false)
					throw;
			}
			finally
			{
				if (resp != null) resp.Close();
			}

			// Rewound so the caller reads from the first byte.
			if (stream != null)
				stream.Position = 0;

			return stream;
		}//DownloadHtml()

		/// <summary>
		/// Returns the trimmed text of the first title element, or an empty string for a blank URL,
		/// a failed download, no match, or a web error.
		/// </summary>
		public static string GetPageTitle(string url, int timeoutMs = DefaultHttpRequestTimeoutMs, string userAgent = "")
		{
			string title = "";

			if (string.IsNullOrWhiteSpace(url) == false)
			{
				try
				{
					// Passing silent false lets non-web errors reach the catch below and be
					// logged.
					using (var html = WebUtils.DownloadHtml(url, timeoutMs, userAgent, false))
					{
						if (html != null)
						{
							html.Position = 0;

							// The lazy group stops at the first closing tag. Without Singleline,
							// "." excludes newlines, so title text containing a line break does
							// not match.
							Regex r = new Regex(@"<title>\s*(.+?)\s*</title>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
							int BUFFER = 2 * 1024;
							byte[] buffer = new byte[BUFFER];
							var s = "";
							// The bytes are decoded as UTF-8 whatever charset the page declares.
							var decoder = Encoding.UTF8.GetDecoder();
							int bytesRead = 0;
							while ((bytesRead = html.Read(buffer, 0, BUFFER)) > 0)
							{
								// The decoder keeps the first bytes of a multi-byte UTF-8
								// character split across two chunks until the rest arrives.
								var chars = new char[decoder.GetCharCount(buffer, 0, bytesRead)];
								decoder.GetChars(buffer, 0, bytesRead, chars, 0);
								// Text accumulates across 2 KB chunks, so a title split over a
								// chunk boundary still matches on the next pass.
								s += new string(chars);
								Match m = r.Match(s);
								if (m.Success)
								{
									title = m.Groups[1].Value;
									break;
								}
								// Reaching the end of the head without a title stops reading and
								// leaves the title empty.
								if (s.IndexOf("</head>", StringComparison.OrdinalIgnoreCase) >= 0)
								{
									break;
								}
							}
						}
					}
				}
				catch (WebException) { }
				catch (ThreadAbortException) { }
				catch (Exception e)
				{
					ralvidor.Log.Error(e, null, true, true, false, true);
				}
			}

			return title.Trim();

		}//GetPageTitle()


		/// <summary>
		/// please dispose of htmlStream
		/// </summary>
		public static string GetMimeType(string url, out MemoryStream htmlStream, int timeoutMs = DefaultHttpRequestTimeoutMs, string userAgent = "")
		{
			htmlStream = null;
			string mime = null;

			try
			{
				// Made inside the try, so an unrecognized URI prefix reaches its handler below.
				var req = WebUtils.CreateWebRequest(UriScheme.Canonicalize(url), userAgent);
				req.Timeout = 5000;
				if (req != null)
				{
					byte[] data = new byte[256];
					htmlStream = DownloadHtml(url, timeoutMs, userAgent, false);
					if (htmlStream != null)
					{
						// Only the first 256 bytes are sniffed; htmlStream is rewound for the caller.
						int bytesRead = htmlStream.Read(data, 0, data.Length);
						htmlStream.Position = 0;
						IntPtr ptrMimeType = IntPtr.Zero;
						try
						{
							WinApi.FindMimeFromData(
								0,
								null, //UrlFilename
								data,
								(UInt32)bytesRead,
								null,
								0,
								out ptrMimeType,
								0);

							mime = Marshal.PtrToStringUni(ptrMimeType);
						}
						catch (Exception) { }
						finally
						{
							// The string returned by the sniffer is freed with FreeCoTaskMem, even
							// if the conversion above threw.
							if (ptrMimeType != IntPtr.Zero)
								Marshal.FreeCoTaskMem(ptrMimeType);
						}
					}
				}
			}
			catch (WebException) { }
			catch (ThreadAbortException) { }
			catch (NotSupportedException e)
			{
				var errMsg = "The URI prefix is not recognized.";
				// Only this exact message is rethrown as an ApplicationException naming the URL.
				// Any other NotSupportedException is dropped and the fallback type is returned.
				if (e.Message == errMsg)
				{
					throw new ApplicationException(errMsg + ": " + url, e);
				}
			}
			catch (Exception e)
			{
				ralvidor.Log.Error(e, new StringKeyValueList() { new StringKeyValuePair("url", url) }, true, true, false, true);
			}
			return mime ?? "unknown/unknown";

		}//GetMimeType()

	}//class WebUtils
}//namespace branelor
