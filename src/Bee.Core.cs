/*
 * Declares the platform and architecture marker types that configurations are built from, plus two
 * static settings shared by the whole program: the project root and the current build backend. The
 * marker classes have no members, so code can tell them apart only by their type.
 */
using System.IO;
using NiceIO;

namespace Bee.Core
{
    public abstract class Platform
    {
    }

    public class WindowsPlatform : Platform
    {
    }

    public class UniversalWindowsPlatform : Platform
    {
    }

    public class PS4Platform : Platform
    {
    }

    public class LinuxPlatform : Platform
    {
    }

    public abstract class Architecture
    {
    }

    public class x86Architecture : Architecture
    {
    }

    public class x64Architecture : Architecture
    {
    }

    public class ARMv7Architecture : Architecture
    {
    }

    public class Arm64Architecture : Architecture
    {
    }

    public static class Paths
    {
        /// <summary>
        /// Starts as the working directory of the process; the example and the tests replace it
        /// with their own folder before deploying.
        /// </summary>
        public static NPath ProjectRoot { get; set; } = new NPath(Directory.GetCurrentDirectory());
    }

    /// <summary>
    /// The build backend that carries out the actions the generators ask for; the host program sets
    /// <see cref="Current"/>.
    /// </summary>
    public abstract class Backend
    {
        /// <summary>
        /// Has no default and stays null until the host assigns a backend.
        /// </summary>
        public static Backend Current { get; set; }

        public abstract NPath ArtifactsPath { get; }

        public abstract void AddWriteTextAction(NPath path, string contents);

        public abstract void AddDependency(NPath target, NPath dependency);
    }
}
