/*
 * Runs the authorization check of CustomAuthorizeFilter for each action, but skips it when the
 * endpoint metadata holds any IAllowAnonymous marker.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using SelnoBex.Filter;

namespace AlleVel.Filter
{
    public class ApiAuthorizeFilter : IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationFilterContext context)
        {
            if (!context.ActionDescriptor.EndpointMetadata.Any(x => x is IAllowAnonymous))
            {
                new CustomAuthorizeFilter().OnAuthorization(context);
            }
        }
    }
}
