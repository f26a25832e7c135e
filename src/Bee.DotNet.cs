/*
 * Describes a .NET assembly by its path and turns it into a string that invokes it.
 */
using NiceIO;

namespace Bee.DotNet
{
    public class Framework
    {
        public static Framework Framework471 { get; } = new Framework();
    }

    public class DotNetAssembly
    {
        public DotNetAssembly(NPath path, Framework framework)
        {
            Path = path;
        }

        public NPath Path { get; }
    }

    public class DotNetRunnableProgram
    {
        readonly DotNetAssembly _assembly;

        public DotNetRunnableProgram(DotNetAssembly assembly)
        {
            _assembly = assembly;
        }

        /// <summary>
        /// Native slashes inside quotes, so a path with spaces stays one argument.
        /// </summary>
        public string InvocationString => _assembly.Path.InQuotes(SlashMode.Native);
    }
}
