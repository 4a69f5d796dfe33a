using System;
using System.Linq;
using WelriVik.Screens;
using Xamarin.Forms;

namespace WelriVik.Parameter
{
    /// <summary>
    /// One drive setting built from a DDF parameter definition. RangeParameter, ListParameter and
    /// CompositeParameter hold the values; this base gives them their place in the drive (group,
    /// number, bulk index), their texts, and the evaluator that the DDF expressions read through.
    /// </summary>
    public abstract class Parameter : IParamEvaluator
    {
        private readonly parameterType _definition;

        /// <summary>
        /// Raised by NotifyChanged when the current value changes, so that a composite parent can
        /// repack its value.
        /// </summary>
        public event CompositeValueChanged CompositeValueChanged;

        protected Parameter(parameterType definition, int driveCode, ParameterGroup owningGroup, string driveDescription)
        {
            _definition = definition;
            DriveCode = driveCode;
            OwningGroup = owningGroup;
            DriveDescription = driveDescription;
            ParameterNumber = definition.paramNumber;
            ShortDescription = definition.name;
            PropagationDefinition = definition.propagation;
            ShowAuto = definition.showAuto;
            // A PLC user parameter is one that carries PLC units in its definition.
            IsPLC = definition is rangeType range && range.plcUnits != null;
        }

        #region Place in the drive
        public ParameterGroup OwningGroup { get; }
        public CompositeParameter CompositeParam { get; set; }
        public int ParameterNumber { get; }
        public int GroupNumber => OwningGroup.groupNumber;

        /// <summary>
        /// Slot of the value in the drive's bulk transfer image, from the definition; a part of
        /// a composite shares the slot of its composite.
        /// </summary>
        public int BulkTransferIndex => CompositeParam?.BulkTransferIndex ?? _definition.bulkTransferIndex;

        /// <summary>
        /// A parameter that the drive only serves through the bulk set reads.
        /// </summary>
        public bool IsBulkOnlyTransfer => _definition.bulkOnlyTransfer;

        /// <summary>
        /// A log holds one value per sub-index, read one by one.
        /// </summary>
        public bool IsLogParameter => SubParametersCount > 1;
        #endregion

        #region Display
        public double Multiplier { get; set; } = 1;
        public short DisplayDivisor { get; set; } = 1;
        public string Units { get; set; }
        public bool IsPLC { get; set; }
        public bool ShowAuto { get; set; }
        public ParamStyleEnum ParamStyle { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public string PropagationDefinition { get; set; }

        /// <summary>
        /// "P1-05" when the group shows its number in parameter names, else "P-05".
        /// </summary>
        public string DisplayValue_ParameterNumber =>
            OwningGroup.showGroupNumInParamName ? $"P{GroupNumber}-{ParameterNumber:D2}" : $"P-{ParameterNumber:D2}";

        /// <summary>
        /// Blue when the value differs from the DDF default, purple when it differs from the
        /// drive's user default, else the plain text colour.
        /// </summary>
        public Color FontColour
        {
            get
            {
                try
                {
                    if (GetInternalCurrent(0) != GetInternalDefault_DDF(0))
                    {
                        return App.ListViewColour.NotDefault;
                    }
                    if (OwningGroup.OwningDrive.HasUserDefaultValues && GetInternalCurrent(0) != GetInternalDefault(0))
                    {
                        return App.ListViewColour.NotUserDefault;
                    }
                }
                catch (IndexOutOfRangeException)
                {
                }
                return App.CompanyColour.DarkOnLight.Text;
            }
        }

        /// <summary>
        /// Shown in the parameter list when visible and not hidden by its DDF condition; a
        /// condition that cannot be evaluated hides nothing.
        /// </summary>
        public bool ShowParameter
        {
            get
            {
                if (!IsVisible)
                {
                    return false;
                }
                try
                {
                    return !IsHiddenByDdf;
                }
                catch (Exception)
                {
                    return true;
                }
            }
        }
        #endregion

        #region Definition flags
        public abstract bool IsLocked { get; }
        public abstract string LockedMessage { get; }
        public abstract bool IsVisible { get; set; }
        protected abstract bool IsHiddenByDdf { get; }
        public abstract bool IsAddressParameter { get; }
        public abstract bool IsEditableInConnectMode { get; }
        public abstract bool IsReadOnly { get; }
        public abstract int SubParametersCount { get; }
        public abstract int BulkScaling { get; }
        public abstract bool BulkTransferPriority { get; }
        public abstract bool ParamValueVisable { get; }
        public abstract bool AffectsGroupVisability { get; }
        #endregion

        #region Values
        public abstract int RawCurrentValue { get; set; }
        public abstract int RawUserDefaultValue { get; set; }
        public abstract int RawDDFDefaultValue { get; set; }
        public abstract int RawMaxValue { get; set; }
        public abstract int RawMinValue { get; set; }

        public virtual int RawBoundaryValue
        {
            get => GetInternalBoundary(0);
            set => SetInternalBoundary(0, value);
        }

        public virtual int RawSymbolValue
        {
            get => GetInternalSymbol(0);
            set => SetInternalSymbol(0, value);
        }

        public abstract string DisplayValue_current { get; }
        public abstract string DisplayValue_Min { get; }
        public abstract string DisplayValue_Max { get; }
        public abstract string DisplayValue_DDF_Default { get; }
        public abstract string DisplayValue_current_NoUnit { get; }
        public abstract string DisplayValue_User_Default { get; }
        public abstract string DisplayValue_Current_listView { get; }

        public abstract void SetInternalMin(int index, int value);
        public abstract void SetInternalMax(int index, int value);
        public abstract void SetInternalCurrent(int index, int value);
        public abstract void SetInternalDefault(int index, int value);
        public abstract void SetInternalBoundary(int index, int value);
        public abstract void SetInternalSymbol(int index, int value);
        public abstract int GetInternalCurrent(int index);
        public abstract int GetInternalMin(int index);
        public abstract int GetInternalMax(int index);
        public abstract int GetInternalDefault(int index);
        public abstract int GetInternalDefault_DDF(int index);
        public abstract int GetInternalBoundary(int index);
        public abstract int GetInternalSymbol(int index);

        public abstract void SetToDefault();
        public abstract void SetToUserDefault();

        protected bool CheckIndexIsInLimits(int index, int[] values)
        {
            return values != null && index >= 0 && index < values.Length;
        }

        protected void NotifyChanged()
        {
            CompositeValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs the DDF propagation statements, which set other parameters from this one.
        /// </summary>
        public void PropagateParameter()
        {
            if (!string.IsNullOrEmpty(PropagationDefinition))
            {
                new DDF_functions().ProcessParamAntlr(PropagationDefinition, this);
            }
        }
        #endregion

        #region Evaluator used by the DDF expressions
        public int DriveCode { get; }
        public string DriveDescription { get; }

        /// <summary>
        /// The low nibble of the drive type number, which carries the motor type.
        /// </summary>
        public int DriveSubCode => (OwningGroup?.OwningDrive?.DriveTypeNumber ?? 0) & 0xF;

        public bool IsKw()
        {
            return OwningGroup?.OwningDrive?.IsKw ?? true;
        }

        /// <summary>
        /// Reads PARAM_VALUE(group, number).Modifier: Current (or no modifier), Min, Max, Default
        /// (the DDF default), UserDefault, Boundary or Symbol. An unknown parameter reads 0.
        /// </summary>
        public int ParamValue(int group, int param, string modifier)
        {
            var target = FindParameter(group, param);
            if (target == null)
            {
                return 0;
            }
            switch (Modifier(modifier))
            {
                case "min":
                    return target.GetInternalMin(0);
                case "max":
                    return target.GetInternalMax(0);
                case "default":
                    return target.GetInternalDefault_DDF(0);
                case "userdefault":
                    return target.GetInternalDefault(0);
                case "boundary":
                    return target.GetInternalBoundary(0);
                case "symbol":
                    return target.GetInternalSymbol(0);
                default:
                    return target.GetInternalCurrent(0);
            }
        }

        public void SetParamValue(int group, int param, string modifier, int value)
        {
            var target = FindParameter(group, param);
            if (target == null)
            {
                return;
            }
            switch (Modifier(modifier))
            {
                case "min":
                    target.SetInternalMin(0, value);
                    break;
                case "max":
                    target.SetInternalMax(0, value);
                    break;
                case "userdefault":
                    target.SetInternalDefault(0, value);
                    break;
                case "boundary":
                    target.SetInternalBoundary(0, value);
                    break;
                case "symbol":
                    target.SetInternalSymbol(0, value);
                    break;
                default:
                    target.SetInternalCurrent(0, value);
                    break;
            }
        }

        /// <summary>
        /// The text form sets the units of the target parameter (SET_PARAM_VALUE(g, n).Units).
        /// </summary>
        public void SetParamValue(int group, int param, string modifier, string value)
        {
            var target = FindParameter(group, param);
            if (target != null)
            {
                target.Units = value;
            }
        }

        private static string Modifier(string modifier)
        {
            return (modifier ?? "").Trim().TrimStart('.').Replace("_", "").ToLowerInvariant();
        }

        /// <summary>
        /// Finds a parameter of the owning drive by group and number, looking inside composites;
        /// this parameter itself answers while the drive's groups are still being built.
        /// </summary>
        private Parameter FindParameter(int group, int param)
        {
            var groups = OwningGroup?.OwningDrive?.GroupParameters;
            var all = (groups ?? Enumerable.Empty<ParameterGroup>()).Where(g => g.groupNumber == group)
                .SelectMany(g => g.driveParams)
                .Concat(OwningGroup != null && OwningGroup.groupNumber == group ? OwningGroup.driveParams : Enumerable.Empty<Parameter>());
            foreach (var p in all)
            {
                if (p.ParameterNumber == param)
                {
                    return p;
                }
                if (p is CompositeParameter composite)
                {
                    var part = composite.SubParams.FirstOrDefault(s => s.ParameterNumber == param);
                    if (part != null)
                    {
                        return part;
                    }
                }
            }
            return ParameterNumber == param && (OwningGroup == null || OwningGroup.groupNumber == group) ? this : null;
        }
        #endregion
    }
}
