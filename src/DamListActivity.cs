/*
 * Lists the signed-in user's dams and opens the current-data screen for the one tapped. The list
 * is fetched on a worker thread and kept in _model. It is then bound through LoggerAdapter on the
 * UI thread. Tapping a row copies that dam's Id and Name into the static LoggerServer fields that
 * SMSActivity reads. If the fetch throws, the saved "Logger" account is deleted and the login
 * screen is started, so MainActivity finds no stored credentials to reuse.
 */
using System;
using Android.App;
using Android.OS;
using Android.Graphics;
using Android.Widget;
using Android.Views;
using Android.Content;
using System.Linq;
using System.Collections.Generic;
using Android.Runtime;
using Android.Animation;
using Newtonsoft.Json;

namespace IxriNia
{
    [Activity(Label = "Dam List", MainLauncher = false, Icon = "@drawable/icon")]
    public class DamListActivity : Activity
    {
        /// <summary>
        /// This is the same array the adapter displays, so a row position from ItemClick indexes it
        /// directly.
        /// </summary>
        private LoggerModel[] _model;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.DamList);
            Helper.SetUserInfo(this, Resource.Id.userLoginName, Resource.Id.logoutLink);
            HandleProgress();
        }

        private void HandleProgress()
        {
            new System.Threading.Thread(HandleLoggerList).Start();
        }

        private void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Intent intent;
            intent = new Intent(this, typeof(SMSActivity));

            // Row order equals array order because the adapter reads _model by position; for
            // example, tapping the third row selects _model[2].
            LoggerServer.DamId = _model[e.Position].Id;
            LoggerServer.Dam = _model[e.Position].Name;
            StartActivity(intent);
        }

        private void HandleLoggerList()
        {
            try
            {
                // This is assigned before the UI callback is posted, so both the adapter and the
                // click handler see the loaded array.
                _model = GetLoggerList();
                RunOnUiThread(() =>
                {
                    ListView listView = FindViewById<ListView>(Resource.Id.LoggerListView);
                    listView.Adapter = new LoggerAdapter(this,
                        _model);
                    listView.ItemClick += OnListItemClick;
                });
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
                // Clearing the saved credentials means the login screen will not sign in with them
                // again automatically.
                var account = Xamarin.Auth.AccountStore.Create().FindAccountsForService("Logger").FirstOrDefault();
                Xamarin.Auth.AccountStore.Create().Delete(account, "Logger");
                StartActivity(new Intent(this, typeof(MainActivity)));
            }
        }

        private LoggerModel[] GetLoggerList()
        {
            string url = $"{LoggerServer.LoggerURL}{LoggerServer.Token}";
            var items = Helper.GetResponse<IEnumerable<LoggerModel>>(url);
            return items.ToArray();
        }
    }

    /// <summary>
    /// Binds a LoggerModel array to the platform's single-line list item. Each row shows the dam
    /// Name in bold in MainActivity.ColorText.
    /// </summary>
    public class LoggerAdapter : BaseAdapter<LoggerModel>
    {
        private LoggerModel[] _items;
        private Activity _context;
        public LoggerAdapter(Activity context, LoggerModel[] items)
        {
            this._context = context;
            this._items = items;
        }

        public override LoggerModel this[int position]
        {
            get { return _items[position]; }
        }
        public override int Count
        {
            // LINQ Count() over an array gives its Length.
            get { return _items.Count(); }
        }

        public override long GetItemId(int position)
        {
            // The row id is just its position; rows carry no separate stable id.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is a recycled row offered by the ListView. A new row is inflated only
            // when none is offered, and its text and style are rewritten either way.
            View view = convertView;
            if (view == null)
            {
                view = _context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem1, null);
            }

            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = _items[position].Name;
            view.FindViewById<TextView>(Android.Resource.Id.Text1).SetTextColor(MainActivity.ColorText);
            view.FindViewById<TextView>(Android.Resource.Id.Text1).SetTypeface(null, TypefaceStyle.Bold);
            return view;
        }
    }
}
