/*
 * Turns an infix math string into one IExpression tree with an operator-precedence pass in
 * shunting-yard style. Operands go onto temporaryExpression, while operators, functions and
 * opening parentheses go onto operatorStack; popping an operator pops its operands and pushes back
 * one CompositeExpression. For each open function call, functionArgumentCounter holds the
 * completed argument count and wereValues whether a value appeared since the call or the last
 * separator. This state lives in fields that Parse resets, so an instance runs one parse at a
 * time, and DisplayView must be set before tokens are classified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalleLin.TraceMath.Intermediate;

namespace RalleLin.TraceMath.Parsing
{
    internal sealed class TraceMathParser : ITraceMathParser
    {
        private ITokenCharacterization tokenCharacterization;
        public ITokenCharacterization TokenCharacterization
        {
            get
            {
                // Created on first use; the function database it is built from is created lazily
                // as well.
                if (this.tokenCharacterization == null)
                {
                    tokenCharacterization = new TokenCharacterization(this.FunctionDatabase);
                }

                return this.tokenCharacterization;
            }
        }

        private IFunctionDatabase functionDatabase;
        internal IFunctionDatabase FunctionDatabase
        {
            get
            {
                if (this.functionDatabase == null)
                {
                    functionDatabase = new FunctionDatabase();
                }

                return this.functionDatabase;
            }
        }

        public DisplayView DisplayView;

        private Stack<IExpression> temporaryExpression;
        private ITokenizer tokenizer;
        private Stack<string> operatorStack;
        private Stack<bool> wereValues;
        private Stack<int> functionArgumentCounter;



        /// <summary>
        /// Set by a channel separator token and read by PushOnToOutput, which merges the next
        /// operand into the previous one; an argument separator clears it.
        /// </summary>
        private bool temporaryExpressionAwaitsCh;
        public bool TemporaryExpressionAwaitsCh
        {
            get { return this.temporaryExpressionAwaitsCh; }
            private set { this.temporaryExpressionAwaitsCh = value; }
        }

        #region Builder
        public TraceMathParser()
        {

        }
        #endregion

        #region Interface Implementation
        public TraceMathIntermediateExpression Parse(string expressionToParse, DisplayView view)
        {

            if (expressionToParse == null)
            {
                throw new System.ArgumentNullException("expressionToParse", "There seems to be an error here, the string that was given to the parser was null.");
            }
            if (String.IsNullOrWhiteSpace(expressionToParse))
            {
                throw new ArgumentException("The input is empty, cannot convert this to a mathematical expression.", "expressionToParse");
            }

            // Trace identifiers are classified against this view, so it must be in place before
            // tokenizing starts.
            this.DisplayView = view;
            return this.Parse(new MathStringTokenizer(expressionToParse));
        }

        #endregion

        #region ITraceMathParser Interface Implementation
        public TraceMathIntermediateExpression Parse(ITokenizer inputTokenizer)
        {
            if (inputTokenizer == null)
            {
                throw new System.ArgumentNullException("inputTokenizer", "There seems to be an error here, the input tokenizer that was given to the parser was null.");
            }

            // Fresh stacks on every call, so leftovers from a failed earlier parse cannot leak
            // into this one.
            this.temporaryExpression = new Stack<IExpression>();
            this.operatorStack = new Stack<string>();
            this.wereValues = new Stack<bool>();
            this.functionArgumentCounter = new Stack<int>();
            this.tokenizer = inputTokenizer;
            string previousToken = null;

            // Runs after the tokenizer field is set, since its error messages read the string from
            // it, and before any token is handled.
            ValidateParenthesisInInput(tokenizer.StringToParse);

            string currentToken = this.tokenizer.GetNextToken();
            while (currentToken != null)
            {
                // A minus at the start or after an opening parenthesis, operator or argument
                // separator has no left operand, so it is renamed '_'; in '2*-3' the minus follows
                // '*' and becomes '_'.
                if (this.TokenIsUnaryMinus(currentToken, previousToken))
                {
                    currentToken = "_";
                }

                HandleNextToken(currentToken);
                previousToken = currentToken;
                currentToken = this.tokenizer.GetNextToken();
            }


            while (this.operatorStack.Count > 0)
            {

                // If the last token was a function that needs arguments, as in an input ending
                // with a bare function name, the leftover stack cannot form a valid call.
                if (TokenCharacterization.IsFunction(previousToken) && this.TokenCharacterization.NeedsArguments(previousToken))
                {
                    throw new MathParseException(
                        "No argument passed to: '" + previousToken + "'",
                        tokenizer.StringToParse);
                }

                // Any failure while building the remaining operators, including a
                // MathParseException, is rethrown with its message prefixed by a syntax-error
                // note.
                try
                {
                    this.CreateOperatorFromTopOfStack();
                }
                catch (Exception e)
                {
                    throw new MathParseException(String.Format("Syntax error in expression. {0:S}", e.Message),
                        tokenizer.StringToParse);
                }
            }

            return this.CreateFinalExpression();
        }

        #endregion

        #region Handle Token functions

        private void HandleNextToken(string token)
        {
            // Tokens are tried in this order, so a token that is both a trace identifier and a
            // number or function is treated as a trace.
            if (this.TokenCharacterization.IsTraceIdentifier(token, this.DisplayView))
            {
                this.PushOnToOutput(new TraceParameter(this.TokenCharacterization.GetTraceIndex(token, this.DisplayView), this.DisplayView));
            }
            else if (this.TokenCharacterization.IsNumericValue(token))
            {
                double resultDouble = this.TokenCharacterization.GetNumericValue(token);
                // Whole numbers whose magnitude is below Int32.MaxValue are stored as int: a token
                // valued 4.0 becomes int 4, 2.5 stays double, and 3e10 stays double because it
                // exceeds Int32.MaxValue.
                if ((Math.Abs(resultDouble - Math.Round(resultDouble)) < double.Epsilon) && Math.Abs(resultDouble) < Int32.MaxValue)
                {
                    PushOnToOutput(new ConstantParameter((int)resultDouble));
                }
                else
                {
                    PushOnToOutput(new ConstantParameter(resultDouble));
                }
            }
            else if (this.tokenCharacterization.IsUnit(token))
            {
                // A unit must find a constant on top of the operand stack; that constant is
                // popped, given the unit code and prefix order, and pushed back.
                if (this.temporaryExpression.Count == 0 || !(this.temporaryExpression.Peek() is ConstantParameter))
                {
                    throw new MathParseException("Unrecognized function or operator: '" + token + "'.",
                            this.tokenizer.StringToParse, tokenizer.CurrentPosition);
                }

                ConstantParameter constParam = this.temporaryExpression.Pop() as ConstantParameter;

                constParam.UnitOfValue = (int)tokenCharacterization.GetUnit(token);
                constParam.PrefixOrder = tokenCharacterization.GetPrefixOrder(token);

                this.temporaryExpression.Push(constParam);
            }
            else if (this.TokenCharacterization.IsFunction(token))
            {
                PushFunctionToken(token);
            }
            else if (this.TokenCharacterization.IsArgumentSeparator(token))
            {
                this.TemporaryExpressionAwaitsCh = false;
                CurrentTokenIsArgumentSeparator(token);
            }
            else if (this.TokenCharacterization.IsOperator(token))
            {
                CurrentTokenIsOperator(token);
            }
            else if (this.TokenCharacterization.IsOpeningParenthesis(token))
            {
                // Opening parentheses stay on the operator stack as a barrier that separator and
                // closing-parenthesis handling reduce down to.
                this.operatorStack.Push(token);
            }
            else if (this.TokenCharacterization.IsClosingParenthesis(token))
            {
                CurrentTokenIsClosingParenthesis();
            }
            else if (this.TokenCharacterization.IsChannelSeperator(token))
            {
                this.TemporaryExpressionAwaitsCh = true;
            }
            else
            {
                // Unrecognized words are allowed only inside a function call, where they become
                // StringParameter arguments; outside any call they are an error.
                if (this.functionArgumentCounter.Count == 0)
                {
                    // Neither tracename, function name, operator or parameter 
                    throw new MathParseException("Unrecognized function or operator: '" + token + "'.",
                        this.tokenizer.StringToParse, tokenizer.CurrentPosition);
                }

                this.PushOnToOutput(new StringParameter(token));
            }
        }

        private bool TokenIsUnaryMinus(string currentoken, string previousToken)
        {
            if (currentoken != "-")
            {
                return false;
            }
            // A null previous token means this is the first token of the input.
            if (previousToken == null ||
                (previousToken != null && this.TokenCharacterization.IsOpeningParenthesis(previousToken)) ||
                (previousToken != null && this.TokenCharacterization.IsOperator(previousToken)) ||
                (previousToken != null && this.TokenCharacterization.IsArgumentSeparator(previousToken)))
            {
                return true;
            }
            return false;
        }

        #endregion



        #region Create Expression Functions
        private TraceMathIntermediateExpression CreateFinalExpression()
        {
            TraceMathIntermediateExpression finalExpression = new TraceMathIntermediateExpression();

            // Exactly one operand must remain; two or more, such as from '2 3' with no operator
            // between, are listed in the error, and an empty stack also fails.
            if (temporaryExpression.Count == 1)
            {
                finalExpression.expression = temporaryExpression.Pop();
            }
            else
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(
                    "Missing operator or illegal number of arguments found in expression. Mismatched arguments are:");

                while (temporaryExpression.Count > 0)
                {
                    IExpression operationArgument = temporaryExpression.Pop();
                    stringBuilder.Append(operationArgument.ToString());
                }

                throw new MathParseException(stringBuilder.ToString(), this.tokenizer.StringToParse);
            }

            return finalExpression;
        }

        private void VerifyArgumentsToOperator(string op, int numberOfArguments)
        {
            // Operators that are neither in the function database nor binary or unary keep 0 and
            // 0, so any argument count above zero is reported as too many.
            int minArgs = 0;
            int maxArgs = 0;

            if (this.FunctionDatabase.Exists(op))
            {
                // Database functions may accept several counts; only when the given count is not
                // among them are the smallest and largest allowed counts used for the message.
                if (this.FunctionDatabase.AcceptsArguments(op, numberOfArguments))
                {
                    return;
                }
                IEnumerable<int> expectedNumberOfArguments = this.FunctionDatabase.ExpectedNumberOfArguments(op);
                minArgs = expectedNumberOfArguments.Min();
                maxArgs = expectedNumberOfArguments.Max();
            }
            else if (this.TokenCharacterization.IsBinaryOperator(op))
            {
                minArgs = 2;
                maxArgs = 2;
            }
            else if (tokenCharacterization.IsUnaryOperator(op))
            {
                minArgs = 1;
                maxArgs = 1;
            }

            // Checks go from no arguments to too few to too many; for allowed counts with minimum
            // 1 and maximum 3, a count of 0 gives 'No argument' and 4 gives 'Too many'.
            if (numberOfArguments==0 && minArgs != 0)
            {
                throw new MathParseException(
                    "No argument passed to: '" + op + "'",
                    tokenizer.StringToParse, tokenizer.CurrentPosition);
            }

            if (numberOfArguments<minArgs)
            {
                throw new MathParseException(
                    "Missing argument to: '" + op + "'",
                    tokenizer.StringToParse, tokenizer.CurrentPosition);
            }

            if(numberOfArguments>maxArgs)
            {
                throw new MathParseException(
                    "Too many arguments passed to: '" + op + "'", 
                    tokenizer.StringToParse, tokenizer.CurrentPosition);
            }

        }

        private IExpression CreateOperator(string op, IEnumerable<IExpression> arguments)
        {
            VerifyArgumentsToOperator(op, arguments.Count());

            var newComposite = new CompositeExpression();
            // Scalar only if every argument is scalar; an empty argument list counts as scalar.
            bool isScalar = true;
            foreach (var argument in arguments)
            {
                isScalar = isScalar && argument.IsScalar;
            }
            // The scalar flag is passed so that '_' becomes either the scalar or the trace
            // negation.
            newComposite.operation = this.ParseOperator(op, isScalar);

            //From Frontend-we can accept a const parameter with the operator "-". In this case, we can simply return a negated constant parameter instead of
            // wrapping it into a composite expression
            if (newComposite.operation.GetType() == typeof (IntermediateNegateScalar))
            {
                // Negating a constant folds into a new constant that keeps the unit code and
                // prefix order; because GetValue returns double, negating int 5 yields a double -5
                // constant rather than an int.
                ConstantParameter arg = (arguments.First() as ConstantParameter);
                if (arg != null)
                {
                    ConstantParameter negatedConstParam = new ConstantParameter(-arg.GetValue())
                                                    {
                                                        UnitOfValue = arg.UnitOfValue,
                                                        PrefixOrder = arg.PrefixOrder
                                                    };
                    return negatedConstParam;
                }
            }

            // Arguments are added in the order given, which CreateOperator(string, int) has
            // already restored to left-to-right.
            foreach (var argument in arguments)
            {
                newComposite.AddArgument(argument);
            }

            // A '-' popped with only one operand, as when CreateOperatorFromTopOfStack finds a
            // single expression, is turned into negation after the arguments are attached, so no
            // constant folding happens on this path.
            if (newComposite.operation.GetType() == typeof(IntermediateSubtract) &&
                1 == arguments.Count())
            {
                if (isScalar)
                {
                    newComposite.operation = new IntermediateNegateScalar();
                }
                else
                {
                    newComposite.operation = new IntermediateNegateTrace();
                }
            }

            return newComposite;
        }

        private void CreateOperator(string topmostOperator, int numberOfArguments)
        {
            IExpression[] arguments = new IExpression[numberOfArguments];
            for (int i = 0; i < numberOfArguments; i++)
            {
                // Operands were pushed left to right, so they are popped into the array from its
                // end: with A then B on the stack, B lands in slot 1 and A in slot 0.
                arguments[numberOfArguments - i - 1] = this.temporaryExpression.Pop();
            }

            this.temporaryExpression.Push(this.CreateOperator(topmostOperator, arguments));
        }

        private void CreateOperatorFromTopOfStack()
        {
            string topmost = this.operatorStack.Pop();
            // The argument count comes from the operand stack depth, not from the function
            // counters: no operands gives 0, otherwise 1, and 2 only for a binary operator with at
            // least two operands.
            int numberOfArguments = temporaryExpression.Count == 0 ? 0 : 1;

            if (temporaryExpression.Count > 1 && this.TokenCharacterization.IsBinaryOperator(topmost))
            {
                numberOfArguments += 1;
            }

            this.CreateOperator(topmost,
                numberOfArguments);
        }
        #endregion

        #region Input verfication
        private void ValidateParenthesisInInput(string stringToParse)
        {
            // Scans raw characters before any token is read and keeps the positions of unmatched
            // opening parentheses; a closing one with nothing open fails at its own index.
            Stack<int> positionStack = new Stack<int>();
            for (int i = 0; i < stringToParse.Length; ++i)
            {
                char c = stringToParse[i];
                if (TokenCharacterization.IsOpeningParenthesis(c))
                {
                    positionStack.Push(i);
                }
                else if (TokenCharacterization.IsClosingParenthesis(c))
                {
                    if (positionStack.Count > 0)
                    {
                        positionStack.Pop();
                    }
                    else
                    {
                        throw new MathParseException(
                            "Mismatched parenthesis",
                            this.tokenizer.StringToParse, (uint) i);
                    }

                }
            }

            // A leftover opening is reported at the most recent unmatched one; for '((a)'
            // positions 0 and 1 are pushed, 1 is popped by ')', and position 0 is reported.
            if (positionStack.Count > 0)
            {
                throw new MathParseException(
                    "Mismatched parenthesis",
                    this.tokenizer.StringToParse,
                    (uint) positionStack.Pop());
            }
        }
        #endregion

        #region Token Parsing


        private IntermediateOperator ParseOperator(string op, bool isScalar)
        {
            // The fixed symbols are checked first, then the function database; anything else
            // throws.
            if (op.Equals("^"))
            {
                return new IntermediatePowerOf();
            }
            if (op.Equals("/"))
            {
                return new IntermediateDivide();
            }
            if (op.Equals("*"))
            {
                return new IntermediateMultiply();
            }
            if (op.Equals("+"))
            {
                return new IntermediateAdd();
            }

            // '_' is the renamed unary minus; the scalar flag from CreateOperator picks between
            // the two negation classes.
            if (op.Equals("_"))
            {
                if (isScalar)
                {
                    return new IntermediateNegateScalar();
                }

                return new IntermediateNegateTrace();
            }

            if (op.Equals("-"))
            {
                return new IntermediateSubtract();
            }

            if (this.FunctionDatabase.Exists(op))
            {
                return this.FunctionDatabase.GetOperator(op);
            }

            throw new MathParseException(
                "Found invalid operator: '" + op + "' in string. Cannot create an expression. ",
                this.tokenizer.StringToParse);
        }
        #endregion

        #region Stack handling

        private void ClearWereValuesStack()
        {
            // Marks the innermost open function call as having received a value by replacing its
            // top flag with true; outside any call the stack is empty and nothing changes.
            if (wereValues.Count > 0)
            {
                wereValues.Pop();
                wereValues.Push(true);
            }
        }
        #endregion

        #region Current Token Is Functions

        private void PushOnToOutput(IExpression newParameter)
        {
            ClearWereValuesStack();
            if (temporaryExpression.Count > 0)
            {
                // A pending channel separator merges the previous operand and this one into one
                // StringParameter of their texts; when the new operand is scalar, the previous one
                // is suffixed with ' Default' and the scalar stays on the stack as its own
                // operand.
                if (TemporaryExpressionAwaitsCh)
                {
                    IExpression waitingForCh = temporaryExpression.Pop();

                    if (newParameter.IsScalar)
                    {
                        // If array of traces is followed by scalar value, conversion of traces to scalar is
                        // not performed, we use default instead
                        string arrayOfTracesStr = waitingForCh.ToString() + " Default";
                        temporaryExpression.Push(new StringParameter(arrayOfTracesStr)); ;
                        temporaryExpression.Push(newParameter);
                    }
                    else
                    {
                        string arrayOfTracesStr = waitingForCh.ToString() + " " + newParameter.ToString();
                        temporaryExpression.Push(new StringParameter(arrayOfTracesStr)); ;
                    }
                    this.TemporaryExpressionAwaitsCh = false;
                }
                else
                {
                    temporaryExpression.Push(newParameter);
                }

            }
            else
            {
                temporaryExpression.Push(newParameter);
            }
        }

        private void PushFunctionToken(string token)
        {
            // A new call starts with zero counted arguments and no value seen yet; the enclosing
            // call, if any, is first marked as having a value, since this nested call is one.
            functionArgumentCounter.Push(0);
            ClearWereValuesStack();
            wereValues.Push(false);

            this.operatorStack.Push(token);
        }

        private void CurrentTokenIsArgumentSeparator(string token)
        {
            if (this.operatorStack.Count == 0)
            {
                throw new MathParseException(
                    "Mismatched " + token,
                    this.tokenizer.StringToParse,
                    this.tokenizer.CurrentPosition,
                    "If the intent was a decimal mark, please use a full-stop (.) instead.");
            }
            var topmost = this.operatorStack.Peek();

            // Reduces pending operators inside the current argument until the enclosing '(' or
            // function token is on top, so the finished argument is a single expression.
            while (!this.TokenCharacterization.IsOpeningParenthesis(topmost) && !this.TokenCharacterization.IsFunction(topmost))
            {
                this.CreateOperatorFromTopOfStack();

                if (this.operatorStack.Count == 0)
                {
                    throw new MathParseException(
                        "Mismatched " + token,
                        this.tokenizer.StringToParse,
                        this.tokenizer.CurrentPosition,
                        "If the intent was a decimal mark, please use a full-stop (.) instead.");
                }

                topmost = this.operatorStack.Peek();

            }

            //countgeneralArgs
            if (wereValues.Count == 0)
            {
                throw new MathParseException(
                    "Mismatched " + token,
                    this.tokenizer.StringToParse,
                    this.tokenizer.CurrentPosition,
                    "If the intent was a decimal mark, please use a full-stop (.) instead.");
            }

            // A separator adds one to the count only if a value appeared since the call opened or
            // the last separator; for 'max(A, B)' the comma raises the count to 1 and the closing
            // parenthesis later adds the second.
            if (wereValues.Pop())
            {
                int currentNumberOfFunctionArgs = functionArgumentCounter.Pop();
                currentNumberOfFunctionArgs++;
                functionArgumentCounter.Push(currentNumberOfFunctionArgs);
            }

            // The flag is reset so the next argument has to supply its own value.
            wereValues.Push(false);
        }

        private void CurrentTokenIsOperator(string operatorToken)
        {

            {
                // If the token is an operator, o1, then: 
                //wenn auswertung nötig

                bool existsTopmostArgumentOperatorOrFunction = operatorStack.Count > 0;
                if (existsTopmostArgumentOperatorOrFunction)
                {
                    // Only operators and function tokens can be reduced; an opening parenthesis on
                    // top stops the loop.
                    existsTopmostArgumentOperatorOrFunction = (TokenCharacterization.IsOperator(operatorStack.Peek()) || TokenCharacterization.IsFunction(operatorStack.Peek()));
                }

                // Stacked operators of higher priority are always built first; on equal priority
                // only a left-associative incoming operator builds the stacked one, so 'A-B+C'
                // groups as (A-B)+C when '-' and '+' share a priority, while a right-associative
                // one waits.
                while (
                      operatorStack.Count > 0 && (
                           (existsTopmostArgumentOperatorOrFunction && TokenCharacterization.IsLeftAssociative(operatorToken) &&
                             TokenCharacterization.OperatorPriority(operatorToken) <= TokenCharacterization.OperatorPriority(operatorStack.Peek()))
                           ||
                           (existsTopmostArgumentOperatorOrFunction && TokenCharacterization.IsRightAssociative(operatorToken) &&
                             TokenCharacterization.OperatorPriority(operatorToken) < TokenCharacterization.OperatorPriority(operatorStack.Peek()))))
                {

                    CreateOperatorFromTopOfStack();
                    existsTopmostArgumentOperatorOrFunction = operatorStack.Count > 0;
                    if (existsTopmostArgumentOperatorOrFunction)
                    {
                        existsTopmostArgumentOperatorOrFunction = (TokenCharacterization.IsOperator(operatorStack.Peek()) || TokenCharacterization.IsFunction(operatorStack.Peek()));
                    }
                }

            }

            operatorStack.Push(operatorToken);
        }

        private void CurrentTokenIsClosingParenthesis()
        {

            // Reduces everything above the matching '(' and then discards the parenthesis itself.
            string topMostArg = this.operatorStack.Peek();
            while (!TokenCharacterization.IsOpeningParenthesis(topMostArg))
            {
                this.CreateOperatorFromTopOfStack();
                topMostArg = this.operatorStack.Peek();
            }

            this.operatorStack.Pop();

            if (this.operatorStack.Count > 0)
            {
                topMostArg = this.operatorStack.Peek();
                // If a function token sits below the parenthesis, the call is complete: its
                // counter is popped, one more argument is added if a value followed the last
                // separator, and that many operands are built into the call.
                if (TokenCharacterization.IsFunction(topMostArg))
                {
                    string operatorName = operatorStack.Pop();

                    int amountOfArguments = functionArgumentCounter.Pop();

                    if (wereValues.Pop())
                    {
                        amountOfArguments++;
                    }

                    this.VerifyArgumentsToOperator(topMostArg, amountOfArguments);

                    CreateOperator(operatorName, amountOfArguments);

                }
            }
        }

        #endregion
    }
}
