/*
 * Solves an ODE system defined on a worksheet over an evenly spaced grid and returns the table of
 * t and solution values. The three evaluation methods differ only in how they get the five numeric
 * arguments: by computing terms in a store, by computing entries in a context, or by taking
 * numbers as they are. Each then passes the arguments to Solve and reports success. Solve wraps
 * the worksheet function D as the right-hand side of the library routine. It calls that routine
 * from each grid point to the next and carries the state vector y between rows.
 */
using SMath.Manager;
using SMath.Math;
using SMath.Math.Numeric;
using System.Linq;

namespace IntelODESolverLibrary
{
    /// <summary>
    /// dodesol(y, t1, t2, N, D): solves the system y' = D(t, y), y(t1) = y, with the Intel ODE Solver
    /// Library's routine of that name, from each of the N + 1 equally spaced points of [t1, t2] to the next.
    /// </summary>
    public class dodesol : IFunction
    {
        public static int[] Arguments = { 5 };

        public dodesol(int argsCount)
        {
            // The argument count is part of the term, and Term equality compares text, type and
            // count, so this instance answers only calls with exactly argsCount arguments.
            Info = new Term(nameof(dodesol), TermType.Function, argsCount);
        }

        public Term Info { get; }

        /// <summary>
        /// Only "RUS" selects the Russian description; any other language code, null included, gets
        /// the English one.
        /// </summary>
        public TermInfo GetTermInfo(string lang) => new TermInfo(Info.Text, Info.ArgsCount, lang == "RUS"
            ? "Решает систему ОДУ y' = D(t, y) от t1 до t2 за N шагов; y - вектор-столбец начальных значений в t1, D(t, y) - вектор-столбец производных. Результат - матрица из N+1 строк [t, y(t)]."
            : "Solves the ODE system y' = D(t, y) from t1 to t2 in N steps; y is the column vector of initial values at t1, D(t, y) the column vector of derivatives. Gives the N+1 rows [t, y(t)].");

        public bool ExpressionEvaluation(Term value, Term[][] args, ref Store store, ref Term[] result)
        {
            // A ref parameter cannot be captured by a lambda, so the store is copied to a local
            // first.
            var context = store;
            result = new[] { new Term(Solve(args.Select(arg => Computation.NumericCalculation(arg, context)).ToArray())) };
            return true;
        }

        public bool TryEvaluateExpression(Entry value, Store context, ref Entry result)
        {
            result = new Entry(new Term(Solve(value.Items.Select(arg => Computation.NumericCalculation(arg, context)).ToArray())));
            return true;
        }

        public bool NumericEvaluation(Term value, TNumber[] args, ref TNumber result)
        {
            result = Solve(args);
            return true;
        }

        /// <summary>
        /// The (N+1) x (n+1) matrix whose row i holds t1 + i(t2-t1)/N and y there.
        /// </summary>
        static TNumber Solve(TNumber[] args)
        {
            var y0 = args[0].Matrix;
            // The arguments are read by position: y, t1, t2, N, D; the cast truncates N, so 8.9
            // gives 8 steps.
            double t1 = args[1].Real, t2 = args[2].Real;
            var steps = (int)args[3].Real;
            var derivatives = args[4].Function;
            var n = y0.GetLength(0);
            // Only the first column of y is read; this array is advanced in place and holds the
            // state from row to row.
            var y = Enumerable.Range(0, n).Select(j => y0[j, 0]).ToArray();
            var table = new double[steps + 1, n + 1];
            IntelODE.RightHandSide rhs = (t, v, f) =>
            {
                var column = new double[n, 1];
                for (var j = 0; j < n; j++)
                {
                    column[j, 0] = v[j];
                }
                // D gets t and the state as an n by 1 column; its result must have at least n
                // rows.
                var d = derivatives(new[] { new TNumber(t), new TNumber(column) }).Matrix;
                for (var j = 0; j < n; j++)
                {
                    f[j] = d[j, 0];
                }
            };

            for (var i = 0; i <= steps; i++)
            {
                // For t1 = 0, t2 = pi/2, N = 8, row 3 gets t = 3pi/16, about 0.589; deriving t
                // from i keeps rounding from building up over the steps.
                table[i, 0] = t1 + i * (t2 - t1) / steps;
                // Row 0 keeps the initial values; each later row integrates only from the previous
                // row's t.
                if (i > 0)
                {
                    IntelODE.Solver.dodesol(table[i - 1, 0], table[i, 0], y, rhs);
                }
                for (var j = 0; j < n; j++)
                {
                    table[i, j + 1] = y[j];
                }
            }
            return new TNumber(table);
        }
    }
}
