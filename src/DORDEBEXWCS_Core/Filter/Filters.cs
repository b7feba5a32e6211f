/*
 * MVC filters: the exception filter logs an unhandled action exception together with the request
 * path and turns it into a JSON error response.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using DORDEBEXWCS_Core.NLogManager;

namespace DORDEBEXWCS_Core.Filter
{
    public class GlobalExceptionsFilter : IExceptionFilter
    {
        public void OnException(ExceptionContext context)
        {
            NLogHelper.Error(context.HttpContext.Request.Path, context.Exception);
            context.Result = new JsonResult(WebResponseContent.Instance.Error(context.Exception.Message));
            // Marking it handled stops the exception from propagating, so the client receives the
            // JSON body set above.
            context.ExceptionHandled = true;
        }
    }

    public class ActionExecuteFilter : IActionFilter
    {
        public void OnActionExecuting(ActionExecutingContext context)
        {
        }

        public void OnActionExecuted(ActionExecutedContext context)
        {
        }
    }

    public class UseServiceDIAttribute : ActionFilterAttribute
    {
    }
}
