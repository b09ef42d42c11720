using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Windows.Browser;      // DOM Model
namespace ScrollOffsetBinding {
	public partial class App : Application {

		/// <summary>
		/// Filled once at startup from the values the hosting page passes in; null until
		/// Application_Startup runs.
		/// </summary>
		internal IDictionary<string, string> InitParams;

		public App()
		{
			// Handlers are attached before InitializeComponent so that no startup or error event
			// is missed.
			this.Startup += this.Application_Startup;
			this.Exit += this.Application_Exit;
			this.UnhandledException += this.Application_UnhandledException;

			InitializeComponent();
		}

		#region App event declarations

		/// <summary>
		/// Application start event
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event data</param>
		private void Application_Startup( object sender, StartupEventArgs e )
		{
			// Kept before RootVisual is set so MainPage can read InitParams while it is being
			// built.
			this.InitParams = e.InitParams;
			this.RootVisual = new MainPage();
		}


		/// <summary>
		/// Application exit event
		/// </summary>
		/// <param name="sender">Event sender</param> 
		/// <param name="e">Event data</param>
		private void Application_Exit( object sender, EventArgs e )
		{
		}


        /// <summary>
        /// Silverlight App wide unhandled exception event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event data</param>
        private void Application_UnhandledException( object sender, ApplicationUnhandledExceptionEventArgs e )
        {
            // If the app is running outside of the debugger then report the exception using
            // the browser's exception mechanism instead, in order for the application to run
            // in a Firefox browser see the bug report http://bugzilla.mozilla.org/show_bug.cgi?id=504887
            if ( !System.Diagnostics.Debugger.IsAttached )
            {
                // NOTE: This will allow the application to continue running after an exception has been thrown
                e.Handled = true;

                // Pass the exception over to the Browser's JavaScript Error function
                Deployment.Current.Dispatcher.BeginInvoke( () => { ReportErrorToDOM( e ); } );
            }
        }


        /// <summary>
        /// Silverlight App wide unhandled exception event - Report error to DOM 
        /// </summary>
        /// <param name="e">event data</param>
        private void ReportErrorToDOM( ApplicationUnhandledExceptionEventArgs e )
        {
            try
            {
                // Message and stack trace are joined with no separator and placed inside a
                // JavaScript string literal below.
                string exceptionStack = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Double quotes become single quotes so the text cannot close the literal, and
                // CRLF becomes a literal \n because a raw line break would end the script
                // statement.
                exceptionStack = exceptionStack.Replace( '"', '\'' ).Replace( "\r\n", @"\n" );

                // The thrown error surfaces in the page's own error handling; any failure here is
                // swallowed so reporting can never raise a second unhandled exception.
                HtmlPage.Window.Eval( "throw new Error(\"Unhandled Error in Silverlight Application " + exceptionStack + "\");" );
            }
            catch ( Exception )
            {
                
            }
        }

		#endregion
	}
}
