/*
 * Maps function names, case-insensitively, to the intermediate operator that implements each one
 * and to the set of argument counts it accepts. The constructor fills the table with a fixed set
 * of operators. Registering a name that is already present merges the new argument counts into the
 * existing entry instead of replacing it. Callers are expected to check Exists first and then call
 * GetOperator, AcceptsArguments or ExpectedNumberOfArguments, which throw ArgumentException for
 * unknown names and, through Exists, ArgumentNullException for null.
 */
using RalleLin.TraceMath.Intermediate;
using System.Collections.Generic;

namespace RalleLin.TraceMath.Parsing
{
    /// <summary>
    /// This class contains all the TraceMath commands that are registered with it.
    /// This is a hard coded list that contains all the basic implemented functions.
    /// When one wishes to some more functionality must add that functionality here.
    /// </summary>
    internal sealed class FunctionDatabase
        : IFunctionDatabase
    {
        public FunctionDatabase()
        {
            // The dictionary must exist before the RegisterFunction calls below, since each of
            // them reads and writes it.
            functions = new Dictionary<string, FunctionDescription>();

            RegisterFunction(new IntermediateWrite());
            RegisterFunction(new IntermediateFix());
            RegisterFunction(new IntermediateMinHold());
            RegisterFunction(new IntermediateMaxHold());
            RegisterFunction(new IntermediateLog10());
            RegisterFunction(new IntermediateNaturalLogarithm());
            RegisterFunction(new IntermediateArbitraryBaseLogarithm());
            RegisterFunction(new IntermediateExp());
            RegisterFunction(new IntermediateSqrt());
            RegisterFunction(new IntermediateMinValue());
            RegisterFunction(new IntermediateMaxValue());
            RegisterFunction(new IntermediateMeanValue());
            RegisterFunction(new IntermediateMedian());
            RegisterFunction(new IntermediateStdev());
            RegisterFunction(new IntermediateSum());
            RegisterFunction(new IntermediateLength());
            // This name is already registered above, so RegisterFunction takes its merge path: the
            // earlier instance stays as the associated operator and the HashSet ignores counts it
            // already holds.
            RegisterFunction(new IntermediateMinHold());
            RegisterFunction(new IntermediateMaxHold());
            RegisterFunction(new IntermediateAverageTrace());
            RegisterFunction(new IntermediateDerivative());
            RegisterFunction(new IntermediateDerivativeSG());
            RegisterFunction(new IntermediateDerivativeFD());
            RegisterFunction(new IntermediateStitchTraces());
            RegisterFunction(new IntermediateDifferenceInOPDTraces());
            RegisterFunction(new IntermediateTransmission());
            RegisterFunction(new IntermediateAbsorbance());
            RegisterFunction(new IntermediateCutTrace());
            RegisterFunction(new IntermediateValueOfTrace());
            RegisterFunction(new IntermediateCos());
            RegisterFunction(new IntermediateSin());
            RegisterFunction(new IntermediateTan());
            RegisterFunction(new IntermediateAbs());
            RegisterFunction(new IntermediateEnvelope());
            RegisterFunction(new IntermediatePhase());
            RegisterFunction(new IntermediateUnwrap());
        }

        public void RegisterFunction(IntermediateOperator intermediateOperation)
        {
            // Keys are stored upper-cased, and every lookup upper-cases its token the same way, so
            // "sqrt" and "SQRT" find the same entry.
            string key = intermediateOperation.Name.ToUpper();
            if (functions.ContainsKey(key))
            {
                // Merge case: for example, an entry holding {1} plus a new registration allowing
                // {2} becomes {1, 2}, while GetOperator still returns the first operator.
                FunctionDescription func = functions[key];
                foreach (int a in intermediateOperation.AllowedArgumentNum())
                {
                    func.acceptedNumberOfArguments.Add(a);
                }
                // FunctionDescription is a struct, so func is a copy, but its HashSet is a shared
                // reference, so the Add calls above already changed the stored entry. Writing func
                // back stores the same two references.
                functions[key] = func;
            }
            else
            {
                // Both fields of this struct local are assigned before it is added, which C#
                // requires before the value can be used.
                FunctionDescription description;
                description.associatedOperator = intermediateOperation;
                description.acceptedNumberOfArguments = new HashSet<int>();
                foreach (int numArgs in intermediateOperation.AllowedArgumentNum())
                {
                    description.acceptedNumberOfArguments.Add(numArgs);
                }
                functions.Add(key, description);
            }
        }

        public IntermediateOperator GetOperator(string tokenInUserInput)
        {
            // Exists throws ArgumentNullException for a null token before this ArgumentException
            // check can apply.
            if (!Exists(tokenInUserInput))
            { throw new System.ArgumentException("Invalid token '" + tokenInUserInput + "' queried for in the function database, the code should always make sure the operator exists first."); }

            string key = tokenInUserInput.ToUpper();
            return functions[key].associatedOperator;
        }

        public bool Exists(string tokenInUserInput)
        {
            if (tokenInUserInput == null)
            {
                throw new System.ArgumentNullException("tokenInUserInput", "The function database was queried with a null token, this is invalid and must not be done.");
            }
            return functions.ContainsKey(tokenInUserInput.ToUpper());
        }

        public bool AcceptsArguments(string tokenInUserInput, int queriedNumberOfParameters)
        {
            if (!Exists(tokenInUserInput))
            { throw new System.ArgumentException("Invalid token '" + tokenInUserInput + "' queried for in the function database, the code should always make sure the operator exists first."); }

            string key = tokenInUserInput.ToUpper();
            // The answer is true only if some registration of this name listed exactly this count,
            // so a name registered with counts {1, 2} rejects 0 and 3.
            return functions[key].acceptedNumberOfArguments.Contains(queriedNumberOfParameters);
        }

        public IEnumerable<int> ExpectedNumberOfArguments(string tokenInUserInput)
        {
            if (!Exists(tokenInUserInput))
            { throw new System.ArgumentException("Invalid token '" + tokenInUserInput + "' queried for in the function database, the code should always make sure the operator exists first."); }

            string key = tokenInUserInput.ToUpper();
            // The stored set itself is returned, not a copy, so it reflects all counts merged for
            // this name.
            return functions[key].acceptedNumberOfArguments;
        }

        /// <summary>
        /// Each registered intermediate operator will also be registered with a description that is a sturct containing its associated function
        /// and an array of accepted paramter count.
        /// </summary>
        private struct FunctionDescription
        {
            /// <summary>
            /// Operator from the first registration of the name. Later registrations with the same
            /// name do not replace it.
            /// </summary>
            public IntermediateOperator associatedOperator;
            /// <summary>
            /// Union of the argument counts from every registration of the name, kept free of
            /// duplicates by the HashSet.
            /// </summary>
            public HashSet<int> acceptedNumberOfArguments;
        }

        /// <summary>
        /// This is the registered list of functions in the TraceMath parser.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, FunctionDescription> functions;
    }
}
