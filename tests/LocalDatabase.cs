using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace control_inventario_ce.Tests
{
    // Each test gets its own SQLite file: Data() puts data0412.sqlite under ApplicationData,
    // which Mono takes from XDG_CONFIG_HOME.
    public abstract class LocalDatabase
    {
        protected LocalDatabase()
        {
            NewDatabase();
        }

        // Services created from now on use a new, empty SQLite file: another handheld.
        protected static void NewDatabase()
        {
            // A fresh folder per call, so no test sees another's file.
            string folder = Path.Combine(Path.GetTempPath(), "cice-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The variable is process-wide, which is why test parallelization is turned off.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        }
    }
}
