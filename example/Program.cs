// Writes a few sources into a fresh folder, describes a program with them and prints the Visual
// Studio project generated for two configurations.
using System;
using System.IO;
using Bee.Core;
using Bee.NativeProgramSupport;
using Bee.ProjectGeneration.VisualStudio;
using NiceIO;

// A new uniquely named temporary folder, so files from an earlier run never mix in.
var root = new NPath(Directory.CreateTempSubdirectory("hello").FullName);
foreach (var file in new[] { "main.cpp", "src/util.cpp", "hello.natvis" })
{
    var path = root.Combine(file);
    // The src folder must exist before File.WriteAllText can create util.cpp inside it.
    Directory.CreateDirectory(path.Parent.ToString());
    File.WriteAllText(path.ToString(), "");
}
// Static settings, set before anything is deployed; relative include folders such as "include" are
// resolved against this root.
Paths.ProjectRoot = root;
Backend.Current = new ImmediateBackend(root.Combine("artifacts"));

var debug = new NativeProgramConfiguration("debug", new ToolChain(new WindowsPlatform(), new x64Architecture()));
var release = new NativeProgramConfiguration("release", new ToolChain(new WindowsPlatform(), new x86Architecture()));
var program = new NativeProgram("hello");
// src is a folder, so util.cpp below it is listed too.
program.Sources.Add(root.Combine("main.cpp"), root.Combine("src"), root.Combine("hello.natvis"));
// Only the debug configuration passes this condition, so release gets no define.
program.Defines.Add(c => c == debug, "DEBUG");
program.IncludeDirectories.Add("include");

var projectPath = root.Combine("projects", "hello.vcxproj");
new VisualStudioNativeProjectFileBuilder(program)
    .AddProjectConfiguration(debug, new BuiltNativeProgram(root.Combine("artifacts", "hello.exe")))
    .AddProjectConfiguration(release)
    .DeployTo(projectPath);

Console.WriteLine(File.ReadAllText(projectPath.ToString()));
// The filters file lies beside the project, named by appending ".filters" to its path.
Console.WriteLine(File.ReadAllText(projectPath + ".filters"));
