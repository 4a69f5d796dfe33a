/*
 * Gesture recognizer element carrying a bindable Command and CommandParameter; it detects nothing
 * itself, and LabelRender runs the command with the parameter when a finger lifts from a label
 * that holds this recognizer.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace WelriVik
{
	public class ReleasedGestureRecognizer : Element, IGestureRecognizer
    {
        /// <summary>
        /// Defaults to null, and the label renderer skips a recognizer whose command is null.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            "Command",
            typeof(ICommand),
            typeof(ReleasedGestureRecognizer),
            default(ICommand),
            BindingMode.OneWay,
            null,
            null);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
           "CommandParameter",
           typeof(object),
           typeof(ReleasedGestureRecognizer),
            default(object),
           BindingMode.OneWay,
           null,
           null);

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
