/*
 * Finds, by reflection, each class in the running assembly that implements IFunction and exposes a
 * public static Arguments field, and creates one instance per argument count listed there.
 * Initialize must run before either evaluation method, because both read the shared static list it
 * builds. A function term is sent to the first instance whose Info equals it. TermsHandled holds
 * each instance's term info for the current language, in the same order as that list.
 */
using SMath.Manager;
using SMath.Math;
using SMath.Math.Numeric;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace IntelODESolverLibrary
{
    public class Manager
    {
        /// <summary>
        /// Filled only by Initialize; both evaluation methods search it in insertion order.
        /// </summary>
        private static List<IFunction> functions;

        public static TermInfo[] TermsHandled;

        public static void Initialize()
        {
            Type type;
            int index, i;
            object[] args;
            int[] argumentCounts;
            FieldInfo argumentsField;
            Type[] allTypes;
            List<TermInfo> infos;

            // Both collections are rebuilt here, so a repeated Initialize starts from empty lists.
            functions = new List<IFunction>();
            TermsHandled = new TermInfo[0];
            infos = new List<TermInfo>();
            allTypes = Assembly.GetExecutingAssembly().GetTypes();
            for (i = 0; i < allTypes.Length; i++)
            {
                type = allTypes[i];

                if (!type.IsClass || !typeof(IFunction).IsAssignableFrom(type))
                {
                    continue;
                }

                argumentsField = type.GetField("Arguments", BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField);
                

                // Classes without this field are skipped, even if they implement IFunction.
                if (argumentsField == null)
                {
                    continue;
                }

                // Each count becomes the single constructor argument, so a class listing {2, 3}
                // yields two instances, built with 2 and with 3.
                argumentCounts = (int[])argumentsField.GetValue(null);
                for (index = 0; index < argumentCounts.Length; index++)
                {
                    args = new object[1];
                    args[0] = argumentCounts[index];

                    functions.Add((IFunction)Activator.CreateInstance(type, args));
                }
            }
            foreach (IFunction function in functions)
            {
                infos.Add(function.GetTermInfo(GlobalParams.CurLang3Letter));
            }
            TermsHandled = infos.ToArray();
        }

        public static Boolean ExpressionEvaluation(Term f, Term[][] arguments, ref Store store, ref Term[] result)
        {
            if (f.Type == TermType.Function)
            {
                foreach (IFunction function in functions)
                {
                    // The first match wins, so later instances with an equal Info are never
                    // reached.
                    if (function.Info.Equals(f))
                    {
                        return function.ExpressionEvaluation(f, arguments, ref store, ref result);
                    }
                }
            }
            // False means the term is not a function or no registered instance matches it.
            return false;
        }

        public static Boolean NumericEvaluation(
            Term f, TNumber[] arguments, ref TNumber result)
        {
            if (f.Type == TermType.Function)
            {
                foreach (IFunction function in functions)
                {
                    if (function.Info.Equals(f))
                    {
                        return function.NumericEvaluation(f, arguments, ref result);
                    }
                }
            }
            return false;
        }
    }
}
