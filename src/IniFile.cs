/*
 * Reads and writes entries of a Windows INI file at a path given at construction, through the
 * kernel32 profile-string functions. Single values are written and read by section and key, and
 * reads are trimmed. Section and key listings pass a zero where a name would go, so the API
 * returns a null-separated list. That list is fetched into a buffer that doubles until it fits,
 * then split into names.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;


namespace PelreNia.SystemIO
{
    public class IniFile
    {
        #region Properties

        /// <summary>
        /// Every call reads this path at call time, so changing it redirects later reads and
        /// writes.
        /// </summary>
        public string path;

        #endregion Properties

        #region Constructor

        /// <summary>
        /// INIFileConstructor
        /// </summary>
        public IniFile(string fullPathIni)
        {
            path = fullPathIni;
        }

        #endregion Constructor

        #region Privities Section

        /// <summary>
        /// INIFile Methods
        /// </summary>
       
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern uint GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder ret, uint size, string filePath);

        /// <summary>
        /// The int parameter lets a key of 0 marshal as a null pointer, which asks the API for all
        /// key names in the section.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern uint GetPrivateProfileString(string section, int key, string defaultValue, [MarshalAs(UnmanagedType.LPArray)] byte[] ret, uint size, string fileName);

        /// <summary>
        /// Here the section is the int, so 0 asks for every section name in the file.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern uint GetPrivateProfileString(int section, string key, string defaultValue, [MarshalAs(UnmanagedType.LPArray)] byte[] ret, uint size, string fileName);

        #endregion Privities Section

        #region Public Methods

        public void IniWriteValue(string section, string key, string value)
        {
            // The API's success result is ignored, so a failed write goes unnoticed.
            WritePrivateProfileString(section, key, value, this.path);
        }

        public string IniReadValue(string section, string key)
        {
            return IniReadValue(section, key, string.Empty);
        }

        public string IniReadValue(string section, string key, string defaultValue)
        {
            // Values longer than the buffer come back truncated rather than failing.
            StringBuilder temp = new StringBuilder(255);
            IniFile.GetPrivateProfileString(section, key, defaultValue, temp, (uint)temp.Capacity, path);
            // Trim strips surrounding whitespace, so a stored " abc " reads as "abc".
            return temp.ToString().Trim();
        }

        public List<string> IniGetSections()
        {
            uint bufferAllocationSize = 100;
            uint fileBytesReturned;

            byte[] buffer = null;
            do
            {
                // The first pass uses 200 bytes. A too-small buffer makes the API return size
                // minus 2, so a result of 198 triggers a retry with 400.
                bufferAllocationSize *= 2;
                buffer = new byte[bufferAllocationSize];
                buffer[0] = 0;
                fileBytesReturned = GetPrivateProfileString(0, "", "", buffer, bufferAllocationSize, path);
            }
            while (bufferAllocationSize - 2 <= fileBytesReturned);

            // The count excludes the list's final terminator. Dropping one more byte removes the
            // last name's own terminator, and RemoveEmptyEntries discards any leftover empty
            // pieces.
            string resultChain = System.Text.Encoding.Default.GetString(buffer, 0, (int)fileBytesReturned - (fileBytesReturned > 0 ? 1 : 0));


            // An empty file returns 0 bytes, giving an empty string and an empty list.
            return new List<string>(resultChain.Split("\0".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));

        }

        public List<string> IniGetSectionKeys(string section)
        {
            uint bufferAllocationSize = 2048;
            uint fileBytesReturned;

            byte[] buffer = null;
            do
            {
                // Key listing starts at 4096 bytes on the first pass.
                bufferAllocationSize *= 2;
                buffer = new byte[bufferAllocationSize];
                buffer[0] = 0;
                fileBytesReturned = GetPrivateProfileString(section, 0, "", buffer, bufferAllocationSize, path);
            }
            while (bufferAllocationSize - 2 <= fileBytesReturned);

            string resultChain = System.Text.Encoding.Default.GetString(buffer, 0, (int)fileBytesReturned - (fileBytesReturned > 0 ? 1 : 0));


            return new List<string>(resultChain.Split("\0".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
        }

        #endregion Public Methods


    }
}
