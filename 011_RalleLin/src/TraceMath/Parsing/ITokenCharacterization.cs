/*
 * Classifies the tokens of a trace math expression. It covers operators with their priority and
 * associativity, parentheses, channel and argument separators, functions, trace identifiers,
 * numbers and units. Parentheses can be checked as a string or as a single char. Trace identifier
 * checks and GetTraceIndex take a display view, so the same token may resolve differently per
 * view. A unit token yields both a Unit and a prefix order.
 */
namespace RalleLin.TraceMath.Parsing
{
    public interface ITokenCharacterization
    {
        uint OperatorPriority(string operatorToken);
        /// <summary>
        /// Left and right associativity are two separate queries, not one flag, so an
        /// implementation may report neither or both for a token.
        /// </summary>
        bool IsLeftAssociative(string operatorToken);
        bool IsRightAssociative(string operatorToken);

        bool IsOpeningParenthesis(string token);
        bool IsOpeningParenthesis(char token);
        bool IsClosingParenthesis(string token);
        bool IsClosingParenthesis(char token);
        bool IsOperator(string token);
        bool IsChannelSeperator(string token);
        bool NeedsArguments(string token);
        bool IsArgumentSeparator(string token);
        bool IsUnaryOperator(string token);
        bool IsBinaryOperator(string token);
        bool IsFunction(string token);

        bool IsTraceIdentifier(string token, DisplayView displayView);
        int GetTraceIndex(string token, DisplayView displayView);

        bool IsNumericValue(string token);
        bool IsUnit(string token);
        Unit GetUnit(string token);
        int GetPrefixOrder(string token);
        double GetNumericValue(string token);
    }
}
