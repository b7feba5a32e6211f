/*
 * Credentials posted to Login, where the password is hashed and compared with the stored value.
 */
namespace DORDEBEXWCS_Model
{
    public class LoginInfo
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
