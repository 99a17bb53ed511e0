// Stand-in for Android's views, widgets and graphics: a tree of views that the stand-in device (Device.cs) prints.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Views
{
    public enum ViewStates { Visible, Invisible, Gone }

    public class View(Context context)
    {
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public event EventHandler Click;

        /// <summary>
        /// Empty body: this and the size, colour and typeface setters of TextView do nothing here,
        /// while Android applies them to the drawn view.
        /// </summary>
        public void SetMinimumWidth(int minWidth) { }

        public virtual T FindViewById<T>(int id) where T : View => Id == id ? (T)this : null;

        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ViewGroup(Context context) : View(context)
    {
        internal readonly List<View> Children = new List<View>();

        public void AddView(View child) => Children.Add(child);

        public override T FindViewById<T>(int id) =>
            base.FindViewById<T>(id) ?? Children.Select(child => child.FindViewById<T>(id)).FirstOrDefault(view => view != null);
    }

    public class LayoutInflater
    {
        /// <summary>
        /// The root is ignored; Android attaches the inflated view to a non-null root and returns
        /// the root instead.
        /// </summary>
        public View Inflate(int resource, ViewGroup root) => Device.Inflate(resource);
    }
}

namespace Android.Widget
{
    public class TextView(Context context) : View(context)
    {
        public string Text { get; set; }

        public void SetTextColor(Color color) { }

        public void SetTypeface(Typeface tf, TypefaceStyle style) { }

        public void SetWidth(int pixels) { }

        public void SetHeight(int pixels) { }
    }

    public class EditText(Context context) : TextView(context);

    public class Button(Context context) : TextView(context);

    public class LinearLayout(Context context) : ViewGroup(context);

    public class RelativeLayout(Context context) : ViewGroup(context);

    public class AdapterView(Context context) : ViewGroup(context)
    {
        public class ItemClickEventArgs(int position) : EventArgs
        {
            public int Position => position;
        }
    }

    public class ListView(Context context) : AdapterView(context)
    {
        public BaseAdapter Adapter { get; set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;

        internal void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));
    }

    public abstract class BaseAdapter
    {
        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }
}

namespace Android.Graphics
{
    public record struct Color(int R, int G, int B);

    public class Typeface { }

    public enum TypefaceStyle { Normal, Bold }
}
