using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using NiceIO;

namespace Bee.ProjectGeneration
{
    public static class ProjectGenerationUtils
    {
        // The GUID is the hash of the name, so the same project keeps its identity across runs.
        public static string GuidForName(string name) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(name))).ToString("B").ToUpperInvariant();

        // A folder stands for every file below it; any other path is taken as a file.
        public static IEnumerable<NPath> SourcePathToFiles(NPath sourcePath)
        {
            if (!Directory.Exists(sourcePath.ToString()))
                return new[] { sourcePath };
            return Directory.GetFiles(sourcePath.ToString(), "*", SearchOption.AllDirectories).Select(f => new NPath(f));
        }
    }
}
