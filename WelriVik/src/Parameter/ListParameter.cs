/*
 * Holds one integer value for a list-type drive setting, along with its minimum, maximum, user
 * default, DDF default, boundary and symbol, all addressed as sub-parameter index 0. The
 * constructor takes the range from the option values and evaluates the DDF default against this
 * parameter. The options on offer are filtered by their DDF conditions each time they are read, so
 * they follow the current values of other parameters. Every change to the current value goes
 * through SetInternalCurrent, which notifies listeners only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace WelriVik.Parameter
{
    /// <summary>
    /// A drive setting chosen from a list of options. It holds one value; the options whose DDF
    /// condition holds are the ones offered, and the current value shows as its option text.
    /// </summary>
    public class ListParameter : Parameter, INotifyPropertyChanged
    {
        private readonly listType _definition;
        private readonly DDF_functions _ddfFunc = new DDF_functions();
        private int _current;
        private int _userDefault;
        private int _ddfDefault;
        private int _min;
        private int _max;
        private int _boundary;
        private int _symbol;
        private bool _isVisible = true;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A list that is a part of a composite parameter; the owning group is the parent's.
        /// </summary>
        public ListParameter(listType definition, int driveCode, CompositeParameter parent, string driveDescription)
            : this(definition, driveCode, parent.OwningGroup, driveDescription)
        {
            // This runs after the chained constructor, so CompositeParam is still unset while that
            // constructor evaluates the default expression.
            CompositeParam = parent;
        }

        public ListParameter(listType definition, int driveCode, ParameterGroup owningGroup, string driveDescription)
            : base(definition, driveCode, owningGroup, driveDescription)
        {
            _definition = definition;
            // Min and max span every option value, whatever its condition; for options 2, 5 and 9
            // they are 2 and 9. With no options both stay 0.
            var values = (definition.option ?? new listOptionType[0]).Select(o => o.optionValue).ToList();
            if (values.Count > 0)
            {
                _min = values.Min();
                _max = values.Max();
            }
            // The expression is evaluated against this parameter while _current still holds 0.
            // With no expression, the lowest option value is used. Current and user default both
            // start from this value.
            _ddfDefault = string.IsNullOrEmpty(definition.defaultValue) ? _min : _ddfFunc.ProcessParamAntlr(definition.defaultValue, this);
            _current = _userDefault = _ddfDefault;
        }

        /// <summary>
        /// The options offered now: those without a condition or whose condition holds.
        /// </summary>
        private IEnumerable<listOptionType> Options =>
            (_definition.option ?? new listOptionType[0]).Where(o => string.IsNullOrEmpty(o.condition) || ConditionHolds(o.condition));

        /// <summary>
        /// A condition that throws counts as false, so its option is hidden instead of the whole
        /// list failing.
        /// </summary>
        private bool ConditionHolds(string condition)
        {
            try
            {
                return _ddfFunc.ProcessConditionAntlr(condition, this);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The list is built again on every call, so it can change when values it depends on
        /// change.
        /// </summary>
        public List<string> GetOptionList()
        {
            return Options.Select(o => o.optionText).ToList();
        }

        /// <summary>
        /// Selects the option with the given text. Returns false, changing nothing, for a text
        /// that is not on offer or on a read-only parameter.
        /// </summary>
        public bool SetDisplayCurrent(string optionText)
        {
            if (IsReadOnly)
            {
                return false;
            }
            // Only options on offer can be matched, so text belonging to an option whose condition
            // fails is rejected.
            var option = Options.FirstOrDefault(o => o.optionText == optionText);
            if (option == null)
            {
                return false;
            }
            // Going through SetInternalCurrent raises the change events; nothing is raised if the
            // option is already selected.
            SetInternalCurrent(0, option.optionValue);
            return true;
        }

        private string TextOf(int value)
        {
            // The lookup covers every option, not only those on offer, so a value whose condition
            // fails still shows its text. A value with no option shows as its number, for example
            // 7 as "7".
            var option = (_definition.option ?? new listOptionType[0]).FirstOrDefault(o => o.optionValue == value);
            return option != null ? option.optionText : value.ToString();
        }

        /// <summary>
        /// An empty string or the literal "false" means unlocked without evaluation. Unlike option
        /// conditions, an exception thrown while evaluating this condition is not caught.
        /// </summary>
        public override bool IsLocked =>
            !string.IsNullOrEmpty(_definition.locked) && _definition.locked != "false" && _ddfFunc.ProcessConditionAntlr(_definition.locked, this);

        public override string LockedMessage => _definition.lockmessage;

        public override bool IsVisible
        {
            // Shown when the definition does not control visibility, when the flag is set, or when
            // the owning drive's visible set is on and this is not a PLC parameter. Reading this
            // needs OwningGroup and its OwningDrive to be set.
            get => !_definition.isVisibleEnabled || _isVisible || (OwningGroup.OwningDrive.VisibleSetEnabled && !IsPLC);
            set => _isVisible = value;
        }

        protected override bool IsHiddenByDdf => false;
        public override bool IsAddressParameter => false;
        public override bool IsEditableInConnectMode => _definition.editableInConnectMode;
        public override bool IsReadOnly => _definition.@readonly;
        public override int SubParametersCount => 1;
        public override int BulkScaling => _definition.bulkScaling;
        public override bool BulkTransferPriority => _definition.bulkTransferPriorityValue;
        public override bool ParamValueVisable => true;
        public override bool AffectsGroupVisability => _definition.affectsGroupVisibility;

        /// <summary>
        /// Only the current value's setter raises change events; the other raw setters write their
        /// fields directly.
        /// </summary>
        public override int RawCurrentValue { get => _current; set => SetInternalCurrent(0, value); }
        public override int RawUserDefaultValue { get => _userDefault; set => _userDefault = value; }
        public override int RawDDFDefaultValue { get => _ddfDefault; set => _ddfDefault = value; }
        public override int RawMaxValue { get => _max; set => _max = value; }
        public override int RawMinValue { get => _min; set => _min = value; }

        public override string DisplayValue_current => TextOf(_current);
        public override string DisplayValue_Min => TextOf(_min);
        public override string DisplayValue_Max => TextOf(_max);
        public override string DisplayValue_DDF_Default => TextOf(_ddfDefault);
        public override string DisplayValue_current_NoUnit => TextOf(_current);
        public override string DisplayValue_User_Default => TextOf(_userDefault);
        public override string DisplayValue_Current_listView => TextOf(_current);

        /// <summary>
        /// Any index other than 0 is ignored silently. Both property events and NotifyChanged fire
        /// only on an actual change.
        /// </summary>
        public override void SetInternalCurrent(int index, int value)
        {
            if (index != 0)
            {
                return;
            }
            if (_current != value)
            {
                _current = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayValue_Current_listView)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FontColour)));
                NotifyChanged();
            }
        }

        /// <summary>
        /// These setters ignore a nonzero index, while the getters below throw for one.
        /// </summary>
        public override void SetInternalMin(int index, int value) { if (index == 0) _min = value; }
        public override void SetInternalMax(int index, int value) { if (index == 0) _max = value; }
        public override void SetInternalDefault(int index, int value) { if (index == 0) _userDefault = value; }
        public override void SetInternalBoundary(int index, int value) { if (index == 0) _boundary = value; }
        public override void SetInternalSymbol(int index, int value) { if (index == 0) _symbol = value; }

        public override int GetInternalCurrent(int index) => Checked(index, _current);
        public override int GetInternalMin(int index) => Checked(index, _min);
        public override int GetInternalMax(int index) => Checked(index, _max);
        public override int GetInternalDefault(int index) => Checked(index, _userDefault);
        public override int GetInternalDefault_DDF(int index) => Checked(index, _ddfDefault);
        public override int GetInternalBoundary(int index) => Checked(index, _boundary);
        public override int GetInternalSymbol(int index) => Checked(index, _symbol);

        /// <summary>
        /// Every getter routes through here, so index 0 is the only valid index.
        /// </summary>
        private static int Checked(int index, int value)
        {
            if (index != 0)
            {
                throw new IndexOutOfRangeException("Index out of range");
            }
            return value;
        }

        /// <summary>
        /// Goes back to the definition's default, whereas SetToUserDefault uses the stored user
        /// default; both notify as a normal edit would.
        /// </summary>
        public override void SetToDefault()
        {
            SetInternalCurrent(0, _ddfDefault);
        }

        public override void SetToUserDefault()
        {
            SetInternalCurrent(0, _userDefault);
        }
    }
}
