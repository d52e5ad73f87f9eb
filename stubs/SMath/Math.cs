// Stand-in for the SMath Studio host's SMath.Math and SMath.Math.Numeric types, which can't be had here:
// only the members that this project calls, written from those calls.
using SMath.Manager;
using SMath.Math.Numeric;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SMath.Math
{
    /// <summary>
    /// The worksheet's definitions, by name.
    /// </summary>
    public class Store : Dictionary<string, TNumber>
    {
    }

    /// <summary>
    /// The host's numeric computation, of an expression that is a number literal, a defined name or a
    /// value handed back as a result; it knows no operators and no function calls.
    /// </summary>
    public static class Computation
    {
        public static TNumber NumericCalculation(Entry entry, Store store)
        {
            if (entry.Items.Length > 0)
            {
                throw new NotSupportedException("The stand-in computes no function calls: " + entry.ToTerm().Text);
            }
            return NumericCalculation(new[] { entry.ToTerm() }, store);
        }

        public static TNumber NumericCalculation(Term[] terms, Store store)
        {
            if (terms.Length != 1)
            {
                throw new NotSupportedException("The stand-in computes single terms only.");
            }
            var term = terms[0];
            if (term.Value != null)
            {
                return term.Value;
            }
            if (double.TryParse(term.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out var real))
            {
                return new TNumber(real);
            }
            return store.TryGetValue(term.Text, out var value) ? value : throw new KeyNotFoundException("Not defined: " + term.Text);
        }
    }
}

namespace SMath.Math.Numeric
{
    /// <summary>
    /// A number the host computes with: a real, a matrix of reals or a worksheet function.
    /// </summary>
    public class TNumber
    {
        public TNumber(double real)
        {
            Real = real;
        }

        public TNumber(double[,] matrix)
        {
            Matrix = matrix;
        }

        public TNumber(Func<TNumber[], TNumber> function)
        {
            Function = function;
        }

        public double Real { get; }

        public double[,] Matrix { get; }

        /// <summary>
        /// A worksheet function: computes its value from its arguments.
        /// </summary>
        public Func<TNumber[], TNumber> Function { get; }
    }
}
