/*
 * Uniform result envelope for API calls. Instance creates a fresh object on every access, and OK
 * or Error fills it and returns it for chaining.
 */
namespace DORDEBEXWCS_Core
{
    public class WebResponseContent
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }

        public static WebResponseContent Instance => new WebResponseContent();

        public WebResponseContent OK(string message = null, object data = null)
        {
            Status = true;
            Message = message;
            Data = data;
            return this;
        }

        /// <summary>
        /// Error leaves Data at its default of null.
        /// </summary>
        public WebResponseContent Error(string message = null)
        {
            Status = false;
            Message = message;
            return this;
        }
    }
}
