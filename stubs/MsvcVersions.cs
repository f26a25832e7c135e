// Stand-in for the list of Visual Studio installations of this machine, which only a Windows host
// can read: there are none here, and a caller may add one.
using System;
using System.Collections.Generic;

namespace Bee.Toolchain.VisualStudio.MsvcVersions
{
    public class MsvcInstallation
    {
        public MsvcInstallation(Version version)
        {
            Version = version;
        }

        public Version Version { get; }

        public static MsvcLocator Locator { get; } = new MsvcLocator();
    }

    public class MsvcLocator
    {
        public List<MsvcInstallation> SystemInstalledSdks { get; } = new List<MsvcInstallation>();
    }
}
