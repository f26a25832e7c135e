// Stand-in for the build backend of the host build program, which is not part of this library: it
// writes each file at once instead of scheduling it, and keeps the dependencies it is given.
using System.Collections.Generic;
using System.IO;
using NiceIO;

namespace Bee.Core
{
    public class ImmediateBackend : Backend
    {
        public ImmediateBackend(NPath artifactsPath)
        {
            ArtifactsPath = artifactsPath;
        }

        public override NPath ArtifactsPath { get; }

        public List<(NPath Target, NPath Dependency)> Dependencies { get; } = new List<(NPath Target, NPath Dependency)>();

        public override void AddWriteTextAction(NPath path, string contents)
        {
            Directory.CreateDirectory(path.Parent.ToString());
            File.WriteAllText(path.ToString(), contents);
        }

        public override void AddDependency(NPath target, NPath dependency) => Dependencies.Add((target, dependency));
    }
}
