using System.IO;

namespace branelor
{
    public static class ResourceUtils
    {
        /// <summary>
        /// Writes the resource to the destination unless an identical file is already there.
        /// </summary>
        public static string EnsureFileSavedFromResource(byte[] resource, string destinationFileName, string destinationPath = "")
        {
            // An empty or whitespace destination falls back to the executing assembly's directory.
            var path = !string.IsNullOrWhiteSpace(destinationPath) ? destinationPath : AssemblyUtils.ExecutingAssemblyDirectory;

            var writeToResave = Path.Combine(path, destinationFileName);
            // The file is rewritten only when it is missing or its bytes differ, so a matching
            // file keeps its timestamps.
            if (!File.Exists(writeToResave) || !FileUtils.CompareBinary(resource, writeToResave))
            {
                File.WriteAllBytes(writeToResave, resource);
            }
            return writeToResave;
        }
    }
}
