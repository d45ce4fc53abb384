/*
 * Contract for asynchronous forgot-password and create-password requests keyed by email address.
 */
using System.Threading.Tasks;

namespace Gov2GoXamarin.Repositories.Password
{
    public interface IPasswordRepository
    {
        Task Forgot(string emailAddress);
        Task Create(string emailAddress);
    }
}
