/*
 * Plain data types for trace plotting: sample times with one value array per trace, a float range,
 * the display's time window with two cursor positions, and per-trace settings. Only
 * TraceProperties notifies listeners: setting Scale, Offset, Visible or Value raises the matching
 * event, while Color, Channel and IsAutoScaled change silently. No type checks lengths or ranges
 * against the others.
 */
using OpenTK.Graphics;

namespace WelriVik.Scope
{
    public class TraceData
    {
        private float[] _times;
        /// <summary>
        /// One array per trace; nothing here requires each to be as long as Times.
        /// </summary>
        private float[][] _traceValues;

        public TraceData()
        {
            Init(null, null);
        }

        public TraceData(float[] times, float[][] traceValues)
        {
            Init(times, traceValues);
        }

        private void Init(float[] times, float[][] traceValues)
        {
            Times = times;
            TraceValues = traceValues;
        }

        public float[] Times
        {
            get { return _times; }
            set { _times = value; }
        }

        public float[][] TraceValues
        {
            get { return _traceValues; }
            set {
                _traceValues = value; }
        }
    }

    public class Range
    {
        private float _start;
        private float _end;

        public Range()
        {
            Init(0.0f, 0.0f);
        }

        public Range(float start, float end)
        {
            Init(start, end);
        }

        private void Init(float start, float end)
        {
            Start = start;
            End = end;
        }
        
        public float Start
        {
            get { return _start; }
            set { _start = value; }
        }
        
        public float End
        {
            get { return _end; }
            set { _end = value; }
        }

        /// <summary>
        /// Signed: a range from 2.0 to 0.5 gives -1.5, and the default range gives 0.
        /// </summary>
        public float Length
        {
            get { return _end - _start; }
        }
    }

    public class DisplayProperties
    {
        private TraceProperties[] _traceProperties;
        private Range _timeWindow;
        private float _cursor1Pos;
        private float _cursor2Pos;

        public DisplayProperties()
        {
            // Defaults: no traces, an empty 0-to-0 time window, the first cursor at 0 and the
            // second at 1.
            Init(null, new Range(), 0.0f, 1.0f);
        }

        public DisplayProperties(TraceProperties[] traceProperties,
            Range timeWindow, float cursor1Pos, float cursor2Pos)
        {
            Init(traceProperties, timeWindow, cursor1Pos, cursor2Pos);
        }

        private void Init(TraceProperties[] traceProperties,
            Range timeWindow, float cursor1Pos, float cursor2Pos)
        {
            TraceProperties = traceProperties;
            TimeWindow = timeWindow;
            Cursor1Pos = cursor1Pos;
            Cursor2Pos = cursor2Pos;
        }

        public TraceProperties[] TraceProperties
        {
            get { return _traceProperties; }
            set { _traceProperties = value; }
        }

        public Range TimeWindow
        {
            get { return _timeWindow; }
            set { _timeWindow = value; }
        }

        public float Cursor1Pos
        {
            get { return _cursor1Pos; }
            set { _cursor1Pos = value; }
        }
        
        public float Cursor2Pos
        {
            get { return _cursor2Pos; }
            set { _cursor2Pos = value; }
        }
    }

    public class TraceProperties
    {
        /// <summary>
        /// Handlers receive the TraceProperties that changed, except ValueChanged, which receives
        /// only the new value.
        /// </summary>
        public delegate void Delegate(TraceProperties traceProperties);
        public delegate void FloatDelegate(float value);

        public event Delegate OffsetChanged;
        public event Delegate ScaleChanged;
        public event Delegate VisibilityChanged;
        public event FloatDelegate ValueChanged;

        private float _scale;
        private float _offset;
        private Color4 _color;
        private float _parameterValue;
        private bool _visible;
        private int _channel;

        public TraceProperties()
        {
            // Defaults: scale 1, offset 0, white, hidden, channel 0.
            Init(1.0f, 0.0f, Color4.White, false, 0);
        }

        public TraceProperties(float scale, float offset, Color4 color,
            bool visible, int channel)
        {
            Init (scale, offset, color, visible, channel);
        }

        /// <summary>
        /// Sets through the properties, so the raisers run, but a new instance has no subscribers
        /// yet and nothing is notified.
        /// </summary>
        private void Init (float scale, float offset, Color4 color,
            bool visible, int channel)
        {
            Scale = scale;
            Offset = offset;
            Color = color;
            Visible = visible;
            Channel = channel;
        }

        public int Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        public float Scale
        {
            get { return _scale; }
            set { 
                // The event fires on every set, even when the new value equals the old one.
                _scale = value;
                RaiseScaleChanged();
            }
        }

        private void RaiseScaleChanged()
        {
            // Without subscribers the event is null, so the check skips the call.
            if (ScaleChanged != null)
            {
                ScaleChanged(this);
            }
        }

        public float Offset
        {
            get { return _offset; }
            set { 
                _offset = value;
                RaiseOffsetChanged();
            }
        }

        private void RaiseOffsetChanged()
        {
            if (OffsetChanged != null)
            {
                OffsetChanged(this);
            }
        }

        /// <summary>
        /// Plain flag with no event; nothing in this class reads it.
        /// </summary>
        public bool IsAutoScaled { get; set; }

        public Color4 Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public float Value
        {
            get { return _parameterValue; }
            // Each set raises ValueChanged with the new float.
            set { 
                _parameterValue = value;
                RaiseValueChanged();
            }
        }

        private void RaiseValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(_parameterValue);
            }
        }

        public bool Visible
        {
            get { return _visible; }
            // Like Scale and Offset, each set raises VisibilityChanged with this instance.
            set { 
                _visible = value;
                RaiseVisibilityChanged();
            }
        }

        private void RaiseVisibilityChanged()
        {
            if (VisibilityChanged != null)
            {
                VisibilityChanged(this);
            }
        }
    }
}
