/*
 * Holds a numeric drive parameter with one or more 16-bit sub-values, each with current, minimum,
 * maximum, user default, DDF default, boundary and symbol slots, and converts between the stored
 * integers and display text. Either constructor copies display settings from the definition,
 * parses the valid-range string (or, if that fails, evaluates it as an expression and parses the
 * result) into min, max and special values, then fills the DDF defaults. Setters skip unchanged
 * values, and only SetInternalCurrent raises change notifications and runs the propagation
 * expression. Display text scales each integer by multiplier, internal resolution and display
 * divisor, and SetDisplayCurrent reverses that scaling and checks the result against the parsed
 * ranges before storing it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using WelriVik.Globalisation;

namespace WelriVik.Parameter
{
    /// <summary>
    /// Besides holding values, the class evaluates its own DDF expressions with itself as context,
    /// so getters such as IsLocked, IsHiddenByDdf and the display strings can change whenever
    /// values they refer to change.
    /// </summary>
    public class RangeParameter : Parameter, IParamFormatEvaluator, INotifyPropertyChanged
    {
        /// <summary>
        /// Selects how GetDisplayString scales a value: PLCValue takes its decimal places from the
        /// internal resolution, DefaultValue also applies unit conversion, and Other takes decimals
        /// from the display-resolution table.
        /// </summary>
        protected enum AccessType
        {
            Other,
            DefaultValue,
            PLCValue,
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given property name; nothing happens when no handler is
        /// attached.
        /// </summary>
        private void OnPropertyChanged(String nameOfProperty)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameOfProperty));
        }


        #region Member variable

        /// <summary>
        /// Definition read from the DDF; the display, range, lock, visibility and default rules
        /// below are all taken from it.
        /// </summary>
        private readonly rangeType _definition = null;
        /// <summary>
        /// Separates the parts of a range string, while RangeIntSeperator splits a part into lower
        /// and upper bound, so "0 .. 100,255" yields min 0, max 100 and special value 255.
        /// </summary>
        private const string RangeExtSeperator = ",";
        private const string RangeIntSeperator = " .. ";
        /// <summary>
        /// Single integers from the range string that are accepted in addition to the min..max
        /// span.
        /// </summary>
        private readonly List<int> specialValues = new List<int>();
        /// <summary>
        /// The range string that was actually parsed, either the literal definition or its
        /// evaluated form, kept so IsValidValue can re-read its special values; empty when nothing
        /// could be parsed.
        /// </summary>
        private readonly string rangeInUse;

        /// <summary>
        /// Per-sub-parameter slots, indexed by sub-parameter; each constructor sets their length
        /// and it never changes afterwards.
        /// </summary>
        private readonly int[] _internalBoundary = null;
        private readonly int[] _internalSymbol = null;
        private readonly int[] _internalCurrent = null;
        private readonly int[] _internalDefault = null;
        private readonly int[] _internalMax = null;
        private readonly int[] _internalMin = null;
        private readonly int[] _internalDefaultFromDdf = null;
        /// <summary>
        /// Power of ten the stored integer is divided by for display, e.g. with value 2 the stored
        /// 1234 shows as 12.34 when multiplier and divisor are 1.
        /// </summary>
        private int _internalResolution = 0;
        /// <summary>
        /// Units in effect at the last stored current value; when Units differs from it,
        /// SetInternalCurrent stores and notifies even for an equal value, so displays refresh
        /// after a unit switch.
        /// </summary>
        private string _units = null;

        //List of possible resolutions
        private readonly List<resolutionDefinition> _internalResolutionDefinitions = new List<resolutionDefinition>();
     
        //Object for handling DDF functions
        private readonly DDF_functions _ddfFunc = new DDF_functions();
        #endregion

        public override Boolean IsLocked
        {
            // An empty lock expression or the literal "false" means unlocked without evaluating
            // anything; any other text is evaluated as a condition against this parameter.
            get => !String.IsNullOrEmpty(_definition.locked) && _definition.locked != "false" && _ddfFunc.ProcessConditionAntlr(_definition.locked, this);
        }

        public override string LockedMessage
        {
            get => _definition.lockmessage;
        }

        /// <summary>
        /// Constructor for a sub-parameter of a composite: every slot array holds exactly one
        /// element, and the owning group is taken from the parent composite.
        /// </summary>
        public RangeParameter(rangeType definition, int driveCode, CompositeParameter Parent, string driveDescription) :
            base(definition, driveCode, Parent.OwningGroup, driveDescription)
        {
            _definition = definition;
            //Initialise these increment array sizes as we don't have the definition file available for range parameters
            _internalCurrent = new int[1];
            _internalDefault = new int[1];
            _internalMax = new int[1];
            _internalMin = new int[1];
            _internalDefaultFromDdf = new int[1];
            _internalBoundary = new int[1];
            _internalSymbol = new int[1];
            CompositeParam = Parent;

            //Get display conversion resolution alogithm
            Multiplier = _definition.multiplier;
            // The display divisor is an expression evaluated against this parameter, so it is
            // computed once here and may differ from a later evaluation.
            DisplayDivisor = _ddfFunc.ProcessParamAntlr(_definition.displayDivisor, this);
            Units = _definition.units;
            DisplayFormat = _definition.displayFormat;
            _internalResolutionDefinitions.AddRange(definition.displayResolution);
            IsSigned = definition.signed;

            //Process the internal resolution definition
            if (!String.IsNullOrEmpty(_definition.internalResolution))
            {
                // Only evaluated when text is present; otherwise the resolution stays 0 and values
                // display unscaled by powers of ten.
                _internalResolution = _ddfFunc.ProcessParamAntlr(_definition.internalResolution, this);
            }

            //Search upper limit for minimum, lower limit for maximum, use current value for lower maximum
            try
            {
                //Generate result
                if (!String.IsNullOrEmpty(_definition.validRanges))
                {
                    // ProcessRange throws on any part that is neither an integer nor an "a .. b"
                    // pair, which sends control to the catch where the text is treated as an
                    // expression instead.
                    ProcessRange(_definition.validRanges);
                    rangeInUse = _definition.validRanges;
                }
                else
                {
                    // With no range text, min and max stay 0, so IsValidValue accepts only 0.
                    rangeInUse = "";
                }
            }
            catch
            {
                try
                {
                    // The definition is evaluated as a range-selection expression, and the text it
                    // returns is parsed with the same rules as a literal list.
                    string rangeDefinition = _ddfFunc.ProcessRangeSelectionAntlr(_definition.validRanges, this);
                    ProcessRange(rangeDefinition);
                    rangeInUse = rangeDefinition;
                }
                catch
                {
                    // Both attempts failed, so IsValidValue has no special values to match and
                    // compares only against whatever min and max hold.
                    rangeInUse = "";
                }
            }
            // Called after display settings and ranges are set, since the default expression is
            // evaluated with this parameter as context.
            InitialiseValuesFromDdf();

        }

        /// <summary>
        /// Constructor for a parameter owned directly by a group: slot arrays are sized by the
        /// definition's sub-parameter count and the parameter starts visible.
        /// </summary>
        public RangeParameter(rangeType Definition, int driveCode, ParameterGroup owningGroup, string driveDescription) :
            base(Definition, driveCode, owningGroup, driveDescription)
        {
            _definition = Definition;
            //Get display conversion resolution alogithm
            Multiplier = _definition.multiplier;
            DisplayDivisor = _ddfFunc.ProcessParamAntlr(_definition.displayDivisor, this);
            Units = _definition.units;
            DisplayFormat = _definition.displayFormat;
            _internalResolutionDefinitions.AddRange(Definition.displayResolution);
            IsSigned = Definition.signed;
            IsVisible = true; //receive buildup by default

            _internalCurrent = new int[Definition.numberOfSubParams];
            _internalDefault = new int[Definition.numberOfSubParams];
            _internalMax = new int[Definition.numberOfSubParams];
            _internalMin = new int[Definition.numberOfSubParams];
            _internalDefaultFromDdf = new int[Definition.numberOfSubParams];
            _internalBoundary = new int[Definition.numberOfSubParams];
            _internalSymbol = new int[Definition.numberOfSubParams];

            //Process the internal resolution definition
            if (_definition.internalResolution != "")
            {
                // Only the empty string skips evaluation here, so a null expression is still
                // passed to the evaluator.
                _internalResolution = _ddfFunc.ProcessParamAntlr(_definition.internalResolution, this);
            }
            //Search upper limit for minimum, lower limit for maximum, use current value for lower maximum
            try
            {
                //Generate result
                if (!String.IsNullOrEmpty(Definition.validRanges))
                {
                    // Same two-stage range parsing as the composite constructor: the literal list
                    // first, the evaluated expression when that throws.
                    ProcessRange(Definition.validRanges);
                    rangeInUse = Definition.validRanges;
                }
                else
                {
                    rangeInUse = "";
                }
            }
            catch
            {
                try
                {
                    string rangeDefinition = _ddfFunc.ProcessRangeSelectionAntlr(_definition.validRanges, this);
                    ProcessRange(rangeDefinition);
                    rangeInUse = rangeDefinition;
                }
                catch
                {
                    rangeInUse = "";
                }
            }
            InitialiseValuesFromDdf();
        }

        /// <summary>
        /// Evaluates the DDF default expression once per sub-parameter and stores it in the
        /// DDF-default slot; a sub-parameter count of 0 is treated as one slot so a plain parameter
        /// still gets its default.
        /// </summary>
        private void InitialiseValuesFromDdf()
        {
            int paramCount = SubParametersCount;
            if (SubParametersCount == 0)
            {
                paramCount = 1;
            }
            for (int i = 0; i < paramCount; i++)
            {
                SetInternalDefaultDDF(i, _ddfFunc.ProcessParamAntlr(_definition.defaultValue, this));
            }
        }

        /// <summary>
        /// This property is needed for varaible that reflect the state of the parameter,
        /// that are always named Current, Min, Max and Default and can only be read.
        /// </summary>
        public plcParamUnitList plcUnits => _definition.plcUnits;

        public string ValidRanges { get; set; }
        public int DecimalPlaces { get => _internalResolution; set => _internalResolution = value; }
        public int DisplayResolution { get; set; }
        public bool IsSigned { get; set; }
        public displayFormatSpecification DisplayFormat { get; set; }
        public displayFormatLookupEntry DisplayFormatLookup { get; set; }


        /// <summary>
        /// Stores a minimum without raising any notification; an equal value is skipped before the
        /// index check.
        /// </summary>
        public override void SetInternalMin(int index, int value)
        {
            if (_internalMin[index] != value)
            {
                if (CheckIndexIsInLimits(index, _internalMin))
                {
                    _internalMin[index] = value;
                }
            }
        }


        /// <summary>
        /// Stores a maximum without notification, like SetInternalMin.
        /// </summary>
        public override void SetInternalMax(int index, int value)
        {
            if (_internalMax[index] != value)
            {
                if (CheckIndexIsInLimits(index, _internalMax))
                {
                    _internalMax[index] = value;
                }
            }
        }

        /// <summary>
        /// Stores when the value differs, when the definition forces propagation while the drive is
        /// offline, or when Units changed since the last store; otherwise nothing is written and
        /// nothing is raised.
        /// </summary>
        public override void SetInternalCurrent(int index, int value)
        {
            if (CheckIndexIsInLimits(index, _internalCurrent))
            {
                if ((_internalCurrent[index] != value) || (_definition.forcePropagation && !OwningGroup.OwningDrive.IsOnline) || (_units != Units))
                {
                    _units = Units;
                    // The value is written before the propagation expression runs, so that
                    // expression, evaluated against this parameter, sees the new value; list-view
                    // text, font colour and the base change notification follow.
                    _internalCurrent[index] = value;
                    if (PropagationDefinition != null)
                    {
                        _ddfFunc.ProcessParamAntlr(PropagationDefinition, this);
                    }
                    OnPropertyChanged(nameof(DisplayValue_Current_listView));
                    OnPropertyChanged(nameof(FontColour));
                    NotifyChanged();
                }
            }
        }

        /// <summary>
        /// Stores the user default silently; only SetToUserDefault copies it into the current
        /// value.
        /// </summary>
        public override void SetInternalDefault(int index, int value)
        {
            if (_internalDefault[index] != value)
            {
                if (CheckIndexIsInLimits(index, _internalDefault))
                {
                    _internalDefault[index] = value;
                }
            }
        }

        /// <summary>
        /// Stores the default computed from the DDF; written by InitialiseValuesFromDdf and read by
        /// SetToDefault and the DDF default display.
        /// </summary>
        public void SetInternalDefaultDDF(int index, int value)
        {
            if (_internalDefaultFromDdf[index] != value)
            {
                if (CheckIndexIsInLimits(index, _internalDefaultFromDdf))
                {
                    _internalDefaultFromDdf[index] = value;
                }
            }
        }


        /// <summary>
        /// Boundary and symbol are stored silently and returned raw by their getters.
        /// </summary>
        public override void SetInternalBoundary(int index, int value)
        {
            if (_internalBoundary[index] != value)
            {
                if (CheckIndexIsInLimits(index, _internalBoundary))
                {
                    _internalBoundary[index] = value;
                }
            }
        }

        public override void SetInternalSymbol(int index, int value)
        {
            if (_internalSymbol[index] != value)
            {
                if (CheckIndexIsInLimits(index, _internalSymbol))
                {
                    _internalSymbol[index] = value;
                }
            }
        }

        /// <summary>
        /// Reinterprets the stored int as 16 bits: signed gives a short, so 0xFFFF reads as -1,
        /// unsigned gives 0..65535, so a stored -1 reads as 65535; an index failing the limit check
        /// throws IndexOutOfRangeException.
        /// </summary>
        public override int GetInternalCurrent(int index)
        {
            if (!CheckIndexIsInLimits(index, _internalCurrent))
            {
                throw new IndexOutOfRangeException("Index out of range");
            }
            if ((index >= 0) && (index < _internalCurrent.Count()))
            {
                return IsSigned ? (short)_internalCurrent[index] : (int)(ushort)_internalCurrent[index];
            }
            return 0;
        }

        /// <summary>
        /// Minimum uses the same 16-bit reinterpretation as the current value.
        /// </summary>
        public override int GetInternalMin(int index)
        {
            if (!CheckIndexIsInLimits(index, _internalMin))
            {
                throw new IndexOutOfRangeException("Index out of range");
            }
            if ((index >= 0) && (index < _internalMin.Count()))
            {
                return IsSigned ? (short)_internalMin[index] : (int)(ushort)_internalMin[index];
            }
            return 0;
        }

        /// <summary>
        /// Maximum uses the same 16-bit reinterpretation as the current value.
        /// </summary>
        public override int GetInternalMax(int index)
        {
            if (!CheckIndexIsInLimits(index, _internalMax))
            {
                throw new IndexOutOfRangeException("Index out of range");
            }
            if ((index >= 0) && (index < _internalMax.Count()))
            {
                return IsSigned ? (short)_internalMax[index] : (int)(ushort)_internalMax[index];
            }
            return 0;
        }

        /// <summary>
        /// Defaults are returned exactly as stored, without the 16-bit reinterpretation applied to
        /// current, min and max.
        /// </summary>
        public override int GetInternalDefault(int index)
        {
            if (CheckIndexIsInLimits(index, _internalDefault))
            {
                return _internalDefault[index];
            }
            throw new IndexOutOfRangeException("Index out of range");
        }

        public override int GetInternalDefault_DDF(int index)
        {
            if (CheckIndexIsInLimits(index, _internalDefaultFromDdf))
            {
                return _internalDefaultFromDdf[index];
            }
            throw new IndexOutOfRangeException("Index out of range");
        }

        /// <summary>
        /// Boundary is returned raw after the index check.
        /// </summary>
        public override int GetInternalBoundary(int index)
        {
            if (!CheckIndexIsInLimits(index, _internalBoundary))
            {
                throw new IndexOutOfRangeException("Index out of range");
            }
            if ((index >= 0) && (index < _internalBoundary.Count()))
            {
                return _internalBoundary[index];
            }
            return 0;
        }

        /// <summary>
        /// Symbol is returned raw after the index check.
        /// </summary>
        public override int GetInternalSymbol(int index)
        {
            if (!CheckIndexIsInLimits(index, _internalSymbol))
            {
                throw new IndexOutOfRangeException("Index out of range");
            }

            if ((index >= 0) && (index < _internalSymbol.Count()))
            {
                return _internalSymbol[index];
            }
            return 0;
        }

        /// <summary>
        /// These public accessors delegate to the internal getters, so they share the 16-bit
        /// conversion and the out-of-range exception.
        /// </summary>
        public int GetCurrentValue(int subIndex)
        {
            return GetInternalCurrent(subIndex);
        }

        public int GetMax(int subIndex)
        {
            return GetInternalMax(subIndex);
        }

        public int GetMin(int subIndex)
        {
            return GetInternalMin(subIndex);
        }

        public int GetBoundary(int subIndex)
        {
            return GetInternalBoundary(subIndex);
        }

        public int GetSymbol(int subIndex)
        {
            return GetInternalSymbol(subIndex);
        }

        /// <summary>
        /// Raw properties read and write sub-parameter 0 directly, bypassing the index check, the
        /// 16-bit conversion and all change notifications.
        /// </summary>
        public override int RawCurrentValue
        {
            get => _internalCurrent[0];
            set => _internalCurrent[0] = value;
        }
        public override int RawUserDefaultValue
        {
            get => _internalDefault[0];
            set => _internalDefault[0] = value;
        }
        public override int RawDDFDefaultValue
        {
            get => _internalDefaultFromDdf[0];
            set => _internalDefaultFromDdf[0] = value;
        }
        public override int RawMaxValue
        {
            get => _internalMax[0];
            set => _internalMax[0] = value;
        }
        public override int RawMinValue
        {
            get => _internalMin[0];
            set => _internalMin[0] = value;
        }
        public override string DisplayValue_current
        {
            get
            {
                return GetDisplayCurrent();
            }
        }

        /// <summary>
        /// Without a display format, each sub-value is rendered on its own line followed by the
        /// units; PLC parameters take decimals from the internal resolution, others from the
        /// display-resolution table.
        /// </summary>
        private string GetDisplayCurrent()
        {
            string returnValue;
            if (_definition.displayFormat == null)
            {
                returnValue = "";
                for (int i = 0; i < _internalCurrent.Length; ++i)
                {
                    if (i > 0)
                    {
                        returnValue += "\r\n";
                    }

                    if (IsPLC)
                    {
                        returnValue += GetDisplayString(GetInternalCurrent(i), AccessType.PLCValue) + " " + Units;
                    }
                    else
                    {

                        returnValue += GetDisplayString(GetInternalCurrent(i), AccessType.Other) + " " + Units;
                    }
                }

                return returnValue;
            }

            try
            {
                // With a format, each specifier is evaluated as an expression and the results
                // become the string.Format arguments in order, so specifier 0 fills {0}.
                object[] display = new object[_definition.displayFormat.specifier.Length];

                for (int i = 0; i < display.Length; ++i)
                {
                    display[i] = _ddfFunc.ProcessParamDisplayAntlr(_definition.displayFormat.specifier[i], this);
                }

                string tempFormatString = _definition.displayFormat.formatString;
                //Fix to turn string literal characters into correct characters. Strings were being read from DDF as \\r etc rather than \r
                tempFormatString = tempFormatString.Replace("\\r", "\r");
                tempFormatString = tempFormatString.Replace("\\n", "\n");
                tempFormatString = tempFormatString.Replace("\\t", "\t");
                //Protect against cases where the width size param data is longer than the format description.
                //Place the units in after a carriage return.
                if (tempFormatString.Contains("\r\n"))
                {
                    // E.g. "{0}\r\n{1}" with Units "V" becomes "{0} V\r\n{1}", and the last " V"
                    // is appended at the return below.
                    tempFormatString = tempFormatString.Replace("\r\n", " " + Units + "\r\n");
                }

                // This fixed layout has four blocks, each a text field followed by hours, minutes
                // and seconds, and reads arguments {0} to {15}; with fewer specifiers
                // string.Format throws and the catch returns "PARSE ERROR".
                if (SubParametersCount > 1)
                {
                    //Check for the StapCode display parameter and use wide format definition
                    tempFormatString = "#1: {1:D}h {2:D02}m {3:D02}s   \r\n{0,-20}\r\n\r\n#2: {5:D}h {6:D02}m {7:D02}s    \r\n{4,-20}\r\n\r\n#3: {9:D}h {10:D02}m {11:D02}s   \r\n{8,-20} \r\n\r\n#4: {13:D}h {14:D02}m {15:D02}s   \r\n{12,-20}";
                }
                //Adding a space between the value and Units in order to remove need for additional space in string.
                return string.Format(tempFormatString, display) + " " + Units;


            }
            catch (Exception)
            {
                // Any failure while evaluating specifiers or formatting yields this fixed text
                // instead of an exception reaching the caller.
                return "PARSE ERROR";
            }
        }

        public override string DisplayValue_Min
        {
            get
            {
                return GetDisplayMin();
            }
        }

        /// <summary>
        /// Minimum display works only without a display format; one entry per sub-value, counted by
        /// the current-value array, whose length matches the min array since both constructors size
        /// them together.
        /// </summary>
        private string GetDisplayMin()
        {
            if (_definition.displayFormat != null)
            {
                return "not supported";
            }

            string tempdisplaystring = "";


            for (int i = 0; i < _internalCurrent.Length; ++i)
            {
                if (i > 0)
                {
                    tempdisplaystring = tempdisplaystring + " " + Units + "\r\n";
                }

                if (IsPLC)
                {
                    tempdisplaystring += GetDisplayString(_internalMin[i], AccessType.PLCValue) + " " + Units;
                }
                else
                {
                    tempdisplaystring += GetDisplayString(_internalMin[i], AccessType.Other) + " " + Units;
                }
            }

            return tempdisplaystring;


        }

        public override string DisplayValue_Max
        {
            get
            {
                return GetDisplayMax();
            }
        }

        /// <summary>
        /// Same layout and restriction as GetDisplayMin, applied to the maximum slots.
        /// </summary>
        private string GetDisplayMax()
        {
            if (_definition.displayFormat != null)
            {
                return "not supported";
            }

            string tempdisplaystring = "";

            for (int i = 0; i < _internalCurrent.Length; ++i)
            {
                if (i > 0)
                {
                    tempdisplaystring = tempdisplaystring + " " + Units + "\r\n";
                }

                if (IsPLC)
                {
                    tempdisplaystring += GetDisplayString(_internalMax[i], AccessType.PLCValue) + " " + Units;
                }
                else
                {
                    tempdisplaystring += GetDisplayString(_internalMax[i], AccessType.Other) + " " + Units;
                }
            }

            return tempdisplaystring;
        }

        public override string DisplayValue_DDF_Default
        {
            get
            {
                return GetDisplayDefault();
            }
        }

        public override string DisplayValue_current_NoUnit
        {
            get
            {
                // Without a format, a single sub-value is shown with no units, while several are
                // joined by line breaks.
                if (_definition.displayFormat == null)
                {
                    string tempdisplaystring = "";
                    if (_internalCurrent.Length > 1)
                    {
                        for (int i = 0; i < _internalCurrent.Length; ++i)
                        {
                            if (i > 0)
                            {
                                tempdisplaystring += "\r\n";
                            }

                            if (IsPLC)
                            {
                                // PLC lines among several sub-values omit units, while the non-PLC
                                // branch below still appends them.
                                tempdisplaystring += GetDisplayString(GetInternalCurrent(i), AccessType.PLCValue);
                            }
                            else
                            {
                                tempdisplaystring += GetDisplayString(GetInternalCurrent(i), AccessType.Other) + " " + Units;
                            }
                        }
                    }
                    else
                    {
                        // A single sub-value always uses AccessType.Other, so decimals come from
                        // the display-resolution table even for PLC parameters.
                        tempdisplaystring = GetDisplayString(GetInternalCurrent(0), AccessType.Other);
                    }

                    return tempdisplaystring;
                }

                try
                {
                    object[] display = new object[_definition.displayFormat.specifier.Length];

                    for (int i = 0; i < display.Length; ++i)
                    {
                        display[i] = _ddfFunc.ProcessParamDisplayAntlr(_definition.displayFormat.specifier[i], this);
                    }
                    string tempFormatString = _definition.displayFormat.formatString;
                    //Fix to turn string literal characters into correct characters. Strings were being read from DDF as \\r etc rather than \r
                    tempFormatString = tempFormatString.Replace("\\r", "\r");
                    tempFormatString = tempFormatString.Replace("\\n", "\n");
                    tempFormatString = tempFormatString.Replace("\\t", "\t");
                    // The format path returns the formatted text without units and without the
                    // fixed layout used for several sub-parameters.
                    return string.Format(tempFormatString, display);
                }
                catch (Exception)
                {
                    return "PARSE ERROR";
                }

            }
        }

        public override string DisplayValue_User_Default
        {
            get
            {
                return GetDisplayDefault(true);
            }
        }


        /// <summary>
        /// getUserDefault selects the user-set default slot, otherwise the DDF default; non-PLC
        /// values use DefaultValue access so GetDisplayString also applies unit conversion.
        /// </summary>
        private string GetDisplayDefault(bool getUserDefault = false)
        {
            if (_definition.displayFormat != null)
            {
                return "not supported";
            }


            string returnVal = "";


            for (int i = 0; i < _internalCurrent.Length; ++i)
            {
                if (i > 0)
                {
                    returnVal = returnVal + " " + Units + "\r\n";
                }

                if (IsPLC)
                {
                    if (getUserDefault)
                    {
                        returnVal += GetDisplayString(_internalDefault[i], AccessType.PLCValue) + " " + Units;
                    }
                    else
                    {
                        returnVal += GetDisplayString(_internalDefaultFromDdf[i], AccessType.PLCValue) + " " + Units;
                    }
                }
                else
                {
                    if (getUserDefault)
                    {
                        returnVal += GetDisplayString(_internalDefault[i], AccessType.DefaultValue) + " " + Units;
                    }
                    else
                    {
                        returnVal += GetDisplayString(_internalDefaultFromDdf[i], AccessType.DefaultValue) + " " + Units;
                    }
                }
            }
            return returnVal;
        }

        public override bool BulkTransferPriority => _definition.bulkTransferPriorityValue;

        /// <summary>
        /// Visibility property
        /// </summary>
        public sealed override bool IsVisible
        {
            // Visible when the definition doesn't enable visibility control, when the flag is set,
            // or when the owning drive has its visible set enabled and this is not a PLC
            // parameter.
            get => ((!_definition.isVisibleEnabled) || _isVisible || (OwningGroup.OwningDrive.VisibleSetEnabled && (!IsPLC)));
            set => _isVisible = value;
        }

        /// <summary>
        /// Re-evaluates the definition's hidden condition on every read.
        /// </summary>
        protected override bool IsHiddenByDdf => _ddfFunc.ProcessConditionAntlr(_definition.isHidden, this);

        public override string DisplayValue_Current_listView
        {
            get
            {
                // Several sub-values don't fit a list cell, so a resource prompt text is shown in
                // place of the values.
                if (SubParametersCount > 1)
                {
                    return Resource.Parameter_Log_CurrentValue_ClickHere;
                }
                return DisplayValue_current;
            }
        }
        /// <summary>
        /// Backing flag for IsVisible; starts true and is only consulted when the definition
        /// enables visibility control.
        /// </summary>
        private bool _isVisible = true;
        public override bool IsAddressParameter => _definition.isAddressParam;

        public override bool IsEditableInConnectMode => _definition.editableInConnectMode;
        public override bool IsReadOnly => _definition.@readonly;

        public override int SubParametersCount => _definition.numberOfSubParams;

        public override int BulkScaling => _definition.bulkScaling;
        public override bool ParamValueVisable => true;

        public override bool AffectsGroupVisability => _definition.affectsGroupVisibility;

        /// <summary>
        /// Goes through SetInternalCurrent so each sub-value that changes raises notifications and
        /// runs propagation; a sub-parameter count of 0 changes nothing.
        /// </summary>
        public override void SetToDefault()
        {
            for (int i = 0; i < SubParametersCount; ++i)
            {
                SetInternalCurrent(i, GetInternalDefault_DDF(i));
            }
        }

        /// <summary>
        /// Copies the user-set defaults into the current values the same way, with the same
        /// notifications.
        /// </summary>
        public override void SetToUserDefault()
        {
            for (int i = 0; i < SubParametersCount; ++i)
            {
                SetInternalCurrent(i, GetInternalDefault(i));
            }
        }

        /// <summary>
        /// The first entry whose key matches wins; "ERROR" means the format has no lookup table,
        /// "INDEX NOT FOUND" means the key is absent.
        /// </summary>
        public string Lookup(int lookupIndex)
        {
            if (_definition.displayFormat?.lookup != null)
            {
                foreach (var entry in _definition.displayFormat.lookup.lookupEntry)
                {
                    if (entry.key == lookupIndex)
                    {
                        return entry.text;
                    }
                }

                return "INDEX NOT FOUND";
            }
            return "ERROR";
        }

        public int GetAbsResult(int val)
        {
            // Math.Abs throws OverflowException for int.MinValue.
            return Math.Abs(val);
        }

        protected string GetDisplayString(int internalValue, AccessType type)
        {
            // Same 16-bit reinterpretation as the getters, so raw slots passed in by the display
            // methods are shown the same way as values read through GetInternalCurrent.
            internalValue = IsSigned ? (short)internalValue : (int)(ushort)internalValue;

            int resolution = 0;


            if (type == AccessType.PLCValue)
            {
                resolution = _internalResolution;
            }
            else
            {
                // The first resolution entry whose condition is empty or true and whose internal
                // range contains the value decides the decimals; with no match the value shows
                // with none.
                foreach (var item in _internalResolutionDefinitions)
                {
                    if ((item.condition == null) || (item.condition == "") || _ddfFunc.ProcessConditionAntlr(item.condition, this))
                    {
                        if ((internalValue >= item.internalValueMin) && (internalValue <= item.internalValueMax))
                        {
                            resolution = item.displayResolution;
                            break;
                        }
                    }
                }
            }

            double displayCurrentValue;
            if (type == AccessType.DefaultValue)
            {
                //Get value in base units for conversion to alternative units 
                double displayValue = internalValue * _definition.multiplier / Math.Pow(10, _internalResolution) / _ddfFunc.ProcessParamAntlr(_definition.displayDivisor, this);

                // Units equal to the definition's units need no conversion.
                if (Units == _definition.units)
                {
                    displayCurrentValue = displayValue;
                }
                else if (Units == Resource.Generic_Hz)
                {
                    // E.g. with divisor 1, the 1500 above becomes 1500 × 1 / 60 = 25 when Hz is
                    // selected.
                    displayCurrentValue = (displayValue * (_ddfFunc.ProcessParamAntlr(_definition.displayDivisor, this) / 60.0));
                }
                else if (Units == Resource.Generic_RPM)
                {//from Hz to RPM
                    // E.g. with DisplayDivisor 1, a value of 25 becomes 25 × 60 / 1 = 1500 when
                    // RPM is selected.
                    displayCurrentValue = displayValue * 60.0 / DisplayDivisor;
                }
                else
                {
                    // Any other units fall back to the plain scaling used for current, min and max
                    // values.
                    displayCurrentValue = internalValue * Multiplier / Math.Pow(10, _internalResolution) / DisplayDivisor;
                }
            }
            else
            {
                displayCurrentValue = internalValue * Multiplier / Math.Pow(10, _internalResolution) / DisplayDivisor;
            }

            //Auto state
            if (ShowAuto && displayCurrentValue < 0)
            {
                // With ShowAuto set, a negative scaled value is shown as "Auto" rather than a
                // number.
                return "Auto";
            }

            //display value with 'resolution' decimal places  
            if (0 < resolution)
            {
                // E.g. resolution 2 builds "{0:F2}", so 12.5 shows as "12.50".
                string displayFormatStr = "{0:F" + resolution + "}";
                return string.Format(displayFormatStr, displayCurrentValue);
            }

            // Zero or negative resolution shows the value rounded to a whole number.
            return string.Format("{0:F0}", displayCurrentValue);
        }

        private void ProcessRange(string selectedRangeDefinition)
        {
            string[] RangeExtSeperatorArray = new string[] { RangeExtSeperator };

            // A null range resets min and max of every sub-parameter to 0.
            if (selectedRangeDefinition == null)
            {
                for (int i = 0; i < SubParametersCount; ++i)
                {
                    SetInternalMin(i, 0);
                    SetInternalMax(i, 0);
                }

                return;
            }

            // Empty parts, such as after a trailing comma, are dropped before parsing.
            string[] rangeParts = selectedRangeDefinition.Split(RangeExtSeperatorArray, StringSplitOptions.RemoveEmptyEntries);

            foreach (var rangePart in rangeParts)
            {

                string internalRangePart = rangePart.Trim();
                // Bounds are always written to sub-parameter 0, and with several "a .. b" parts
                // each overwrites the previous, so the last one wins.
                if (internalRangePart.Contains(RangeIntSeperator))
                {
                    string[] RangeIntSeperatorArray = new string[] { RangeIntSeperator };
                    string[] internalRangeParts = internalRangePart.Split(RangeIntSeperatorArray, StringSplitOptions.RemoveEmptyEntries);
                    if (internalRangeParts.Length != 2)
                    {
                        // E.g. "1 .. 2 .. 3" splits into three parts and throws.
                        throw new Exception("Invalid number of parameters in sub range " + internalRangePart);
                    }

                    if (!int.TryParse(internalRangeParts[0], out _internalMin[0]))
                    {
                        throw new Exception("Invalid Range value" + internalRangePart);
                    }
                    if (!int.TryParse(internalRangeParts[1], out _internalMax[0]))
                    {
                        throw new Exception("Invalid Range value" + internalRangePart);
                    }
                }
                else
                {
                    // A part without " .. " must be one integer and is collected as a special
                    // value; anything else throws, which sends the constructor to its expression
                    // fallback.
                    if (int.TryParse(internalRangePart, out int specialValue))
                    {
                        specialValues.Add(specialValue);
                    }
                    else
                    {
                        throw new Exception("Invalid Range value" + internalRangePart);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false and stores nothing when the parameter is read-only, the text isn't a
        /// number or the scaled value fails IsValidValue; returns true after storing.
        /// </summary>
        public bool SetDisplayCurrent(int subIndex, string val)
        {
            // If parameter is readonly, return control back to the user
            if (IsReadOnly)
            {
                return false;
            }

            //Correct for user entering , and device expecting/being compatible with .
            if (val.Contains(",") && (CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator != ","))
            {
                // InvariantCulture's decimal separator is ".", so every comma becomes a point and
                // "12,5" then parses as 12.5.
                val = val.Replace(',', '.');
            }

            //If value isn't valid floating point value then return out without storing (use known invariant culture for locale independence)
            if (!float.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out float displayValue))
            {
                return false;
            }

            // Reverses the display scaling: 12.5 with divisor 1, resolution 1 and multiplier 1
            // gives round(125.0) = 125; Math.Round sends exact midpoints to the even neighbour.
            int newInternalValue = (int)(Math.Round(displayValue * DisplayDivisor * Math.Pow(10, _internalResolution) / Multiplier));

            //If value new internal value is outside limits don't store.
            if (!IsValidValue(newInternalValue))
            {
                return false;
            }

            SetInternalCurrent(subIndex, newInternalValue);

            return true;
        }

        /// <summary>
        /// Accepts a value inside min..max of sub-parameter 0 or equal to a single integer listed
        /// in rangeInUse, e.g. with "0 .. 100,255" the values 50 and 255 pass and 101 fails; any
        /// malformed part throws inside the try and gives false.
        /// </summary>
        public bool IsValidValue(int testInternalVal)
        {
            try
            {
                string[] RangeExtSeperatorArray = new string[] { RangeExtSeperator };

                string[] rangeParts = rangeInUse.Split(RangeExtSeperatorArray, StringSplitOptions.RemoveEmptyEntries);
                if (testInternalVal >= GetInternalMin(0) && testInternalVal <= GetInternalMax(0))
                {
                    return true;
                }

                foreach (var rangePart in rangeParts)
                {
                    //Check for specific values that are in a range
                    if (!rangePart.Contains(RangeIntSeperator))
                    {
                        // int.TryParse allows surrounding spaces, so " 255" left by the split
                        // still matches.
                        if (int.TryParse(rangePart, out int intSpecialValue))
                        {
                            if (intSpecialValue == testInternalVal)
                            {
                                return true;
                            }
                            continue;
                        }

                        throw new Exception("Invalid Range value" + rangePart);

                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
