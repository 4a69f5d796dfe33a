using System.Collections.Generic;
using WelriVik.Parameter;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// DDF expressions (values, conditions, range and unit selections, display formats) as the
    /// parameters evaluate them through DDF_functions, its ANTLR lexers and parsers.
    /// </summary>
    public class ParameterExpressionTests
    {
        // The parameter an expression is evaluated for: it answers PARAM_VALUE, DRIVE_CODE and IS_KW
        // and records SET_PARAM_VALUE, the calls the parsers make on it.
        private class DriveParameter : Parameter.Parameter
        {
            public readonly Dictionary<string, int> Values = new Dictionary<string, int>();
            public readonly List<string> Written = new List<string>();
            public bool Kw = true;

            public override int ParamValue(int group, int param, string modifier) =>
                Values.TryGetValue($"{group}.{param}.{modifier}", out int value) ? value : 0;
            public override void SetParamValue(int group, int param, string modifier, int value) =>
                Written.Add($"{group}.{param}.{modifier}={value}");
            public override void SetParamValue(int group, int param, string modifier, string value) =>
                Written.Add($"{group}.{param}.{modifier}={value}");
            public override bool IsKw() => Kw;
            public override int DriveCode => 3;
            public override int DriveSubCode => 0;
        }

        private class Display : IParamFormatEvaluator
        {
            public int GetCurrentValue(int subIndex) => subIndex == 0 ? -1234 : 5;
            public int GetMax(int subIndex) => 500;
            public int GetMin(int subIndex) => -500;
            public int GetBoundary(int subIndex) => 0;
            public int GetSymbol(int subIndex) => 2;
            public string Lookup(int lookupIndex) => "Symbol " + lookupIndex;
            public int GetAbsResult(int val) => System.Math.Abs(val);
            public int DriveCode => 3;
            public string DriveDescription => "E3 0.75kW";
        }

        private readonly DDF_functions ddf = new DDF_functions();

        [Fact]
        public void ValueFollowsParameterValueAndCondition()
        {
            var p = new DriveParameter();
            p.Values["1.5.Current"] = 2;
            const string text = "if (PARAM_VALUE(1, 5).Current == 2 && IS_KW) { 0x10 + PARAM_VALUE(1,5).Current; } /* frame size */ else { -7; }";

            Assert.Equal(18, ddf.ProcessParamAntlr(text, p));
            p.Kw = false;
            Assert.Equal(-7, ddf.ProcessParamAntlr(text, p));
            Assert.True(ddf.ProcessConditionAntlr("DRIVE_CODE >= 3 || false", p));
            Assert.False(ddf.ProcessConditionAntlr("(PARAM_VALUE(1,5).Current << 4) != 20h", p));
        }

        [Fact]
        public void ScriptSetsOtherParameters()
        {
            var p = new DriveParameter();
            p.Values["1.5.Current"] = 4;

            ddf.ProcessParamAntlr("SET_PARAM_VALUE(1, 6).Max = PARAM_VALUE(1, 5).Current * 10 - 1; SET_PARAM_VALUE(1, 7).Units = \"m/s\";", p);

            Assert.Equal(new[] { "1.6.Max=39", "1.7.Units=m/s" }, p.Written);
        }

        [Fact]
        public void RangeAndUnitAreSelectedByCondition()
        {
            var p = new DriveParameter { Kw = false };

            Assert.Equal("0 .. 50", ddf.ProcessRangeSelectionAntlr("if (DRIVE_CODE == 3) { if (IS_KW) { -100 .. 100, 255; } else { 0 .. 50; } } else { 1 .. 2; }", p));
            Assert.Equal("HP", ddf.ProcessUnitSelectionAntlr("if (IS_KW) { kW; } else { HP; }", p));
        }

        [Fact]
        public void DisplayFormatComputesNumberOrText()
        {
            Assert.Equal(617, ddf.ProcessParamDisplayAntlr("ABS(CURRENT(0)) >> 1", new Display()));
            Assert.Equal("Symbol 2", ddf.ProcessParamDisplayAntlr("LOOKUP(SYMBOL(0))", new Display()));
            Assert.Equal("E3 0.75kW", ddf.ProcessParamDisplayAntlr("driveDescription", new Display()));
        }

        [Fact]
        public void UnfinishedRangeSelectionGivesNoRange()
        {
            Assert.Null(ddf.ProcessRangeSelectionAntlr("if (DRIVE_CODE == 3) { 0 .. 100", new DriveParameter()));
        }
    }
}
