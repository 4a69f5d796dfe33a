using Antlr.Runtime;
using WelriVik.Helpers;
using WelriVik.Parameter.Parsers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace WelriVik.Parameter {
    /// <summary>
    /// Holds some generic methods for DDF processing
    /// </summary>
    public class DDF_functions {

        /// <summary>
        /// Obtains a ParameterSet (a translation of all text strings in the DDF into user's selected language).
        /// If the user's selected language (default english) is not supported in the XML stream, the
        /// DDF's default language is used instead.
        /// </summary>
        /// <param name="drive">A DDF formatted XML stream</param>
        /// <returns>A parameter set containing all text strings translated for a particular langauge.</returns>
        internal parameterSet GetParameterSet(DriveDetails drive) {
            int i = 0;
            // Falls back to the first set when no language matches; an empty paramSet throws here.
            var result = drive.DriveDefinition.paramSet[0];

            foreach (parameterSet drive_param in drive.DriveDefinition.paramSet) {
                if (drive_param.language == Settings.DisplayLanguage) {
                    result = drive.DriveDefinition.paramSet[i];
                    break;
                }
                i++;
            }

            return result;
        }

        /// <summary>
        /// Processes the parameter groups defined in a DDF.
        /// </summary>
        /// <param name="drive">The drive whose definition holds the parameter groups.</param>
        /// <returns>The drive with its parameter groups filled in.</returns>
        internal DriveDetails GetParameterGroupsFromDDF(DriveDetails drive) {

            drive.GroupParameters = GetGroupsFromDDF(drive);
            // Descriptions are set after the groups exist, since they are attached to them.
            drive.SetParameterDescriptions();

            return drive;
        }

        internal List<ParameterGroup> GetGroupsFromDDF(DriveDetails drive) {

            try {
                var paramSet = GetParameterSet(drive);
                var stopWatch = new System.Diagnostics.Stopwatch();
                stopWatch.Start();

                var groupParameters = new List<ParameterGroup> { };
                // Creates a new list to hold the groups and associated parameters.

                foreach (groupType group in paramSet.groups) { 
                    // For each group add that group and its parameters to the list.
                    groupParameters.Add(new ParameterGroup(group, drive));
                }
                stopWatch.Stop();
                return groupParameters;
            } catch {
                // Any failure while building groups yields null rather than a partial list, so
                // callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// Deserializes a DDF schema stream.
        /// </summary>
        /// <param name="doc">A DDF schemed stream as a XDocument.</param>
        /// <returns>DriveDefinition object.</returns>
        internal DriveDefinition GetDriveDefinition(XDocument doc) {

            var rdr = new System.IO.StringReader(doc.ToString());

            var settings = new XmlReaderSettings();

            System.Xml.XmlReader reader = System.Xml.XmlReader.Create(rdr, settings);

            var serializer = new XmlSerializer(typeof(DriveDefinition));

            return (DriveDefinition)serializer.Deserialize(reader);
        }

        //string to int
        /// <summary>
        /// Converts a hex string to an int
        /// </summary>
        /// <param name="hex">The hex string.</param>
        /// <returns>The hex string as an integer.</returns>
        static internal int ParseHexValue(string hex) {
            // int.MaxValue marks empty or unparseable input, so callers cannot tell it from a real
            // 7FFFFFFF.
            var result = int.MaxValue;
            if (String.IsNullOrEmpty(hex)) {
                return result;
            }

            // A trailing "h" suffix is allowed, e.g. "1Fh" gives 31. Only lowercase "h" is
            // removed.
            if (hex.EndsWith("h")) {
                hex = hex.Remove(hex.Length - 1);
            }

            try {
                result = Convert.ToInt32(hex, 16);
            } catch {
            }
            return result;
        }

        /// <summary>
        /// Process a piece of text using Antlr lexer and parser.
        /// </summary>
        /// <param name="text">String containing an equation</param>
        /// <param name="currentParameter">The 'parent' parameter.</param>
        /// <returns>The result of the equation.</returns>
        internal Int16 ProcessParamAntlr(string text, Parameter currentParameter) {

            var lexer = new ParameterAntlrLexer(new ANTLRStringStream(text));
            var tokens = new CommonTokenStream(lexer);

            var parser = new ParameterAntlrParser(tokens);
            parser.SetEvaluator(currentParameter);

            try {
                // Parse or evaluation failures give 0, which is indistinguishable from an
                // expression that evaluates to 0; the result is also truncated to 16 bits.
                return (short)parser.processed_value();
            } catch (Exception) {
            }
            return 0;
        }

        internal bool ProcessConditionAntlr(string text, Parameter currentParameter) {
            var lexer = new ParameterAntlrLexer(new ANTLRStringStream(text));
            var tokens = new CommonTokenStream(lexer);

            var parser = new ParameterAntlrParser(tokens);
            parser.SetEvaluator(currentParameter);

            // Unlike ProcessParamAntlr, errors here are not caught and reach the caller.
            return parser.expr();
        }

        internal string ProcessRangeSelectionAntlr(string text, Parameter currentParameter) {
            var lexer = new ParameterRangeAntlrLexer(new ANTLRStringStream(text));
            var tokens = new CommonTokenStream(lexer);

            var parser = new ParameterRangeAntlrParser(tokens);
            parser.SetEvaluator(currentParameter);

            return parser.range_selection(true);
        }

        public string ProcessUnitSelectionAntlr(string text, Parameter currentParameter) {
            var lexer = new ParameterRangeAntlrLexer(new ANTLRStringStream(text));
            var tokens = new CommonTokenStream(lexer);

            var parser = new ParameterRangeAntlrParser(tokens);
            parser.SetEvaluator(currentParameter);

            return parser.unit_selection(true);
        }

        internal object ProcessParamDisplayAntlr(string text, IParamFormatEvaluator CurrentParameter) {
            var lexer = new ParameterDisplayAntlrLexer(new ANTLRStringStream(text));
            var tokens = new CommonTokenStream(lexer);

            var parser = new ParameterDisplayAntlrParser(tokens);
            parser.SetEvaluator(CurrentParameter);

            return parser.output().o;
        }

    }
}
