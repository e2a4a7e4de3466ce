/*
 * Configures Entity Framework 6 to use SQLite and defines the context that exposes lots,
 * calibrations and entries. GafPtConfiguration registers the SQLite provider factories and
 * services and installs an initializer in place of schema creation. When the database file named
 * by the connection string's Data Source does not exist, that initializer copies gafpt.sqlite from
 * the working directory to that path. On Windows it then grants Everyone full control over the
 * copy.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PointDoseCtrl.Model
{
  public class GafPtContext : DbContext
  {
    public GafPtContext() { }

    public DbSet<Lot> Lots { get; set; }
    public DbSet<Calibration> Calibrations { get; set; }
    public DbSet<GafPt> GafPts { get; set; }
  }

  public class SQLiteInitializeDatabase<TContext> : IDatabaseInitializer<TContext> where TContext : DbContext
  {
    public void InitializeDatabase (TContext context)
    {
      // Example: "Data Source=C:\db\gafpt.sqlite;Version=3" yields "C:\db\gafpt.sqlite". Keys must
      // match exactly, so different casing or spaces around "Data Source" are skipped.
      foreach (var configuration in context.Database.Connection.ConnectionString.Split (';'))
      {
        var keyValue = configuration.Split ('=');
        if ("Data Source" != keyValue[0])
        {
          continue;
        }

        Console.Out.WriteLine ("Checking for existence of database " + keyValue[1]);
        // An existing file is left as it is, whatever its contents.
        if (File.Exists (keyValue[1]))
        {
          return; // Already initialized.
        }

        Console.Out.WriteLine(@"Copying .\gafpt.sqlite to " + keyValue[1] + " to initialize DB");
        // The directory is created first because File.Copy does not create it; the existence check
        // above keeps this non-overwriting copy from throwing.
        DirectoryWithPermissions.CreateDirectory (Path.GetDirectoryName (keyValue[1]));
        File.Copy (@".\gafpt.sqlite", keyValue[1]);

        // Expand permission to "Everyone" (Windows ACLs only; Mono on Linux has none).
        if (PlatformID.Win32NT != Environment.OSVersion.Platform) return;
        var fileInfo = new FileInfo(keyValue[1]);
        var fs = fileInfo.GetAccessControl();
        var fsar = new FileSystemAccessRule (new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                             FileSystemRights.FullControl, AccessControlType.Allow);
        fs.AddAccessRule (fsar);
        fileInfo.SetAccessControl (fs);
        // Only the first Data Source entry is acted on.
        return;
      }
    }
  }

  public class GafPtConfiguration : DbConfiguration
  {
    public GafPtConfiguration ()
    {
      SetProviderFactory ("System.Data.SQLite", new System.Data.SQLite.SQLiteFactory ());
      SetProviderFactory ("System.Data.SQLite.EF6", new System.Data.SQLite.EF6.SQLiteProviderFactory ());
      SetProviderServices ("System.Data.SQLite", (DbProviderServices) System.Data.SQLite.EF6.SQLiteProviderFactory.Instance.GetService (typeof (DbProviderServices)));
      SetProviderFactoryResolver (new SQLiteProviderFactoryResolver ());

      // This replaces the default initializer, so the schema comes from the copied file.
      SetDatabaseInitializer(new SQLiteInitializeDatabase<GafPtContext>());
    }
  }
}
