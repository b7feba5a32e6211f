/*
 * Issues and reads signed JWTs carrying user id, name, role and tenant claims. Issuer, audience,
 * lifetime and the HMAC-SHA256 key all come from the Jwt configuration section through
 * AppSettings. The same SecurityKey feeds the bearer validation setup, so issuing and validating
 * depend on the same settings.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using DORDEBEXWCS_Core.Helper;

namespace DORDEBEXWCS_Core.Authorization
{
    public class TokenModelJwt
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public int RoleId { get; set; }
        public int TenantId { get; set; }
    }

    public static class JwtHelper
    {
        /// <summary>
        /// A new key is built on every access from the UTF-8 bytes of Jwt:SecretKey.
        /// </summary>
        public static SymmetricSecurityKey SecurityKey => new SymmetricSecurityKey(Encoding.UTF8.GetBytes(AppSettings.Get("Jwt", "SecretKey")));

        public static string IssueJwt(TokenModelJwt model)
        {
            Claim[] claims =
            {
                new Claim("UserId", model.UserId.ToString()),
                new Claim("UserName", model.UserName ?? ""),
                new Claim("RoleId", model.RoleId.ToString()),
                new Claim("TenantId", model.TenantId.ToString())
            };
            // Validity runs from now to now plus Jwt:Expires minutes, and a non-numeric Expires
            // makes int.Parse throw.
            JwtSecurityToken token = new JwtSecurityToken(AppSettings.Get("Jwt", "Issuer"), AppSettings.Get("Jwt", "Audience"), claims,
                DateTime.Now, DateTime.Now.AddMinutes(int.Parse(AppSettings.Get("Jwt", "Expires"))),
                new SigningCredentials(SecurityKey, SecurityAlgorithms.HmacSha256));
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        /// <summary>
        /// Decodes the payload and returns it as JSON; reading the token this way does not check
        /// its signature.
        /// </summary>
        public static string SerializeJwt(string jwtStr) => new JwtSecurityTokenHandler().ReadJwtToken(jwtStr).Payload.SerializeToJson();
    }
}
