using HMITicket.DB;
using HMITicket.DB.Model;
using Microsoft.EntityFrameworkCore;

namespace AccessConfig.Data;

/// <summary>
/// The terminal's database: the tables of DBContext and the settings table.
/// </summary>
public class DB2 : DBContext
{
    public DbSet<Config> Configs { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        modelBuilder.Entity<Config>().HasKey(c => c.Name);
        modelBuilder.Entity<Status>().HasData(new Status { Id = 1 });
    }

    public string GetConfig(string name)
    {
        return Configs.Find(name)?.Value;
    }

    /// <summary>
    /// With keepExisting a value already stored stays as it is.
    /// </summary>
    public void SaveConfig(string name, string value, bool keepExisting)
    {
        Config config = Configs.Find(name);
        if (config == null)
            Configs.Add(new Config { Name = name, Value = value });
        else if (!keepExisting)
            config.Value = value;
        SaveChanges();
    }
}
