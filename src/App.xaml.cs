using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using MyBus.Resources;
using System.IO.IsolatedStorage;
using MyBus.Common;
using MyBus.Models;
using Microsoft.Phone.Tasks;

namespace MyBus
{
    public partial class App : Application
    {
        // Easy access to the root frame
        public PhoneApplicationFrame RootFrame { get; private set; }

        // Constructor
        public App()
        {
            // Global handler for uncaught exceptions.
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Runs on a fresh launch only, not on reactivation, so first-run setup belongs here.
            using (StationDataContext db = new StationDataContext(StationDataContext.DBConnectionString))
            {
                //数据库不存在则创建数据库
                if (!db.DatabaseExists())
                {
                    // The defaults below are written only when the database is first created.
                    // Removing the app's storage with the database also resets them.
                    db.CreateDatabase();
                    IsolatedStorageSettings.ApplicationSettings["RemindersDistance"] = 0.9; //提醒距离默认0.9 
                    IsolatedStorageSettings.ApplicationSettings["RemindWayListPicker"] = 0; //提醒方式默认响铃+震动
                    IsolatedStorageSettings.ApplicationSettings["PhoneNumber"] = "00000000000";
                    // Saved at once so the defaults persist even if the app is closed before it
                    // would save by itself.
                    IsolatedStorageSettings.ApplicationSettings.Save();
                }
            }
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // A failed navigation that has a target URI opens it in the phone's web browser
            // instead of breaking. This covers any URI, not just web pages.
            if (e.Uri != null)
            {
                /*网页显示*/
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.Uri = e.Uri;
                webBrowserTask.Show();
            }
            else
            {
                // Without a debugger a failed navigation with no URI is dropped silently.
                if (Debugger.IsAttached)
                {
                    // A navigation has failed; break into the debugger
                    Debugger.Break();
                }
            }
        }
 
        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // The exception is not marked handled here, so after the break the runtime still
            // treats it as unhandled.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }     
        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // Guards against setting up the frame and its handlers twice.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Set only after both handlers are attached, so a second call cannot add them again.
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
