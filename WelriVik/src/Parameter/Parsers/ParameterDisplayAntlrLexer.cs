// Written for this project in place of the lexer that ANTLR generated from ParameterDisplayAntlr.g
// (not in the tree). Token numbers are those of ParameterDisplayAntlrParser.tokenNames; the scanning
// is in ParameterLexerBase.

using System.Collections.Generic;
using Antlr.Runtime;

namespace WelriVik.Parameter.Parsers
{
    /// <summary>
    /// Lexer for display format specifiers, e.g. CURRENT(0) &gt;&gt; 8, ABS(CURRENT(1)) / 10,
    /// LOOKUP(SYMBOL(0)) or driveDescription.
    /// </summary>
    public class ParameterDisplayAntlrLexer : ParameterLexerBase
    {
        /// <summary>
        /// These numbers belong to the display grammar and differ from ParameterAntlrLexer's; for
        /// example, INT is 24 here and 28 there, so tokens from one lexer cannot be handed to the
        /// other's parser.
        /// </summary>
        public const int EOF = -1;
        public const int BITWISE_OR = 4;
        public const int BITWISE_AND = 5;
        public const int XOR = 6;
        public const int EQ = 7;
        public const int NEQ = 8;
        public const int GT = 9;
        public const int LT = 10;
        public const int GTE = 11;
        public const int LTE = 12;
        public const int ASSIGN = 13;
        public const int ADD = 14;
        public const int SUBTRACT = 15;
        public const int MULTIPLY = 16;
        public const int DIVIDE = 17;
        public const int MODULUS = 18;
        public const int SHIFT_LEFT = 19;
        public const int SHIFT_RIGHT = 20;
        public const int LPAREN = 21;
        public const int RPAREN = 22;
        public const int SEMI = 23;
        public const int INT = 24;
        public const int HEX = 25;
        public const int STRING = 26;
        public const int COMMENT = 27;
        public const int WS = 28;
        /// <summary>
        /// T__29 to T__37 are the display grammar's unnamed literals, which are the keywords listed
        /// last in the map below, such as CURRENT, LOOKUP and DRIVE_CODE.
        /// </summary>
        public const int T__29 = 29;
        public const int T__30 = 30;
        public const int T__31 = 31;
        public const int T__32 = 32;
        public const int T__33 = 33;
        public const int T__34 = 34;
        public const int T__35 = 35;
        public const int T__36 = 36;
        public const int T__37 = 37;

        /// <summary>
        /// Unlike the value lexer's map, this one has no "||", "&amp;&amp;", if, else,
        /// SET_PARAM_VALUE or PARAM_VALUE entries. Keys are matched with case, so
        /// "driveDescription" must be written with that exact capitalisation, and "CURRENT" must be
        /// written in capitals.
        /// </summary>
        private static readonly IDictionary<string, int> literals = new Dictionary<string, int> {
            { "|", BITWISE_OR }, { "&", BITWISE_AND }, { "^", XOR }, { "==", EQ }, { "!=", NEQ }, { ">", GT },
            { "<", LT }, { ">=", GTE }, { "<=", LTE }, { "=", ASSIGN }, { "+", ADD }, { "-", SUBTRACT },
            { "*", MULTIPLY }, { "/", DIVIDE }, { "%", MODULUS }, { "<<", SHIFT_LEFT }, { ">>", SHIFT_RIGHT },
            { "(", LPAREN }, { ")", RPAREN }, { ";", SEMI },
            { "driveDescription", T__29 }, { "CURRENT", T__30 }, { "MAX", T__31 }, { "MIN", T__32 },
            { "BOUNDARY", T__33 }, { "SYMBOL", T__34 }, { "ABS", T__35 }, { "LOOKUP", T__36 }, { "DRIVE_CODE", T__37 },
        };

        public ParameterDisplayAntlrLexer() {
        }

        /// <summary>
        /// A fresh RecognizerSharedState for each lexer keeps its scanning state apart from any
        /// other recognizer's.
        /// </summary>
        public ParameterDisplayAntlrLexer(ICharStream input)
            : this(input, new RecognizerSharedState()) {
        }

        public ParameterDisplayAntlrLexer(ICharStream input, RecognizerSharedState state)
            : base(input, state) {
        }

        public override string GrammarFileName => "ParameterDisplayAntlr.g";

        /// <summary>
        /// The true, false and modifier token types are not overridden here, because the display
        /// grammar's token list has no such tokens.
        /// </summary>
        protected override IDictionary<string, int> Literals => literals;
        protected override int IntType => INT;
        protected override int HexType => HEX;
        protected override int StringType => STRING;
        protected override int WsType => WS;
        protected override int CommentType => COMMENT;
    }
}
