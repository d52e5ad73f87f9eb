// Stand-in for the Intel ODE Solver Library's dodesol routine, which can't be had here: it hands on to
// MathNet.Numerics and its fourth-order Runge-Kutta solver.
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.OdeSolvers;

namespace IntelODE
{
    /// <summary>
    /// The right-hand side of y' = f(t, y): writes f(t, y) into f.
    /// </summary>
    public delegate void RightHandSide(double t, double[] y, double[] f);

    public static class Solver
    {
        /// <summary>
        /// Points of the Runge-Kutta solution from t to tEnd, both ends counted.
        /// </summary>
        const int Points = 101;

        /// <summary>
        /// Advances y, the solution at t, in place to its value at tEnd.
        /// </summary>
        public static void dodesol(double t, double tEnd, double[] y, RightHandSide rhs)
        {
            var solution = RungeKutta.FourthOrder(Vector<double>.Build.DenseOfArray(y), t, tEnd, Points, (s, v) =>
            {
                var f = new double[v.Count];
                rhs(s, v.ToArray(), f);
                return Vector<double>.Build.DenseOfArray(f);
            });
            solution[Points - 1].ToArray().CopyTo(y, 0);
        }
    }
}
