using System;
using branelor.Utils;

namespace branelor
{
    /// <summary>
    /// Flags attribute, but combining Default and NeverRemove has no defined meaning here.
    /// </summary>
    [Flags]
    public enum CacheRetentionPolicies
    {
        Default = 1, // remove unused items after a fixed period
        NeverRemove = 2 // never remove, regardless of usage conditions
    }
}
