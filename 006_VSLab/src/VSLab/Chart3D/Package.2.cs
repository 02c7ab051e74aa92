using System;
using Microsoft.FSharp.Core;

namespace VSLab.Chart3D {
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class Package {
    [Serializable()]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class VSLabChart3DPackage: Packages.Package {
      public VSLabChart3DPackage() : base() {
      }

      public override void OpenNames() {
        Environment.OpenNS("VSLab.Chart3D");
      }
    }
  }
}
