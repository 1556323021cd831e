namespace branelor {
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Net;
	using System.Net.Sockets;
	using System.Net.NetworkInformation;
	using System.IO;
	using System.Text.RegularExpressions;
	using System.Text;


	/// <summary>
	/// Utility class for networking stuff.
	/// </summary>
	public static class NetworkUtils {
		static string cachedPrivateIPAddress = "", cachedPublicIPAddress = "";

		/// <summary>
		/// Helps our application error handling system know when an Internet connection was lost, to eliminate redundancy reporting the same failure again and again on error reports.
		/// </summary>
		public static bool AlreadyDiscoveredNoLANConnection { get; private set; }

		/// <summary>
		/// Helps our application error handling system know when an Internet connection was lost, to eliminate redundancy reporting the same failure again and again on error reports.
		/// </summary>
		public static bool AlreadyDiscoveredNoInternetConnection { get; private set; }

		/// <summary>
		/// Determines whether some program is already listening on a particular port on the local machine by
		/// iterating through the list today's local listening ports, finding out if a port with a particular value is
		/// listed at all, whether on one address or on several (such as IPv4 and IPv6).
		/// Found at: http://www.codeproject.com/Articles/2129/Secrets-of-Windows-Sockets-Port-Lifetime.
		/// </summary>
		/// <param name="port"></param>
		/// <returns></returns>
		public static bool IsLocallyListeningOnPort(int port) {
			IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
			return ipGlobalProperties.GetActiveTcpListeners().Any(ep => ep.Port == port); //is there a listening port with an IP End Point having the requested port value?
		} //end 'IsLocallyListeningOnPort' method.


		/// <summary>
		/// Returns the first local IPv4 address found on a network interface that is up.
		/// <param name="hasChanged">Will be true the first time argument is used and when the returned IP address is different from what it was the time before.</param>
		/// <remarks>
		/// From http://stackoverflow.com/questions/17324281/how-to-calculate-the-broadcast-ip-address-of-the-local-machine#answer-24814740.
		/// </remarks>
		/// </summary>
		/// <returns></returns>
		public static string GetLocalIPv4(out bool hasChanged) {
			// Unknown is used here as a wildcard that matches every interface type.
			return GetLocalIPv4(NetworkInterfaceType.Unknown, out hasChanged);
		}
		public static string GetLocalIPv4(NetworkInterfaceType _type, out bool hasChanged) {
			//See: http://stackoverflow.com/questions/2261296/how-to-find-ip-address-all-interfaces-c-sharp
			//RTFM reference for declaration of NetworkInterfaceType: http://msdn.microsoft.com/en-us/library/system.net.networkinformation.networkinterface(v=vs.110).aspx

			string MY_IP_Address = "";
			NetworkInterface[] thisMachineNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
			foreach (NetworkInterface NI in thisMachineNetworkInterfaces) {
				if ((NetworkInterfaceType.Unknown == _type || NI.NetworkInterfaceType == _type) && NI.OperationalStatus == OperationalStatus.Up) {
					IPInterfaceProperties ip_properties = NI.GetIPProperties();
					foreach (UnicastIPAddressInformation i in ip_properties.UnicastAddresses) {
						if (i.Address.AddressFamily == AddressFamily.InterNetwork) { //if the IP code is IPV4
							try {
								using (var socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.IP)) {
									// Connecting a UDP socket sends no packet; it only makes the
									// OS choose a local endpoint. Port 65530 is arbitrary and is
									// needed only because Connect requires one.
									socket.Connect(i.Address, 65530); //You have to use a port number, so whatever number, it's going to be close enough.
									IPEndPoint endPoint = socket.LocalEndPoint as IPEndPoint;
									// Since the target is the interface's own address, the local
									// endpoint normally comes back as that same address.
									MY_IP_Address = endPoint.Address.ToString();
									break;
								}
							} catch {
								//We encountered some device with networking turned off.
							}
						}
					}
					if ("" != MY_IP_Address) {
						break;
					}
				}
			}

			// The cache starts as "", so a first call that finds an address reports true, while a
			// first call that finds nothing reports false.
			hasChanged = cachedPrivateIPAddress != MY_IP_Address;
			cachedPrivateIPAddress = MY_IP_Address;
			return MY_IP_Address;
		} //end 'GetLocalIPv4' method.


		/// <param name="publicIPHasChanged">Will be true the first time argument is used and when the returned IP address is different from what it was the time before.</param>
		/// <returns></returns>
		public static string GetPublicIpAddress(out bool publicIPHasChanged, int timeoutMs = WebUtils.DefaultHttpRequestTimeoutMs, bool clearCache = false) {
			// Clearing the cache forces a new lookup and also makes the change flag compare
			// against "".
			if (clearCache) cachedPublicIPAddress = "";
			string result = "";

			//Try to get the info from ipinfo.io, or else, the other services in the list.
			if ("" != cachedPublicIPAddress) {
				result = cachedPublicIPAddress;
			} else {
				Action<string> attempt = (string url) => {
					using (MemoryStream stream = WebUtils.DownloadHtml(url, timeoutMs)) {
						//WARNING: THIS CODE IS A TIMEBOMB. The url we use might not return just an IP Address, so, if we don't have something special to do here, then keep trying.
						//Download certain small files as ASCII instead of binary - http://stackoverflow.com/a/3496665.
						int bufferSize = 2048;
						var buffer = new byte[bufferSize];
						var totalDownloadedForIp = "";
						int count = 0;
						// Matches any dotted quad and does not check that each part is 0-255, so a
						// page containing other numbers can give a wrong result.
						Match m; Regex reIpAddress = new Regex(@"\s*(\d+\.\d+\.\d+\.\d+)\s*");
						while ((count = stream.Read(buffer, 0, bufferSize)) > 0) {
							// Chunks are appended before matching so an address split across two
							// reads is still found; decoding a chunk on its own can garble a
							// multi-byte character at the boundary.
							totalDownloadedForIp += Encoding.UTF8.GetString(buffer, 0, count);
							m = reIpAddress.Match(totalDownloadedForIp);
							if (m.Success && m.Groups.Count == 2) { //first one is overall match, second should be the capture group.
								result = m.Groups[1].ToString(); break;
							}
						} //end while

					}
				};
				//Custom attempts from the code above in a loop below, so that we keep trying in case the page was having issues responding to us or something...
				List<string> publicIpAddressChecks = new List<string> { 
					"http://ipinfo.io/ip", "http://bot.whatismyipaddress.com", "http://icanhazip.com", "https://api.ipify.org/",
				};
				// Services are tried in order until one yields an address. Only
				// NotSupportedException is caught, so a timeout or WebException from one service
				// stops the whole lookup.
				foreach (string url in publicIpAddressChecks) {
					try {
						attempt(url);
					} catch (NotSupportedException ex) { //http://stackoverflow.com/a/3496665.
						if("The URI prefix is not recognized." == ex.Message) {
							ralvidor.Log.Debug(ex.Message + " (" + url + ")", null, false, true, true, false, false, true);
						} else {
							ralvidor.Log.Error(ex, null, true, true, false, true);
						}
					}
					if ("" != result) {
						break;
					}
				}
			}
			// When every service fails, result is "", the cache is cleared and the flag reports a
			// change if an address was cached before.
			publicIPHasChanged = result != cachedPublicIPAddress;
			cachedPublicIPAddress = result;
			return result;
		} //end 'GetPublicIpAddress' method.

		/// <summary>
		/// WARNING: This doesn't work if we have VirtualBox installed on computer!  This could become a problem...
		/// So far, it seems to work reliably to determine whether the device is truly connected to the Internet, iff the "ConnectedToInternetByPingingGoogleDNS"
		/// is false.  But we could say, if either is false, then we assume no Internet connection - if connected to immediate LAN, then surely it's the only
		/// reason the computer wouldn't be able to ping the outside host.
		/// </summary>
		public static bool ConnectedToLAN {
			get {
				//http://stackoverflow.com/a/17368746
				bool ret = NetworkInterface.GetIsNetworkAvailable() && NetworkInterface.GetAllNetworkInterfaces().Where(face => face.OperationalStatus == OperationalStatus.Up &&
					face.NetworkInterfaceType != NetworkInterfaceType.Tunnel && face.NetworkInterfaceType != NetworkInterfaceType.Loopback).Select(face => face.GetIPv4Statistics()).Any(statistics => statistics.BytesReceived > 0 && statistics.BytesSent > 0);
				// The flag changes only on transitions, so it tracks the most recent result of
				// this property.
				if (false == ret && false == AlreadyDiscoveredNoLANConnection) {
					AlreadyDiscoveredNoLANConnection = true; //this keeps the logger from logging every network error as long as the Internet connection is lost.
				} else if (true == ret && true == AlreadyDiscoveredNoLANConnection) {
					AlreadyDiscoveredNoLANConnection = false;
				}
				return ret;
			}
		} //end 'ConnectedToLAN' property.

		/// <summary>
		/// See: http://stackoverflow.com/a/2031443.
		/// </summary>
		public static bool ConnectedToInternetByPingingGoogleDNS {
			get {
				bool ret;
				try {
					using (Ping pingSender = new Ping()) {
						// This pings google.com by name, so a DNS failure also counts as offline;
						// exceptions are turned into false.
						string host = "google.com";
						byte[] buffer = new byte[32]; //32 bytes is the default buffer size for Ping.Send
						int timeout = 1000;    // Wait 1 second for a reply (use shorter timeouts to avoid UI freeze)
						PingOptions pingOptions = new PingOptions();
						// Blocks the calling thread for up to the 1000 ms timeout.
						PingReply reply = pingSender.Send(host, timeout, buffer, pingOptions);
						ret = reply.Status == IPStatus.Success;
					}
				} catch (Exception) {
					ret = false;
				}

				if (false == ret && false == AlreadyDiscoveredNoInternetConnection) {
					AlreadyDiscoveredNoInternetConnection = true; //this keeps the logger from logging every network error as long as the Internet connection is lost.
				} else if (true == ret && true == AlreadyDiscoveredNoInternetConnection) {
					AlreadyDiscoveredNoInternetConnection = false;
				}
				return ret;
			}
		}

	} //end 'NetworkUtils' class
} //end 'branelor' namespace.
