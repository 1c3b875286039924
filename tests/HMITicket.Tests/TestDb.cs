using AccessConfig.Data;
using HMITicket.Business;
using Microsoft.EntityFrameworkCore;

// The program keeps its settings, hub connection and database in statics and one file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HMITicket.Tests;

public static class TestDb
{
    /// <summary>
    /// CommandProcessor.SendFrame blocks a pool thread while the reply it waits for is handed in on
    /// another; a cold test host has too few threads for that inside its 500 ms.
    /// </summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    public static void WarmThreadPool()
    {
        ThreadPool.SetMinThreads(16, 16);
    }

    /// <summary>
    /// A new database file as Startup migrates it, and settings back at their defaults.
    /// </summary>
    public static void Reset()
    {
        using (DB2 db = new())
        {
            db.Database.EnsureDeleted();
            db.Database.Migrate();
        }
        ConfigManager.Instance = (ConfigManager)Activator.CreateInstance(typeof(ConfigManager), true)!;
    }
}
