// Stand-in for Mono.Android's Android.Views, Android.Widget, Android.Text, Android.Graphics and the AndroidX AppCompat
// types (see Java.cs): the few views that renderers and the toolbar use, holding their state for the host to read.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Java.Lang;

namespace Android.Views
{
    public interface IMenuItem
    {
        int ItemId { get; }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Context context) { DecorView = new View(context); }

        public WindowManagerFlags Flags { get; private set; }

        public View DecorView { get; }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }

        public int Id { get; set; }

        public Color BackgroundColor { get; private set; }

        public event EventHandler<TouchEventArgs> Touch;

        public void SetBackgroundColor(Color color) => BackgroundColor = color;

        public virtual View FindViewById(int id) => Id == id ? this : null;

        /// <summary>Hands a touch to the view's listeners; true when one handled it.</summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            var args = new TouchEventArgs(false, e);
            Touch?.Invoke(this, args);
            return args.Handled;
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        readonly System.Collections.Generic.List<View> _children = new System.Collections.Generic.List<View>();

        public ViewGroup(Context context) : base(context) { }

        public void AddView(View child) => _children.Add(child);

        public override View FindViewById(int id) => base.FindViewById(id) ?? _children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            X = x;
            Y = y;
        }

        public MotionEventActions Action { get; }

        public float X { get; }

        public float Y { get; }

        /// <summary>
        /// downTime, eventTime and metaState are dropped in this stub, so the event keeps only its
        /// action and position; Android's MotionEvent.obtain stores them for the event's getters.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x, y);

        public void GetPointerCoords(int pointerIndex, PointerCoords outPointerCoords)
        {
            if (pointerIndex != 0) throw new ArgumentOutOfRangeException(nameof(pointerIndex));
            outPointerCoords.X = X;
            outPointerCoords.Y = Y;
        }

        public sealed class PointerCoords : Java.Lang.Object
        {
            public float X { get; set; }

            public float Y { get; set; }
        }
    }

    /// <summary>Builds views from the app's layout files (Resources/layout/NAME.xml beside the app), giving each the
    /// id that the app's Resource class holds for its android:id. A tag names the view class (Java name, any case).</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context _context;

        LayoutInflater(Context context) { _context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root)
        {
            Type designer = ResourceDesignerAttribute.ApplicationResourceClass() ?? throw new InvalidOperationException("no application Resource class");
            string name = NameOf(designer, "Layout", resource) ?? throw new ArgumentException("no layout with id 0x" + resource.ToString("x"));
            string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".xml");
            View view = Build(XElement.Load(file), designer);
            root?.AddView(view);
            // With a root given, this stub returns the inflated view itself, whereas Android's
            // inflate attaches the view and returns the root.
            return view;
        }

        View Build(XElement element, Type designer)
        {
            string tag = element.Name.LocalName;
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetTypes().FirstOrDefault(t =>
                string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase) || t.FullName == "Android.Widget." + tag)).FirstOrDefault(t => t != null);
            // A tag that names no View class becomes a plain ViewGroup in this stub, where
            // Android's inflater throws an InflateException.
            View view = type != null && typeof(View).IsAssignableFrom(type) ? (View)Activator.CreateInstance(type, _context) : new ViewGroup(_context);
            // Only the @+id/ form sets an id in this stub, while Android also resolves @id/
            // references to existing ids.
            string id = (string)element.Attribute(XName.Get("id", "http://schemas.android.com/apk/res/android"));
            if (id != null && id.StartsWith("@+id/"))
                view.Id = (int)designer.GetNestedType("Id").GetField(id.Substring(5)).GetValue(null);
            foreach (XElement child in element.Elements())
                (view as ViewGroup)?.AddView(Build(child, designer));
            return view;
        }

        static string NameOf(Type designer, string kind, int id) =>
            designer.GetNestedType(kind)?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name;
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public ICharSequence TextFormatted { get; private set; }

        public string Text
        {
            get => TextFormatted?.ToString() ?? "";
            set => TextFormatted = new SpannedString(value ?? "");
        }

        /// <summary>
        /// The buffer type is ignored and the text is kept as given; Android copies it into a
        /// Spannable or Editable buffer when that type is asked for.
        /// </summary>
        public void SetText(ICharSequence text, BufferType type) => TextFormatted = text;

        public bool ElegantTextHeight { get; private set; }

        public void SetElegantTextHeight(bool elegant) => ElegantTextHeight = elegant;

        public enum BufferType
        {
            Normal,
            Spannable,
            Editable,
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }

        public InputTypes InputType { get; set; } = InputTypes.ClassText;
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }

        public int Max { get; set; } = 100;

        public int Progress { get; set; }

        public int SecondaryProgress { get; set; }

        public Drawable ProgressDrawable { get; set; } = new Drawable();

        public ColorStateList ProgressTintList { get; set; }

        public ColorStateList SecondaryProgressTintList { get; set; }

        public ColorStateList ProgressBackgroundTintList { get; set; }

        public PorterDuff.Mode ProgressTintMode { get; set; }

        public PorterDuff.Mode SecondaryProgressTintMode { get; set; }

        public PorterDuff.Mode ProgressBackgroundTintMode { get; set; }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { }

        public Drawable Thumb { get; private set; } = new Drawable();

        public void SetThumb(Drawable thumb) => Thumb = thumb;
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        ClassNumber = 2,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000,
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    /// <summary>Text whose markup has been applied (the stand-in keeps the plain text).</summary>
    public class SpannedString : Java.Lang.Object, ISpanned
    {
        readonly string _text;

        public SpannedString(string text) { _text = text; }

        public override string ToString() => _text;
    }

    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        /// <summary>HTML to text: white space collapses, line and paragraph breaks become new lines, tags go.</summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            string text = Regex.Replace(source ?? "", @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</?(p|div|h\d)(\s[^>]*)?>", "\n\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<li(\s[^>]*)?>", "\n• ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", "");
            text = Regex.Replace(WebUtility.HtmlDecode(text), @" *\n *", "\n");
            text = Regex.Replace(text, @"\n{3,}", "\n\n");
            return new SpannedString(text.Trim());
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Transparent => new Color(0, 0, 0, 0);

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            Clear,
            Src,
            Dst,
            SrcOver,
            DstOver,
            SrcIn,
        }
    }

    public enum BlendMode
    {
        Clear,
        Src,
        Color,
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }

        public Color Color { get; }

        public PorterDuff.Mode Mode { get; }
    }

    public class BlendModeColorFilter : ColorFilter
    {
        public BlendModeColorFilter(Color color, BlendMode mode)
        {
            Color = color;
            Mode = mode;
        }

        public Color Color { get; }

        public BlendMode Mode { get; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public ColorFilter ColorFilter { get; private set; }

        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : Android.Views.ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
        /// <summary>The toolbar that acts as the action bar.</summary>
        public AndroidX.AppCompat.Widget.Toolbar SupportToolbar { get; private set; }

        /// <summary>
        /// Only stores the toolbar; AppCompat also makes it the activity's action bar, showing the
        /// title and options menu.
        /// </summary>
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => SupportToolbar = toolbar;
    }
}
