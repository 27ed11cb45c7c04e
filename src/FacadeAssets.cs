/*
 * ExeIcon extracts the icon associated with the executing assembly's file path; any exception or
 * unusable path yields SystemIcons.Application instead.
 */
using System.Drawing;
using System.IO;

namespace DriverToolkitLite
{
    internal static class FacadeAssets
    {
        /// <summary>Same .ico as this process.</summary>
        public static Icon ExeIcon()
        {
            try
            {
                string loc = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // Location is empty for an assembly loaded from bytes, so extraction is skipped
                // then.
                if (!string.IsNullOrEmpty(loc) && File.Exists(loc))
                    return Icon.ExtractAssociatedIcon(loc);
            }
            catch
            {
            }

            return SystemIcons.Application;
        }
    }
}
