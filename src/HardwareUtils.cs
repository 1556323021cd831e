namespace branelor {
	using System;
	using System.Management;

	public class HardwareUtils {
		public static string CpuId {
			get {
				string cpuInfo = string.Empty;
				using (ManagementClass mc = new ManagementClass("win32_processor"))
				using (ManagementObjectCollection moc = mc.GetInstances()) {
					foreach (ManagementObject mo in moc) {
						// Only the first processor is read; a null processorID reads as empty.
						cpuInfo = (mo.Properties["processorID"].Value ?? "").ToString();
						break;
					}
				}
				if (cpuInfo != string.Empty) {
					return cpuInfo;
				}
				// Thrown only when the first processor reports an empty or missing ID, or none is enumerated.
				throw new ApplicationException("Could not get processor ID for this computer.");
			}
		} //end 'CpuId' property.

		/// <summary>
		/// Works fairly well, but doesn't survive some motherboard changes.  Still, it's fine for most things in a production environment.
		/// </summary>
		public static string MotherboardSerial {
			get {
				string serialNum = "";
				using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard"))
				using (ManagementObjectCollection information = searcher.Get()) {    //here we will get all 
														//hardware information which
														//win32 api support
					foreach (ManagementObject obj in information) {             //loop through all 
														//properties
						serialNum = ((string)obj["SerialNumber"] ?? "").Trim();
					}
				}
				return serialNum;
			}
		} //end 'MotherboardSerial' method.

		public static string NonGenericComputerSerial {
			get {
				string serialNum = string.Empty;
				using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS"))
				using (ManagementObjectCollection information = searcher.Get()) {
					foreach (ManagementObject obj in information) {	//here we will get all 
																	//hardware information which
																	//win32 api support
						serialNum = (obj["SerialNumber"] ?? "").ToString().Trim();
						// Only the first BIOS entry is used.
						break;
					}
				}
				// This placeholder text is compared case-insensitively and mapped to "" so callers
				// treat it like a missing serial.
				if (0 == string.Compare(serialNum, "SYSTEM SERIAL NUMBER", true)) { //Then this is a totally useless serial number for the purpose of "fingerprinting" a computer.
					serialNum = "";
				}
				return serialNum;
			}
		} //end 'NonGenericComputerSerial' property.
	} //end 'HardwareUtils' class.
}
