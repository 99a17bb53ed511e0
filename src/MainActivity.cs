/*
 * Acts as the launcher and login screen. On creation it first tries credentials saved in the
 * Xamarin.Auth account store, then wires the login button. Authentication runs on a worker thread
 * behind a progress dialog. On success, HandleAuthentication fills LoggerServer.Token and
 * UserName, the credentials are saved, and DamListActivity starts. On failure, the message appears
 * in the error TextView. Saved credentials carry an "Attempts" counter that limits how many
 * launches retry them automatically before the account is deleted.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using System.Threading;
using System.Linq;
using Xamarin.Auth;
using Android.Graphics;
using Android.Content;
using System.Net.Http;
using Newtonsoft.Json;

namespace IxriNia
{
    [Activity(Label = "PRIVITIA Live", MainLauncher = true, Icon = "@drawable/icon")]
    public class MainActivity : Activity
    {
        /// <summary>
        /// White, used by LoggerAdapter for row text.
        /// </summary>
        public static Color ColorText = new Color(255, 255, 255);

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.Main);

            // This runs before the button handler is attached and may start an automatic login at
            // once.
            HandleStoredAuth();

            var button = FindViewById<Button>(Resource.Id.button3);
            button.Click += (param, eventArgs) =>
            {
                var userName = FindViewById<EditText>(Resource.Id.editText3).Text;
                var password = FindViewById<EditText>(Resource.Id.editText4).Text;

                HandleAuthWithThread(userName, password);
            };
        }

        private void HandleAuthWithThread(string userName, string password)
        {
            var msg = FindViewById<TextView>(Resource.Id.erroMsg);
            AuthenticationModel status = null;
            // The dialog is shown on the UI thread before the worker starts; the worker hides it
            // only through RunOnUiThread.
            var progressDialog = ProgressDialog.Show(this, "Please wait...", "Authenticating...", true);

            new System.Threading.Thread(new ThreadStart(delegate
            {
                // HandleAuthentication catches every exception and returns a result, so status is
                // never null here.
                status = HandleAuthentication(userName, password);

                if (status.Success)
                {
                    StoreAuth(userName, password);
                    RunOnUiThread(() => { progressDialog.Hide(); });
                    RedirectToLogger();
                }
                else
                    RunOnUiThread(() => { progressDialog.Hide(); msg.Visibility = ViewStates.Visible; msg.Text = status.Token; });
            })).Start();
        }

        /// <summary>
        /// Runs the same flow as HandleAuthWithThread, but with the blocking network call on the
        /// calling thread and no progress dialog.
        /// </summary>
        private void HandleAuthWithoutThread(string userName, string password)
        {
            var msg = FindViewById<TextView>(Resource.Id.erroMsg);
            AuthenticationModel status = null;

            status = HandleAuthentication(userName, password);

            if (status.Success)
            {
                StoreAuth(userName, password);
                RedirectToLogger();
            }
            else
            {
                msg.Visibility = ViewStates.Visible;
                msg.Text = status.Token;
            }
        }

        private AuthenticationModel HandleAuthentication(string userName, string password)
        {
            try
            {
                // Both credentials are percent-escaped into their own path segments after "Auth/";
                // for example, "a b" becomes "a%20b".
                string url = $"{LoggerServer.AuthUrl}{Uri.EscapeDataString(userName)}/{Uri.EscapeDataString(password)}";
                var model = Helper.GetResponse<AuthenticationModel>(url);
                if (model.Success)
                {
                    LoggerServer.Token = model.Token;
                    LoggerServer.UserName = model.UserName;
                    // Token and user name are already copied into the shared state, so the
                    // returned model carries only Success.
                    return new AuthenticationModel {Success = true };
                }

                // The failure text travels in Token, which the caller shows in the error view.
                return new AuthenticationModel { Success = false,Token = "Invalid user name or password" };
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed result carrying its message. That includes an
                // HTTP error status thrown by GetResponse and a null reply dereferenced above.
                return new AuthenticationModel { Success = false, Token = ex.Message };
            }
        }

        private void RedirectToLogger()
        {
            Intent intent;
            intent = new Intent(this, typeof(DamListActivity));
            StartActivity(intent);
        }
        private void HandleStoredAuth()
        {
            try
            {
                //getting account details from Wallet(key chain in ios)
                var account = AccountStore.Create().FindAccountsForService("Logger").FirstOrDefault();
                if (account != null)
                {
                    var userName = account.Username;
                    var password = account.Properties["Password"];
                    var attempts = account.Properties.ContainsKey("Attempts")? account.Properties["Attempts"]:string.Empty;
                    int attemptCount = 0;
                    // When "Attempts" is missing or not a number, TryParse leaves attemptCount at
                    // 0. Tracing it: launches store "1", then "2", then "3". The launch that finds
                    // "3" deletes the account and stops, so stored credentials are tried at most
                    // three times.
                    if (int.TryParse(attempts, out attemptCount) && attemptCount > 2){
                        AccountStore.Create().Delete(account, "Logger");
                        return;
                    }

                    // The counter is saved before authenticating, so a try that never finishes
                    // still counts.
                    account.Properties["Attempts"] = (attemptCount + 1).ToString();
                    AccountStore.Create().Save(account, "Logger");
                    if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
                        HandleAuthWithThread(userName, password);
                }
            }
            catch (Exception ex)
            {
                // Failures while reading the store show the full exception text in the error view.
                var msg = FindViewById<TextView>(Resource.Id.erroMsg);
                msg.Text = ex.ToString();
            }
        }

        private void StoreAuth(string userName, string password)
        {
            // Blank or whitespace-only credentials are not saved.
            if (!string.IsNullOrWhiteSpace(userName) && !string. IsNullOrWhiteSpace(password))
            {
                Account account = new Account
                {
                    Username = userName
                };
                account.Properties.Add("Password", password);
                AccountStore.Create().Save(account, "Logger");
            }
        }
    }
}
