/*
 * Exception type with the four usual ApplicationException constructors and no extra state.
 */
using System;
using System.Runtime.Serialization;

namespace com.amazon.device.iap.cpt
{
    public class AmazonException : ApplicationException
    {
        public AmazonException()
        {
        }

        public AmazonException(string message)
            : base(message)
        {
        }

        public AmazonException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// This serialization constructor passes the stored data straight to the base class.
        /// </summary>
        protected AmazonException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
