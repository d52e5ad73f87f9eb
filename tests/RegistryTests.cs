/*
 * Checks the two static registries reached through the iode alias, Plugin and Manager, in the same
 * way. Each one is initialized first and must then list dodesol with five arguments. It must solve
 * the oscillator call through both its expression entry point and its numeric entry point.
 */
extern alias iode;

using SMath.Manager;
using SMath.Math;
using SMath.Math.Numeric;
using System.Linq;
using Xunit;

namespace IntelODESolverLibrary.Tests
{
    public class RegistryTests
    {
        /// <summary>
        /// These delegates mirror the ref signatures, which Func and Action cannot express, so
        /// static methods can be passed as method groups.
        /// </summary>
        delegate bool Expression(Term f, Term[][] args, ref Store store, ref Term[] result);

        delegate bool Numeric(Term f, TNumber[] args, ref TNumber result);

        static void AssertRegistry(TermInfo[] terms, Expression expression, Numeric numeric)
        {
            Assert.Contains(terms, term => term.Text == "dodesol" && term.ArgsCount == 5);

            var call = new Term("dodesol", TermType.Function, 5);
            var store = Oscillator.Worksheet();
            var args = new[] { "y", "0", "t2", "8", "D" }.Select(arg => new[] { new Term(arg) }).ToArray();
            Term[] tableTerms = null;
            TNumber result = null;
            Assert.True(expression(call, args, ref store, ref tableTerms));
            Assert.True(numeric(call, Oscillator.Arguments(), ref result));
            Oscillator.AssertTable(tableTerms.Single().Value);
            // Array equality here is exact, element by element, so both paths must produce the
            // same numbers and not just close ones.
            Assert.Equal(result.Matrix, tableTerms.Single().Value.Matrix);

            // A bare "dodesol" is an operand term with no arguments, so it equals no registered
            // function term and must be refused.
            Assert.False(numeric(new Term("dodesol"), Oscillator.Arguments(), ref result));
        }

        [Fact]
        public void Registries_list_dodesol_and_solve_the_call_both_ways()
        {
            iode::IntelODESolverLibrary.Plugin.Initialize();
            AssertRegistry(iode::IntelODESolverLibrary.Plugin.TermsHandled, iode::IntelODESolverLibrary.Plugin.ExpressionEvaluation, iode::IntelODESolverLibrary.Plugin.NumericEvaluation);

            // Manager gets its own Initialize before its TermsHandled is read.
            iode::IntelODESolverLibrary.Manager.Initialize();
            AssertRegistry(iode::IntelODESolverLibrary.Manager.TermsHandled, iode::IntelODESolverLibrary.Manager.ExpressionEvaluation, iode::IntelODESolverLibrary.Manager.NumericEvaluation);
        }
    }
}
