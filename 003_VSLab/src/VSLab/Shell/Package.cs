using System;

namespace VSLab.Shell
{
    public static class Package
    {
        [Serializable]
        public class VSLabShellPackage : Packages.Package
        {
            public override void OpenNames()
            {
                VSLab.Environment.OpenNS("VSLab.Chart3D");
            }
        }
    }
}
