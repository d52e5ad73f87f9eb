// Stand-in for the SMath Studio host's SMath.Manager types, which can't be had here: only the members
// that this project calls, written from those calls.
using SMath.Math;
using SMath.Math.Numeric;

namespace SMath.Manager
{
    public enum TermType
    {
        Operand,
        Function
    }

    /// <summary>
    /// One term of an expression: a function with its argument count, or an operand.
    /// </summary>
    public class Term
    {
        public Term(string text, TermType type = TermType.Operand, int argsCount = 0)
        {
            Text = text;
            Type = type;
            ArgsCount = argsCount;
        }

        /// <summary>
        /// A value handed back to the host as a result.
        /// </summary>
        public Term(TNumber value) : this(null, TermType.Operand)
        {
            Value = value;
        }

        public string Text { get; }

        public TermType Type { get; }

        public int ArgsCount { get; }

        public TNumber Value { get; }

        /// <summary>
        /// Terms are equal when their text, type and argument count are.
        /// </summary>
        public override bool Equals(object obj) => obj is Term term && term.Text == Text && term.Type == Type && term.ArgsCount == ArgsCount;

        public override int GetHashCode() => (Text, Type, ArgsCount).GetHashCode();
    }

    /// <summary>
    /// What the host shows of a function: its name, argument count and description.
    /// </summary>
    public class TermInfo
    {
        public TermInfo(string text, int argsCount, string description)
        {
            Text = text;
            ArgsCount = argsCount;
            Description = description;
        }

        public string Text { get; }

        public int ArgsCount { get; }

        public string Description { get; }
    }

    /// <summary>
    /// An expression of the worksheet: a term and, for a function call, the entries of its arguments.
    /// </summary>
    public class Entry
    {
        readonly Term _term;

        public Entry(Term term, params Entry[] items)
        {
            _term = term;
            Items = items;
        }

        public Entry[] Items { get; }

        public Term ToTerm() => _term;
    }

    public static class GlobalParams
    {
        /// <summary>
        /// The interface language, as three letters ("ENG", "RUS").
        /// </summary>
        public static string CurLang3Letter { get; set; } = "ENG";
    }

    public class Language
    {
        public string Abbr { get; set; }
    }

    public class SessionProfile
    {
        public Language CurrentLanguage { get; set; }
    }

    /// <summary>
    /// A plug-in that names the functions it handles and evaluates their calls.
    /// </summary>
    public interface IPluginHandleEvaluation
    {
        void Initialize();

        TermInfo[] GetTermsHandled(SessionProfile sessionProfile);

        bool TryEvaluateExpression(Entry value, Store context, out Entry result);
    }

    /// <summary>
    /// A plug-in that evaluates function calls on numbers already computed.
    /// </summary>
    public interface IPluginLowLevelEvaluationFast
    {
        bool NumericEvaluation(Term value, TNumber[] args, ref TNumber result);
    }
}
