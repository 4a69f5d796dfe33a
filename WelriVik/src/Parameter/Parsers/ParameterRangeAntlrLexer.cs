// Written for this project in place of the lexer that ANTLR generated from ParameterRangeAntlr.g
// (not in the tree). Token numbers are those of ParameterRangeAntlrParser.tokenNames; the scanning
// is in ParameterLexerBase.

using System.Collections.Generic;
using Antlr.Runtime;

namespace WelriVik.Parameter.Parsers
{
    /// <summary>
    /// Lexer for range and unit selections, e.g.
    /// if (DRIVE_CODE == 3 || IS_KW) { 0 .. 100, 255; } else { 0 .. 50; }   or   if (IS_KW) { kW; } else { HP; }
    /// Outside parentheses a text that starts with a digit or '-' is one PARAM_RANGE.
    /// </summary>
    public class ParameterRangeAntlrLexer : ParameterLexerBase
    {
        /// <summary>
        /// The value -1 is ANTLR's end of input, the same value the base scanner tests as
        /// CharStreamConstants.EndOfFile; real token numbers start at 4.
        /// </summary>
        public const int EOF = -1;
        public const int LOGICAL_OR = 4;
        public const int LOGICAL_AND = 5;
        public const int BITWISE_OR = 6;
        public const int BITWISE_AND = 7;
        public const int XOR = 8;
        public const int EQ = 9;
        public const int NEQ = 10;
        public const int GT = 11;
        public const int LT = 12;
        public const int GTE = 13;
        public const int LTE = 14;
        public const int ASSIGN = 15;
        public const int ADD = 16;
        public const int SUBTRACT = 17;
        public const int MULTIPLY = 18;
        public const int DIVIDE = 19;
        public const int MODULUS = 20;
        public const int SHIFT_LEFT = 21;
        public const int SHIFT_RIGHT = 22;
        public const int LPAREN = 23;
        public const int RPAREN = 24;
        public const int SEMI = 25;
        /// <summary>
        /// PARAM_RANGE is only produced outside parentheses: in "if (IS_KW) { 0 .. 100, 255; }" the
        /// text "0 .. 100, 255" becomes one token ending before the ';', while inside "(DRIVE_CODE
        /// == 3)" the 3 is an INT.
        /// </summary>
        public const int PARAM_RANGE = 26;
        public const int STRING = 27;
        public const int TRUE = 28;
        public const int FALSE = 29;
        public const int INT = 30;
        public const int HEX = 31;
        public const int PARAM_INT_MODIFIER = 32;
        public const int PARAM_STRING_MODIFIER = 33;
        public const int COMMENT = 34;
        public const int WS = 35;
        /// <summary>
        /// T__36 to T__45 are the grammar's quoted words and marks, given their spellings only in
        /// the literals table below.
        /// </summary>
        public const int T__36 = 36;
        public const int T__37 = 37;
        public const int T__38 = 38;
        public const int T__39 = 39;
        public const int T__40 = 40;
        public const int T__41 = 41;
        public const int T__42 = 42;
        public const int T__43 = 43;
        public const int T__44 = 44;
        public const int T__45 = 45;

        /// <summary>
        /// Marks are looked up two characters first, so "&lt;=" wins over "&lt;", "||" over "|" and
        /// ")." over ")". Keywords match only as whole words and case-sensitive, so "iffy" or "If"
        /// is a STRING. The base class also looks up "(", ")" and ")." here to count parenthesis
        /// depth, which decides where PARAM_RANGE may start, so those entries must stay.
        /// </summary>
        private static readonly IDictionary<string, int> literals = new Dictionary<string, int> {
            { "||", LOGICAL_OR }, { "&&", LOGICAL_AND }, { "|", BITWISE_OR }, { "&", BITWISE_AND }, { "^", XOR },
            { "==", EQ }, { "!=", NEQ }, { ">", GT }, { "<", LT }, { ">=", GTE }, { "<=", LTE }, { "=", ASSIGN },
            { "+", ADD }, { "-", SUBTRACT }, { "*", MULTIPLY }, { "/", DIVIDE }, { "%", MODULUS },
            { "<<", SHIFT_LEFT }, { ">>", SHIFT_RIGHT }, { "(", LPAREN }, { ")", RPAREN }, { ";", SEMI },
            { "if", T__36 }, { "{", T__37 }, { "}", T__38 }, { "else", T__39 }, { "PARAM_VALUE", T__40 },
            { ",", T__41 }, { ").", T__42 }, { "DRIVE_CODE", T__43 }, { "DRIVE_SUB_CODE", T__44 }, { "IS_KW", T__45 },
        };

        public ParameterRangeAntlrLexer() {
        }

        public ParameterRangeAntlrLexer(ICharStream input)
            : this(input, new RecognizerSharedState()) {
        }

        /// <summary>
        /// mTokens in the base class writes each token's type and channel into this shared state.
        /// </summary>
        public ParameterRangeAntlrLexer(ICharStream input, RecognizerSharedState state)
            : base(input, state) {
        }

        public override string GrammarFileName => "ParameterRangeAntlr.g";

        protected override IDictionary<string, int> Literals => literals;
        protected override int IntType => INT;
        protected override int HexType => HEX;
        protected override int StringType => STRING;
        protected override int WsType => WS;
        protected override int CommentType => COMMENT;
        /// <summary>
        /// Type numbers above 0 switch on the base class's optional scanning: true and false in any
        /// case, and the modifier word after ")." as a PARAM_INT_MODIFIER or PARAM_STRING_MODIFIER.
        /// </summary>
        protected override int TrueType => TRUE;
        protected override int FalseType => FALSE;
        protected override int IntModifierType => PARAM_INT_MODIFIER;
        protected override int StringModifierType => PARAM_STRING_MODIFIER;
        /// <summary>
        /// The range test runs before the number test, so outside parentheses even "0x1F" or "-5"
        /// is a PARAM_RANGE, never HEX or INT.
        /// </summary>
        protected override int ParamRangeType => PARAM_RANGE;
    }
}
