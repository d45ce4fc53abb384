/*
 * Stand-in for the Android host's application model (Android.App, Android.App.Job,
 * Android.Content, Android.Content.PM, Android.OS, Android.Runtime): activities, services and the
 * application as plain objects. Launch, Pause, Resume, SaveState and DeliverResult do the part the
 * system does; notifications, scheduled jobs and component changes are written to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App.Job;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef, TransferGlobalRef }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { NMr1 = 25, O = 26, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The stand-in device's Android version.</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
        }
    }

    public class Bundle
    {
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        public string GetString(string key) => _values.TryGetValue(key, out var value) ? value : null;
        public void PutString(string key, string value) => _values[key] = value;
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Portrait = 1 }
    public enum Permission { Denied = -1, Granted = 0 }
    public enum ComponentEnabledState { Default, Enabled, Disabled }

    public class PackageManager
    {
        public void SetComponentEnabledSetting(ComponentName componentName, ComponentEnabledState newState, int flags)
        {
            // Only writes to the console; the state is not kept and the flags are ignored, unlike
            // Android, which changes the component's state.
            Console.WriteLine($"Component {componentName.ClassName}: {newState}");
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000 }

    public class DialogClickEventArgs : EventArgs { }

    public class ComponentName
    {
        public ComponentName(Context context, string className) { ClassName = className; }
        public ComponentName(Context context, Java.Lang.Class cls) : this(context, cls.Type.FullName) { Type = cls.Type; }
        public string ClassName { get; }
        public Type Type { get; }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent() { }
        public Intent(Context context, Type type) { Component = type; }
        public Type Component { get; }
        public string DataString { get; set; }
        public ActivityFlags Flags { get; private set; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
    }

    public abstract class Context
    {
        public const string NotificationService = "notification";
        public const string JobSchedulerService = "jobscheduler";

        static readonly Dictionary<string, object> SystemServices = new Dictionary<string, object>
        {
            { NotificationService, new Android.App.NotificationManager() },
            { JobSchedulerService, new JobScheduler() }
        };

        /// <summary>
        /// Application.Context is static here and stays null until an Application has been
        /// constructed, so ApplicationContext can be null; on Android it never is.
        /// </summary>
        public Context ApplicationContext => Android.App.Application.Context;
        public PackageManager PackageManager { get; } = new PackageManager();

        /// <summary>
        /// A name missing from the table throws KeyNotFoundException here, unlike Android, where an
        /// unsupported service name gives null.
        /// </summary>
        public object GetSystemService(string name) => SystemServices[name];

        /// <summary>Runs an intent service's work at once, on the caller's thread.</summary>
        public ComponentName StartService(Intent service)
        {
            Console.WriteLine($"StartService: {service.Component.Name}");
            ((Android.App.IntentService)Activator.CreateInstance(service.Component)).Handle(service);
            return new ComponentName(this, service.Component.FullName);
        }
    }
}

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string DataScheme { get; set; }
        public string[] Categories { get; set; }
    }

    public class Application : Context
    {
        readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { Context = this; }

        public static Context Context { get; private set; }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Remove(callback);

        internal static void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            if (Context is Application application)
            {
                application._callbacks.ToList().ForEach(call);
            }
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; private set; }

        /// <summary>What the system does when the activity is opened: create, start and resume.</summary>
        public void Launch(Intent intent, Bundle savedInstanceState = null)
        {
            Intent = intent;
            OnCreate(savedInstanceState);
            if (savedInstanceState != null)
            {
                // The restore comes before OnStart here, whereas Android calls
                // OnRestoreInstanceState after OnStart and before OnResume.
                OnRestoreInstanceState(savedInstanceState);
            }
            OnStart();
            OnResume();
        }

        public void Pause() => OnPause();
        public void Resume() => OnResume();

        public Bundle SaveState()
        {
            var outState = new Bundle();
            OnSaveInstanceState(outState);
            return outState;
        }

        public void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        protected virtual void OnCreate(Bundle savedInstanceState) => Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => Application.Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnResume() => Application.Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Application.Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnSaveInstanceState(Bundle outState) => Application.Dispatch(c => c.OnActivitySaveInstanceState(this, outState));
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            // Only writes to the console: no activity opens and no result returns. A test has to
            // call DeliverResult itself to reach OnActivityResult.
            Console.WriteLine($"StartActivityForResult: {intent.Component?.Name} ({requestCode})");
        }
    }

    public abstract class Service : Context { }

    public abstract class IntentService : Service
    {
        protected IntentService(string name) { }
        protected abstract void OnHandleIntent(Intent intent);
        internal void Handle(Intent intent) => OnHandleIntent(intent);
    }

    [Flags]
    public enum PendingIntentFlags { Immutable = 0x4000000 }

    public class PendingIntent
    {
        public Intent Intent { get; private set; }

        /// <summary>
        /// The request code and flags are ignored, and each call gives a new object, unlike
        /// Android, which can hand back an existing matching PendingIntent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent };
    }

    public enum NotificationImportance { Default = 3, High = 4 }
    public enum NotificationVisibility { Private = 0 }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; }
        public string Id { get; }
        public string Name { get; }
        public NotificationVisibility LockscreenVisibility { get; set; }
    }

    public class Notification
    {
        public string ChannelId, Title, Text;

        public class Builder
        {
            readonly Notification _notification = new Notification();
            public Builder(Context context) { }
            public Builder(Context context, string channelId) { _notification.ChannelId = channelId; }
            /// <summary>
            /// The icon is dropped here, while Android rejects a posted notification that has no
            /// valid small icon.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
            public Builder SetContentText(string text) { _notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Notification Build() => _notification;
        }
    }

    public class NotificationManager
    {
        public void CreateNotificationChannel(NotificationChannel channel) => Console.WriteLine($"Notification channel: {channel.Id} ({channel.Name})");
        /// <summary>
        /// Nothing is kept, so a second Notify with the same id is just another console line, not a
        /// replacement as on Android.
        /// </summary>
        public void Notify(int id, Notification notification) => Console.WriteLine($"Notification {id} [{notification.ChannelId}]: {notification.Title}: {notification.Text}");
    }

    public class AlertDialog
    {
        string _title, _message, _buttons;

        public void Show() => Console.WriteLine($"Dialog: {_title}: {_message} [{_buttons}]");

        public class Builder
        {
            readonly AlertDialog _dialog = new AlertDialog();
            public Builder(Context context) { }
            public Builder SetTitle(string title) { _dialog._title = title; return this; }
            public Builder SetMessage(string message) { _dialog._message = message; return this; }
            /// <summary>
            /// The click handlers are never invoked and the dialog never shows real buttons; only
            /// the texts are joined for the console line.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog._buttons += text; return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog._buttons += "|" + text; return this; }
            public AlertDialog Create() => _dialog;
        }
    }
}

namespace Android.App.Job
{
    public enum NetworkType { None, Any }

    public class JobParameters { }

    public class JobInfo
    {
        public int Id { get; private set; }
        public ComponentName Service { get; private set; }
        public long IntervalMillis { get; private set; }

        public class Builder
        {
            readonly JobInfo _info = new JobInfo();
            public Builder(int jobId, ComponentName jobService) { _info.Id = jobId; _info.Service = jobService; }
            /// <summary>
            /// The interval is kept as given, unlike Android, which raises periods below its
            /// fifteen-minute minimum.
            /// </summary>
            public Builder SetPeriodic(long intervalMillis) { _info.IntervalMillis = intervalMillis; return this; }
            public Builder SetRequiredNetworkType(NetworkType networkType) => this;
            public JobInfo Build() => _info;
        }
    }

    public class JobScheduler
    {
        public const int ResultFailure = 0;
        public const int ResultSuccess = 1;

        public List<JobInfo> AllPendingJobs { get; } = new List<JobInfo>();

        /// <summary>A job with the same id replaces the one scheduled before it.</summary>
        public int Schedule(JobInfo job)
        {
            AllPendingJobs.RemoveAll(j => j.Id == job.Id);
            AllPendingJobs.Add(job);
            // The job is only recorded; it never runs here, so OnStartJob is called only by code
            // that invokes it directly.
            Console.WriteLine($"Job {job.Id} scheduled: {job.Service.ClassName} every {job.IntervalMillis} ms");
            return ResultSuccess;
        }
    }

    public abstract class JobService : Service
    {
        public abstract bool OnStartJob(JobParameters @params);
        public abstract bool OnStopJob(JobParameters @params);
        /// <summary>
        /// wantsReschedule is ignored and nothing is rescheduled; the call only writes to the
        /// console.
        /// </summary>
        public void JobFinished(JobParameters @params, bool wantsReschedule) => Console.WriteLine($"Job finished: {GetType().Name}");
    }
}
