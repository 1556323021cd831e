/*
 * Reads and writes one INI file through the Windows private-profile functions, using a path built
 * from ContainingFolder and FileName, with most calls aimed at SectionName. Typed loaders read the
 * raw text and parse it, returning false and a type default when the key is missing or the text
 * won't parse. The savers turn values into text with ToString. Derived classes build LoadOptions
 * and SaveOptions on these helpers. Higher-level helpers store sets as semicolon-separated text,
 * seed commented sample entries and rename keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace branelor
{
    public abstract class IniFileBase
    {
        #region abstract methods

        // classes that extend IniFile will need to create these methods
        public abstract void LoadOptions(out bool restartRequired);
        public abstract void SaveOptions();

        #endregion

        #region properties

        public string FileName { get; protected set; }
        public string SectionName { get; set; }
        public string ContainingFolder { get; set; }

        public string IniFilePathAndFilename
        {
            get { return Path.Combine(this.ContainingFolder, this.FileName); }
        }

        #endregion

        #region constructors
        public IniFileBase(string fileName)
        {
            this.FileName = fileName;
            this.SectionName = "Options";
            // The current directory is read once at construction; set ContainingFolder to point
            // the file elsewhere.
            this.ContainingFolder = Environment.CurrentDirectory;
        }

        #endregion

        #region save/load methods

        /// <summary>
        /// Returns an empty string when the key is missing, so a missing key and an empty value
        /// look the same.
        /// </summary>
        public string LoadDirect(string key)
        {
            string value;
            if (!this.loadOption(key, out value))
                value = "";
            return value;
        }

        protected bool loadOption(string key, out bool value)
        {
            value = false; // intialize default return value

            // Values longer than the 1024-character buffer come back cut short.
            var returnBuffer = new StringBuilder(1024);  // maximum length of a value
            // A zero-length read counts as missing, which also covers a key that is present with
            // an empty value.
            if (WinApi.GetPrivateProfileString(this.SectionName, key, "", returnBuffer, (uint)returnBuffer.Capacity, IniFilePathAndFilename) == 0)
            {
                // couldn't read the value because the key or INI file doesn't exist
                return false;
            }
            else // the key and INI file both exist
            {
                // bool.TryParse accepts True or False in any case, matching what SaveOption(bool)
                // writes; text such as 1 or yes fails and leaves value false.
                return bool.TryParse(returnBuffer.ToString(), out value);
            }
        }

        protected bool loadOption(string key, out int value)
        {
            value = 0;

            var returnBuffer = new StringBuilder(1024);  // maximum length of a value
            if (WinApi.GetPrivateProfileString(this.SectionName, key, "", returnBuffer, (uint)returnBuffer.Capacity, IniFilePathAndFilename) == 0)
            {
                // couldn't read the value because the key or INI file doesn't exist
                return false;
            }
            else
            {
                return int.TryParse(returnBuffer.ToString(), out value);
            }
        }

        protected bool loadOption(string key, out double value)
        {
            value = 0.0;

            var returnBuffer = new StringBuilder(1024); // maximum length of a value
            if (WinApi.GetPrivateProfileString(this.SectionName, key, "", returnBuffer, (uint)returnBuffer.Capacity, IniFilePathAndFilename) == 0)
            {
                // couldn't read the value because the key or INI file doesn't exist
                return false;
            }
            else
            {
                // Parsing and SaveOption(double) both use the current culture, so a file written
                // under one decimal separator may not parse under another.
                return double.TryParse(returnBuffer.ToString(), out value);
            }
        }

        protected bool loadOption(string key, out string value)
        {
            value = "";

            var returnBuffer = new StringBuilder(1024);  // maximum length of a value
            if (WinApi.GetPrivateProfileString(this.SectionName, key, "", returnBuffer, (uint)returnBuffer.Capacity, IniFilePathAndFilename) == 0)
            {
                // couldn't read the value because the key or INI file doesn't exist
                return false;
            }
            else // the key and INI file both exist
            {
                value = returnBuffer.ToString();
                return true;
            }
        }

        public virtual bool SaveOption(string key, string value)
        {
            return WinApi.WritePrivateProfileString(this.SectionName, key, value, IniFilePathAndFilename);
        }

        public virtual bool SaveOption(string key, int value)
        {
            return this.SaveOption(key, value.ToString());
        }

        public virtual bool SaveOption(string key, double value)
        {
            return this.SaveOption(key, value.ToString());
        }

        public virtual bool SaveOption(string key, bool value)
        {
            return this.SaveOption(key, value.ToString());
        }

        public virtual void DeleteOption(string key)
        {
            // Passing a null value removes the key from the section.
            WinApi.WritePrivateProfileString(this.SectionName, key, null, IniFilePathAndFilename);
        }

        /// <summary>
        /// These section-taking savers can write to any section, unlike SaveOption, which always
        /// uses SectionName.
        /// </summary>
        private bool saveOption(string section, string key, string value)
        {
            return WinApi.WritePrivateProfileString(section, key, value, IniFilePathAndFilename);
        }

        protected bool saveOption(string section, string key, int value)
        {
            return this.saveOption(section, key, value.ToString());
        }

        protected bool saveOption(string section, string key, bool value)
        {
            return this.saveOption(section, key, value.ToString());
        }

        /// <summary>
        /// Returns only the values of a section's key=value lines, dropping the keys, lines without
        /// '=', and empty values. For example, the entries a=1, b= and x yield just 1.
        /// </summary>
        public List<string> LoadSection(string section)
        {
            var retVal = new List<string>();

            UInt32 returnBufferCapacity = 0x7FFF;

            // The capacity counts characters, so the allocation is doubled to fit two-byte
            // characters; the finally block frees it even if reading throws.
            IntPtr returnBuffer = Marshal.AllocCoTaskMem((int)returnBufferCapacity * 2);
            try
            {
                UInt32 returnBufferLength = WinApi.GetPrivateProfileSection(section, returnBuffer, returnBufferCapacity, this.IniFilePathAndFilename);
                if (returnBufferLength != returnBufferCapacity - 2 &&  // couldn't read the sections because the entry or INI file doesn't exist
                    returnBufferLength != 0)
                {
                    // the entry and the INI file both exist
                    string entiresInSectionString = Marshal.PtrToStringAuto(returnBuffer, (int)returnBufferLength - 1);

                    // The text read above leaves out the last terminator, so splitting on nulls
                    // yields one string per entry.
                    string[] entriesInSection = entiresInSectionString.Split('\0');
                    foreach (var entry in entriesInSection)
                    {
                        var iOfEqualSign = entry.IndexOf('=');
                        if (iOfEqualSign >= 0)
                        {
                            var value = entry.Substring(iOfEqualSign + 1);
                            if (value.Length > 0)
                                retVal.Add(value);
                        }
                    }
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(returnBuffer);
            }
            return retVal;
        }

        /// <summary>
        /// Reads a semicolon-separated option, or defaultValue when absent, into a case-insensitive
        /// set, so tokens that differ only in case collapse to one.
        /// </summary>
        protected StringSetCI loadMultitokenString(string optionName, string defaultValue)
        {
            StringSetCI retVal = null;
            string fileExstr;
            if (!this.loadOption(optionName, out fileExstr))
                fileExstr = defaultValue;
            retVal = new StringSetCI();
            List<string> tokens;
            StringUtils.Tokenize(fileExstr, out tokens, ";", true, false, false, false, false);
            foreach (var t in tokens)
                retVal.Add(t);
            return retVal;
        }

        /// <summary>
        /// Inverse of loadMultitokenString: writes elements joined by semicolons with the trailing
        /// one cut, e.g. {a, b} becomes a;b. An empty set writes an empty value, and a null set
        /// writes nothing.
        /// </summary>
        protected void saveMultitokenString(string optionName, Set<string> excludedFileTypes)
        {
            if (excludedFileTypes != null)
            {
                var strBuilder = new StringBuilder();
                foreach (var exstr in excludedFileTypes)
                    strBuilder.Append(exstr).Append(";");
                if (strBuilder.Length > 0)
                    this.SaveOption(optionName, strBuilder.ToString().Substring(0, strBuilder.Length - 1));
                else
                    this.SaveOption(optionName, "");
            }
        }

        public virtual void EnsureAllSectionsAndEntriesExist()
        {
            // derived classes over-ride this function and use this.ensureExampleEntryExists(sectionName, keyName, sampleValue, allSections)
        }

        /// <summary>
        /// Only when the section is missing, writes keyName prefixed with a semicolon. This gives a
        /// line like ;Timeout=30 that INI readers treat as a comment, so the section appears with a
        /// sample but no live entry.
        /// </summary>
        protected void ensureExampleEntryExists(string sectionName, string keyName, string sampleValue, ICollection<string> allSections)
        {
            if (!this.SectionExists(sectionName, allSections))
            {
                var strBuilder = new StringBuilder();
                strBuilder.Append(";").Append(keyName);
                this.saveOption(sectionName, strBuilder.ToString(), sampleValue);
            }
        }

        /// <summary>
        /// Compares names case-insensitively by lowering both sides; allSections must not be null,
        /// though GetAllSectionNames returns null for a file with no sections.
        /// </summary>
        public bool SectionExists(string sectionName, ICollection<string> allSections)
        {
            Debug.Assert(allSections != null);
            string sectionNameLower = sectionName.ToLower();
            foreach (var section in allSections)
                if (section.ToLower() == sectionNameLower)
                    return true;
            return false;
        }

        // leaving some unmanaged code here just to show how to do it.  But, managed code alternates work just
        // as well (see: http://msdn.microsoft.com/en-us/library/ms724353(v=vs.85).aspx)
        public ICollection<string> GetAllSectionNames()
        {
            UInt32 returnBufferCapacity = 0x7FFF;

            // This buffer is sized in bytes because the names are read as ANSI text.
            IntPtr returnBuffer = Marshal.AllocCoTaskMem((int)returnBufferCapacity);
            var returnBufferLength = WinApi.GetPrivateProfileSectionNames(returnBuffer, returnBufferCapacity, this.IniFilePathAndFilename);
            if (returnBufferLength == 0)
            {
                Marshal.FreeCoTaskMem(returnBuffer);
                // Returns null rather than an empty collection when nothing could be read.
                return null;
            }

            var iniFileSectionNames = Marshal.PtrToStringAnsi(returnBuffer, (int)returnBufferLength);
            Marshal.FreeCoTaskMem(returnBuffer);
            // The last character is cut before splitting so the final null separator doesn't yield
            // an empty name.
            return iniFileSectionNames.Substring(0, iniFileSectionNames.Length - 1).Split('\0');
        }

        /// <summary>
        /// Writes under the new name before deleting the old one, so the value survives if the
        /// process stops in between. If the old key is missing, defaultValue is stored under the
        /// new name.
        /// </summary>
        public void RenameOption(string oldName, string newName, string defaultValue)
        {
            string value;
            string v = this.loadOption(oldName, out value) ? value : defaultValue; // use default value if current value doesn't exist
            this.saveOption(SectionName, newName, v);
            this.DeleteOption(oldName);
        }

        /// <summary>
        /// Parses case-insensitively and returns false both when the key is missing and when the
        /// text does not parse; a missing key sets result to default(TEnum).
        /// </summary>
        public bool loadOptionEnum<TEnum>(string key, out TEnum result) where TEnum : struct
        {
            bool retVal = false;
            string value;
            if (this.loadOption(key, out value))
            {
                retVal = Enum.TryParse<TEnum>(value, true, out result);
                
            }
            else
            {
                result = default(TEnum);
            }
            return retVal;
        }

        #endregion
    }
}
