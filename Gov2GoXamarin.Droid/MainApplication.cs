/*
 * Registers the application object as its own activity lifecycle listener when it is created and
 * unregisters it on termination; every lifecycle handler is empty, so no activity event changes
 * any state.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.OS;

namespace Gov2GoXamarin.Droid
{
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Xamarin.Android needs this handle constructor to create the managed Application subclass
        /// from Java.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer)
        {      
        }

        public override void OnCreate()
        {
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);            
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            // Android calls OnTerminate only in emulated processes, so on real devices this
            // unregister does not run.
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        { }

        public void OnActivityDestroyed(Activity activity)
        { }

        public void OnActivityPaused(Activity activity)
        { }

        public void OnActivityResumed(Activity activity)
        { }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        { }

        public void OnActivityStarted(Activity activity)
        { }

        public void OnActivityStopped(Activity activity)
        { }

    }
}
