using System;
using System.Collections.Generic;


namespace RalleLin.TraceMath.Parsing
{
    /// <summary>
    /// Single use tokenizer for the specific use-case of TraceMath.
    /// This supports multi-character operators and function calls as well as numerical pre/postfix characters.
    /// The tokenizer does not really care much about the style of the TraceMath input and merely looks for valid tokens.
    /// </summary>
    internal sealed class MathStringTokenizer
        : ITokenizer
    {
        /// <summary>
        /// These characters drive number recognition: a sign starts a number only at position 0,
        /// and anywhere else only right after an exponent character.
        /// </summary>
        private static readonly char DecimalPoint = '.';
        private static readonly char Minus = '-';
        private static readonly char Plus = '+';

        /// <summary>
        /// Creates and sets up a new tokenizer for parsing the string <paramref name="stringToParse"/>
        /// </summary>
        public MathStringTokenizer(string stringToParse)
        {
            if (stringToParse == null)
            {
                throw new ArgumentNullException("stringToParse", "Something went wrong here, cannot tokenize a null string.");
            }
            SetStringToParse(stringToParse);
        }

        /// <summary>
        /// Returns all valid tokens contained in the last string set to be parsed with the tokenizer.
        /// If the string has not been updated since the last request the tokenizer will simply resume.
        /// </summary>
        public IEnumerable<string> GetAllTokens()
        {
            // Each token is read from the current position onward, so calling this twice without
            // resetting the string returns an empty list the second time.
            List<string> tokens = new List<string>();

            string currentToken = GetNextToken();
            while (currentToken != null)
            {
                tokens.Add(currentToken);
                currentToken = GetNextToken();
            }
            return tokens;
        }

        /// <summary>
        /// Returns the last parsed string.
        /// </summary>
        public string StringToParse { get { return parsedString; } }

        /// <summary>
        /// Returns the current position of the tokenizer in the parsed string.
        /// </summary>
        public uint CurrentPosition { get { return currentPosition; } }

        /// <summary>
        /// Returns the value of the last token read by the library.
        /// </summary>
        public string PreviousToken { get { return previousToken; } }

        /// <summary>
        /// Sets the string to be parsed and resets the tokenizer to the first character in the string.
        /// </summary>
        public void SetStringToParse(string stringToParse)
        {
            if (stringToParse == null)
            {
                throw new ArgumentNullException("stringToParse", "Cannot parse a null string");
            }
            // The string and its char array must stay in step; every scan reads the array but cuts
            // tokens out of the string.
            parsedString = stringToParse;
            parsedCharacters = stringToParse.ToCharArray();
            currentPosition = 0;
            previousToken = null;
        }

        /// <summary>
        /// Extracts all the tokens from the string. When there are no more tokens left in the string null will be returned.
        /// The tokenizer will try to create the longest token possible that it can.
        /// </summary>
        public string GetNextToken()
        {
            // Whitespace is skipped first so a string of spaces only yields null, just like an
            // empty string.
            SkipWhitespaceCharacters();

            if (IsAtEndOfString())
            {
                return null;
            }

            string token;
            char mathChar = parsedCharacters[currentPosition];
            // The order matters: a leading digit, decimal point or sign at position 0 is read as a
            // number before the letter test, so "2pi" yields "2" and then "pi".
            if (IsValidCharacterInStartOfANumber(mathChar))
            {
                token = ExtractValidNumberToken();
            }
            else if (Char.IsLetter(mathChar))
            {
                token = ExtractMultiCharacterToken();
            }
            else
            {
                // Everything else, including parentheses, operators, separators and a sign after
                // position 0, becomes a one-character token that the parser turns into an
                // operator.
                token = ExtractSingleCharacterToken();
            }
            previousToken = token;
            return token;
        }

        /// <summary>
        /// Checks if the input character could be the start of a numeric value in the current token.
        /// </summary>
        private bool IsValidCharacterInStartOfANumber(char currentCharacter)
        {
            if (Char.IsDigit(currentCharacter) || currentCharacter == DecimalPoint)
            {
                return true;
            }

            // is this the first character in the input string and is there a + or - at the start of the string
            // this special case will potentially underline a sign error when the current position is exactly 0
            // all other cases will be handled in IsCharacterInsideANumber()
            if ((currentPosition == 0) && (IsSign(currentCharacter)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if the input can be the part of a scientific exponent
        /// </summary>
        private static bool IsScientificExponentCharacter(char currentCharacter)
        {
            switch (currentCharacter)
            {
                case 'E':
                case 'e':
                // '^' counts as an exponent marker here, so "2^3" stays a single number token that
                // TryParseNumericValue later evaluates as 8.
                case '^':
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if the input character is either a plus or a minus (aka a sign character)
        /// </summary>
        private static bool IsSign(char currentCharacter)
        {
            return ((currentCharacter == Plus) || (currentCharacter == Minus));
        }

        /// <summary>
        /// Assumes the tokenizer is currently parsing a numeral and checks if the current position is a valid character inside that number
        /// </summary>
        private bool IsValidCharacterInsideNumber(char[] str, int position)
        {
            char currentCharacter = str[position];
            //
            // all numbers are fine
            if (Char.IsDigit(currentCharacter) || (currentCharacter == DecimalPoint))
            {
                return true;
            }

            //
            // in a scientific number we can have the following exponent format ('e' or 'E' or '^') followed by '+'/'-' then an actual number
            if (IsScientificExponentCharacter(currentCharacter) == true)
            {
                // An exponent character at the end of the string cannot take a digit after it, so
                // it ends the number.
                if (position == (str.Length - 1))
                {
                    return false;
                }
                // An exponent character only continues a number when a digit or sign follows it;
                // "2e" followed by a letter ends at "2".
                return (Char.IsDigit(str[position + 1]) || IsSign(str[position + 1]));
            }

            //
            // and a '+'/'-' requires a prior ('e','E' or '^') to actually be considered a valid token
            if (IsSign(currentCharacter) == true)
            {
                if (position == 0)
                {
                    return false;
                }

                // A sign continues a number only directly after an exponent character, so "1e-3"
                // is one token while "1-3" is split into three.
                return IsScientificExponentCharacter(str[position - 1]);
            }
            return false;
        }

        /// <summary>
        /// Extracts a valid numeral that might be preceeded or followed by whitespace
        /// </summary>
        private string ExtractValidNumberToken()
        {
            uint originalPosition = currentPosition;
            uint newPosition = currentPosition + 1;
            // Whitespace inside a number is absorbed and removed afterwards, so "1 2.5" becomes
            // the single token "12.5".
            while ((newPosition < parsedString.Length) && (IsValidCharacterInsideNumber(parsedCharacters, (int)newPosition) || Char.IsWhiteSpace(parsedCharacters[(int)newPosition])))
            {
                ++newPosition;
            }
            // Only plain spaces are removed; tabs or other whitespace stay in the token and may
            // later fail to parse.
            string token = parsedString.Substring((int)currentPosition, (int)(newPosition - originalPosition)).Replace(" ", String.Empty);
            currentPosition = newPosition;
            return token;
        }

        /// <summary>
        /// Extracts a valid character that is not ['a'-'z']['A'-'Z'] (aka non-letter)
        /// </summary>
        private string ExtractSingleCharacterToken()
        {
            string token = parsedString.Substring((int)currentPosition, 1);
            ++currentPosition;
            return token;
        }

        /// <summary>
        /// This function extracts a function call to be used later on by the TraceMath parser.
        /// Any character is allowed including digits appart from the first character which must be a letter.
        /// White spaces are automatically ignored in and between functions calls.
        /// </summary>
        private string ExtractMultiCharacterToken()
        {
            uint originalPosition = currentPosition;
            uint newPosition = currentPosition + 1;
            // Names take letters, digits and underscores after a leading letter, which covers
            // trace names such as "INT3" and "RAWINT12".
            while ((newPosition < parsedString.Length) &&
            ( (Char.IsDigit(parsedCharacters[(int)newPosition])) ||
              (Char.IsLetter(parsedCharacters[(int)newPosition])) ||
              (parsedCharacters[(int)newPosition] == '_') ))
            {
                ++newPosition;
            }

            String token = parsedString.Substring((int)currentPosition, (int)(newPosition - originalPosition));

            //
            // recognizes the wavenumber unit written as "cm-1" or with superscript characters as a single token
            if((token.ToLower().Equals("cm")) && (newPosition < parsedString.Length - 1))
            {
                if((parsedCharacters[(int)newPosition] == '-') || (parsedCharacters[(int)newPosition] == '⁻'))
                {
                    if((parsedCharacters[(int)newPosition + 1] == '1') || (parsedCharacters[(int)newPosition + 1] == '¹'))
                    {
                        // Both the ASCII and the superscript forms are normalised to "cm-1", so
                        // later unit lookups only see one spelling.
                        token = "cm-1";
                        newPosition += 2;
                    }
                }
            }

            currentPosition = newPosition;
            return token;
        }

        /// <summary>
        /// Returns true if the tokenizer is at the end of the string it was last set to parse.
        /// </summary>
        /// <returns></returns>
        private bool IsAtEndOfString()
        {
            // The empty-string check comes first; for an empty string the second test alone would
            // work too, since Length - 1 is -1.
            return ((parsedString.Length < 1) || (currentPosition > (parsedString.Length - 1)));
        }

        /// <summary>
        /// Sets the tokenizer position at the first character in the string that is not a white space.
        /// </summary>
        private void SkipWhitespaceCharacters()
        {
            if (IsAtEndOfString())
            {
                return;
            }

            // The position is checked after each step so a string ending in whitespace never reads
            // past its last character.
            while (Char.IsWhiteSpace(parsedCharacters[currentPosition]))
            {
                ++currentPosition;
                if (IsAtEndOfString())
                {
                    return;
                }
            }
        }

        private string parsedString;
        private char[] parsedCharacters;
        private uint currentPosition;
        private string previousToken;
    }
}
