/*
 * Takes one Plugin through load, listing, solving, refusal and unload in a single test. The log
 * file is checked after Initialize and after Dispose. Both evaluation paths are checked against
 * the oscillator table.
 */
using SMath.Manager;
using SMath.Math.Numeric;
using System.IO;
using System.Linq;
using Xunit;

namespace IntelODESolverLibrary.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// The term's argument count is the number of names, so dropping one name yields a call to
        /// a different term.
        /// </summary>
        static Entry Call(params string[] args) =>
            new Entry(new Term("dodesol", TermType.Function, args.Length), args.Select(arg => new Entry(new Term(arg))).ToArray());

        [Fact]
        public void Plugin_loads_lists_solves_and_unloads()
        {
            var log = Path.ChangeExtension(typeof(Plugin).Assembly.Location, ".log");
            var plugin = new Plugin();
            plugin.Initialize();
            // The log sits beside the plug-in assembly with the extension .log and must name
            // dodesol with its argument count.
            Assert.Contains("dodesol(5)", File.ReadAllText(log));

            foreach (var lang in new[] { "RUS", "ENG" })
            {
                var term = Assert.Single(plugin.GetTermsHandled(new SessionProfile { CurrentLanguage = new Language { Abbr = lang } }));
                Assert.Equal(("dodesol", 5), (term.Text, term.ArgsCount));
                Assert.StartsWith("Решает", term.Description);
            }

            var worksheet = Oscillator.Worksheet();
            // "0" and "8" are read as number literals, while y, t2 and D are looked up in the
            // worksheet.
            Assert.True(plugin.TryEvaluateExpression(Call("y", "0", "t2", "8", "D"), worksheet, out var entry));
            Oscillator.AssertTable(entry.ToTerm().Value);

            TNumber result = null;
            Assert.True(plugin.NumericEvaluation(Call("y", "0", "t2", "8", "D").ToTerm(), Oscillator.Arguments(), ref result));
            Oscillator.AssertTable(result);

            // A four-argument call is expected to be refused because dodesol is registered with
            // five.
            Assert.False(plugin.TryEvaluateExpression(Call("y", "0", "t2", "8"), worksheet, out entry));

            // The log is expected to be gone once the plug-in is disposed.
            plugin.Dispose();
            Assert.False(File.Exists(log));
        }
    }
}
