using System.Windows.Input;
using Xamarin.Forms;

namespace WelriVik
{
    /// <summary>
    /// Recognizer read by LabelRender. Its command runs when a touch goes down on the label; the
    /// twin of ReleasedGestureRecognizer.
    /// </summary>
    public class PressedGestureRecognizer : Element, IGestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            "Command", typeof(ICommand), typeof(PressedGestureRecognizer), default(ICommand));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            "CommandParameter", typeof(object), typeof(PressedGestureRecognizer), default(object));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
    }
}
