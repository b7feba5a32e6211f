/*
 * Blocks unauthenticated requests: when the user identity is not authenticated, setting a
 * ChallengeResult short-circuits the pipeline and triggers the default authentication scheme's
 * challenge.
 */
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace SelnoBex.Filter
{
    public class CustomAuthorizeFilter : IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationFilterContext context)
        {
            if (!context.HttpContext.User.Identity.IsAuthenticated)
            {
                context.Result = new ChallengeResult();
            }
        }
    }
}
