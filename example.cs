#:project src/IniFile.csproj
using System;
using PelreNia.SystemIO;

// dotnet run example.cs -- FILE [SECTION KEY VALUE]: writes the value when given, then prints the file.
IniFile ini = new IniFile(args[0]);
if (args.Length > 3)
{
    ini.IniWriteValue(args[1], args[2], args[3]);
}
foreach (string section in ini.IniGetSections())
{
    Console.WriteLine("[" + section + "]");
    foreach (string key in ini.IniGetSectionKeys(section))
    {
        Console.WriteLine(key + "=" + ini.IniReadValue(section, key));
    }
}
