/*
 * Signs users in, returns the current user and changes passwords. Passwords are stored and
 * compared as lowercase hex MD5 digests. Login issues a JWT carrying the user, role and tenant
 * ids, and the other two calls identify the user through App.User.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.EntityFrameworkCore;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.Authorization;
using DORDEBEXWCS_Core.BaseServices;
using DORDEBEXWCS_Core.DB;
using DORDEBEXWCS_ISystemServices;
using DORDEBEXWCS_Model;
using DORDEBEXWCS_Model.Models;

namespace DORDEBEXWCS_SystemServices
{
    public class Sys_UserService : ServiceBase<Sys_User>, ISys_UserService
    {
        public Sys_UserService(WCSDbContext db) : base(db)
        {
        }

        /// <summary>
        /// Null text is hashed as empty text; the output is 32 lowercase hex characters.
        /// </summary>
        private static string MD5Encrypt(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text ?? ""))).ToLower();

        public WebResponseContent Login(LoginInfo loginInfo)
        {
            // A null loginInfo makes the first test true, so Password is never read from a null
            // object.
            if (string.IsNullOrEmpty(loginInfo?.UserName) || string.IsNullOrEmpty(loginInfo.Password))
            {
                return WebResponseContent.Instance.Error("用户名或密码不能为空");
            }
            string pwd = MD5Encrypt(loginInfo.Password);
            Sys_User user = Set.AsNoTracking().FirstOrDefault(x => x.UserName == loginInfo.UserName && x.UserPwd == pwd);
            if (user == null)
            {
                // An unknown name and a wrong password get the same message, because the name and
                // the hash are matched together in one query.
                return WebResponseContent.Instance.Error("用户名或密码错误");
            }
            // The token carries the ids that later calls read back through App.User.
            string token = JwtHelper.IssueJwt(new TokenModelJwt { UserId = user.UserId, UserName = user.UserName, RoleId = user.RoleId, TenantId = user.TenantId });
            return WebResponseContent.Instance.OK("登录成功", new { token, userName = user.UserName, userTrueName = user.UserTrueName });
        }

        public WebResponseContent GetCurrentUserInfo()
        {
            Sys_User user = Set.AsNoTracking().FirstOrDefault(x => x.UserId == App.User.UserId);
            if (user == null)
            {
                return WebResponseContent.Instance.Error("用户不存在");
            }
            // The entity is untracked and nothing is saved, so clearing the hash only keeps it out
            // of the response.
            user.UserPwd = null;
            return WebResponseContent.Instance.OK(data: user);
        }

        public WebResponseContent ModifyPwd(string oldPwd, string newPwd)
        {
            if (string.IsNullOrEmpty(newPwd))
            {
                return WebResponseContent.Instance.Error("新密码不能为空");
            }
            // Loaded with tracking, so SaveChanges writes the password and date changes made
            // below.
            Sys_User user = Set.FirstOrDefault(x => x.UserId == App.User.UserId);
            // A missing user and a wrong old password get the same message.
            if (user == null || user.UserPwd != MD5Encrypt(oldPwd))
            {
                return WebResponseContent.Instance.Error("旧密码不正确");
            }
            user.UserPwd = MD5Encrypt(newPwd);
            user.ModifyDate = DateTime.Now;
            Db.SaveChanges();
            return WebResponseContent.Instance.OK("密码修改成功");
        }
    }
}
