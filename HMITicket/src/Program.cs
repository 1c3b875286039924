/*
 * Entry point: loads the configuration into the shared Configuration property, then builds the
 * access application and runs its Startup and then its Start.
 */
using HMITicket.Business;
using Microsoft.Extensions.Configuration;

namespace HMITicket;

public class Program
{
    /// <summary>
    /// appsettings.json beside the program, overridden by --Key=value arguments.
    /// </summary>
    public static IConfiguration Configuration { get; set; }

    public static void Main(string[] args)
    {
        // A missing appsettings.json is not an error.
        Configuration = new ConfigurationBuilder()
            .AddJsonFile("appsettings.json", optional: true)
            .AddCommandLine(args)
            .Build();

        AccessIOApp app = new();
        app.Startup();
        app.Start();
    }
}
