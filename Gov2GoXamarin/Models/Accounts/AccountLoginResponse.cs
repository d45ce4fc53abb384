/*
 * Describes the login reply: a session token and a user record of onboarding flags, account state
 * and counters. AccountsRepository stores Token as the session token and passes User to the cookie
 * provider.
 */
using System;

namespace Gov2GoXamarin.Models.Accounts
{
    public class AccountLoginResponse
    {
        public AccountLoginDataResponse Data { get; set; }
    }

    public class AccountLoginDataResponse
    {
        /// <summary>
        /// Becomes ApplicationSettings.TokenValue, the bearer token that every later request built
        /// by HttpServiceRequestMessage sends.
        /// </summary>
        public string Token { get; set; }
        public AccountLoginUserResponse User { get; set; }
    }

    public class AccountLoginUserResponse
    {
        public string PhoneNuymber { get; set; }
        public bool HasSeenMyServices { get; set; }
        public bool HasSeenTimeline { get; set; }
        public bool HasSeenProfile { get; set; }
        public bool HasLoggedIn { get; set; }
        public bool Validated { get; set; }
        public int UnreadMessages { get; set; }
        public int UserLocationId { get; set; }
        public string State { get; set; }
        /// <summary>
        /// Not nullable, so a reply without this key leaves DateTime.MinValue.
        /// </summary>
        public DateTime ServicesLastViewed { get; set; }
        public bool PaymentCapable { get; set; }
        public bool Onboarded { get; set; }
        public bool LocationDetection { get; set; }
        public bool HasPaymentMethod { get; set; }
        public bool HasPassword { get; set; }
        public string Guid { get; set; }
        public bool GovStoreIntro { get; set; }
        public string Email { get; set; }
        public bool Disabled { get; set; }
        public bool Deactivated { get; set; }
        public bool Authenticated { get; set; }
        public bool Active { get; set; }
        public int ServiceAlerts { get; set; }
    }
}
