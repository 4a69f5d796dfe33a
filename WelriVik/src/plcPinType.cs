using System;
using System.Xml.Serialization;

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "http://www.drivevendor.example/DriveDefinition.xsd")]
public enum plcPinType
{
    Logical = 0,
    Data = 1
}
