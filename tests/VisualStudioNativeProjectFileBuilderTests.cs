/*
 * xUnit tests that build a small source tree in a temporary folder, deploy a
 * VisualStudioNativeProjectFileBuilder for it and check the written .vcxproj and .filters XML.
 * xUnit creates a new instance for each test, so the constructor writes fresh files and points the
 * static Paths.ProjectRoot and Backend.Current at them, and Dispose deletes the folder afterwards.
 * Deploy writes both files and loads them back, and the small helpers pick elements out of the
 * MSBuild namespace by local name.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Bee.Core;
using Bee.NativeProgramSupport;
using Bee.Toolchain.VisualStudio;
using Bee.Toolchain.VisualStudio.MsvcVersions;
using Bee.VisualStudioSolution;
using NiceIO;
using Xunit;

namespace Bee.ProjectGeneration.VisualStudio.Tests
{
    // One class, so the tests that set the static project root and backend never run at once.
    public class VisualStudioNativeProjectFileBuilderTests : IDisposable
    {
        /// <summary>
        /// Every element of both files lives in this namespace, so a lookup by local name without
        /// it finds nothing.
        /// </summary>
        static readonly XNamespace ns = "http://schemas.microsoft.com/developer/msbuild/2003";
        /// <summary>
        /// A unique folder per instance, so each test starts from an empty tree.
        /// </summary>
        readonly NPath _root = new NPath(Directory.CreateTempSubdirectory("vcxproj").FullName);
        readonly ImmediateBackend _backend;
        readonly NativeProgramConfiguration _debug = new NativeProgramConfiguration("debug", new ToolChain(new WindowsPlatform(), new x64Architecture()));
        readonly NativeProgramConfiguration _release = new NativeProgramConfiguration("release", new ToolChain(new WindowsPlatform(), new x86Architecture()));
        readonly NativeProgram _program = new NativeProgram("hello");

        public VisualStudioNativeProjectFileBuilderTests()
        {
            Paths.ProjectRoot = _root;
            // Kept in a field so a test can read the dependencies that deploying recorded.
            Backend.Current = _backend = new ImmediateBackend(_root.Combine("artifacts"));
            // src/core/a.cpp gives src a nested subfolder, which the filters tests need.
            foreach (var file in new[] { "main.cpp", "src/util.cpp", "src/core/a.cpp", "hello.natvis" })
                Write(file);
            // Every test starts with these three sources, src given as a folder.
            _program.Sources.Add(_root.Combine("main.cpp"), _root.Combine("src"), _root.Combine("hello.natvis"));
        }

        /// <summary>
        /// Recursive delete, so the deployed project files go with the sources.
        /// </summary>
        public void Dispose() => Directory.Delete(_root.ToString(), true);

        NPath Write(string file)
        {
            var path = _root.Combine(file);
            Directory.CreateDirectory(path.Parent.ToString());
            File.WriteAllText(path.ToString(), "");
            return path;
        }

        (XDocument Project, XDocument Filters) Deploy(VisualStudioNativeProjectFileBuilder builder, string target = "projects/hello.vcxproj", bool dontPutFilesFromParentDirsIntoFolders = true, bool filtersRelativeToBeeRoot = true)
        {
            // The target is relative to the root, e.g. "projects/hello.vcxproj" gives
            // <root>/projects/hello.vcxproj.
            var path = _root.Combine(target);
            // Both flags default to true in this helper, so a test passes false to see the other
            // layout.
            builder.DeployTo(path, dontPutFilesFromParentDirsIntoFolders, filtersRelativeToBeeRoot);
            // The filters path is the project path's string with ".filters" appended.
            return (XDocument.Load(path.ToString()), XDocument.Load(path + ".filters"));
        }

        /// <summary>
        /// Text of each matching element, in document order.
        /// </summary>
        static string[] Values(XDocument document, string element) => document.Descendants(ns + element).Select(e => e.Value).ToArray();

        /// <summary>
        /// The Include attribute of each match, or null where an element lacks it.
        /// </summary>
        static string[] Includes(XDocument document, string element) => document.Descendants(ns + element).Select(e => (string)e.Attribute("Include")).ToArray();

        /// <summary>
        /// Reads only the first ItemGroup, the one the expectations treat as the folder list.
        /// </summary>
        static string[] Folders(XDocument filters) => filters.Root.Element(ns + "ItemGroup").Elements().Select(e => (string)e.Attribute("Include")).ToArray();

        // Each file's filter, or null where it has none, in the order of the items.
        static string[] FileFilters(XDocument filters) => filters.Descendants().Where(e => e.Name == ns + "None" || e.Name == ns + "Natvis").Select(e => (string)e.Element(ns + "Filter")).ToArray();

        /// <summary>
        /// Backslash form of a path under the root, e.g. "include" gives the root followed by
        /// \include.
        /// </summary>
        string Absolute(string folder) => _root.Combine(folder).ToString(SlashMode.Backward);

        [Fact]
        public void CollectsSourcesOfFoldersSourceLibrariesAndExtraFilesOnceEach()
        {
            // lib is used in Source mode, so its files are expected among the project's own items.
            var sourceLibrary = new NativeProgram("lib");
            sourceLibrary.Sources.Add(Write("lib/l.cpp"));
            // other keeps the default StaticLibrary mode, and o.cpp is expected to be absent.
            var staticLibrary = new NativeProgram("other");
            staticLibrary.Sources.Add(Write("other/o.cpp"));
            // util.cpp is already covered by src; the expected list still holds it once.
            _program.Sources.Add(_root.Combine("src/util.cpp"));
            _program.Libraries.Add(new NativeProgramAsLibrary(sourceLibrary) { BuildMode = NativeProgramLibraryBuildMode.Source }, new NativeProgramAsLibrary(staticLibrary));

            // extra.cpp is handed to the builder as an extra file next to the program's sources.
            var builder = new VisualStudioNativeProjectFileBuilder(_program, new[] { Write("extra.cpp") }).AddProjectConfiguration(_debug);
            var project = Deploy(builder).Project;

            // Paths relative to the projects folder, backslashed and in sorted order; hello.natvis
            // is not a None item.
            Assert.Equal(new[] { @"..\extra.cpp", @"..\lib\l.cpp", @"..\main.cpp", @"..\src\core\a.cpp", @"..\src\util.cpp" }, Includes(project, "None"));
        }

        [Fact]
        public void RefusesASecondDebugTargetAndADeployWithoutConfigurations()
        {
            var builder = new VisualStudioNativeProjectFileBuilder(_program);
            // No configuration has been added yet, so deploying is expected to throw.
            Assert.Throws<InvalidOperationException>(() => builder.DeployTo(_root.Combine("hello.vcxproj")));

            var target = new BuiltNativeProgram(_root.Combine("hello.exe"));
            // Giving the same built program twice for debug is accepted.
            builder.AddProjectConfiguration(_debug, target).AddProjectConfiguration(_debug, target);
            // A different built program for debug, which already has one, is refused.
            Assert.Throws<InvalidOperationException>(() => builder.AddProjectConfiguration(_debug, new BuiltNativeProgram(_root.Combine("other.exe"))));
        }

        [Fact]
        public void WritesAProjectFileWithEachConfiguration()
        {
            // Only debug passes this condition.
            _program.Defines.Add(c => c == _debug, "DEBUG");
            _program.IncludeDirectories.Add("include");
            // Two per-file folders for util.cpp, given as relative paths.
            _program.PerFileIncludeDirectories.Add((_root.Combine("src/util.cpp"), "include"), (_root.Combine("src/util.cpp"), "src"));
            var builder = new VisualStudioNativeProjectFileBuilder(_program)
                .AddProjectConfiguration(_debug, new BuiltNativeProgram(_root.Combine("artifacts/hello.exe")))
                .AddProjectConfiguration(_release);

            var project = Deploy(builder).Project;

            // The part before | is the identifier; x86 is named Win32 and x64 keeps its name.
            Assert.Equal(new[] { "debug|x64", "release|Win32" }, Includes(project, "ProjectConfiguration"));
            // The GUID is derived from the program name "hello".
            Assert.Equal(ProjectGenerationUtils.GuidForName("hello"), Values(project, "ProjectGUID").Single());
            // With no Visual Studio installation listed, v140 is expected; the WinRT test lists
            // one and expects v141.
            Assert.Equal("v140", Values(project, "PlatformToolset").Single());
            var build = Values(project, "NMakeBuildCommandLine");
            var rebuild = Values(project, "NMakeReBuildCommandLine");
            // Debug names a built program, so its command ends with the quoted root and the target
            // relative to the root, in forward slashes.
            Assert.EndsWith($" --no-colors --bee-driver-buildprogramroot={_root.InQuotes(SlashMode.Forward)} artifacts/hello.exe", build[0]);
            // Rebuild is the build command with -l inserted before --no-colors.
            Assert.Equal(build[0].Replace("\" --no-colors", "\" -l --no-colors"), rebuild[0]);
            // Release names no built program, so its command is only an echo, the same for
            // rebuild.
            Assert.StartsWith("echo ", build[1]);
            Assert.Equal(build[1], rebuild[1]);
            // Release still gets the element, holding an empty define list.
            Assert.Equal(new[] { "DEBUG", "" }, Values(project, "NMakePreprocessorDefinitions"));
            // The per-file folder src is expected in every configuration's search path after
            // include, each made absolute against the root.
            Assert.All(Values(project, "NMakeIncludeSearchPath"), p => Assert.Equal(Absolute("include") + ";" + Absolute("src"), p));
            // Only the debug log path is checked; $(MSBuildProjectName) is left for MSBuild to
            // expand.
            Assert.Equal(Absolute("artifacts/logs/debug/$(MSBuildProjectName).log"), Values(project, "BuildLogFile")[0]);
            Assert.Equal(new[] { @"..\main.cpp", @"..\src\core\a.cpp", @"..\src\util.cpp" }, Includes(project, "None"));
            // .natvis files become Natvis items instead of None.
            Assert.Equal(new[] { @"..\hello.natvis" }, Includes(project, "Natvis"));
        }

        [Fact]
        public void HonoursExplicitCommandsToolchainsThatCannotBuildWinRTAndInstalledVisualStudio()
        {
            var sdk = new VisualStudioSdk("sdk/windows.winmd", "sdk/platform.winmd");
            // VisualStudioToolchain supplies the SDK whose metadata paths should appear in the
            // forced-using list.
            var winrt = new NativeProgramConfiguration("winrt", new VisualStudioToolchain(new UniversalWindowsPlatform(), new ARMv7Architecture(), sdk));
            _program.CommandToBuild.Add(c => c == winrt, "make hello");
            _program.WinRTExtensions.Add(c => c == winrt, true);
            // Unconditional, so it follows the SDK paths in the winrt list.
            _program.WinRTAssemblies.Add("extra.winmd");
            // CanBuild is false, so this configuration is expected to be left out of the project.
            var cannotBuild = new NativeProgramConfiguration("other", new ToolChain(new WindowsPlatform(), new x64Architecture()) { CanBuild = false });
            var vs2017 = new MsvcInstallation(new Version(15, 9));
            // The locator list is static and shared, so the installation is removed in finally;
            // otherwise later tests would see v141 too.
            MsvcInstallation.Locator.SystemInstalledSdks.Add(vs2017);
            try
            {
                var project = Deploy(new VisualStudioNativeProjectFileBuilder(_program).AddProjectConfiguration(winrt).AddProjectConfiguration(cannotBuild)).Project;

                // Only winrt remains, and ARMv7 is named ARM.
                Assert.Equal(new[] { "winrt|ARM" }, Includes(project, "ProjectConfiguration"));
                Assert.Equal("v141", Values(project, "PlatformToolset").Single());
                // An explicit command is used unchanged for both build and rebuild.
                Assert.Equal("make hello", Values(project, "NMakeBuildCommandLine").Single());
                Assert.Equal("make hello", Values(project, "NMakeReBuildCommandLine").Single());
                // The SDK paths made absolute against the working directory, then the assembly as
                // given, each followed by a semicolon.
                var metadata = $"{sdk.WinRTWindowsMetadataPath.MakeAbsolute()};{sdk.WinRTPlatformMetadata.MakeAbsolute()};extra.winmd;";
                Assert.Equal(metadata, Values(project, "NMakeForcedUsingAssemblies").Single());
                // WinRTExtensions true is expected to add these compiler switches.
                Assert.Equal("/ZW /ZW:nostdlib", Values(project, "AdditionalOptions").Single());
            }
            finally
            {
                MsvcInstallation.Locator.SystemInstalledSdks.Remove(vs2017);
            }
        }

        [Fact]
        public void WritesAFiltersFileWithEachFileInItsFolder()
        {
            var (_, filters) = Deploy(new VisualStudioNativeProjectFileBuilder(_program).AddProjectConfiguration(_debug));

            // Each folder that holds a file is listed once, and the root itself is not.
            Assert.Equal(new[] { @"src\core", "src" }, Folders(filters));
            // In sorted path order: hello.natvis and main.cpp at the root get an empty filter,
            // a.cpp gets src\core and util.cpp gets src.
            Assert.Equal(new[] { "", "", @"src\core", "src" }, FileFilters(filters));
            var project = _root.Combine("projects/hello.vcxproj");
            // Deploying is expected to record the filters file as a dependency of the project file
            // with the backend.
            Assert.Contains((project, new NPath(project + ".filters")), _backend.Dependencies);
        }

        [Fact]
        public void FiltersRelativeToTheProjectFolderLeaveOutParentFoldersOnlyWhenAsked()
        {
            var builder = new VisualStudioNativeProjectFileBuilder(_program).AddProjectConfiguration(_debug);

            // The project now lies in src and filters are relative to it, with the first flag left
            // true.
            var (_, filters) = Deploy(builder, "src/hello.vcxproj", filtersRelativeToBeeRoot: false);
            Assert.Equal(new[] { "core" }, Folders(filters));
            // Root files lie in a parent folder and get no Filter element (null); util.cpp sits in
            // the project folder itself, so its filter is empty.
            Assert.Equal(new[] { null, null, "core", "" }, FileFilters(filters));

            (_, filters) = Deploy(builder, "src/hello.vcxproj", false, false);
            // With both flags false, parent-folder files go under a ".." filter, which is listed
            // as a folder too.
            Assert.Equal(new[] { "..", "core" }, Folders(filters));
            Assert.Equal(new[] { "..", "..", "core", "" }, FileFilters(filters));
        }

        [Fact]
        public void DescribesTheDeployedProjectToASolution()
        {
            var path = _root.Combine("projects/hello.vcxproj");
            // DeployTo returns the project as a solution sees it.
            var file = new VisualStudioNativeProjectFileBuilder(_program).AddProjectConfiguration(_debug).DeployTo(path);

            Assert.Equal(path, file.Path);
            Assert.Equal("hello", file.Name);
            Assert.Equal(ProjectGenerationUtils.GuidForName("hello"), file.Guid);
            // Braced, uppercase, hyphenated form.
            Assert.Matches("^{[0-9A-F]{8}(-[0-9A-F]{4}){3}-[0-9A-F]{12}}$", file.Guid);
            Assert.Equal("{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}", file.GuidForProjectKind);
            Assert.Equal(new IProjectConfiguration[] { _debug }, file.Configurations);
            // The program has no libraries, so there are no dependencies.
            Assert.Empty(file.Dependencies);
            Assert.True(file.IsGenerated);
            // A GUID given to the constructor replaces the one derived from the name.
            Assert.Equal("{GIVEN}", new VisualStudioNativeProjectFile(path, "hello", file.Configurations, "{GIVEN}").Guid);
        }

        /// <summary>
        /// A configuration type the project file does not know, used for the last check.
        /// </summary>
        class ForeignConfiguration : IProjectConfiguration
        {
        }

        [Fact]
        public void NamesTheVisualStudioPlatform()
        {
            // The platform decides first: PS4 gives ORBIS whatever the architecture.
            Assert.Equal("ORBIS", VisualStudioNativeProjectFile.PlatformIdentifierFor(new PS4Platform(), new x64Architecture()));
            Assert.Equal("Win32", VisualStudioNativeProjectFile.PlatformIdentifierFor(new WindowsPlatform(), new x86Architecture()));
            Assert.Equal("ARM", VisualStudioNativeProjectFile.PlatformIdentifierFor(new UniversalWindowsPlatform(), new ARMv7Architecture()));
            // Linux with ARMv7 still gives x64, so the architecture is not used there.
            Assert.Equal("x64", VisualStudioNativeProjectFile.PlatformIdentifierFor(new LinuxPlatform(), new ARMv7Architecture()));
            // Windows with Arm64 has no name and is expected to throw.
            Assert.Throws<ArgumentException>(() => VisualStudioNativeProjectFile.PlatformIdentifierFor(new WindowsPlatform(), new Arm64Architecture()));

            var file = new VisualStudioNativeProjectFile(_root.Combine("hello.vcxproj"), "hello", new[] { _debug });
            Assert.Equal("x64", file.VisualStudioProjectPlatformIdentifierFor(_debug));
            // A configuration that is not a NativeProgramConfiguration is expected to throw.
            Assert.Throws<ArgumentException>(() => file.VisualStudioProjectPlatformIdentifierFor(new ForeignConfiguration()));
        }
    }
}
