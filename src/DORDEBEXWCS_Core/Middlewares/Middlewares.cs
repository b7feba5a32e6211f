/*
 * Startup helpers and two middlewares. UseApplicationSetup creates the database on first run and
 * seeds it only when EnsureCreated reports that it created it. ApiLogMiddleware captures the
 * response of each /api request in memory, copies it to the real body, then writes a Sys_Log row
 * with request, response, user and timing. Logging the request body needs HttpRequestMiddleware to
 * have enabled buffering earlier in the pipeline.
 */
using System.Diagnostics;
using AspNetCoreRateLimit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using DORDEBEXWCS_Core.DB;
using DORDEBEXWCS_Core.NLogManager;

namespace DORDEBEXWCS_Core.Middlewares
{
    public static class MiddlewareSetup
    {
        public static void UseApplicationSetup(this WebApplication app)
        {
            using IServiceScope scope = app.Services.CreateScope();
            WCSDbContext db = scope.ServiceProvider.GetRequiredService<WCSDbContext>();
            if (db.Database.EnsureCreated())
            {
                scope.ServiceProvider.GetRequiredService<DBSeed>().Seed(db);
            }
        }

        public static void UseSwaggerMiddle(this IApplicationBuilder app, Func<Stream> streamHtml)
        {
            app.UseSwagger();
            app.UseSwaggerUI(c =>
            {
                c.SwaggerEndpoint("/swagger/v1/swagger.json", "WCS");
                // IndexStream replaces the UI's default index page with the stream the delegate
                // returns.
                c.IndexStream = streamHtml;
            });
        }

        public static void UseIpLimitMiddle(this IApplicationBuilder app) => app.UseIpRateLimiting();

        public static void UseApiLogMiddleware(this IApplicationBuilder app) => app.UseMiddleware<ApiLogMiddleware>();
    }

    public class HttpRequestMiddleware
    {
        private readonly RequestDelegate _next;
        public HttpRequestMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public Task InvokeAsync(HttpContext context)
        {
            // Buffering makes the body rereadable; ApiLogMiddleware rewinds it afterward to log
            // it.
            context.Request.EnableBuffering();
            return _next(context);
        }
    }

    public class ApiLogMiddleware
    {
        private readonly RequestDelegate _next;
        public ApiLogMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            // Paths outside /api bypass all capture and logging.
            if (!context.Request.Path.StartsWithSegments("/api"))
            {
                await _next(context);
                return;
            }
            DateTime beginDate = DateTime.Now;
            Stopwatch stopwatch = Stopwatch.StartNew();
            Stream body = context.Response.Body;
            using MemoryStream response = new MemoryStream();
            // Downstream writes land in the memory stream so they can be logged. The finally block
            // copies them to the real body and restores it; if the pipeline throws, the copy still
            // happens but the exception propagates and no log row is written.
            context.Response.Body = response;
            try
            {
                await _next(context);
            }
            finally
            {
                response.Position = 0;
                await response.CopyToAsync(body);
                context.Response.Body = body;
            }
            try
            {
                string request = context.Request.QueryString.ToString();
                // The body is appended only when seekable, which needs buffering; "?id=3" with
                // body "{}" logs "?id=3{}".
                if (context.Request.Body.CanSeek)
                {
                    context.Request.Body.Position = 0;
                    request += await new StreamReader(context.Request.Body).ReadToEndAsync();
                }
                using IServiceScope scope = context.RequestServices.CreateScope();
                WCSDbContext db = scope.ServiceProvider.GetRequiredService<WCSDbContext>();
                JObject log = JObject.FromObject(new
                {
                    Url = context.Request.Path.ToString(),
                    RequestParam = request,
                    ResponseParam = System.Text.Encoding.UTF8.GetString(response.ToArray()),
                    UserName = context.User.FindFirst("UserName")?.Value,
                    BeginDate = beginDate,
                    EndDate = DateTime.Now,
                    ElapsedTime = (int)stopwatch.ElapsedMilliseconds
                });
                // The anonymous object's property names must match Sys_Log's properties for
                // ToObject to fill them.
                db.Add(log.ToObject(db.EntityType("Sys_Log")));
                db.SaveChanges();
            }
            catch (Exception ex)
            {
                // A logging failure is written to the file log and swallowed, so it never alters
                // the response already sent.
                NLogHelper.Error("接口日志记录失败", ex);
            }
        }
    }
}
