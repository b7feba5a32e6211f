/*
 * Groups startup registrations into one extension method per concern, each called on the service
 * collection during startup. Several read settings through AppSettings, so its configuration must
 * be set by the time these registrations are used, and the JWT validation reuses JwtHelper's key
 * so issued tokens validate. The Autofac module adds service classes found by reflection over
 * InternalApp.Assemblies.
 */
using AspNetCoreRateLimit;
using Autofac;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using Microsoft.OpenApi;
using DORDEBEXWCS_Core.Authorization;
using DORDEBEXWCS_Core.BaseServices;
using DORDEBEXWCS_Core.Caches;
using DORDEBEXWCS_Core.Core;
using DORDEBEXWCS_Core.DB;
using DORDEBEXWCS_Core.Helper;

namespace DORDEBEXWCS_Core.Extensions
{
    public static class ServiceSetup
    {
        public static void AddAllOptionRegister(this IServiceCollection services) => services.AddOptions();

        public static void AddMemoryCacheSetup(this IServiceCollection services)
        {
            services.AddMemoryCache();
            services.AddDistributedMemoryCache();
            services.AddSingleton<ICacheService, MemoryCacheService>();
        }

        /// <summary>
        /// Registers WCSDbContext on SQLite with ConnectionStrings:Default, read from
        /// IConfiguration each time the options are built.
        /// </summary>
        public static void AddSqlsugarSetup(this IServiceCollection services) =>
            services.AddDbContext<WCSDbContext>((sp, options) => options.UseSqlite(sp.GetRequiredService<IConfiguration>().GetConnectionString("Default")));

        /// <summary>
        /// DBSeed is used once by UseApplicationSetup, only when the database has just been
        /// created.
        /// </summary>
        public static void AddDbSetup(this IServiceCollection services) => services.AddSingleton<DBSeed>();

        /// <summary>
        /// The policy name comes from Cors:PolicyName, and that same name has to be given to
        /// UseCors for the policy to apply.
        /// </summary>
        public static void AddCorsSetup(this IServiceCollection services) =>
            services.AddCors(c => c.AddPolicy(AppSettings.Get("Cors", "PolicyName"), p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));

        /// <summary>
        /// Profiler pages are served under /profiler.
        /// </summary>
        public static void AddMiniProfilerSetup(this IServiceCollection services) => services.AddMiniProfiler(o => o.RouteBasePath = "/profiler");

        public static void AddSwaggerSetup(this IServiceCollection services) =>
            services.AddSwaggerGen(c => c.SwaggerDoc("v1", new OpenApiInfo { Title = "WCS", Version = "v1" }));

        public static void AddHttpContextSetup(this IServiceCollection services)
        {
            services.AddHttpContextAccessor();
            // A singleton still sees the current request, because AspNetUser reads HttpContext
            // through the accessor on each call.
            services.AddSingleton<IUser, AspNetUser>();
        }

        /// <summary>
        /// Rules come from the IpRateLimiting section; counters live in memory, so they reset on
        /// restart and are not shared between instances.
        /// </summary>
        public static void AddIpPolicyRateLimitSetup(this IServiceCollection services, IConfiguration configuration)
        {
            services.Configure<IpRateLimitOptions>(configuration.GetSection("IpRateLimiting"));
            services.AddInMemoryRateLimiting();
            services.AddSingleton<IRateLimitConfiguration, RateLimitConfiguration>();
        }

        /// <summary>
        /// Tokens must match Jwt:Issuer and Jwt:Audience and be signed with JwtHelper's key, and
        /// expiry is checked with 30 seconds of tolerance.
        /// </summary>
        public static void AddAuthorizationSetup(this IServiceCollection services) =>
            services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(o => o.TokenValidationParameters = new TokenValidationParameters
            {
                IssuerSigningKey = JwtHelper.SecurityKey,
                ValidIssuer = AppSettings.Get("Jwt", "Issuer"),
                ValidAudience = AppSettings.Get("Jwt", "Audience"),
                ClockSkew = TimeSpan.FromSeconds(30)
            });
    }

    public class AutofacModuleRegister : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Matching types are registered as all their interfaces and as themselves, so a
            // consumer can ask for either the concrete service or IService<T>.
            builder.RegisterAssemblyTypes(InternalApp.Assemblies)
                .Where(x => x.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IService<>)))
                .AsImplementedInterfaces().AsSelf();
        }
    }
}
