/*
 * Holds the selectable API base addresses and builds the current base Uri from the one chosen by
 * Environment.
 */
using System;

namespace Valradex.Enterprise.Framework.Api
{
    public static class ApiEndpoints
    {
        internal static readonly String[] Urls = new [] {
            "https://api.content-service.example/api/",
            "https://api.content-service.example/api/",
            "https://api.content-service.example/api/",
            "https://api.content-service.example/api/",
            "https://api.content-service.example/api/"
        };

        /// <summary>
        /// An index into Urls. Any value outside 0 to 4 makes ApiUrl throw
        /// IndexOutOfRangeException.
        /// </summary>
        internal static Int32 Environment = 0;

        public static Uri ApiUrl => new Uri(Urls[Environment], UriKind.Absolute);
    }
}
