/*
 * Packs several list or range sub-parameters into one integer value, with each one in its own bit
 * field set by the component's bitWidth and bitShift. The constructor builds the sub-parameters,
 * subscribes to their change events, and packs the current and DDF default values once. Reads go
 * from the sub-parameters up: their raw values are masked, shifted and summed into a cached
 * current value. Writes go down: a packed value is shifted and masked back out into each
 * sub-parameter. User defaults are never cached; they are packed or split again on every access.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace WelriVik.Parameter {
    public class CompositeParameter : Parameter {
        /// <summary>
        /// Component definitions, where components[i] gives the bit layout for SubParams[i], so
        /// both arrays must stay in the same order.
        /// </summary>
        private readonly compositeParameterType _definition;
        /// <summary>
        /// Cached packed current value. Only the recalculation methods and SetInternalCurrent
        /// refresh it, so it can lag behind the sub-parameters until one of those runs.
        /// </summary>
        private int _RawCurrentValue;
        private bool _isHiddenByDdf;
        /// <summary>
        /// Evaluates the lock condition text in IsLocked against this parameter.
        /// </summary>
        readonly DDF_functions _ddfFunc = new DDF_functions();

        public CompositeParameter(compositeParameterType definition, int driveCode, ParameterGroup owningGroup, string driveDescription) : base(definition, driveCode, owningGroup, driveDescription) {
            _definition = definition;
            SubParams = new Parameter[definition.components.Length];

            Int32 i = 0;
            foreach (var comp in definition.components) {
                // Only list and range components are supported; any other item type aborts
                // construction with an exception.
                switch (comp.Item) {
                    case listType l:
                        SubParams[i] = new ListParameter(l, driveCode, this, driveDescription);
                        break;
                    case rangeType r:
                        SubParams[i] = new RangeParameter(r, driveCode, this, driveDescription);
                        break;
                    default:
                        throw new Exception("Invalid parameter type in composite component");
                }

                // Whenever a sub-parameter raises CompositeValueChanged, the cached current value
                // is packed again.
                SubParams[i].CompositeValueChanged += CompositeParameter_Composite_value_changed;
                i++;
            }

            // This must run after SubParams is filled, because the setter pushes the flag to each
            // sub-parameter. The setter ignores it when isVisibleEnabled is false.
            IsVisible = definition.isVisible;

            // Update composite value initially
            this.RecalculateCompositeInternalValue();
            // The DDF default is packed only here, so later changes to sub-parameter DDF defaults
            // do not reach RawDDFDefaultValue.
            this.RecalculateCompositeDDFDefaultValue();
        }

        private void CompositeParameter_Composite_value_changed(object sender, EventArgs e) {
            this.RecalculateCompositeInternalValue();
        }

        public override bool AffectsGroupVisability { 
            get {
                // True when at least one sub-parameter affects group visibility; false when there
                // are no sub-parameters.
                Boolean affectsGroupVisability = false;
                foreach (var subParam in SubParams) {
                    if (subParam.AffectsGroupVisability) {
                        affectsGroupVisability = true;
                    }
                }
                return affectsGroupVisability;
            } 
        }

        public Parameter[] SubParams { get; }

        public override Boolean BulkTransferPriority {
            get { return _definition.bulkTransferPriorityValue; }
        }

        public override int RawDDFDefaultValue { get; set; }

        public override string DisplayValue_current {
            get {
                throw new NotImplementedException();
            }
        }

        public override string DisplayValue_DDF_Default {
            get {
                throw new NotImplementedException();
            }
        }

        public override string DisplayValue_Max {
            get {
                throw new NotImplementedException();
            }
        }

        public override string DisplayValue_Min {
            get {
                throw new NotImplementedException();
            }
        }

        // A composite is only visible if one of it's sub-parameters is visible
        public override bool IsVisible {
            get { return SubParams.Any(p => p.IsVisible); }
            set {
                // When visibility toggling is disabled for this definition, assignments leave the
                // sub-parameters untouched.
                if (_definition.isVisibleEnabled == false) {
                    return;
                }
                foreach (Parameter param in SubParams) {
                    param.IsVisible = value;
                }
            }
        }

        protected override bool IsHiddenByDdf {
            get { return _isHiddenByDdf; }
        }

        // Outer layer, override raw access methods
        public override int RawCurrentValue {
            get { return this._RawCurrentValue; }
            // Writing stores the packed value and splits it into the sub-parameters through
            // SetInternalCurrent.
            set { this.SetInternalCurrent(0, value); }
        }

        // Represent own default
        public override int RawUserDefaultValue {
            get {
                // Not cached: the getter packs the sub-parameters' user defaults on each read, and
                // the setter splits the value back into them.
                return GetInternalDefault(0); 
            }
            set {
                SetInternalDefault(0, value);
            }
        }

        public override int RawMaxValue {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public override int RawMinValue {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public override int RawBoundaryValue {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public override int RawSymbolValue {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public override string DisplayValue_Current_listView {
            get { throw new NotImplementedException(); }
        }

        public override bool IsAddressParameter {
            get { return false; }
        }

        public override bool IsEditableInConnectMode {
            // Only the first flag counts; a null or empty array means not editable.
            get { return _definition.editableInConnectMode != null && _definition.editableInConnectMode.Length >= 1 && _definition.editableInConnectMode[0]; }
        }

        public override bool IsLocked {
            // Null, empty or the literal "false" mean unlocked without parsing. Any other text is
            // evaluated as a condition against this parameter, and short-circuiting keeps the
            // parser from running in those first cases.
            get { return !String.IsNullOrEmpty(_definition.locked) && _definition.locked != @"false" && _ddfFunc.ProcessConditionAntlr(_definition.locked, this); }
        }

        public override string LockedMessage {
            get { return _definition.lockmessage; }
        }

        public override bool IsReadOnly {
            get { return false; }
        }

        public override int SubParametersCount {
            get { return 1; }
        }

        public override int BulkScaling {
            get { return _definition.bulkScaling; }
        }

        public override bool ParamValueVisable {
            get { return true; }
        }

        public override string DisplayValue_current_NoUnit {
            get {
                return this.DisplayValue_current;
            }
        }

        public override string DisplayValue_User_Default {
            get {
                throw new NotImplementedException();
            }
        }

        public override void SetToDefault() {
            foreach (var p in SubParams) {
                p.SetToDefault();
            }
        }

        public override void SetToUserDefault() {
            foreach (var p in SubParams) {
                p.SetToUserDefault();
            }
        }

        /// <summary>
        /// Public hook for callers to refresh the cached packed value after changing sub-parameters
        /// directly.
        /// </summary>
        public void recalc_CompositeParam() {
            this.RecalculateCompositeInternalValue();
        }

        private void RecalculateCompositeInternalValue() {
            Int32 valueSum = 0;
            for (Int32 i = 0; i < SubParams.Length; i++) {
                // The mask has bitWidth low bits set, e.g. bitWidth 4 gives 2^4 - 1 = 15. The
                // small offset keeps the truncating cast from landing one below the power of two.
                // With fields of width 4 at shift 0 and width 4 at shift 4 holding 5 and 3, the
                // sum is 5 + (3 << 4) = 53. Fields are added, so the result equals a bitwise OR
                // only while fields don't overlap.
                var mask = (int)(Math.Pow(2, _definition.components[i].bitWidth) + 0.001) - 1;
                var valueShifted = (SubParams[i].RawCurrentValue & mask) << _definition.components[i].bitShift;
                valueSum += valueShifted;
            }
            // The cast keeps the low 16 bits, so a sum of 32768 or more turns negative, e.g. 40000
            // becomes -25536.
            this._RawCurrentValue = (Int16)(valueSum);
        }

        /// <summary>
        /// Same packing as the current value, but built from the sub-parameters' DDF defaults.
        /// </summary>
        private void RecalculateCompositeDDFDefaultValue() {
            Int32 valueSum = 0;
            for (Int32 i = 0; i < SubParams.Length; i++) {
                var mask = (int)(Math.Pow(2, _definition.components[i].bitWidth) + 0.001) - 1;
                var valueShifted = (SubParams[i].RawDDFDefaultValue & mask) << _definition.components[i].bitShift;
                valueSum += valueShifted;
            }
            this.RawDDFDefaultValue = (Int16)(valueSum);
        }

        private void SetSubParameterInternalValues() {
            Int32 passedValue = _RawCurrentValue;
            for (Int32 i = 0; i < SubParams.Length; i++) {
                var mask = (int)(Math.Pow(2, _definition.components[i].bitWidth) + 0.001) - 1;
                // Reverses the packing: with the layout above, 53 gives (53 >> 0) & 15 = 5 and (53
                // >> 4) & 15 = 3. Bits outside every field are dropped.
                var newValue = ((passedValue >> _definition.components[i].bitShift) & mask);
                this.SubParams[i].SetInternalCurrent(0, (Int16)newValue);
            }
        }

        /// <summary>
        /// Splits a packed user default into each sub-parameter's RawUserDefaultValue, field by
        /// field, as in SetSubParameterInternalValues.
        /// </summary>
        private void SetSubParameterUserDefValues(Int32 value) {
            Int32 passedValue = value;
            for (Int32 i = 0; i < SubParams.Length; i++) {
                var mask = (int)(Math.Pow(2, _definition.components[i].bitWidth) + 0.001) - 1;
                var newValue = ((passedValue >> _definition.components[i].bitShift) & mask);
                this.SubParams[i].RawUserDefaultValue = (Int16)newValue;
            }
        }

        private Int32 GetCompositeUserDefValue() {
            Int32 valueSum = 0;
            for (Int32 i = 0; i < SubParams.Length; i++) {
                var mask = (int)(Math.Pow(2, _definition.components[i].bitWidth) + 0.001) - 1;
                var valueShifted = (SubParams[i].RawUserDefaultValue & mask) << _definition.components[i].bitShift;
                valueSum += valueShifted;
            }
            // Truncated to 16 bits in the same way as the packed current value.
            return (Int16)(valueSum);
        }

        public override void SetInternalCurrent(int index, int value) {
            // The value is stored before splitting, so RawCurrentValue and GetInternalCurrent
            // return it as given; the index is ignored.
            this._RawCurrentValue = value;
            this.SetSubParameterInternalValues();
        }

        /// <summary>
        /// Min, max, boundary and symbol do not apply to the packed value: these setters do
        /// nothing, and the matching getters return -1.
        /// </summary>
        public override void SetInternalMin(int index, int value) {
        }

        public override void SetInternalMax(int index, int value) {
        }

        public override void SetInternalDefault(int index, int value) {
            this.SetSubParameterUserDefValues(value);
        }

        public override void SetInternalBoundary(int index, int value) {
        }

        public override void SetInternalSymbol(int index, int value) {
        }

        public override int GetInternalCurrent(int index) {
            return this._RawCurrentValue;
        }

        public override int GetInternalMin(int index) {
            return -1;
        }

        public override int GetInternalMax(int index) {
            return -1;
        }

        /// <summary>
        /// The index is ignored; the user default is packed again from the sub-parameters on every
        /// call.
        /// </summary>
        public override int GetInternalDefault(int index) {
            return this.GetCompositeUserDefValue();
        }

        /// <summary>
        /// Returns the value packed once in the constructor.
        /// </summary>
        public override int GetInternalDefault_DDF(int index) {
            return this.RawDDFDefaultValue;
        }

        public override int GetInternalBoundary(int index) {
            return -1;
        }

        public override int GetInternalSymbol(int index) {
            return -1;
        }

    }
}
