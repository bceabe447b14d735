using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace DBLibrary.Helper
{
    /// <summary>
    /// Reads sections of appsettings.json, the file that ships beside the DBLibrary assembly.
    /// </summary>
    public static class Appsettings
    {
        public static T Get<T>(string section)
        {
            // CodeBase keeps the original folder even when a test runner shadow-copies the assembly.
            var folder = Path.GetDirectoryName(new Uri(typeof(Appsettings).Assembly.CodeBase).LocalPath);
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(folder, "appsettings.json")));
            return settings[section].ToObject<T>();
        }
    }
}
