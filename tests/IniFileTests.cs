/*
 * Tests for IniFile. Each test builds its own IniFile over a fresh random path in the temp folder,
 * so no test sees another's data. Each one writes values, then reads them back by value, by the
 * list of sections or by the keys of one section.
 */
using System.IO;
using PelreNia.SystemIO;
using Xunit;

namespace PelreNia.SystemIO.Tests
{
    public class IniFileTests
    {
        /// <summary>
        /// The random name points at a file that does not exist yet, which the empty-section
        /// assertion relies on.
        /// </summary>
        private static IniFile NewIni()
        {
            return new IniFile(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }

        [Fact]
        public void WriteValue_WritesAndRewritesKeys()
        {
            IniFile ini = NewIni();
            ini.IniWriteValue("A", "x", "1");
            ini.IniWriteValue("B", "y", "2");
            ini.IniWriteValue("A", "z", "3");
            // Rewriting x after writing other keys and another section checks that the value is
            // updated, with y and z left as they were.
            ini.IniWriteValue("A", "x", "4");
            Assert.Equal("4", ini.IniReadValue("A", "x"));
            Assert.Equal("2", ini.IniReadValue("B", "y"));
            Assert.Equal("3", ini.IniReadValue("A", "z"));
        }

        [Fact]
        public void ReadValue_MissingKeyGivesEmptyOrDefault()
        {
            IniFile ini = NewIni();
            ini.IniWriteValue("A", "x", "1");
            // A missing key with no default reads as an empty string, and a missing section
            // returns the supplied default.
            Assert.Equal("", ini.IniReadValue("A", "y"));
            Assert.Equal("d", ini.IniReadValue("B", "x", "d"));
        }

        [Fact]
        public void GetSections_ListsSectionsInOrderAndNoneForMissingFile()
        {
            IniFile ini = NewIni();
            Assert.Empty(ini.IniGetSections());
            ini.IniWriteValue("B", "x", "1");
            ini.IniWriteValue("A", "x", "1");
            // Sections are expected in the order of their first write, not sorted.
            Assert.Equal(new[] { "B", "A" }, ini.IniGetSections());
        }

        [Fact]
        public void GetSectionKeys_ListsKeysOfOneSection()
        {
            IniFile ini = NewIni();
            ini.IniWriteValue("A", "x", "1");
            ini.IniWriteValue("B", "w", "1");
            ini.IniWriteValue("A", "y", "2");
            Assert.Equal(new[] { "x", "y" }, ini.IniGetSectionKeys("A"));
            Assert.Empty(ini.IniGetSectionKeys("C"));
        }

        [Fact]
        public void ReadValue_TrimsBlanksAndCutsAt254Characters()
        {
            IniFile ini = NewIni();
            ini.IniWriteValue("A", "x", "  v  ");
            ini.IniWriteValue("A", "y", new string('v', 300));
            Assert.Equal("v", ini.IniReadValue("A", "x"));
            // 300 characters are written but only the first 254 are expected back.
            Assert.Equal(new string('v', 254), ini.IniReadValue("A", "y"));
        }

        [Fact]
        public void GetSectionsAndKeys_ListLongListsWhole()
        {
            IniFile ini = NewIni();
            string[] keys = new string[100];
            for (int i = 0; i < 100; i++)
            {
                // Each key is 40 'k' characters plus its index, so keys are 41 or 42 characters
                // long, making the full list long.
                keys[i] = new string('k', 40) + i;
                ini.IniWriteValue("A", keys[i], "1");
                if (i < 30)
                {
                    ini.IniWriteValue("Section" + (100 + i), "x", "1");
                }
            }
            // The 30 extra sections plus A give 31.
            Assert.Equal(31, ini.IniGetSections().Count);
            Assert.Equal(keys, ini.IniGetSectionKeys("A"));
        }

        [Fact]
        public void GetSectionsAndKeys_KeepNonAsciiNames()
        {
            IniFile ini = NewIni();
            // Non-ASCII section, key and value must all come back unchanged.
            ini.IniWriteValue("Größe", "Höhe", "1");
            string section = ini.IniGetSections()[0];
            string key = ini.IniGetSectionKeys(section)[0];
            Assert.Equal(new[] { "Größe", "Höhe", "1" }, new[] { section, key, ini.IniReadValue(section, key) });
        }
    }
}
