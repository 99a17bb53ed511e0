/*
 * Holds shared plumbing: a blocking HTTP GET that turns a JSON body into a typed object, and the
 * header wiring used by the list and current-data screens. That wiring shows the user name and
 * connects a logout button. GetResponse blocks its calling thread, so callers run it on worker
 * threads.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Android.Widget;
using Android.Content;
using Android.App;
using Android.Graphics.Drawables;
using Android.Graphics;
using System.Linq;
using System;
using Xamarin.Auth;

namespace IxriNia
{
    public static class Helper
    {
        /// <summary>
        /// Waits synchronously for the response and then for the body, and deserializes the body
        /// with Json.NET when the status is a success. Network failures surface from Task.WaitAll
        /// wrapped in an AggregateException.
        /// </summary>
        public static T GetResponse<T>(string url) where T : class
        {
            using (var client = new HttpClient())
            {
                var taskRes = client.GetAsync(new Uri(url));
                Task.WaitAll(taskRes);
                if (taskRes.Result.IsSuccessStatusCode)
                {
                    var responseContent = taskRes.Result.Content.ReadAsStringAsync();
                    Task.WaitAll(responseContent);
                    var strResult = responseContent.Result;
                    return JsonConvert.DeserializeObject<T>(strResult);
                }
                // This is reached only for a non-success status, where the call throws
                // HttpRequestException, so callers see HTTP errors as exceptions.
                taskRes.Result.EnsureSuccessStatusCode();
            }
            return null;
        }

        /// <summary>
        /// Logging out deletes the saved "Logger" account and starts the login activity from the
        /// given screen.
        /// </summary>
        public static void SetUserInfo(Activity activity, int loginNameId, int loggoutLinkId)
        {
            var textView = activity.FindViewById<TextView>(loginNameId);
            textView.Text = LoggerServer.UserName;
            var logoutLink = activity.FindViewById<Button>(loggoutLinkId);
            logoutLink.Click += (param, eventArgs) =>
            {
                var account = AccountStore.Create().FindAccountsForService("Logger").FirstOrDefault();
                AccountStore.Create().Delete(account, "Logger");
                activity.StartActivity(new Intent(activity, typeof(MainActivity)));
            };
        }
    }
}
