/*
 * Boots the web host. Autofac replaces the default container, configuration is narrowed to
 * appsettings.json, and services for data, mapping, jobs, authorization and JSON are registered.
 * The middleware pipeline is then built and run. The order of the middleware calls below sets the
 * order in which requests pass through them.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System.Reflection;
using System.Text;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.Authorization;
using DORDEBEXWCS_Core.Core;
using DORDEBEXWCS_Core.Extensions;
using DORDEBEXWCS_Core.Filter;
using DORDEBEXWCS_Core.Helper;
using DORDEBEXWCS_Core.Middlewares;
using DORDEBEXWCS_QuartzJob;
using DORDEBEXWCS_QuartzJob.QuartzExtensions;
using AlleVel.Filter;

var builder = WebApplication.CreateBuilder(args);

#region Autofac
// 仅仅在项目启动时扫描一次，不需要每次创建都扫描一次，性能过慢
builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory())
    .ConfigureContainer<ContainerBuilder>(builder =>
    {
        // Registers three Autofac modules; the last one gives controllers property injection.
        builder.RegisterModule(new AutofacModuleRegister());
        builder.RegisterModule(new QuartzJobAutofacModuleRegister());
        builder.RegisterModule<AlleVel.Filter.AutofacPropertityModuleReg>();
    });
#endregion

#region Config
builder.Host.ConfigureAppConfiguration((hostingContext, config) =>
{
    InternalApp.ConfigureApplication(hostingContext.Configuration);
    // Clearing the sources drops environment variables, command-line arguments and other default
    // files, so only appsettings.json is read, and it is not reloaded when it changes.
    config.Sources.Clear();
    config.AddJsonFile("appsettings.json", optional: true, reloadOnChange: false);
});

InternalApp.ConfigureApplication(builder);
builder.Services.AddSingleton(new AppSettings(builder.Configuration));

#endregion

#region Service
//添加所有选项注册  
builder.Services.AddAllOptionRegister();
builder.Services.AddMemoryCacheSetup();
builder.Services.AddSqlsugarSetup();
builder.Services.AddDbSetup();
builder.Services.AddAutoMapperSetup();
builder.Services.AddCorsSetup();
builder.Services.AddMiniProfilerSetup();
builder.Services.AddSwaggerSetup();
builder.Services.AddJobSetup();
builder.Services.AddHttpContextSetup();
// Runs the Quartz jobs as a hosted service that starts and stops with the app.
builder.Services.AddHostedService<QuartzJobHostedService>();
builder.Services.AddMvc(options =>
{
    // These filters run on every MVC action, alongside the global exception filter added below.
    options.Filters.Add(typeof(ApiAuthorizeFilter));
    options.Filters.Add(typeof(ActionExecuteFilter));
});
// 添加授权
builder.Services.AddAuthorizationSetup();
builder.Services.AddIpPolicyRateLimitSetup(builder.Configuration);

builder.Services.AddScoped(typeof(UseServiceDIAttribute));
builder.Services.AddSession();
builder.Services.AddHttpClient();
builder.Services.AddControllers(o =>
{
    o.Filters.Add(typeof(GlobalExceptionsFilter));
}).AddNewtonsoftJson(options =>
{
    // Reference loops are serialized rather than rejected, dates are written as local time in the
    // given pattern, and enums are written as their names.
    options.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Serialize;
    options.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();//驼峰命名
    options.SerializerSettings.DateFormatString = "yyyy-MM-dd HH:mm:ss";
    options.SerializerSettings.NullValueHandling = NullValueHandling.Include;
    options.SerializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.Local;
    options.SerializerSettings.Converters.Add(new StringEnumConverter());
}); ;
builder.Services.AddEndpointsApiExplorer();

//注册控制器ControllrtActivator替换
//只能解析控制器中构造函数带参数的  如果带特性[ControllerProperty]的属性不能自动注入
builder.Services.Replace(ServiceDescriptor.Transient<IControllerActivator, ServiceBasedControllerActivator>());
// Makes code page encodings beyond the built-in Unicode ones available to Encoding.GetEncoding.
Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
#endregion

#region Middleware
var app = builder.Build();
app.UseMiniProfiler();
InternalApp.ConfigureApplication(app);
app.UseApplicationSetup();
app.UseSession();
// The Swagger UI page is read from the embedded resource SelnoBex.index.html.
app.UseSwaggerMiddle(() => Assembly.GetExecutingAssembly().GetManifestResourceStream("SelnoBex.index.html"));
app.UseIpLimitMiddle();

app.UseApiLogMiddleware();
// The CORS policy name comes from the Cors:PolicyName setting.
app.UseCors(AppSettings.Get(new string[] { "Cors", "PolicyName" }));

//配置默认静态资源页面
DefaultFilesOptions defaultFilesOptions = new DefaultFilesOptions();
defaultFilesOptions.DefaultFileNames.Clear();
defaultFilesOptions.DefaultFileNames.Add("index.html");
// UseDefaultFiles only rewrites a directory request to index.html, so it must come before
// UseStaticFiles, which serves the file.
app.UseDefaultFiles(defaultFilesOptions);
app.UseMiddleware<HttpRequestMiddleware>();
app.UseStaticFiles();

app.UseCookiePolicy();
app.UseStatusCodePages();
// Routing must come before authentication and authorization so that endpoint metadata such as
// AllowAnonymous is known when they run.
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

#endregion
