/*
 * Turns failures from HTTP calls into one exception type whose message is built from resource
 * format strings that combine a status, shown as its number and name, with a detail text. Wrap
 * picks the constructor by inspecting the caught exception and an optional response.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;

namespace Torlatix.Integration.Vantage.Shared.PublicApi.Models
{
    [Serializable()]
    public class ApiWrapperException : Exception
    {
        public ApiWrapperException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Uses the web request status, not an HTTP status code, in the same number-and-name form.
        /// </summary>
        public ApiWrapperException(WebException ex)
            : base(string.Format(Resource.HttpRequestException,
                   $"{(int) ex.Status} ({ex.Status.ToString()})",
                   ex.Message))
        {
        }

        public ApiWrapperException(HttpStatusCode statusCode, AuthErrorResponse errorResponse)
            : base(string.Format(Resource.HttpRequestException,
                   $"{(int) statusCode} ({statusCode.ToString()})",
                   "error: " + errorResponse.Error + ", description: " + errorResponse.ErrorDescription))
        {
        }

        /// <summary>
        /// A status of HttpStatusCode.NotFound renders as "404 (NotFound)".
        /// </summary>
        public ApiWrapperException(HttpStatusCode statusCode, string message)
            : base(string.Format(Resource.HttpRequestException,
                   $"{(int) statusCode} ({statusCode.ToString()})",
                   message))
        {
        }

        public ApiWrapperException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public static ApiWrapperException Wrap(Exception ex, HttpResponseMessage response = null)
        {
            // An exact type comparison, so subclasses of WebException fall through to the later
            // branches.
            if (ex.GetType() == typeof (WebException))
                return new ApiWrapperException((WebException) ex);
            if (response != null)
                return new ApiWrapperException(response.StatusCode, ex.Message);
            // Prefers the inner exception's message and drops the outer one.
            var exceptionMessage = ex.InnerException == null ? ex.Message : ex.InnerException.Message;
            return new ApiWrapperException(string.Format(Resource.CommonError, exceptionMessage));
        }

        /// <summary>
        /// Needed for the Serializable attribute to round-trip the exception.
        /// </summary>
        protected ApiWrapperException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
