/*
 * Reads and writes key-value pairs in a single INI file through the Windows profile functions in
 * kernel32. When no section is given, the name of the executing assembly is used as the section.
 * Deleting goes through Write: a null value removes the key, and a null key removes the whole
 * section.
 */
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace ElleVel.Classes.Utils
{
    class IniFile
    {
        public readonly string Path;
        private readonly string _exe = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;

        /// <summary>
        /// To read and write to an ini file
        /// </summary>
        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section, string key, string value, string filePath);

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string Default, StringBuilder retVal, int size, string filePath);

        public IniFile(string iniPath = null)
        {
            // A relative path is made absolute against the current directory here, so later
            // directory changes do not move the file.
            Path = new FileInfo(iniPath).FullName;
        }

        public string Read(string key, string section = null)
        {
            var RetVal = new StringBuilder(1024);
            // Values are read into a 1024-character buffer, long enough for a protected password.
            GetPrivateProfileString(section   ?? _exe, key, "", RetVal, 1024, Path);
            // A missing key yields the empty default rather than null, and a value longer than the
            // buffer comes back truncated.
            return RetVal.ToString() ?? string.Empty;
        }
        public void Write(string key, string value, string section = null)
        {
            // The folder and an empty file are created first, so the profile write has a target.
            if (!File.Exists(Path))
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
                var fs = File.Create(Path);
                fs.Close();
                fs.Dispose();
            }
            WritePrivateProfileString(section ?? _exe, key, value, Path);
        }

        public void DeleteKey(string key, string section = null)
        {
            Write(key, null, section ?? _exe);
        }

        public void DeleteSection(string section = null)
        {
            Write(null, null, section ?? _exe);
        }

        /// <summary>
        /// A key that is present but holds an empty value counts as absent.
        /// </summary>
        public bool KeyExists(string key, string section = null)
        {
            return Read(key, section).Length > 0;
        }
    }
}
