/*
 * Sends HTTP requests to the configured API base address and hands the JSON replies back on the
 * WPF UI thread. Api<T> builds a WebRequest from the base Uri and a relative path, sets the method
 * and a default cache policy, and lets the caller's prepare callback add headers or a body. It
 * then starts an asynchronous BeginGetResponse. RequestCallback reads the reply, deserializes it
 * into T with Json.NET, and posts success or failure through the application dispatcher. ApiClient
 * fixes T to JoinedApiResponse, writes form-encoded POST bodies, and shows errors in a message box
 * before calling the caller's failure handler.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using System.Net.Http;
using System.Windows.Controls;

using Microsoft.Win32;
using System.Net.Http.Headers;
using Valradex.Enterprise.Framework.Api.Response;
using Valradex.Enterprise.Framework.Entities;
using System.Windows.Automation.Peers;

namespace Valradex.Enterprise.Framework.Api
{
    /// <summary>
    /// T is the type the whole reply body is deserialized into. Every member is static, so the only
    /// state shared between calls is the endpoint index read through ApiUrl.
    /// </summary>
    public class Api<T>
    {
        /// <summary>
        /// ApiUrl is re-read on each request, so a change to ApiEndpoints.Environment takes effect
        /// on the next call.
        /// </summary>
        public static Uri ApiUrl => ApiEndpoints.ApiUrl;

        /// <summary>
        /// Handlers are sent here because RequestCallback may run off the UI thread.
        /// Application.Current must exist when a reply arrives.
        /// </summary>
        private static Dispatcher Dispatcher => Application.Current.Dispatcher;

        /// <summary>
        /// The method defaults to POST. prepare runs after the method is set, so it can override
        /// the method or write a body.
        /// </summary>
        public static void PerformApiRequest(String path, Action<WebRequest> prepare,
            Action<T, String> success,
            Action<String> failure)
        {
            PerformRequest(ApiUrl, path, prepare, success, failure);
        }

        /// <summary>
        /// The same as PerformApiRequest, except that prepare only switches the method to GET.
        /// </summary>
        public static void PerformApiGetRequest(String path,
            Action<T, String> success, Action<String> failure)
        {
            PerformRequest(ApiUrl, path, request => { request.Method = "GET"; }, success, failure);
        }

        /// <summary>
        /// GET is set before prepare runs, so prepare is left free to add headers without choosing
        /// the method.
        /// </summary>
        public static void PerformApiGetRequest2(String path, Action<WebRequest> prepare,
            Action<T, String> success, Action<String> failure)
        {
            PerformGetRequest(ApiUrl, path, prepare, success, failure);
        }

        /// <summary>
        /// The path is resolved with Uri(Uri, string) rules. For example, base ".../api/" and path
        /// "users" give ".../api/users", while a path with a leading "/" replaces the base's
        /// "/api/" part.
        /// </summary>
        private static void PerformRequest(Uri baseUri, string path, Action<WebRequest> prepare,
            Action<T, String> success, Action<String> failure)
        {
            var cache = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.Default);
            var request = WebRequest.Create(new Uri(baseUri, path));

            request.Method = "POST";
            request.CachePolicy = cache;

            // prepare runs synchronously on the caller's thread, before the response is requested,
            // so headers and the body must be complete by then. An exception it throws reaches the
            // caller directly, not the failure handler.
            prepare(request);

            // The request and both handlers travel as the async state, because RequestCallback is
            // static and has no other way to reach them.
            request.BeginGetResponse(RequestCallback, new ApiCallbacks
            {
                Request = request,
                Success = success,
                Failure = failure
            });
        }

        private static void PerformGetRequest(Uri baseUri, string path, Action<WebRequest> prepare,
            Action<T, String> success, Action<String> failure)
        {
            var cache = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.Default);
            var request = WebRequest.Create(new Uri(baseUri, path));

            request.Method = "GET";
            request.CachePolicy = cache;

            prepare(request);

            request.BeginGetResponse(RequestCallback, new ApiCallbacks
            {
                Request = request,
                Success = success,
                Failure = failure
            });
        }

        /// <summary>
        /// The state object handed from the Perform methods to RequestCallback.
        /// </summary>
        private class ApiCallbacks
        {
            public WebRequest Request { get; set; }

            public Action<T, String> Success { get; set; }

            public Action<String> Failure { get; set; }
        }

        private static void RequestCallback(IAsyncResult ar)
        {
            var callbacks = (ApiCallbacks) ar.AsyncState;

            try
            {
                using (var response = (HttpWebResponse) callbacks.Request.EndGetResponse(ar))
                {
                    using (var stream = response.GetResponseStream())
                    {
                        // Honours a byte order mark if the reply has one; otherwise the text is
                        // read as UTF-8.
                        using (var reader = new StreamReader(stream, true))
                        {
                            var json = reader.ReadToEnd();
                            // A body that is not valid JSON for T throws here, and the general
                            // catch reports the message through Failure.
                            var result = JsonConvert.DeserializeObject<T>(json);
                            // Only JoinedApiResponse has its Success flag checked: false sends the
                            // server's Message to Failure. Any other T goes to Success whatever it
                            // contains.
                            if (typeof(T) == typeof(JoinedApiResponse))
                            {
                                var res = result as JoinedApiResponse;

                                if (res.Success) Dispatcher.BeginInvoke(new Action(() => callbacks.Success(result, json)));
                                else Dispatcher.BeginInvoke(new Action(() => callbacks.Failure(res.Message)));
                            }
                            else
                            {
                                Dispatcher.BeginInvoke(new Action(() => callbacks.Success(result, json)));
                            }
                            
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                // There is no response when the failure happens before any HTTP reply, such as a
                // name lookup or connection error, so the exception text is all there is to
                // report.
                if (ex.Response == null) { Dispatcher.BeginInvoke(new Action(() => callbacks.Failure(ex.Message))); return; }

                // HTTP error statuses arrive here with a response attached. Their body is passed
                // raw, not parsed as JSON, and a blank body falls back to the exception message.
                using (var stream = ex.Response.GetResponseStream())
                {
                    using (var reader = new StreamReader(stream, true))
                    {
                        var response = reader.ReadToEnd();
                        if (String.IsNullOrWhiteSpace(response)) response = ex.Message;

                        Dispatcher.BeginInvoke(new Action(() => callbacks.Failure(response)));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception is logged to the console and its message passed on as the
                // failure text.
                Console.WriteLine(ex);

                Dispatcher.BeginInvoke(new Action(() => callbacks.Failure(ex.Message)));
            }
        }
    }

    /// <summary>
    /// Serves the JoinedApiResponse endpoints. Each failure is shown to the user, titled
    /// errorTitle, before the caller's failure handler runs.
    /// </summary>
    public class ApiClient : Api<JoinedApiResponse> {

        public static void PerformApiClientGetRequest(String path,
            String errorTitle, Action<JoinedApiResponse, String> success)
        {
            // Callers who only need success get a no-op failure handler; the message box still
            // appears.
            PerformApiClientGetRequest(path, errorTitle, success, error => {});
        }

        public static void PerformApiClientGetRequest(String path,
            String errorTitle, Action<JoinedApiResponse, String> success, Action<String> failure)
        {
            PerformApiGetRequest(path, (result, json) => {
                if (result.Success)
                {
                    success(result, json);
                }
                else
                {
                    MessageBox.Show(result.Message, errorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }, error => {
                // MessageBox.Show is modal and runs on the dispatcher, so failure is called only
                // after the user closes the box.
                MessageBox.Show(error, errorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                
                failure(error);
            });
        }

        /// <summary>
        /// This overload and the next fill in no-op handlers, so the request runs for its side
        /// effects only; errors are still shown.
        /// </summary>
        public static void PerformApiClientRequest(String path, Dictionary<String, Object> parameters, String errorTitle)
        {
            PerformApiClientRequest(path, parameters, errorTitle, (r, s) => { }, error => { });
        }

        public static void PerformApiClientRequest(String path, Dictionary<String, Object> parameters, String errorTitle,
            Action<JoinedApiResponse, String> success)
        {
            PerformApiClientRequest(path, parameters, errorTitle, success, error => {});
        }

        public static void PerformApiClientRequest(String path, Dictionary<String, Object> parameters, String errorTitle,
            Action<JoinedApiResponse, String> success, Action<String> failure)
        {
            // The body is written and its stream disposed inside prepare, so the form content is
            // complete before BeginGetResponse is called.
            PerformApiRequest(path, request => {
                request.ContentType = "application/x-www-form-urlencoded";
                using (var requestStream = request.GetRequestStream())
                {
                    // Builds a form body like "a=1&b=2" with each value URL-encoded; a null value
                    // becomes an empty string.
                    byte[] buffer = Encoding.UTF8.GetBytes(String.Join("&", parameters.Select(x => x.Key + "=" + System.Web.HttpUtility.UrlEncode(x.Value?.ToString()))));
                    requestStream.Write(buffer, 0, buffer.Length);
                }
            }, (result, json) => {
                if (result.Success)
                {
                    success(result, json);
                }
                else
                {
                    MessageBox.Show(result.Message, errorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }, error => {
                MessageBox.Show(error, errorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                
                failure(error);
            });
        }
    }
}
