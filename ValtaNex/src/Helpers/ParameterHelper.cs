using System;
using System.Collections.Generic;
using System.Linq;
using ValtaNex.Models;

namespace ValtaNex.Helpers
{
    public static class ParameterHelper
    {
        /// <summary>
        /// Appends the parameters to the URL as a URL-encoded query. Parameters with a null value
        /// are left out.
        /// </summary>
        public static string MakeUrlWithParameters(string url, IEnumerable<ParameterModel> parameters)
        {
            var query = string.Join("&", parameters
                .Where(p => p != null && p.Value != null)
                .Select(p => Uri.EscapeDataString(p.Parameter) + "=" + Uri.EscapeDataString(p.Value)));

            if (string.IsNullOrEmpty(query))
            {
                return url;
            }
            return url + (url.Contains("?") ? "&" : "?") + query;
        }
    }
}
