// Written for this project in place of the lexer that ANTLR generated from ParameterAntlr.g (not in
// the tree). Token numbers are those of ParameterAntlrParser.tokenNames; the scanning is in
// ParameterLexerBase.

using System.Collections.Generic;
using Antlr.Runtime;

namespace WelriVik.Parameter.Parsers
{
    /// <summary>
    /// Lexer for parameter values, conditions and SET_PARAM_VALUE scripts, e.g.
    /// if (PARAM_VALUE(1, 5).Current == 2 &amp;&amp; IS_KW) { 0x10; } else { SET_PARAM_VALUE(1, 6).Units = "Hz"; 3; }
    /// </summary>
    public class ParameterAntlrLexer : ParameterLexerBase
    {
        /// <summary>
        /// EOF is -1 as in the ANTLR runtime, and real tokens start at 4 because ANTLR 3 keeps 0 to
        /// 3 for its own token types; the parser matches tokens by these numbers, so changing any
        /// of them changes what the parser sees.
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
        public const int TRUE = 26;
        public const int FALSE = 27;
        public const int INT = 28;
        public const int HEX = 29;
        public const int STRING = 30;
        public const int PARAM_INT_MODIFIER = 31;
        public const int PARAM_STRING_MODIFIER = 32;
        public const int COMMENT = 33;
        public const int WS = 34;
        /// <summary>
        /// T__35 to T__46 are the grammar's unnamed literals, and the literals map below is the
        /// only place that says which text each one stands for; for example, T__41 is the two
        /// characters ")." that close PARAM_VALUE(1, 5) before .Current.
        /// </summary>
        public const int T__35 = 35;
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
        public const int T__46 = 46;

        /// <summary>
        /// Maps the text of each fixed token to its type. The dictionary uses the default ordinal
        /// comparer, so keywords such as if and IS_KW match only in the case written here, and a
        /// repeated key would throw when the class is first used. Operators that share a first
        /// character, such as "&lt;", "&lt;&lt;" and "&lt;=", are separate entries.
        /// </summary>
        private static readonly IDictionary<string, int> literals = new Dictionary<string, int> {
            { "||", LOGICAL_OR }, { "&&", LOGICAL_AND }, { "|", BITWISE_OR }, { "&", BITWISE_AND }, { "^", XOR },
            { "==", EQ }, { "!=", NEQ }, { ">", GT }, { "<", LT }, { ">=", GTE }, { "<=", LTE }, { "=", ASSIGN },
            { "+", ADD }, { "-", SUBTRACT }, { "*", MULTIPLY }, { "/", DIVIDE }, { "%", MODULUS },
            { "<<", SHIFT_LEFT }, { ">>", SHIFT_RIGHT }, { "(", LPAREN }, { ")", RPAREN }, { ";", SEMI },
            { "if", T__35 }, { "{", T__36 }, { "}", T__37 }, { "else", T__38 }, { "SET_PARAM_VALUE", T__39 },
            { ",", T__40 }, { ").", T__41 }, { "\"", T__42 }, { "PARAM_VALUE", T__43 }, { "DRIVE_CODE", T__44 },
            { "DRIVE_SUB_CODE", T__45 }, { "IS_KW", T__46 },
        };

        /// <summary>
        /// Builds a lexer that is given no input stream here.
        /// </summary>
        public ParameterAntlrLexer() {
        }

        /// <summary>
        /// Each lexer built this way gets its own RecognizerSharedState, so it keeps its scanning
        /// state apart from any other recognizer's.
        /// </summary>
        public ParameterAntlrLexer(ICharStream input)
            : this(input, new RecognizerSharedState()) {
        }

        public ParameterAntlrLexer(ICharStream input, RecognizerSharedState state)
            : base(input, state) {
        }

        public override string GrammarFileName => "ParameterAntlr.g";

        protected override IDictionary<string, int> Literals => literals;
        protected override int IntType => INT;
        protected override int HexType => HEX;
        protected override int StringType => STRING;
        protected override int WsType => WS;
        protected override int CommentType => COMMENT;
        /// <summary>
        /// Only this lexer names token types for true, false and the int and string parameter
        /// modifiers, because the value grammar has those tokens and the display grammar does not.
        /// </summary>
        protected override int TrueType => TRUE;
        protected override int FalseType => FALSE;
        protected override int IntModifierType => PARAM_INT_MODIFIER;
        protected override int StringModifierType => PARAM_STRING_MODIFIER;
    }
}
