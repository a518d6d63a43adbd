using System.Collections.Generic;
using RalleLin.TraceMath.Intermediate;

namespace RalleLin.TraceMath.Parsing
{
    /// <summary>
    /// Provides a database of available functions which can be applied to traces.
    /// If more functions should become available, please register them in the constructor.
    /// </summary>
    internal interface IFunctionDatabase
    {
        /// <summary>
        /// Registers a new function with the database
        /// </summary>
        /// <param name="intermediateOperation">Function construction object.</param>
        void RegisterFunction(IntermediateOperator intermediateOperation);

        /// <summary>
        /// Returns true, if the given string is a valid function token, false otherwise.
        /// </summary>
        /// <param name="tokenInUserInput">The token retrieved from the user input string.</param>
        bool Exists(string tokenInUserInput);

        /// <summary>
        /// Return an object which is used to construct an actual IOperation object in the intermediate expression.
        /// </summary>
        /// <param name="tokenInUserInput">The token retrieved from the user input string.</param>
        IntermediateOperator GetOperator(string tokenInUserInput);

        /// <summary>
        /// ExpectedNumberOfArguments returns a sequence, so one function may accept several
        /// argument counts; AcceptsArguments tests a single count.
        /// </summary>
        bool AcceptsArguments(string tokenInUserInput, int queriedNumberOfParameters);

        IEnumerable<int> ExpectedNumberOfArguments(string tokenInUserInput);
    }
}
