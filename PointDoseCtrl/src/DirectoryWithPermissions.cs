using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PointDoseCtrl
{
  /// <summary>
  /// Creates the shared data folders (scanner check stamps, lots, the calibration database) so that
  /// every user of the machine may write into them.
  /// </summary>
  public static class DirectoryWithPermissions
  {
    /// <summary>
    /// Creates the directory (and its parents) if missing and grants "Everyone" full control on it,
    /// inherited by the files and folders created inside.
    /// </summary>
    public static void CreateDirectory(string path)
    {
      var directoryInfo = Directory.CreateDirectory(path);

      // Windows ACLs only; Mono on Linux has none and throws PlatformNotSupportedException.
      if (PlatformID.Win32NT != Environment.OSVersion.Platform) return;

      var ds = directoryInfo.GetAccessControl();
      var dsar = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                          FileSystemRights.FullControl,
                                          InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                          PropagationFlags.None, AccessControlType.Allow);
      ds.AddAccessRule(dsar);
      directoryInfo.SetAccessControl(ds);
    }
  }
}
