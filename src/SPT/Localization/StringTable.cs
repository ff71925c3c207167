using System.Collections.Generic;

namespace SPT.Localization
{
    /// <summary>
    /// Stands for the strings that the original build hides from a reader behind numeric ids. None
    /// is decoded or written out here: asking for one fails with an error that names its id.
    /// </summary>
    public static class StringTable
    {
        public static string Get(int id)
        {
            throw new KeyNotFoundException("String " + id + " is hidden in the original build and is not decoded here.");
        }
    }
}
