/*
 * Describes a native program independent of any one configuration. Each setting is a
 * ConditionalList whose items carry an optional predicate over NativeProgramConfiguration, and
 * asking For a configuration filters them. ConditionalValue reduces such a list to a single value,
 * and PerFileList groups its items by file. A configuration pairs an identifier with a ToolChain
 * of platform and architecture, and libraries are other NativeProgram objects wrapped with a build
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bee.Core;
using Bee.VisualStudioSolution;
using NiceIO;

namespace Bee.NativeProgramSupport
{
    /// <summary>
    /// Items of a native program's setting, each added with an optional condition on the
    /// configuration, so one description serves every configuration.
    /// </summary>
    public class ConditionalList<T>
    {
        /// <summary>
        /// Items keep the order they were added in, and For and ForAny return them in that order,
        /// duplicates included.
        /// </summary>
        readonly List<(Func<NativeProgramConfiguration, bool> Condition, T Item)> _items = new List<(Func<NativeProgramConfiguration, bool> Condition, T Item)>();

        /// <summary>
        /// A null condition means these items apply to every configuration.
        /// </summary>
        public void Add(params T[] items) => Add(null, items);

        /// <summary>
        /// One condition is shared by all items of the call; calling with no items adds nothing.
        /// </summary>
        public void Add(Func<NativeProgramConfiguration, bool> condition, params T[] items) => _items.AddRange(items.Select(item => (condition, item)));

        /// <summary>
        /// Example: after Add(c =&gt; c == debug, "DEBUG") and Add("X"), debug gets DEBUG, X and
        /// release gets only X.
        /// </summary>
        public IEnumerable<T> For(NativeProgramConfiguration configuration) => _items.Where(i => i.Condition == null || i.Condition(configuration)).Select(i => i.Item);

        /// <summary>
        /// Ignores every condition and lists each item, whatever configuration it was meant for.
        /// </summary>
        public IEnumerable<T> ForAny() => _items.Select(i => i.Item);
    }

    /// <summary>
    /// When no value matches, For gives default(T): false for bool and null for string.
    /// </summary>
    public class ConditionalValue<T> : ConditionalList<T>
    {
        // The last value whose condition holds wins, so a later, narrower setting overrides a default.
        public new T For(NativeProgramConfiguration configuration) => base.For(configuration).LastOrDefault();
    }

    public class PerFileList<T> : ConditionalList<(NPath File, T Item)>
    {
        /// <summary>
        /// Items for the same file are merged into one array in added order, e.g. (util, "include")
        /// then (util, "src") gives util → [include, src]. A file with no matching item is absent,
        /// so a lookup must check for the key first.
        /// </summary>
        public new Dictionary<NPath, T[]> For(NativeProgramConfiguration configuration) =>
            base.For(configuration).GroupBy(i => i.File).ToDictionary(g => g.Key, g => g.Select(i => i.Item).ToArray());
    }

    public class NativeProgram
    {
        public NativeProgram(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public ConditionalList<NPath> Sources { get; } = new ConditionalList<NPath>();

        public ConditionalList<NativeProgramAsLibrary> Libraries { get; } = new ConditionalList<NativeProgramAsLibrary>();

        public ConditionalList<string> Defines { get; } = new ConditionalList<string>();

        public ConditionalList<NPath> IncludeDirectories { get; } = new ConditionalList<NPath>();

        public ConditionalList<NPath> WinRTAssemblies { get; } = new ConditionalList<NPath>();

        public ConditionalValue<bool> WinRTExtensions { get; } = new ConditionalValue<bool>();

        public ConditionalValue<string> CommandToBuild { get; } = new ConditionalValue<string>();

        public PerFileList<NPath> PerFileIncludeDirectories { get; } = new PerFileList<NPath>();

        public IEnumerable<string> AllDefinesFor(NativeProgramConfiguration configuration) => Defines.For(configuration);

        public IEnumerable<NPath> AllIncludeDirectoriesFor(NativeProgramConfiguration configuration) => IncludeDirectories.For(configuration);
    }

    public enum NativeProgramLibraryBuildMode
    {
        StaticLibrary,
        Source
    }

    public class NativeProgramAsLibrary
    {
        public NativeProgramAsLibrary(NativeProgram library)
        {
            Library = library;
        }

        public NativeProgram Library { get; }

        /// <summary>
        /// Unset, this is StaticLibrary, the first member of the enum.
        /// </summary>
        public NativeProgramLibraryBuildMode BuildMode { get; set; }
    }

    public class ToolChain
    {
        public ToolChain(Platform platform, Architecture architecture)
        {
            Platform = platform;
            Architecture = architecture;
        }

        public Platform Platform { get; }

        public Architecture Architecture { get; }

        /// <summary>
        /// True unless set, so a toolchain counts as able to build unless marked otherwise.
        /// </summary>
        public bool CanBuild { get; set; } = true;
    }

    public class NativeProgramConfiguration : IProjectConfiguration
    {
        public NativeProgramConfiguration(string identifier, ToolChain toolChain)
        {
            Identifier = identifier;
            ToolChain = toolChain;
        }

        public string Identifier { get; }

        /// <summary>
        /// The identifier goes into the project file unchanged.
        /// </summary>
        public string IdentifierForProjectFile => Identifier;

        public ToolChain ToolChain { get; }

        public Platform Platform => ToolChain.Platform;
    }

    public class BuiltNativeProgram
    {
        public BuiltNativeProgram(NPath path)
        {
            Path = path;
        }

        public NPath Path { get; }
    }
}
