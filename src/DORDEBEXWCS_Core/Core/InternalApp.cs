/*
 * Holds the process-wide configuration, host environment and root service provider, filled by the
 * three ConfigureApplication overloads during startup. Code that reads RootServices or
 * HostEnvironment before the matching overload has run gets null.
 */
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace DORDEBEXWCS_Core.Core
{
    public static class InternalApp
    {
        public static IConfiguration Configuration { get; private set; }
        public static IHostEnvironment HostEnvironment { get; private set; }
        public static IServiceProvider RootServices { get; private set; }

        /// <summary>
        /// Loaded once, when the class is first used, from every DORDEBEXWCS_*.dll in the app base
        /// directory; entity mapping and service registration scan this list.
        /// </summary>
        public static Assembly[] Assemblies { get; } = Directory.GetFiles(AppContext.BaseDirectory, "DORDEBEXWCS_*.dll")
            .Select(x => Assembly.Load(AssemblyName.GetAssemblyName(x))).ToArray();

        public static void ConfigureApplication(IConfiguration configuration) => Configuration = configuration;

        public static void ConfigureApplication(WebApplicationBuilder builder)
        {
            Configuration = builder.Configuration;
            HostEnvironment = builder.Environment;
        }

        public static void ConfigureApplication(WebApplication app) => RootServices = app.Services;
    }
}
