// Stand-in for Acr.UserDialogs (not served by any registry). Only the members the built code calls.
// A prompt is a Xamarin.Forms prompt: it goes out through Page.DisplayPromptAsync of the main page (the Forms
// "Xamarin.SendPromptMessage" message), so the running host and a test answer it like any Forms prompt.
// A progress dialog has no Forms counterpart: showing and hiding it are sent through MessagingCenter from
// UserDialogs.Instance (ShowProgressMessage / HideProgressMessage, the config as argument).
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        public const string ShowProgressMessage = "Acr.UserDialogs.ShowProgress";
        public const string HideProgressMessage = "Acr.UserDialogs.HideProgress";

        public static IUserDialogs Instance { get; } = new FormsUserDialogs();

        /// <summary>Called by the Android activity at start-up; the Forms dialogs need nothing from it.</summary>
        public static void Init(object activity)
        {
        }

        sealed class FormsUserDialogs : IUserDialogs
        {
            public IProgressDialog Progress(ProgressDialogConfig config)
            {
                return new ProgressDialog(this, config);
            }

            public async Task<PromptResult> PromptAsync(PromptConfig config)
            {
                var page = Application.Current?.MainPage
                    ?? throw new InvalidOperationException("No Forms page to show the prompt on.");
                string text = await page.DisplayPromptAsync(config.Title, config.Message, config.OkText,
                    config.CancelText, config.Placeholder, config.MaxLength, config.Keyboard, config.Text ?? "");
                // A Forms prompt answers null when cancelled.
                return new PromptResult(text != null, text ?? string.Empty);
            }
        }

        sealed class ProgressDialog : IProgressDialog
        {
            readonly IUserDialogs _owner;
            readonly ProgressDialogConfig _config;
            bool _shown;

            public ProgressDialog(IUserDialogs owner, ProgressDialogConfig config)
            {
                _owner = owner;
                _config = config;
                _shown = true;
                MessagingCenter.Send(_owner, ShowProgressMessage, _config);
            }

            public void Dispose()
            {
                if (_shown)
                {
                    _shown = false;
                    MessagingCenter.Send(_owner, HideProgressMessage, _config);
                }
            }
        }
    }

    public interface IUserDialogs
    {
        IProgressDialog Progress(ProgressDialogConfig config);

        Task<PromptResult> PromptAsync(PromptConfig config);
    }

    /// <summary>Shown from creation until disposed.</summary>
    public interface IProgressDialog : IDisposable
    {
    }

    public class ProgressDialogConfig
    {
        public string Title { get; set; }

        public string CancelText { get; set; }

        public ProgressDialogConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }
    }

    /// <summary>The input modes the app asks for.</summary>
    public enum InputType
    {
        Default
    }

    public class PromptConfig
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string OkText { get; set; } = "Ok";

        public string CancelText { get; set; } = "Cancel";

        public string Text { get; set; }

        public string Placeholder { get; set; }

        /// <summary>-1: no limit, as in a Forms prompt.</summary>
        public int MaxLength { get; set; } = -1;

        public Keyboard Keyboard { get; set; } = Keyboard.Default;

        public PromptConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public PromptConfig SetMessage(string message)
        {
            Message = message;
            return this;
        }

        public PromptConfig SetOkText(string text)
        {
            OkText = text;
            return this;
        }

        public PromptConfig SetCancelText(string text)
        {
            CancelText = text;
            return this;
        }

        public PromptConfig SetText(string text)
        {
            Text = text;
            return this;
        }

        public PromptConfig SetMaxLength(int maxLength)
        {
            MaxLength = maxLength;
            return this;
        }

        public PromptConfig SetInputMode(InputType inputType)
        {
            // Default is the only input mode the app asks for.
            Keyboard = Keyboard.Default;
            return this;
        }

        /// <summary>The app also passes the Forms keyboard that App.SelectNumericKeyboard returns.</summary>
        public PromptConfig SetInputMode(Keyboard keyboard)
        {
            Keyboard = keyboard;
            return this;
        }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }

        public string Text { get; }
    }
}
