/*
 * Contracts through which a solution sees its projects; IProjectConfiguration has no members and
 * only marks a type as a configuration.
 */
using System.Collections.Generic;
using NiceIO;

namespace Bee.VisualStudioSolution
{
    public interface IProjectConfiguration
    {
    }

    /// <summary>
    /// A project as a Visual Studio solution lists it.
    /// </summary>
    public interface IProjectFile
    {
        NPath Path { get; }

        string Name { get; }

        string Guid { get; }

        string GuidForProjectKind { get; }

        IProjectConfiguration[] Configurations { get; }

        IEnumerable<IProjectFile> Dependencies { get; }

        bool IsGenerated { get; }

        void Setup();

        string VisualStudioProjectPlatformIdentifierFor(IProjectConfiguration configuration);
    }
}
