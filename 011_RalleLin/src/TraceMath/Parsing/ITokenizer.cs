/*
 * Returns tokens one at a time from the string given to SetStringToParse, tracking the current
 * position and the previous token.
 */
namespace RalleLin.TraceMath.Parsing
{
    public interface ITokenizer
    {
        string StringToParse { get; }
        uint CurrentPosition { get; }
        string PreviousToken { get; }

        void SetStringToParse(string stringToParse);
        string GetNextToken();
    }
}
