/*
 * Defines the VSLab shell package, whose OpenNames override asks VSLab.Environment.OpenNS to open
 * the VSLab.Chart3D namespace.
 */
using System;
using Microsoft.FSharp.Core;

namespace VSLab.Shell
{
    [CompilationMappingAttribute(SourceConstructFlags.Module)]
    public static class Package
    {
        [Serializable]
        [CompilationMappingAttribute(SourceConstructFlags.ObjectType)]
        public class VSLabShellPackage : Packages.Package
        {
            public VSLabShellPackage()
            {
            }

            public override void OpenNames()
            {
                VSLab.Environment.OpenNS("VSLab.Chart3D");
            }
        }
    }
}
