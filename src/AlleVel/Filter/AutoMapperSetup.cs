/*
 * Adds AutoMapper to the service collection as an extension method, scanning the assembly that
 * contains AutoMapperConfig for profiles such as CustomProfile.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace AlleVel.Filter
{
    /// <summary>
    /// AutoMapper启动服务
    /// </summary>
    public static class AutoMapperSetup
    {
        /// <summary>
        /// AutoMapper映射
        /// </summary>
        /// <param name="services"></param>
        public static void AddAutoMapperSetup(this IServiceCollection services)
        {
            // Fails early on a null collection before anything is registered.
            if (services == null) throw new ArgumentNullException(nameof(services));
            // 指定程序集扫描配置文件，task任务
            services.AddAutoMapper(typeof(AutoMapperConfig));
            AutoMapperConfig.RegisterMappings();

        }


    }
}
