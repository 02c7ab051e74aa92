using System;
using VSLabCore;

namespace VSLab.Chart3D
{
    public static class Package
    {
        /// <summary>
        /// Данные пакета
        /// </summary>
        [Serializable]
        public class VSLabChart3DPackage : Packages.Package
        {
            public VSLabChart3DPackage()
            {
            }
        }
    }
}
