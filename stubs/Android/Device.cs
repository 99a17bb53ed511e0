// Stand-in for an Android device: one UI thread runs the app's activities, prints the top screen and takes typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Android
{
    public static class Resource
    {
        public static class Layout { public const int SimpleListItem1 = 17367043; }
        public static class Id { public const int Text1 = 16908308; }
    }

    public static class Device
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        static readonly Dictionary<string, int> Ids = typeof(IxriNia.Resource.Id).GetFields().Concat(typeof(Resource.Id).GetFields())
            .ToDictionary(field => field.Name, field => (int)field.GetValue(null));
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static readonly List<Activity> Stack = new List<Activity>();
        public static volatile string Screen = "";
        public static volatile Activity Top;

        static Device() => new Thread(Loop) { IsBackground = true }.Start();

        public static void Main(string[] args)
        {
            var types = typeof(Device).Assembly.GetTypes();
            Start(types.First(type => args.Length > 0 ? type.Name == args[0] : type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            string line;
            while ((line = Console.ReadLine()) != null)
                Send(line);
            Sync();
        }

        public static void Post(Action action) => Queue.Add(action);

        public static void Start(Type activityType) => Post(() =>
        {
            var activity = (Activity)Activator.CreateInstance(activityType);
            Stack.Add(activity);
            activity.Create();
        });

        public static void Sync()
        {
            var done = new ManualResetEventSlim();
            Post(done.Set);
            done.Wait();
        }

        public static bool Wait(Func<bool> done)
        {
            for (var i = 0; i < 300 && !done(); i++)
                Thread.Sleep(100);
            return done();
        }

        // type <view> <text>, click <view>, pick <view> <row>, back, wait <ActivityClass or text on the screen>
        public static void Send(string line)
        {
            var word = line.Split(' ', 3);
            if (word[0] == "wait")
                Wait(() => Top?.GetType().Name == word[1] || Screen.Contains(line.Substring(5)));
            else
                Post(() => Run(word));
        }

        static void Run(string[] word)
        {
            if (word[0] == "back")
            {
                // Removes the top activity with no lifecycle callback and ends the whole process
                // once none are left, while Android finishes only that activity and keeps the
                // process.
                Stack.RemoveAt(Stack.Count - 1);
                if (Stack.Count == 0)
                    Environment.Exit(0);
                return;
            }
            var view = Stack.Last().FindViewById<View>(int.TryParse(word[1], out var number) ? number : Ids[word[1]]);
            if (word[0] == "type")
                ((EditText)view).Text = word[2];
            else if (word[0] == "click")
                view.PerformClick();
            else if (word[0] == "pick")
                ((ListView)view).PerformItemClick(int.Parse(word[2]));
        }

        static void Loop()
        {
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                action();
                var top = Stack.LastOrDefault();
                var screen = Render(top);
                if (screen != Screen)
                    Console.Write(Screen = screen);
                Top = top;
            }
        }

        static string Render(Activity activity)
        {
            if (activity == null)
                return "";
            var screen = new StringBuilder($"== {activity.GetType().GetCustomAttribute<ActivityAttribute>().Label} ==\n");
            Render(activity.ContentView, screen);
            if (activity.Dialog?.Showing == true)
                screen.AppendLine($"({activity.Dialog.Message})");
            return screen.ToString();
        }

        static void Render(View view, StringBuilder screen)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                return;
            if (view is TextView text)
                screen.AppendLine($"{Ids.FirstOrDefault(id => id.Value == view.Id).Key ?? view.Id.ToString()}: {text.Text}");
            if (view is ListView list)
                for (var row = 0; row < list.Adapter?.Count; row++)
                    Render(list.Adapter.GetView(row, null, list), screen);
            if (view is ViewGroup group)
                group.Children.ForEach(child => Render(child, screen));
        }

        public static View Inflate(int layout)
        {
            if (layout == Resource.Layout.SimpleListItem1)
                return new TextView(null) { Id = Resource.Id.Text1 };
            var name = typeof(IxriNia.Resource.Layout).GetFields().First(field => (int)field.GetValue(null) == layout).Name;
            using var stream = typeof(Device).Assembly.GetManifestResourceStream(name + ".axml");
            return Inflate(XElement.Load(stream));
        }

        static View Inflate(XElement element)
        {
            // Only the id, text and visibility attributes are applied, and the tag must name an
            // Android.Widget class; Android's inflater also applies sizes and layout attributes
            // and accepts other view classes.
            var view = (View)Activator.CreateInstance(Type.GetType("Android.Widget." + element.Name.LocalName), new object[] { null });
            var id = (string)element.Attribute(A + "id");
            if (id != null)
                view.Id = Ids[id.Substring(id.IndexOf('/') + 1)];
            if (view is TextView text)
                text.Text = (string)element.Attribute(A + "text");
            if (element.Attribute(A + "visibility") is XAttribute visibility)
                view.Visibility = Enum.Parse<ViewStates>(visibility.Value, true);
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Inflate(child));
            return view;
        }
    }
}

namespace Android.Runtime { }
namespace Android.Animation { }
namespace Android.Content.PM { }
namespace Android.Content.Res { }
namespace Android.Graphics.Drawables { }
