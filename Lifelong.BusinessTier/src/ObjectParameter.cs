/*
 * Pairs a parameter name with a value for the Fetch and DoWork calls made by the other classes.
 * GetObjectParameter is the factory those classes use, and it stores enum values in their int
 * form.
 */
using System;

namespace Lifelong.BusinessTier
{
    public class ObjectParameter
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets ParameterName.
        /// </summary>
        public string ParameterName { get; set; }

        /// <summary>
        /// Gets or sets ParameterValue.
        /// </summary>
        public object ParameterValue { get; set; }
        #endregion

        #region Constructors

        public ObjectParameter()
        {
        }

        public ObjectParameter(string ParamaterName, object ParamaterValue)
        {
            ParameterName = ParamaterName;
            ParameterValue = ParamaterValue;
        }
        #endregion

        public static ObjectParameter GetObjectParameter(string ParamaterName, object ParamaterValue)
        {
            // The unboxing cast works for int-based enums such as Page.PageTypes, so
            // PageTypes.Book is stored as 1; any other value is stored unchanged.
            if (ParamaterValue is Enum)
                return new ObjectParameter(ParamaterName, (int)ParamaterValue);
            else
                return new ObjectParameter(ParamaterName, ParamaterValue);

        }


    }
}
