using System;
using System.Threading.Tasks;
using Flurl.Http;
using Newtonsoft.Json.Linq;

namespace ValtaNex.Helpers
{
    public static class FlurlHttpExceptionHelper
    {
        const string GenericError = "Der skete en ukendt fejl. Prøv venligst igen senere.";

        /// <summary>
        /// The status code (null without a response) and the message: the body's "errorMessage"
        /// when the body is a JSON object holding one, otherwise null.
        /// </summary>
        public static Tuple<int?, string> ParseError(FlurlHttpException ex)
        {
            int? status = null;
            if (ex.Call != null && ex.Call.Response != null)
            {
                status = (int)ex.Call.Response.StatusCode;
            }

            string message = null;
            try
            {
                // Run on the thread pool so waiting here cannot block a UI synchronization context.
                string body = Task.Run(() => ex.GetResponseStringAsync()).GetAwaiter().GetResult();
                if (!string.IsNullOrWhiteSpace(body))
                {
                    var json = JToken.Parse(body) as JObject;
                    if (json != null)
                    {
                        message = (string)json["errorMessage"];
                    }
                }
            }
            catch (Exception)
            {
                // No body, or a body that is not JSON: no message.
            }
            return Tuple.Create(status, message);
        }

        /// <summary>
        /// The message itself, or a general Danish message when it is blank.
        /// </summary>
        public static string UserFriendlyError(string message)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                return GenericError;
            }
            return message;
        }
    }
}
