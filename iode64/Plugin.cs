/*
 * Finds every class in this assembly that implements IFunction and forwards evaluation requests to
 * instances of them. Initialize must run before either evaluation method, because it fills the
 * shared functions list and TermsHandled. For each such class it reads a public static int[]
 * Arguments field and creates one instance per entry. Both evaluation methods scan that list in
 * order and hand off to the first function whose Info equals the expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SMath.Manager;
using SMath;
using SMath.Math;
using SMath.Math.Numeric;
using System.Runtime.InteropServices;

namespace IntelODESolverLibrary
{
    public class Plugin
    {
        private static List<IFunction> functions;
        public static TermInfo[] TermsHandled;
        public static void Initialize()
        {
            object[] args = null;
            int[] argsValues;
            functions = new List<IFunction>();
            TermsHandled = new TermInfo[0];
            var terms = new List<TermInfo>();
            Type[] types = Assembly.GetExecutingAssembly().GetTypes();
            foreach (Type t in types)
            {
                if (t.IsClass && typeof(IFunction).IsAssignableFrom(t))
                {
                    // Classes that lack a public static Arguments field are skipped, so they get
                    // no instances.
                    FieldInfo args_field = t.GetField("Arguments", BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField);
                    if (args_field != null)
                    {
                        argsValues = (int[])args_field.GetValue(null);

                        foreach (int n in argsValues)
                        {
                            // Each integer is passed as the only constructor argument; for
                            // example, Arguments {2, 3} yields two instances of the same class.
                            args = new object[1];
                            args[0] = n;
                            functions.Add((IFunction)Activator.CreateInstance(t, args));
                        }
                    }
                }
            }
            foreach (IFunction function in functions)
            {
                // Term info is built in whatever language is current when Initialize runs.
                terms.Add(function.GetTermInfo(GlobalParams.CurLang3Letter));
            }
            TermsHandled = terms.ToArray();
        }


        /// <summary>
        /// The bool is marshalled as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool ExpressionEvaluation(Term Expression, Term[][] Arguments, ref Store Context, ref Term[] Result)
        {


            if (Expression.Type == TermType.Function)
            {
                foreach (IFunction function in functions)
                {
                    // The first match wins, so a later function with an equal Info is never
                    // reached.
                    if (function.Info.Equals(Expression))
                    {
                        return function.ExpressionEvaluation(Expression, Arguments, ref Context, ref Result);
                    }
                }
            }

            // Returning false reports that no function here handled the expression.
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool NumericEvaluation(Term Expression, TNumber[] Arguments, ref TNumber Result)
        {

            if (Expression.Type == TermType.Function)
            {
                foreach (IFunction function in functions)
                {
                    if (function.Info.Equals(Expression))
                    {
                        return function.NumericEvaluation(Expression, Arguments, ref Result);
                    }
                }
            }
            return false;
        }
    }
}
