using System;

namespace GrwFI592pWHL3iNFtbK
{
    /// <summary>
    /// Marks the type whose static ShowMessage shows a licence message.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal class LicenseAttribute : Attribute
    {
    }
}
