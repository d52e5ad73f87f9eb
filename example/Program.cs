// The host's part, and no more: loads the plug-in and evaluates dodesol(y, t1, t2, N, D) on the worksheet
// y = [y1; y2], D(t, y) = [y2; -y1]. Usage: dotnet run --project example -- t1 t2 N y1 y2
extern alias iode;

using IntelODESolverLibrary;
using SMath.Manager;
using SMath.Math;
using SMath.Math.Numeric;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

// The program needs exactly t1, t2, N, y1 and y2; with any other count it prints usage and exits
// with 1.
if (args.Length != 5)
{
    Console.WriteLine("Usage: dotnet run --project example -- t1 t2 N y1 y2");
    return 1;
}
// Invariant culture makes "1.5" parse the same way in every locale.
double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);
// Each cell is printed with six decimals and padded to width 10, so the columns line up.
string Row(double[,] table, int i) => string.Join(" ", Enumerable.Range(0, table.GetLength(1)).Select(j => table[i, j].ToString("F6", CultureInfo.InvariantCulture).PadLeft(10)));
string LastRow(double[,] table) => Row(table, table.GetLength(0) - 1);
void PrintRegistry(string name, TermInfo[] handled, Term[] result) =>
    Console.WriteLine($"Registry {name}: {string.Join(", ", handled.Select(t => $"{t.Text}({t.ArgsCount})"))}; last row:\n  {LastRow(result[0].Value.Matrix)}");

var worksheet = new Store
{
    ["y"] = new TNumber(new[,] { { Number(args[3]) }, { Number(args[4]) } }),
    ["D"] = new TNumber(a => new TNumber(new[,] { { a[1].Matrix[1, 0] }, { -a[1].Matrix[0, 0] } }))
};
// The names follow call order; t1, t2 and N are passed as raw text, which numeric computation
// reads as number literals.
var names = new[] { "y", args[0], args[1], args[2], "D" };
var call = new Entry(new Term("dodesol", TermType.Function, 5), names.Select(name => new Entry(new Term(name))).ToArray());
// Each argument is also wrapped as a one-term expression, the form used by the numeric computation
// and the registries.
var terms = names.Select(name => new[] { new Term(name) }).ToArray();

var plugin = new Plugin();
plugin.Initialize();
// The log path is the plug-in assembly's path with its extension changed to .log, and ReadAllLines
// throws if no such file exists.
var log = Path.ChangeExtension(typeof(Plugin).Assembly.Location, ".log");
Console.WriteLine("Log:");
foreach (var line in File.ReadAllLines(log))
{
    Console.WriteLine("  " + line);
}

Console.WriteLine("Terms:");
foreach (var term in plugin.GetTermsHandled(new SessionProfile { CurrentLanguage = new Language { Abbr = "ENG" } }))
{
    Console.WriteLine($"  {term.Text}({term.ArgsCount}) - {term.Description}");
}

Console.WriteLine($"dodesol(y, {args[0]}, {args[1]}, {args[2]}, D) through TryEvaluateExpression: [t, y1, y2]");
// The return value is ignored; the result's term holds the table with columns t, y1 and y2.
plugin.TryEvaluateExpression(call, worksheet, out var result);
var table = result.ToTerm().Value.Matrix;
for (var i = 0; i < table.GetLength(0); i++)
{
    Console.WriteLine("  " + Row(table, i));
}

TNumber number = null;
// NumericEvaluation takes numbers, so each argument is computed against the worksheet before the
// call.
plugin.NumericEvaluation(call.ToTerm(), terms.Select(term => Computation.NumericCalculation(term, worksheet)).ToArray(), ref number);
Console.WriteLine("Last row through NumericEvaluation:\n  " + LastRow(number.Matrix));

// The same first four arguments go under a four-argument function term, and whether it is handled
// is printed rather than assumed.
var four = new Entry(new Term("dodesol", TermType.Function, 4), call.Items.Take(4).ToArray());
Console.WriteLine("dodesol with four arguments: " + (plugin.TryEvaluateExpression(four, worksheet, out _) ? "handled" : "not handled"));

Term[] expression = null;
iode::IntelODESolverLibrary.Plugin.Initialize();
// The worksheet goes by ref, and expression is filled with the result terms.
iode::IntelODESolverLibrary.Plugin.ExpressionEvaluation(call.ToTerm(), terms, ref worksheet, ref expression);
PrintRegistry("Plugin", iode::IntelODESolverLibrary.Plugin.TermsHandled, expression);
iode::IntelODESolverLibrary.Manager.Initialize();
iode::IntelODESolverLibrary.Manager.ExpressionEvaluation(call.ToTerm(), terms, ref worksheet, ref expression);
PrintRegistry("Manager", iode::IntelODESolverLibrary.Manager.TermsHandled, expression);

plugin.Dispose();
// True means Dispose removed the log.
Console.WriteLine("Log removed: " + !File.Exists(log));
return 0;
