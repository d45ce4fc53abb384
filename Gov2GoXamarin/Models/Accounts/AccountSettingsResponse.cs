/*
 * Settings reply: the user e-mail from BaseResponse plus the biometrics flag that GetSettings
 * copies into settings.
 */
namespace Gov2GoXamarin.Models.Accounts
{
    public class AccountSettingsResponse : BaseResponse
    {
        public AccountSettingsDataResponse Data { get; set; }
    }

    public class AccountSettingsDataResponse
    {
        public bool BiometricsEnabled { get; set; }
    }
}
