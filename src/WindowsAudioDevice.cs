/*
 * Models Windows audio devices read through PowerShell and keeps a process-wide cache of them.
 * RefreshAllFromSystem runs a script that loads the device module, installing it for the current
 * user if loading fails. The script then exports the device list to a temporary CSV, and the cache
 * is rebuilt from that file, keyed by device ID. All hands callers clones of the cached devices
 * under the same lock, so their edits to IsDefault or other settable fields never reach the cache.
 * Select runs the same preparation script and then passes this device's ID to set-audiodevice.
 */
using branelor.Utils;
using System;
using System.Linq;

// Relies on the AudioDeviceCmdlets PowerShell module, which is installed on demand.
//
namespace branelor
{
    public class WindowsAudioDevice
    {
        public int Index { get; protected set; }
        public bool IsDefault { get; set; }
        public bool IsDefaultCommunication { get; set; }
        public string ID { get; protected set; }
        public string Name { get; protected set; }
        public string Device { get; protected set; }
        public string TypeName { get; protected set; }

        /// <summary>
        /// Protected, so instances come only from the CSV reader, the saved-info factory, Clone or
        /// a subclass.
        /// </summary>
        protected WindowsAudioDevice() { }

        // Used when we have info on a saved device (e.g. when rolling back), and are creating
        // a new device to act as a place-holder for behaviours of that saved device
        //
        public static WindowsAudioDevice CreateMissingDeviceFromSavedInfo(string id, string name, string typeName)
        {
            var device = new WindowsAudioDevice
            {
                ID = id,
                Name = name,
                TypeName = typeName
            };

            // Index -1 marks a device with no place in the system's list; Device stays null and
            // IsDefaultCommunication false.
            device.Index = -1;
            device.IsDefault = false;

            return device;
        }

        /// <summary>
        /// Copies all seven properties into a new object; the strings are shared, which is harmless
        /// since strings cannot change.
        /// </summary>
        public WindowsAudioDevice Clone()
        {
            return new WindowsAudioDevice
            {
                Index = this.Index,
                IsDefault = this.IsDefault,
                IsDefaultCommunication = this.IsDefaultCommunication,
                ID = this.ID,
                Name = this.Name,
                Device = this.Device,
                TypeName = this.TypeName
            };
        }

        /// <summary>
        /// Declared before the preparation code because static initializers run in text order;
        /// placed after it, the name would still be null when concatenated, and the script would
        /// name no module.
        /// </summary>
        private static readonly string powerShellModuleName = "AudioDeviceCmdlets";
        /// <summary>
        /// Clears $error so that only a failed import triggers installation; marking the gallery as
        /// trusted lets Install-Module run without asking for confirmation.
        /// </summary>
        private static readonly string powerShellModulePreparationCode =
            @"
                    $error.clear()
			        Import-Module '" + powerShellModuleName + @"' -ErrorAction SilentlyContinue
			        If($error) {
				        echo 'Installing " + powerShellModuleName + @"...';
				
				        Install-PackageProvider NuGet -Force -Scope CurrentUser;
				        Set-PSRepository PSGallery -InstallationPolicy Trusted
				        Install-Module " + powerShellModuleName + @" -Repository PSGallery -Scope CurrentUser
			        }
                ";

        public static void RefreshAllFromSystem()
        {
            lock(_lock)
            {
                // A relative path, so the file lands in the process's current directory; any old
                // copy is deleted first so that a failed export is not mistaken for fresh data.
                var csvPath = "audio-devices.csv";

                try
                {
                    if (System.IO.File.Exists(csvPath))
                        System.IO.File.Delete(csvPath);

                    var powerShell =
                        powerShellModulePreparationCode +
                        @"
			                get-audiodevice -list | export-csv -notypeinformation -path '" + csvPath + @"';
		                ";

                    PowerShellExecutor.Execute(powerShell);

                    // If the script produced no file, the cache keeps its previous devices.
                    if (System.IO.File.Exists(csvPath))
                    {
                        _all.Clear();

                        var lines = System.IO.File.ReadAllLines(csvPath);

                        // Starts at 1 to skip the header row that export-csv writes. A malformed
                        // line makes FromCsv throw after the cache was cleared, leaving only the
                        // devices read before it.
                        for (int i = 1; i < lines.Length; i++)
                        {
                            var device = FromCsv(lines[i]);
                            // A duplicate ID keeps the last device exported under it.
                            _all[device.ID] = device;
                        }
                    }
                }
                finally
                {
                    // Runs even when the script or the parsing throws, so no temporary file is
                    // left behind.
                    if (System.IO.File.Exists(csvPath))
                        System.IO.File.Delete(csvPath);
                }
            }
        }

        private static readonly object _lock = new object();

        /// <summary>
        /// Read and replaced only under _lock; callers receive copies, never this instance.
        /// </summary>
        private static WindowsAudioDeviceCollection _all = new WindowsAudioDeviceCollection();
        public static WindowsAudioDeviceCollection All
        {
            get
            {
                lock(_lock)
                {
                    // Builds a new collection of clones on each call, so two calls return two
                    // independent sets of objects.
                    var ret = new WindowsAudioDeviceCollection();
                    foreach (var val in _all.Values)
                    {
                        var copy = val.Clone();
                        ret.Add(copy.ID, copy);
                    }
                    return ret;
                }
            }
        }

        /// <summary>
        /// Assumes the columns index, default, default-communication, type, name, ID and device, in
        /// that order. For example, "1","True","False","Playback","Speakers","{a}","Speakers"
        /// splits into 7 fields. Convert.ToBoolean accepts True or False in any case, and
        /// Convert.ToInt32 throws on a non-number.
        /// </summary>
        private static WindowsAudioDevice FromCsv(string csvLine)
        {
            WindowsAudioDevice ret;

            // Every field is quoted, so the line is split on the quoted separator, and a device
            // name may hold a comma.
            var fields = csvLine.Trim('"').Split(new[] { "\",\"" }, StringSplitOptions.None);

            if (fields.Length != 7)
            {
                throw new ApplicationException("Unexpected CSV fields while reading WindowsAudioDevice temporary file (" +
                    fields.Length.ToString() + " fields).");
            }

            ret = new WindowsAudioDevice
            {
                Index = Convert.ToInt32(fields[0]),
                IsDefault = Convert.ToBoolean(fields[1]),
                IsDefaultCommunication = Convert.ToBoolean(fields[2]),
                Name = fields[4],
                ID = fields[5],
                Device = fields[6],
                TypeName = fields[3]
            };

            return ret;
        }

        public string ShortName
        {
            get
            {
                // Drops the generic driver suffix, so "Speakers (High Definition Audio Device)"
                // becomes "Speakers".
                return this.Name.Replace("(High Definition Audio Device)", "").Trim();
            }
        }

        public override string ToString()
        {
            return ShortName + (this.IsDefault ? " (default)" : "");
        }

        public void Select()
        {
            // Single quotes in the ID are doubled, which PowerShell reads as a literal quote
            // inside a single-quoted string; a null ID is sent as an empty one.
            var powerShell =
                powerShellModulePreparationCode +
                @"
			        set-audiodevice -id '" + (this.ID ?? "").Replace("'", "''") + @"'
		        ";

            PowerShellExecutor.Execute(powerShell);
        }
    }
}
