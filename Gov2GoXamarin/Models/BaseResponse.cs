/*
 * Envelope part for replies that name the signed-in user by e-mail.
 */
namespace Gov2GoXamarin.Models
{
    public class BaseResponse
    {
        public BaseUserResponse User { get; set; }
    }

    public class BaseUserResponse
    {
        public string Email { get; set; }
    }
}
