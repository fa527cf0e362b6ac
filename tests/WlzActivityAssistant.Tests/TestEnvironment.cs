using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using WlzActivityAssistant.Core.Model;
using WlzActivityAssistant.Core.Service;
using WlzActivityAssistant.Service;

namespace WlzActivityAssistant.Tests
{
    /// <summary>
    /// The program runs under the Dutch culture and reads its data files from the working folder;
    /// the tests do the same, with the data files shipped in the application's Resources folder.
    /// </summary>
    internal static class TestEnvironment
    {
        public static void UseDutchCultureAndOutputFolder()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("nl-NL");
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        public static string TempFile(params string[] lines)
        {
            var path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return path;
        }

        // The lookups as MainViewModel builds them from the shipped files.
        public static ILookup<int, Prestatie> PrestatieLookup() =>
            new PrestatieLookupKoppeltabelReader(@"Resources\koppeltabel.csv").Parse();

        public static List<Zorgprofiel> Zorgprofielen() =>
            new ZorgprofielReader(@"Resources\zzpcodes.csv").Parse();
    }
}
