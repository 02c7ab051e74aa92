using System;
using System.Windows.Forms;
using Microsoft.FSharp.Core;

namespace VSLab.Shell
{
    [CompilationMappingAttribute(SourceConstructFlags.Module)]
    public static class Package
    {
        [Serializable()]
        [CompilationMappingAttribute(SourceConstructFlags.ObjectType)]
        public class VSLabShellPackage : Packages.Package
        {
            public VSLabShellPackage()
            {
            }
        }
    }
}
