/*
 * A tappable bar gauge view with a header, a "Target" or "Peak" line, three scale labels and two
 * progress bars (Peak and Actual) filled from an attached Gauge. A single tap raises ChangeValue
 * unless the view is read-only, so the owner can react. Gauge must be assigned before Refresh is
 * called, since Refresh reads its values, texts and Maximum on every call and recolours all labels
 * from the app colour scheme.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik.Screens
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriveGauge : StackLayout
    {
        #region Private members
        /// <summary>
        /// Single-tap recognizer added to this layout in the constructor and kept for the view's
        /// lifetime.
        /// </summary>
        readonly TapGestureRecognizer TipTap;
        #endregion

        #region Constructors

        public DriveGauge()
        {
            this.InitializeComponent();
            TipTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            TipTap.Tapped += this.TipTap_Tapped;
            this.GestureRecognizers.Add(TipTap);

            if (Device.RuntimePlatform == Device.iOS)
            {
                this.Peak.Margin = 2;
                this.Actual.Margin = 2;
            }
        }

        #endregion

        #region Public Properties

        public Gauge Gauge { get; set; }
        public bool G1Enabled { get; set; }
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Backing field; the setter also writes the header label, so the label always shows the
        /// last assigned title.
        /// </summary>
        string _Title;
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                gaugeHeaderLabel.Text = value;
                _Title = value;
            }
        }

        #endregion

        #region Gauge Change Event

        /// <summary>
        /// Forwards the Tapped event's sender and args unchanged.
        /// </summary>
        public event EventHandler ChangeValue;

        void TipTap_Tapped(object sender, EventArgs e)
        {
            if (!this.IsReadOnly)
                ChangeValue?.Invoke(sender, e);
        }
        #endregion

        #region UI Management
        /// <summary>
        /// isEnabled only affects the background; Gauge must not be null here.
        /// </summary>
        public void Refresh(bool isEnabled)
        {
            double maximum = Math.Abs(this.Gauge.Maximum);

            // The background is white only when editable and enabled, otherwise transparent.
            if (!this.IsReadOnly & isEnabled)
            {
                this.BackgroundColor = Color.White;
            }
            else
            {
                this.BackgroundColor = Color.Transparent;
            }

            this.gaugeHeaderLabel.TextColor = App.CompanyColour.DriveMonitorAndControlColours.GaugeHeaders;

            // Read-only views show the peak from txtA's text, and editable views show G1's value
            // as the target.
            if (this.IsReadOnly)
            {
                this.targetOrPeakLabel.Text = "Peak: " + this.Gauge.txtA.Text + " " + this.Gauge.labelA.Text;
            }
            else
            {
                this.targetOrPeakLabel.Text = "Target: " + this.Gauge.G1.Value.ToString() + " " + this.Gauge.labelA.Text;
            }

            this.targetOrPeakLabel.TextColor = App.CompanyColour.DriveMonitorAndControlColours.PeakProgressAndHeader;

            this.startScaleLabel.Text = this.Gauge.Minimum.ToString() + " " + this.Gauge.labelA.Text;
            this.endScaleLabel.Text = this.Gauge.txtC.Text + " " + this.Gauge.labelA.Text;
            this.midScaleLabel.Text = this.Gauge.txtB.Text + " " + this.Gauge.labelA.Text;

            this.Peak.ProgressColor = App.CompanyColour.DriveMonitorAndControlColours.PeakProgressAndHeader;
            // Fill is abs(value) / abs(Maximum), so negative readings fill like positive ones,
            // e.g. Maximum -200 and value 50 give a Progress of 0.25.
            double peakWidth = Math.Abs(this.Gauge.G1.Value);

            this.Peak.Progress = peakWidth / maximum;

            this.Actual.ProgressColor = App.CompanyColour.DriveMonitorAndControlColours.ActualProgressAndHeader;
            double actualWidth = Math.Abs(this.Gauge.G2.Value);
            this.Actual.Progress = actualWidth / maximum;

            this.startScaleLabel.TextColor = App.CompanyColour.DriveMonitorAndControlColours.GaugeHeaders;
            this.midScaleLabel.TextColor = App.CompanyColour.DriveMonitorAndControlColours.ActualProgressAndHeader;
            this.endScaleLabel.TextColor = App.CompanyColour.DriveMonitorAndControlColours.GaugeHeaders;
        }
        #endregion
    }
}
