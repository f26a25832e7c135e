// Stand-in for the NiceIO path library, which no package registry here serves: a small path type
// with only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NiceIO
{
    public enum SlashMode
    {
        Native,
        Forward,
        Backward
    }

    public class NPath : IEquatable<NPath>, IComparable
    {
        readonly string[] _elements;
        readonly bool _isRelative;

        public NPath(string path)
        {
            path = path.Replace('\\', '/');
            _isRelative = !path.StartsWith("/");

            // "." is dropped and ".." takes away the folder before it, so equal paths compare equal;
            // a relative path keeps the ".." it cannot resolve.
            var elements = new List<string>();
            foreach (var element in path.Split('/').Where(e => e != "" && e != "."))
            {
                if (element == ".." && elements.Any() && elements.Last() != "..")
                    elements.RemoveAt(elements.Count - 1);
                else if (element != ".." || _isRelative)
                    elements.Add(element);
            }
            _elements = elements.ToArray();
        }

        NPath(bool isRelative, IEnumerable<string> elements) : this((isRelative ? "" : "/") + string.Join("/", elements))
        {
        }

        public static implicit operator NPath(string path) => new NPath(path);

        public NPath Parent => new NPath(_isRelative, _elements.Take(_elements.Length - 1));

        public IEnumerable<NPath> RecursiveParents
        {
            get
            {
                for (var parent = Parent; ; parent = parent.Parent)
                {
                    yield return parent;
                    if (parent.Depth == 0)
                        yield break;
                }
            }
        }

        public int Depth => _elements.Length;

        public bool IsRelative => _isRelative;

        public string Extension
        {
            get
            {
                var name = _elements.LastOrDefault() ?? "";
                var dot = name.LastIndexOf('.');
                return dot < 0 ? "" : name.Substring(dot + 1);
            }
        }

        public bool HasExtension(string extension) => string.Equals(Extension, extension.TrimStart('.'), StringComparison.OrdinalIgnoreCase);

        public NPath RelativeTo(NPath basePath)
        {
            var path = MakeAbsolute()._elements;
            var baseElements = basePath.MakeAbsolute()._elements;
            var common = 0;
            while (common < path.Length && common < baseElements.Length && path[common] == baseElements[common])
                common++;
            return new NPath(true, Enumerable.Repeat("..", baseElements.Length - common).Concat(path.Skip(common)));
        }

        /// <summary>
        /// An absolute part is nested under this path in this stub, since its leading slash is lost
        /// when the joined string is split, unlike NiceIO, which throws ArgumentException for a
        /// part that is not relative.
        /// </summary>
        public NPath Combine(params string[] parts) => new NPath(_isRelative, _elements.Concat(parts));

        public NPath MakeAbsolute() => MakeAbsolute(new NPath(Directory.GetCurrentDirectory()));

        public NPath MakeAbsolute(NPath basePath) => _isRelative ? basePath.Combine(_elements) : this;

        public string InQuotes(SlashMode slashMode) => "\"" + ToString(slashMode) + "\"";

        public override string ToString() => ToString(SlashMode.Native);

        public string ToString(SlashMode slashMode)
        {
            var slash = slashMode == SlashMode.Forward ? '/' : slashMode == SlashMode.Backward ? '\\' : Path.DirectorySeparatorChar;
            return (_isRelative ? "" : slash.ToString()) + string.Join(slash.ToString(), _elements);
        }

        public bool Equals(NPath other) => other != null && ToString(SlashMode.Forward) == other.ToString(SlashMode.Forward);

        public override bool Equals(object obj) => Equals(obj as NPath);

        public override int GetHashCode() => ToString(SlashMode.Forward).GetHashCode();

        public int CompareTo(object obj) => string.CompareOrdinal(ToString(SlashMode.Forward), ((NPath)obj).ToString(SlashMode.Forward));
    }
}
