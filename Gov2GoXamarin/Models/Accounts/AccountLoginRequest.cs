/*
 * E-mail and password pair for a login request body.
 */
namespace Gov2GoXamarin.Models.Accounts
{
    public class AccountLoginRequest
    {
        public string Email { get; set; }

        public string Password { get; set; }
    }
}
