using System;
using System.Linq;
using System.Transactions;
using System.Xml.Serialization;
using WelriVik.Helpers;
using WelriVik.optibus;
using WelriVik.Screens;

namespace WelriVik
{
    namespace Parameter
    {

        /// <summary> ''' Delegate is declared as a container for indexer modifications</summary>
        public delegate void CompositeValueChanged(object sender, EventArgs e);

        /// <summary> ''' This interface is designed so that the UI can work in an abstraction of a layer
        ///     ''' removed from the underlying data mechanism. For example a  __ at the moment would
        ///     ''' expect to have read/write communications with a data source, however it should be able
        ///     ''' to seamlessly marry up to a more internal data class such as the one at the moment
        ///     ''' that is being called 'ParameterSets'
        ///     ''' </summary>
        public interface IParamEvaluator
        {

            #region Functions And Subs

            /// <summary>
            ///     ''' Get method based on GFD
            ///     ''' </summary>
            ///     ''' <param name="group"></param>
            ///     ''' <param name="param"></param>
            ///     ''' <param name="modifier"></param>
            ///     ''' <returns></returns>
            ///     ''' <remarks></remarks>
            int ParamValue(int group, int param, string modifier);

            /// <summary>
            ///     ''' Set method based on GFD
            ///     ''' </summary>
            ///     ''' <param name="group"></param>
            ///     ''' <param name="param"></param>
            ///     ''' <param name="modifier"></param>
            ///     ''' <param name="value"></param>
            ///     ''' <remarks></remarks>
            void SetParamValue(int group, int param, string modifier, int value);

            /// <summary>
            ///     ''' Set method based on GFD
            ///     ''' </summary>
            ///     ''' <param name="group"></param>
            ///     ''' <param name="param"></param>
            ///     ''' <param name="modifier"></param>
            ///     ''' <param name="value"></param>
            ///     ''' <remarks></remarks>
            void SetParamValue(int group, int param, string modifier, string value);

            /// <summary>
            ///     ''' Returns wether parameter source is KW
            ///     ''' </summary>
            ///     ''' <returns></returns>
            ///     ''' <remarks></remarks>
            bool IsKw();

            #endregion

            #region Properties

            /// <summary>
            /// Get-only here; code holding only this interface can read the drive code but not
            /// change it.
            /// </summary>
            int DriveCode { get; }

            /// <summary>
            /// Declared only on this interface, so code holding just IParamFormatEvaluator cannot
            /// reach the sub code.
            /// </summary>
            int DriveSubCode { get; }
            #endregion
        }

        /// <summary>
        ///     ''' This interface allows the underlying data provider to format values without
        ///     ''' a requirement for the UI to know anything about the data it is manipulating/providing, eg
        ///     ''' the UI developer doesn't need to get into the num, denom, offset nature of a servo parameter. For
        ///     ''' such a parameter the UI developer merely needs to care whether the result is neative or positive
        ///     ''' and does not need to get involved in calling multiple functions get the vital bits of info required
        ///     ''' to resolve a number.
        ///     ''' </summary>
        public interface IParamFormatEvaluator
        {

            #region Functions And Subs

            /// <summary>
            ///     ''' Get index provided by the GetSymbol() implementation.
            ///     ''' </summary>
            ///     ''' <param name="subIndex"></param>
            ///     ''' <returns></returns>
            int GetCurrentValue(int subIndex);

            /// <summary>
            ///     ''' Maximum index provided by the GetSymbol() implementation.
            ///     ''' For example 1 can have a maximum of 11 different symbols.
            ///     ''' So this call would return 11.
            ///     ''' </summary>
            ///     ''' <param name="subIndex"></param>
            ///     ''' <returns></returns>
            int GetMax(int subIndex);

            /// <summary>
            ///     ''' Minimum index provided by the GetSymbol() implementation.  Essentially this function
            ///     ''' provides backwards compatability for OptiPC, as well as providing a malleable interface.
            ///     ''' For example if we transfer 8 binary params to OptiStick in normal hex format, but provide
            ///     ''' 16 parameters to OptiStick, and create by controlling low/high - then the function will return
            ///     ''' 16, unless the subIndex is between 7 and 15 in which case it will return zero.
            ///     ''' </summary>
            ///     ''' <param name="subIndex"></param>
            ///     ''' <returns></returns>
            int GetMin(int subIndex);

            /// <summary>
            ///     ''' Method has been updated for ver 1.2 optistick to change the value of 0xD0 parameter, as such
            ///     ''' it will need to provide a unique path through any string lookups such that there
            ///     ''' is a dependency on the current 0xD0 parameter value as well as the fact that some
            ///     ''' results that are KW-125 ONLY should not be provided by the lookup.  As such this function
            ///     ''' should somehow internally get access to the '0 parameter.  And the reason KW-125 can't have
            ///     ''' values is because currently the 0xD0 can't be changed in the KW-125 and its value is 'hard coded'
            ///     ''' to 6 - which is a SpeedIndex - which is the only value supported and be result in a list.
            ///     ''' </summary>
            ///     ''' <param name="subIndex"></param>
            ///     ''' <returns></returns>
            int GetBoundary(int subIndex);

            /// <summary>
            ///     ''' Gets symbol for a subIndex
            ///     ''' </summary>
            ///     ''' <param name="subIndex"></param>
            ///     ''' <returns></returns>
            int GetSymbol(int subIndex);

            /// <summary>
            ///     ''' Returns the string associated with the lookupIndex.  Essentially returns
            ///     ''' a chunk of text straight away, rather than requiring the remote system to 'guess'
            ///     ''' the step value between high and low (as was the case in GetIndex).  Useful for 'pausable'
            ///     ''' parameters as a pause will cease the mathematical progression implied by the 'GetIndex' call.
            ///     ''' Called by the view where its attempting to list all choices.
            ///     ''' </summary>
            ///     ''' <param name="lookupIndex"></param>
            ///     ''' <returns></returns>
            string Lookup(int lookupIndex);

            /// <summary>
            ///     ''' Returns the absolute value, for example REV will show as FWD
            ///     ''' </summary>
            ///     ''' <param name="val"></param>
            ///     ''' <returns></returns>
            int GetAbsResult(int val);

            #endregion

            #region Properties

            /// <summary>
            /// Same name and type as IParamEvaluator.DriveCode, so one public property on a class
            /// implementing both interfaces serves both; explicit implementations are needed if the
            /// two must return different values.
            /// </summary>
            int DriveCode { get; }

            string DriveDescription { get; }
            #endregion
        }
    }
}
