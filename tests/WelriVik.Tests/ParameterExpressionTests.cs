/*
 * Evaluates DDF expression text against a one-group drive built from Definition, with rating code
 * 3 and kW units. It checks the numbers, flags, range text, unit names and display values that the
 * DDF_functions entry points return. Each test sets parameter values first, so what an expression
 * reads is known, and some tests switch IsKw between evaluations.
 */
using System.Linq;
using System.Xml.Linq;
using WelriVik.Parameter;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// DDF expressions (values, conditions, range and unit selections, display formats) as the parameters of a drive
    /// built from its definition evaluate them through DDF_functions, its ANTLR lexers and parsers. The drive's
    /// groups are built in the phone's language setting: a fresh phone.
    /// </summary>
    [Collection("Phone")]
    public class ParameterExpressionTests
    {
        // Group 1 of a drive with rating code 3: parameter 5 is read by the expressions, 6 and 7 are set by them, 7
        // shows a lookup table.
        private const string Definition =
            @"<DriveDefinition xmlns='http://www.elrivia.co.uk/DriveDefinition.xsd' driveCommsProtocol='P2' driveID='T1' driveTypeCode='0x2101' firmwareVersion='1.00'>
                <paramSet language='en'><groups groupName='Basic' groupNumber='1'>
                  <rangeParameter paramNumber='5'><validRanges>0 .. 100</validRanges><displayResolution internalValueMin='0' internalValueMax='65535' displayResolution='0' /></rangeParameter>
                  <rangeParameter paramNumber='6'><validRanges>0 .. 100</validRanges><displayResolution internalValueMin='0' internalValueMax='65535' displayResolution='0' /></rangeParameter>
                  <rangeParameter paramNumber='7' signed='true'><validRanges>-5000 .. 5000</validRanges><units>Hz</units>
                    <displayFormat><formatString>{0}</formatString><lookup><lookupEntry key='2' text='Reverse' /></lookup></displayFormat>
                    <displayResolution internalValueMin='-32768' internalValueMax='32767' displayResolution='0' />
                  </rangeParameter>
                </groups></paramSet>
              </DriveDefinition>";

        private readonly DDF_functions ddf = new DDF_functions();
        private readonly DriveDetails drive;

        public ParameterExpressionTests(PhoneFixture phone)
        {
            phone.Fresh();
            // DriveRatingCode, IsKw and DriveDescription are what DRIVE_CODE, IS_KW and
            // driveDescription evaluate to in the tests below.
            drive = new DriveDetails { DriveDefinition = ddf.GetDriveDefinition(XDocument.Parse(Definition)), DriveRatingCode = 3, IsKw = true, DriveDescription = "E3 0.75kW" };
            ddf.GetParameterGroupsFromDDF(drive);
        }

        /// <summary>
        /// Single assumes the drive has just one group, and it throws if the parameter number is
        /// absent.
        /// </summary>
        private RangeParameter Param(int number) => (RangeParameter)drive.GroupParameters.Single().driveParams.Single(p => p.ParameterNumber == number);

        [Fact]
        public void ValueFollowsParameterValueAndCondition()
        {
            Param(5).SetInternalCurrent(0, 2);
            const string text = "if (PARAM_VALUE(1, 5).Current == 2 && IS_KW) { 0x10 + PARAM_VALUE(1,5).Current; } /* frame size */ else { -7; }";

            // Parameter 5 is 2 and IS_KW is true, so the if branch gives 0x10 + 2 = 18. The block
            // comment inside the script is skipped.
            Assert.Equal(18, ddf.ProcessParamAntlr(text, Param(6)));
            drive.IsKw = false;
            // IS_KW is read from the drive at each evaluation, so clearing IsKw now takes the else
            // branch.
            Assert.Equal(-7, ddf.ProcessParamAntlr(text, Param(6)));
            Assert.True(ddf.ProcessConditionAntlr("DRIVE_CODE >= 3 || false", Param(6)));
            // 2 << 4 = 32, which is 20h written with the h suffix, so != is false.
            Assert.False(ddf.ProcessConditionAntlr("(PARAM_VALUE(1,5).Current << 4) != 20h", Param(6)));
        }

        [Fact]
        public void ScriptSetsOtherParameters()
        {
            Param(5).SetInternalCurrent(0, 4);

            // The script runs with parameter 5 as its own but writes through SET_PARAM_VALUE to
            // other parameters. 4 * 10 - 1 = 39 becomes parameter 6's maximum.
            ddf.ProcessParamAntlr("SET_PARAM_VALUE(1, 6).Max = PARAM_VALUE(1, 5).Current * 10 - 1; SET_PARAM_VALUE(1, 7).Units = \"m/s\";", Param(5));

            Assert.Equal(39, Param(6).GetInternalMax(0));
            Assert.Equal("m/s", Param(7).Units);
        }

        [Fact]
        public void RangeAndUnitAreSelectedByCondition()
        {
            drive.IsKw = false;

            // DRIVE_CODE is 3 and IS_KW is now false, so the inner else is chosen, and its range
            // comes back as text.
            Assert.Equal("0 .. 50", ddf.ProcessRangeSelectionAntlr("if (DRIVE_CODE == 3) { if (IS_KW) { -100 .. 100, 255; } else { 0 .. 50; } } else { 1 .. 2; }", Param(6)));
            Assert.Equal("HP", ddf.ProcessUnitSelectionAntlr("if (IS_KW) { kW; } else { HP; }", Param(6)));
        }

        [Fact]
        public void DisplayFormatComputesNumberOrText()
        {
            Param(7).SetInternalCurrent(0, -1234);
            Param(7).SetInternalSymbol(0, 2);

            // ABS(-1234) = 1234, and shifting right by one gives 617.
            Assert.Equal(617, ddf.ProcessParamDisplayAntlr("ABS(CURRENT(0)) >> 1", Param(7)));
            // SYMBOL(0) is 2, the key of parameter 7's one lookup entry.
            Assert.Equal("Reverse", ddf.ProcessParamDisplayAntlr("LOOKUP(SYMBOL(0))", Param(7)));
            Assert.Equal("E3 0.75kW", ddf.ProcessParamDisplayAntlr("driveDescription", Param(7)));
        }

        [Fact]
        public void UnfinishedRangeSelectionGivesNoRange()
        {
            // An if whose closing brace is missing returns null, not a range or an exception.
            Assert.Null(ddf.ProcessRangeSelectionAntlr("if (DRIVE_CODE == 3) { 0 .. 100", Param(6)));
        }
    }
}
