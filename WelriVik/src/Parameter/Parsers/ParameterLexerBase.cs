// Written for this project in place of the lexer half of the ANTLR 3 grammars ParameterAntlr.g,
// ParameterRangeAntlr.g and ParameterDisplayAntlr.g, which are not in the tree (only their parsers
// are). The three lexers share this scanner; each one supplies its parser's token numbers.

using System.Collections.Generic;
using Antlr.Runtime;

namespace WelriVik.Parameter.Parsers
{
    /// <summary>
    /// Scans a DDF expression into the tokens of one of the parameter parsers:
    /// - white space and comments (// to the end of the line, /* ... */) go to the hidden channel;
    /// - operators and punctuation ("||", "&amp;&amp;", "==", "&lt;&lt;", ").", ...) and the keywords
    ///   ('if', 'PARAM_VALUE', 'CURRENT', ...) are matched by spelling, case-sensitive, longest first;
    /// - INT is decimal digits, with a leading '-' where no operand stands before it ("-5", but
    ///   "10-5" is INT SUBTRACT INT); HEX is "0x1F" or "1Fh" (read by DDF_functions.ParseHexValue);
    /// - TRUE and FALSE are the words true and false in any case;
    /// - the word after ")." is the modifier of PARAM_VALUE(group, number).modifier: a
    ///   PARAM_STRING_MODIFIER when = "text" follows it, else a PARAM_INT_MODIFIER;
    /// - between two '"' the whole text is one STRING; any other word is a STRING;
    /// - PARAM_RANGE (range lexer only) is a literal range list outside parentheses, such as
    ///   "0 .. 100, 255", up to the next ';', '{' or '}'.
    /// A character that starts no token is reported and skipped, as a generated lexer does.
    /// </summary>
    public abstract class ParameterLexerBase : Lexer
    {
        private int _parenDepth;
        private bool _inQuote;
        private bool _afterParamClose;
        private bool _afterOperand;

        protected ParameterLexerBase() {
        }

        protected ParameterLexerBase(ICharStream input, RecognizerSharedState state)
            : base(input, state) {
        }

        /// <summary>Operators, punctuation and keywords of the grammar, by spelling.</summary>
        protected abstract IDictionary<string, int> Literals { get; }
        protected abstract int IntType { get; }
        protected abstract int HexType { get; }
        protected abstract int StringType { get; }
        protected abstract int WsType { get; }
        protected abstract int CommentType { get; }
        protected virtual int TrueType => 0;
        protected virtual int FalseType => 0;
        protected virtual int IntModifierType => 0;
        protected virtual int StringModifierType => 0;
        protected virtual int ParamRangeType => 0;

        public override void Reset() {
            base.Reset();
            _parenDepth = 0;
            _inQuote = _afterParamClose = _afterOperand = false;
        }

        public override void mTokens() {
            int c = input.LA(1);
            int type;
            bool hidden = false;

            if (_inQuote && c != '"') {
                while (input.LA(1) != '"' && input.LA(1) != CharStreamConstants.EndOfFile) {
                    input.Consume();
                }
                type = StringType;
            } else if (IsSpace(c)) {
                while (IsSpace(input.LA(1))) {
                    input.Consume();
                }
                type = WsType;
                hidden = true;
            } else if (c == '/' && (input.LA(2) == '/' || input.LA(2) == '*')) {
                ScanComment();
                type = CommentType;
                hidden = true;
            } else if (ParamRangeType != 0 && _parenDepth == 0 && (IsDigit(c) || (c == '-' && IsDigit(input.LA(2))))) {
                ScanRange();
                type = ParamRangeType;
            } else if (IsDigit(c) || (c == '-' && IsDigit(input.LA(2)) && !_afterOperand)) {
                type = ScanNumber();
            } else if (IsWordStart(c)) {
                type = ScanWord();
            } else {
                type = ScanLiteral();
            }

            state.type = type;
            state.channel = hidden ? TokenChannels.Hidden : TokenChannels.Default;
            if (!hidden) {
                Follow(type);
            }
        }

        /// <summary>Keeps the context that the next token depends on.</summary>
        private void Follow(int type) {
            Literals.TryGetValue("(", out int lparen);
            Literals.TryGetValue(")", out int rparen);
            Literals.TryGetValue(").", out int paramClose);
            Literals.TryGetValue("\"", out int quote);

            if (type == lparen) {
                _parenDepth++;
            } else if ((type == rparen || type == paramClose) && _parenDepth > 0) {
                _parenDepth--;
            }
            if (type == quote) {
                _inQuote = !_inQuote;
            }
            _afterParamClose = type == paramClose;
            _afterOperand = type == IntType || type == HexType || type == StringType || type == rparen
                || type == IntModifierType || type == StringModifierType || IsWordStart(Text[0]);
        }

        private void ScanComment() {
            input.Consume();
            if (input.LA(1) == '/') {
                while (input.LA(1) != '\n' && input.LA(1) != '\r' && input.LA(1) != CharStreamConstants.EndOfFile) {
                    input.Consume();
                }
                return;
            }
            input.Consume();
            while (input.LA(1) != CharStreamConstants.EndOfFile && !(input.LA(1) == '*' && input.LA(2) == '/')) {
                input.Consume();
            }
            Match("*/");
        }

        /// <summary>Takes the range text up to its end, leaving trailing white space to WS.</summary>
        private void ScanRange() {
            int length = 0;
            for (int k = 1; ; k++) {
                int c = input.LA(k);
                if (c == ';' || c == '{' || c == '}' || c == CharStreamConstants.EndOfFile) {
                    break;
                }
                if (!IsSpace(c)) {
                    length = k;
                }
            }
            for (int k = 0; k < length; k++) {
                input.Consume();
            }
        }

        private int ScanNumber() {
            if (input.LA(1) == '0' && (input.LA(2) == 'x' || input.LA(2) == 'X') && IsHexDigit(input.LA(3))) {
                input.Consume();
                input.Consume();
                while (IsHexDigit(input.LA(1))) {
                    input.Consume();
                }
                return HexType;
            }
            if (input.LA(1) != '-') {
                // Hex with the 'h' suffix: hex digits from the first digit on, then 'h' ending the word.
                int k = 1;
                while (IsHexDigit(input.LA(k))) {
                    k++;
                }
                if (input.LA(k) == 'h' && !IsWordPart(input.LA(k + 1))) {
                    for (int i = 0; i < k; i++) {
                        input.Consume();
                    }
                    return HexType;
                }
            }
            input.Consume();
            while (IsDigit(input.LA(1))) {
                input.Consume();
            }
            return IntType;
        }

        private int ScanWord() {
            while (IsWordPart(input.LA(1))) {
                input.Consume();
            }
            string word = Text;
            if (_afterParamClose && IntModifierType != 0) {
                return FollowedByStringAssignment() ? StringModifierType : IntModifierType;
            }
            if (Literals.TryGetValue(word, out int literal)) {
                return literal;
            }
            if (TrueType != 0 && string.Equals(word, "true", System.StringComparison.OrdinalIgnoreCase)) {
                return TrueType;
            }
            if (FalseType != 0 && string.Equals(word, "false", System.StringComparison.OrdinalIgnoreCase)) {
                return FalseType;
            }
            return StringType;
        }

        /// <summary>True when the input goes on with = "..." (an assignment of text).</summary>
        private bool FollowedByStringAssignment() {
            int k = 1;
            while (IsSpace(input.LA(k))) {
                k++;
            }
            if (input.LA(k) != '=' || input.LA(k + 1) == '=') {
                return false;
            }
            k++;
            while (IsSpace(input.LA(k))) {
                k++;
            }
            return input.LA(k) == '"';
        }

        private int ScanLiteral() {
            for (int length = 2; length >= 1; length--) {
                string spelling = "";
                for (int k = 1; k <= length; k++) {
                    int c = input.LA(k);
                    if (c == CharStreamConstants.EndOfFile) {
                        break;
                    }
                    spelling += (char)c;
                }
                if (spelling.Length == length && Literals.TryGetValue(spelling, out int type)) {
                    Match(spelling);
                    return type;
                }
            }
            throw new NoViableAltException("", 0, 0, input);
        }

        private static bool IsSpace(int c) => c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '\f';
        private static bool IsDigit(int c) => c >= '0' && c <= '9';
        private static bool IsHexDigit(int c) => IsDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
        private static bool IsWordStart(int c) => c == '_' || (c > 0 && char.IsLetter((char)c));
        private static bool IsWordPart(int c) => IsWordStart(c) || IsDigit(c);
    }
}
