/*
 * Small support types used with the CodingSeb.ExpressionEvaluator library. They include holders
 * for a type, a typed value, a piece of expression text and an exception, plus two exception
 * types. Two event argument classes extend the library's variable and function evaluation
 * arguments with a CancelEvaluation flag. None of these types holds logic beyond storing what its
 * constructor or setters receive.
 */
using CodingSeb.ExpressionEvaluator;
namespace Script.Tools
{
    public class ClassOrEnumType
    {
        public System.Type Type { get; set; }
    }

    public class StronglyTypedVariable
    {
        public System.Type Type { get; set; }
        public object Value { get; set; }
    }

    public class SubExpression
    {
        public string Expression { get; set; }

        public SubExpression(string expression)
        {
            this.Expression = expression;
        }
    }

    public class BubbleExceptionContainer
    {
        public System.Exception Exception { get; set; }
    }

    /// <summary>
    /// The three constructors mirror System.Exception's, passing the message and inner exception to
    /// the base.
    /// </summary>
    public class ExpressionEvaluatorSyntaxErrorException : System.Exception
    {
        public ExpressionEvaluatorSyntaxErrorException() { }

        public ExpressionEvaluatorSyntaxErrorException(string message) : base(message) { }

        public ExpressionEvaluatorSyntaxErrorException(string message, System.Exception innerException) : base(message, innerException) { }
    }

    public class ExpressionEvaluatorSecurityException : System.Exception
    {
        public ExpressionEvaluatorSecurityException() { }

        public ExpressionEvaluatorSecurityException(string message) : base(message) { }

        public ExpressionEvaluatorSecurityException(string message, System.Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Forwards every argument to VariableEvaluationEventArg and adds a CancelEvaluation flag that
    /// starts false.
    /// </summary>
    public class VariablePreEvaluationEventArg : VariableEvaluationEventArg
    {
        public VariablePreEvaluationEventArg(string name,
            ExpressionEvaluator evaluator = null,
            object onInstance = null,
            string genericTypes = null,
            System.Func<string, System.Type[]> evaluateGenericTypes = null)
            : base(name, evaluator, onInstance, genericTypes, evaluateGenericTypes) { }

        public bool CancelEvaluation { get; set; }
    }

    public class FunctionPreEvaluationEventArg : FunctionEvaluationEventArg
    {
        /// <summary>
        /// Forwards name, args, evaluator, instance and generic-type arguments to
        /// FunctionEvaluationEventArg; CancelEvaluation starts false.
        /// </summary>
        public FunctionPreEvaluationEventArg(string name,
            System.Func<string, object> evaluateFunc,
            System.Collections.Generic.List<string> args = null,
            ExpressionEvaluator evaluator = null,
            object onInstance = null,
            string genericTypes = null,
            System.Func<string, System.Type[]> evaluateGenericTypes = null)
            : base(name, args, evaluator, onInstance, genericTypes, evaluateGenericTypes) { }

        public bool CancelEvaluation { get; set; }
    }
}
