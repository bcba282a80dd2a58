namespace Lifelong.BusinessTier
{
    using Lifelong.BusinessTier.com.eltador.www;
    using System.Collections.Generic;
    using System.Xml.Linq;

    /// <summary>
    /// Static gateway to the data service; each call creates its own DataService client.
    /// </summary>
    public static class BusinessHelper
    {
        /// <summary>
        /// IsBusy reads this counter, but the methods in this class never change it.
        /// </summary>
        public static int CurrentOperations = 0;
        public static string CurrentUserName = null;
        /// <summary>
        /// Without WaitForCompletion the result is loaded asynchronously, and fetchObject raises
        /// Loaded when it arrives.
        /// </summary>
        public static void Fetch(string Query, List<ObjectParameter> ParamList, ILoadable fetchObject,
            bool WaitForCompletion = false)
        {
            int retryCount = 0;
            DataService client = new DataService();
            object[] paramValues = new object[ParamList.Count];
            string[] paramNames = new string[ParamList.Count];
            for (int i = 0; i < ParamList.Count; i++)
            {
                paramNames[i] = ParamList[i].ParameterName;
                if (ParamList[i].ParameterValue == null)
                {
                    // Null parameter values are sent as empty strings here, whereas DoWork passes
                    // nulls through unchanged.
                    paramValues[i] = string.Empty;
                }
                else
                {
                    paramValues[i] = ParamList[i].ParameterValue;
                }
            }

            if (!(WaitForCompletion))
            {
                // The handler is attached to a client used only by this call, so it fires only for
                // this query and its retries.
                client.ExecuteXmlCompleted += delegate(
                    object sender, ExecuteXmlCompletedEventArgs e)
                {
                    // A failed call is reissued up to three more times, so at most four attempts
                    // are made; retryCount is captured by the closure and shared across them.
                    if (e.Error != null && retryCount < 3)
                    {
                        retryCount++;
                        client.ExecuteXmlAsync(Query, paramNames, paramValues, fetchObject);
                    }
                    else
                    {
                        ILoadable fetchObj = e.UserState as ILoadable;
                        // A call that still fails after its retries ends the load with no document,
                        // so the object stops loading and its observers run. An empty result
                        // string leaves the target object unchanged rather than being parsed.
                        if (e.Error != null)
                        {
                            fetchObj.Load(null);
                        }
                        else if (e.Result.Length > 0)
                        {
                            XDocument doc = XDocument.Parse(e.Result);
                            fetchObj.Load(doc);
                        }
                    }
                };
                client.ExecuteXmlAsync(Query, paramNames, paramValues, fetchObject);
            }
            else
            {
                // The synchronous path has no retry, so a service failure or malformed XML
                // propagates to the caller.
                XDocument doc = XDocument.Parse(client.ExecuteXml(Query, paramNames, paramValues));
                fetchObject.Load(doc);
            }
        }

        public static bool IsBusy
        {
            get
            {
                return CurrentOperations > 0;
            }
        }

        public static void DoWork(string Query, List<ObjectParameter> ParamList,
            ILoadable workObj)
        {
            DataService client = new DataService();
            object[] paramValues = new object[ParamList.Count];
            string[] paramNames = new string[ParamList.Count];
            for (int i = 0; i < ParamList.Count; i++)
            {
                paramNames[i] = ParamList[i].ParameterName;
                paramValues[i] = ParamList[i].ParameterValue;
            }

            // Fire-and-forget: returned data is not seen here. A call that fails marks a business
            // object changed again, so its edits are not taken as saved.
            client.ExecuteXmlCompleted += delegate(object sender, ExecuteXmlCompletedEventArgs e)
            {
                if (e.Error != null && workObj is BusinessObject)
                {
                    ((BusinessObject)workObj).IsChanged = true;
                }
            };
            client.ExecuteXmlAsync(Query, paramNames, paramValues);
        }
    }
}
