/*
 * Dictionary of audio devices keyed by device ID, with a console dump and a lookup of the single
 * default device of a given type.
 */
using branelor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace branelor
{
    public class WindowsAudioDeviceCollection :
        Dictionary<string, WindowsAudioDevice>
    {
        public void Dump()
        {
            foreach (var device in this.Values)
                Console.WriteLine(device.ToString());
        }

        public WindowsAudioDevice GetDefaultForType(string typeName)
        {
            var results = this.Values
                .Where(d => d.IsDefault && String.Compare(d.TypeName, typeName, true) == 0);

            // Type names are compared ignoring case; zero matches and several matches both throw,
            // so callers get exactly one device or an exception.
            if (results.Count() != 1)
            {
                throw new ApplicationException(
                    String.Format("Did not get back exactly one Windows audio device when finding the default {0} device.", typeName.ToLower()));
            }

            return results.First();
        }
    }
}
