/*
 * Names the deployment targets that EnvironmentSettings switches on to pick URLs and keys.
 */
namespace Gov2GoXamarin.Configuration
{
    public enum Environment
    {
        Production,
        UAT,
        QA,
        Development,
        Localhost
    }
}
