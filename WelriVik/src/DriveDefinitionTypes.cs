// The DriveDefinition.xsd types that DriveDefinitionParser.cs names but does not hold, written in
// its style. Only the members that the app reads are declared; XmlSerializer skips any other
// content of a definition file.

/// <remarks/>
[System.Xml.Serialization.XmlIncludeAttribute(typeof(compositeParameterType))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(listType))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(rangeType))]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public abstract class parameterType {
    
    private string nameField;
    
    private string propagationField;
    
    private int paramNumberField;
    
    private int bulkTransferIndexField;
    
    private bool bulkOnlyTransferField;
    
    private int bulkScalingField;
    
    private bool bulkTransferPriorityValueField;
    
    private bool isVisibleField;
    
    private bool isVisibleEnabledField;
    
    private bool showAutoField;
    
    public parameterType() {
        this.bulkOnlyTransferField = false;
        this.bulkTransferPriorityValueField = false;
        this.isVisibleField = true;
        this.isVisibleEnabledField = false;
        this.showAutoField = false;
    }
    /// <remarks/>
    public string name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    /// <remarks/>
    public string propagation {
        get {
            return this.propagationField;
        }
        set {
            this.propagationField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int paramNumber {
        get {
            return this.paramNumberField;
        }
        set {
            this.paramNumberField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int bulkTransferIndex {
        get {
            return this.bulkTransferIndexField;
        }
        set {
            this.bulkTransferIndexField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool bulkOnlyTransfer {
        get {
            return this.bulkOnlyTransferField;
        }
        set {
            this.bulkOnlyTransferField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int bulkScaling {
        get {
            return this.bulkScalingField;
        }
        set {
            this.bulkScalingField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool bulkTransferPriorityValue {
        get {
            return this.bulkTransferPriorityValueField;
        }
        set {
            this.bulkTransferPriorityValueField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(true)]
    public bool isVisible {
        get {
            return this.isVisibleField;
        }
        set {
            this.isVisibleField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool isVisibleEnabled {
        get {
            return this.isVisibleEnabledField;
        }
        set {
            this.isVisibleEnabledField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool showAuto {
        get {
            return this.showAutoField;
        }
        set {
            this.showAutoField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class rangeType : parameterType {
    
    private string displayDivisorField;
    
    private string internalResolutionField;
    
    private string defaultValueField;
    
    private string validRangesField;
    
    private string unitsField;
    
    private displayFormatSpecification displayFormatField;
    
    private resolutionDefinition[] displayResolutionField;
    
    private plcParamUnitList plcUnitsField;
    
    private int multiplierField;
    
    private int numberOfSubParamsField;
    
    private bool signedField;
    
    private bool readonlyField;
    
    private bool editableInConnectModeField;
    
    private bool isAddressParamField;
    
    private bool forcePropagationField;
    
    private bool affectsGroupVisibilityField;
    
    private string lockedField;
    
    private string lockmessageField;
    
    private string isHiddenField;
    
    public rangeType() {
        this.displayDivisorField = "1";
        this.internalResolutionField = "0";
        this.defaultValueField = "0";
        this.multiplierField = 1;
        this.numberOfSubParamsField = 1;
        this.signedField = false;
        this.readonlyField = false;
        this.editableInConnectModeField = false;
        this.isAddressParamField = false;
        this.forcePropagationField = false;
        this.affectsGroupVisibilityField = false;
        this.lockedField = "false";
        this.lockmessageField = "";
        this.isHiddenField = "false";
    }
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute("1")]
    public string displayDivisor {
        get {
            return this.displayDivisorField;
        }
        set {
            this.displayDivisorField = value;
        }
    }
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute("0")]
    public string internalResolution {
        get {
            return this.internalResolutionField;
        }
        set {
            this.internalResolutionField = value;
        }
    }
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute("0")]
    public string defaultValue {
        get {
            return this.defaultValueField;
        }
        set {
            this.defaultValueField = value;
        }
    }
    /// <remarks/>
    public string validRanges {
        get {
            return this.validRangesField;
        }
        set {
            this.validRangesField = value;
        }
    }
    /// <remarks/>
    public string units {
        get {
            return this.unitsField;
        }
        set {
            this.unitsField = value;
        }
    }
    /// <remarks/>
    public displayFormatSpecification displayFormat {
        get {
            return this.displayFormatField;
        }
        set {
            this.displayFormatField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("displayResolution")]
    public resolutionDefinition[] displayResolution {
        get {
            return this.displayResolutionField;
        }
        set {
            this.displayResolutionField = value;
        }
    }
    /// <remarks/>
    public plcParamUnitList plcUnits {
        get {
            return this.plcUnitsField;
        }
        set {
            this.plcUnitsField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(1)]
    public int multiplier {
        get {
            return this.multiplierField;
        }
        set {
            this.multiplierField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(1)]
    public int numberOfSubParams {
        get {
            return this.numberOfSubParamsField;
        }
        set {
            this.numberOfSubParamsField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool signed {
        get {
            return this.signedField;
        }
        set {
            this.signedField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool @readonly {
        get {
            return this.readonlyField;
        }
        set {
            this.readonlyField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool editableInConnectMode {
        get {
            return this.editableInConnectModeField;
        }
        set {
            this.editableInConnectModeField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool isAddressParam {
        get {
            return this.isAddressParamField;
        }
        set {
            this.isAddressParamField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool forcePropagation {
        get {
            return this.forcePropagationField;
        }
        set {
            this.forcePropagationField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool affectsGroupVisibility {
        get {
            return this.affectsGroupVisibilityField;
        }
        set {
            this.affectsGroupVisibilityField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute("false")]
    public string locked {
        get {
            return this.lockedField;
        }
        set {
            this.lockedField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute("")]
    public string lockmessage {
        get {
            return this.lockmessageField;
        }
        set {
            this.lockmessageField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute("false")]
    public string isHidden {
        get {
            return this.isHiddenField;
        }
        set {
            this.isHiddenField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class resolutionDefinition {
    
    private string conditionField;
    
    private int internalValueMinField;
    
    private int internalValueMaxField;
    
    private int displayResolutionField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string condition {
        get {
            return this.conditionField;
        }
        set {
            this.conditionField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int internalValueMin {
        get {
            return this.internalValueMinField;
        }
        set {
            this.internalValueMinField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int internalValueMax {
        get {
            return this.internalValueMaxField;
        }
        set {
            this.internalValueMaxField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int displayResolution {
        get {
            return this.displayResolutionField;
        }
        set {
            this.displayResolutionField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class plcParamUnitList {
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class driveCodeType {
    
    private string codeField;
    
    private int sizeField;
    
    private string power_kWField;
    
    private string power_HPField;
    
    private int voltage_kWField;
    
    private int voltage_HPField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string code {
        get {
            return this.codeField;
        }
        set {
            this.codeField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int size {
        get {
            return this.sizeField;
        }
        set {
            this.sizeField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string power_kW {
        get {
            return this.power_kWField;
        }
        set {
            this.power_kWField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string power_HP {
        get {
            return this.power_HPField;
        }
        set {
            this.power_HPField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int voltage_kW {
        get {
            return this.voltage_kWField;
        }
        set {
            this.voltage_kWField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int voltage_HP {
        get {
            return this.voltage_HPField;
        }
        set {
            this.voltage_HPField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class monitorDefinition {
    
    private monitorValueType[] itemsField;
    
    private string languageField;
    
    private bool supportBiPolarSpeedField;
    
    public monitorDefinition() {
        this.languageField = "en";
        this.supportBiPolarSpeedField = false;
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("list", typeof(listMonitorType))]
    [System.Xml.Serialization.XmlElementAttribute("value", typeof(monitorValueType))]
    public monitorValueType[] Items {
        get {
            return this.itemsField;
        }
        set {
            this.itemsField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute("en")]
    public string language {
        get {
            return this.languageField;
        }
        set {
            this.languageField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool supportBiPolarSpeed {
        get {
            return this.supportBiPolarSpeedField;
        }
        set {
            this.supportBiPolarSpeedField = value;
        }
    }
}

/// <remarks/>
[System.Xml.Serialization.XmlIncludeAttribute(typeof(listMonitorType))]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class monitorValueType {
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class listMonitorType : monitorValueType {
    
    private listOptionMonitorType[] optionField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("option")]
    public listOptionMonitorType[] option {
        get {
            return this.optionField;
        }
        set {
            this.optionField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class descriptionSet {
    
    private descriptionType[] descriptionField;
    
    private string languageField;
    
    public descriptionSet() {
        this.languageField = "en";
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("description")]
    public descriptionType[] description {
        get {
            return this.descriptionField;
        }
        set {
            this.descriptionField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute("en")]
    public string language {
        get {
            return this.languageField;
        }
        set {
            this.languageField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class descriptionType {
    
    private int groupNumberField;
    
    private int paramNumberField;
    
    private string valueField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int groupNumber {
        get {
            return this.groupNumberField;
        }
        set {
            this.groupNumberField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int paramNumber {
        get {
            return this.paramNumberField;
        }
        set {
            this.paramNumberField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class scopeDefinition {
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class upgradeRules {
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class driveIconImage {
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class PlcDefinition {
}

// The root of an Optistick firmware file (its own format, no namespace): the image as base64
// text, with its size and the two signatures in hex, and the release notes as base64 UTF-8 text.
/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(IsNullable=false)]
public class FLASH {
    
    private string releaseNotesField;
    
    private string sig1Field;
    
    private string sig2Field;
    
    private string sizeField;
    
    private string valueField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ReleaseNotes {
        get {
            return this.releaseNotesField;
        }
        set {
            this.releaseNotesField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Sig1 {
        get {
            return this.sig1Field;
        }
        set {
            this.sig1Field = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Sig2 {
        get {
            return this.sig2Field;
        }
        set {
            this.sig2Field = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Size {
        get {
            return this.sizeField;
        }
        set {
            this.sizeField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
}
