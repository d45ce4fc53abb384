/*
 * Hourly job scheduled by MainActivity.StartIndicatorService: fetches the signed-in user's
 * notification counts with the stored token and shows their total on the app badge.
 */
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.App.Job;
using Plugin.Badge;

namespace Gov2GoXamarin.Droid.Jobs
{
    [Service(Permission = "android.permission.BIND_JOB_SERVICE")]
    public class BadgeJobService : JobService
    {
        private CancellationTokenSource _cancel;

        // Returns true because the work goes on in the background; JobFinished ends it.
        public override bool OnStartJob(JobParameters jobParams)
        {
            _cancel = new CancellationTokenSource();
            Task.Run(async () =>
            {
                // Null without a stored token, so a signed-out user's badge is left as it is.
                var indicators = await App.Repositories.Indicators.Get(_cancel.Token);
                if (indicators != null)
                {
                    CrossBadge.Current.SetBadge(indicators.TotalIndicators);
                }
                JobFinished(jobParams, false);
            }, _cancel.Token);
            return true;
        }

        public override bool OnStopJob(JobParameters jobParams)
        {
            _cancel?.Cancel();
            return true;
        }
    }
}
