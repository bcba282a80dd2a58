/*
 * Client-side proxy for the data web service's three operations. Each operation has a blocking
 * method that calls Invoke and returns element 0 of the result array, cast to its type. Each also
 * has an async method that calls InvokeAsync with a callback. That callback is made once per
 * instance and raises the matching Completed event with typed arguments. CompletedEventArgs<T>
 * carries the raw result array and only yields the value after checking the call's error and
 * cancellation. The address comes from the static ServiceUrl when an instance is constructed.
 */
namespace Lifelong.BusinessTier.com.eltador.www
{
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Threading;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;

    /// <summary>
    /// Client of the product's data web service (SOAP 1.1). Its address is the DataServiceUrl
    /// setting of the program's App.config, unless ServiceUrl is set.
    /// </summary>
    [WebServiceBinding(Name = "DataServiceSoap", Namespace = DataService.Namespace)]
    public class DataService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Used both as the binding's namespace and as the prefix of every SOAP action, which is
        /// this value followed by the method name.
        /// </summary>
        public const string Namespace = "http://www.eltador.com/";

        /// <summary>
        /// Read once, when the class is first used; AppSettings gives null for a missing key.
        /// Because the constructor copies it, assigning a new value affects only instances made
        /// afterwards.
        /// </summary>
        public static string ServiceUrl = ConfigurationManager.AppSettings["DataServiceUrl"];

        /// <summary>
        /// Each callback is created lazily on the first async call of its operation and then reused
        /// by later calls on the same instance.
        /// </summary>
        private SendOrPostCallback ExecuteXmlOperationCompleted;
        private SendOrPostCallback GetCreditsAvailableOperationCompleted;
        private SendOrPostCallback ReduceCreditsOperationCompleted;

        public DataService()
        {
            this.Url = ServiceUrl;
        }

        /// <summary>
        /// Raised when an async call finishes; if no handler is attached at that moment, the result
        /// is dropped.
        /// </summary>
        public event ExecuteXmlCompletedEventHandler ExecuteXmlCompleted;

        public event GetCreditsAvailableCompletedEventHandler GetCreditsAvailableCompleted;

        public event ReduceCreditsCompletedEventHandler ReduceCreditsCompleted;

        /// <summary>
        /// Runs a stored procedure and returns its rows as an objects document.
        /// </summary>
        [SoapDocumentMethod(Namespace + "ExecuteXml", RequestNamespace = Namespace, ResponseNamespace = Namespace,
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string ExecuteXml(string query, string[] paramNames, object[] paramValues)
        {
            // Invoke returns the response's values as an object array; element 0 is the
            // operation's return value.
            return (string)this.Invoke("ExecuteXml", new object[] { query, paramNames, paramValues })[0];
        }

        public void ExecuteXmlAsync(string query, string[] paramNames, object[] paramValues)
        {
            // Same as the overload below with a null user state.
            this.ExecuteXmlAsync(query, paramNames, paramValues, null);
        }

        public void ExecuteXmlAsync(string query, string[] paramNames, object[] paramValues, object userState)
        {
            if (this.ExecuteXmlOperationCompleted == null)
            {
                this.ExecuteXmlOperationCompleted = delegate(object arg)
                {
                    InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)arg;
                    // The handler is looked up when the call completes, not when it starts, so a
                    // handler attached after the call still receives it.
                    if (this.ExecuteXmlCompleted != null)
                        this.ExecuteXmlCompleted(this, new ExecuteXmlCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
                };
            }
            this.InvokeAsync("ExecuteXml", new object[] { query, paramNames, paramValues }, this.ExecuteXmlOperationCompleted, userState);
        }

        [SoapDocumentMethod(Namespace + "GetCreditsAvailable", RequestNamespace = Namespace, ResponseNamespace = Namespace,
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public double GetCreditsAvailable(Guid customerId)
        {
            // The boxed result is unboxed to double; this requires the deserialized value to be a
            // double.
            return (double)this.Invoke("GetCreditsAvailable", new object[] { customerId })[0];
        }

        /// <summary>
        /// Unlike ExecuteXml, these two operations offer no overload without a user state.
        /// </summary>
        public void GetCreditsAvailableAsync(Guid customerId, object userState)
        {
            if (this.GetCreditsAvailableOperationCompleted == null)
            {
                this.GetCreditsAvailableOperationCompleted = delegate(object arg)
                {
                    InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)arg;
                    if (this.GetCreditsAvailableCompleted != null)
                        this.GetCreditsAvailableCompleted(this, new GetCreditsAvailableCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
                };
            }
            this.InvokeAsync("GetCreditsAvailable", new object[] { customerId }, this.GetCreditsAvailableOperationCompleted, userState);
        }

        [SoapDocumentMethod(Namespace + "ReduceCredits", RequestNamespace = Namespace, ResponseNamespace = Namespace,
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public double ReduceCredits(Guid customerId, double amount)
        {
            // Returns the double that the service sends back for the reduction.
            return (double)this.Invoke("ReduceCredits", new object[] { customerId, amount })[0];
        }

        public void ReduceCreditsAsync(Guid customerId, double amount, object userState)
        {
            if (this.ReduceCreditsOperationCompleted == null)
            {
                this.ReduceCreditsOperationCompleted = delegate(object arg)
                {
                    InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)arg;
                    if (this.ReduceCreditsCompleted != null)
                        this.ReduceCreditsCompleted(this, new ReduceCreditsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
                };
            }
            this.InvokeAsync("ReduceCredits", new object[] { customerId, amount }, this.ReduceCreditsOperationCompleted, userState);
        }
    }

    public delegate void ExecuteXmlCompletedEventHandler(object sender, ExecuteXmlCompletedEventArgs e);

    public delegate void GetCreditsAvailableCompletedEventHandler(object sender, GetCreditsAvailableCompletedEventArgs e);

    public delegate void ReduceCreditsCompletedEventHandler(object sender, ReduceCreditsCompletedEventArgs e);

    /// <summary>
    /// A completed call's outcome; reading Result throws the call's error, if it had one.
    /// </summary>
    public class CompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Kept as passed in; only element 0 is ever read.
        /// </summary>
        private readonly object[] results;

        internal CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public T Result
        {
            get
            {
                // Throws InvalidOperationException if the call was cancelled, or a
                // TargetInvocationException that wraps Error if the call failed, so a failed call
                // never yields a value.
                this.RaiseExceptionIfNecessary();
                return (T)this.results[0];
            }
        }
    }

    /// <summary>
    /// Fixes Result to string here; the two credit operations below use double.
    /// </summary>
    public class ExecuteXmlCompletedEventArgs : CompletedEventArgs<string>
    {
        internal ExecuteXmlCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class GetCreditsAvailableCompletedEventArgs : CompletedEventArgs<double>
    {
        internal GetCreditsAvailableCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class ReduceCreditsCompletedEventArgs : CompletedEventArgs<double>
    {
        internal ReduceCreditsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }
}
