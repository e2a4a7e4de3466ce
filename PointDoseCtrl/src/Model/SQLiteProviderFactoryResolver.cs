using System.Data.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;

namespace PointDoseCtrl.Model
{
  /// <summary>
  /// Tells EF6 the ADO.NET factory of a connection. The served System.Data.SQLite (its .NET
  /// Standard 2.0 build) does not expose SQLiteConnection.DbProviderFactory, through which EF6's
  /// default resolver asks, so its connections are answered here with SQLiteFactory.
  /// </summary>
  public class SQLiteProviderFactoryResolver : IDbProviderFactoryResolver
  {
    public DbProviderFactory ResolveProviderFactory (DbConnection connection)
    {
      return DbProviderFactories.GetFactory (connection) ?? (connection is SQLiteConnection ? SQLiteFactory.Instance : null);
    }
  }
}
