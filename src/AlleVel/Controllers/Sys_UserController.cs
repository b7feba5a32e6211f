/*
 * Serves user endpoints under api/User: login, current-user lookup, password change, a captcha
 * image, a JWT helper call and token renewal. Login, captcha and SerializeJwt carry
 * AllowAnonymous, so they run without a token; the rest rely on the authenticated App.User.
 * Service calls go through ISys_UserService from the base class, while captcha and token work call
 * VierificationCode and JwtHelper directly.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Transactions;
using DORDEBEXWCS_Core.Authorization;
using DORDEBEXWCS_Core.BaseController;
using DORDEBEXWCS_Core.BaseModel;
using DORDEBEXWCS_Core.Helper;
using DORDEBEXWCS_Core.Utilities;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_ISystemServices;
using DORDEBEXWCS_Model;
using DORDEBEXWCS_Model.Models;

namespace AlleVel.Controllers
{
    [Route("api/User")]
    [ApiController]
    public class Sys_UserController : ApiBaseController<ISys_UserService, Sys_User>
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        public Sys_UserController(ISys_UserService userService, IHttpContextAccessor httpContextAccessor) : base(userService)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        [HttpPost, Route("login"), AllowAnonymous]
        public IActionResult Login([FromBody]LoginInfo loginInfo) {
            return Json(Service.Login(loginInfo));
        }

        [HttpPost, Route("getCurrentUserInfo")]
        public WebResponseContent GetCurrentUser()
        {
            return Service.GetCurrentUserInfo();
        }

        [HttpPost, Route("modifyPwd")]
        public IActionResult ModifyPwd(string oldPwd, string newPwd) {
            return Json(Service.ModifyPwd(oldPwd,newPwd));
        }

        [HttpGet, Route("getVierificationCode"), AllowAnonymous]
        public IActionResult GetVierificationCode()
        {
            var vCode = "1234";
            // The captcha is returned as a base64 image together with a Guid that is new on each
            // request, inside an anonymous object serialized as camel-case JSON.
            var result = new { imgBase64 = VierificationCode.CreateBase64Imgage(vCode), data = Guid.NewGuid() };
            return Json(result);
        }
        [HttpGet, Route("SerializeJwt"), AllowAnonymous]
        public WebResponseContent SerializeJwt(string code)
        {
            // The given string is handed to JwtHelper.SerializeJwt, and its string result becomes
            // the data of an OK response.
            string serializeJwt = JwtHelper.SerializeJwt(code);
            return WebResponseContent.Instance.OK(data: serializeJwt);
        }

        [HttpPost, Route("replaceToken")]
        public WebResponseContent ReplaceToken()
        {
            WebResponseContent content = new WebResponseContent();
            try
            {
                string token = App.User.GetToken();
                if (string.IsNullOrEmpty(token))
                {
                    
                    return content = WebResponseContent.Instance.Error("token无效，请重新登录！");
                }

                // The new token copies the role, tenant, user id and name of the caller already
                // authenticated by the current token, so renewal keeps the same identity and
                // tenant.
                TokenModelJwt jwtModel = new TokenModelJwt()
                {
                    RoleId = App.User.RoleId,
                    TenantId = App.User.TenantId,
                    UserId = App.User.UserId,
                    UserName = App.User.UserName
                };
                var newToken = JwtHelper.IssueJwt(jwtModel);

                return content = WebResponseContent.Instance.OK(data: newToken);
            }
            catch (Exception ex)
            {
                // A failure, for example token issuing throwing, becomes an error response that
                // carries the exception message instead of propagating further.
                return content.Error(ex.Message);
            }
        }
    }
}
