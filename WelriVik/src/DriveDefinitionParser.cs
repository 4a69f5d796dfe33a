using System;using System.Collections;using System.ComponentModel;
using System.Diagnostics;using System.Xml.Serialization;using System.IO;using System.Xml;
using System.Collections.Generic;using System.Collections.Specialized;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd", IsNullable=false)]
public class DriveDefinition {
    
    private parameterSet[] paramSetField;
    
    private byte[] driveIconField;
    
    private driveIconImage[] driveIconsField;
    
    private descriptionSet[] paramDescriptionsField;
    
    private PlcDefinition[] plcDescriptionsField;
    
    private upgradeRules upgradePathField;
    
    private scopeDefinition[] scopeField;
    
    private monitorDefinition[] monitorField;
    
    private serviceParamDefinition[] serviceParamField;
    
    private string[] wizardField;
    
    private string driveCommsProtocolField;
    
    private string driveIDField;
    
    private string driveDisplayIDField;
    
    private string driveTypeCodeField;
    
    private decimal firmwareVersionField;
    
    private decimal upgradeMinFirmwareVersionField;
    
    private decimal upgradeMaxFirmwareVersionField;
    
    private int fileVersionField;
    
    private int outputPhasesField;
    
    private bool supportIOUpgradeField;
    
    private bool supportDSPUpgradeField;
    
    private bool supportPLCParamField;
    
    private string ioFirmwareExtNameField;
    
    private string powerFirmwareExtNameField;
    
    private int serialNoIndexField;
    
    private int e2DSPMaxFirmwareVersionField;
    
    private bool hasDriveSubCodeField;
    
    private bool allowChangeUnitField;
    
    private bool allowChangeElevatorTypeField;
    
    private bool supportDriveNameWriteField;
    
    private bool isBluetoothBuiltInField;
    
    private int defaultParameterIndexField;
    
    public DriveDefinition() {
        this.upgradeMinFirmwareVersionField = 0.00m;
        this.upgradeMaxFirmwareVersionField = 0.00m;
        this.supportIOUpgradeField = false;
        this.supportDSPUpgradeField = false;
        this.supportPLCParamField = false;
        this.ioFirmwareExtNameField = "upghs";
        this.powerFirmwareExtNameField = "upgss";
        this.serialNoIndexField = 30;
        this.e2DSPMaxFirmwareVersionField = 0;
        this.hasDriveSubCodeField = false;
        this.allowChangeUnitField = false;
        this.allowChangeElevatorTypeField = false;
        this.supportDriveNameWriteField = false;
        this.isBluetoothBuiltInField = false;
        this.defaultParameterIndexField = -1;
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("paramSet")]
    public parameterSet[] paramSet {
        get {
            return this.paramSetField;
        }
        set {
            this.paramSetField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
    public byte[] driveIcon {
        get {
            return this.driveIconField;
        }
        set {
            this.driveIconField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("driveIcons")]
    public driveIconImage[] driveIcons {
        get {
            return this.driveIconsField;
        }
        set {
            this.driveIconsField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("paramDescriptions")]
    public descriptionSet[] paramDescriptions {
        get {
            return this.paramDescriptionsField;
        }
        set {
            this.paramDescriptionsField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("plcDescriptions")]
    public PlcDefinition[] plcDescriptions {
        get {
            return this.plcDescriptionsField;
        }
        set {
            this.plcDescriptionsField = value;
        }
    }
    /// <remarks/>
    public upgradeRules upgradePath {
        get {
            return this.upgradePathField;
        }
        set {
            this.upgradePathField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("scope")]
    public scopeDefinition[] scope {
        get {
            return this.scopeField;
        }
        set {
            this.scopeField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("monitor")]
    public monitorDefinition[] monitor {
        get {
            return this.monitorField;
        }
        set {
            this.monitorField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("serviceParam")]
    public serviceParamDefinition[] serviceParam {
        get {
            return this.serviceParamField;
        }
        set {
            this.serviceParamField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("definition", IsNullable=false)]
    public string[] wizard {
        get {
            return this.wizardField;
        }
        set {
            this.wizardField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string driveCommsProtocol {
        get {
            return this.driveCommsProtocolField;
        }
        set {
            this.driveCommsProtocolField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string driveID {
        get {
            return this.driveIDField;
        }
        set {
            this.driveIDField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string driveDisplayID {
        get {
            return this.driveDisplayIDField;
        }
        set {
            this.driveDisplayIDField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string driveTypeCode {
        get {
            return this.driveTypeCodeField;
        }
        set {
            this.driveTypeCodeField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public decimal firmwareVersion {
        get {
            return this.firmwareVersionField;
        }
        set {
            this.firmwareVersionField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "0.00")]
    public decimal upgradeMinFirmwareVersion {
        get {
            return this.upgradeMinFirmwareVersionField;
        }
        set {
            this.upgradeMinFirmwareVersionField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "0.00")]
    public decimal upgradeMaxFirmwareVersion {
        get {
            return this.upgradeMaxFirmwareVersionField;
        }
        set {
            this.upgradeMaxFirmwareVersionField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int fileVersion {
        get {
            return this.fileVersionField;
        }
        set {
            this.fileVersionField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int outputPhases {
        get {
            return this.outputPhasesField;
        }
        set {
            this.outputPhasesField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool supportIOUpgrade {
        get {
            return this.supportIOUpgradeField;
        }
        set {
            this.supportIOUpgradeField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool supportDSPUpgrade {
        get {
            return this.supportDSPUpgradeField;
        }
        set {
            this.supportDSPUpgradeField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool supportPLCParam {
        get {
            return this.supportPLCParamField;
        }
        set {
            this.supportPLCParamField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute("upghs")]
    public string ioFirmwareExtName {
        get {
            return this.ioFirmwareExtNameField;
        }
        set {
            this.ioFirmwareExtNameField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute("upgss")]
    public string powerFirmwareExtName {
        get {
            return this.powerFirmwareExtNameField;
        }
        set {
            this.powerFirmwareExtNameField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(30)]
    public int serialNoIndex {
        get {
            return this.serialNoIndexField;
        }
        set {
            this.serialNoIndexField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(0)]
    public int E2DSPMaxFirmwareVersion {
        get {
            return this.e2DSPMaxFirmwareVersionField;
        }
        set {
            this.e2DSPMaxFirmwareVersionField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool hasDriveSubCode {
        get {
            return this.hasDriveSubCodeField;
        }
        set {
            this.hasDriveSubCodeField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool allowChangeUnit {
        get {
            return this.allowChangeUnitField;
        }
        set {
            this.allowChangeUnitField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool allowChangeElevatorType {
        get {
            return this.allowChangeElevatorTypeField;
        }
        set {
            this.allowChangeElevatorTypeField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool supportDriveNameWrite {
        get {
            return this.supportDriveNameWriteField;
        }
        set {
            this.supportDriveNameWriteField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool isBluetoothBuiltIn {
        get {
            return this.isBluetoothBuiltInField;
        }
        set {
            this.isBluetoothBuiltInField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(-1)]
    public int defaultParameterIndex {
        get {
            return this.defaultParameterIndexField;
        }
        set {
            this.defaultParameterIndexField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class parameterSet {
    
    private groupType[] groupsField;
    
    private driveCodeType[] driveCodeField;
    
    private bool supportsBulkTransferField;
    
    private bool supportsGroup0BulkTransferField;
    
    private bool supportsVisibleField;
    
    private string visibleSetEnableField;
    
    private string languageField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("groups")]
    public groupType[] groups {
        get {
            return this.groupsField;
        }
        set {
            this.groupsField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("driveCode")]
    public driveCodeType[] driveCode {
        get {
            return this.driveCodeField;
        }
        set {
            this.driveCodeField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool supportsBulkTransfer {
        get {
            return this.supportsBulkTransferField;
        }
        set {
            this.supportsBulkTransferField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool supportsGroup0BulkTransfer {
        get {
            return this.supportsGroup0BulkTransferField;
        }
        set {
            this.supportsGroup0BulkTransferField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(true)]
    public bool supportsVisible {
        get {
            return this.supportsVisibleField;
        }
        set {
            this.supportsVisibleField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute("true")]
    public string visibleSetEnable {
        get {
            return this.visibleSetEnableField;
        }
        set {
            this.visibleSetEnableField = value;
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
    public parameterSet() {
        this.supportsBulkTransferField = false;
        this.supportsGroup0BulkTransferField = false;
        this.supportsVisibleField = true;
        this.visibleSetEnableField = "true";
        this.languageField = "en";
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class groupType {
    
    private parameterType[] itemsField;
    
    private string groupNameField;
    
    private int groupNumberField;
    
    private bool showGroupNumInParamNameField;
    
    private bool showRangeColumnField;
    
    private bool showVisibleColumnField;
    
    private bool showDefaultColumnField;
    
    private bool showUpdateColumnField;
    
    private bool readFromDriveField;
    
    private bool writeToDriveField;
    
    private string visibleToUserField;
    
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("compositeParameter", typeof(compositeParameterType))]
    [System.Xml.Serialization.XmlElementAttribute("listParameter", typeof(listType))]
    [System.Xml.Serialization.XmlElementAttribute("rangeParameter", typeof(rangeType))]
    public parameterType[] Items {
        get {
            return this.itemsField;
        }
        set {
            this.itemsField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string groupName {
        get {
            return this.groupNameField;
        }
        set {
            this.groupNameField = value;
        }
    }
    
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
    [System.ComponentModel.DefaultValueAttribute(true)]
    public bool showGroupNumInParamName {
        get {
            return this.showGroupNumInParamNameField;
        }
        set {
            this.showGroupNumInParamNameField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(true)]
    public bool showRangeColumn {
        get {
            return this.showRangeColumnField;
        }
        set {
            this.showRangeColumnField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(true)]
    public bool showVisibleColumn {
        get {
            return this.showVisibleColumnField;
        }
        set {
            this.showVisibleColumnField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(true)]
    public bool showDefaultColumn {
        get {
            return this.showDefaultColumnField;
        }
        set {
            this.showDefaultColumnField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool showUpdateColumn {
        get {
            return this.showUpdateColumnField;
        }
        set {
            this.showUpdateColumnField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(true)]
    public bool readFromDrive {
        get {
            return this.readFromDriveField;
        }
        set {
            this.readFromDriveField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(true)]
    public bool writeToDrive {
        get {
            return this.writeToDriveField;
        }
        set {
            this.writeToDriveField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute("true")]
    public string visibleToUser {
        get {
            return this.visibleToUserField;
        }
        set {
            this.visibleToUserField = value;
        }
    }
    
    public groupType() {
        this.showGroupNumInParamNameField = true;
        this.showRangeColumnField = true;
        this.showVisibleColumnField = true;
        this.showDefaultColumnField = true;
        this.showUpdateColumnField = false;
        this.readFromDriveField = true;
        this.writeToDriveField = true;
        this.visibleToUserField = "true";
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class compositeParameterType : parameterType {
    
    private compositeParameterComponentType[] componentsField;
    
    private bool[] readonlyField;
    
    private bool[] editableInConnectModeField;
    
    private bool[] noCtrlModeChangeInConnectModeField;
    
    private bool[] visibleField;
    
    private string lockedField;
    
    private string lockmessageField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("components")]
    public compositeParameterComponentType[] components {
        get {
            return this.componentsField;
        }
        set {
            this.componentsField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("readonly")]
    public bool[] @readonly {
        get {
            return this.readonlyField;
        }
        set {
            this.readonlyField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("editableInConnectMode")]
    public bool[] editableInConnectMode {
        get {
            return this.editableInConnectModeField;
        }
        set {
            this.editableInConnectModeField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("noCtrlModeChangeInConnectMode")]
    public bool[] noCtrlModeChangeInConnectMode {
        get {
            return this.noCtrlModeChangeInConnectModeField;
        }
        set {
            this.noCtrlModeChangeInConnectModeField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("visible")]
    public bool[] visible {
        get {
            return this.visibleField;
        }
        set {
            this.visibleField = value;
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
    
    public compositeParameterType() {
        this.lockedField = "false";
        this.lockmessageField = "";
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class compositeParameterComponentType {
    
    private parameterType itemField;
    
    private int bitShiftField;
    
    private int bitWidthField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("list", typeof(listType))]
    [System.Xml.Serialization.XmlElementAttribute("range", typeof(rangeType))]
    public parameterType Item {
        get {
            return this.itemField;
        }
        set {
            this.itemField = value;
        }
    }
    /// <remarks/>
    public int bitShift {
        get {
            return this.bitShiftField;
        }
        set {
            this.bitShiftField = value;
        }
    }
    /// <remarks/>
    public int bitWidth {
        get {
            return this.bitWidthField;
        }
        set {
            this.bitWidthField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class listType : parameterType {
    
    private listOptionType[] optionField;
    
    private string defaultValueField;
    
    private bool readonlyField;
    
    private bool editableInConnectModeField;
    
    private bool noCtrlModeChangeInConnectModeField;
    
    private bool affectsGroupVisibilityField;
    
    private bool visibleField;
    
    private string lockedField;
    
    private string lockmessageField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("option")]
    public listOptionType[] option {
        get {
            return this.optionField;
        }
        set {
            this.optionField = value;
        }
    }
    /// <remarks/>
    public string defaultValue {
        get {
            return this.defaultValueField;
        }
        set {
            this.defaultValueField = value;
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
    public bool noCtrlModeChangeInConnectMode {
        get {
            return this.noCtrlModeChangeInConnectModeField;
        }
        set {
            this.noCtrlModeChangeInConnectModeField = value;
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
    [System.ComponentModel.DefaultValueAttribute(true)]
    public bool visible {
        get {
            return this.visibleField;
        }
        set {
            this.visibleField = value;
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
    
    public listType() {
        this.readonlyField = false;
        this.editableInConnectModeField = false;
        this.noCtrlModeChangeInConnectModeField = false;
        this.affectsGroupVisibilityField = false;
        this.visibleField = true;
        this.lockedField = "false";
        this.lockmessageField = "";
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class listOptionType {
    
    private string optionTextField;
    
    private int optionValueField;
    
    private string conditionField;
    
    /// <remarks/>
    public string optionText {
        get {
            return this.optionTextField;
        }
        set {
            this.optionTextField = value;
        }
    }
    /// <remarks/>
    public int optionValue {
        get {
            return this.optionValueField;
        }
        set {
            this.optionValueField = value;
        }
    }
    /// <remarks/>
    public string condition {
        get {
            return this.conditionField;
        }
        set {
            this.conditionField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class specifiedFormatSpecification {
    
    private string formatStringField;
    
    private string[] specifierField;
    
    /// <remarks/>
    public string formatString {
        get {
            return this.formatStringField;
        }
        set {
            this.formatStringField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("specifier")]
    public string[] specifier {
        get {
            return this.specifierField;
        }
        set {
            this.specifierField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class serviceParamEntry {
    
    private specifiedFormatSpecification displayFormatField;
    
    private string descriptionField;
    
    private int indexField;
    
    private string resolutionField;
    
    private string unitsField;
    
    private bool useMotorPolesField;
    
    /// <remarks/>
    public specifiedFormatSpecification displayFormat {
        get {
            return this.displayFormatField;
        }
        set {
            this.displayFormatField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string description {
        get {
            return this.descriptionField;
        }
        set {
            this.descriptionField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int index {
        get {
            return this.indexField;
        }
        set {
            this.indexField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string resolution {
        get {
            return this.resolutionField;
        }
        set {
            this.resolutionField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string units {
        get {
            return this.unitsField;
        }
        set {
            this.unitsField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool useMotorPoles {
        get {
            return this.useMotorPolesField;
        }
        set {
            this.useMotorPolesField = value;
        }
    }
    
    public serviceParamEntry() {
        this.useMotorPolesField = false;
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class serviceParamDefinition {
    
    private serviceParamEntry[] paramIndiciesField;
    
    private string languageField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("entry", IsNullable=false)]
    public serviceParamEntry[] paramIndicies {
        get {
            return this.paramIndiciesField;
        }
        set {
            this.paramIndiciesField = value;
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
    
    public serviceParamDefinition() {
        this.languageField = "en";
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class listOptionMonitorType {
    
    private string optionTextField;
    
    private int optionValueField;
    
    private string conditionField;
    
    private displayFormatSpecification displayFormatField;
    
    /// <remarks/>
    public string optionText {
        get {
            return this.optionTextField;
        }
        set {
            this.optionTextField = value;
        }
    }
    /// <remarks/>
    public int optionValue {
        get {
            return this.optionValueField;
        }
        set {
            this.optionValueField = value;
        }
    }
    /// <remarks/>
    public string condition {
        get {
            return this.conditionField;
        }
        set {
            this.conditionField = value;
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
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class displayFormatSpecification {
    
    private string formatStringField;
    
    private displayFormatLookup lookupField;
    
    private string[] specifierField;
    
    /// <remarks/>
    public string formatString {
        get {
            return this.formatStringField;
        }
        set {
            this.formatStringField = value;
        }
    }
    /// <remarks/>
    public displayFormatLookup lookup {
        get {
            return this.lookupField;
        }
        set {
            this.lookupField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("specifier")]
    public string[] specifier {
        get {
            return this.specifierField;
        }
        set {
            this.specifierField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class displayFormatLookup {
    
    private displayFormatLookupEntry[] lookupEntryField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("lookupEntry")]
    public displayFormatLookupEntry[] lookupEntry {
        get {
            return this.lookupEntryField;
        }
        set {
            this.lookupEntryField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrivia.co.uk/DriveDefinition.xsd")]
public class displayFormatLookupEntry {
    
    private int keyField;
    
    private bool keyFieldSpecified;
    
    private string textField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int key {
        get {
            return this.keyField;
        }
        set {
            this.keyField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool keySpecified {
        get {
            return this.keyFieldSpecified;
        }
        set {
            this.keyFieldSpecified = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string text {
        get {
            return this.textField;
        }
        set {
            this.textField = value;
        }
    }
}
