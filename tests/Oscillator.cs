/*
 * Supplies a harmonic oscillator worksheet whose exact solution is known, the same call arguments
 * already computed, and a check of the resulting table against cos t and -sin t.
 */
using SMath.Math;
using SMath.Math.Numeric;
using System;
using Xunit;

namespace IntelODESolverLibrary.Tests
{
    /// <summary>
    /// The worksheet y = [1; 0], D(t, y) = [y2; -y1], t2 = pi/2: dodesol(y, 0, t2, 8, D) gives [t, cos t, -sin t].
    /// </summary>
    static class Oscillator
    {
        public static Store Worksheet() => new Store
        {
            ["y"] = new TNumber(new double[,] { { 1 }, { 0 } }),
            ["t2"] = new TNumber(Math.PI / 2),
            ["D"] = new TNumber(args => new TNumber(new[,] { { args[1].Matrix[1, 0] }, { -args[1].Matrix[0, 0] } }))
        };

        public static TNumber[] Arguments()
        {
            var worksheet = Worksheet();
            // These are the values in call order, as NumericEvaluation receives them, taken from a
            // fresh worksheet.
            return new[] { worksheet["y"], new TNumber(0), worksheet["t2"], new TNumber(8), worksheet["D"] };
        }

        public static void AssertTable(TNumber result)
        {
            var table = result.Matrix;
            Assert.Equal(9, table.GetLength(0));
            Assert.Equal(3, table.GetLength(1));
            for (var i = 0; i <= 8; i++)
            {
                // Eight steps over [0, pi/2] give a grid spacing of pi/16, and each cell must
                // match the exact value within 1e-4.
                var t = i * Math.PI / 16;
                Assert.Equal(t, table[i, 0], 1e-4);
                Assert.Equal(Math.Cos(t), table[i, 1], 1e-4);
                Assert.Equal(-Math.Sin(t), table[i, 2], 1e-4);
            }
        }
    }
}
