using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelriVik
{
    /// <summary>
    /// One group of a drive's parameters, built from the DDF group for that drive. It is also the
    /// row of the group menu (ParameterGroup_Item_Frame binds Primary_Text, BackgroundColor and
    /// Fontcolour).
    /// </summary>
    public class ParameterGroup
    {
        public ParameterGroup(groupType group, DriveDetails drive)
        {
            OwningDrive = drive;
            groupName = group.groupName;
            groupNumber = group.groupNumber;
            showDefault = group.showDefaultColumn;
            showGroupNumInParamName = group.showGroupNumInParamName;
            // Groups that are not written to the drive (status, information) are read only.
            isReadOnlyGroup = !group.writeToDrive;

            driveParams = new List<Parameter.Parameter>();
            foreach (var item in group.Items ?? new parameterType[0])
            {
                switch (item)
                {
                    case rangeType range:
                        driveParams.Add(new Parameter.RangeParameter(range, drive.DriveRatingCode, this, drive.DriveDescription));
                        break;
                    case listType list:
                        driveParams.Add(new Parameter.ListParameter(list, drive.DriveRatingCode, this, drive.DriveDescription));
                        break;
                    case compositeParameterType composite:
                        driveParams.Add(new Parameter.CompositeParameter(composite, drive.DriveRatingCode, this, drive.DriveDescription));
                        break;
                    default:
                        throw new Exception("Invalid parameter type in group " + group.groupNumber);
                }
            }
        }

        public DriveDetails OwningDrive { get; }
        public List<Parameter.Parameter> driveParams { get; }
        public string groupName { get; }
        public int groupNumber { get; }
        public bool isReadOnlyGroup { get; }
        public bool showDefault { get; }
        public bool showGroupNumInParamName { get; }

        public string Primary_Text => groupName;
        public Color BackgroundColor { get; set; } = Color.Transparent;
        public Color Fontcolour { get; set; } = Color.Black;
    }
}
