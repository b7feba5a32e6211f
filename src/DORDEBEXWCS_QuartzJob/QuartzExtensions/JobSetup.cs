/*
 * Registers the Quartz services that supply the scheduler factory the hosted service uses.
 */
using Microsoft.Extensions.DependencyInjection;
using Quartz;

namespace DORDEBEXWCS_QuartzJob.QuartzExtensions
{
    public static class JobSetup
    {
        public static void AddJobSetup(this IServiceCollection services) => services.AddQuartz();
    }
}
