/*
 * Maps powers of ten to single-character SI prefixes and back. It formats an exponent as a prefix,
 * as an empty string for zero, or as a 10^N fallback.
 */
using System;
using System.Collections.Generic;

namespace RalleLin.Units
{
    public class SIPrefix
    {
        /// <summary>
        /// Keys are exponents and values are prefix characters. All characters are distinct, so a
        /// search by character finds at most one match.
        /// </summary>
        private Dictionary<int, char> prefixes;

        public SIPrefix()
        {
            prefixes = new Dictionary<int, char>();

            // See http://en.wikipedia.org/wiki/Metric_prefix
            prefixes.Add(-18, 'a');
            prefixes.Add(-15, 'f');
            prefixes.Add(-12, 'p');
            prefixes.Add(-9, 'n');
            prefixes.Add(-6, 'µ');
            prefixes.Add(-3, 'm');
            prefixes.Add(-2, 'c');

            prefixes.Add(2, 'h');
            prefixes.Add(3, 'k');
            prefixes.Add(6, 'M');
            prefixes.Add(9, 'G');
            prefixes.Add(12, 'T');
            prefixes.Add(15, 'P');
            prefixes.Add(18, 'E');
        }


        public bool IsPrefix(char character)
        {
            foreach (KeyValuePair<int, char> prefix in prefixes)
            {
                if (prefix.Value.Equals(character))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Linear search over the values. For example, 'k' returns 3, while an unknown character
        /// such as 'x' throws ArgumentException instead of returning a default.
        /// </summary>
        public int GetPrefixOrder(char character)
        {
            foreach (KeyValuePair<int, char> prefix in prefixes)
            {
                if (prefix.Value.Equals(character))
                {
                    return prefix.Key;
                }
            }

            throw new ArgumentException("Invalid prefix character: " + character, "character");
        }

        public string GetSIPrefix(int prefixOrder)
        {
            if (prefixes.ContainsKey(prefixOrder))
            {
                return new string(prefixes[prefixOrder], 1);
            }
            else if (prefixOrder == 0)
            {
                return string.Empty;
            }
            else
            {
                // Exponents with no prefix fall back to text with a trailing space. For example, 4
                // gives "10^4 " while 3 gives "k".
                return string.Format("10^{0:D} ", prefixOrder);
            }
        }
    }
}
