/*
 * Exposes the current request's user through a static accessor. App.User resolves IUser from the
 * root provider that InternalApp.ConfigureApplication(WebApplication) sets, so it is usable only
 * after that call. AspNetUser reads every value from the current HttpContext user's claims on each
 * access.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using DORDEBEXWCS_Core.Core;

namespace DORDEBEXWCS_Core
{
    public static class App
    {
        public static IUser User => InternalApp.RootServices.GetService<IUser>();
    }

    public interface IUser
    {
        int UserId { get; }
        string UserName { get; }
        int RoleId { get; }
        int TenantId { get; }
        bool IsSuperAdmin { get; }
        string GetToken();
    }

    public class AspNetUser : IUser
    {
        private readonly IHttpContextAccessor _accessor;
        public AspNetUser(IHttpContextAccessor accessor)
        {
            _accessor = accessor;
        }

        private string Claim(string type) => _accessor.HttpContext?.User.FindFirst(type)?.Value;
        /// <summary>
        /// A missing or non-numeric claim gives 0 for the numeric ids, and UserName is null when
        /// there is no HttpContext or no such claim.
        /// </summary>
        public int UserId => int.TryParse(Claim("UserId"), out int v) ? v : 0;
        public string UserName => Claim("UserName");
        public int RoleId => int.TryParse(Claim("RoleId"), out int v) ? v : 0;
        public int TenantId => int.TryParse(Claim("TenantId"), out int v) ? v : 0;
        /// <summary>
        /// Super admin is decided by RoleId equal to 1 and nothing else.
        /// </summary>
        public bool IsSuperAdmin => RoleId == 1;

        public string GetToken()
        {
            string header = _accessor.HttpContext?.Request.Headers.Authorization.ToString();
            // Returns null without an Authorization header; otherwise strips "Bearer " and trims,
            // so "Bearer abc " gives "abc".
            return string.IsNullOrEmpty(header) ? null : header.Replace("Bearer ", "").Trim();
        }
    }
}
