/*
 * Reads string values from an INI file at a fixed path through the native GetPrivateProfileString
 * call.
 */
using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    public class IniFile
    {
        private readonly string path;

        public IniFile(string iniPath)
        {
            path = iniPath;
        }

        public string IniReadValue(string section, string key)
        {
            System.Text.StringBuilder temp = new System.Text.StringBuilder(255);
            // A missing key yields the empty default, and longer values are cut to fit the
            // 255-character buffer.
            NativeMethods.GetPrivateProfileString(section, key, string.Empty, temp, 255, path);
            return temp.ToString();
        }
    }
}
