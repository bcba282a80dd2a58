/*
 * Shows a plain-text report for the exception in Ex once the window loads, and lets the user send
 * it. LogException builds the report from a header with version, time, machine and OS details,
 * followed by four sections. Each section comes from a recursive helper that walks the
 * InnerException chain, so the innermost exception appears first. The buttons either set
 * DialogResult for the code that showed the window or pass the report text to
 * ErrorMessage.SendError.
 */
using Lifelong.BusinessTier;
using Lifelong.Silverlight.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Reflection;


namespace LifelongWpf
{
    /// <summary>
    /// Interaction logic for ErrorWindow.xaml
    /// </summary>
    public partial class ErrorWindow : Window
    {
        public ErrorWindow()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(ErrorWindow_Loaded);
        }

        /// <summary>
        /// Must be assigned before the window loads, because the Loaded handler builds the report
        /// from it.
        /// </summary>
        public Exception Ex { get; set; }

        void ErrorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.ErrorTextBox.Text = LogException(this.Ex);
        }

        /// <summary>
        /// Recursion reaches the innermost exception first, so the list runs from inner to outer:
        /// for A wrapping B, the result is "   B" on one line and "   A" on the next.
        /// </summary>
        static string GetExceptionTypeStack(Exception e)
        {
            if (e.InnerException != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(GetExceptionTypeStack(e.InnerException));
                sb.AppendLine("   " + e.GetType().ToString());
                return sb.ToString();
            }
            else
            {
                return "   " + e.GetType().ToString();
            }
        }

        /// <summary>
        /// Uses the same inner-to-outer order as the type stack, listing each exception's Message.
        /// </summary>
        static string GetExceptionMessageStack(Exception e)
        {
            if (e.InnerException != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(GetExceptionMessageStack(e.InnerException));
                sb.AppendLine("   " + e.Message);
                return sb.ToString();
            }
            else
            {
                return "   " + e.Message;
            }
        }

        /// <summary>
        /// Joins each level's StackTrace, innermost first, with a "--- Next Call Stack:" line
        /// before each outer one.
        /// </summary>
        static string GetExceptionCallStack(Exception e)
        {
            if (e.InnerException != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(GetExceptionCallStack(e.InnerException));
                sb.AppendLine("--- Next Call Stack:");
                sb.AppendLine(e.StackTrace);
                return sb.ToString();
            }
            else
            {
                return e.StackTrace;
            }
        }


        /// <summary>
        /// Only the innermost exception's Data entries are written, and each outer level just
        /// appends a separator line after the inner text. Entries with null values are skipped.
        /// String values print as key: value, and any other value prints its key and then its
        /// public properties through the object overload.
        /// </summary>
        private string GetExceptionVars(Exception ex)
        {
            StringBuilder sb = new StringBuilder();

            if (ex.InnerException != null)
            {
                // walk nested exceptions
                sb.Append(this.GetExceptionVars(ex.InnerException));
                sb.AppendLine("---- NEXT EXCEPTION VARS ----");
            }
            else
            {
                if (ex.Data != null && ex.Data.Count > 0)
                {
                    foreach (object key in ex.Data.Keys)
                    {
                        if (ex.Data[key] != null)
                        {
                            if ((ex.Data[key]).GetType() == typeof(string))
                            {
                                sb.Append(key.ToString());
                                sb.Append(": ");
                                sb.Append(ex.Data[key].ToString());
                                sb.AppendLine("");
                            }
                            else
                            {
                                sb.AppendLine(key.ToString());
                                // The argument is typed object, so this call binds to the static
                                // reflection overload rather than recursing into this method.
                                sb.Append(GetExceptionVars(ex.Data[key]));
                            }
                        }
                    }
                }

                sb.AppendLine("");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes every public property as "Name: value, " on one line. A getter that throws, or a
        /// null value whose ToString call fails, yields "&lt;unaccessible/null&gt;" for that
        /// property only. A failure while reading the property list adds a single fallback line
        /// instead.
        /// </summary>
        public static string GetExceptionVars(object exvar)
        {
            if (exvar == null)
            {
                return "null";
            }

            StringBuilder sb = new StringBuilder();
            try
            {
                System.Reflection.PropertyInfo[] propInfos = exvar.GetType().GetProperties();
                foreach (PropertyInfo propInfo in propInfos)
                {
                    sb.AppendFormat("{0}: ", propInfo.Name);
                    try
                    {
                        sb.AppendFormat("{0}, ", propInfo.GetValue(exvar, null).ToString());
                    }
                    catch
                    {
                        sb.Append("<unaccessible/null>, ");
                    }
                }
            }
            catch
            {
                sb.AppendLine("Cannot retrive values.");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the exception log for the given exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>The exception log</returns>
        public string LogException(Exception exception)
        {
            StringBuilder sb = new StringBuilder();

            // Uses the current user's Version when someone is signed in, and otherwise the Windows
            // Forms product version of the running application.
            sb.AppendLine("Version:           " + (UIHelper.CurrentUser != null ? UIHelper.CurrentUser.Version : System.Windows.Forms.Application.ProductVersion));
            // Day first, then month, with 24-hour time.
            sb.AppendLine("Date:              " + System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
            sb.AppendLine("Computer name:     " + System.Environment.MachineName);
            sb.AppendLine("User name:         " + System.Environment.UserName);
            sb.AppendLine("OS:                " + System.Environment.OSVersion.ToString());
            sb.AppendLine("Exception classes:   ");
            sb.Append(GetExceptionTypeStack(exception));
            sb.AppendLine("");
            sb.AppendLine("Exception messages: ");
            sb.Append(GetExceptionMessageStack(exception));
            sb.AppendLine("");
            sb.AppendLine("Exception vars: ");
            sb.AppendLine(this.GetExceptionVars(exception));
            sb.AppendLine("");
            sb.AppendLine("Stack Traces:");
            sb.Append(GetExceptionCallStack(exception));
            sb.AppendLine("");

            return sb.ToString();
        }

        private void Application_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and hands true back to
            // the caller, while Continue hands back false.
            this.DialogResult = true;
        }

        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Sends the text box contents rather than a fresh report, with Guid.Empty when no user is
        /// signed in. If sending throws, the text goes to the clipboard so it is not lost.
        /// </summary>
        private void SendError_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ErrorMessage message = new ErrorMessage();
                Guid customerUserId = UIHelper.CurrentUser != null ? UIHelper.CurrentUser.CustomerUserId : System.Guid.Empty;
                message.SendError(ErrorTextBox.Text, customerUserId);
            }
            catch
            {
                Clipboard.SetText(ErrorTextBox.Text);
                MessageBox.Show("An error occurred sending the message. The error message has been copied to your clipboard instead.");
            }
        }
    }
}
