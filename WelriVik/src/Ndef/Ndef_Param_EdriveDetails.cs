/*
 * Specialises the parameter-set record for E-drives: the base constructor parses the bytes first,
 * then this sets the type enum, a branded title, icons and the type name.
 */
using System;

namespace WelriVik.Ndef
        {
    /// <summary>
    /// dSES parameter data for E-drives
    /// </summary>
    public class Ndef_Param_EdriveDetails : Ndef_ParamSetDetails
        {
        public const string nDefTypeName = "drive-support-studio.com:DSStk_DtE";
        const Int16 FormatVersion = 2;

        public Ndef_Param_EdriveDetails(byte[] data, int DataSize) : base(data, DataSize)
            {
            nDefEnumerateType = Screens.nDefTypeEnum.Param_Edrive;
            Title = string.Format(Globalisation.Resource.OptiStick_FileType_E_Param, Globalisation.BrandingStrings.E_DriveName);
            IconSource_1 = "Composite_Setting.png";
            IconSource_3 = "Composite_GenDrive.png";

            // Stores the constant type name string on the record.
            NdefTypeInfo = nDefTypeName;
            }
        }
    }
