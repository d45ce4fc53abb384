/*
 * Contract for account operations: asynchronous settings fetch and reactivation by email, plus
 * synchronous email verification mapping one URL to another string.
 */
using System.Threading.Tasks;
using Gov2GoXamarin.Models.Accounts;

namespace Gov2GoXamarin.Repositories.Accounts
{
    public interface IAccountsRepository
    {
        Task<AccountSettingsResponse> GetSettings();
        Task Reactivate(string emailAddress);
        string VerifyEmailAddress(string url);
    }
}
