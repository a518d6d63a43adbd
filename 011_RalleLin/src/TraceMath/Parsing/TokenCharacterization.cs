using RalleLin.Data;
using System;
using System.Collections.Generic;
using System.Globalization;


namespace RalleLin.TraceMath.Parsing
{
    /// <summary>
    /// This class breaks down the expression with the use of the name database and unit database.
    /// </summary>
    internal sealed class TokenCharacterization
        : ITokenCharacterization
    {
        /// <summary>
        /// These operator domains are currently globally set static, 
        /// but will be extracted out when multiple parser-sets are used.
        /// </summary>
        public static readonly string NegationSting = "_";
        /// <summary>
        /// Single-character operator tokens; '_' stands for negation and is told apart from the
        /// binary '-'.
        /// </summary>
        public static readonly string AdditionString = "+";
        public static readonly string SubtractionString = "-";
        public static readonly string MultiplicationString = "*";
        public static readonly string DivisionString = "/";
        public static readonly string PowerOfString = "^";

        public TokenCharacterization(IFunctionDatabase functionDatabase)
        {
            functions = functionDatabase;
            unitDatabase = new UnitDatabase();
        }

        /// <summary>
        /// Returns the priority of the given operator.
        /// Higher values indicate higher operator priority.
        /// These values determine when an operator will be executed durign evaluation, with higher
        /// priority value operators being executed earlier.
        /// </summary>
        public uint OperatorPriority(string operatorToken)
        {
            // Function checks come before the operator table, so a function name always gets
            // priority 9, 8 or 7 even if it matched an operator string.
            string key = operatorToken.ToUpper();
            // A function accepting one argument ranks 9 even if it also accepts two; the first
            // match wins.
            if (functions.Exists(key) && functions.AcceptsArguments(key, 1))
            {
                return 9;
            }
            else if (functions.Exists(key) && functions.AcceptsArguments(key, 2))
            {
                return 8;
            }
            else if (IsRealTimeUpdateOption(key))
            {
                // Zero-argument functions share priority 7 with negation.
                return 7;
            }

            if (operatorPriorities == null)
            {
                CreateOperatorDictionary();
            }

            if (operatorPriorities.ContainsKey(key))
            {
                return operatorPriorities[key];
            }
            // Zero means the token is neither a known function nor an operator; parentheses and
            // values fall here.
            return 0;
        }

        /// <summary>
        /// Sets up our known operators. Note that the negation operator is special!
        /// </summary>
        private void CreateOperatorDictionary()
        {
            operatorPriorities = new Dictionary<string, uint>();

            // Negation at 7 binds tighter than power at 6, so "_2^2" works as (_2)^2 and gives 4.
            operatorPriorities.Add(NegationSting, 7);
            operatorPriorities.Add(PowerOfString, 6);
            operatorPriorities.Add(MultiplicationString, 5);
            operatorPriorities.Add(DivisionString, 5);
            operatorPriorities.Add(AdditionString, 4);
            operatorPriorities.Add(SubtractionString, 4);
        }

        /// <summary>
        /// Returns true if the operator is left to right associative
        /// </summary>
        public bool IsLeftAssociative(string operatorToken)
        {
            if (IsFunction(operatorToken))
            {
                return false;
            }

            // Functions are neither left nor right associative; the two checks only cover
            // operators.
            return ((operatorToken.Equals(PowerOfString)==false)&&(operatorToken.Equals(NegationSting)==false));
        }

        /// <summary>
        /// Returns true if the operator is right to left associative. This is true for power of and negation.
        /// </summary>
        public bool IsRightAssociative(string operatorToken)
        {
            if (IsFunction(operatorToken))
            {
                return false;
            }

            return ((operatorToken.Equals(PowerOfString)==true)||(operatorToken.Equals(NegationSting) == true));
        }

        /// <summary>
        /// Returns true if the tokenized string is an opening parenthesis
        /// </summary>
        public bool IsOpeningParenthesis(string token)
        {
            return token.Equals("(");
        }

        /// <summary>
        /// Returns true if the character is an opening parenthesis
        /// </summary>
        public bool IsOpeningParenthesis(char token)
        {
            return token == '(';
        }

        /// <summary>
        /// Returns true if the tokenized string is a closing parenthesis
        /// </summary>
        public bool IsClosingParenthesis(string token)
        {
            return token.Equals(")");
        }

        /// <summary>
        /// Returns true if the character is a closing parenthesis
        /// </summary>
        public bool IsClosingParenthesis(char token)
        {
            return token == ')';
        }

        /// <summary>
        /// Returns true if the token is one of the known mathemtical operators
        /// </summary>
        public bool IsOperator(string token)
        {
            return (((token == AdditionString)
                   ||(token == SubtractionString)
                   ||(token == DivisionString)
                   ||(token == MultiplicationString)
                   ||(token == PowerOfString)
                   ||(token == NegationSting)));
        }

        /// <summary>
        ///  Returns true if the token is a channel seperator ":"
        /// </summary>
        public bool IsChannelSeperator(string token)
        {
            return token == ":";
        }

        /// <summary>
        /// Returns true when the token is a function that requires more arguments to be passed as its arguments.
        /// </summary>
        public bool NeedsArguments(string token)
        {
            // A function that also accepts zero arguments does not need arguments, even when it
            // accepts others too.
            return functions.Exists(token) && (!functions.AcceptsArguments(token, 0));
        }

        /// <summary>
        /// Called when a real-time update option is found as part of the input
        /// </summary>
        private bool IsRealTimeUpdateOption(string token)
        {
            return functions.Exists(token) && functions.AcceptsArguments(token, 0);
        }

        /// <summary>
        /// Returns true if the token is an argument separator
        /// </summary>
        public bool IsArgumentSeparator(string token)
        {
            return (token.Equals(",") || token.Equals(";"));
        }

        /// <summary>
        /// Returns true if the token is either an operator with two arguments or a function with two arguments
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public bool IsBinaryOperator(string token)
        {
            return ((((((token == AdditionString) || (token == SubtractionString)) || (token == DivisionString)) || (token == MultiplicationString)) || 
                (token == PowerOfString))
                || (functions.Exists(token) && functions.AcceptsArguments(token, 2)));
        }

        /// <summary>
        /// Returns true if the token is an operator with one argument or a function with one argument
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public bool IsUnaryOperator(string token)
        {
            // '-' counts as both unary and binary; the parser has to decide from context which one
            // it is.
            return ((token == NegationSting) || (token == SubtractionString)) || (functions.Exists(token) && functions.AcceptsArguments(token, 1));
        }

        /// <summary>
        /// Returns true if the token is a valid function name
        /// </summary>
        public bool IsFunction(string token)
        {
            return functions.Exists(token);
        }

        /// <summary>
        /// Returns true if the token is a trace name for any of the Trace objects in a view from A to Z
        /// </summary>
        public bool IsTraceIdentifier(string token, DisplayView displayView)
        {
            return (GetTraceIndex(token, displayView) >= 0);
        }

        /// <summary>
        /// Returns the trace index given the token and the view. For example token "B" and view "Spectrum" would return 1 which represent
        /// that it is Trace B.
        /// </summary>
        public int GetTraceIndex(string token, DisplayView displayView)
        {
            // All three index lookups run first so a name valid in another view can be rejected
            // with a clear error instead of being treated as unknown.
            int spectrumIndex = GetSpectrumViewTraceIndex(token);
            int interferogramIndex = GetInterferogramViewTraceIndex(token);
            int rawInterferogramViewTraceIndex = GetRawInterferogramViewTraceIndex(token);

            switch (displayView)
            {
                case DisplayView.Spectrum:
                case DisplayView.RawSpectrum:
                    if (spectrumIndex >= 0)
                    { return spectrumIndex; }
                    else if (interferogramIndex >= 0 || rawInterferogramViewTraceIndex >= 0)
                    {
                        throw new ArgumentException(string.Format("Trace identifier {0} is not allowed in Spectrum View.", token));
                    }
                    // A token that matches no trace in any view falls through to -1 without an
                    // error.
                    break;

                case DisplayView.Interferogram:
                    if (interferogramIndex >= 0)
                    { return interferogramIndex; }
                    else if (spectrumIndex >= 0 || rawInterferogramViewTraceIndex >= 0)
                    {
                        throw new ArgumentException(string.Format("Trace identifier {0} is not allowed in Interferogram View.", token));
                    }
                    break;

                case DisplayView.RawInterferogram:
                    if (rawInterferogramViewTraceIndex >= 0)
                    { return rawInterferogramViewTraceIndex; }
                    else if (spectrumIndex >= 0 || interferogramIndex >= 0)
                    {
                        throw new ArgumentException(string.Format("Trace identifier {0} is not allowed in Raw Interferogram View.", token));
                    }
                    break;
            }

            // Returning -1 also covers views not listed in the switch.
            return -1;
        }

        /// <summary>
        /// Returns the trace index given the token in Spectrum view.
        /// This method is called by GetTraceIndex(token, view).
        /// </summary>
        private static int GetSpectrumViewTraceIndex(string token)
        {
            string tokenUpper = token.ToUpper();
            for (uint i=0; i < 26; ++i)
            {
                string comparString = Trace.GetLetterStringFromIndex(i, DisplayView.Spectrum);
                if (tokenUpper.Equals(comparString))
                {
                    return (int)i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the trace index given the token in Interferogram view.
        /// This method is called by GetTraceIndex(token, view).
        /// </summary>
        private static int GetInterferogramViewTraceIndex(string token)
        {
            string tokenUpper = token.ToUpper();
            for (uint i =0; i < 26; ++i)
            {
                string n = (i + 1).ToString();
                // Interferogram traces are numbered from 1, so "INT1" or "I1" maps to index 0 and
                // "I26" to 25.
                if (tokenUpper.Equals("INT" + n) || tokenUpper.Equals("I" + n))
                {
                    return (int)i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the trace index given the token in Raw Interferogram view.
        /// This method is called by GetTraceIndex(token, view).
        /// </summary>
        private static int GetRawInterferogramViewTraceIndex(string token)
        {
            string tokenUpper = token.ToUpper();
            for (uint i = 0; i < 26; ++i)
            {
                string n = (i + 1).ToString();
                // Only the full "RAWINT" prefix is accepted here, with numbers 1 to 26 mapping to
                // 0 to 25.
                if (tokenUpper.Equals("RAWINT" + n))
                {
                    return (int)i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns true if the token is a numeric value that can be correctly parsed as a 64-bit double by our library.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public bool IsNumericValue(string token)
        {
            double value = 0;
            return TryParseNumericValue(token, out value);
        }

        /// <summary>
        /// Returns true if the token known by the unit database and corresponds to a valid unit
        /// </summary>
        public bool IsUnit(string token)
        {
            return unitDatabase.IsValidUnit(token);
        }

        /// <summary>
        /// Gets the unit value of a given string, in the case that the token does not correspond
        /// to a valid unit the underlying database will return the "NoUnit" unit value.
        /// </summary>
        public Unit GetUnit(string token)
        {
            return unitDatabase.GetUnit(token);
        }

        /// <summary>
        /// Returns a prefix order from the underlying unit database.
        /// </summary>
        public int GetPrefixOrder(string token)
        {
            return unitDatabase.GetPrefixOrder(token);
        }

        /// <summary>
        /// Returns the numeric value of a token .
        /// Raises an exception when the token is not known and can correctly parsed
        /// right of the bat.
        /// </summary>
        public double GetNumericValue(string token)
        {
            double value = 0;
            if (!TryParseNumericValue(token, out value))
            {
                throw new FormatException("Could not parse a value from the string " + token);
            }
            return value;
        }

        /// <summary>
        /// Tries to parse a string to a 64-bit double value.
        /// Returns false if not successful (which could also indicate a bad numeric formatting of any kind).
        /// </summary>
        private static bool TryParseNumericValue(string token, out double value)
        {
            //
            // filter any incorrect out formatting in the string by only grabbing numeral characters
            // note that for a well-formatted string this should not affect the string itself, its more an assert
            // that the string has reached this level without un-numeral formatting
            token = token.Replace(" ", string.Empty);

            //
            // pi is recognized as a built-in constant
            if (token.Equals("pi", StringComparison.InvariantCultureIgnoreCase) || token.Equals("π"))
            {
                value = Math.PI;
                return true;
            }

            //
            // first try to parse it as a complete valid number i.e. "12.02" would be fine thx to .Net libaries

            double number = 0;
            // NumberStyles.Any allows signs, exponents, thousands separators and currency symbols,
            // and the invariant culture fixes '.' as the decimal point whatever the machine
            // locale.
            if (double.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
            {
                value = number;
                return true;
            }

            //
            // okay - now try to see if we are dealing with a true number + scientific suffix pair
            // this is not available in the .Net library via double.TryParse()
            int position = token.IndexOf('^');
            if (position == -1)
            {
                //
                // no scientific notation
                value = 0;
                return false;
            }

            // Only the first '^' splits the token, so "2^3^2" gives an exponent string "3^2" that
            // fails to parse.
            string baseString = token.Substring(0,position);
            string exponentString = token.Substring(position + 1, token.Length - position - 1);
            if((String.IsNullOrEmpty(baseString) == true) || (String.IsNullOrEmpty(exponentString) == true))
            {
                value = 0;
                return false;
            }

            double baseValue = 0;
            double exponentValue = 0;

            if (double.TryParse(baseString, NumberStyles.Any, CultureInfo.InvariantCulture, out baseValue) == false)
            {
                value = 0;
                return false;
            }
            if (double.TryParse(exponentString, NumberStyles.Any, CultureInfo.InvariantCulture, out exponentValue) == false)
            {
                value = 0;
                return false;
            }

            //
            // base^exponent notation, the sign of the base is kept
            if(baseValue < 0)
            {
                value = -Math.Pow(-baseValue, exponentValue);
            }
            else
            {
                value = Math.Pow(baseValue, exponentValue);
            }
            return true;
        }

        private IFunctionDatabase functions;
        private IUnitDatabase unitDatabase;
        private Dictionary<string, uint> operatorPriorities;
    }
}
