/*
 * Turns a Web API route description into a compact identifier by joining the HTTP method with the
 * flattened path and then appending the names of the query-string parameters.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http.Description;

namespace NordeFen.UnattendedWeighing.Web.API.Areas.HelpPage
{
    public static class ApiDescriptionExtensions
    {
        /// <summary>
        /// Generates an URI-friendly ID for the <see cref="ApiDescription"/>. E.g. "Get-Values-id_name" instead of "GetValues/{id}?name={name}"
        /// </summary>
        /// <param name="description">The <see cref="ApiDescription"/>.</param>
        /// <returns>The ID as a string.</returns>
        public static string GetFriendlyId(this ApiDescription description)
        {
            string path = description.RelativePath;
            string[] urlParts = path.Split('?');
            string localPath = urlParts[0];
            string queryKeyString = null;
            if (urlParts.Length > 1)
            {
                string query = urlParts[1];
                string[] queryKeys = HttpUtility.ParseQueryString(query).AllKeys;
                queryKeyString = String.Join("_", queryKeys);
            }

            StringBuilder sb = new StringBuilder();
            // Slashes become dashes and braces are removed, so GET with
            // "api/Values/{id}?name={name}" gives "GET-api-Values-id" before the query suffix.
            // Dots in the path are kept.
            sb.AppendFormat("{0}-{1}", description.HttpMethod.Method, localPath.Replace("/", "-").Replace("{", String.Empty).Replace("}", String.Empty));
            if (queryKeyString != null)
            {
                // Adds "_name" in that example, giving "GET-api-Values-id_name". Dots in query
                // keys become dashes.
                sb.AppendFormat("_{0}", queryKeyString.Replace('.', '-'));
            }

            return sb.ToString();
        }
    }
}
