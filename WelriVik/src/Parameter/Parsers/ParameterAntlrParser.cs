// $ANTLR 3.5.2 D:/Project/OTS/Version Control/OptiTools Studio - HS/DriveSupport/ParameterAntlr.g 2025-02-25 14:47:15

using System;
using System.Collections.Generic;
using Antlr.Runtime;
using Stack = System.Collections.Generic.Stack<object>;
using WelriVik.Parameter;


#pragma warning disable 168, 219
#pragma warning disable 162

namespace WelriVik.Parameter.Parsers
{
/// <summary>
/// Parses a small rule language from an ANTLR token stream and evaluates it during the parse, with
/// no tree built: each rule method consumes tokens and returns its computed int or bool. Boolean
/// conditions (expr and subExpr) pick the branches of if/else blocks (selective). Integer
/// expressions (numeric down to numericAtom) compute values. PARAM_VALUE, DRIVE_CODE and IS_KW read
/// from the object given to SetEvaluator, and SET_PARAM_VALUE writes to it.
/// </summary>
public class ParameterAntlrParser : Parser
{
	/// <summary>
	/// Display names indexed by token type, so tokenNames[t] names the token whose constant is t;
	/// for example index 35 is the 'if' literal and 46 the 'IS_KW' literal. The runtime reads this
	/// table when it prints tokens in error reports, so its order must stay aligned with the
	/// constants below.
	/// </summary>
	public static readonly string[] tokenNames = new string[] {
		"<invalid>", "<EOR>", "<DOWN>", "<UP>", "LOGICAL_OR", "LOGICAL_AND", 
		"BITWISE_OR", "BITWISE_AND", "XOR", "EQ", "NEQ", "GT", "LT", "GTE", "LTE", 
		"ASSIGN", "ADD", "SUBTRACT", "MULTIPLY", "DIVIDE", "MODULUS", "SHIFT_LEFT", 
		"SHIFT_RIGHT", "LPAREN", "RPAREN", "SEMI", "TRUE", "FALSE", "INT", "HEX", 
		"STRING", "PARAM_INT_MODIFIER", "PARAM_STRING_MODIFIER", "COMMENT", "WS", 
		"'if'", "'{'", "'}'", "'else'", "'SET_PARAM_VALUE'", "','", "').'", "'\"'", 
		"'PARAM_VALUE'", "'DRIVE_CODE'", "'DRIVE_SUB_CODE'", "'IS_KW'"
	};
	/// <summary>
	/// No lookahead test in this parser matches EOF, so loops stop on it and any token still
	/// required at end of input fails through the rule's error handler.
	/// </summary>
	public const int EOF=-1;
	/// <summary>
	/// T__35 to T__46 are the literal keyword and punctuation tokens, and the methods compare
	/// against the bare numbers rather than these names. Read them through tokenNames: 35 'if', 36
	/// '{', 37 '}', 38 'else', 39 SET_PARAM_VALUE, 40 ',', 41 ').', 42 the double quote, 43
	/// PARAM_VALUE, 44 DRIVE_CODE, 45 DRIVE_SUB_CODE, 46 IS_KW.
	/// </summary>
	public const int T__35=35;
	public const int T__36=36;
	public const int T__37=37;
	public const int T__38=38;
	public const int T__39=39;
	public const int T__40=40;
	public const int T__41=41;
	public const int T__42=42;
	public const int T__43=43;
	public const int T__44=44;
	public const int T__45=45;
	public const int T__46=46;
	/// <summary>
	/// Several lookahead tests below use numeric ranges over these values. INT..STRING (28 to 30)
	/// covers INT, HEX and STRING, and 43..45 covers PARAM_VALUE, DRIVE_CODE and DRIVE_SUB_CODE, so
	/// renumbering any of them changes what those checks accept.
	/// </summary>
	public const int ADD=16;
	public const int ASSIGN=15;
	public const int BITWISE_AND=7;
	public const int BITWISE_OR=6;
	public const int COMMENT=33;
	public const int DIVIDE=19;
	public const int EQ=9;
	public const int FALSE=27;
	public const int GT=11;
	public const int GTE=13;
	public const int HEX=29;
	public const int INT=28;
	public const int LOGICAL_AND=5;
	public const int LOGICAL_OR=4;
	public const int LPAREN=23;
	public const int LT=12;
	public const int LTE=14;
	public const int MODULUS=20;
	public const int MULTIPLY=18;
	public const int NEQ=10;
	public const int PARAM_INT_MODIFIER=31;
	public const int PARAM_STRING_MODIFIER=32;
	public const int RPAREN=24;
	public const int SEMI=25;
	public const int SHIFT_LEFT=21;
	public const int SHIFT_RIGHT=22;
	public const int STRING=30;
	public const int SUBTRACT=17;
	public const int TRUE=26;
	public const int WS=34;
	public const int XOR=8;

    /// <summary>
    /// Lets the runtime turn a token type into a readable name when it formats a syntax error.
    /// </summary>
    public override string[] TokenNames {
		get { return ParameterAntlrParser.tokenNames; }
    }

    /// <summary>
    /// Reported by the runtime in diagnostics only; parsing does not depend on it.
    /// </summary>
    public override string GrammarFileName {
		get { return "D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterAntlr.g"; }
    }


    /// <summary>
    /// Source of every external value and target of every write: paramValue, driveCode and isKw
    /// read from it, and paramSetInt and paramSetString write to it. It stays null until
    /// SetEvaluator runs. Parsing input that reaches those rules before then throws
    /// NullReferenceException, which the RecognitionException handlers do not catch.
    /// </summary>
    private Parameter evaluator;

    /// <summary>
    /// Creates a fresh RecognizerSharedState, so this parser keeps its own follow stack and error
    /// flags.
    /// </summary>
    public ParameterAntlrParser(ITokenStream input)
    	: this(input, new RecognizerSharedState()) {
    }

    /// <summary>
    /// The state carries the follow-set stack that PushFollow and state._fsp-- maintain. It also
    /// carries the error-recovery flags used by ReportError and Recover.
    /// </summary>
    public ParameterAntlrParser(ITokenStream input, RecognizerSharedState state)
    	: base(input, state) {
        InitializeCyclicDFAs();
    }

    

    /// <summary>
    /// Call this before parsing any input that refers to parameters, DRIVE_CODE or IS_KW. The same
    /// object then serves every later rule call until it is replaced.
    /// </summary>
    public void SetEvaluator(Parameter e)
    {
        evaluator = e;
    }

    private void DebugInfo(string s)
    {
    }

    /// <summary>
    /// Parses one or more consecutive blocks of the form if ( expr ) { items }, each with an
    /// optional else. The else is either a braced item list or another if chain, and the method
    /// returns the value of the last item taken. ConditionTrue tells whether the enclosing branch
    /// is live, and it is ANDed into the flag handed to nested items. SET_PARAM_VALUE writes in a
    /// dead branch are therefore parsed but not performed. Every branch is parsed in full either
    /// way, which keeps the token position correct for what follows.
    /// </summary>
    public int selective(bool ConditionTrue)
    {
    	// Stays 0 when no taken branch assigns it, for example a false condition with no else.
    	int value = 0;
    
    	int stmt_opt = default(int);
    	bool ct_opt = default(bool);
    	int s1 = 0;

    	int s2 = 0;

        try 
    	{
    	    // cnt6 counts if blocks. At least one is required, so a first token other than 35
    	    // ('if') raises EarlyExitException; after that, any token that is not 'if' ends the
    	    // chain.
    	    int cnt6 = 0;
    	    while (true) 
    	    {
    	        int alt6 = 2;
    	        int LA6_0 = input.LA(1);

    	        if ((LA6_0 == 35))
    	        {
    	            alt6 = 1;
    	        }

    	        if (alt6 != 1)
    	        {
    	            // Leaves the chain normally once at least one if block has been parsed.
    	            if (cnt6 >= 1) break;

    	            EarlyExitException eee6 = new EarlyExitException(6, input);
    	            throw eee6;
    	        }

    	        Match(input, 35, FOLLOW_35_in_selective313); 
    	        Match(input, LPAREN, FOLLOW_LPAREN_in_selective315); 
    	        // Each PushFollow is paired with the state._fsp-- after the call returns, which
    	        // pops that follow set again. Dropping either half misaligns the stack that
    	        // recovery reads.
    	        PushFollow(FOLLOW_expr_in_selective319);
    	        // The condition is evaluated once here and reused for both the then and else
    	        // branches below.
    	        ct_opt = expr();
    	        state._fsp--;

    	        Match(input, RPAREN, FOLLOW_RPAREN_in_selective321); 
    	        // 36 is '{', which opens the then-block.
    	        Match(input, 36, FOLLOW_36_in_selective323); 

    	        // cnt2 counts items in the then-block. An empty block {} fails with
    	        // EarlyExitException because at least one item is required.
    	        int cnt2 = 0;
    	        while (true) 
    	        {
    	            int alt2 = 2;
    	            int LA2_0 = input.LA(1);

    	            // An item can start with INT, HEX or STRING, with 35 'if', with 39
    	            // SET_PARAM_VALUE, or with 43 to 45. Any other token, normally the closing
    	            // '}', ends the item list.
    	            if (((LA2_0 >= INT && LA2_0 <= STRING) || LA2_0 == 35 || LA2_0 == 39 || (LA2_0 >= 43 && LA2_0 <= 45)))
    	            {
    	                alt2 = 1;
    	            }

    	            if (alt2 != 1)
    	            {
    	                if (cnt2 >= 1) break;

    	                EarlyExitException eee2 = new EarlyExitException(2, input);
    	                throw eee2;
    	            }

    	            int alt1 = 2;
    	            int LA1_0 = input.LA(1);

    	            // Splits the item start set into value or write statements on one side and a
    	            // nested if on the other.
    	            if (((LA1_0 >= INT && LA1_0 <= STRING) || LA1_0 == 39 || (LA1_0 >= 43 && LA1_0 <= 45)))
    	            {
    	                alt1 = 1;
    	            }
    	            else if ((LA1_0 == 35))
    	            {
    	                alt1 = 2;
    	            }
    	            else 
    	            {
    	                NoViableAltException nvae_d1s0 =
    	                    new NoViableAltException("", 1, 0, input);

    	                throw nvae_d1s0;
    	            }

    	            switch (alt1) 
    	            {
    	            case 1 :
    	                {
    	                	PushFollow(FOLLOW_numeric_or_set_param_in_selective333);
    	                	// & is the non-short-circuit bool AND, so the child is live only when
    	                	// both the enclosing branch and this condition are true. With
    	                	// ConditionTrue true and ct_opt false, for example, it receives false
    	                	// and any write inside it is suppressed.
    	                	s1 = numeric_or_set_param(ConditionTrue&ct_opt);
    	                	state._fsp--;

    	                	Match(input, SEMI, FOLLOW_SEMI_in_selective337); 
    	                	// Each item taken while ct_opt holds overwrites value, so a block { 1;
    	                	// 2; } leaves 2.
    	                	if (ct_opt) { value = s1; DebugInfo("selective "+value.ToString()); } 

    	                }
    	                break;
    	            case 2 :
    	                {
    	                	PushFollow(FOLLOW_selective_in_selective352);
    	                	// A nested if inherits the combined flag. Its result replaces value
    	                	// only when this branch is live, so a nested chain in a dead branch
    	                	// does not pass its value up.
    	                	s2 = selective(ConditionTrue&ct_opt);
    	                	state._fsp--;

    	                	if (ConditionTrue&ct_opt) { value = s2; } 

    	                }
    	                break;
    	            }
    	            cnt2++;
    	        }

    	        // 37 is '}'. After it, 38 'else' is optional; with no else the code goes straight
    	        // to the next if block or ends the chain.
    	        Match(input, 37, FOLLOW_37_in_selective367); 

    	        int alt5 = 2;
    	        int LA5_0 = input.LA(1);

    	        if ((LA5_0 == 38))
    	        {
    	            alt5 = 1;
    	        }

    	        if (alt5 == 1)
    	        {
    	            Match(input, 38, FOLLOW_38_in_selective373); 

    	            int alt4 = 2;
    	            int LA4_0 = input.LA(1);

    	            // After 'else', 36 '{' opens a block and 35 'if' starts an else-if chain. Any
    	            // other token is a syntax error at this point.
    	            if ((LA4_0 == 36))
    	            {
    	                alt4 = 1;
    	            }
    	            else if ((LA4_0 == 35))
    	            {
    	                alt4 = 2;
    	            }
    	            else 
    	            {
    	                NoViableAltException nvae_d4s0 =
    	                    new NoViableAltException("", 4, 0, input);

    	                throw nvae_d4s0;
    	            }

    	            switch (alt4) 
    	            {
    	            case 1 :
    	                {
    	                	Match(input, 36, FOLLOW_36_in_selective378); 

    	                	// Same item loop as the then-block, with the flag inverted: items here
    	                	// are live only when the enclosing branch is live and the condition
    	                	// was false.
    	                	int cnt3 = 0;
    	                	while (true) 
    	                	{
    	                	    int alt3 = 3;
    	                	    int LA3_0 = input.LA(1);

    	                	    if (((LA3_0 >= INT && LA3_0 <= STRING) || LA3_0 == 39 || (LA3_0 >= 43 && LA3_0 <= 45)))
    	                	    {
    	                	        alt3 = 1;
    	                	    }
    	                	    else if ((LA3_0 == 35))
    	                	    {
    	                	        alt3 = 2;
    	                	    }

    	                	    if (alt3 == 1)
    	                	    {
    	                	    	PushFollow(FOLLOW_numeric_or_set_param_in_selective388);
    	                	    	stmt_opt = numeric_or_set_param(ConditionTrue&!ct_opt);
    	                	    	state._fsp--;

    	                	    	Match(input, SEMI, FOLLOW_SEMI_in_selective392); 
    	                	    	// Records the item result whenever the condition was false,
    	                	    	// mirroring the ct_opt check in the then-block.
    	                	    	if(!ct_opt) { value = stmt_opt; } 
    	                	    }
    	                	    else if (alt3 == 2)
    	                	    {
    	                	    	PushFollow(FOLLOW_selective_in_selective408);
    	                	    	s2 = selective(ConditionTrue&!ct_opt);
    	                	    	state._fsp--;

    	                	    	if (ConditionTrue&!ct_opt) { value = s2; } 
    	                	    }
    	                	    else 
    	                	    {
    	                	        // The else block also needs at least one item. This break
    	                	        // fires on the first token that cannot start an item, once one
    	                	        // or more items have been parsed.
    	                	        if (cnt3 >= 1) break;

    	                	        EarlyExitException eee3 = new EarlyExitException(3, input);
    	                	        throw eee3;
    	                	    }
    	                	    cnt3++;
    	                	}

    	                	Match(input, 37, FOLLOW_37_in_selective418); 

    	                }
    	                break;
    	            case 2 :
    	                {
    	                	PushFollow(FOLLOW_selective_in_selective426);
    	                	// Else-if: the chained selective parses its own if/else and, when
    	                	// live, supplies the value. if (FALSE) {1;} else if (TRUE) {2;} passes
    	                	// true & !false = true down, the inner block yields 2, and 2 is
    	                	// returned.
    	                	s2 = selective(ConditionTrue&!ct_opt);
    	                	state._fsp--;

    	                	if (ConditionTrue&!ct_opt) { value = s2; } 

    	                }
    	                break;
    	            }
    	        }

    	        // Loops back so that another 'if' directly after this block joins the same chain,
    	        // and a later taken block overwrites value. if (TRUE) {1;} if (TRUE) {2;} returns
    	        // 2.
    	        cnt6++;
    	    }

        }
        catch (RecognitionException re) 
    	{
            // On a syntax error the runtime reports it and skips input up to a token in the follow
            // sets pushed by PushFollow. The method then returns the value reached so far, so
            // callers get a partial or 0 result instead of an exception.
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Parses a single statement, which is either an arithmetic value or a SET_PARAM_VALUE write. A
    /// value returns its number; a write returns -1 and is performed only when ConditionTrue is
    /// true.
    /// </summary>
    public int numeric_or_set_param(bool ConditionTrue)
    {
    	int value = 0;
    
    	int Num_Input_Value = default(int);

        try 
    	{
    	    int alt7 = 2;
    	    int LA7_0 = input.LA(1);

    	    // INT, HEX, STRING and 43 to 45 begin an arithmetic value, and 39 begins a write. 35
    	    // 'if' is not accepted here, so callers check for it before calling this method.
    	    if (((LA7_0 >= INT && LA7_0 <= STRING) || (LA7_0 >= 43 && LA7_0 <= 45)))
    	    {
    	        alt7 = 1;
    	    }
    	    else if ((LA7_0 == 39))
    	    {
    	        alt7 = 2;
    	    }
    	    else 
    	    {
    	        NoViableAltException nvae_d7s0 =
    	            new NoViableAltException("", 7, 0, input);

    	        throw nvae_d7s0;
    	    }
    	    switch (alt7) 
    	    {
    	        case 1 :
    	            {
    	            	PushFollow(FOLLOW_numeric_in_numeric_or_set_param470);
    	            	Num_Input_Value = numeric();
    	            	state._fsp--;

    	            	 value = Num_Input_Value; DebugInfo("nosp (num) "+Num_Input_Value.ToString()); 

    	            }
    	            break;
    	        case 2 :
    	            {
    	            	PushFollow(FOLLOW_paramSet_in_numeric_or_set_param482);
    	            	paramSet(ConditionTrue);
    	            	state._fsp--;

    	            	 // -1 marks a write; the int returned by paramSet is not used.
    	            	 value = -1; DebugInfo("nosp (assign) "); 

    	            }
    	            break;

    	    }
    	}
        catch (RecognitionException re) 
    	{
            // After recovery the statement yields 0, whichever alternative had been chosen.
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Parses the right-hand side of an integer SET_PARAM_VALUE. It is either an if chain evaluated
    /// as live, or one or more statements in a row, of which the last result is returned. So 3 5
    /// yields 5, and a chain whose taken branch holds 7; yields 7.
    /// </summary>
    public int processed_value()
    {
    	int value = 0;
    
    	int iDM_selective = default(int);
    	int DM_Content = default(int);

        try 
    	{
    	    int alt9 = 2;
    	    int LA9_0 = input.LA(1);

    	    // 35 'if' selects the chain; every other accepted token starts the statement run.
    	    if ((LA9_0 == 35))
    	    {
    	        alt9 = 1;
    	    }
    	    else if (((LA9_0 >= INT && LA9_0 <= STRING) || LA9_0 == 39 || (LA9_0 >= 43 && LA9_0 <= 45)))
    	    {
    	        alt9 = 2;
    	    }
    	    else 
    	    {
    	        NoViableAltException nvae_d9s0 =
    	            new NoViableAltException("", 9, 0, input);

    	        throw nvae_d9s0;
    	    }
    	    switch (alt9) 
    	    {
    	        case 1 :
    	            {
    	            	PushFollow(FOLLOW_selective_in_processed_value507);
    	            	// Passing true makes the chain live at its top level; its own conditions
    	            	// then decide which branches are taken.
    	            	iDM_selective = selective(true);
    	            	state._fsp--;

    	            	 value = iDM_selective; DebugInfo("proc val (sel) "+iDM_selective.ToString()); 

    	            }
    	            break;
    	        case 2 :
    	            {
    	            	// cnt8 requires at least one statement. The loop stops at the first token
    	            	// that cannot start one, normally the SEMI that paramSetInt matches next.
    	            	int cnt8 = 0;
    	            	while (true) 
    	            	{
    	            	    int alt8 = 2;
    	            	    int LA8_0 = input.LA(1);

    	            	    if (((LA8_0 >= INT && LA8_0 <= STRING) || LA8_0 == 39 || (LA8_0 >= 43 && LA8_0 <= 45)))
    	            	    {
    	            	        alt8 = 1;
    	            	    }

    	            	    if (alt8 == 1)
    	            	    {
    	            	    	PushFollow(FOLLOW_numeric_or_set_param_in_processed_value520);
    	            	    	DM_Content = numeric_or_set_param(true);
    	            	    	state._fsp--;

    	            	    	 // Overwritten on every pass, so only the last statement's result
    	            	    	 // survives, and a write statement contributes -1.
    	            	    	 value = DM_Content; DebugInfo("proc val (num) "+DM_Content.ToString()); 
    	            	    }
    	            	    else 
    	            	    {
    	            	        if (cnt8 >= 1) break;

    	            	        EarlyExitException eee8 = new EarlyExitException(8, input);
    	            	        throw eee8;
    	            	    }
    	            	    cnt8++;
    	            	}

    	            }
    	            break;

    	    }
    	}
        catch (RecognitionException re) 
    	{
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Parses numeric, then exactly one of EQ, NEQ, LT, GT, GTE or LTE, then numeric, and returns
    /// the comparison. Both sides are full arithmetic expressions, so 3 ADD 4 GT 6 compares 7 with
    /// 6 and gives true. A missing operator raises NoViableAltException. In 1 LT 2 LT 3 the second
    /// LT is left unconsumed for the caller.
    /// </summary>
    public bool int_comparison()
    {
    	bool value = false;
    
    	// Holds the left operand, which numeric fills in.
    	int numeric_or_set_param1 = 0;

    	int rI = 0;

    	int neqValue = 0;

    	int ltValue = 0;

    	int gtValue = 0;

    	int gteValue = 0;

    	int lteValue = 0;


        try 
    	{
    	    {
    	    	PushFollow(FOLLOW_numeric_in_int_comparison545);
    	    	numeric_or_set_param1 = numeric();
    	    	state._fsp--;

    	    	int alt10 = 6;
    	    	// One token of lookahead after the left operand picks the operator. Each case
    	    	// below then matches that token and parses the right operand.
    	    	switch (input.LA(1)) 
    	    	{
    	    	case EQ:
    	    		{
    	    	    alt10 = 1;
    	    	    }
    	    	    break;
    	    	case NEQ:
    	    		{
    	    	    alt10 = 2;
    	    	    }
    	    	    break;
    	    	case LT:
    	    		{
    	    	    alt10 = 3;
    	    	    }
    	    	    break;
    	    	case GT:
    	    		{
    	    	    alt10 = 4;
    	    	    }
    	    	    break;
    	    	case GTE:
    	    		{
    	    	    alt10 = 5;
    	    	    }
    	    	    break;
    	    	case LTE:
    	    		{
    	    	    alt10 = 6;
    	    	    }
    	    	    break;
    	    		default:
    	    		    NoViableAltException nvae_d10s0 =
    	    		        new NoViableAltException("", 10, 0, input);

    	    		    throw nvae_d10s0;
    	    	}

    	    	switch (alt10) 
    	    	{
    	    	    case 1 :
    	    	        {
    	    	        	Match(input, EQ, FOLLOW_EQ_in_int_comparison552); 
    	    	        	PushFollow(FOLLOW_numeric_in_int_comparison556);
    	    	        	rI = numeric();
    	    	        	state._fsp--;

    	    	        	 // Plain int equality, e.g. 0x... HEX and INT operands compare by
    	    	        	 // their parsed values, not by their text.
    	    	        	 value = (numeric_or_set_param1 == rI); DebugInfo("EQ "+numeric_or_set_param1.ToString()+" "+rI.ToString()); 

    	    	        }
    	    	        break;
    	    	    case 2 :
    	    	        {
    	    	        	Match(input, NEQ, FOLLOW_NEQ_in_int_comparison565); 
    	    	        	PushFollow(FOLLOW_numeric_in_int_comparison569);
    	    	        	neqValue = numeric();
    	    	        	state._fsp--;

    	    	        	 value = (numeric_or_set_param1 != neqValue); DebugInfo("NEQ "+numeric_or_set_param1.ToString()+" "+neqValue.ToString()); 

    	    	        }
    	    	        break;
    	    	    case 3 :
    	    	        {
    	    	        	Match(input, LT, FOLLOW_LT_in_int_comparison578); 
    	    	        	PushFollow(FOLLOW_numeric_in_int_comparison582);
    	    	        	ltValue = numeric();
    	    	        	state._fsp--;

    	    	        	 value = (numeric_or_set_param1 < ltValue); DebugInfo("LT "+numeric_or_set_param1.ToString()+" "+ltValue.ToString()); 

    	    	        }
    	    	        break;
    	    	    case 4 :
    	    	        {
    	    	        	Match(input, GT, FOLLOW_GT_in_int_comparison591); 
    	    	        	PushFollow(FOLLOW_numeric_in_int_comparison595);
    	    	        	gtValue = numeric();
    	    	        	state._fsp--;

    	    	        	 value = (numeric_or_set_param1 > gtValue); DebugInfo("GT "+numeric_or_set_param1.ToString()+" "+gtValue.ToString()); 

    	    	        }
    	    	        break;
    	    	    case 5 :
    	    	        {
    	    	        	Match(input, GTE, FOLLOW_GTE_in_int_comparison604); 
    	    	        	PushFollow(FOLLOW_numeric_in_int_comparison608);
    	    	        	gteValue = numeric();
    	    	        	state._fsp--;

    	    	        	 value = (numeric_or_set_param1 >= gteValue); DebugInfo("GTE "+numeric_or_set_param1.ToString()+" "+gteValue.ToString()); 

    	    	        }
    	    	        break;
    	    	    case 6 :
    	    	        {
    	    	        	Match(input, LTE, FOLLOW_LTE_in_int_comparison617); 
    	    	        	PushFollow(FOLLOW_numeric_in_int_comparison621);
    	    	        	lteValue = numeric();
    	    	        	state._fsp--;

    	    	        	 value = (numeric_or_set_param1 <= lteValue); DebugInfo("LTE "+numeric_or_set_param1.ToString()+" "+lteValue.ToString()); 

    	    	        }
    	    	        break;

    	    	}


    	    }

    	}
        catch (RecognitionException re) 
    	{
            // A failed comparison yields false after recovery, so the enclosing condition behaves
            // as if the comparison were false.
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Parses subExpr operands joined by LOGICAL_OR and LOGICAL_AND and folds them strictly left to
    /// right, with no precedence between the two. TRUE LOGICAL_OR FALSE LOGICAL_AND FALSE becomes
    /// (true | false) &amp; false = false. Parentheses, handled in subExpr, group operands
    /// differently.
    /// </summary>
    public bool expr()
    {
    	bool value = false;
    
    	bool ceRoot_se1 = default(bool);

    	bool se = false;

        try 
    	{
    	    {
    	    	PushFollow(FOLLOW_subExpr_in_expr653);
    	    	ceRoot_se1 = subExpr();
    	    	state._fsp--;

    	    	 value = ceRoot_se1; 
    	    	// The loop ends at the first token that is neither operator, such as the RPAREN
    	    	// that closes an if condition.
    	    	while (true) 
    	    	{
    	    	    int alt11 = 3;
    	    	    int LA11_0 = input.LA(1);

    	    	    if ((LA11_0 == LOGICAL_OR))
    	    	    {
    	    	        alt11 = 1;
    	    	    }
    	    	    else if ((LA11_0 == LOGICAL_AND))
    	    	    {
    	    	        alt11 = 2;
    	    	    }

    	    	    if (alt11 == 1)
    	    	    {
    	    	    	Match(input, LOGICAL_OR, FOLLOW_LOGICAL_OR_in_expr666); 
    	    	    	PushFollow(FOLLOW_subExpr_in_expr670);
    	    	    	se = subExpr();
    	    	    	state._fsp--;

    	    	    	 // |= and &= do not short-circuit, and the right subExpr has already been
    	    	    	 // parsed and evaluated. Every PARAM_VALUE and IS_KW in a condition is
    	    	    	 // therefore read, whatever the left side was.
    	    	    	 value |= se; 
    	    	    }
    	    	    else if (alt11 == 2)
    	    	    {
    	    	    	Match(input, LOGICAL_AND, FOLLOW_LOGICAL_AND_in_expr684); 
    	    	    	PushFollow(FOLLOW_subExpr_in_expr688);
    	    	    	se = subExpr();
    	    	    	state._fsp--;

    	    	    	 value &= se; 
    	    	    }
    	    	    else 
    	    	    {
    	    	        break;
    	    	    }
    	    	}

    	    }

    	}
        catch (RecognitionException re) 
    	{
            // A broken condition yields whatever had been folded so far, false if nothing had.
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Parses one boolean operand: a parenthesised expr, a comparison, a TRUE or FALSE literal, or
    /// 46 IS_KW. The first token alone picks the alternative.
    /// </summary>
    public bool subExpr()
    {
    	bool value = false;
    
    	bool nested = default(bool);
    	bool comparison = default(bool);
    	bool isKw_subExpr1 = default(bool);

        try 
    	{
    	    int alt12 = 5;
    	    switch (input.LA(1)) 
    	    {
    	    case LPAREN:
    	    	{
    	        alt12 = 1;
    	        }
    	        break;
    	    // Any token that can begin an arithmetic value starts a comparison. A bare number with
    	    // no comparison operator is therefore rejected in int_comparison rather than read as a
    	    // boolean.
    	    case STRING:
    	    case INT:
    	    case HEX:
    	    case 43:
    	    case 44:
    	    case 45:
    	    	{
    	        alt12 = 2;
    	        }
    	        break;
    	    case TRUE:
    	    	{
    	        alt12 = 3;
    	        }
    	        break;
    	    case FALSE:
    	    	{
    	        alt12 = 4;
    	        }
    	        break;
    	    case 46:
    	    	{
    	        alt12 = 5;
    	        }
    	        break;
    	    	default:
    	    	    NoViableAltException nvae_d12s0 =
    	    	        new NoViableAltException("", 12, 0, input);

    	    	    throw nvae_d12s0;
    	    }

    	    switch (alt12) 
    	    {
    	        case 1 :
    	            {
    	            	// A parenthesised group is folded on its own before the outer chain
    	            	// continues, so TRUE LOGICAL_OR (FALSE LOGICAL_AND FALSE) gives true.
    	            	Match(input, LPAREN, FOLLOW_LPAREN_in_subExpr730); 
    	            	PushFollow(FOLLOW_expr_in_subExpr734);
    	            	nested = expr();
    	            	state._fsp--;

    	            	Match(input, RPAREN, FOLLOW_RPAREN_in_subExpr736); 
    	            	 value = nested; 

    	            }
    	            break;
    	        case 2 :
    	            {
    	            	PushFollow(FOLLOW_int_comparison_in_subExpr750);
    	            	comparison = int_comparison();
    	            	state._fsp--;

    	            	 value = comparison; DebugInfo("int comp "+comparison.ToString()); 

    	            }
    	            break;
    	        case 3 :
    	            {
    	            	Match(input, TRUE, FOLLOW_TRUE_in_subExpr765); 
    	            	 value = true; 

    	            }
    	            break;
    	        case 4 :
    	            {
    	            	Match(input, FALSE, FOLLOW_FALSE_in_subExpr776); 
    	            	 value = false; 

    	            }
    	            break;
    	        case 5 :
    	            {
    	            	PushFollow(FOLLOW_isKw_in_subExpr791);
    	            	isKw_subExpr1 = isKw();
    	            	state._fsp--;

    	            	 value = isKw_subExpr1; DebugInfo("is kW "+isKw_subExpr1.ToString()); 

    	            }
    	            break;

    	    }
    	}
        catch (RecognitionException re) 
    	{
            // An unrecognised first token is reported here and the operand counts as false.
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Top of the integer expression chain, returning the result of numeric_or. Binding runs from
    /// loosest to tightest: BITWISE_OR, XOR, BITWISE_AND, a single shift, ADD and SUBTRACT,
    /// MULTIPLY/DIVIDE/MODULUS, then atoms. Each level calls the next one for its operands.
    /// </summary>
    public int numeric()
    {
    	int value = 0;
    
    	int nor = default(int);

        try 
    	{
    	    {
    	    	{
    	    		PushFollow(FOLLOW_numeric_or_in_numeric815);
    	    		nor = numeric_or();
    	    		state._fsp--;

    	    		 value = nor; DebugInfo("numeric "+nor.ToString()); 

    	    	}


    	    }

    	}
        catch (RecognitionException re) 
    	{
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Folds one or more numeric_xor results with BITWISE_OR, left to right. 1 BITWISE_OR 2
    /// BITWISE_AND 3 is 1 | (2 &amp; 3) = 1 | 2 = 3, because AND binds tighter.
    /// </summary>
    public int numeric_or()
    {
    	int value = 0;
    
    	int nx1 = 0;

    	int nx2 = 0;

        try 
    	{
    	    {
    	    	PushFollow(FOLLOW_numeric_xor_in_numeric_or837);
    	    	nx1 = numeric_xor();
    	    	state._fsp--;

    	    	 value = nx1; DebugInfo("num or "+value.ToString()); 
    	    	while (true) 
    	    	{
    	    	    int alt13 = 2;
    	    	    int LA13_0 = input.LA(1);

    	    	    if ((LA13_0 == BITWISE_OR))
    	    	    {
    	    	        alt13 = 1;
    	    	    }

    	    	    if (alt13 != 1)
    	    	    {
    	    	        // Any token other than BITWISE_OR ends the chain and is left for the
    	    	        // caller.
    	    	        break;
    	    	    }

    	    	    Match(input, BITWISE_OR, FOLLOW_BITWISE_OR_in_numeric_or845); 
    	    	    PushFollow(FOLLOW_numeric_xor_in_numeric_or849);
    	    	    nx2 = numeric_xor();
    	    	    state._fsp--;

    	    	    value = value | nx2; DebugInfo("num or "+value.ToString()+" ("+nx1.ToString()+" | "+nx2.ToString()+")"); 
    	    	}

    	    }

    	}
        catch (RecognitionException re) 
    	{
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Folds numeric_and results with XOR. 6 XOR 3 gives 5, and 5 XOR 1 BITWISE_AND 1 gives 5 ^ (1
    /// &amp; 1) = 4.
    /// </summary>
    public int numeric_xor()
    {
    	int value = 0;
    
    	int na1 = default(int);
    	int na2 = default(int);

        try 
    	{
    	    {
    	    	PushFollow(FOLLOW_numeric_and_in_numeric_xor878);
    	    	na1 = numeric_and();
    	    	state._fsp--;

    	    	 value = na1; DebugInfo("num xor "+value.ToString());
    	    	while (true) 
    	    	{
    	    	    int alt14 = 2;
    	    	    int LA14_0 = input.LA(1);

    	    	    if ((LA14_0 == XOR))
    	    	    {
    	    	        alt14 = 1;
    	    	    }

    	    	    if (alt14 != 1)
    	    	    {
    	    	        break;
    	    	    }

    	    	    Match(input, XOR, FOLLOW_XOR_in_numeric_xor884); 
    	    	    PushFollow(FOLLOW_numeric_and_in_numeric_xor888);
    	    	    na2 = numeric_and();
    	    	    state._fsp--;

    	    	    value = value ^ na2; DebugInfo("num xor "+value.ToString()+" ("+na1.ToString()+" ^ "+na2.ToString()+")"); 
    	    	}

    	    }

    	}
        catch (RecognitionException re) 
    	{
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Folds numeric_shift results with BITWISE_AND, e.g. 12 BITWISE_AND 10 gives 8.
    /// </summary>
    public int numeric_and()
    {
    	int value = 0;
    
    	int ns1 = default(int);
    	int ns2 = default(int);

        try 
    	{
    	    {
    	    	PushFollow(FOLLOW_numeric_shift_in_numeric_and915);
    	    	ns1 = numeric_shift();
    	    	state._fsp--;

    	    	 value = ns1; DebugInfo("num and "+value.ToString());
    	    	while (true) 
    	    	{
    	    	    int alt15 = 2;
    	    	    int LA15_0 = input.LA(1);

    	    	    if ((LA15_0 == BITWISE_AND))
    	    	    {
    	    	        alt15 = 1;
    	    	    }

    	    	    if (alt15 != 1)
    	    	    {
    	    	        break;
    	    	    }

    	    	    Match(input, BITWISE_AND, FOLLOW_BITWISE_AND_in_numeric_and922); 
    	    	    PushFollow(FOLLOW_numeric_shift_in_numeric_and926);
    	    	    ns2 = numeric_shift();
    	    	    state._fsp--;

    	    	    value = value & ns2; DebugInfo("num and "+value.ToString()+" ("+ns1.ToString()+" & "+ns2.ToString()+")"); 
    	    	}

    	    }

    	}
        catch (RecognitionException re) 
    	{
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Applies at most one shift: after an optional SHIFT_LEFT or SHIFT_RIGHT and its right
    /// operand, the method returns. A second shift token is left unconsumed, and no rule that calls
    /// numeric accepts it next. Both operands are add/sub expressions, so 1 SHIFT_LEFT 2 ADD 1 is 1
    /// &lt;&lt; 3 = 8.
    /// </summary>
    public int numeric_shift()
    {
    	int value = 0;
    
    	int n = default(int);
    	int shift = default(int);

        try 
    	{
    	    {
    	    	PushFollow(FOLLOW_numeric_add_sub_in_numeric_shift951);
    	    	n = numeric_add_sub();
    	    	state._fsp--;

    	    	 value = n; DebugInfo("num shift "+value.ToString()); 
    	    	// alt16 stays 3 when no shift operator follows. The switch then does nothing and
    	    	// the add/sub result is returned unchanged.
    	    	int alt16 = 3;
    	    	int LA16_0 = input.LA(1);

    	    	if ((LA16_0 == SHIFT_LEFT))
    	    	{
    	    	    alt16 = 1;
    	    	}
    	    	else if ((LA16_0 == SHIFT_RIGHT))
    	    	{
    	    	    alt16 = 2;
    	    	}
    	    	switch (alt16) 
    	    	{
    	    	    case 1 :
    	    	        {
    	    	        	Match(input, SHIFT_LEFT, FOLLOW_SHIFT_LEFT_in_numeric_shift957); 
    	    	        	PushFollow(FOLLOW_numeric_add_sub_in_numeric_shift961);
    	    	        	shift = numeric_add_sub();
    	    	        	state._fsp--;

    	    	        	 // C# masks an int shift count to its low five bits, so a count of 33
    	    	        	 // shifts by 1, and a count of -1 shifts by 31.
    	    	        	 value <<= shift; DebugInfo("num shift "+value.ToString()+" ("+n.ToString()+" << "+shift.ToString()+")"); 

    	    	        }
    	    	        break;
    	    	    case 2 :
    	    	        {
    	    	        	Match(input, SHIFT_RIGHT, FOLLOW_SHIFT_RIGHT_in_numeric_shift973); 
    	    	        	PushFollow(FOLLOW_numeric_add_sub_in_numeric_shift977);
    	    	        	shift = numeric_add_sub();
    	    	        	state._fsp--;

    	    	        	 // >>= on int is arithmetic, so negative values keep their sign: a
    	    	        	 // left value of -8 shifted right by 1 gives -4.
    	    	        	 value >>= shift; DebugInfo("num shift "+value.ToString()+" ("+n.ToString()+" >> "+shift.ToString()+")"); 

    	    	        }
    	    	        break;

    	    	}


    	    }

    	}
        catch (RecognitionException re) 
    	{
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Folds numeric_mult_div results with ADD and SUBTRACT left to right, so 10 SUBTRACT 3
    /// SUBTRACT 2 is (10 - 3) - 2 = 5. This is also the only way to form a negative value, e.g. 0
    /// SUBTRACT 8.
    /// </summary>
    public int numeric_add_sub()
    {
    	int value = 0;
    
    	int nx1 = default(int);
    	int nx2 = 0;
    	int nx3 = 0;

        try 
    	{
    	    {
    	    	PushFollow(FOLLOW_numeric_mult_div_in_numeric_add_sub1007);
    	    	nx1 = numeric_mult_div();
    	    	state._fsp--;

    	    	 value = nx1; DebugInfo("num add "+value.ToString());
    	    	while (true) 
    	    	{
    	    	    int alt17 = 3;
    	    	    int LA17_0 = input.LA(1);

    	    	    if ((LA17_0 == ADD))
    	    	    {
    	    	        alt17 = 1;
    	    	    }
    	    	    else if ((LA17_0 == SUBTRACT))
    	    	    {
    	    	        alt17 = 2;
    	    	    }

    	    	    if (alt17 == 1)
    	    	    {
    	    	    	Match(input, ADD, FOLLOW_ADD_in_numeric_add_sub1013); 
    	    	    	PushFollow(FOLLOW_numeric_mult_div_in_numeric_add_sub1017);
    	    	    	nx2 = numeric_mult_div();
    	    	    	state._fsp--;

    	    	    	value = value + nx2; DebugInfo("num add "+value.ToString()+" ("+nx1.ToString()+" + "+nx2.ToString()+")"); 
    	    	    }
    	    	    else if (alt17 == 2)
    	    	    {
    	    	    	Match(input, SUBTRACT, FOLLOW_SUBTRACT_in_numeric_add_sub1026); 
    	    	    	PushFollow(FOLLOW_numeric_mult_div_in_numeric_add_sub1030);
    	    	    	nx3 = numeric_mult_div();
    	    	    	state._fsp--;

    	    	    	value = value - nx3; DebugInfo("num sub "+value.ToString()+" ("+nx1.ToString()+" - "+nx3.ToString()+")"); 
    	    	    }
    	    	    else 
    	    	    {
    	    	        break;
    	    	    }
    	    	}

    	    }

    	}
        catch (RecognitionException re) 
    	{
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Folds numericAtom results with MULTIPLY, DIVIDE and MODULUS left to right, with integer
    /// division truncating toward zero. 7 DIVIDE 2 MULTIPLY 4 is (7 / 2) * 4 = 3 * 4 = 12.
    /// </summary>
    public int numeric_mult_div()
    {
    	int value = 0;
    
    	int NCptr1 = default(int);
    	int n = 0;

        try 
    	{
    	    {
    	    	PushFollow(FOLLOW_numericAtom_in_numeric_mult_div1060);
    	    	NCptr1 = numericAtom();
    	    	state._fsp--;

    	    	 value = NCptr1; DebugInfo("num mdm "+value.ToString()); 
    	    	while (true) 
    	    	{
    	    	    // alt18 stays 4, the exit case, for any token other than the three operators.
    	    	    int alt18 = 4;
    	    	    switch (input.LA(1)) 
    	    	    {
    	    	    case MULTIPLY:
    	    	    	{
    	    	        alt18 = 1;
    	    	        }
    	    	        break;
    	    	    case DIVIDE:
    	    	    	{
    	    	        alt18 = 2;
    	    	        }
    	    	        break;
    	    	    case MODULUS:
    	    	    	{
    	    	        alt18 = 3;
    	    	        }
    	    	        break;

    	    	    }

    	    	    if (alt18 == 1)
    	    	    {
    	    	    	Match(input, MULTIPLY, FOLLOW_MULTIPLY_in_numeric_mult_div1066); 
    	    	    	PushFollow(FOLLOW_numericAtom_in_numeric_mult_div1070);
    	    	    	n = numericAtom();
    	    	    	state._fsp--;

    	    	    	value *= n; DebugInfo("num mdm "+value.ToString()+" ("+NCptr1.ToString()+" * "+n.ToString()+")"); 
    	    	    }
    	    	    else if (alt18 == 2)
    	    	    {
    	    	    	Match(input, DIVIDE, FOLLOW_DIVIDE_in_numeric_mult_div1079); 
    	    	    	PushFollow(FOLLOW_numericAtom_in_numeric_mult_div1083);
    	    	    	n = numericAtom();
    	    	    	state._fsp--;

    	    	    	// A zero divisor skips the division and keeps the running value, so 9
    	    	    	// DIVIDE 0 yields 9 and no DivideByZeroException is raised.
    	    	    	if ( n != 0 ) { value /= n;} DebugInfo("num mdm "+value.ToString()+" ("+NCptr1.ToString()+" / "+n.ToString()+")"); 
    	    	    }
    	    	    else if (alt18 == 3)
    	    	    {
    	    	    	Match(input, MODULUS, FOLLOW_MODULUS_in_numeric_mult_div1092); 
    	    	    	PushFollow(FOLLOW_numericAtom_in_numeric_mult_div1096);
    	    	    	n = numericAtom();
    	    	    	state._fsp--;

    	    	    	// Same zero guard, so 9 MODULUS 0 yields 9. The C# remainder takes the
    	    	    	// sign of the dividend, so a left value of -7 with divisor 3 gives -1.
    	    	    	if ( n != 0 ) { value %= n;} DebugInfo("num mdm "+value.ToString()+" ("+NCptr1.ToString()+" %% "+n.ToString()+")"); 
    	    	    }
    	    	    else 
    	    	    {
    	    	        break;
    	    	    }
    	    	}

    	    }

    	}
        catch (RecognitionException re) 
    	{
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Parses one operand: INT, HEX, DRIVE_CODE, DRIVE_SUB_CODE, PARAM_VALUE or STRING. There is no
    /// parenthesised form, so arithmetic grouping rests on operator binding alone; parentheses
    /// belong to boolean conditions.
    /// </summary>
    public int numericAtom()
    {
    	int value = 0;
    
    	IToken intToken = null;
    	IToken hexToken = null;
    	IToken stringToken = null;
    	int iDM_DriveCode = default(int);
    	int iDM_DriveSubCode = default(int);
    	int iDM_paramValue = default(int);

        try 
    	{
    	    int alt19 = 6;
    	    switch (input.LA(1)) 
    	    {
    	    case INT:
    	    	{
    	        alt19 = 1;
    	        }
    	        break;
    	    case HEX:
    	    	{
    	        alt19 = 2;
    	        }
    	        break;
    	    case 44:
    	    	{
    	        alt19 = 3;
    	        }
    	        break;
    	    case 45:
    	    	{
    	        alt19 = 4;
    	        }
    	        break;
    	    case 43:
    	    	{
    	        alt19 = 5;
    	        }
    	        break;
    	    case STRING:
    	    	{
    	        alt19 = 6;
    	        }
    	        break;
    	    	default:
    	    	    NoViableAltException nvae_d19s0 =
    	    	        new NoViableAltException("", 19, 0, input);

    	    	    throw nvae_d19s0;
    	    }

    	    switch (alt19) 
    	    {
    	        case 1 :
    	            {
    	            	// int.Parse throws FormatException or OverflowException for text it cannot
    	            	// hold, such as a literal above 2147483647. Those are not
    	            	// RecognitionException, so they pass straight out of the parser.
    	            	intToken=(IToken)Match(input, INT, FOLLOW_INT_in_numericAtom1132); 
    	            	 value = (intToken!=null?int.Parse(intToken.Text):0); DebugInfo("INT "+(intToken!=null?intToken.Text:null)); 

    	            }
    	            break;
    	        case 2 :
    	            {
    	            	hexToken=(IToken)Match(input, HEX, FOLLOW_HEX_in_numericAtom1142); 
    	            	 // The HEX token text is handed to DDF_functions.ParseHexValue exactly as
    	            	 // the lexer produced it.
    	            	 value = DDF_functions.ParseHexValue((hexToken!=null?hexToken.Text:null)); DebugInfo("HEX "+(hexToken!=null?hexToken.Text:null)); 

    	            }
    	            break;
    	        case 3 :
    	            {
    	            	PushFollow(FOLLOW_driveCode_in_numericAtom1153);
    	            	iDM_DriveCode = driveCode();
    	            	state._fsp--;

    	            	 value = iDM_DriveCode; 

    	            }
    	            break;
    	        case 4 :
    	            {
    	            	PushFollow(FOLLOW_driveSubCode_in_numericAtom1165);
    	            	iDM_DriveSubCode = driveSubCode();
    	            	state._fsp--;

    	            	 value = iDM_DriveSubCode; 

    	            }
    	            break;
    	        case 5 :
    	            {
    	            	PushFollow(FOLLOW_paramValue_in_numericAtom1177);
    	            	iDM_paramValue = paramValue();
    	            	state._fsp--;

    	            	 value = iDM_paramValue; DebugInfo("paramValue "+iDM_paramValue.ToString()); 

    	            }
    	            break;
    	        case 6 :
    	            {
    	            	stringToken=(IToken)Match(input, STRING, FOLLOW_STRING_in_numericAtom1189); 
    	            	 DebugInfo("UNKNOWN VAL "+(stringToken!=null?stringToken.Text:null)); DebugInfo("numeric atom"+value.ToString()); 

    	            }
    	            break;

    	    }
    	}
        catch (RecognitionException re) 
    	{
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Chooses between the integer and string write forms. Both share the prefix 39 LPAREN INT 40
    /// INT 41 and differ only in the seventh token, PARAM_INT_MODIFIER or PARAM_STRING_MODIFIER.
    /// The nested checks peek LA(1) to LA(7) without consuming anything. The state number in each
    /// NoViableAltException, from 0 to 6, shows how far the prefix matched.
    /// </summary>
    public int paramSet(bool ConditionTrue)
    {
    	int value = 0;

        try 
    	{
    	    int alt20 = 2;
    	    int LA20_0 = input.LA(1);

    	    if ((LA20_0 == 39))
    	    {
    	        int LA20_1 = input.LA(2);

    	        if ((LA20_1 == LPAREN))
    	        {
    	            int LA20_2 = input.LA(3);

    	            if ((LA20_2 == INT))
    	            {
    	                int LA20_3 = input.LA(4);

    	                if ((LA20_3 == 40))
    	                {
    	                    int LA20_4 = input.LA(5);

    	                    if ((LA20_4 == INT))
    	                    {
    	                        int LA20_5 = input.LA(6);

    	                        if ((LA20_5 == 41))
    	                        {
    	                            int LA20_6 = input.LA(7);

    	                            if ((LA20_6 == PARAM_INT_MODIFIER))
    	                            {
    	                                alt20 = 1;
    	                            }
    	                            else if ((LA20_6 == PARAM_STRING_MODIFIER))
    	                            {
    	                                alt20 = 2;
    	                            }
    	                            else 
    	                            {
    	                                NoViableAltException nvae_d20s6 =
    	                                    new NoViableAltException("", 20, 6, input);

    	                                throw nvae_d20s6;
    	                            }
    	                        }
    	                        else 
    	                        {
    	                            NoViableAltException nvae_d20s5 =
    	                                new NoViableAltException("", 20, 5, input);

    	                            throw nvae_d20s5;
    	                        }
    	                    }
    	                    else 
    	                    {
    	                        NoViableAltException nvae_d20s4 =
    	                            new NoViableAltException("", 20, 4, input);

    	                        throw nvae_d20s4;
    	                    }
    	                }
    	                else 
    	                {
    	                    NoViableAltException nvae_d20s3 =
    	                        new NoViableAltException("", 20, 3, input);

    	                    throw nvae_d20s3;
    	                }
    	            }
    	            else 
    	            {
    	                NoViableAltException nvae_d20s2 =
    	                    new NoViableAltException("", 20, 2, input);

    	                throw nvae_d20s2;
    	            }
    	        }
    	        else 
    	        {
    	            NoViableAltException nvae_d20s1 =
    	                new NoViableAltException("", 20, 1, input);

    	            throw nvae_d20s1;
    	        }
    	    }
    	    else 
    	    {
    	        NoViableAltException nvae_d20s0 =
    	            new NoViableAltException("", 20, 0, input);

    	        throw nvae_d20s0;
    	    }
    	    // The tokens just peeked are consumed again, one by one, by the Match calls in the
    	    // chosen rule.
    	    switch (alt20) 
    	    {
    	        case 1 :
    	            {
    	            	PushFollow(FOLLOW_paramSetInt_in_paramSet1214);
    	            	paramSetInt(ConditionTrue);
    	            	state._fsp--;
    	            }
    	            break;
    	        case 2 :
    	            {
    	            	PushFollow(FOLLOW_paramSetString_in_paramSet1220);
    	            	paramSetString(ConditionTrue);
    	            	state._fsp--;
    	            }
    	            break;

    	    }
    	}
        catch (RecognitionException re) 
    	{
            // A prefix that matches neither form is reported here, and no write happens.
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Parses SET_PARAM_VALUE ( group , num ). modifier = processed_value ;. When ConditionTrue is
    /// true it calls evaluator.SetParamValue with the two integers, the modifier text and the
    /// computed value. The right-hand side is parsed and evaluated even when ConditionTrue is
    /// false, because its tokens must still be consumed; only the write is skipped.
    /// </summary>
    public int paramSetInt(bool ConditionTrue)
    {
    	int value = 0;
    
    	IToken group = null;
    	IToken num = null;
    	IToken modifierInt = null;
    	int OP_Content = default(int);

        try 
    	{
    	    {
    	    	Match(input, 39, FOLLOW_39_in_paramSetInt1245); 
    	    	Match(input, LPAREN, FOLLOW_LPAREN_in_paramSetInt1247); 
    	    	// The group and num tokens are kept and parsed with int.Parse again at the write,
    	    	// so the same overflow behaviour as in numericAtom applies.
    	    	group=(IToken)Match(input, INT, FOLLOW_INT_in_paramSetInt1252); 
    	    	 DebugInfo("ParamSet group is: " + (group!=null?int.Parse(group.Text):0).ToString()); 
    	    	Match(input, 40, FOLLOW_40_in_paramSetInt1257); 
    	    	num=(IToken)Match(input, INT, FOLLOW_INT_in_paramSetInt1316); 

    	    	DebugInfo("paramSet num is: " + (num!=null?int.Parse(num.Text):0).ToString()); 
    	    	Match(input, 41, FOLLOW_41_in_paramSetInt1349); 
    	    	// The modifier is passed on as raw token text and is not checked further here.
    	    	modifierInt=(IToken)Match(input, PARAM_INT_MODIFIER, FOLLOW_PARAM_INT_MODIFIER_in_paramSetInt1355); 
    	    	Match(input, ASSIGN, FOLLOW_ASSIGN_in_paramSetInt1387); 
    	    	PushFollow(FOLLOW_processed_value_in_paramSetInt1394);
    	    	// processed_value may itself be an if chain, so the written value can be chosen
    	    	// conditionally, e.g. = if (IS_KW) { 1; } else { 0; } ; .
    	    	OP_Content = processed_value();
    	    	state._fsp--;

    	    	 // The method returns 0 whether or not the write happens; numeric_or_set_param
    	    	 // replaces that with -1.
    	    	 if(ConditionTrue) {DebugInfo("setting to value: "+OP_Content.ToString()); evaluator.SetParamValue( (group!=null?int.Parse(group.Text):0), (num!=null?int.Parse(num.Text):0), (modifierInt!=null?modifierInt.Text:null) , OP_Content); value = 0; } else { DebugInfo("NOT setting value "); } 

    	    	// The write takes place before this closing SEMI is matched. A missing SEMI is
    	    	// therefore reported after the evaluator has already been updated.
    	    	Match(input, SEMI, FOLLOW_SEMI_in_paramSetInt1405); 
    	    }

    	}
        catch (RecognitionException re) 
    	{
            // A mismatch that throws before the write line skips SetParamValue for this statement.
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Uses the same prefix as paramSetInt but with PARAM_STRING_MODIFIER. The right-hand side is a
    /// STRING token between two 42 quote tokens, not an expression. When ConditionTrue is true, the
    /// token text goes to SetParamValue as it stands.
    /// </summary>
    public int paramSetString(bool ConditionTrue)
    {
    	int value = 0;
    
    	IToken group = null;
    	IToken num = null;
    	IToken modifierString = null;
    	IToken OP_CO_String_Content = null;

        try 
    	{
    	    {
    	    	Match(input, 39, FOLLOW_39_in_paramSetString1430); 
    	    	Match(input, LPAREN, FOLLOW_LPAREN_in_paramSetString1432); 
    	    	group=(IToken)Match(input, INT, FOLLOW_INT_in_paramSetString1437); 
    	    	 DebugInfo("ParamSet group is: " + (group!=null?int.Parse(group.Text):0).ToString()); 
    	    	Match(input, 40, FOLLOW_40_in_paramSetString1442); 
    	    	num=(IToken)Match(input, INT, FOLLOW_INT_in_paramSetString1501); 

    	    	DebugInfo("paramSet num is: " + (num!=null?int.Parse(num.Text):0).ToString()); 
    	    	Match(input, 41, FOLLOW_41_in_paramSetString1534); 
    	    	modifierString=(IToken)Match(input, PARAM_STRING_MODIFIER, FOLLOW_PARAM_STRING_MODIFIER_in_paramSetString1540); 
    	    	Match(input, ASSIGN, FOLLOW_ASSIGN_in_paramSetString1572); 
    	    	// The quote tokens are matched separately from STRING, so the value passed on is
    	    	// exactly the STRING token's text.
    	    	Match(input, 42, FOLLOW_42_in_paramSetString1574); 
    	    	OP_CO_String_Content = (IToken)Match(input, STRING, FOLLOW_STRING_in_paramSetString1580); 
    	    	Match(input, 42, FOLLOW_42_in_paramSetString1583); 

    	    	 if(ConditionTrue) {DebugInfo("setting to String value: "+(OP_CO_String_Content!=null?OP_CO_String_Content.Text:null)); evaluator.SetParamValue( (group!=null?int.Parse(group.Text):0), (num!=null?int.Parse(num.Text):0), (modifierString!=null?modifierString.Text:null), (OP_CO_String_Content!=null?OP_CO_String_Content.Text:null)); value = 0; } else { DebugInfo("NOT setting String value "); } 

    	    	Match(input, SEMI, FOLLOW_SEMI_in_paramSetString1593); 
    	    }

    	}
        catch (RecognitionException re) 
    	{
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Parses PARAM_VALUE ( group , num ). modifier and returns evaluator.ParamValue for it. Unlike
    /// the write rules it takes no ConditionTrue flag, so the read happens wherever the reference
    /// is parsed, including conditions and the items of dead branches.
    /// </summary>
    public int paramValue()
    {
    	int value = 0;
    
    	IToken group = null;
    	IToken num = null;
    	IToken modifierInt = null;

        try 
    	{
    	    {
    	    	Match(input, 43, FOLLOW_43_in_paramValue1621); 
    	    	Match(input, LPAREN, FOLLOW_LPAREN_in_paramValue1623); 
    	    	group=(IToken)Match(input, INT, FOLLOW_INT_in_paramValue1628); 
    	    	 DebugInfo("ParamVal group is: " + (group!=null?int.Parse(group.Text):0).ToString()); 
    	    	Match(input, 40, FOLLOW_40_in_paramValue1633); 
    	    	num=(IToken)Match(input, INT, FOLLOW_INT_in_paramValue1692); 

    	    	DebugInfo("paramVal num is: " + (num!=null?int.Parse(num.Text):0).ToString()); 
    	    	Match(input, 41, FOLLOW_41_in_paramValue1725); 
    	    	// Only PARAM_INT_MODIFIER is accepted here, so a string modifier in a read fails
    	    	// the match.
    	    	modifierInt=(IToken)Match(input, PARAM_INT_MODIFIER, FOLLOW_PARAM_INT_MODIFIER_in_paramValue1731); 
    	    	 value = evaluator.ParamValue((group!=null?int.Parse(group.Text):0), (num!=null?int.Parse(num.Text):0), (modifierInt!=null?modifierInt.Text:null) ); 

    	    }

    	}
        catch (RecognitionException re) 
    	{
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Matches 44 and returns evaluator.DriveCode, read at the moment the token is parsed.
    /// </summary>
    public int driveCode()
    {
    	int value = 0;
    
    	try 
    	{
    	    {
    	    	Match(input, 44, FOLLOW_44_in_driveCode1823); 
    	    	 value = evaluator.DriveCode; DebugInfo("DRIVE_CODE "+value.ToString()); 

    	    }

    	}
        catch (RecognitionException re) 
    	{
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    public int driveSubCode()
    {
    	int value = 0;
    
    	try 
    	{
    	    {
    	    	Match(input, 45, FOLLOW_45_in_driveSubCode1842); 
    	    	 DebugInfo("DRIVE_SUB_CODE "+value.ToString()); 

    	    }

    	}
        catch (RecognitionException re) 
    	{
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    /// <summary>
    /// Matches 46 and returns evaluator.IsKw(). subExpr treats it as a boolean operand, so it can
    /// stand wherever a comparison can, e.g. IS_KW LOGICAL_AND DRIVE_CODE EQ 3.
    /// </summary>
    public bool isKw()
    {
    	bool value = false;
    
    	try 
    	{
    	    {
    	    	Match(input, 46, FOLLOW_46_in_isKw1864); 
    	    	 value = evaluator.IsKw(); 

    	    }

    	}
        catch (RecognitionException re) 
    	{
            ReportError(re);
    		Recover(input,re);
        }
        finally 
    	{
        }
        return value;
    }


    private void InitializeCyclicDFAs()
    {
    }

 

    
    /// <summary>
    /// Follow sets, one per rule reference or matched token: bit t set means token type t may come
    /// next. Match and PushFollow hand them to the runtime, which resynchronises on them after an
    /// error, so they must change together with the rules that use them.
    /// </summary>
    public static readonly BitSet FOLLOW_35_in_selective313 = new BitSet(new ulong[]{0x0000000000800000UL});
    public static readonly BitSet FOLLOW_LPAREN_in_selective315 = new BitSet(new ulong[]{0x000078007C800000UL});
    public static readonly BitSet FOLLOW_expr_in_selective319 = new BitSet(new ulong[]{0x0000000001000000UL});
    public static readonly BitSet FOLLOW_RPAREN_in_selective321 = new BitSet(new ulong[]{0x0000001000000000UL});
    public static readonly BitSet FOLLOW_36_in_selective323 = new BitSet(new ulong[]{0x0000388870000000UL});
    public static readonly BitSet FOLLOW_numeric_or_set_param_in_selective333 = new BitSet(new ulong[]{0x0000000002000000UL});
    public static readonly BitSet FOLLOW_SEMI_in_selective337 = new BitSet(new ulong[]{0x000038A870000000UL});
    public static readonly BitSet FOLLOW_selective_in_selective352 = new BitSet(new ulong[]{0x000038A870000000UL});
    public static readonly BitSet FOLLOW_37_in_selective367 = new BitSet(new ulong[]{0x0000004800000002UL});
    public static readonly BitSet FOLLOW_38_in_selective373 = new BitSet(new ulong[]{0x0000389870000000UL});
    public static readonly BitSet FOLLOW_36_in_selective378 = new BitSet(new ulong[]{0x0000388870000000UL});
    public static readonly BitSet FOLLOW_numeric_or_set_param_in_selective388 = new BitSet(new ulong[]{0x0000000002000000UL});
    public static readonly BitSet FOLLOW_SEMI_in_selective392 = new BitSet(new ulong[]{0x000038A870000000UL});
    public static readonly BitSet FOLLOW_selective_in_selective408 = new BitSet(new ulong[]{0x000038A870000000UL});
    public static readonly BitSet FOLLOW_37_in_selective418 = new BitSet(new ulong[]{0x0000000800000002UL});
    public static readonly BitSet FOLLOW_selective_in_selective426 = new BitSet(new ulong[]{0x0000000800000002UL});
    public static readonly BitSet FOLLOW_numeric_in_numeric_or_set_param470 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_paramSet_in_numeric_or_set_param482 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_selective_in_processed_value507 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_numeric_or_set_param_in_processed_value520 = new BitSet(new ulong[]{0x0000388070000002UL});
    public static readonly BitSet FOLLOW_numeric_in_int_comparison545 = new BitSet(new ulong[]{0x0000000000007E00UL});
    public static readonly BitSet FOLLOW_EQ_in_int_comparison552 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numeric_in_int_comparison556 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_NEQ_in_int_comparison565 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numeric_in_int_comparison569 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_LT_in_int_comparison578 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numeric_in_int_comparison582 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_GT_in_int_comparison591 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numeric_in_int_comparison595 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_GTE_in_int_comparison604 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numeric_in_int_comparison608 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_LTE_in_int_comparison617 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numeric_in_int_comparison621 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_subExpr_in_expr653 = new BitSet(new ulong[]{0x0000000000000032UL});
    public static readonly BitSet FOLLOW_LOGICAL_OR_in_expr666 = new BitSet(new ulong[]{0x000078007C800000UL});
    public static readonly BitSet FOLLOW_subExpr_in_expr670 = new BitSet(new ulong[]{0x0000000000000032UL});
    public static readonly BitSet FOLLOW_LOGICAL_AND_in_expr684 = new BitSet(new ulong[]{0x000078007C800000UL});
    public static readonly BitSet FOLLOW_subExpr_in_expr688 = new BitSet(new ulong[]{0x0000000000000032UL});
    public static readonly BitSet FOLLOW_LPAREN_in_subExpr730 = new BitSet(new ulong[]{0x000078007C800000UL});
    public static readonly BitSet FOLLOW_expr_in_subExpr734 = new BitSet(new ulong[]{0x0000000001000000UL});
    public static readonly BitSet FOLLOW_RPAREN_in_subExpr736 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_int_comparison_in_subExpr750 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_TRUE_in_subExpr765 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_FALSE_in_subExpr776 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_isKw_in_subExpr791 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_numeric_or_in_numeric815 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_numeric_xor_in_numeric_or837 = new BitSet(new ulong[]{0x0000000000000042UL});
    public static readonly BitSet FOLLOW_BITWISE_OR_in_numeric_or845 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numeric_xor_in_numeric_or849 = new BitSet(new ulong[]{0x0000000000000042UL});
    public static readonly BitSet FOLLOW_numeric_and_in_numeric_xor878 = new BitSet(new ulong[]{0x0000000000000102UL});
    public static readonly BitSet FOLLOW_XOR_in_numeric_xor884 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numeric_and_in_numeric_xor888 = new BitSet(new ulong[]{0x0000000000000102UL});
    public static readonly BitSet FOLLOW_numeric_shift_in_numeric_and915 = new BitSet(new ulong[]{0x0000000000000082UL});
    public static readonly BitSet FOLLOW_BITWISE_AND_in_numeric_and922 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numeric_shift_in_numeric_and926 = new BitSet(new ulong[]{0x0000000000000082UL});
    public static readonly BitSet FOLLOW_numeric_add_sub_in_numeric_shift951 = new BitSet(new ulong[]{0x0000000000600002UL});
    public static readonly BitSet FOLLOW_SHIFT_LEFT_in_numeric_shift957 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numeric_add_sub_in_numeric_shift961 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_SHIFT_RIGHT_in_numeric_shift973 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numeric_add_sub_in_numeric_shift977 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_numeric_mult_div_in_numeric_add_sub1007 = new BitSet(new ulong[]{0x0000000000030002UL});
    public static readonly BitSet FOLLOW_ADD_in_numeric_add_sub1013 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numeric_mult_div_in_numeric_add_sub1017 = new BitSet(new ulong[]{0x0000000000030002UL});
    public static readonly BitSet FOLLOW_SUBTRACT_in_numeric_add_sub1026 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numeric_mult_div_in_numeric_add_sub1030 = new BitSet(new ulong[]{0x0000000000030002UL});
    public static readonly BitSet FOLLOW_numericAtom_in_numeric_mult_div1060 = new BitSet(new ulong[]{0x00000000001C0002UL});
    public static readonly BitSet FOLLOW_MULTIPLY_in_numeric_mult_div1066 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numericAtom_in_numeric_mult_div1070 = new BitSet(new ulong[]{0x00000000001C0002UL});
    public static readonly BitSet FOLLOW_DIVIDE_in_numeric_mult_div1079 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numericAtom_in_numeric_mult_div1083 = new BitSet(new ulong[]{0x00000000001C0002UL});
    public static readonly BitSet FOLLOW_MODULUS_in_numeric_mult_div1092 = new BitSet(new ulong[]{0x0000380070000000UL});
    public static readonly BitSet FOLLOW_numericAtom_in_numeric_mult_div1096 = new BitSet(new ulong[]{0x00000000001C0002UL});
    public static readonly BitSet FOLLOW_INT_in_numericAtom1132 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_HEX_in_numericAtom1142 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_driveCode_in_numericAtom1153 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_driveSubCode_in_numericAtom1165 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_paramValue_in_numericAtom1177 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_STRING_in_numericAtom1189 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_paramSetInt_in_paramSet1214 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_paramSetString_in_paramSet1220 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_39_in_paramSetInt1245 = new BitSet(new ulong[]{0x0000000000800000UL});
    public static readonly BitSet FOLLOW_LPAREN_in_paramSetInt1247 = new BitSet(new ulong[]{0x0000000010000000UL});
    public static readonly BitSet FOLLOW_INT_in_paramSetInt1252 = new BitSet(new ulong[]{0x0000010000000000UL});
    public static readonly BitSet FOLLOW_40_in_paramSetInt1257 = new BitSet(new ulong[]{0x0000000010000000UL});
    public static readonly BitSet FOLLOW_INT_in_paramSetInt1316 = new BitSet(new ulong[]{0x0000020000000000UL});
    public static readonly BitSet FOLLOW_41_in_paramSetInt1349 = new BitSet(new ulong[]{0x0000000080000000UL});
    public static readonly BitSet FOLLOW_PARAM_INT_MODIFIER_in_paramSetInt1355 = new BitSet(new ulong[]{0x0000000000008000UL});
    public static readonly BitSet FOLLOW_ASSIGN_in_paramSetInt1387 = new BitSet(new ulong[]{0x0000388870000000UL});
    public static readonly BitSet FOLLOW_processed_value_in_paramSetInt1394 = new BitSet(new ulong[]{0x0000000002000000UL});
    public static readonly BitSet FOLLOW_SEMI_in_paramSetInt1405 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_39_in_paramSetString1430 = new BitSet(new ulong[]{0x0000000000800000UL});
    public static readonly BitSet FOLLOW_LPAREN_in_paramSetString1432 = new BitSet(new ulong[]{0x0000000010000000UL});
    public static readonly BitSet FOLLOW_INT_in_paramSetString1437 = new BitSet(new ulong[]{0x0000010000000000UL});
    public static readonly BitSet FOLLOW_40_in_paramSetString1442 = new BitSet(new ulong[]{0x0000000010000000UL});
    public static readonly BitSet FOLLOW_INT_in_paramSetString1501 = new BitSet(new ulong[]{0x0000020000000000UL});
    public static readonly BitSet FOLLOW_41_in_paramSetString1534 = new BitSet(new ulong[]{0x0000000100000000UL});
    public static readonly BitSet FOLLOW_PARAM_STRING_MODIFIER_in_paramSetString1540 = new BitSet(new ulong[]{0x0000000000008000UL});
    public static readonly BitSet FOLLOW_ASSIGN_in_paramSetString1572 = new BitSet(new ulong[]{0x0000040000000000UL});
    public static readonly BitSet FOLLOW_42_in_paramSetString1574 = new BitSet(new ulong[]{0x0000000040000000UL});
    public static readonly BitSet FOLLOW_STRING_in_paramSetString1580 = new BitSet(new ulong[]{0x0000040000000000UL});
    public static readonly BitSet FOLLOW_42_in_paramSetString1583 = new BitSet(new ulong[]{0x0000000002000000UL});
    public static readonly BitSet FOLLOW_SEMI_in_paramSetString1593 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_43_in_paramValue1621 = new BitSet(new ulong[]{0x0000000000800000UL});
    public static readonly BitSet FOLLOW_LPAREN_in_paramValue1623 = new BitSet(new ulong[]{0x0000000010000000UL});
    public static readonly BitSet FOLLOW_INT_in_paramValue1628 = new BitSet(new ulong[]{0x0000010000000000UL});
    public static readonly BitSet FOLLOW_40_in_paramValue1633 = new BitSet(new ulong[]{0x0000000010000000UL});
    public static readonly BitSet FOLLOW_INT_in_paramValue1692 = new BitSet(new ulong[]{0x0000020000000000UL});
    public static readonly BitSet FOLLOW_41_in_paramValue1725 = new BitSet(new ulong[]{0x0000000080000000UL});
    public static readonly BitSet FOLLOW_PARAM_INT_MODIFIER_in_paramValue1731 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_44_in_driveCode1823 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_45_in_driveSubCode1842 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_46_in_isKw1864 = new BitSet(new ulong[]{0x0000000000000002UL});

}
}
