using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace BelviLix.Plugins.MagiCOM
{
    /// <summary>
    /// AutoCAD handles, as the BelviLix host gives them in one text.
    /// </summary>
    public class AcadHandlesList : IEnumerable<string>
    {
        private static readonly char[] Separators = { ' ', ',', ';', '\t', '\r', '\n' };
        private readonly List<string> handles = new List<string>();

        public AcadHandlesList()
        {
        }

        public AcadHandlesList(string handlesText)
        {
            handles.AddRange((handlesText ?? string.Empty).Split(Separators, StringSplitOptions.RemoveEmptyEntries));
        }

        public int Count => handles.Count;

        /// <summary>
        /// True for the hexadecimal handle of a drawing object; the host gives an empty or zero
        /// handle when it could not create one.
        /// </summary>
        public static bool IsRealAcadHandle(string handle)
        {
            return long.TryParse(handle, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out long value) && value > 0;
        }

        public void Add(string handle)
        {
            handles.Add(handle);
        }

        public void Add(AcadHandlesList list)
        {
            handles.AddRange(list.handles);
        }

        [Obsolete]
        public List<string> GetHandlesList()
        {
            return new List<string>(handles);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return handles.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
