/*
 * A ToolChain that also carries a Visual Studio SDK, whose two WinRT metadata paths are kept
 * exactly as given, relative or absolute.
 */
using Bee.Core;
using Bee.NativeProgramSupport;
using NiceIO;

namespace Bee.Toolchain.VisualStudio
{
    public class VisualStudioToolchain : ToolChain
    {
        public VisualStudioToolchain(Platform platform, Architecture architecture, VisualStudioSdk sdk) : base(platform, architecture)
        {
            Sdk = sdk;
        }

        public VisualStudioSdk Sdk { get; }
    }

    public class VisualStudioSdk
    {
        public VisualStudioSdk(NPath winRTWindowsMetadataPath, NPath winRTPlatformMetadata)
        {
            WinRTWindowsMetadataPath = winRTWindowsMetadataPath;
            WinRTPlatformMetadata = winRTPlatformMetadata;
        }

        public NPath WinRTWindowsMetadataPath { get; }

        public NPath WinRTPlatformMetadata { get; }
    }
}
