/*
 * Parses a token stream holding a parameter display expression and works out its result during the
 * parse, giving an integer, a description string or a looked-up string. output picks one of the
 * three forms from the first token. The integer form descends through one method per precedence
 * level, from '|' down to single operands, and each level passes its value and its tree fragment
 * back to its caller. Operands for CURRENT, MAX, MIN, BOUNDARY, SYMBOL, ABS, LOOKUP and
 * driveDescription are answered by the evaluator given to SetEvaluator, so that call must come
 * before parsing. Each rule catches its own recognition errors, reports them, resynchronizes and
 * returns an error tree.
 */
using System.Collections.Generic;
using System.Linq;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using IList 		= System.Collections.IList;
using ArrayList 	= System.Collections.ArrayList;
using IDictionary	= System.Collections.IDictionary;
using Hashtable 	= System.Collections.Hashtable;

namespace WelriVik.Parameter.Parsers
{
/// <summary>
/// One instance reads one token stream. The evaluator and the tree adaptor are instance fields
/// shared by every rule call made on that instance, so a change to either affects all later parses.
/// </summary>
public class ParameterDisplayAntlrParser : Parser {
    /// <summary>
    /// Each token type equals the index of its display name in tokenNames. For example, BITWISE_AND
    /// is 5 and tokenNames[5] is "BITWISE_AND". The T__ types are the quoted keywords, T__29
    /// through T__37, in the order they appear there.
    /// </summary>
    public const int BITWISE_AND = 5;
    public const int LT = 10;
    public const int T__29 = 29;
    public const int XOR = 6;
    public const int GTE = 11;
    public const int BITWISE_OR = 4;
    public const int INT = 24;
    public const int SUBTRACT = 15;
    /// <summary>
    /// LA(1) reports -1 once the stream is exhausted. No alternative of output lists it, so an
    /// empty input reaches the NoViableAltException branch, and output returns with o still null.
    /// </summary>
    public const int EOF = -1;
    public const int SEMI = 23;
    public const int LTE = 12;
    public const int LPAREN = 21;
    public const int SHIFT_LEFT = 19;
    public const int T__30 = 30;
    public const int RPAREN = 22;
    public const int T__31 = 31;
    public const int T__32 = 32;
    public const int WS = 28;
    public const int SHIFT_RIGHT = 20;
    public const int T__33 = 33;
    public const int NEQ = 8;
    public const int T__34 = 34;
    public const int T__35 = 35;
    public const int T__36 = 36;
    public const int MULTIPLY = 16;
    public const int T__37 = 37;
    public const int HEX = 25;
    public const int MODULUS = 18;
    public const int ASSIGN = 13;
    public const int GT = 9;
    public const int EQ = 7;
    public const int COMMENT = 27;
    public const int DIVIDE = 17;
    public const int STRING = 26;
    public const int ADD = 14;

    /// <summary>
    /// Supplies every value that comes from outside the expression text. It is null until
    /// SetEvaluator is called. The rules use it directly, so any parse that reaches one of the
    /// keyword forms needs it set first.
    /// </summary>
    private IParamFormatEvaluator evaluator;

    /// <summary>
    /// Starts with a fresh RecognizerSharedState. That object holds the follow stack index _fsp and
    /// the error-recovery flags that every rule below reads and updates.
    /// </summary>
    public ParameterDisplayAntlrParser(ITokenStream input)
    	: this(input, new RecognizerSharedState()) {
    }
		/// <summary>
		/// Builds every node the rules return. It defaults to CommonTreeAdaptor and can be replaced
		/// through TreeAdaptor before parsing; rules called after the change build their nodes with
		/// the new adaptor.
		/// </summary>
		protected ITreeAdaptor adaptor = new CommonTreeAdaptor();
	private DDF_functions ddf_function = new DDF_functions();

    /// <summary>
    /// The base Parser keeps the stream and the state as input and state, which each rule below
    /// reads for lookahead, matching and follow-set bookkeeping.
    /// </summary>
    public ParameterDisplayAntlrParser(ITokenStream input, RecognizerSharedState state)
    	: base(input, state) {
        // The method body is empty, since each decision in this class is made from one token of
        // lookahead.
        InitializeCyclicDFAs();
    }

    /// <summary>
    /// Replacing the adaptor between parses changes the node type of trees built afterwards. Trees
    /// already returned keep the nodes they were built with.
    /// </summary>
    public ITreeAdaptor TreeAdaptor
    {
        get { return adaptor; }
        set {
    	    this.adaptor = value;
    	}
    }

    /// <summary>
    /// The base recognizer indexes this array by token type when it names tokens in error messages.
    /// The array and the constants above must therefore stay in the same order.
    /// </summary>
    override public string[] TokenNames {
		get { return ParameterDisplayAntlrParser.tokenNames; }
    }

    /// <summary>
    /// A fixed name the base recognizer can show in messages; no rule in this class reads it.
    /// </summary>
    override public string GrammarFileName {
		get { return "ParameterDisplayAntlr.g";}
    }


   	/// <summary>
   	/// The evaluator is kept for every later parse until it is replaced. It must be set before
   	/// output() or any rule reaches a keyword form that reads it; otherwise that rule has nothing
   	/// to call.
   	/// </summary>
   	public void SetEvaluator(IParamFormatEvaluator e)
   	{
   		evaluator = e;
   	}
   	
	/// <summary>
	/// Takes the trace text assembled at each step and does nothing with it. The string
	/// concatenation at each call site still runs before the call.
	/// </summary>
	private void DebugInfo(string s)
	{
	}


    /// <summary>
    /// Result of output. o holds a boxed int for the numeric form, or a string for the description
    /// and lookup forms, so callers must check its runtime type before using it. Tree holds the
    /// node for the tokens consumed.
    /// </summary>
    public class output_return : ParserRuleReturnScope<IToken> {
        public object o;
        private object tree;
       	public object Tree
       	{
       	    get { return tree; }
       	    set { tree = value; }
       	}
    };

    // $ANTLR start "output"
    // ParameterDisplayAntlr.g:39:1: output returns [object o] : ( numeric | driveDescription | lookup );
    public ParameterDisplayAntlrParser.output_return output() {
        // A new return object is made on every call, so its fields start at their defaults. If an
        // error stops the rule before an assignment, the field keeps that default; o stays null
        // here.
        ParameterDisplayAntlrParser.output_return retval = new ParameterDisplayAntlrParser.output_return();
        // LT(1) is the next unread token and becomes Start. Together with Stop it bounds the token
        // range recorded on the tree.
        retval.Start = input.LT(1);

        // root_0 collects this rule's child nodes. Whichever alternative is chosen first sets it
        // to an empty list node.
        object root_0 = null;

        ParameterDisplayAntlrParser.numeric_return numeric1 = default(ParameterDisplayAntlrParser.numeric_return);

        ParameterDisplayAntlrParser.driveDescription_return driveDescription2 = default(ParameterDisplayAntlrParser.driveDescription_return);

        ParameterDisplayAntlrParser.lookup_return lookup3 = default(ParameterDisplayAntlrParser.lookup_return);



        try {
            // ParameterDisplayAntlr.g:40:2: ( numeric | driveDescription | lookup )
            int alt1 = 3;
            // Picks the form from the next token without consuming it. 'driveDescription' leads to
            // alternative 2, 'LOOKUP' to alternative 3, and any token that can begin a numeric
            // operand to alternative 1. Because '(' leads to numeric, a LOOKUP can only be the
            // whole expression and never sits inside parentheses or an operator.
            switch ( input.LA(1) ) {
            	case T__29:
            		{
            		alt1 = 2;
            		}
            		break;
            	// These eleven token types match exactly the first tokens numericAtom accepts,
            	// since every numeric expression starts with an operand. Adding a new operand form
            	// means listing its token in both places.
            	case INT:
            	case HEX:
            	case T__30:
            	case T__31:
            	case T__32:
            	case T__33:
            	case T__34:
            	case T__35:
            	case LPAREN:
            	case STRING:
            	case T__37:
            		{
            		alt1 = 1;
            		}
            		break;
            	case T__36:
            		{
            		alt1 = 3;
            		}
            		break;
            	// Any other first token throws here, including EOF for empty input or an operator
            	// such as '+' at the start. The catch below in this same method reports it, and o
            	// remains null.
            	default:
            	    NoViableAltException nvae_d1s0 =
            	        new NoViableAltException("", 1, 0, input);

            	    throw nvae_d1s0;
            }

            switch (alt1) 
            {
                case 1 :
                    // ParameterDisplayAntlr.g:40:4: numeric
                    {
                    	// Nil gives an empty list node, so the subrule's tree can be attached as
                    	// an ordinary child.
                    	root_0 = (object)adaptor.Nil();

                    	// PushFollow records which tokens may follow numeric at this point, and
                    	// error recovery inside numeric uses that record. The state._fsp-- right
                    	// after the call pops it again. The push and the pop must stay paired, or
                    	// later recoveries would read the wrong follow set.
                    	PushFollow(FOLLOW_numeric_in_output284);
                    	numeric1 = numeric();
                    	state._fsp--;

                    	// The child tree is added even when numeric ended in an error, so an error
                    	// node can sit inside a normal tree.
                    	adaptor.AddChild(root_0, numeric1.Tree);
                    	// The int result is boxed into o. With input 2 + 3 * 4, o ends up as a
                    	// boxed 14.
                    	retval.o = (numeric1 != null ? numeric1.value : default(int)); DebugInfo("numeric " + (numeric1 != null ? numeric1.value : default(int)).ToString());
                    }
                    break;
                case 2 :
                    // ParameterDisplayAntlr.g:41:4: driveDescription
                    {
                    	root_0 = (object)adaptor.Nil();

                    	PushFollow(FOLLOW_driveDescription_in_output296);
                    	driveDescription2 = driveDescription();
                    	state._fsp--;

                    	adaptor.AddChild(root_0, driveDescription2.Tree);
                    	// desc is whatever the evaluator's DriveDescription gave, passed on
                    	// unchanged, so o may be any string the evaluator returns, null included.
                    	retval.o = (driveDescription2 != null ? driveDescription2.desc : default(string));
                    }
                    break;
                case 3 :
                    // ParameterDisplayAntlr.g:42:4: lookup
                    {
                    	root_0 = (object)adaptor.Nil();

                    	PushFollow(FOLLOW_lookup_in_output308);
                    	lookup3 = lookup();
                    	state._fsp--;

                    	adaptor.AddChild(root_0, lookup3.Tree);
                    	// The string comes from evaluator.Lookup applied to the integer inside the
                    	// parentheses.
                    	retval.o = (lookup3 != null ? lookup3.value : default(string));
                    }
                    break;

            }
            // Stop is the last consumed token, since LT(-1) looks one token back. output does not
            // demand EOF, so tokens after a complete expression stay unread without an error. For
            // input 1 2, numeric stops after 1 and o is a boxed 1.
            retval.Stop = input.LT(-1);

            	// RulePostProcessing reduces a list root that has one child to that child, and a
            	// list root with no children to null. A plain operand therefore does not gain an
            	// extra list level.
            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	// Records the start and stop token indexes on the tree, so a caller can map the
            	// node back to its text.
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

        }
        catch (RecognitionException re) {
            // Reports the error through the base recognizer. While the recognizer is still
            // recovering from an earlier error, further reports are suppressed until a token
            // matches again.
            ReportError(re);
            // Recover skips tokens until it reaches one in the combined follow sets on the stack,
            // so that the caller can continue parsing.
            Recover(input,re);
    	// The error node spans from Start to the last consumed token. Value fields assigned before
    	// the failure keep the values they had then.
    	retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), re);

        }
        finally {
        }
        return retval;
    }

    /// <summary>
    /// Result of driveDescription. Only output reads desc, and it copies desc into o.
    /// </summary>
    public class driveDescription_return : ParserRuleReturnScope<IToken> {
        public string desc;
        private object tree;
       	public object Tree
       	{
       	    get { return tree; }
       	    set { tree = value; }
       	}
    };

    // $ANTLR start "driveDescription"
    // ParameterDisplayAntlr.g:45:1: driveDescription returns [string desc] : 'driveDescription' ;
    public ParameterDisplayAntlrParser.driveDescription_return driveDescription() {
        // Matches the single 'driveDescription' keyword and takes the text from the evaluator.
        // This form takes no arguments and no operators.
        ParameterDisplayAntlrParser.driveDescription_return retval = new ParameterDisplayAntlrParser.driveDescription_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken string_literal4 = default(IToken);

        object string_literal4_tree = default(object);

        try {
            // ParameterDisplayAntlr.g:46:2: ( 'driveDescription' )
            // ParameterDisplayAntlr.g:46:4: 'driveDescription'
            {
            	root_0 = (object)adaptor.Nil();

            	// Match consumes the next token when its type is T__29. If the type differs, the
            	// base recognizer first tries single-token deletion or insertion, and it throws a
            	// RecognitionException only when neither works; that exception lands in the catch
            	// below.
            	string_literal4=(IToken)Match(input,T__29,FOLLOW_29_in_driveDescription326); 
            	string_literal4_tree = (object)adaptor.Create(string_literal4);
            	adaptor.AddChild(root_0, string_literal4_tree);

            	// The evaluator is read only after the keyword has matched, so a mismatch leaves
            	// desc null.
            	retval.desc = evaluator.DriveDescription; DebugInfo("description ");

            }

            retval.Stop = input.LT(-1);

            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

        }
        catch (RecognitionException re) {
            ReportError(re);
            Recover(input,re);
    	retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), re);

        }
        finally {
        }
        return retval;
    }

    /// <summary>
    /// Result of numeric. value is a 32-bit int, and in C#'s default unchecked context overflow
    /// wraps: 2147483647 + 1 gives -2147483648.
    /// </summary>
    public class numeric_return : ParserRuleReturnScope<IToken> {
        public int value;
        private object tree;
       	public object Tree
       	{
       	    get { return tree; }
       	    set { tree = value; }
       	}
    };

    // $ANTLR start "numeric"
    // ParameterDisplayAntlr.g:49:1: numeric returns [int value] : numeric_or ;
    public ParameterDisplayAntlrParser.numeric_return numeric() {
        // The single entry into the arithmetic levels, used by output, ABS, parentheses and
        // LOOKUP. It delegates to numeric_or, the loosest level, and copies that level's value
        // out.
        ParameterDisplayAntlrParser.numeric_return retval = new ParameterDisplayAntlrParser.numeric_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        ParameterDisplayAntlrParser.numeric_or_return numeric_or5 = default(ParameterDisplayAntlrParser.numeric_or_return);



        try {
            // ParameterDisplayAntlr.g:50:2: ( numeric_or )
            // ParameterDisplayAntlr.g:50:4: numeric_or
            {
            	root_0 = (object)adaptor.Nil();

            	PushFollow(FOLLOW_numeric_or_in_numeric347);
            	numeric_or5 = numeric_or();
            	state._fsp--;

            	adaptor.AddChild(root_0, numeric_or5.Tree);
            	// The value is copied only after numeric_or returns. If numeric_or stopped on an
            	// error, this copies whatever partial value it had reached.
            	retval.value = (numeric_or5 != null ? numeric_or5.value : default(int)); DebugInfo("numeric " + (numeric_or5 != null ? numeric_or5.value : default(int)).ToString());

            }

            retval.Stop = input.LT(-1);

            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

        }
        catch (RecognitionException re) {
            ReportError(re);
            Recover(input,re);
    	retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), re);

        }
        finally {
        }
        return retval;
    }

    /// <summary>
    /// Result of numeric_or; value holds the running OR of all the operands parsed so far.
    /// </summary>
    public class numeric_or_return : ParserRuleReturnScope<IToken> {
        public int value;
        private object tree;
       	public object Tree
       	{
       	    get { return tree; }
       	    set { tree = value; }
       	}
    };

    // $ANTLR start "numeric_or"
    // ParameterDisplayAntlr.g:53:1: numeric_or returns [int value] : e= numeric_xor (BITWISE_OR t= numeric_xor )* ;
    public ParameterDisplayAntlrParser.numeric_or_return numeric_or() {
        // Joins numeric_xor operands with '|' at the loosest precedence, so XOR, AND, shifts and
        // arithmetic all bind tighter. For 1 | 2 & 3, the right operand is 2 & 3 = 2, and 1 | 2
        // gives 3.
        ParameterDisplayAntlrParser.numeric_or_return retval = new ParameterDisplayAntlrParser.numeric_or_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken BITWISE_OR6 = default(IToken);
        ParameterDisplayAntlrParser.numeric_xor_return e = default(ParameterDisplayAntlrParser.numeric_xor_return);

        ParameterDisplayAntlrParser.numeric_xor_return t = default(ParameterDisplayAntlrParser.numeric_xor_return);


        object BITWISE_OR6_tree=default(object);

        try {
            // ParameterDisplayAntlr.g:54:2: (e= numeric_xor (BITWISE_OR t= numeric_xor )* )
            // ParameterDisplayAntlr.g:54:4: e= numeric_xor (BITWISE_OR t= numeric_xor )*
            {
            	root_0 = (object)adaptor.Nil();

            	PushFollow(FOLLOW_numeric_xor_in_numeric_or369);
            	e = numeric_xor();
            	state._fsp--;

            	adaptor.AddChild(root_0, e.Tree);
            	// Seeds the running value with the first operand. If no '|' follows, this is the
            	// rule's whole result.
            	retval.value = (e != null ? e.value : default(int));
            	// ParameterDisplayAntlr.g:55:4: ( BITWISE_OR t= numeric_xor )*
            	for ( ;; ) {
            	    // Each pass takes one more operand only if the next token is BITWISE_OR. Any
            	    // other token, such as ')', EOF or a token that belongs to no rule, ends the
            	    // loop without being consumed.
            	    int alt2 = 2;
            	    int LA2_0 = input.LA(1);

            	    if ( (LA2_0 == BITWISE_OR) ) {
            	        alt2 = 1;
            	    }


            	    switch (alt2) 
            		{
            			case 1 :
            			    // ParameterDisplayAntlr.g:55:5: BITWISE_OR t= numeric_xor
            			    {
            			    	// The operator token becomes a sibling node between the two
            			    	// operand trees. The result is a flat sequence under the list
            			    	// root, not a nested operator node.
            			    	BITWISE_OR6=(IToken)Match(input,BITWISE_OR,FOLLOW_BITWISE_OR_in_numeric_or377); 
            			    	BITWISE_OR6_tree = (object)adaptor.Create(BITWISE_OR6);
            			    	adaptor.AddChild(root_0, BITWISE_OR6_tree);

            			    	PushFollow(FOLLOW_numeric_xor_in_numeric_or381);
            			    	t = numeric_xor();
            			    	state._fsp--;

            			    	adaptor.AddChild(root_0, t.Tree);
            			    	// Folds each further operand into the running value from left to
            			    	// right. For 4 | 1 | 8, the value goes from 4 to 5 to 13.
            			    	retval.value |= (t != null ? t.value : default(int)); DebugInfo("num or " + retval.value.ToString() + " (" + (e != null ? e.value : default(int)).ToString() + " | " + (t != null ? t.value : default(int)).ToString() + ")");

            			    }
            			    break;

            			default:
            			    // This jump out of the for(;;) is the loop's only exit, and it is
            			    // taken on the first token that is not '|'.
            			    goto loop2;
            	    }
            	}

            	loop2:
            		;	// Stops C# compiler whining that label 'loop2' has no statements


            }

            retval.Stop = input.LT(-1);

            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

        }
        catch (RecognitionException re) {
            ReportError(re);
            Recover(input,re);
    	retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), re);

        }
        finally {
        }
        return retval;
    }

    /// <summary>
    /// Result of numeric_xor; value holds the running XOR of the operands.
    /// </summary>
    public class numeric_xor_return : ParserRuleReturnScope<IToken> {
        public int value;
        private object tree;
       	public object Tree
       	{
       	    get { return tree; }
       	    set { tree = value; }
       	}
    };

    // $ANTLR start "numeric_xor"
    // ParameterDisplayAntlr.g:59:1: numeric_xor returns [int value] : e= numeric_and ( XOR t= numeric_and )* ;
    public ParameterDisplayAntlrParser.numeric_xor_return numeric_xor() {
        // Has the same loop shape as numeric_or, one level tighter. Its operands come from
        // numeric_and and are joined by '^', so in 1 ^ 3 & 1 the AND runs first: 3 & 1 gives 1,
        // then 1 ^ 1 gives 0.
        ParameterDisplayAntlrParser.numeric_xor_return retval = new ParameterDisplayAntlrParser.numeric_xor_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken XOR7 = default(IToken);
        ParameterDisplayAntlrParser.numeric_and_return e = default(ParameterDisplayAntlrParser.numeric_and_return);

        ParameterDisplayAntlrParser.numeric_and_return t = default(ParameterDisplayAntlrParser.numeric_and_return);


        object XOR7_tree=default(object);

        try {
            // ParameterDisplayAntlr.g:60:2: (e= numeric_and ( XOR t= numeric_and )* )
            // ParameterDisplayAntlr.g:60:4: e= numeric_and ( XOR t= numeric_and )*
            {
            	root_0 = (object)adaptor.Nil();

            	PushFollow(FOLLOW_numeric_and_in_numeric_xor410);
            	e = numeric_and();
            	state._fsp--;

            	adaptor.AddChild(root_0, e.Tree);
            	// The first operand starts the running value; a lone operand passes through
            	// unchanged.
            	retval.value = (e != null ? e.value : default(int));
            	// ParameterDisplayAntlr.g:61:4: ( XOR t= numeric_and )*
            	for ( ;; ) {
            	    int alt3 = 2;
            	    // The loop continues only while the next token is XOR.
            	    int LA3_0 = input.LA(1);

            	    if ( (LA3_0 == XOR) ) {
            	        alt3 = 1;
            	    }


            	    switch (alt3) 
            		{
            			case 1 :
            			    // ParameterDisplayAntlr.g:61:5: XOR t= numeric_and
            			    {
            			    	XOR7=(IToken)Match(input,XOR,FOLLOW_XOR_in_numeric_xor416); 
            			    	XOR7_tree = (object)adaptor.Create(XOR7);
            			    	adaptor.AddChild(root_0, XOR7_tree);

            			    	PushFollow(FOLLOW_numeric_and_in_numeric_xor420);
            			    	t = numeric_and();
            			    	state._fsp--;

            			    	adaptor.AddChild(root_0, t.Tree);
            			    	// Applies '^' from left to right: 6 ^ 3 gives 5, then ^ 5 gives 0.
            			    	retval.value ^= (t != null ? t.value : default(int)); DebugInfo("num xor " + retval.value.ToString() + " (" + (e != null ? e.value : default(int)).ToString() + " ^ " + (t != null ? t.value : default(int)).ToString() + ")");

            			    }
            			    break;

            			default:
            			    goto loop3;
            	    }
            	}

            	loop3:
            		;	// Stops C# compiler whining that label 'loop3' has no statements


            }

            retval.Stop = input.LT(-1);

            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

        }
        catch (RecognitionException re) {
            ReportError(re);
            Recover(input,re);
    	retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), re);

        }
        finally {
        }
        return retval;
    }

    /// <summary>
    /// Result of numeric_and; value holds the running AND of the operands.
    /// </summary>
    public class numeric_and_return : ParserRuleReturnScope<IToken> {
        public int value;
        private object tree;
       	public object Tree
       	{
       	    get { return tree; }
       	    set { tree = value; }
       	}
    };

    // $ANTLR start "numeric_and"
    // ParameterDisplayAntlr.g:65:1: numeric_and returns [int value] : e= numeric_shift ( BITWISE_AND t= numeric_shift )* ;
    public ParameterDisplayAntlrParser.numeric_and_return numeric_and() {
        // Joins numeric_shift operands with '&', binding tighter than '^' and '|' but looser than
        // shifts. In 1 << 2 & 6, the shift gives 4 first and 4 & 6 gives 4.
        ParameterDisplayAntlrParser.numeric_and_return retval = new ParameterDisplayAntlrParser.numeric_and_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken BITWISE_AND8 = default(IToken);
        ParameterDisplayAntlrParser.numeric_shift_return e = default(ParameterDisplayAntlrParser.numeric_shift_return);

        ParameterDisplayAntlrParser.numeric_shift_return t = default(ParameterDisplayAntlrParser.numeric_shift_return);


        object BITWISE_AND8_tree=default(object);

        try {
            // ParameterDisplayAntlr.g:66:2: (e= numeric_shift ( BITWISE_AND t= numeric_shift )* )
            // ParameterDisplayAntlr.g:66:4: e= numeric_shift ( BITWISE_AND t= numeric_shift )*
            {
            	root_0 = (object)adaptor.Nil();

            	PushFollow(FOLLOW_numeric_shift_in_numeric_and447);
            	e = numeric_shift();
            	state._fsp--;

            	adaptor.AddChild(root_0, e.Tree);
            	// The first shift result seeds the running value before any '&' is seen.
            	retval.value = (e != null ? e.value : default(int)); DebugInfo("num and " + retval.value.ToString());
            	// ParameterDisplayAntlr.g:67:4: ( BITWISE_AND t= numeric_shift )*
            	for ( ;; ) {
            	    int alt4 = 2;
            	    // The loop continues only while the next token is BITWISE_AND.
            	    int LA4_0 = input.LA(1);

            	    if ( (LA4_0 == BITWISE_AND) ) {
            	        alt4 = 1;
            	    }


            	    switch (alt4) 
            		{
            			case 1 :
            			    // ParameterDisplayAntlr.g:67:5: BITWISE_AND t= numeric_shift
            			    {
            			    	BITWISE_AND8=(IToken)Match(input,BITWISE_AND,FOLLOW_BITWISE_AND_in_numeric_and454); 
            			    	BITWISE_AND8_tree = (object)adaptor.Create(BITWISE_AND8);
            			    	adaptor.AddChild(root_0, BITWISE_AND8_tree);

            			    	PushFollow(FOLLOW_numeric_shift_in_numeric_and458);
            			    	t = numeric_shift();
            			    	state._fsp--;

            			    	adaptor.AddChild(root_0, t.Tree);
            			    	// Applies '&' from left to right: for 12 & 10 & 8, 12 & 10 gives
            			    	// 8, then 8 & 8 gives 8.
            			    	retval.value &= (t != null ? t.value : default(int)); DebugInfo("num and " + retval.value.ToString() + " (" + (e != null ? e.value : default(int)).ToString() + " & " + (t != null ? t.value : default(int)).ToString() + ")");

            			    }
            			    break;

            			default:
            			    goto loop4;
            	    }
            	}

            	loop4:
            		;	// Stops C# compiler whining that label 'loop4' has no statements


            }

            retval.Stop = input.LT(-1);

            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

        }
        catch (RecognitionException re) {
            ReportError(re);
            Recover(input,re);
    	retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), re);

        }
        finally {
        }
        return retval;
    }

    /// <summary>
    /// Result of numeric_shift; value holds the left operand, shifted once if a shift operator
    /// follows.
    /// </summary>
    public class numeric_shift_return : ParserRuleReturnScope<IToken> {
        public int value;
        private object tree;
       	public object Tree
       	{
       	    get { return tree; }
       	    set { tree = value; }
       	}
    };

    // $ANTLR start "numeric_shift"
    // ParameterDisplayAntlr.g:71:1: numeric_shift returns [int value] : e= numeric_add_sub (s= SHIFT_LEFT t= numeric_add_sub | s= SHIFT_RIGHT t= numeric_add_sub )? ;
    public ParameterDisplayAntlrParser.numeric_shift_return numeric_shift() {
        // Unlike the levels around it, this level takes at most one shift. In 1 << 2 << 3, only 1
        // << 2 = 4 is computed here. The second '<<' is accepted by no caller, so output stops
        // there with 4 and leaves the rest unread.
        ParameterDisplayAntlrParser.numeric_shift_return retval = new ParameterDisplayAntlrParser.numeric_shift_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken s = default(IToken);
        ParameterDisplayAntlrParser.numeric_add_sub_return e = default(ParameterDisplayAntlrParser.numeric_add_sub_return);

        ParameterDisplayAntlrParser.numeric_add_sub_return t = default(ParameterDisplayAntlrParser.numeric_add_sub_return);


        object s_tree=default(object);

        try {
            // ParameterDisplayAntlr.g:72:2: (e= numeric_add_sub (s= SHIFT_LEFT t= numeric_add_sub | s= SHIFT_RIGHT t= numeric_add_sub )? )
            // ParameterDisplayAntlr.g:72:4: e= numeric_add_sub (s= SHIFT_LEFT t= numeric_add_sub | s= SHIFT_RIGHT t= numeric_add_sub )?
            {
            	root_0 = (object)adaptor.Nil();

            	PushFollow(FOLLOW_numeric_add_sub_in_numeric_shift483);
            	e = numeric_add_sub();
            	state._fsp--;

            	adaptor.AddChild(root_0, e.Tree);
            	// Without a shift operator the rule returns the add/subtract result unchanged, so
            	// 5 + 1 gives 6 here.
            	retval.value = (e != null ? e.value : default(int));
            	// ParameterDisplayAntlr.g:73:4: (s= SHIFT_LEFT t= numeric_add_sub | s= SHIFT_RIGHT t= numeric_add_sub )?
            	int alt5 = 3;
            	// A single token of lookahead decides: SHIFT_LEFT selects 1 and SHIFT_RIGHT
            	// selects 2. Anything else leaves alt5 at 3, which matches no case, so the shift
            	// part is skipped.
            	int LA5_0 = input.LA(1);

            	if ( (LA5_0 == SHIFT_LEFT) ) {
            	    alt5 = 1;
            	} else if ( (LA5_0 == SHIFT_RIGHT) ) {
            	    alt5 = 2;
            	}


            	switch (alt5) 
            	{
            		case 1 :
            		    // ParameterDisplayAntlr.g:73:5: s= SHIFT_LEFT t= numeric_add_sub
            		    {
            		    	// The operator token is stored in s, shared by both shift cases. s
            		    	// only builds the tree node and plays no part in the arithmetic.
            		    	s=(IToken)Match(input,SHIFT_LEFT,FOLLOW_SHIFT_LEFT_in_numeric_shift489); 
            		    	s_tree = (object)adaptor.Create(s);
            		    	adaptor.AddChild(root_0, s_tree);

            		    	PushFollow(FOLLOW_numeric_add_sub_in_numeric_shift493);
            		    	t = numeric_add_sub();
            		    	state._fsp--;

            		    	adaptor.AddChild(root_0, t.Tree);
            		    	// The right operand is a full add/subtract expression, so 1 << 1 + 2
            		    	// shifts by 3 and gives 8. C# masks an int shift count to its low five
            		    	// bits, so 1 << 33 gives 2 and 1 << -1 gives int.MinValue.
            		    	retval.value <<= (t != null ? t.value : default(int)); DebugInfo("num shift " + retval.value.ToString() + " (" + (e != null ? e.value : default(int)).ToString() + " << " + (t != null ? t.value : default(int)).ToString() + ")");

            		    }
            		    break;
            		case 2 :
            		    // ParameterDisplayAntlr.g:74:5: s= SHIFT_RIGHT t= numeric_add_sub
            		    {
            		    	s=(IToken)Match(input,SHIFT_RIGHT,FOLLOW_SHIFT_RIGHT_in_numeric_shift505); 
            		    	s_tree = (object)adaptor.Create(s);
            		    	adaptor.AddChild(root_0, s_tree);

            		    	PushFollow(FOLLOW_numeric_add_sub_in_numeric_shift509);
            		    	t = numeric_add_sub();
            		    	state._fsp--;

            		    	adaptor.AddChild(root_0, t.Tree);
            		    	// '>>' on an int keeps the sign: -8 >> 1 gives -4, and 16 >> 2 gives
            		    	// 4. The shift count is masked to five bits here too.
            		    	retval.value >>= (t != null ? t.value : default(int)); DebugInfo("num shift " + retval.value.ToString() + " (" + (e != null ? e.value : default(int)).ToString() + " >> " + (t != null ? t.value : default(int)).ToString() + ")");

            		    }
            		    break;

            	}


            }

            retval.Stop = input.LT(-1);

            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

        }
        catch (RecognitionException re) {
            ReportError(re);
            Recover(input,re);
    	retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), re);

        }
        finally {
        }
        return retval;
    }

    /// <summary>
    /// Result of numeric_add_sub; value holds the running sum.
    /// </summary>
    public class numeric_add_sub_return : ParserRuleReturnScope<IToken> {
        public int value;
        private object tree;
       	public object Tree
       	{
       	    get { return tree; }
       	    set { tree = value; }
       	}
    };

    // $ANTLR start "numeric_add_sub"
    // ParameterDisplayAntlr.g:78:1: numeric_add_sub returns [int value] : e= numeric_mult_div ( ADD t= numeric_mult_div | SUBTRACT t= numeric_mult_div )* ;
    public ParameterDisplayAntlrParser.numeric_add_sub_return numeric_add_sub() {
        // Combines numeric_mult_div operands with '+' and '-' from left to right. 7 - 2 - 1
        // therefore gives 5, then 2, not 6.
        ParameterDisplayAntlrParser.numeric_add_sub_return retval = new ParameterDisplayAntlrParser.numeric_add_sub_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken ADD9 = default(IToken);
        IToken SUBTRACT10 = default(IToken);
        ParameterDisplayAntlrParser.numeric_mult_div_return e = default(ParameterDisplayAntlrParser.numeric_mult_div_return);

        ParameterDisplayAntlrParser.numeric_mult_div_return t = default(ParameterDisplayAntlrParser.numeric_mult_div_return);


        object ADD9_tree=default(object);
        object SUBTRACT10_tree=default(object);

        try {
            // ParameterDisplayAntlr.g:79:2: (e= numeric_mult_div ( ADD t= numeric_mult_div | SUBTRACT t= numeric_mult_div )* )
            // ParameterDisplayAntlr.g:79:4: e= numeric_mult_div ( ADD t= numeric_mult_div | SUBTRACT t= numeric_mult_div )*
            {
            	root_0 = (object)adaptor.Nil();

            	PushFollow(FOLLOW_numeric_mult_div_in_numeric_add_sub539);
            	e = numeric_mult_div();
            	state._fsp--;

            	adaptor.AddChild(root_0, e.Tree);
            	// The first product seeds the running sum, so a lone operand passes through
            	// unchanged.
            	retval.value = (e != null ? e.value : default(int));
            	// ParameterDisplayAntlr.g:80:4: ( ADD t= numeric_mult_div | SUBTRACT t= numeric_mult_div )*
            	for ( ;; ) {
            	    int alt6 = 3;
            	    // ADD selects 1 and SUBTRACT selects 2. Any other token leaves alt6 at 3,
            	    // which falls to the default case and leaves the loop.
            	    int LA6_0 = input.LA(1);

            	    if ( (LA6_0 == ADD) ) {
            	        alt6 = 1;
            	    } else if ( (LA6_0 == SUBTRACT) ) {
            	        alt6 = 2;
            	    }


            	    switch (alt6) 
            		{
            			case 1 :
            			    // ParameterDisplayAntlr.g:80:5: ADD t= numeric_mult_div
            			    {
            			    	ADD9=(IToken)Match(input,ADD,FOLLOW_ADD_in_numeric_add_sub545); 
            			    	ADD9_tree = (object)adaptor.Create(ADD9);
            			    	adaptor.AddChild(root_0, ADD9_tree);

            			    	PushFollow(FOLLOW_numeric_mult_div_in_numeric_add_sub549);
            			    	t = numeric_mult_div();
            			    	state._fsp--;

            			    	adaptor.AddChild(root_0, t.Tree);
            			    	// Adds the next product: in 2 + 3 * 4, the right operand arrives
            			    	// already computed as 12, so the sum is 14.
            			    	retval.value += (t != null ? t.value : default(int)); DebugInfo("num add " + retval.value.ToString() + " (" + (e != null ? e.value : default(int)).ToString() + " + " + (t != null ? t.value : default(int)).ToString() + ")");

            			    }
            			    break;
            			case 2 :
            			    // ParameterDisplayAntlr.g:81:5: SUBTRACT t= numeric_mult_div
            			    {
            			    	SUBTRACT10=(IToken)Match(input,SUBTRACT,FOLLOW_SUBTRACT_in_numeric_add_sub558); 
            			    	SUBTRACT10_tree = (object)adaptor.Create(SUBTRACT10);
            			    	adaptor.AddChild(root_0, SUBTRACT10_tree);

            			    	PushFollow(FOLLOW_numeric_mult_div_in_numeric_add_sub562);
            			    	t = numeric_mult_div();
            			    	state._fsp--;

            			    	adaptor.AddChild(root_0, t.Tree);
            			    	// Subtracts the next product. Results can go negative: 2 - 5 gives
            			    	// -3, and there is no unary minus, so a negative value arises only
            			    	// this way or from the evaluator.
            			    	retval.value -= (t != null ? t.value : default(int)); DebugInfo("num sub " + retval.value.ToString() + " (" + (e != null ? e.value : default(int)).ToString() + " - " + (t != null ? t.value : default(int)).ToString() + ")");

            			    }
            			    break;

            			default:
            			    goto loop6;
            	    }
            	}

            	loop6:
            		;	// Stops C# compiler whining that label 'loop6' has no statements


            }

            retval.Stop = input.LT(-1);

            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

        }
        catch (RecognitionException re) {
            ReportError(re);
            Recover(input,re);
    	retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), re);

        }
        finally {
        }
        return retval;
    }

    /// <summary>
    /// Result of numeric_mult_div; value holds the running product, quotient or remainder.
    /// </summary>
    public class numeric_mult_div_return : ParserRuleReturnScope<IToken> {
        public int value;
        private object tree;
       	public object Tree
       	{
       	    get { return tree; }
       	    set { tree = value; }
       	}
    };

    // $ANTLR start "numeric_mult_div"
    // ParameterDisplayAntlr.g:85:1: numeric_mult_div returns [int value] : e= numericAtom ( MULTIPLY t= numericAtom | DIVIDE t= numericAtom | MODULUS t= numericAtom )* ;
    public ParameterDisplayAntlrParser.numeric_mult_div_return numeric_mult_div() {
        // The tightest binary level. It applies '*', '/' and '%' to numericAtom operands from left
        // to right, so 12 / 2 * 3 gives 6, then 18.
        ParameterDisplayAntlrParser.numeric_mult_div_return retval = new ParameterDisplayAntlrParser.numeric_mult_div_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken MULTIPLY11 = default(IToken);
        IToken DIVIDE12 = default(IToken);
        IToken MODULUS13 = default(IToken);
        ParameterDisplayAntlrParser.numericAtom_return e = default(ParameterDisplayAntlrParser.numericAtom_return);

        ParameterDisplayAntlrParser.numericAtom_return t = default(ParameterDisplayAntlrParser.numericAtom_return);


        object MULTIPLY11_tree=default(object);
        object DIVIDE12_tree=default(object);
        object MODULUS13_tree=default(object);

        try {
            // ParameterDisplayAntlr.g:86:2: (e= numericAtom ( MULTIPLY t= numericAtom | DIVIDE t= numericAtom | MODULUS t= numericAtom )* )
            // ParameterDisplayAntlr.g:86:4: e= numericAtom ( MULTIPLY t= numericAtom | DIVIDE t= numericAtom | MODULUS t= numericAtom )*
            {
            	root_0 = (object)adaptor.Nil();

            	PushFollow(FOLLOW_numericAtom_in_numeric_mult_div592);
            	e = numericAtom();
            	state._fsp--;

            	adaptor.AddChild(root_0, e.Tree);
            	// The first atom seeds the running value before any operator is seen.
            	retval.value = (e != null ? e.value : default(int));
            	// ParameterDisplayAntlr.g:87:4: ( MULTIPLY t= numericAtom | DIVIDE t= numericAtom | MODULUS t= numericAtom )*
            	for ( ;; ) {
            	    int alt7 = 4;
            	    // Only MULTIPLY, DIVIDE or MODULUS change alt7 from 4. The switch has no
            	    // default case, so any other token keeps alt7 at 4 and ends the loop.
            	    switch ( input.LA(1) ) {
            	    	case MULTIPLY:
            	    		{
            	    		alt7 = 1;
            	    		}
            	    		break;
            	    	case DIVIDE:
            	    		{
            	    		alt7 = 2;
            	    		}
            	    		break;
            	    	case MODULUS:
            	    		{
            	    		alt7 = 3;
            	    		}
            	    		break;

            	    }

            	    switch (alt7) 
            		{
            			case 1 :
            			    // ParameterDisplayAntlr.g:87:5: MULTIPLY t= numericAtom
            			    {
            			    	MULTIPLY11=(IToken)Match(input,MULTIPLY,FOLLOW_MULTIPLY_in_numeric_mult_div598); 
            			    	MULTIPLY11_tree = (object)adaptor.Create(MULTIPLY11);
            			    	adaptor.AddChild(root_0, MULTIPLY11_tree);

            			    	PushFollow(FOLLOW_numericAtom_in_numeric_mult_div602);
            			    	t = numericAtom();
            			    	state._fsp--;

            			    	adaptor.AddChild(root_0, t.Tree);
            			    	// Overflow wraps in the default unchecked context: 65536 * 65536
            			    	// gives 0, and 50000 * 50000 gives -1794967296.
            			    	retval.value *= (t != null ? t.value : default(int)); DebugInfo("num mdm " + retval.value.ToString() + " (" + (e != null ? e.value : default(int)).ToString() + " * " + (t != null ? t.value : default(int)).ToString() + ")");

            			    }
            			    break;
            			case 2 :
            			    // ParameterDisplayAntlr.g:88:5: DIVIDE t= numericAtom
            			    {
            			    	DIVIDE12=(IToken)Match(input,DIVIDE,FOLLOW_DIVIDE_in_numeric_mult_div611); 
            			    	DIVIDE12_tree = (object)adaptor.Create(DIVIDE12);
            			    	adaptor.AddChild(root_0, DIVIDE12_tree);

            			    	PushFollow(FOLLOW_numericAtom_in_numeric_mult_div615);
            			    	t = numericAtom();
            			    	state._fsp--;

            			    	adaptor.AddChild(root_0, t.Tree);
            			    	// Integer division truncates toward zero: 7 / 2 gives 3 and -7 / 2
            			    	// gives -3. A zero divisor raises DivideByZeroException, which is
            			    	// not a RecognitionException and so passes up through every catch
            			    	// here to the caller of output.
            			    	retval.value /= (t != null ? t.value : default(int)); DebugInfo("num mdm " + retval.value.ToString() + " (" + (e != null ? e.value : default(int)).ToString() + " / " + (t != null ? t.value : default(int)).ToString() + ")");

            			    }
            			    break;
            			case 3 :
            			    // ParameterDisplayAntlr.g:89:5: MODULUS t= numericAtom
            			    {
            			    	MODULUS13=(IToken)Match(input,MODULUS,FOLLOW_MODULUS_in_numeric_mult_div624); 
            			    	MODULUS13_tree = (object)adaptor.Create(MODULUS13);
            			    	adaptor.AddChild(root_0, MODULUS13_tree);

            			    	PushFollow(FOLLOW_numericAtom_in_numeric_mult_div628);
            			    	t = numericAtom();
            			    	state._fsp--;

            			    	adaptor.AddChild(root_0, t.Tree);
            			    	// The remainder takes the sign of the left operand: 7 % 3 gives 1,
            			    	// and -7 % 3 gives -1. A zero right operand throws
            			    	// DivideByZeroException, as with division.
            			    	retval.value %= (t != null ? t.value : default(int)); DebugInfo("num mdm " + retval.value.ToString() + " (" + (e != null ? e.value : default(int)).ToString() + " %% " + (t != null ? t.value : default(int)).ToString() + ")");

            			    }
            			    break;

            			default:
            			    goto loop7;
            	    }
            	}

            	loop7:
            		;	// Stops C# compiler whining that label 'loop7' has no statements


            }

            retval.Stop = input.LT(-1);

            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

        }
        catch (RecognitionException re) {
            ReportError(re);
            Recover(input,re);
    	retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), re);

        }
        finally {
        }
        return retval;
    }

    /// <summary>
    /// Result of numericAtom; value holds the single operand's integer.
    /// </summary>
    public class numericAtom_return : ParserRuleReturnScope<IToken> {
        public int value;
        private object tree;
       	public object Tree
       	{
       	    get { return tree; }
       	    set { tree = value; }
       	}
    };

    // $ANTLR start "numericAtom"
    // ParameterDisplayAntlr.g:93:1: numericAtom returns [int value] : ( INT | HEX | 'CURRENT' LPAREN i= INT RPAREN | 'MAX' LPAREN i= INT RPAREN | 'MIN' LPAREN i= INT RPAREN | 'BOUNDARY' LPAREN i= INT RPAREN | 'SYMBOL' LPAREN i= INT RPAREN | 'ABS' LPAREN numeric RPAREN | driveCode | LPAREN numeric RPAREN | str= STRING );
    public ParameterDisplayAntlrParser.numericAtom_return numericAtom() {
        // Reads one operand; the next token alone decides its form, with no backtracking. Number
        // literals are read from the token text, and keyword forms ask the evaluator. '(' and ABS
        // recurse into numeric, which lets nesting of any depth return to the top of the
        // precedence chain.
        ParameterDisplayAntlrParser.numericAtom_return retval = new ParameterDisplayAntlrParser.numericAtom_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken i = default(IToken);
        IToken INT14 = default(IToken);
        IToken HEX15 = default(IToken);
        IToken string_literal16 = default(IToken);
        IToken LPAREN17 = default(IToken);
        IToken RPAREN18 = default(IToken);
        IToken string_literal19 = default(IToken);
        IToken LPAREN20 = default(IToken);
        IToken RPAREN21 = default(IToken);
        IToken string_literal22 = default(IToken);
        IToken LPAREN23 = default(IToken);
        IToken RPAREN24 = default(IToken);
        IToken string_literal25 = default(IToken);
        IToken LPAREN26 = default(IToken);
        IToken RPAREN27 = default(IToken);
        IToken string_literal28 = default(IToken);
        IToken LPAREN29 = default(IToken);
        IToken RPAREN30 = default(IToken);
        IToken string_literal31 = default(IToken);
        IToken LPAREN32 = default(IToken);
        IToken RPAREN33 = default(IToken);
        IToken string_literal34 = default(IToken);
        IToken LPAREN35 = default(IToken);
        IToken RPAREN36 = default(IToken);
        IToken LPAREN38 = default(IToken);
        IToken RPAREN39 = default(IToken);
        IToken str = default(IToken);
        ParameterDisplayAntlrParser.numeric_return numeric37 = default(ParameterDisplayAntlrParser.numeric_return);

        ParameterDisplayAntlrParser.driveCode_return driveCode40 = default(ParameterDisplayAntlrParser.driveCode_return);



        object INT14_tree=default(object);
        object HEX15_tree=default(object);
        object string_literal16_tree=default(object);
        object LPAREN17_tree=default(object);
        object i_tree=default(object);
        object RPAREN18_tree=default(object);
        object string_literal19_tree=default(object);
        object LPAREN20_tree=default(object);
        object RPAREN21_tree=default(object);
        object string_literal22_tree=default(object);
        object LPAREN23_tree=default(object);
        object RPAREN24_tree=default(object);
        object string_literal25_tree=default(object);
        object LPAREN26_tree=default(object);
        object RPAREN27_tree=default(object);
        object string_literal28_tree=default(object);
        object LPAREN29_tree=default(object);
        object RPAREN30_tree=default(object);
        object string_literal31_tree=default(object);
        object LPAREN32_tree=default(object);
        object RPAREN33_tree=default(object);
        object string_literal34_tree=default(object);
        object LPAREN35_tree=default(object);
        object RPAREN36_tree=default(object);
        object LPAREN38_tree=default(object);
        object RPAREN39_tree=default(object);
        object str_tree=default(object);

        try {
            // ParameterDisplayAntlr.g:94:2: ( INT | HEX | 'CURRENT' LPAREN i= INT RPAREN | 'MAX' LPAREN i= INT RPAREN | 'MIN' LPAREN i= INT RPAREN | 'BOUNDARY' LPAREN i= INT RPAREN | 'SYMBOL' LPAREN i= INT RPAREN | 'ABS' LPAREN numeric RPAREN | driveCode | LPAREN numeric RPAREN | str= STRING )
            int alt8 = 11;
            // Maps each allowed first token to one of the eleven alternatives. Any other token,
            // such as the '*' in 2 + * 3, throws NoViableAltException. The catch at the end of
            // this method reports it, and the atom's value stays 0.
            switch ( input.LA(1) ) {
            case INT:
            	{
                alt8 = 1;
                }
                break;
            case HEX:
            	{
                alt8 = 2;
                }
                break;
            case T__30:
            	{
                alt8 = 3;
                }
                break;
            case T__31:
            	{
                alt8 = 4;
                }
                break;
            case T__32:
            	{
                alt8 = 5;
                }
                break;
            case T__33:
            	{
                alt8 = 6;
                }
                break;
            case T__34:
            	{
                alt8 = 7;
                }
                break;
            case T__35:
            	{
                alt8 = 8;
                }
                break;
            case T__37:
            	{
                alt8 = 9;
                }
                break;
            case LPAREN:
            	{
                alt8 = 10;
                }
                break;
            case STRING:
            	{
                alt8 = 11;
                }
                break;
            	default:
            	    NoViableAltException nvae_d8s0 =
            	        new NoViableAltException("", 8, 0, input);

            	    throw nvae_d8s0;
            }

            switch (alt8) 
            {
                case 1 :
                    // ParameterDisplayAntlr.g:94:4: INT
                    {
                    	root_0 = (object)adaptor.Nil();

                    	// Matching the INT token consumes it before its text is converted.
                    	INT14=(IToken)Match(input,INT,FOLLOW_INT_in_numericAtom664); 
                    	INT14_tree = (object)adaptor.Create(INT14);
                    	adaptor.AddChild(root_0, INT14_tree);

                    	// int.Parse reads the decimal text under the current culture's number
                    	// settings. A literal beyond int's range throws OverflowException, which
                    	// the RecognitionException catch below does not handle.
                    	retval.value = (INT14 != null ? int.Parse(INT14.Text) : default(int)); DebugInfo("INT " + (INT14 != null ? INT14.Text : null));

                    }
                    break;
                case 2 :
                    // ParameterDisplayAntlr.g:95:4: HEX
                    {
                    	root_0 = (object)adaptor.Nil();

                    	HEX15=(IToken)Match(input,HEX,FOLLOW_HEX_in_numericAtom674); 
                    	HEX15_tree = (object)adaptor.Create(HEX15);
                    	adaptor.AddChild(root_0, HEX15_tree);

                    	// The hex token text goes, unchanged, to the static
                    	// DDF_functions.ParseHexValue, and that method's result becomes the
                    	// operand.
                    	retval.value = DDF_functions.ParseHexValue((HEX15 != null ? HEX15.Text : null)); DebugInfo("HEX " + (HEX15 != null ? HEX15.Text : null));

                    }
                    break;
                case 3 :
                    // ParameterDisplayAntlr.g:96:4: 'CURRENT' LPAREN i= INT RPAREN
                    {
                    	root_0 = (object)adaptor.Nil();

                    	// The keyword, '(', the INT and ')' must appear in exactly this order, and
                    	// each gets its own node in the tree.
                    	string_literal16=(IToken)Match(input,T__30,FOLLOW_30_in_numericAtom681); 
                    	string_literal16_tree = (object)adaptor.Create(string_literal16);
                    	adaptor.AddChild(root_0, string_literal16_tree);

                    	LPAREN17=(IToken)Match(input,LPAREN,FOLLOW_LPAREN_in_numericAtom683); 
                    	LPAREN17_tree = (object)adaptor.Create(LPAREN17);
                    	adaptor.AddChild(root_0, LPAREN17_tree);

                    	// The argument must be one INT token, not an expression: CURRENT(5) is
                    	// accepted, while a HEX or a parenthesised sum here fails this Match and
                    	// goes through error recovery.
                    	i=(IToken)Match(input,INT,FOLLOW_INT_in_numericAtom687); 
                    	i_tree = (object)adaptor.Create(i);
                    	adaptor.AddChild(root_0, i_tree);

                    	RPAREN18=(IToken)Match(input,RPAREN,FOLLOW_RPAREN_in_numericAtom689); 
                    	RPAREN18_tree = (object)adaptor.Create(RPAREN18);
                    	adaptor.AddChild(root_0, RPAREN18_tree);

                    	// The integer in the parentheses goes to GetCurrentValue, and the
                    	// evaluator's int becomes the operand, so CURRENT(5) + 1 adds 1 to
                    	// whatever it returns.
                    	retval.value = evaluator.GetCurrentValue((i != null ? int.Parse(i.Text) : default(int))); DebugInfo("CURRENT " + (i != null ? i.Text : null));

                    }
                    break;
                case 4 :
                    // ParameterDisplayAntlr.g:97:4: 'MAX' LPAREN i= INT RPAREN
                    {
                    	root_0 = (object)adaptor.Nil();

                    	// Same token shape as CURRENT: the keyword, then '(', a single INT and
                    	// ')'.
                    	string_literal19=(IToken)Match(input,T__31,FOLLOW_31_in_numericAtom696); 
                    	string_literal19_tree = (object)adaptor.Create(string_literal19);
                    	adaptor.AddChild(root_0, string_literal19_tree);

                    	LPAREN20=(IToken)Match(input,LPAREN,FOLLOW_LPAREN_in_numericAtom698); 
                    	LPAREN20_tree = (object)adaptor.Create(LPAREN20);
                    	adaptor.AddChild(root_0, LPAREN20_tree);

                    	i=(IToken)Match(input,INT,FOLLOW_INT_in_numericAtom702); 
                    	i_tree = (object)adaptor.Create(i);
                    	adaptor.AddChild(root_0, i_tree);

                    	RPAREN21=(IToken)Match(input,RPAREN,FOLLOW_RPAREN_in_numericAtom704); 
                    	RPAREN21_tree = (object)adaptor.Create(RPAREN21);
                    	adaptor.AddChild(root_0, RPAREN21_tree);

                    	// The INT argument goes to GetMax, and the evaluator's int becomes the
                    	// operand.
                    	retval.value = evaluator.GetMax((i != null ? int.Parse(i.Text) : default(int))); DebugInfo("MAX " + (i != null ? i.Text : null));

                    }
                    break;
                case 5 :
                    // ParameterDisplayAntlr.g:98:4: 'MIN' LPAREN i= INT RPAREN
                    {
                    	root_0 = (object)adaptor.Nil();

                    	// Same shape again, with the 'MIN' keyword token first.
                    	string_literal22=(IToken)Match(input,T__32,FOLLOW_32_in_numericAtom712); 
                    	string_literal22_tree = (object)adaptor.Create(string_literal22);
                    	adaptor.AddChild(root_0, string_literal22_tree);

                    	LPAREN23=(IToken)Match(input,LPAREN,FOLLOW_LPAREN_in_numericAtom714); 
                    	LPAREN23_tree = (object)adaptor.Create(LPAREN23);
                    	adaptor.AddChild(root_0, LPAREN23_tree);

                    	i=(IToken)Match(input,INT,FOLLOW_INT_in_numericAtom718); 
                    	i_tree = (object)adaptor.Create(i);
                    	adaptor.AddChild(root_0, i_tree);

                    	RPAREN24=(IToken)Match(input,RPAREN,FOLLOW_RPAREN_in_numericAtom720); 
                    	RPAREN24_tree = (object)adaptor.Create(RPAREN24);
                    	adaptor.AddChild(root_0, RPAREN24_tree);

                    	// The INT argument goes to GetMin, and the result can be combined like any
                    	// other operand, for example MIN(3) - 1.
                    	retval.value = evaluator.GetMin((i != null ? int.Parse(i.Text) : default(int))); DebugInfo("MIN " + (i != null ? i.Text : null));

                    }
                    break;
                case 6 :
                    // ParameterDisplayAntlr.g:99:4: 'BOUNDARY' LPAREN i= INT RPAREN
                    {
                    	root_0 = (object)adaptor.Nil();

                    	// Same shape again, with the 'BOUNDARY' keyword token first.
                    	string_literal25=(IToken)Match(input,T__33,FOLLOW_33_in_numericAtom728); 
                    	string_literal25_tree = (object)adaptor.Create(string_literal25);
                    	adaptor.AddChild(root_0, string_literal25_tree);

                    	LPAREN26=(IToken)Match(input,LPAREN,FOLLOW_LPAREN_in_numericAtom730); 
                    	LPAREN26_tree = (object)adaptor.Create(LPAREN26);
                    	adaptor.AddChild(root_0, LPAREN26_tree);

                    	i=(IToken)Match(input,INT,FOLLOW_INT_in_numericAtom734); 
                    	i_tree = (object)adaptor.Create(i);
                    	adaptor.AddChild(root_0, i_tree);

                    	RPAREN27=(IToken)Match(input,RPAREN,FOLLOW_RPAREN_in_numericAtom736); 
                    	RPAREN27_tree = (object)adaptor.Create(RPAREN27);
                    	adaptor.AddChild(root_0, RPAREN27_tree);

                    	// The INT argument goes to GetBoundary, and the evaluator's int becomes
                    	// the operand.
                    	retval.value = evaluator.GetBoundary((i != null ? int.Parse(i.Text) : default(int))); DebugInfo("BOUNDARY " + (i != null ? i.Text : null));

                    }
                    break;
                case 7 :
                    // ParameterDisplayAntlr.g:100:4: 'SYMBOL' LPAREN i= INT RPAREN
                    {
                    	root_0 = (object)adaptor.Nil();

                    	// Same shape again, with the 'SYMBOL' keyword token first.
                    	string_literal28=(IToken)Match(input,T__34,FOLLOW_34_in_numericAtom743); 
                    	string_literal28_tree = (object)adaptor.Create(string_literal28);
                    	adaptor.AddChild(root_0, string_literal28_tree);

                    	LPAREN29=(IToken)Match(input,LPAREN,FOLLOW_LPAREN_in_numericAtom745); 
                    	LPAREN29_tree = (object)adaptor.Create(LPAREN29);
                    	adaptor.AddChild(root_0, LPAREN29_tree);

                    	i=(IToken)Match(input,INT,FOLLOW_INT_in_numericAtom749); 
                    	i_tree = (object)adaptor.Create(i);
                    	adaptor.AddChild(root_0, i_tree);

                    	RPAREN30=(IToken)Match(input,RPAREN,FOLLOW_RPAREN_in_numericAtom751); 
                    	RPAREN30_tree = (object)adaptor.Create(RPAREN30);
                    	adaptor.AddChild(root_0, RPAREN30_tree);

                    	// The INT argument goes to GetSymbol, and the evaluator's int becomes the
                    	// operand.
                    	retval.value = evaluator.GetSymbol((i != null ? int.Parse(i.Text) : default(int))); DebugInfo("SYMBOL " + (i != null ? i.Text : null));

                    }
                    break;
                case 8 :
                    // ParameterDisplayAntlr.g:101:4: 'ABS' LPAREN numeric RPAREN
                    {
                    	root_0 = (object)adaptor.Nil();

                    	// Unlike the keyword forms above, ABS takes a whole expression between its
                    	// parentheses, so operators of any level may appear inside.
                    	string_literal31=(IToken)Match(input,T__35,FOLLOW_35_in_numericAtom758); 
                    	string_literal31_tree = (object)adaptor.Create(string_literal31);
                    	adaptor.AddChild(root_0, string_literal31_tree);

                    	LPAREN32=(IToken)Match(input,LPAREN,FOLLOW_LPAREN_in_numericAtom760); 
                    	LPAREN32_tree = (object)adaptor.Create(LPAREN32);
                    	adaptor.AddChild(root_0, LPAREN32_tree);

                    	PushFollow(FOLLOW_numeric_in_numericAtom764);
                    	// The inner expression is evaluated first: ABS(3 - 10) computes -7 here
                    	// before anything is passed on.
                    	numeric37 = numeric();
                    	state._fsp--;

                    	adaptor.AddChild(root_0, numeric37.Tree);
                    	RPAREN33=(IToken)Match(input,RPAREN,FOLLOW_RPAREN_in_numericAtom766); 
                    	RPAREN33_tree = (object)adaptor.Create(RPAREN33);
                    	adaptor.AddChild(root_0, RPAREN33_tree);

                    	// The evaluator receives the computed inner value, -7 in the example, and
                    	// its result becomes the atom's value.
                    	retval.value = evaluator.GetAbsResult((numeric37 != null ? numeric37.value : default(int))); DebugInfo("ABS " + (i != null ? i.Text : null));

                    }
                    break;
                case 9 :
                    // ParameterDisplayAntlr.g:102:4: driveCode
                    {
                    	root_0 = (object)adaptor.Nil();

                    	// Delegates to driveCode for the 'DRIVE_CODE' keyword and copies that
                    	// rule's code field into the operand.
                    	PushFollow(FOLLOW_driveCode_in_numericAtom777);
                    	driveCode40 = driveCode();
                    	state._fsp--;

                    	adaptor.AddChild(root_0, driveCode40.Tree);
                    	retval.value = (driveCode40 != null ? driveCode40.code : default(int));
                    }
                    break;
                case 10 :
                    // ParameterDisplayAntlr.g:103:4: LPAREN numeric RPAREN
                    {
                    	root_0 = (object)adaptor.Nil();

                    	// The parentheses are matched, but no nodes are made for them, so the tree
                    	// holds only the inner expression. The value passes straight through, so
                    	// (2 + 3) * 4 gives 20 where 2 + 3 * 4 gives 14.
                    	LPAREN38=(IToken)Match(input,LPAREN,FOLLOW_LPAREN_in_numericAtom786); 
                    	PushFollow(FOLLOW_numeric_in_numericAtom791);
                    	// The inner numeric result is stored in numeric37, the same variable the
                    	// ABS case uses; at most one of the two cases runs per call.
                    	numeric37 = numeric();
                    	state._fsp--;

                    	adaptor.AddChild(root_0, numeric37.Tree);
                    	RPAREN39=(IToken)Match(input,RPAREN,FOLLOW_RPAREN_in_numericAtom793); 
                    	retval.value = (numeric37 != null ? numeric37.value : default(int)); DebugInfo("Bracketed expr " + (numeric37 != null ? numeric37.value : default(int)).ToString());

                    }
                    break;
                case 11 :
                    // ParameterDisplayAntlr.g:104:4: str= STRING
                    {
                    	root_0 = (object)adaptor.Nil();

                    	// A STRING token is consumed here and gets a node in the tree, the same as
                    	// the literal cases.
                    	str=(IToken)Match(input,STRING,FOLLOW_STRING_in_numericAtom805); 
                    	str_tree = (object)adaptor.Create(str);
                    	adaptor.AddChild(root_0, str_tree);

                    	DebugInfo("UNKNOWN VAL " + (str != null ? str.Text : null)); DebugInfo("numeric atom" + retval.value.ToString());
                    }
                    break;

            }
            retval.Stop = input.LT(-1);

            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

        }
        catch (RecognitionException re) {
            ReportError(re);
            Recover(input,re);
    	retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), re);

        }
        finally {
        }
        return retval;
    }

    /// <summary>
    /// Result of lookup; value holds the evaluator's string.
    /// </summary>
    public class lookup_return : ParserRuleReturnScope<IToken> {
        public string value;
        private object tree;
       	public object Tree
       	{
       	    get { return tree; }
       	    set { tree = value; }
       	}
    };

    // $ANTLR start "lookup"
    // ParameterDisplayAntlr.g:109:1: lookup returns [string value] : 'LOOKUP' LPAREN numeric RPAREN ;
    public ParameterDisplayAntlrParser.lookup_return lookup() {
        // Wraps a whole expression in LOOKUP( ) and passes its integer to evaluator.Lookup, so
        // LOOKUP(1 + 2) sends 3. Only output calls this rule, so a lookup is always the entire
        // expression and its string never enters arithmetic.
        ParameterDisplayAntlrParser.lookup_return retval = new ParameterDisplayAntlrParser.lookup_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken string_literal41 = default(IToken);
        IToken LPAREN42 = default(IToken);
        IToken RPAREN44 = default(IToken);
        ParameterDisplayAntlrParser.numeric_return numeric43 = default(ParameterDisplayAntlrParser.numeric_return);


        object string_literal41_tree=default(object);
        object LPAREN42_tree=default(object);
        object RPAREN44_tree=default(object);

        try {
            // ParameterDisplayAntlr.g:110:2: ( 'LOOKUP' LPAREN numeric RPAREN )
            // ParameterDisplayAntlr.g:110:4: 'LOOKUP' LPAREN numeric RPAREN
            {
            	root_0 = (object)adaptor.Nil();

            	string_literal41=(IToken)Match(input,T__36,FOLLOW_36_in_lookup827); 
            	string_literal41_tree = (object)adaptor.Create(string_literal41);
            	adaptor.AddChild(root_0, string_literal41_tree);

            	LPAREN42=(IToken)Match(input,LPAREN,FOLLOW_LPAREN_in_lookup829); 
            	LPAREN42_tree = (object)adaptor.Create(LPAREN42);
            	adaptor.AddChild(root_0, LPAREN42_tree);

            	PushFollow(FOLLOW_numeric_in_lookup833);
            	// The argument goes through the full precedence chain, so shifts, bitwise
            	// operators and evaluator keywords may all appear inside.
            	numeric43 = numeric();
            	state._fsp--;

            	adaptor.AddChild(root_0, numeric43.Tree);
            	RPAREN44=(IToken)Match(input,RPAREN,FOLLOW_RPAREN_in_lookup835); 
            	RPAREN44_tree = (object)adaptor.Create(RPAREN44);
            	adaptor.AddChild(root_0, RPAREN44_tree);

            	// input.ToString(Start, Stop) rebuilds the inner expression's text for the trace,
            	// and it runs only when numeric43 is not null.
            	retval.value = evaluator.Lookup((numeric43 != null ? numeric43.value : default(int))); DebugInfo("LOOKUP " + (numeric43 != null ? input.ToString(numeric43.Start,numeric43.Stop) : null));

            }

            retval.Stop = input.LT(-1);

            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

        }
        catch (RecognitionException re) {
            ReportError(re);
            Recover(input,re);
    	retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), re);

        }
        finally {
        }
        return retval;
    }

    /// <summary>
    /// Result of driveCode; numericAtom reads its code field as the operand's value.
    /// </summary>
    public class driveCode_return : ParserRuleReturnScope<IToken> {
        public int code;
        private object tree;
       	public object Tree
       	{
       	    get { return tree; }
       	    set { tree = value; }
       	}
    };

    // $ANTLR start "driveCode"
    // ParameterDisplayAntlr.g:113:1: driveCode returns [int code] : 'DRIVE_CODE' ;
    public ParameterDisplayAntlrParser.driveCode_return driveCode() {
        // Matches the single 'DRIVE_CODE' keyword token and builds one node for it.
        ParameterDisplayAntlrParser.driveCode_return retval = new ParameterDisplayAntlrParser.driveCode_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken string_literal45 = default(IToken);

        object string_literal45_tree = default(object);

        try {
            // ParameterDisplayAntlr.g:114:2: ( 'DRIVE_CODE' )
            // ParameterDisplayAntlr.g:114:4: 'DRIVE_CODE'
            {
            	root_0 = (object)adaptor.Nil();

            	// Match consumes the token only if its type is T__37. numericAtom calls this rule
            	// only after seeing that type, so here the match succeeds unless the stream
            	// changed in between.
            	string_literal45=(IToken)Match(input,T__37,FOLLOW_37_in_driveCode861); 
            	string_literal45_tree = (object)adaptor.Create(string_literal45);
            	adaptor.AddChild(root_0, string_literal45_tree);


            }

            retval.Stop = input.LT(-1);

            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);

        }
        catch (RecognitionException re) {
            ReportError(re);
            Recover(input,re);
    	retval.Tree = (object)adaptor.ErrorNode(input, retval.Start, input.LT(-1), re);

        }
        finally {
        }
        return retval;
    }


    /// <summary>
    /// Left empty because each decision in this class needs only one token of lookahead; the
    /// constructor still calls it.
    /// </summary>
    private void InitializeCyclicDFAs()
    {
    }


   

    /// <summary>
    /// Indexed by token type, so the order must match the constants at the top. Entries 0 to 3 are
    /// the reserved invalid, end-of-rule, down and up types, and the quoted entries are keyword
    /// literals.
    /// </summary>
    public static readonly string[] tokenNames = new string[] {
        "<invalid>", 
        "<EOR>", 
        "<DOWN>", 
        "<UP>", 
        "BITWISE_OR", 
        "BITWISE_AND", 
        "XOR", 
        "EQ", 
        "NEQ", 
        "GT", 
        "LT", 
        "GTE", 
        "LTE", 
        "ASSIGN", 
        "ADD", 
        "SUBTRACT", 
        "MULTIPLY", 
        "DIVIDE", 
        "MODULUS", 
        "SHIFT_LEFT", 
        "SHIFT_RIGHT", 
        "LPAREN", 
        "RPAREN", 
        "SEMI", 
        "INT", 
        "HEX", 
        "STRING", 
        "COMMENT", 
        "WS", 
        "'driveDescription'", 
        "'CURRENT'", 
        "'MAX'", 
        "'MIN'", 
        "'BOUNDARY'", 
        "'SYMBOL'", 
        "'ABS'", 
        "'LOOKUP'", 
        "'DRIVE_CODE'"
    };


	#region Follow sets
   	/// <summary>
   	/// One follow set per PushFollow or Match site, each named after the element and the rule it
   	/// follows. The base recognizer combines the sets on the follow stack during error recovery to
   	/// choose where to resynchronize.
   	/// </summary>
   	public static readonly BitSet FOLLOW_numeric_in_output284 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_driveDescription_in_output296 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_lookup_in_output308 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_29_in_driveDescription326 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_numeric_or_in_numeric347 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_numeric_xor_in_numeric_or369 = new BitSet(new ulong[]{0x0000000000000012UL});
   	/// <summary>
   	/// The sets used after an operator and after an opening parenthesis share one value. If the
   	/// tokens that can begin an operand change, each of these sets has to change along with the
   	/// switches in output and numericAtom.
   	/// </summary>
   	public static readonly BitSet FOLLOW_BITWISE_OR_in_numeric_or377 = new BitSet(new ulong[]{0x0000002FD3200000UL});
   	public static readonly BitSet FOLLOW_numeric_xor_in_numeric_or381 = new BitSet(new ulong[]{0x0000000000000012UL});
   	public static readonly BitSet FOLLOW_numeric_and_in_numeric_xor410 = new BitSet(new ulong[]{0x0000000000000042UL});
   	public static readonly BitSet FOLLOW_XOR_in_numeric_xor416 = new BitSet(new ulong[]{0x0000002FD3200000UL});
   	public static readonly BitSet FOLLOW_numeric_and_in_numeric_xor420 = new BitSet(new ulong[]{0x0000000000000042UL});
   	public static readonly BitSet FOLLOW_numeric_shift_in_numeric_and447 = new BitSet(new ulong[]{0x0000000000000022UL});
   	public static readonly BitSet FOLLOW_BITWISE_AND_in_numeric_and454 = new BitSet(new ulong[]{0x0000002FD3200000UL});
   	public static readonly BitSet FOLLOW_numeric_shift_in_numeric_and458 = new BitSet(new ulong[]{0x0000000000000022UL});
   	public static readonly BitSet FOLLOW_numeric_add_sub_in_numeric_shift483 = new BitSet(new ulong[]{0x0000000000180002UL});
   	public static readonly BitSet FOLLOW_SHIFT_LEFT_in_numeric_shift489 = new BitSet(new ulong[]{0x0000002FD3200000UL});
   	public static readonly BitSet FOLLOW_numeric_add_sub_in_numeric_shift493 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_SHIFT_RIGHT_in_numeric_shift505 = new BitSet(new ulong[]{0x0000002FD3200000UL});
   	public static readonly BitSet FOLLOW_numeric_add_sub_in_numeric_shift509 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_numeric_mult_div_in_numeric_add_sub539 = new BitSet(new ulong[]{0x000000000000C002UL});
   	public static readonly BitSet FOLLOW_ADD_in_numeric_add_sub545 = new BitSet(new ulong[]{0x0000002FD3200000UL});
   	public static readonly BitSet FOLLOW_numeric_mult_div_in_numeric_add_sub549 = new BitSet(new ulong[]{0x000000000000C002UL});
   	public static readonly BitSet FOLLOW_SUBTRACT_in_numeric_add_sub558 = new BitSet(new ulong[]{0x0000002FD3200000UL});
   	public static readonly BitSet FOLLOW_numeric_mult_div_in_numeric_add_sub562 = new BitSet(new ulong[]{0x000000000000C002UL});
   	public static readonly BitSet FOLLOW_numericAtom_in_numeric_mult_div592 = new BitSet(new ulong[]{0x0000000000070002UL});
   	public static readonly BitSet FOLLOW_MULTIPLY_in_numeric_mult_div598 = new BitSet(new ulong[]{0x0000002FD3200000UL});
   	public static readonly BitSet FOLLOW_numericAtom_in_numeric_mult_div602 = new BitSet(new ulong[]{0x0000000000070002UL});
   	public static readonly BitSet FOLLOW_DIVIDE_in_numeric_mult_div611 = new BitSet(new ulong[]{0x0000002FD3200000UL});
   	public static readonly BitSet FOLLOW_numericAtom_in_numeric_mult_div615 = new BitSet(new ulong[]{0x0000000000070002UL});
   	public static readonly BitSet FOLLOW_MODULUS_in_numeric_mult_div624 = new BitSet(new ulong[]{0x0000002FD3200000UL});
   	public static readonly BitSet FOLLOW_numericAtom_in_numeric_mult_div628 = new BitSet(new ulong[]{0x0000000000070002UL});
   	public static readonly BitSet FOLLOW_INT_in_numericAtom664 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_HEX_in_numericAtom674 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_30_in_numericAtom681 = new BitSet(new ulong[]{0x0000000000200000UL});
   	public static readonly BitSet FOLLOW_LPAREN_in_numericAtom683 = new BitSet(new ulong[]{0x0000000001000000UL});
   	public static readonly BitSet FOLLOW_INT_in_numericAtom687 = new BitSet(new ulong[]{0x0000000000400000UL});
   	public static readonly BitSet FOLLOW_RPAREN_in_numericAtom689 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_31_in_numericAtom696 = new BitSet(new ulong[]{0x0000000000200000UL});
   	public static readonly BitSet FOLLOW_LPAREN_in_numericAtom698 = new BitSet(new ulong[]{0x0000000001000000UL});
   	public static readonly BitSet FOLLOW_INT_in_numericAtom702 = new BitSet(new ulong[]{0x0000000000400000UL});
   	public static readonly BitSet FOLLOW_RPAREN_in_numericAtom704 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_32_in_numericAtom712 = new BitSet(new ulong[]{0x0000000000200000UL});
   	public static readonly BitSet FOLLOW_LPAREN_in_numericAtom714 = new BitSet(new ulong[]{0x0000000001000000UL});
   	public static readonly BitSet FOLLOW_INT_in_numericAtom718 = new BitSet(new ulong[]{0x0000000000400000UL});
   	public static readonly BitSet FOLLOW_RPAREN_in_numericAtom720 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_33_in_numericAtom728 = new BitSet(new ulong[]{0x0000000000200000UL});
   	public static readonly BitSet FOLLOW_LPAREN_in_numericAtom730 = new BitSet(new ulong[]{0x0000000001000000UL});
   	public static readonly BitSet FOLLOW_INT_in_numericAtom734 = new BitSet(new ulong[]{0x0000000000400000UL});
   	public static readonly BitSet FOLLOW_RPAREN_in_numericAtom736 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_34_in_numericAtom743 = new BitSet(new ulong[]{0x0000000000200000UL});
   	public static readonly BitSet FOLLOW_LPAREN_in_numericAtom745 = new BitSet(new ulong[]{0x0000000001000000UL});
   	public static readonly BitSet FOLLOW_INT_in_numericAtom749 = new BitSet(new ulong[]{0x0000000000400000UL});
   	public static readonly BitSet FOLLOW_RPAREN_in_numericAtom751 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_35_in_numericAtom758 = new BitSet(new ulong[]{0x0000000000200000UL});
   	public static readonly BitSet FOLLOW_LPAREN_in_numericAtom760 = new BitSet(new ulong[]{0x0000002FD3200000UL});
   	public static readonly BitSet FOLLOW_numeric_in_numericAtom764 = new BitSet(new ulong[]{0x0000000000400000UL});
   	public static readonly BitSet FOLLOW_RPAREN_in_numericAtom766 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_driveCode_in_numericAtom777 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_LPAREN_in_numericAtom786 = new BitSet(new ulong[]{0x0000002FD3200000UL});
   	public static readonly BitSet FOLLOW_numeric_in_numericAtom791 = new BitSet(new ulong[]{0x0000000000400000UL});
   	public static readonly BitSet FOLLOW_RPAREN_in_numericAtom793 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_STRING_in_numericAtom805 = new BitSet(new ulong[]{0x0000000000000002UL});
   	public static readonly BitSet FOLLOW_36_in_lookup827 = new BitSet(new ulong[]{0x0000000000200000UL});
   	public static readonly BitSet FOLLOW_LPAREN_in_lookup829 = new BitSet(new ulong[]{0x0000002FD3200000UL});
   	public static readonly BitSet FOLLOW_numeric_in_lookup833 = new BitSet(new ulong[]{0x0000000000400000UL});
   	public static readonly BitSet FOLLOW_RPAREN_in_lookup835 = new BitSet(new ulong[]{0x0000000000000002UL});
   	/// <summary>
   	/// The last follow set, used after the 'DRIVE_CODE' keyword. Like the other sets that follow a
   	/// complete operand, it shares one value with them.
   	/// </summary>
   	public static readonly BitSet FOLLOW_37_in_driveCode861 = new BitSet(new ulong[]{0x0000000000000002UL});

	#endregion
}
}
