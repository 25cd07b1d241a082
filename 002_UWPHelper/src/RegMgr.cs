using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace UWPHelper
{
    public class RegMgr
    {
        /// <summary>
        /// The DWORD value of root\subKey (root as a full hive name such as HKEY_CURRENT_USER); a
        /// missing key or value throws.
        /// </summary>
        public static uint GetDWORDValue(string root, string subKey, string valueName)
        {
            object value = Registry.GetValue(root + "\\" + subKey, valueName, null);
            if (value == null)
            {
                throw new KeyNotFoundException(string.Format("{0}\\{1} {2}", root, subKey, valueName));
            }
            return Convert.ToUInt32(value);
        }
    }
}
