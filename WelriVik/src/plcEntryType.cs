using System;
using System.Xml.Serialization;

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "http://www.drivevendor.example/DriveDefinition.xsd")]
public enum plcEntryType
{
    Input = 0,
    Output = 1,
    Function = 2,
    Composite = 3,
    LinkTo = 4,
    LinkFrom = 5,
    InternalOutput = 6,
    InternalInput = 7,
    Dummy = 8
}
