/*
 * Handles exceptions that reach the WPF dispatcher unhandled. A WebException shows a connectivity
 * message and shuts the app down. Any other exception opens an error dialog and shuts down only if
 * that dialog returns true.
 */
using System;
using System.Windows;

namespace LifelongWpf
{
   public partial class App : Application
   {                
       /// <summary>
       /// Guards against reentry: an exception raised while a dialog is open is marked handled
       /// without opening another.
       /// </summary>
       private bool _isErrorShowing = false;

       private void Application_DispatcherUnhandledException( object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e )
       {
          if( !_isErrorShowing )
          {
              _isErrorShowing = true;
              var er = new ErrorWindow();
              if( e.Exception is System.Net.WebException )
              {
                  MessageBox.Show( "We are unable to access the Internet. Please confirm you are able to access other websites and if the problem continues "
                      + "contact NorveNo support." );
                 
                  Shutdown( -1 );
              }
              else
              {
                 
                 er.Ex = e.Exception;
                 er.Owner = Lifelong.Silverlight.UI.UIHelper.MainWindow;
                 // ShowDialog runs a nested message loop, so later dispatcher exceptions can
                 // re-enter this handler while it waits.
                 var r = er.ShowDialog();
                 if( r == true )
                 {
                     Shutdown( -1 );
                 }
              }
              _isErrorShowing = false;
          }
          // Set even when no dialog was shown, so WPF does not end the process for this exception.
          e.Handled = true;
       }
   }
}
