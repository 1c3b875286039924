/*
 * Entity Framework Core context over a local SQLite file, with sets for grants, events, barriers,
 * devices and status. Each static helper opens its own short-lived context. Cleanup deletes grants
 * and events, and adding an event saves it before requesting an access-log send.
 */
using System;
using Microsoft.EntityFrameworkCore;
using System.Security.Cryptography;
using System.Text.Json;
using HMITicket.DB.Model;
using Barrier = HMITicket.DB.Model.Barrier;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;

namespace HMITicket.DB
{
    public class DBContext : DbContext
    {
        public DbSet<GrantedList> GrantedList { get; set; }
        public DbSet<Event> Events { get; set; }
        public DbSet<Barrier> Barriers { get; set; }
        public DbSet<Device> Devices { get; set; }
        public DbSet<Status> Status { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // The data source is a relative path, so the file location depends on the process
            // working directory.
            optionsBuilder.UseSqlite(@"Data Source = HMITicket.sqlite3").EnableSensitiveDataLogging();
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {

            // Barrier.DeviceId is configured as a foreign key to Device without navigation
            // properties on either side.
            modelBuilder.Entity<Barrier>()
                .HasOne<Device>()
                .WithMany()
                .HasForeignKey(p => p.DeviceId);


        }

        public static async Task DatabaseCleanupAsync()
        {
            using (DBContext _context = new())
            {
                // A grant goes if flagged Deleted or if End plus 15 days is before now, so an End
                // on day 1 is removed from day 16.
                var grants = _context.GrantedList.Where(b => b.Deleted || (b.End.AddDays(15) < DateTime.Now)).ToList();
                foreach (var i in grants)
                {
                    _context.GrantedList.Remove(i);
                }
                // Only events strictly earlier than the first Status row's LastAccessLogSent are
                // removed.
                var events = _context.Events.Where(b => b.When<_context.Status.FirstOrDefault().LastAccessLogSent);
                foreach (var i in events)
                {
                    _context.Events.Remove(i);
                }
                // All queued removals are committed in one SaveChangesAsync call.
                await _context.SaveChangesAsync();
            }

        }

        public static async Task<bool> AddEventAsync(Event e)
        {
            try
            {
                using (DBContext _context = new())
                {
                    _context.Events.Add(e);

                    await _context.SaveChangesAsync();
                    // If sending throws after the save succeeded, the catch still returns false
                    // although the event is stored.
                    await CommManager.SendAccessLog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                if (ex.InnerException != null)
                {
                    Console.WriteLine("Inner: " + ex.InnerException.Message);
                }
                return false;
            }
        }




    }
}
