/*
 * Autofac module that registers every ControllerBase-derived type in Program's assembly, except
 * ControllerBase itself, with property injection enabled.
 */
using Autofac;
using Microsoft.AspNetCore.Mvc;
using System.Reflection;

namespace AlleVel.Filter
{
    public class AutofacPropertityModuleReg:Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            var controllerBaseType = typeof(ControllerBase);
            builder.RegisterAssemblyTypes(typeof(Program).Assembly).Where(t => controllerBaseType.IsAssignableFrom(t) && t != controllerBaseType).PropertiesAutowired();
        }
    }
}
