using System;
using Microsoft.FSharp.Core;
using static VSLabCore;

namespace VSLab.Chart3D
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class Package
    {
        /// <summary>
        /// Данные пакета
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
                Environment.OpenNS("VSLab.Chart3D");
            }
        }
    }
}
