using SMath.Manager;
using SMath.Math;
using SMath.Math.Numeric;

namespace IntelODESolverLibrary
{
    /// <summary>
    /// A function of this assembly. A class is registered by a public static int[] field named
    /// Arguments and a public constructor taking the argument count.
    /// </summary>
    public interface IFunction
    {
        /// <summary>
        /// The function term that a call must equal to be handled by this instance.
        /// </summary>
        Term Info { get; }

        TermInfo GetTermInfo(string lang);

        bool ExpressionEvaluation(Term value, Term[][] args, ref Store store, ref Term[] result);

        bool TryEvaluateExpression(Entry value, Store context, ref Entry result);

        bool NumericEvaluation(Term value, TNumber[] args, ref TNumber result);
    }
}
