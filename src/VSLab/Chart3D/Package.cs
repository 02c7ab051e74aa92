/*
 * Defines a package type whose only behaviour is to open the VSLab.Chart3D namespace through the
 * shared environment when its names are opened.
 */
using System;
using Microsoft.FSharp.Core;
using static VSLabCore;

namespace VSLab.Chart3D
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class Package
    {
        /// <summary>
        /// The Chart3D package: opens VSLab.Chart3D in F# Interactive.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.ObjectType)]
        public class VSLabChart3DPackage : Packages.Package
        {
            public VSLabChart3DPackage()
            {
            }

            public override void OpenNames()
            {
                // The namespace is passed as a plain string, so renaming the namespace is not
                // caught at compile time and this literal must be updated by hand.
                Environment.OpenNS("VSLab.Chart3D");
            }
        }
    }
}
