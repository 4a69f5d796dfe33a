// Stand-in for Xamarin.Forms.Platform.Android (see Forms.cs): the activity that hosts a Forms app, and the platform
// that shows its pages: it keeps the modal pages, sends each page Appearing and Disappearing as it comes on and goes
// off the screen, hands Back to the pages, and shows Forms alerts, action sheets and prompts as Android dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Internals;
using AndroidX.AppCompat.App;
using Application = Xamarin.Forms.Application;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application _application;
        bool _started;
        bool _paused;

        /// <summary>Layout of the tabs bar (a TabbedPage's).</summary>
        public static int TabLayoutResource { get; set; }

        /// <summary>Layout of the toolbar that a NavigationPage shows.</summary>
        public static int ToolbarResource { get; set; }

        /// <summary>The platform showing the app, once LoadApplication has run.</summary>
        public Platform Platform { get; private set; }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            Platform = new Platform(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application != null && !_started)
            {
                _started = true;
                _application.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_paused)
            {
                _paused = false;
                _application?.SendResume();
            }
            Platform?.Refresh();
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (_application != null)
            {
                _paused = true;
                _application.SendSleep();
            }
        }

        /// <summary>The pages see Back first; what none of them takes closes the activity.</summary>
        public override void OnBackPressed()
        {
            if (Platform != null && Platform.SendBackButtonPressed()) return;
            base.OnBackPressed();
        }
    }

    public class Platform : INavigation
    {
        readonly Activity _activity;
        readonly Application _application;
        readonly Handler _main = new Handler(Looper.MainLooper);
        readonly List<Page> _modals = new List<Page>();
        readonly HashSet<Page> _watched = new HashSet<Page>();
        List<Page> _shown = new List<Page>();
        bool _refreshPosted;
        bool _toolbarAdded;
        /// <summary>The platform of the app loaded last, which shows the app's dialogs.</summary>
        static Platform _showing;

        internal Platform(Activity activity, Application application)
        {
            _activity = activity;
            _application = application;
            application.NavigationProxy.Inner = this;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage)) Refresh();
            };
            // The activity of an app loaded before has gone (this stand-in does not destroy activities): its
            // platform shows no more dialogs.
            if (_showing != null)
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(_showing, "Xamarin.SendAlert");
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(_showing, "Xamarin.ShowActionSheet");
                MessagingCenter.Unsubscribe<Page, PromptArguments>(_showing, "Xamarin.SendPrompt");
            }
            _showing = this;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, args) => OnMain(page, () => ShowAlert(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet", (page, args) => OnMain(page, () => ShowActionSheet(args)));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, "Xamarin.SendPrompt", (page, args) => OnMain(page, () => ShowPrompt(args)));
        }

        /// <summary>The page on the screen: the newest modal page, or else the main page.</summary>
        public Page CurrentPage => _modals.LastOrDefault() ?? _application.MainPage;

        public IReadOnlyList<Page> ModalStack => _modals;

        public IReadOnlyList<Page> NavigationStack => new Page[0];

        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

        public Task PushModalAsync(Page modal, bool animated)
        {
            if (modal.Parent == null) modal.Parent = _application;
            _modals.Add(modal);
            Refresh();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            if (_modals.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            Page modal = _modals[_modals.Count - 1];
            _modals.RemoveAt(_modals.Count - 1);
            Refresh();
            return Task.FromResult(modal);
        }

        public Task PushAsync(Page page) => throw Global();
        public Task PushAsync(Page page, bool animated) => throw Global();
        public Task<Page> PopAsync() => throw Global();
        public Task<Page> PopAsync(bool animated) => throw Global();
        public Task PopToRootAsync() => throw Global();
        public Task PopToRootAsync(bool animated) => throw Global();
        public void InsertPageBefore(Page page, Page before) => throw Global();
        public void RemovePage(Page page) => throw Global();

        static Exception Global() => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        /// <summary>Back goes to the page on the screen (a modal page that takes no other action closes).</summary>
        public bool SendBackButtonPressed() => CurrentPage?.SendBackButtonPressed() ?? false;

        /// <summary>Sends Appearing and Disappearing for what has changed on the screen, once the current work is done.</summary>
        public void Refresh()
        {
            if (_refreshPosted) return;
            _refreshPosted = true;
            _main.Post(() =>
            {
                _refreshPosted = false;
                UpdateShownPages();
            });
        }

        void UpdateShownPages()
        {
            var now = new List<Page>();
            for (Page page = CurrentPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage) now.Add(page);
            List<Page> before = _shown;
            _shown = now;
            foreach (Page page in Enumerable.Reverse(before).Where(p => !now.Contains(p))) page.SendDisappearing();
            foreach (Page page in now)
            {
                if (page is NavigationPage navigation && _watched.Add(page))
                {
                    navigation.Pushed += (s, e) => Refresh();
                    navigation.Popped += (s, e) => Refresh();
                    navigation.PoppedToRoot += (s, e) => Refresh();
                    AddToolbar();
                }
                // A page on the screen has its platform view: Forms sends it alerts from now on.
                page.IsPlatformEnabled = true;
                if (!before.Contains(page)) page.SendAppearing();
            }
        }

        /// <summary>A NavigationPage shows the app's toolbar layout.</summary>
        void AddToolbar()
        {
            int layout = FormsAppCompatActivity.ToolbarResource;
            if (layout == 0 || _toolbarAdded) return;
            _toolbarAdded = true;
            _activity.AddContentView(LayoutInflater.From(_activity).Inflate(layout, null));
        }

        /// <summary>Shows a page's dialog; a page of an app loaded before (still subscribed to the app's events) has
        /// none shown here, as Android shows a dialog in its page's own activity.</summary>
        void OnMain(Element page, Action action)
        {
            while (page.Parent != null) page = page.Parent;
            if (page != _application) return;
            if (Looper.MyLooper() == Looper.MainLooper) action();
            else _main.Post(action);
        }

        void ShowAlert(AlertArguments arguments)
        {
            var builder = new AlertDialog.Builder(_activity).SetTitle(arguments.Title).SetMessage(arguments.Message);
            if (arguments.Accept != null) builder.SetPositiveButton(arguments.Accept, (o, e) => arguments.SetResult(true));
            builder.SetNegativeButton(arguments.Cancel, (o, e) => arguments.SetResult(false));
            AlertDialog dialog = builder.Create();
            dialog.CancelEvent += (o, e) => arguments.SetResult(false);
            dialog.Show();
        }

        void ShowActionSheet(ActionSheetArguments arguments)
        {
            string[] items = arguments.Buttons.ToArray();
            var builder = new AlertDialog.Builder(_activity).SetTitle(arguments.Title)
                .SetItems(items, (o, e) => arguments.SetResult(items[e.Which]));
            if (arguments.Cancel != null) builder.SetPositiveButton(arguments.Cancel, (o, e) => arguments.SetResult(arguments.Cancel));
            if (arguments.Destruction != null) builder.SetNegativeButton(arguments.Destruction, (o, e) => arguments.SetResult(arguments.Destruction));
            AlertDialog dialog = builder.Create();
            dialog.CancelEvent += (o, e) => arguments.SetResult(null);
            dialog.Show();
        }

        void ShowPrompt(PromptArguments arguments)
        {
            var input = new EditText(_activity) { Text = arguments.InitialValue ?? "" };
            if (arguments.Keyboard == Keyboard.Numeric) input.InputType = global::Android.Text.InputTypes.ClassNumber | global::Android.Text.InputTypes.NumberFlagDecimal;
            AlertDialog dialog = new AlertDialog.Builder(_activity).SetTitle(arguments.Title).SetMessage(arguments.Message).SetView(input)
                .SetPositiveButton(arguments.Accept, (o, e) => arguments.SetResult(Limit(input.Text, arguments.MaxLength)))
                .SetNegativeButton(arguments.Cancel, (o, e) => arguments.SetResult(null))
                .Create();
            dialog.CancelEvent += (o, e) => arguments.SetResult(null);
            dialog.Show();
        }

        static string Limit(string text, int maxLength) => maxLength >= 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
    }
}
