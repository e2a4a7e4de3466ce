using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PointDoseCtrl;
using PointDoseCtrl.Controls;
using PointDoseCtrl.Model;
using Xunit;

namespace FilmQaPro.Tests
{
    public class PointDoseTests
    {
        [Fact]
        public void ActiveCalibrationGrid_SortsDescendingThroughTheSortableList()
        {
            // ActiveCalibrationList binds its grid to a SortableBindingList and sorts it by the
            // Expires column, newest first.
            var calibrations = new SortableBindingList<ActiveCalibration>
            {
                new ActiveCalibration { Name = "a", Expires = "2026-05-01" },
                new ActiveCalibration { Name = "b", Expires = "2028-01-01" },
                new ActiveCalibration { Name = "c", Expires = "2027-03-01" },
            };
            using (var grid = new DataGridView { BindingContext = new BindingContext(), AllowUserToAddRows = false })
            {
                grid.DataSource = new BindingSource { DataSource = calibrations };
                grid.Sort(grid.Columns["Expires"], ListSortDirection.Descending);
                Assert.Equal(new[] { "b", "c", "a" }, grid.Rows.Cast<DataGridViewRow>().Select(row => ((ActiveCalibration)row.DataBoundItem).Name));
            }
        }

        [Fact]
        public void DataFolder_IsCreatedUnderMono()
        {
            // The scanner check stamp, the lots and the database go into folders made this way;
            // the Windows ACL grant must not stop it here.
            var root = Path.Combine(Path.GetTempPath(), "PointDoseTests_" + Guid.NewGuid().ToString("N"));
            try
            {
                var lots = Path.Combine(root, "FilmQAPro", "Lots");
                DirectoryWithPermissions.CreateDirectory(lots);
                Assert.True(Directory.Exists(lots));
            }
            finally { if (Directory.Exists(root)) Directory.Delete(root, true); }
        }

        [Fact]
        public void SeedDatabase_OpensWithTheNativeSQLite_AndHoldsTheModelTables()
        {
            // gafpt.sqlite ships beside the assemblies; SQLiteInitializeDatabase copies it into place.
            var seed = Path.Combine(Path.GetDirectoryName(typeof(DirectoryWithPermissions).Assembly.Location), "gafpt.sqlite");
            using (var connection = new SQLiteConnection("Data Source=" + seed + ";Read Only=True"))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "SELECT name FROM sqlite_master WHERE type = @type ORDER BY name";
                command.Parameters.AddWithValue("@type", "table");
                var tables = new System.Collections.Generic.List<string>();
                using (var reader = command.ExecuteReader())
                    while (reader.Read()) tables.Add(reader.GetString(0));
                Assert.Equal(new[] { "Calibrations", "GafPts", "Lots" }, tables.Where(name => !name.StartsWith("sqlite_")));
            }
        }
    }
}
