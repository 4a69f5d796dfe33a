/*
 * Specialises the parameter-set record for V-drives: the base constructor parses the bytes first,
 * then this sets the type enum, a title, icons and the type name.
 */
using System;

namespace WelriVik.Ndef
        {
    /// <summary>
    /// dSES parameter data for V-drives
    /// </summary>
    public class Ndef_Param_VdriveDetails : Ndef_ParamSetDetails
        {
        public const string nDefTypeName = "drive-support-studio.com:DSStk_DtV";
        const Int16 FormatVersion = 2;

        public Ndef_Param_VdriveDetails(byte[] data, int DataSize) : base(data, DataSize)
            {
            nDefEnumerateType = Screens.nDefTypeEnum.Param_Vdrive;
            // The title is formatted with the Eco drive brand name.
            Title = string.Format(Globalisation.Resource.OptiStick_FileType_V_Param, Globalisation.BrandingStrings.Eco_DriveName);
            IconSource_1 = "Composite_Setting.png";
            IconSource_3 = "Composite_GenDrive.png";

            NdefTypeInfo = nDefTypeName;
            }
        }
    }
