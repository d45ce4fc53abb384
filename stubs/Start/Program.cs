/*
 * Stand-in for Android starting the app: creates MainApplication and MainActivity, opens the
 * activity with an intent whose link is the first argument (none for a normal launch, or a g2g://
 * link), and prints the page that App shows and its URL.
 */
using System;
using Android.Content;
using Android.Runtime;
using Gov2GoXamarin;
using Gov2GoXamarin.Droid;
using Xamarin.Forms;

var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
application.OnCreate();

var activity = new MainActivity();
activity.Launch(new Intent { DataString = args.Length > 0 ? args[0] : null });

var page = ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage;
var source = page.FindByName<Gov2GoWebView>("webView")?.Source as UrlWebViewSource;
Console.WriteLine($"Page: {page.GetType().Name} {source?.Url}");
