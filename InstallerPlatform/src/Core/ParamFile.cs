using System;
using System.Collections.Generic;
using System.IO;

namespace Obrefen.Installer.Platform.Core
{
    /// <summary>
    /// A parameter file (.ipf) that the bootstrapper and the installer share: one NAME=VALUE a
    /// line. Each call reads or rewrites the whole file and keeps it open no longer, so several
    /// instances, in one program or in several, can work on the same file.
    /// </summary>
    public class ParamFile
    {
        private readonly string path;

        public ParamFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The value of the name, matched in any case; an empty string when the file or the name
        /// is missing.
        /// </summary>
        public string Read(string key)
        {
            string line = ReadLines().Find(entry => IsEntry(entry, key));
            return line == null ? string.Empty : line.Substring(key.Length + 1);
        }

        /// <summary>
        /// Replaces the name's line, or adds one; creates the file when it is missing.
        /// </summary>
        public void Write(string key, string value)
        {
            List<string> lines = ReadLines();
            int index = lines.FindIndex(entry => IsEntry(entry, key));
            if (index < 0)
                lines.Add(key + "=" + value);
            else
                lines[index] = key + "=" + value;
            File.WriteAllLines(path, lines);
        }

        private List<string> ReadLines()
        {
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
        }

        private static bool IsEntry(string line, string key)
        {
            return line.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase);
        }
    }
}
