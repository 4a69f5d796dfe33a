// $ANTLR 3.5.1 D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g 2024-04-15 15:44:34

// The variable 'variable' is assigned but its value is never used.
#pragma warning disable 219
// Unreachable code detected.
#pragma warning disable 162

using Antlr.Runtime;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace WelriVik.Parameter.Parsers
{
    using System;
    
	using IList = System.Collections.IList;
	using ArrayList = System.Collections.ArrayList;

	using IDictionary		= System.Collections.IDictionary;
	using Hashtable		= System.Collections.Hashtable;


	/// <summary>
	/// Parser for the rule text in a parameter definition. It returns the range or unit text chosen
	/// by nested if/else conditions. Conditions are evaluated while parsing, so a text is picked in
	/// a single pass over the tokens.
	/// </summary>
	public class ParameterRangeAntlrParser : Parser
	{
		/// <summary>
		/// Indexed by token type, so the order must stay in step with the constants below. The
		/// quoted entries from 36 to 45 are the keywords and punctuation that the rule methods
		/// compare by number: 'if', '{', '}', 'else', 'PARAM_VALUE', ',', ').', 'DRIVE_CODE',
		/// 'DRIVE_SUB_CODE' and 'IS_KW'.
		/// </summary>
		public static readonly string[] tokenNames = new string[]
		{
			"<invalid>", "<EOR>", "<DOWN>", "<UP>", "LOGICAL_OR", "LOGICAL_AND", "BITWISE_OR", "BITWISE_AND", "XOR", "EQ", "NEQ", "GT", "LT", "GTE", "LTE", "ASSIGN", 
			"ADD", "SUBTRACT", "MULTIPLY", "DIVIDE", "MODULUS", "SHIFT_LEFT", "SHIFT_RIGHT", "LPAREN", "RPAREN", "SEMI", "PARAM_RANGE", "STRING", "TRUE", 
			"FALSE", "INT", "HEX", "PARAM_INT_MODIFIER", "PARAM_STRING_MODIFIER", "COMMENT", "WS", "'if'", "'{'", "'}'", "'else'", "'PARAM_VALUE'", "','", 
			"').'", "'DRIVE_CODE'", "'DRIVE_SUB_CODE'", "'IS_KW'"
		};
		public const int T__37 = 37;
		public const int T__38 = 38;
		public const int T__39 = 39;
		public const int T__36 = 36;
		public const int WS = 35;
		public const int EOF = -1;
		public const int PARAM_STRING_MODIFIER = 33;
		public const int LOGICAL_OR = 4;
		public const int GT = 11;
		public const int SHIFT_RIGHT = 22;
		public const int T__44 = 44;
		public const int PARAM_RANGE = 26;
		public const int T__45 = 45;
		public const int GTE = 13;
		public const int STRING = 27;
		public const int FALSE = 29;
		public const int HEX = 31;
		public const int NEQ = 10;
		public const int T__40 = 40;
		public const int T__41 = 41;
		public const int T__42 = 42;
		public const int T__43 = 43;
		public const int LOGICAL_AND = 5;
		public const int LPAREN = 23;
		public const int TRUE = 28;
		public const int BITWISE_AND = 7;
		public const int SHIFT_LEFT = 21;
		public const int RPAREN = 24;
		public const int EQ = 9;
		public const int XOR = 8;
		public const int MULTIPLY = 18;
		public const int LTE = 14;
		public const int SEMI = 25;
		public const int ASSIGN = 15;
		public const int SUBTRACT = 17;
		public const int INT = 30;
		public const int COMMENT = 34;
		public const int DIVIDE = 19;
		public const int PARAM_INT_MODIFIER = 32;
		public const int MODULUS = 20;
		public const int BITWISE_OR = 6;
		public const int LT = 12;
		public const int ADD = 16;

		public ParameterRangeAntlrParser(ITokenStream input)
			: this(input, new RecognizerSharedState()) {
		}
		/// <summary>
		/// The shared state holds the follow stack that every PushFollow and _fsp-- pair in the
		/// rule methods works against.
		/// </summary>
		public ParameterRangeAntlrParser(ITokenStream input, RecognizerSharedState state)
			: base(input, state) {
			InitializeCyclicDFAs();

		}

		public override string[] TokenNames
		{
			get { return ParameterRangeAntlrParser.tokenNames; }
		}

		public override string GrammarFileName
		{
			get { return "D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g"; }
		}



		private Parameter evaluator;

		/// <summary>
		/// Must be called before parsing any rule that reaches DRIVE_CODE or IS_KW, because those
		/// read from this object.
		/// </summary>
		public void SetEvaluator(Parameter e)
		{
			this.evaluator = e;
		}

		/// <summary>
		/// Its body is empty, but callers still build the message strings before calling it.
		/// </summary>
		private void DebugInfo(string s)
		{
		}


	// $ANTLR start "range_selection"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:82:1: range_selection[bool ConditionTrue] returns [string value] : ( 'if' LPAREN expr RPAREN '{' ( ( PARAM_RANGE SEMI )=> PARAM_RANGE SEMI | range_selection[$ConditionTrue & $expr.value] ) '}' ( 'else' ( '{' ( ( PARAM_RANGE SEMI )=> PARAM_RANGE SEMI | range_selection[$ConditionTrue && !$expr.value] ) '}' | range_selection[$ConditionTrue && !$expr.value] ) )? | tmp= PARAM_RANGE );
	public string range_selection(bool ConditionTrue) // throws RecognitionException [1]
	{   
		// Stays null unless a branch is taken whose enclosing conditions all hold, so a caller
		// gets null when no branch applies.
		string value = null;

		IToken tmp = null;
		bool expr82 = false;
		string range_selection83 = null;
		string range_selection84 = null;
		string range_selection85 = null;

		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:83:5: ( 'if' LPAREN expr RPAREN '{' ( ( PARAM_RANGE SEMI )=> PARAM_RANGE SEMI | range_selection[$ConditionTrue & $expr.value] ) '}' ( 'else' ( '{' ( ( PARAM_RANGE SEMI )=> PARAM_RANGE SEMI | range_selection[$ConditionTrue && !$expr.value] ) '}' | range_selection[$ConditionTrue && !$expr.value] ) )? | tmp= PARAM_RANGE )
		int alt5 = 2;
		int LA5_0 = input.LA(1);

		// 36 is 'if'. A bare PARAM_RANGE is the unconditional form.
		if ((LA5_0 == 36))
		{
		    alt5 = 1;
		}
		else if ((LA5_0 == PARAM_RANGE))
		{
		    alt5 = 2;
		}
		else 
		{
		    NoViableAltException nvae = new NoViableAltException("", 5, 0, input);

		    throw nvae;
		}
		switch (alt5) 
		{
		    case 1 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:83:7: 'if' LPAREN expr RPAREN '{' ( ( PARAM_RANGE SEMI )=> PARAM_RANGE SEMI | range_selection[$ConditionTrue & $expr.value] ) '}' ( 'else' ( '{' ( ( PARAM_RANGE SEMI )=> PARAM_RANGE SEMI | range_selection[$ConditionTrue && !$expr.value] ) '}' | range_selection[$ConditionTrue && !$expr.value] ) )?
		        {
		        	Match(input,36,FOLLOW_36_in_range_selection310); 
		        	Match(input,LPAREN,FOLLOW_LPAREN_in_range_selection312); 
		        	PushFollow(FOLLOW_expr_in_range_selection316);
		        	expr82 = expr();
		        	state._fsp--;

		        	Match(input,RPAREN,FOLLOW_RPAREN_in_range_selection318); 
		        	Match(input,37,FOLLOW_37_in_range_selection320); 
		        	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:90:5: ( ( PARAM_RANGE SEMI )=> PARAM_RANGE SEMI | range_selection[$ConditionTrue & $expr.value] )
		        	int alt1 = 2;
		        	int LA1_0 = input.LA(1);

		        	// Two tokens of lookahead are needed. PARAM_RANGE followed by ';' is a leaf of
		        	// this if. PARAM_RANGE followed by '}' (38) is a bare nested range_selection,
		        	// which is written without ';'.
		        	if ((LA1_0 == PARAM_RANGE))
		        	{
		        	    int LA1_1 = input.LA(2);

		        	    if ((LA1_1 == SEMI))
		        	    {
		        	        alt1 = 1;
		        	    }
		        	    else if ((LA1_1 == 38))
		        	    {
		        	        alt1 = 2;
		        	    }
		        	    else 
		        	    {
		        	        NoViableAltException nvae = new NoViableAltException("", 1, 1, input);

		        	        throw nvae;
		        	    }
		        	}
		        	else if ((LA1_0 == 36))
		        	{
		        	    alt1 = 2;
		        	}
		        	else 
		        	{
		        	    NoViableAltException nvae = new NoViableAltException("", 1, 0, input);

		        	    throw nvae;
		        	}
		        	switch (alt1) 
		        	{
		        	    case 1 :
		        	        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:90:7: ( PARAM_RANGE SEMI )=> PARAM_RANGE SEMI
		        	        {
		        	        	tmp=(IToken)Match(input,PARAM_RANGE,FOLLOW_PARAM_RANGE_in_range_selection330); 
		        	        	Match(input,SEMI,FOLLOW_SEMI_in_range_selection334); 

		        	        		// A leaf is taken only when every enclosing condition and this
		        	        		// one hold. For example, in "if (a) { if (b) { R; } }", R is
		        	        		// chosen only when both a and b are true.
		        	        		if(ConditionTrue == true && expr82 == true)
		        	        		{
		        	        			value = (tmp!=null?tmp.Text:null);
		        	        			DebugInfo("string_selection - range " + (tmp!=null?tmp.Text:null));
		        	        		}

		        	        }
		        	        break;
		        	    case 2 :
		        	        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:98:6: range_selection[$ConditionTrue & $expr.value]
		        	        {
		        	        	PushFollow(FOLLOW_range_selection_in_range_selection344);
		        	        	// The inner rule is parsed even when this branch is inactive, so
		        	        	// that its tokens are consumed. Passing the combined flag keeps
		        	        	// the inner leaves from claiming a value. Here & and && give the
		        	        	// same result on bools.
		        	        	range_selection83 = range_selection(ConditionTrue & expr82);
		        	        	state._fsp--;


		        	        		// The inner result is copied only when this branch is active.
		        	        		// A non-null inner value from an inactive branch cannot reach
		        	        		// the caller.
		        	        		if(ConditionTrue == true && expr82 == true)
		        	        		{
		        	        			value = range_selection83;
		        	        		}

		        	        }
		        	        break;

		        	}

		        	// The closing '}' must be matched before the optional else is looked for.
		        	Match(input,38,FOLLOW_38_in_range_selection355); 
		        	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:108:5: ( 'else' ( '{' ( ( PARAM_RANGE SEMI )=> PARAM_RANGE SEMI | range_selection[$ConditionTrue && !$expr.value] ) '}' | range_selection[$ConditionTrue && !$expr.value] ) )?
		        	int alt4 = 2;
		        	int LA4_0 = input.LA(1);

		        	if ((LA4_0 == 39))
		        	{
		        	    alt4 = 1;
		        	}
		        	switch (alt4) 
		        	{
		        	    case 1 :
		        	        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:108:7: 'else' ( '{' ( ( PARAM_RANGE SEMI )=> PARAM_RANGE SEMI | range_selection[$ConditionTrue && !$expr.value] ) '}' | range_selection[$ConditionTrue && !$expr.value] )
		        	        {
		        	        	Match(input,39,FOLLOW_39_in_range_selection360); 
		        	        	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:109:5: ( '{' ( ( PARAM_RANGE SEMI )=> PARAM_RANGE SEMI | range_selection[$ConditionTrue && !$expr.value] ) '}' | range_selection[$ConditionTrue && !$expr.value] )
		        	        	int alt3 = 2;
		        	        	int LA3_0 = input.LA(1);

		        	        	// After 'else', either a braced block follows or an unbraced
		        	        	// range_selection does. The unbraced form allows an "else if"
		        	        	// chain.
		        	        	if ((LA3_0 == 37))
		        	        	{
		        	        	    alt3 = 1;
		        	        	}
		        	        	else if ((LA3_0 == PARAM_RANGE || LA3_0 == 36))
		        	        	{
		        	        	    alt3 = 2;
		        	        	}
		        	        	else 
		        	        	{
		        	        	    NoViableAltException nvae = new NoViableAltException("", 3, 0, input);

		        	        	    throw nvae;
		        	        	}
		        	        	switch (alt3) 
		        	        	{
		        	        	    case 1 :
		        	        	        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:109:7: '{' ( ( PARAM_RANGE SEMI )=> PARAM_RANGE SEMI | range_selection[$ConditionTrue && !$expr.value] ) '}'
		        	        	        {
		        	        	        	Match(input,37,FOLLOW_37_in_range_selection366); 
		        	        	        	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:116:9: ( ( PARAM_RANGE SEMI )=> PARAM_RANGE SEMI | range_selection[$ConditionTrue && !$expr.value] )
		        	        	        	int alt2 = 2;
		        	        	        	int LA2_0 = input.LA(1);

		        	        	        	if ((LA2_0 == PARAM_RANGE))
		        	        	        	{
		        	        	        	    int LA2_1 = input.LA(2);

		        	        	        	    if ((LA2_1 == SEMI))
		        	        	        	    {
		        	        	        	        alt2 = 1;
		        	        	        	    }
		        	        	        	    else if ((LA2_1 == 38))
		        	        	        	    {
		        	        	        	        alt2 = 2;
		        	        	        	    }
		        	        	        	    else 
		        	        	        	    {
		        	        	        	        NoViableAltException nvae = new NoViableAltException("", 2, 1, input);

		        	        	        	        throw nvae;
		        	        	        	    }
		        	        	        	}
		        	        	        	else if ((LA2_0 == 36))
		        	        	        	{
		        	        	        	    alt2 = 2;
		        	        	        	}
		        	        	        	else 
		        	        	        	{
		        	        	        	    NoViableAltException nvae = new NoViableAltException("", 2, 0, input);

		        	        	        	    throw nvae;
		        	        	        	}
		        	        	        	switch (alt2) 
		        	        	        	{
		        	        	        	    case 1 :
		        	        	        	        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:116:11: ( PARAM_RANGE SEMI )=> PARAM_RANGE SEMI
		        	        	        	        {
		        	        	        	        	tmp=(IToken)Match(input,PARAM_RANGE,FOLLOW_PARAM_RANGE_in_range_selection376); 
		        	        	        	        	Match(input,SEMI,FOLLOW_SEMI_in_range_selection380); 

		        	        	        	        		// The else leaf applies when the enclosing
		        	        	        	        		// conditions hold and this if's condition is false.
		        	        	        	        		if(ConditionTrue == true && expr82 == false)
		        	        	        	        		{
		        	        	        	        			value = (tmp!=null?tmp.Text:null);
		        	        	        	        			DebugInfo("string_selection - range " + (tmp!=null?tmp.Text:null));
		        	        	        	        		}

		        	        	        	        }
		        	        	        	        break;
		        	        	        	    case 2 :
		        	        	        	        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:124:10: range_selection[$ConditionTrue && !$expr.value]
		        	        	        	        {
		        	        	        	        	PushFollow(FOLLOW_range_selection_in_range_selection390);
		        	        	        	        	range_selection84 = range_selection(ConditionTrue && !(expr82));
		        	        	        	        	state._fsp--;


		        	        	        	        		if(ConditionTrue == true && expr82 == false)
		        	        	        	        		{
		        	        	        	        			value = range_selection84;
		        	        	        	        		}

		        	        	        	        }
		        	        	        	        break;

		        	        	        	}

		        	        	        	Match(input,38,FOLLOW_38_in_range_selection399); 

		        	        	        }
		        	        	        break;
		        	        	    case 2 :
		        	        	        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:136:7: range_selection[$ConditionTrue && !$expr.value]
		        	        	        {
		        	        	        	PushFollow(FOLLOW_range_selection_in_range_selection407);
		        	        	        	range_selection85 = range_selection(ConditionTrue && !(expr82));
		        	        	        	state._fsp--;


		        	        	        		if(ConditionTrue == true && expr82 == false)
		        	        	        		{
		        	        	        			value = range_selection85;
		        	        	        		}

		        	        	        }
		        	        	        break;

		        	        	}


		        	        }
		        	        break;

		        	}


		        }
		        break;
		    case 2 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:145:6: tmp= PARAM_RANGE
		        {
		        	tmp=(IToken)Match(input,PARAM_RANGE,FOLLOW_PARAM_RANGE_in_range_selection428); 


		        	  		// The unconditional form always returns its text. The caller decides
		        	  		// whether to keep it through its own ConditionTrue check.
		        	  		value = (tmp!=null?tmp.Text:null);
		        	  	

		        }
		        break;

		}
      	}

    	catch(System.Exception ) 
    	{
    		// Any exception, including parse errors, ends the rule here and returns whatever value
    		// was set so far, often null. Unlike the other rules, no error is reported and no
    		// recovery is attempted.
    		Debug.WriteLine(".");
    	}
    	
		return value;
	}
	// $ANTLR end "range_selection"


	// $ANTLR start "unit_selection"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:149:1: unit_selection[bool ConditionTrue] returns [string value] : ( 'if' LPAREN expr RPAREN '{' ( ( STRING SEMI )=> STRING SEMI | unit_selection[$ConditionTrue & $expr.value] ) '}' ( 'else' ( '{' ( ( STRING SEMI )=> STRING SEMI | unit_selection[$ConditionTrue && !$expr.value] ) '}' | unit_selection[$ConditionTrue && !$expr.value] ) )? | tmp= STRING );
	public string unit_selection(bool ConditionTrue) // throws RecognitionException [1]
	{   
		// Same structure as range_selection, but the leaves are STRING tokens that hold the unit
		// text.
		string value = null;

		IToken tmp = null;
		bool expr87 = false;
		string unit_selection88 = null;
		string unit_selection89 = null;
		string unit_selection90 = null;

		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:150:5: ( 'if' LPAREN expr RPAREN '{' ( ( STRING SEMI )=> STRING SEMI | unit_selection[$ConditionTrue & $expr.value] ) '}' ( 'else' ( '{' ( ( STRING SEMI )=> STRING SEMI | unit_selection[$ConditionTrue && !$expr.value] ) '}' | unit_selection[$ConditionTrue && !$expr.value] ) )? | tmp= STRING )
		int alt10 = 2;
		int LA10_0 = input.LA(1);

		// 36 is 'if'. A bare STRING is the unconditional unit.
		if ((LA10_0 == 36))
		{
		    alt10 = 1;
		}
		else if ((LA10_0 == STRING))
		{
		    alt10 = 2;
		}
		else 
		{
		    NoViableAltException nvae = new NoViableAltException("", 10, 0, input);

		    throw nvae;
		}
		switch (alt10) 
		{
		    case 1 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:150:7: 'if' LPAREN expr RPAREN '{' ( ( STRING SEMI )=> STRING SEMI | unit_selection[$ConditionTrue & $expr.value] ) '}' ( 'else' ( '{' ( ( STRING SEMI )=> STRING SEMI | unit_selection[$ConditionTrue && !$expr.value] ) '}' | unit_selection[$ConditionTrue && !$expr.value] ) )?
		        {
		        	Match(input,36,FOLLOW_36_in_unit_selection453); 
		        	Match(input,LPAREN,FOLLOW_LPAREN_in_unit_selection455); 
		        	PushFollow(FOLLOW_expr_in_unit_selection459);
		        	expr87 = expr();
		        	state._fsp--;

		        	Match(input,RPAREN,FOLLOW_RPAREN_in_unit_selection461); 
		        	Match(input,37,FOLLOW_37_in_unit_selection463); 
		        	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:158:5: ( ( STRING SEMI )=> STRING SEMI | unit_selection[$ConditionTrue & $expr.value] )
		        	int alt6 = 2;
		        	int LA6_0 = input.LA(1);

		        	// STRING followed by ';' is a leaf. STRING followed by '}' (38) is a bare
		        	// nested unit_selection.
		        	if ((LA6_0 == STRING))
		        	{
		        	    int LA6_1 = input.LA(2);

		        	    if ((LA6_1 == SEMI))
		        	    {
		        	        alt6 = 1;
		        	    }
		        	    else if ((LA6_1 == 38))
		        	    {
		        	        alt6 = 2;
		        	    }
		        	    else 
		        	    {
		        	        NoViableAltException nvae = new NoViableAltException("", 6, 1, input);

		        	        throw nvae;
		        	    }
		        	}
		        	else if ((LA6_0 == 36))
		        	{
		        	    alt6 = 2;
		        	}
		        	else 
		        	{
		        	    NoViableAltException nvae = new NoViableAltException("", 6, 0, input);

		        	    throw nvae;
		        	}
		        	switch (alt6) 
		        	{
		        	    case 1 :
		        	        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:158:7: ( STRING SEMI )=> STRING SEMI
		        	        {
		        	        	tmp=(IToken)Match(input,STRING,FOLLOW_STRING_in_unit_selection473); 
		        	        	Match(input,SEMI,FOLLOW_SEMI_in_unit_selection477); 

		        	        		// The leaf is taken only when every enclosing condition and
		        	        		// this one hold.
		        	        		if(ConditionTrue == true && expr87 == true)
		        	        		{
		        	        			value = (tmp!=null?tmp.Text:null);
		        	        			DebugInfo("string_selection - unit " + (tmp!=null?tmp.Text:null));
		        	        		}

		        	        }
		        	        break;
		        	    case 2 :
		        	        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:166:6: unit_selection[$ConditionTrue & $expr.value]
		        	        {
		        	        	PushFollow(FOLLOW_unit_selection_in_unit_selection487);
		        	        	// The nested rule is always parsed so its tokens are consumed. The
		        	        	// combined flag keeps inner leaves inactive when this branch is
		        	        	// not taken.
		        	        	unit_selection88 = unit_selection(ConditionTrue & expr87);
		        	        	state._fsp--;


		        	        		if(ConditionTrue == true && expr87 == true)
		        	        		{
		        	        			value = unit_selection88;
		        	        		}

		        	        }
		        	        break;

		        	}

		        	Match(input,38,FOLLOW_38_in_unit_selection498); 
		        	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:176:5: ( 'else' ( '{' ( ( STRING SEMI )=> STRING SEMI | unit_selection[$ConditionTrue && !$expr.value] ) '}' | unit_selection[$ConditionTrue && !$expr.value] ) )?
		        	int alt9 = 2;
		        	int LA9_0 = input.LA(1);

		        	if ((LA9_0 == 39))
		        	{
		        	    alt9 = 1;
		        	}
		        	switch (alt9) 
		        	{
		        	    case 1 :
		        	        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:176:7: 'else' ( '{' ( ( STRING SEMI )=> STRING SEMI | unit_selection[$ConditionTrue && !$expr.value] ) '}' | unit_selection[$ConditionTrue && !$expr.value] )
		        	        {
		        	        	Match(input,39,FOLLOW_39_in_unit_selection503); 
		        	        	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:177:5: ( '{' ( ( STRING SEMI )=> STRING SEMI | unit_selection[$ConditionTrue && !$expr.value] ) '}' | unit_selection[$ConditionTrue && !$expr.value] )
		        	        	int alt8 = 2;
		        	        	int LA8_0 = input.LA(1);

		        	        	// After 'else', either a braced block follows or an unbraced
		        	        	// unit_selection does, which allows "else if" chains.
		        	        	if ((LA8_0 == 37))
		        	        	{
		        	        	    alt8 = 1;
		        	        	}
		        	        	else if ((LA8_0 == STRING || LA8_0 == 36))
		        	        	{
		        	        	    alt8 = 2;
		        	        	}
		        	        	else 
		        	        	{
		        	        	    NoViableAltException nvae = new NoViableAltException("", 8, 0, input);

		        	        	    throw nvae;
		        	        	}
		        	        	switch (alt8) 
		        	        	{
		        	        	    case 1 :
		        	        	        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:177:7: '{' ( ( STRING SEMI )=> STRING SEMI | unit_selection[$ConditionTrue && !$expr.value] ) '}'
		        	        	        {
		        	        	        	Match(input,37,FOLLOW_37_in_unit_selection509); 
		        	        	        	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:184:9: ( ( STRING SEMI )=> STRING SEMI | unit_selection[$ConditionTrue && !$expr.value] )
		        	        	        	int alt7 = 2;
		        	        	        	int LA7_0 = input.LA(1);

		        	        	        	if ((LA7_0 == STRING))
		        	        	        	{
		        	        	        	    int LA7_1 = input.LA(2);

		        	        	        	    if ((LA7_1 == SEMI))
		        	        	        	    {
		        	        	        	        alt7 = 1;
		        	        	        	    }
		        	        	        	    else if ((LA7_1 == 38))
		        	        	        	    {
		        	        	        	        alt7 = 2;
		        	        	        	    }
		        	        	        	    else 
		        	        	        	    {
		        	        	        	        NoViableAltException nvae = new NoViableAltException("", 7, 1, input);

		        	        	        	        throw nvae;
		        	        	        	    }
		        	        	        	}
		        	        	        	else if ((LA7_0 == 36))
		        	        	        	{
		        	        	        	    alt7 = 2;
		        	        	        	}
		        	        	        	else 
		        	        	        	{
		        	        	        	    NoViableAltException nvae = new NoViableAltException("", 7, 0, input);

		        	        	        	    throw nvae;
		        	        	        	}
		        	        	        	switch (alt7) 
		        	        	        	{
		        	        	        	    case 1 :
		        	        	        	        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:184:11: ( STRING SEMI )=> STRING SEMI
		        	        	        	        {
		        	        	        	        	tmp=(IToken)Match(input,STRING,FOLLOW_STRING_in_unit_selection519); 
		        	        	        	        	Match(input,SEMI,FOLLOW_SEMI_in_unit_selection523); 

		        	        	        	        		// The else leaf is taken when the enclosing
		        	        	        	        		// conditions hold and this if's condition is false.
		        	        	        	        		if(ConditionTrue == true && expr87 == false)
		        	        	        	        		{
		        	        	        	        			value = (tmp!=null?tmp.Text:null);
		        	        	        	        			DebugInfo("string_selection - unit " + (tmp!=null?tmp.Text:null));
		        	        	        	        		}

		        	        	        	        }
		        	        	        	        break;
		        	        	        	    case 2 :
		        	        	        	        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:192:10: unit_selection[$ConditionTrue && !$expr.value]
		        	        	        	        {
		        	        	        	        	PushFollow(FOLLOW_unit_selection_in_unit_selection533);
		        	        	        	        	unit_selection89 = unit_selection(ConditionTrue && !(expr87));
		        	        	        	        	state._fsp--;


		        	        	        	        		if(ConditionTrue == true && expr87 == false)
		        	        	        	        		{
		        	        	        	        			value = unit_selection89;
		        	        	        	        		}

		        	        	        	        }
		        	        	        	        break;

		        	        	        	}

		        	        	        	Match(input,38,FOLLOW_38_in_unit_selection542); 

		        	        	        }
		        	        	        break;
		        	        	    case 2 :
		        	        	        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:204:7: unit_selection[$ConditionTrue && !$expr.value]
		        	        	        {
		        	        	        	PushFollow(FOLLOW_unit_selection_in_unit_selection550);
		        	        	        	unit_selection90 = unit_selection(ConditionTrue && !(expr87));
		        	        	        	state._fsp--;


		        	        	        		if(ConditionTrue == true && expr87 == false)
		        	        	        		{
		        	        	        			value = unit_selection90;
		        	        	        		}

		        	        	        }
		        	        	        break;

		        	        	}


		        	        }
		        	        break;

		        	}


		        }
		        break;
		    case 2 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:213:6: tmp= STRING
		        {
		        	tmp=(IToken)Match(input,STRING,FOLLOW_STRING_in_unit_selection571); 


		        	  		value = (tmp!=null?tmp.Text:null);
		        	  	

		        }
		        break;

		}
	    }
    	catch (RecognitionException re) 
    	{
    		// Only recognition errors are caught here. The value set before the error is returned
    		// after recovery.
    		ReportError(re);
    		Recover(input,re);
    	}
    	
		return value;
	}
	// $ANTLR end "unit_selection"


	// $ANTLR start "int_comparison"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:217:1: int_comparison returns [bool value] : left= numeric ( EQ right= numeric | NEQ right= numeric | LT right= numeric | GT right= numeric | GTE right= numeric | LTE right= numeric ) ;
	public bool int_comparison() // throws RecognitionException [1]
	{   
		// Defaults to false when parsing fails and recovery runs.
		bool value = default(bool);

		int left = default(int);
		int right = default(int);


		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:218:5: (left= numeric ( EQ right= numeric | NEQ right= numeric | LT right= numeric | GT right= numeric | GTE right= numeric | LTE right= numeric ) )
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:218:7: left= numeric ( EQ right= numeric | NEQ right= numeric | LT right= numeric | GT right= numeric | GTE right= numeric | LTE right= numeric )
		{
			// Both sides are full numeric expressions, so "DRIVE_CODE & 0xF0 == 0x10" compares the
			// masked value.
			PushFollow(FOLLOW_numeric_in_int_comparison595);
			left = numeric();
			state._fsp--;

			// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:219:7: ( EQ right= numeric | NEQ right= numeric | LT right= numeric | GT right= numeric | GTE right= numeric | LTE right= numeric )
			int alt11 = 6;
			// Exactly one comparison operator is required. A bare number is not a condition.
			switch (input.LA(1)) 
			{
			case EQ:
				{
				alt11 = 1;
				}
				break;
			case NEQ:
				{
				alt11 = 2;
				}
				break;
			case LT:
				{
				alt11 = 3;
				}
				break;
			case GT:
				{
				alt11 = 4;
				}
				break;
			case GTE:
				{
				alt11 = 5;
				}
				break;
			case LTE:
				{
				alt11 = 6;
				}
				break;
			default:
				{
			    NoViableAltException nvae = new NoViableAltException("", 11, 0, input);

			    throw nvae;
				}
			}

			switch (alt11) 
			{
			    case 1 :
			        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:219:9: EQ right= numeric
			        {
			        	Match(input,EQ,FOLLOW_EQ_in_int_comparison602); 
			        	PushFollow(FOLLOW_numeric_in_int_comparison606);
			        	right = numeric();
			        	state._fsp--;


			        		value = (left == right);
			                DebugInfo("EQ " + left.ToString() + " " + right.ToString());

			        }
			        break;
			    case 2 :
			        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:223:9: NEQ right= numeric
			        {
			        	Match(input,NEQ,FOLLOW_NEQ_in_int_comparison615); 
			        	PushFollow(FOLLOW_numeric_in_int_comparison619);
			        	right = numeric();
			        	state._fsp--;


			        		value = (left != right);
			                DebugInfo("NEQ " + left.ToString() + " " + right.ToString());

			        }
			        break;
			    case 3 :
			        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:227:9: LT right= numeric
			        {
			        	Match(input,LT,FOLLOW_LT_in_int_comparison628); 
			        	PushFollow(FOLLOW_numeric_in_int_comparison632);
			        	right = numeric();
			        	state._fsp--;


			        		value = (left < right);
			                DebugInfo("LT " + left.ToString() + " " + right.ToString());

			        }
			        break;
			    case 4 :
			        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:231:9: GT right= numeric
			        {
			        	Match(input,GT,FOLLOW_GT_in_int_comparison641); 
			        	PushFollow(FOLLOW_numeric_in_int_comparison645);
			        	right = numeric();
			        	state._fsp--;


			        		value = (left > right);
			                DebugInfo("GT " + left.ToString() + " " + right.ToString());

			        }
			        break;
			    case 5 :
			        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:235:9: GTE right= numeric
			        {
			        	Match(input,GTE,FOLLOW_GTE_in_int_comparison654); 
			        	PushFollow(FOLLOW_numeric_in_int_comparison658);
			        	right = numeric();
			        	state._fsp--;


			        		value = (left >= right);
			                DebugInfo("GTE " + left.ToString() + " " + right.ToString());

			        }
			        break;
			    case 6 :
			        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:239:9: LTE right= numeric
			        {
			        	Match(input,LTE,FOLLOW_LTE_in_int_comparison667); 
			        	PushFollow(FOLLOW_numeric_in_int_comparison671);
			        	right = numeric();
			        	state._fsp--;


			        		value = (left <= right);
			                DebugInfo("LTE " + left.ToString() + " " + right.ToString());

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
    	
		return value;
	}
	// $ANTLR end "int_comparison"


	// $ANTLR start "expr"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:253:1: expr returns [bool value] : left= subExpr ( LOGICAL_OR (right= subExpr |) | LOGICAL_AND (right= subExpr |) )* ;
	public bool expr() // throws RecognitionException [1]
	{   
		// Operators are applied left to right with equal priority, so "a || b && c" is read as "(a
		// || b) && c". For example, "TRUE || FALSE && FALSE" gives false.
		bool value = default(bool);

		bool left = default(bool);
		bool right = default(bool);


		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:254:5: (left= subExpr ( LOGICAL_OR (right= subExpr |) | LOGICAL_AND (right= subExpr |) )* )
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:255:7: left= subExpr ( LOGICAL_OR (right= subExpr |) | LOGICAL_AND (right= subExpr |) )*
		{
			PushFollow(FOLLOW_subExpr_in_expr703);
			// Every operand is always parsed and evaluated, with no short-circuit, because its
			// tokens must be consumed either way.
			left = subExpr();
			state._fsp--;


			  		value = left;
			  	
			// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:260:7: ( LOGICAL_OR (right= subExpr |) | LOGICAL_AND (right= subExpr |) )*
			bool loop13 = true;
			while (loop13)
			{
				int alt13 = 3;
				int LA13_0 = input.LA(1);

				if ((LA13_0 == LOGICAL_OR))
				{
				    alt13 = 1;
				}
				else if ((LA13_0 == LOGICAL_AND))
				{
				    alt13 = 2;
				}


				switch ( alt13 ) 
				{
				case 1 :
					// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:260:9: LOGICAL_OR (right= subExpr |)
					{
						Match(input,LOGICAL_OR,FOLLOW_LOGICAL_OR_in_expr716); 
						// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:261:7: right= subExpr
						{
							PushFollow(FOLLOW_subExpr_in_expr720);
							right = subExpr();
							state._fsp--;

						}


						  		// This is a non-short-circuit bool OR, which fits because the
						  		// right side has already been evaluated.
						  		value |= right;
						  	

					}
					break;
				case 2 :
					// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:266:10: LOGICAL_AND (right= subExpr |)
					{
						Match(input,LOGICAL_AND,FOLLOW_LOGICAL_AND_in_expr734); 
						// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:267:7: right= subExpr
						{
							PushFollow(FOLLOW_subExpr_in_expr738);
							right = subExpr();
							state._fsp--;

						}


						  		value &= right;
						  	

					}
					break;

				// Any token other than || or && ends the chain and is left for the caller, such as
				// the ')' of an if.
				default:
					loop13 = false;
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
    	
		return value;
	}
	// $ANTLR end "expr"


	// $ANTLR start "subExpr"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:273:1: subExpr returns [bool value] : ( LPAREN expr RPAREN |isTrue= int_comparison | TRUE | FALSE | isKw );
	public bool subExpr() // throws RecognitionException [1]
	{   
		bool value = default(bool);

		bool isTrue = default(bool);
		bool expr92 = default(bool);
		bool isKw93 = default(bool);


		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:274:5: ( LPAREN expr RPAREN |isTrue= int_comparison | TRUE | FALSE | isKw )
		int alt14 = 5;
		// The first token chooses the form. Number starts, which are STRING, INT, HEX, PARAM_VALUE
		// (40), DRIVE_CODE (43) and DRIVE_SUB_CODE (44), go to a comparison. IS_KW (45) is the
		// only bool keyword apart from TRUE and FALSE.
		switch (input.LA(1)) 
		{
		case LPAREN:
			{
			alt14 = 1;
			}
			break;
		case STRING:
		case INT:
		case HEX:
		case 40:
		case 43:
		case 44:
			{
			alt14 = 2;
			}
			break;
		case TRUE:
			{
			alt14 = 3;
			}
			break;
		case FALSE:
			{
			alt14 = 4;
			}
			break;
		case 45:
			{
			alt14 = 5;
			}
			break;
		default:
			{
		    NoViableAltException nvae = new NoViableAltException("", 13, 0, input);

		    throw nvae;
			}
		}

		switch (alt14) 
		{
		    case 1 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:275:7: LPAREN expr RPAREN
		        {
		        	Match(input,LPAREN,FOLLOW_LPAREN_in_subExpr780); 
		        	PushFollow(FOLLOW_expr_in_subExpr784);
		        	expr92 = expr();
		        	state._fsp--;

		        	Match(input,RPAREN,FOLLOW_RPAREN_in_subExpr786); 

		        			value = expr92;

		        }
		        break;
		    case 2 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:282:6: isTrue= int_comparison
		        {
		        	PushFollow(FOLLOW_int_comparison_in_subExpr800);
		        	isTrue = int_comparison();
		        	state._fsp--;


		        			value = isTrue;
		        			DebugInfo("int comp " + isTrue.ToString());

		        }
		        break;
		    case 3 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:286:7: TRUE
		        {
		        	Match(input,TRUE,FOLLOW_TRUE_in_subExpr815); 

		        		 	value = true;
		        		 

		        }
		        break;
		    case 4 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:290:7: FALSE
		        {
		        	Match(input,FALSE,FOLLOW_FALSE_in_subExpr826); 

		        	  		value = false;
		        	   

		        }
		        break;
		    case 5 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:294:7: isKw
		        {
		        	PushFollow(FOLLOW_isKw_in_subExpr841);
		        	isKw93 = isKw();
		        	state._fsp--;


		        			value = isKw93;
		        			DebugInfo("is kW " + isKw93.ToString());

		        }
		        break;

		}
	    }
    	catch (RecognitionException re) 
    	{
    		ReportError(re);
    		Recover(input,re);
    	}
    	
		return value;
	}
	// $ANTLR end "subExpr"


	// $ANTLR start "numeric"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:300:1: numeric returns [int value] : result= numeric_or ;
	public int numeric() // throws RecognitionException [1]
	{   
		int value = default(int);

		int result = default(int);


		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:301:5: (result= numeric_or )
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:301:7: result= numeric_or
		{
			PushFollow(FOLLOW_numeric_or_in_numeric864);
			// The numeric rules bind from loosest to tightest as |, ^, &, shift, + and -, then *,
			// / and %. For example, "1 | 2 & 3" is 1 | (2 & 3) = 3.
			result = numeric_or();
			state._fsp--;

			 value = result; DebugInfo("numeric " + result.ToString()); 

		}

	    }
    	catch (RecognitionException re) 
    	{
    		ReportError(re);
    		Recover(input,re);
    	}
    	
		return value;
	}
	// $ANTLR end "numeric"


	// $ANTLR start "numeric_or"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:303:1: numeric_or returns [int value] : left= numeric_xor ( BITWISE_OR right= numeric_xor )* ;
	public int numeric_or() // throws RecognitionException [1]
	{   
		int value = default(int);

		int left = default(int);
		int right = default(int);


		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:304:5: (left= numeric_xor ( BITWISE_OR right= numeric_xor )* )
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:305:7: left= numeric_xor ( BITWISE_OR right= numeric_xor )*
		{
			PushFollow(FOLLOW_numeric_xor_in_numeric_or886);
			left = numeric_xor();
			state._fsp--;


			value = left; DebugInfo("num or " + value.ToString()); 
			// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:307:7: ( BITWISE_OR right= numeric_xor )*
			bool loop15 = true;
			while (loop15)
			{
				int alt15 = 2;
				int LA15_0 = input.LA(1);

				if ((LA15_0 == BITWISE_OR))
				{
				    alt15 = 1;
				}


				switch ( alt15 ) 
				{
				case 1 :
					// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:307:9: BITWISE_OR right= numeric_xor
					{
						Match(input,BITWISE_OR,FOLLOW_BITWISE_OR_in_numeric_or894); 
						PushFollow(FOLLOW_numeric_xor_in_numeric_or898);
						right = numeric_xor();
						state._fsp--;


						// The value accumulates left to right. The "left" in the message is only
						// the first operand.
						value |= right; DebugInfo("num or " + value.ToString() + " (" + left.ToString() + " | " + right.ToString() + ")"); 

					}
					break;

				default:
					loop15 = false;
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
    	
		return value;
	}
	// $ANTLR end "numeric_or"


	// $ANTLR start "numeric_xor"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:309:1: numeric_xor returns [int value] : left= numeric_and ( XOR right= numeric_and )* ;
	public int numeric_xor() // throws RecognitionException [1]
	{   
		int value = default(int);

		int left = default(int);
		int right = default(int);


		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:310:5: (left= numeric_and ( XOR right= numeric_and )* )
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:311:7: left= numeric_and ( XOR right= numeric_and )*
		{
			PushFollow(FOLLOW_numeric_and_in_numeric_xor927);
			left = numeric_and();
			state._fsp--;


			  		value = left; DebugInfo("num xor " + value.ToString()); 
			// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:314:7: ( XOR right= numeric_and )*
			bool loop16 = true;
			while (loop16)
			{
				int alt16 = 2;
				int LA16_0 = input.LA(1);

				if ((LA16_0 == XOR))
				{
				    alt16 = 1;
				}


				switch ( alt16 ) 
				{
				case 1 :
					// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:314:9: XOR right= numeric_and
					{
						Match(input,XOR,FOLLOW_XOR_in_numeric_xor933); 
						PushFollow(FOLLOW_numeric_and_in_numeric_xor937);
						right = numeric_and();
						state._fsp--;


						  		// The XOR accumulates left to right. For example, "6 ^ 3 ^ 1"
						  		// gives (6 ^ 3) ^ 1 = 4.
						  		value ^= right; DebugInfo("num xor " + value.ToString() + " (" + left.ToString() + " ^ " + right.ToString() + ")"); 

					}
					break;

				default:
					loop16 = false;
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
    	
		return value;
	}
	// $ANTLR end "numeric_xor"


	// $ANTLR start "numeric_and"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:316:1: numeric_and returns [int value] : left= numeric_shift ( BITWISE_AND right= numeric_shift )* ;
	public int numeric_and() // throws RecognitionException [1]
	{   
		int value = default(int);

		int left = default(int);
		int right = default(int);


		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:317:5: (left= numeric_shift ( BITWISE_AND right= numeric_shift )* )
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:318:7: left= numeric_shift ( BITWISE_AND right= numeric_shift )*
		{
			PushFollow(FOLLOW_numeric_shift_in_numeric_and964);
			left = numeric_shift();
			state._fsp--;


			  		value = left; DebugInfo("num and " + value.ToString()); 
			// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:320:7: ( BITWISE_AND right= numeric_shift )*
			bool loop17 = true;
			while (loop17)
			{
				int alt17 = 2;
				int LA17_0 = input.LA(1);

				if ((LA17_0 == BITWISE_AND))
				{
				    alt17 = 1;
				}


				switch ( alt17 ) 
				{
				case 1 :
					// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:320:9: BITWISE_AND right= numeric_shift
					{
						Match(input,BITWISE_AND,FOLLOW_BITWISE_AND_in_numeric_and971); 
						PushFollow(FOLLOW_numeric_shift_in_numeric_and975);
						right = numeric_shift();
						state._fsp--;



						  		// The bitwise AND accumulates left to right. For example, "0xF0 &
						  		// 0x3C" gives 0x30.
						  		int val = 0;
						  		val = value & right;
						  		DebugInfo("num and " + val.ToString() + " (" + left.ToString() + " & " + right.ToString() + ")"); 
						  		value = val;

					}
					break;

				default:
					loop17 = false;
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
    	
		return value;
	}
	// $ANTLR end "numeric_and"


	// $ANTLR start "numeric_shift"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:330:1: numeric_shift returns [int value] : left= numeric_add_sub ( SHIFT_LEFT right= numeric_add_sub | SHIFT_RIGHT right= numeric_add_sub )? ;
	public int numeric_shift() // throws RecognitionException [1]
	{   
		int value = default(int);

		int left = default(int);
		int right = default(int);


		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:331:5: (left= numeric_add_sub ( SHIFT_LEFT right= numeric_add_sub | SHIFT_RIGHT right= numeric_add_sub )? )
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:332:7: left= numeric_add_sub ( SHIFT_LEFT right= numeric_add_sub | SHIFT_RIGHT right= numeric_add_sub )?
		{
			PushFollow(FOLLOW_numeric_add_sub_in_numeric_shift1000);
			left = numeric_add_sub();
			state._fsp--;


			  		value = left;
			  	
			// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:335:7: ( SHIFT_LEFT right= numeric_add_sub | SHIFT_RIGHT right= numeric_add_sub )?
			int alt18 = 3;
			// At most one shift is allowed, because this is optional rather than a loop. The shift
			// binds looser than + and -, so "1 << 2 + 1" gives 1 << 3 = 8.
			int LA18_0 = input.LA(1);

			if ((LA18_0 == SHIFT_LEFT))
			{
			    alt18 = 1;
			}
			else if ((LA18_0 == SHIFT_RIGHT))
			{
			    alt18 = 2;
			}
			switch (alt18) 
			{
			    case 1 :
			        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:336:9: SHIFT_LEFT
			        {
			        	Match(input,SHIFT_LEFT,FOLLOW_SHIFT_LEFT_in_numeric_shift1006); 
			        	PushFollow(FOLLOW_numeric_add_sub_in_numeric_shift1010);
			        	right = numeric_add_sub();
			        	state._fsp--;


			        		// C# int shifts use only the low five bits of the count, so a count of
			        		// 33 shifts by 1.
			        		value <<= right;
			        		DebugInfo("num shift " + value.ToString() + " (" + left.ToString() + " << " + right.ToString() + ")"); 

			        }
			        break;
			    case 2 :
			        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:341:9: SHIFT_RIGHT
			        {
			        	Match(input,SHIFT_RIGHT,FOLLOW_SHIFT_RIGHT_in_numeric_shift1022); 
			        	PushFollow(FOLLOW_numeric_add_sub_in_numeric_shift1026);
			        	right = numeric_add_sub();
			        	state._fsp--;


			        		// This is an arithmetic shift, so negative values keep their sign. For
			        		// example, -8 >> 1 gives -4.
			        		value >>= right;
			        		DebugInfo("num shift " + value.ToString() + " (" + left.ToString() + " >> " + right.ToString() + ")"); 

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
    	
		return value;
	}
	// $ANTLR end "numeric_shift"


	// $ANTLR start "numeric_add_sub"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:353:1: numeric_add_sub returns [int value] : left= numeric_mult_div ( ADD right= numeric_mult_div | SUBTRACT right= numeric_mult_div )* ;
	public int numeric_add_sub() // throws RecognitionException [1]
	{   
		int value = default(int);

		int left = default(int);
		int right = default(int);


		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:354:5: (left= numeric_mult_div ( ADD right= numeric_mult_div | SUBTRACT right= numeric_mult_div )* )
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:355:7: left= numeric_mult_div ( ADD right= numeric_mult_div | SUBTRACT right= numeric_mult_div )*
		{
			PushFollow(FOLLOW_numeric_mult_div_in_numeric_add_sub1056);
			left = numeric_mult_div();
			state._fsp--;


			  		value = left;
			  	
			// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:358:7: ( ADD right= numeric_mult_div | SUBTRACT right= numeric_mult_div )*
			bool loop19 = true;
			// Addition and subtraction accumulate left to right. For example, "10 - 3 - 2" gives
			// 5.
			while (loop19)
			{
				int alt19 = 3;
				int LA19_0 = input.LA(1);

				if ((LA19_0 == ADD))
				{
				    alt19 = 1;
				}
				else if ((LA19_0 == SUBTRACT))
				{
				    alt19 = 2;
				}


				switch ( alt19 ) 
				{
				case 1 :
					// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:359:9: ADD right= numeric_mult_div
					{
						Match(input,ADD,FOLLOW_ADD_in_numeric_add_sub1062); 
						PushFollow(FOLLOW_numeric_mult_div_in_numeric_add_sub1066);
						right = numeric_mult_div();
						state._fsp--;


						  		value += right;
						  		DebugInfo("num add " + value.ToString() + " (" + left.ToString() + " + " + right.ToString() + ")"); 

					}
					break;
				case 2 :
					// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:363:9: SUBTRACT right= numeric_mult_div
					{
						Match(input,SUBTRACT,FOLLOW_SUBTRACT_in_numeric_add_sub1075); 
						PushFollow(FOLLOW_numeric_mult_div_in_numeric_add_sub1079);
						right = numeric_mult_div();
						state._fsp--;


						  		value -= right;
						  		DebugInfo("num sub " + value.ToString() + " (" + left.ToString() + " - " + right.ToString() + ")"); 

					}
					break;

				default:
					loop19 = false;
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
    	
		return value;
	}
	// $ANTLR end "numeric_add_sub"


	// $ANTLR start "numeric_mult_div"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:369:1: numeric_mult_div returns [int value] : left= numericAtom ( MULTIPLY right= numericAtom | DIVIDE right= numericAtom | MODULUS right= numericAtom )* ;
	public int numeric_mult_div() // throws RecognitionException [1]
	{   
		int value = default(int);

		int left = default(int);
		int right = default(int);


		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:370:5: (left= numericAtom ( MULTIPLY right= numericAtom | DIVIDE right= numericAtom | MODULUS right= numericAtom )* )
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:371:7: left= numericAtom ( MULTIPLY right= numericAtom | DIVIDE right= numericAtom | MODULUS right= numericAtom )*
		{
			PushFollow(FOLLOW_numericAtom_in_numeric_mult_div1109);
			left = numericAtom();
			state._fsp--;


			  		value = left;
			  	
			// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:374:7: ( MULTIPLY right= numericAtom | DIVIDE right= numericAtom | MODULUS right= numericAtom )*
			bool loop20 = true;
			// Multiplication, division and modulus accumulate left to right with integer
			// arithmetic. For example, "7 / 2 * 2" gives 6.
			while (loop20)
			{
				int alt20 = 4;
				switch ( input.LA(1) ) 
				{
				case MULTIPLY:
					{
					alt20 = 1;
					}
					break;
				case DIVIDE:
					{
					alt20 = 2;
					}
					break;
				case MODULUS:
					{
					alt20 = 3;
					}
					break;

				}

				switch (alt20) 
				{
				case 1 :
					// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:375:9: MULTIPLY right= numericAtom
					{
						Match(input,MULTIPLY,FOLLOW_MULTIPLY_in_numeric_mult_div1115); 
						PushFollow(FOLLOW_numericAtom_in_numeric_mult_div1119);
						right = numericAtom();
						state._fsp--;


						  		value *= right;
						  		DebugInfo("num mdm " + value.ToString() + " (" + left.ToString() + " * " + right.ToString() + ")"); 

					}
					break;
				case 2 :
					// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:379:9: DIVIDE right= numericAtom
					{
						Match(input,DIVIDE,FOLLOW_DIVIDE_in_numeric_mult_div1128); 
						PushFollow(FOLLOW_numericAtom_in_numeric_mult_div1132);
						right = numericAtom();
						state._fsp--;


						  		// Integer division truncates toward zero, so -7 / 2 gives -3.
						  		value /= right;
						  		DebugInfo("num mdm " + value.ToString() + " (" + left.ToString() + " / " + right.ToString() + ")"); 

					}
					break;
				case 3 :
					// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:383:9: MODULUS right= numericAtom
					{
						Match(input,MODULUS,FOLLOW_MODULUS_in_numeric_mult_div1141); 
						PushFollow(FOLLOW_numericAtom_in_numeric_mult_div1145);
						right = numericAtom();
						state._fsp--;


						  		// The C# remainder takes the sign of the dividend, so -7 % 3 gives
						  		// -1.
						  		value %= right;
						  		DebugInfo("num mdm " + value.ToString() + " (" + left.ToString() + " %% " + right.ToString() + ")"); 

					}
					break;

				default:
					loop20 = false;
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
    	
		return value;
	}
	// $ANTLR end "numeric_mult_div"


	// $ANTLR start "numericAtom"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:392:1: numericAtom returns [int value] : (tmp= INT | tmpHex= HEX | driveCode | driveSubCode | paramValue |tmp= STRING );
	public int numericAtom() // throws RecognitionException [1]
	{   
		int value = default(int);

		IToken tmp = null;
		IToken tmpHex = null;
		IToken tmp2 = null;
		int driveCode94 = default(int);
		int driveSubCode95 = default(int);
		int paramValue96 = default(int);

		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:393:5: (tmp= INT | tmpHex= HEX | driveCode | driveSubCode | paramValue |tmp= STRING )
		int alt21 = 6;
		// The first token chooses the atom. 43 is DRIVE_CODE, 44 is DRIVE_SUB_CODE and 40 is
		// PARAM_VALUE.
		switch (input.LA(1)) 
		{
		case INT:
			{
			alt21 = 1;
			}
			break;
		case HEX:
			{
			alt21 = 2;
			}
			break;
		case 43:
			{
			alt21 = 3;
			}
			break;
		case 44:
			{
			alt21 = 4;
			}
			break;
		case 40:
			{
			alt21 = 5;
			}
			break;
		case STRING:
			{
			alt21 = 6;
			}
			break;
		default:
			{
		    NoViableAltException nvae = new NoViableAltException("", 20, 0, input);

		    throw nvae;
			}
		}

		switch (alt21) 
		{
		    case 1 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:393:9: tmp= INT
		        {
		        	tmp=(IToken)Match(input,INT,FOLLOW_INT_in_numericAtom1181); 
		        	// int.Parse throws on text outside the int range. That exception is not a
		        	// RecognitionException, so it passes through this rule's catch.
		        	value = (tmp!=null?int.Parse(tmp.Text):0); DebugInfo("INT " + (tmp!=null?tmp.Text:null));

		        }
		        break;
		    case 2 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:399:6: tmpHex= HEX
		        {
		        	tmpHex=(IToken)Match(input,HEX,FOLLOW_HEX_in_numericAtom1191); 
		        	// Hex text is converted by the shared helper, not by int.Parse.
		        	value = DDF_functions.ParseHexValue((tmpHex!=null?tmpHex.Text:null)); DebugInfo("HEX " + (tmpHex!=null?tmpHex.Text:null));

		        }
		        break;
		    case 3 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:403:5: driveCode
		        {
		        	PushFollow(FOLLOW_driveCode_in_numericAtom1202);
		        	driveCode94 = driveCode();
		        	state._fsp--;

		        	value = driveCode94;

		        }
		        break;
		    case 4 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:407:5: driveSubCode
		        {
		        	PushFollow(FOLLOW_driveSubCode_in_numericAtom1213);
		        	driveSubCode95 = driveSubCode();
		        	state._fsp--;

		        	value = driveSubCode95;

		        }
		        break;
		    case 5 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:411:5: paramValue
		        {
		        	PushFollow(FOLLOW_paramValue_in_numericAtom1226);
		        	paramValue96 = paramValue();
		        	state._fsp--;

		        	value = paramValue96; DebugInfo("paramValue " + paramValue96.ToString());

		        }
		        break;
		    case 6 :
		        // D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:416:8: tmp= STRING
		        {
		        	// A STRING atom is matched but leaves the value at 0.
		        	tmp2=(IToken)Match(input,STRING,FOLLOW_STRING_in_numericAtom1238); DebugInfo("UNKNOWN VAL " + (tmp2!=null?tmp2.Text:null)); DebugInfo("numeric atom" + value.ToString());

		        }
		        break;

		}
    	}

    	catch (RecognitionException re) 
    	{
    		ReportError(re);
    		Recover(input,re);
    	}
    	
		return value;
	}
	// $ANTLR end "numericAtom"


	// $ANTLR start "paramValue"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:419:1: paramValue returns [int value] : 'PARAM_VALUE' '(' tmpGroupNumber= INT ',' tmpParamNumber= INT ').' tmpIntMode= PARAM_INT_MODIFIER ;
	public int paramValue() // throws RecognitionException [1]
	{   
		int value = default(int);

		IToken tmpGroupNumber = null;
		IToken tmpParamNumber = null;
		IToken tmpIntMode = null;

		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:421:5: ( 'PARAM_VALUE' '(' tmpGroupNumber= INT ',' tmpParamNumber= INT ').' tmpIntMode= PARAM_INT_MODIFIER )
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:422:5: 'PARAM_VALUE' '(' tmpGroupNumber= INT ',' tmpParamNumber= INT ').' tmpIntMode= PARAM_INT_MODIFIER
		{
			// The expected form is PARAM_VALUE ( group , number ). modifier. The ').' is one token
			// (42).
			Match(input,40,FOLLOW_40_in_paramValue1272); 
			Match(input,LPAREN,FOLLOW_LPAREN_in_paramValue1274); 
			tmpGroupNumber=(IToken)Match(input,INT,FOLLOW_INT_in_paramValue1279); DebugInfo("ParamVal group is: " + (tmpGroupNumber!=null?int.Parse(tmpGroupNumber.Text):0).ToString());
			Match(input,41,FOLLOW_41_in_paramValue1284); 
			tmpParamNumber=(IToken)Match(input,INT,FOLLOW_INT_in_paramValue1343); DebugInfo("paramVal num is: " + (tmpParamNumber!=null?int.Parse(tmpParamNumber.Text):0).ToString());
			Match(input,42,FOLLOW_42_in_paramValue1376); 
			tmpIntMode=(IToken)Match(input,PARAM_INT_MODIFIER,FOLLOW_PARAM_INT_MODIFIER_in_paramValue1382); 
		}

	    }
    	catch (RecognitionException re) 
    	{
    		ReportError(re);
    		Recover(input,re);
    	}
    	
		return value;
	}
	// $ANTLR end "paramValue"


	// $ANTLR start "driveCode"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:433:1: driveCode returns [int value] : 'DRIVE_CODE' ;
	public int driveCode() // throws RecognitionException [1]
	{   
		int value = default(int);

		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:434:5: ( 'DRIVE_CODE' )
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:434:7: 'DRIVE_CODE'
		{
			Match(input,43,FOLLOW_43_in_driveCode1472); 
			 // Reads from the object given to SetEvaluator.
			 value = evaluator.DriveCode; DebugInfo("DRIVE_CODE " + value.ToString()); 

		}

	    }
    	catch (RecognitionException re) 
    	{
    		ReportError(re);
    		Recover(input,re);
    	}
    	
		return value;
	}
	// $ANTLR end "driveCode"


	// $ANTLR start "driveSubCode"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:436:1: driveSubCode returns [int value] : 'DRIVE_SUB_CODE' ;
	public int driveSubCode() // throws RecognitionException [1]
	{   
		int value = default(int);

		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:437:5: ( 'DRIVE_SUB_CODE' )
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:437:7: 'DRIVE_SUB_CODE'
		{
			Match(input,44,FOLLOW_44_in_driveSubCode1490); 
			 value = 0;

		}

	    }
    	catch (RecognitionException re) 
    	{
    		ReportError(re);
    		Recover(input,re);
    	}
    	
		return value;
	}
	// $ANTLR end "driveSubCode"


	// $ANTLR start "isKw"
	// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:439:1: isKw returns [bool value] : 'IS_KW' ;
	public bool isKw() // throws RecognitionException [1]
	{   
		bool value = default(bool);

		try 
    	{
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:440:5: ( 'IS_KW' )
		// D:\\Project\\OTS\\Version Control\\OptiTools Studio - HS\\DriveSupport\\ParameterRangeAntlr.g:440:7: 'IS_KW'
		{
			Match(input,45,FOLLOW_45_in_isKw1510); 
			 // Asks the evaluator whether the connected drive is a kW model.
			 value = evaluator.IsKw();

		}

	    }
    	catch (RecognitionException re) 
    	{
    		ReportError(re);
    		Recover(input,re);
    	}
    	
		return value;
	}
	// $ANTLR end "isKw"


	#region DFA
	private void InitializeCyclicDFAs()
	{
	}

	#endregion DFA



		/// <summary>
		/// The follow sets used for error recovery are generated from the grammar. Each bit is a
		/// token type, and each set must match the token constants above.
		/// </summary>
		public static readonly BitSet FOLLOW_36_in_range_selection310 = new BitSet(new ulong[]{0x0000000000800000UL});
		public static readonly BitSet FOLLOW_LPAREN_in_range_selection312 = new BitSet(new ulong[]{0x00003900F8800000UL});
		public static readonly BitSet FOLLOW_expr_in_range_selection316 = new BitSet(new ulong[]{0x0000000001000000UL});
		public static readonly BitSet FOLLOW_RPAREN_in_range_selection318 = new BitSet(new ulong[]{0x0000002000000000UL});
		public static readonly BitSet FOLLOW_37_in_range_selection320 = new BitSet(new ulong[]{0x0000001004000000UL});
		public static readonly BitSet FOLLOW_PARAM_RANGE_in_range_selection330 = new BitSet(new ulong[]{0x0000000002000000UL});
		public static readonly BitSet FOLLOW_SEMI_in_range_selection334 = new BitSet(new ulong[]{0x0000004000000000UL});
		public static readonly BitSet FOLLOW_range_selection_in_range_selection344 = new BitSet(new ulong[]{0x0000004000000000UL});
		public static readonly BitSet FOLLOW_38_in_range_selection355 = new BitSet(new ulong[]{0x0000008000000002UL});
		public static readonly BitSet FOLLOW_39_in_range_selection360 = new BitSet(new ulong[]{0x0000003004000000UL});
		public static readonly BitSet FOLLOW_37_in_range_selection366 = new BitSet(new ulong[]{0x0000001004000000UL});
		public static readonly BitSet FOLLOW_PARAM_RANGE_in_range_selection376 = new BitSet(new ulong[]{0x0000000002000000UL});
		public static readonly BitSet FOLLOW_SEMI_in_range_selection380 = new BitSet(new ulong[]{0x0000004000000000UL});
		public static readonly BitSet FOLLOW_range_selection_in_range_selection390 = new BitSet(new ulong[]{0x0000004000000000UL});
		public static readonly BitSet FOLLOW_38_in_range_selection399 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_range_selection_in_range_selection407 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_PARAM_RANGE_in_range_selection428 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_36_in_unit_selection453 = new BitSet(new ulong[]{0x0000000000800000UL});
		public static readonly BitSet FOLLOW_LPAREN_in_unit_selection455 = new BitSet(new ulong[]{0x00003900F8800000UL});
		public static readonly BitSet FOLLOW_expr_in_unit_selection459 = new BitSet(new ulong[]{0x0000000001000000UL});
		public static readonly BitSet FOLLOW_RPAREN_in_unit_selection461 = new BitSet(new ulong[]{0x0000002000000000UL});
		public static readonly BitSet FOLLOW_37_in_unit_selection463 = new BitSet(new ulong[]{0x0000001008000000UL});
		public static readonly BitSet FOLLOW_STRING_in_unit_selection473 = new BitSet(new ulong[]{0x0000000002000000UL});
		public static readonly BitSet FOLLOW_SEMI_in_unit_selection477 = new BitSet(new ulong[]{0x0000004000000000UL});
		public static readonly BitSet FOLLOW_unit_selection_in_unit_selection487 = new BitSet(new ulong[]{0x0000004000000000UL});
		public static readonly BitSet FOLLOW_38_in_unit_selection498 = new BitSet(new ulong[]{0x0000008000000002UL});
		public static readonly BitSet FOLLOW_39_in_unit_selection503 = new BitSet(new ulong[]{0x0000003008000000UL});
		public static readonly BitSet FOLLOW_37_in_unit_selection509 = new BitSet(new ulong[]{0x0000001008000000UL});
		public static readonly BitSet FOLLOW_STRING_in_unit_selection519 = new BitSet(new ulong[]{0x0000000002000000UL});
		public static readonly BitSet FOLLOW_SEMI_in_unit_selection523 = new BitSet(new ulong[]{0x0000004000000000UL});
		public static readonly BitSet FOLLOW_unit_selection_in_unit_selection533 = new BitSet(new ulong[]{0x0000004000000000UL});
		public static readonly BitSet FOLLOW_38_in_unit_selection542 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_unit_selection_in_unit_selection550 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_STRING_in_unit_selection571 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_numeric_in_int_comparison595 = new BitSet(new ulong[]{0x0000000000007E00UL});
		public static readonly BitSet FOLLOW_EQ_in_int_comparison602 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numeric_in_int_comparison606 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_NEQ_in_int_comparison615 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numeric_in_int_comparison619 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_LT_in_int_comparison628 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numeric_in_int_comparison632 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_GT_in_int_comparison641 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numeric_in_int_comparison645 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_GTE_in_int_comparison654 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numeric_in_int_comparison658 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_LTE_in_int_comparison667 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numeric_in_int_comparison671 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_subExpr_in_expr703 = new BitSet(new ulong[]{0x0000000000000032UL});
		public static readonly BitSet FOLLOW_LOGICAL_OR_in_expr716 = new BitSet(new ulong[]{0x00003900F8800000UL});
		public static readonly BitSet FOLLOW_subExpr_in_expr720 = new BitSet(new ulong[]{0x0000000000000032UL});
		public static readonly BitSet FOLLOW_LOGICAL_AND_in_expr734 = new BitSet(new ulong[]{0x00003900F8800000UL});
		public static readonly BitSet FOLLOW_subExpr_in_expr738 = new BitSet(new ulong[]{0x0000000000000032UL});
		public static readonly BitSet FOLLOW_LPAREN_in_subExpr780 = new BitSet(new ulong[]{0x00003900F8800000UL});
		public static readonly BitSet FOLLOW_expr_in_subExpr784 = new BitSet(new ulong[]{0x0000000001000000UL});
		public static readonly BitSet FOLLOW_RPAREN_in_subExpr786 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_int_comparison_in_subExpr800 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_TRUE_in_subExpr815 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_FALSE_in_subExpr826 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_isKw_in_subExpr841 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_numeric_or_in_numeric864 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_numeric_xor_in_numeric_or886 = new BitSet(new ulong[]{0x0000000000000042UL});
		public static readonly BitSet FOLLOW_BITWISE_OR_in_numeric_or894 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numeric_xor_in_numeric_or898 = new BitSet(new ulong[]{0x0000000000000042UL});
		public static readonly BitSet FOLLOW_numeric_and_in_numeric_xor927 = new BitSet(new ulong[]{0x0000000000000102UL});
		public static readonly BitSet FOLLOW_XOR_in_numeric_xor933 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numeric_and_in_numeric_xor937 = new BitSet(new ulong[]{0x0000000000000102UL});
		public static readonly BitSet FOLLOW_numeric_shift_in_numeric_and964 = new BitSet(new ulong[]{0x0000000000000082UL});
		public static readonly BitSet FOLLOW_BITWISE_AND_in_numeric_and971 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numeric_shift_in_numeric_and975 = new BitSet(new ulong[]{0x0000000000000082UL});
		public static readonly BitSet FOLLOW_numeric_add_sub_in_numeric_shift1000 = new BitSet(new ulong[]{0x0000000000600002UL});
		public static readonly BitSet FOLLOW_SHIFT_LEFT_in_numeric_shift1006 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numeric_add_sub_in_numeric_shift1010 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_SHIFT_RIGHT_in_numeric_shift1022 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numeric_add_sub_in_numeric_shift1026 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_numeric_mult_div_in_numeric_add_sub1056 = new BitSet(new ulong[]{0x0000000000030002UL});
		public static readonly BitSet FOLLOW_ADD_in_numeric_add_sub1062 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numeric_mult_div_in_numeric_add_sub1066 = new BitSet(new ulong[]{0x0000000000030002UL});
		public static readonly BitSet FOLLOW_SUBTRACT_in_numeric_add_sub1075 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numeric_mult_div_in_numeric_add_sub1079 = new BitSet(new ulong[]{0x0000000000030002UL});
		public static readonly BitSet FOLLOW_numericAtom_in_numeric_mult_div1109 = new BitSet(new ulong[]{0x00000000001C0002UL});
		public static readonly BitSet FOLLOW_MULTIPLY_in_numeric_mult_div1115 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numericAtom_in_numeric_mult_div1119 = new BitSet(new ulong[]{0x00000000001C0002UL});
		public static readonly BitSet FOLLOW_DIVIDE_in_numeric_mult_div1128 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numericAtom_in_numeric_mult_div1132 = new BitSet(new ulong[]{0x00000000001C0002UL});
		public static readonly BitSet FOLLOW_MODULUS_in_numeric_mult_div1141 = new BitSet(new ulong[]{0x00001900C8000000UL});
		public static readonly BitSet FOLLOW_numericAtom_in_numeric_mult_div1145 = new BitSet(new ulong[]{0x00000000001C0002UL});
		public static readonly BitSet FOLLOW_INT_in_numericAtom1181 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_HEX_in_numericAtom1191 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_driveCode_in_numericAtom1202 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_driveSubCode_in_numericAtom1213 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_paramValue_in_numericAtom1226 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_STRING_in_numericAtom1238 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_40_in_paramValue1272 = new BitSet(new ulong[]{0x0000000000800000UL});
		public static readonly BitSet FOLLOW_LPAREN_in_paramValue1274 = new BitSet(new ulong[]{0x0000000040000000UL});
		public static readonly BitSet FOLLOW_INT_in_paramValue1279 = new BitSet(new ulong[]{0x0000020000000000UL});
		public static readonly BitSet FOLLOW_41_in_paramValue1284 = new BitSet(new ulong[]{0x0000000040000000UL});
		public static readonly BitSet FOLLOW_INT_in_paramValue1343 = new BitSet(new ulong[]{0x0000040000000000UL});
		public static readonly BitSet FOLLOW_42_in_paramValue1376 = new BitSet(new ulong[]{0x0000000100000000UL});
		public static readonly BitSet FOLLOW_PARAM_INT_MODIFIER_in_paramValue1382 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_43_in_driveCode1472 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_44_in_driveSubCode1490 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet FOLLOW_45_in_isKw1510 = new BitSet(new ulong[]{0x0000000000000002UL});
	}
}
