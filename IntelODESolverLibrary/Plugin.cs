using SMath.Manager;
using SMath.Math;
using SMath.Math.Numeric;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;


namespace IntelODESolverLibrary
{

    /// <summary>
    /// Класс, выполняющий работу плагина.
    /// </summary>
    public class Plugin: IPluginLowLevelEvaluationFast, IPluginHandleEvaluation, IDisposable
    {
        /// <summary>
        /// Filled on the first request and then reused, so later requests in another language still
        /// get the terms in the first language.
        /// </summary>
        static TermInfo[] _terms;
        static List<dynamic> _functions;


        /// <summary>
        /// Выводит сообщение в файл лога.
        /// </summary>
        /// <param name="text"></param>
        static void Log(string text)
        {
            // Every entry gets a timestamp and its own line ending, so callers pass text without a
            // newline.
            text = string.Format("{0:dd.MM.yyyy HH:mm:ss} {1}{2}", DateTime.Now, text, Environment.NewLine);

            try
            {
                // Logging errors are swallowed so that a locked or read-only plugin folder never
                // stops loading or evaluation.
                File.AppendAllText(LogFile, text, Encoding.UTF8);
            }
            catch
            {
            }
        }


        /// <summary>
        /// Выводит сообщение в файл лога.
        /// </summary>
        /// <param name="text"></param>
        static void Log(string format, params object[] list) => Log(string.Format(format, list));


        /// <summary>
        /// Выводит информационное сообщение.
        /// </summary>
        /// <param name="text"></param>
        internal static void LogInfo(string text) => Log("[INFO ] " + text);


        /// <summary>
        /// Выводит информационное сообщение.
        /// </summary>
        /// <param name="text"></param>
        internal static void LogInfo(string format, params object[] list) => Log("[INFO ] " + format, list);


        /// <summary>
        /// Выводит сообщение об ошибке.
        /// </summary>
        /// <param name="text"></param>
        internal static void LogError(string text) => Log("[ERROR] " + text);


        /// <summary>
        /// Выводит сообщение об ошибке.
        /// </summary>
        /// <param name="text"></param>
        internal static void LogError(string format, params object[] list) => Log("[ERROR] " + format, list);


        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        /// <param name="sessionProfile"></param>
        /// <returns></returns>
        public TermInfo[] GetTermsHandled(SessionProfile sessionProfile) => _terms ?? (_terms = _functions.Select(f => (TermInfo) f.GetTermInfo(sessionProfile.CurrentLanguage.Abbr)).ToArray());


        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public void Initialize()
        {
            var version = ExecAssembly.GetName().Version;
            // Build and Revision are read as days since 1 Jan 2000 and half-seconds since
            // midnight; for example Build 8000 and Revision 21600 give 27 Nov 2021 12:00:00.
            var date = new DateTime(2000,1,1).AddDays(version.Build).AddSeconds(2 * version.Revision);
            var startupInfo = new[]
            {
                $"OS: {Environment.OSVersion}",
                $".Net: {Environment.Version}",
                (Is64Bit ? "64" : "32") + "-bit",
                $"{AssemblyTitle}, version {version}, {date:dd-MMM-yyyy HH:mm:ss}"
            };
            var method = "[Plugin.Initialize()]";

            foreach (var text in startupInfo)
            {
                LogInfo($"{method} {text}");
            }

            // The list is created before the try block so that GetTermsHandled and the lookups
            // work on an empty list when loading fails.
            _functions = new List<dynamic>();

            try
            {
                // On Mono no native library is loaded, so the function list stays empty and the
                // plugin handles no terms.
                if (!IsRunningOnMono)
                {
                    // The library name depends on process bitness, so a 32-bit process loads
                    // iode32.dll and a 64-bit one loads iode64.dll.
                    var assembly = Assembly.LoadFile(Library);
                    var ftype = assembly.GetType("IntelODESolverLibrary.IFunction");

                    foreach (var type in assembly.GetTypes().Where(t => t.IsClass && ftype.IsAssignableFrom(t)))
                    {
                        var field = type.GetField("Arguments", BindingFlags.Public | BindingFlags.Static | BindingFlags.GetField);
                        // The cast requires Arguments to be an int array; any other field type
                        // throws here, which ends loading for all remaining types.
                        var args = field == null ? new int[0] : (int[]) field.GetValue(null);

                        // One instance is created per value in the type's static Arguments array,
                        // and that value is passed to the constructor; a type without that field
                        // adds no instances.
                        _functions.AddRange(args.Select(arg => Activator.CreateInstance(type, arg)));
                    }

                    // Descriptions are logged in English whatever the session language, to keep
                    // the log readable in a single language.
                    foreach (var term in _functions.Select(f => f.GetTermInfo("ENG")).Select(x => new { x.Text, x.ArgsCount, x.Description }))
                    {
                        LogInfo(method + " {0}({1}) - {2}", term.Text, term.ArgsCount, term.Description);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; functions added before the failure stay in the list,
                // and the count reported next includes them.
                LogError(method + " " + ex.Message);
            }

            LogInfo($"{method} Successfully. {_functions.Count} function(s) loaded.");
        }


        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        /// <param name="value"></param>
        /// <param name="context"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool TryEvaluateExpression(Entry value, Store context, out Entry result)
        {
            result = null;
            // The result is cleared first so it is assigned even when no function matches or the
            // matching function leaves it unset.
            return _find(value.ToTerm())?.TryEvaluateExpression(value, context, ref result) ?? false;
        }


        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        /// <param name="value"></param>
        /// <param name="args"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool NumericEvaluation(Term value, TNumber[] args, ref TNumber result)
        {
            return _find(value)?.NumericEvaluation(value, args, ref result) ?? false;
        }


        /// <summary>
        /// Возвращает сборку, из которой вызван код.
        /// </summary>
        internal static Assembly ExecAssembly => Assembly.GetExecutingAssembly();


        /// <summary>
        /// Возвращает путь к папке, в которой находится сборка.
        /// </summary>
        internal static string AssemblyDirectory => Path.GetDirectoryName(new Uri(ExecAssembly.CodeBase).LocalPath);


        /// <summary>
        /// Возвращает имя файла сборки.
        /// </summary>
        internal static string AssemblyFileName => Path.GetFileName(new Uri(ExecAssembly.CodeBase).LocalPath);


        /// <summary>
        /// Возвращает путь к файлу лога.
        /// </summary>
        internal static string LogFile => Path.Combine(AssemblyDirectory, Path.GetFileNameWithoutExtension(AssemblyFileName) + ".log");


        /// <summary>
        /// Возвращает корректное заголовок сборки.
        /// </summary>
        internal static string AssemblyTitle => ExecAssembly.GetCustomAttributes(false).OfType<AssemblyTitleAttribute>().FirstOrDefault()?.Title ?? Path.GetFileNameWithoutExtension(AssemblyFileName);


        /// <summary>
        /// Возвращает <b>true</b> если текущий процесс - 64-битный.
        /// </summary>
        internal static bool Is64Bit => Marshal.SizeOf(typeof(IntPtr)) == 8;


        /// <summary>
        /// Возвращает <b>true</b> если среда выполнения - Mono (*nix-подобная ОС).
        /// </summary>
        internal static bool IsRunningOnMono => Type.GetType("Mono.Runtime") != null;


        /// <summary>
        /// Имя сборки с реализацией функции.
        /// </summary>
        internal static string Library => Path.Combine(AssemblyDirectory, "iode" + (Is64Bit ? "64" : "32") + ".dll");


        /// <summary>
        /// Lookup goes through each function's Info, so a term matches only the function instance
        /// created for that argument count; with no match the result is null and the callers return
        /// false.
        /// </summary>
        readonly Func<Term, dynamic> _find = t => _functions.Find(f => f.Info.Equals(t));


        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (File.Exists(LogFile))
                {
                    // The log is removed when the plugin is disposed, so it keeps only the
                    // messages of the current session.
                    File.Delete(LogFile);
                }
            }
            catch
            {
            }
        }
	}
}
