/*
 * Keeps display state for a speed gauge, a current gauge and a power gauge as plain data objects,
 * with each number paired to a ready-formatted string. driveControlMonitor builds each Gauge and
 * seeds it. After that, callers drive the gauges through write-only properties. Most of these
 * setters store a number on a bar or on Maximum and, in the same call, rewrite the matching
 * readout through that gauge's formatter. None of these classes raise change notifications, so a
 * new value is seen only by code that reads the fields again.
 */
using System;
using Xamarin.Forms;

namespace WelriVik
{
    /// <summary>
    /// One bar of a gauge: a value, a colour and a visibility flag. In driveControlMonitor, G1
    /// holds the speed target or the current or power peak, and G2 holds the actual reading.
    /// </summary>
    public class GaugeBar
    {
        public double Value { get; set; }
        public Color Color { get; set; }
        public bool isVisible { get; set; }
    }

    /// <summary>
    /// Text with colours. It is used both for fixed captions (labelA to labelC) and for formatted
    /// readouts (txtA to txtC).
    /// </summary>
    public class GaugeLabel
    {
        public string Text { get; set; }
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }   
    }

    public class GaugeRange
    {
        public double Start { get; set; }
        public double End { get; set; }
        public Color Color { get; set; }
    }

    public class Gauge
    {
        public GaugeBar G1;
        public GaugeBar G2;

        public GaugeLabel labelA;
        public GaugeLabel labelB;
        public GaugeLabel labelC;

        public double Maximum;
        public double Minimum;

        public GaugeLabel txtA;
        public GaugeLabel txtB;
        public GaugeLabel txtC;

        /// <summary>
        /// Allocates every bar and label up front, so the monitor's init methods and setters can
        /// write members without null checks. The range starts at 0 to 10 until a rated-value
        /// setter replaces Maximum; driveControlMonitor never writes Minimum.
        /// </summary>
        public Gauge()
        {
            G1 = new GaugeBar();
            G2 = new GaugeBar();
            labelA = new GaugeLabel();
            labelB = new GaugeLabel();
            labelC = new GaugeLabel();
            txtA = new GaugeLabel();
            txtB = new GaugeLabel();
            txtC = new GaugeLabel();
            Minimum = 0;
            Maximum = 10;
        }

    }

    public class driveControlMonitor
    {
        public Gauge CurrentGauge;
        public Gauge PowerGauge;
        public Gauge SpeedGauge;

        /// <summary>
        /// Each gauge must be created before its init method runs, because those methods write
        /// straight into its bars and labels. initCurrentGauge also calls the CurrentDriveRated
        /// setter, which writes CurrentGauge.Maximum and CurrentGauge.txtC.
        /// </summary>
        public driveControlMonitor()
        {
            SpeedGauge = new Gauge();
            initSpeedGauge();

            CurrentGauge = new Gauge();
            initCurrentGauge();

            PowerGauge = new Gauge();
            initPowerGauge();
        }


    #region properties of the drive control monitor
       
        /// <summary>
        /// The status, trip-code and temperature members are plain auto-properties; no gauge code
        /// reads or writes them.
        /// </summary>
        public string DriveStatus { get; set; }
        public Color DriveStatusColor { get; set; }
        public int DriveTripCode { get; set; }
        public string statusTripCodeText { get; set; }
        public double DriveTemperature { get; set; }

        #endregion


        #region Format Values

        /// <summary>
        /// Picks decimals by magnitude, so small readings keep more precision. For example, 3.14159
        /// gives "3.14" and 42.37 gives "42.4", while 250 uses the default double format and gives
        /// " 250". Padding sets a minimum width of four characters and never truncates longer text.
        /// </summary>
        private string formatPower(double value)
        {
            string leftside ="";

            // The bounds are exclusive. 10 itself takes N1 and gives "10.0", while 9.999 still
            // takes N2 and rounds to "10.00".
            if ((value < 10) && (value > -10))
                leftside = value.ToString("N2");
            else if ((value < 100) && (value > -100))
                leftside = value.ToString("N1");
            else
                leftside = string.Format("{0}",value);

            return leftside.PadLeft(4);
        }

        /// <summary>
        /// Uses one decimal below ±1000, so 150 becomes "150.0" and 5 becomes " 5.0" after padding
        /// to four characters. From ±1000 upward the default double format applies, so 1500 gives
        /// "1500".
        /// </summary>
        private string formatCurrent(double value)
        {
            string leftside = "";

            if ((value < 1000) && (value > -1000))
                leftside = value.ToString("N1");
            else
                leftside = string.Format("{0}", value);

            return leftside.PadLeft(4);
        }

        /// <summary>
        /// Adds one decimal only when the units text passed in equals the Generic_Hz resource
        /// string and the value is within ±1000. Any other units, or a larger value, use the
        /// default double format. Output is padded to five characters, so 50 in Hz gives " 50.0".
        /// </summary>
        private string formatSpeed(double value, string Format)
        {
            string leftside = "";

            if ((Format == Globalisation.Resource.Generic_Hz) && (value < 1000) && (value > -1000)) 
                leftside = value.ToString("N1");
            else
                leftside = string.Format("{0}", value);


            return leftside.PadLeft(5);
        }

        #endregion

        #region gauge inits


        /// <summary>
        /// Seeds both bars at zero; G1, the bar Powerpeak writes, starts hidden while G2 is shown.
        /// txtC shows "0.00" until PowerDriveRated is set, and Maximum keeps the Gauge default of
        /// 10.
        /// </summary>
        private void initPowerGauge()
        {
        //text Letters
            this.PowerGauge.G1.Value = 0;
            this.PowerGauge.G1.Color =  Color.FromHex("#FFff0000");
            this.PowerGauge.G1.isVisible = false;

            this.PowerGauge.G2.Value = 0;
            this.PowerGauge.G2.Color = Color.Purple;
            this.PowerGauge.G2.isVisible = true;

            this.PowerGauge.labelA.Text = "";
            this.PowerGauge.labelB.Text = "Peak";
            this.PowerGauge.labelC.Text = "Actual";

            this.PowerGauge.txtA.Text = formatPower(this.PowerGauge.G1.Value);
            this.PowerGauge.txtA.TextColor =  Color.FromHex("#FFff0000");
            this.PowerGauge.txtB.Text = formatPower(this.PowerGauge.G2.Value);
            this.PowerGauge.txtB.TextColor = this.PowerGauge.G2.Color;

            this.PowerGauge.txtC.Text = formatPower(0);
            this.PowerGauge.txtC.TextColor =  Color.FromHex("#FFff0000");
        }

        private void initCurrentGauge()
        {
        //currentGauge
            this.CurrentGauge.G1.Value = 0;
            this.CurrentGauge.G1.Color = Color.FromHex("#FFff0000");
            this.CurrentGauge.G1.isVisible = true;

            this.CurrentGauge.G2.Value = 0;
            this.CurrentGauge.G2.Color = Color.Purple;
            this.CurrentGauge.G2.isVisible = true;

            // The current gauge's labelA is fixed to "A" here. The speed and power gauges instead
            // take their labelA text from SpeedUnits and PowerUnits.
            this.CurrentGauge.labelA.Text = "A";
            this.CurrentGauge.labelB.Text = "Peak";
            this.CurrentGauge.labelC.Text = "Actual";

            this.CurrentGauge.txtA.Text = formatCurrent(this.CurrentGauge.G1.Value);
            this.CurrentGauge.txtA.TextColor = Color.FromHex("#FFff0000");
            this.CurrentGauge.txtB.Text = formatCurrent(this.CurrentGauge.G2.Value);
            this.CurrentGauge.txtB.TextColor = this.CurrentGauge.G2.Color;
            this.CurrentGauge.txtC.Text = formatCurrent(0);
            this.CurrentGauge.txtC.TextColor = Color.FromHex("#FFff0000");
            // This setter writes CurrentGauge.Maximum, so CurrentGauge must already exist.
            // CurrentMotorRated writes the same Maximum, so whichever setter runs last decides it.
            this.CurrentDriveRated=150;

        }

        private void initSpeedGauge() {

        //speed gauge
            this.SpeedGauge.G1.Value = 0;
            this.SpeedGauge.G1.Color = Color.FromHex("#FFff0000");
            this.SpeedGauge.G1.isVisible = true;

            this.SpeedGauge.G2.Value = 0;
            this.SpeedGauge.G2.Color = Color.Purple;
            this.SpeedGauge.G2.isVisible = true;

            this.SpeedGauge.labelA.Text = "";
            this.SpeedGauge.labelB.Text = "Target";
            this.SpeedGauge.labelC.Text = "Actual";

            // Readouts use labelA's text as the units, so SpeedUnits must be set before the values
            // for Hz formatting to apply. Changing SpeedUnits later does not reformat texts
            // already written.
            this.SpeedGauge.txtA.Text = formatSpeed(this.SpeedGauge.G1.Value, this.SpeedGauge.labelA.Text);
            this.SpeedGauge.txtA.TextColor = this.SpeedGauge.G1.Color;
            this.SpeedGauge.txtB.Text = formatSpeed(this.SpeedGauge.G2.Value, this.SpeedGauge.labelA.Text);
            this.SpeedGauge.txtB.TextColor = this.SpeedGauge.G2.Color;

            this.SpeedGauge.txtC.Text = formatSpeed(0, this.SpeedGauge.labelA.Text);
            this.SpeedGauge.txtC.TextColor = Color.FromHex("#FFff0000");
        }

        #endregion gauge inits

        #region drive control Monitor properties

        /// <summary>
        /// Stores the value on G1 and its text in txtA in the same call, with no clamp to Minimum
        /// or Maximum.
        /// </summary>
        public double SpeedTarget
        {
            set
            {
                this.SpeedGauge.G1.Value = value;
                this.SpeedGauge.txtA.Text = formatSpeed(value, this.SpeedGauge.labelA.Text);
            }
        }

        public double SpeedActual
        {
            set
            {
                this.SpeedGauge.G2.Value = value;
                this.SpeedGauge.txtB.Text = formatSpeed(value, this.SpeedGauge.labelA.Text);
            }
        }

        public double SpeedPeak
        {
            set
            {
                
            }
        }

        public string SpeedUnits
        {
            set
            {
                this.SpeedGauge.labelA.Text = value ;
            }
        }


        /// <summary>
        /// Maximum takes the absolute value while txtC shows the signed number. For example, -1500
        /// sets Maximum to 1500 and txtC to "-1500", using the default format because the value
        /// lies beyond ±1000.
        /// </summary>
        public double SpeedmotorRated
        {
            set
            {
                this.SpeedGauge.Maximum = Math.Abs(value);
                this.SpeedGauge.txtC.Text = formatSpeed(value, this.SpeedGauge.labelA.Text);
            }
        }

        /// <summary>
        /// Writes the same Maximum and txtC that CurrentMotorRated writes.
        /// </summary>
        public double CurrentDriveRated
        {
            set
            {
                this.CurrentGauge.Maximum = value;
                this.CurrentGauge.txtC.Text = formatCurrent(value);
            }
        }

        public double CurrentActual
        {
            set
            {
                this.CurrentGauge.G2.Value = value ;
                this.CurrentGauge.txtB.Text = formatCurrent(value);
            }
        }

        public double CurrentPeak
        {
            set
            {
                this.CurrentGauge.G1.Value = value;
                this.CurrentGauge.txtA.Text = formatCurrent(value);
            }
        }

        public double CurrentMotorRated
        {
            set
            {
                this.CurrentGauge.Maximum = value;
                this.CurrentGauge.txtC.Text = formatCurrent(value);
            }
        }

        /// <summary>
        /// G2 and txtB hold the actual power, and G1 and txtA hold the peak, matching the current
        /// gauge's layout.
        /// </summary>
        public double Poweractual
        {
            set
            {
                this.PowerGauge.G2.Value = value;
                this.PowerGauge.txtB.Text = formatPower(value);
            }
        }
        public double Powerpeak
        {
            set
            {
                this.PowerGauge.G1.Value = value;
                this.PowerGauge.txtA.Text = formatPower(value);
            }
        }
        public string PowerUnits
        {
            set
            {
                this.PowerGauge.labelA.Text = value;
            }
        }
        /// <summary>
        /// Unlike SpeedmotorRated, the value is stored as given, so a negative rating becomes a
        /// negative Maximum.
        /// </summary>
        public double PowerDriveRated
        {
            set
            {
                this.PowerGauge.Maximum =  value;
                this.PowerGauge.txtC.Text = formatPower(value);

            }
        }

        #endregion

    }

}
