using Xamarin.Forms;

namespace WelriVik
{
    /// <summary>
    /// Four bars of rising height showing a Bluetooth RSSI (dBm). 0 means no reading yet and lights
    /// no bar; from -60 up all four are lit, and one lit bar alone shows in the poor colour.
    /// </summary>
    public class SignalStrengthControl : Grid
    {
        // The RSSI from which the second, third and fourth bar light.
        private static readonly int[] ExtraBarThresholds = { -80, -70, -60 };
        private readonly BoxView[] _bars = new BoxView[4];

        public static readonly BindableProperty SignalStrengthProperty = BindableProperty.Create(
            "SignalStrength", typeof(int), typeof(SignalStrengthControl), 0,
            propertyChanged: (bindable, oldValue, newValue) => ((SignalStrengthControl)bindable).ShowBars());

        public int SignalStrength
        {
            get { return (int)GetValue(SignalStrengthProperty); }
            set { SetValue(SignalStrengthProperty, value); }
        }

        public SignalStrengthControl()
        {
            ColumnSpacing = 1;
            for (int i = 0; i < _bars.Length; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // Bar i fills (i + 1) quarters of the height, from the bottom.
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                _bars[i] = new BoxView { InputTransparent = true };
                Children.Add(_bars[i], i, i + 1, _bars.Length - 1 - i, _bars.Length);
            }
            ShowBars();
        }

        private static int LitBars(int rssi)
        {
            if (rssi == 0)
            {
                return 0;
            }
            int lit = 1;
            foreach (int threshold in ExtraBarThresholds)
            {
                if (rssi >= threshold)
                {
                    lit++;
                }
            }
            return lit;
        }

        private void ShowBars()
        {
            var colours = App.CompanyColour.DriveHeaderColors;
            int lit = LitBars(SignalStrength);
            Color litColour = lit == 1 ? colours.SignalStrength_Poor : colours.SignalStrength_vivid;
            for (int i = 0; i < _bars.Length; i++)
            {
                _bars[i].Color = i < lit ? litColour : colours.SignalStrength_subtle;
            }
        }
    }
}
