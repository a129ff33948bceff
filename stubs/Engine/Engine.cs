// Stand-in for the three native engine libraries (Insight.dll, Spdqdll.dll, Admindll.dll), which
// cannot be had here. Each engine is a variable table and a small interpreter for the command
// forms the code sends: words, {braces}, "quotes", $var and $::var,
// [nested commands] and \-escapes. It does no slicing or toolpath geometry; every value it
// answers is computed from what it was told.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Telnedex.Insight.Interop
{
    internal partial class Engine
    {
        internal static readonly Engine Insight = new Engine("Insight");
        internal static readonly Engine Spdq = new Engine("Spdq");
        internal static readonly Engine Admin = new Engine("Admin");

        private readonly string name;
        private readonly ConcurrentDictionary<string, string> vars = new ConcurrentDictionary<string, string>();
        private readonly Dictionary<string, Func<string[], string>> commands = new Dictionary<string, Func<string[], string>>();
        private volatile bool interrupted;

        internal Action<int, string> Progress;
        internal Func<bool> InterruptedCallback;

        private Engine(string name)
        {
            this.name = name;
            commands["set"] = a => a.Length > 2 ? vars[VarName(a[1])] = a[2] : Get(a[1]);
            commands["setVar"] = a => { vars[VarName(a[1])] = a.Length > 2 ? a[2] : ""; return ""; };
            commands["setGlobal"] = commands["setVar"];
            commands["file"] = a => a[1] == "join" ? string.Join("/", a, 2, a.Length - 2) : Fail("unknown file command " + a[1]);
            commands["resetInterrupt"] = a =>
            {
                interrupted = false;
                return "";
            };
            switch (name)
            {
                case "Insight": InitInsight(); break;
                case "Spdq": InitSpdq(); break;
                case "Admin": InitAdmin(); break;
            }
        }

        internal static Engine Of(string name)
        {
            return name == "Insight" ? Insight : name == "Spdq" ? Spdq : Admin;
        }

        #region variables

        internal static string VarName(string name)
        {
            return name.StartsWith("::") ? name.Substring(2) : name;
        }

        /// <summary>
        /// A variable's value; "type:key" names a printer type's profile value.
        /// </summary>
        internal string Get(string name)
        {
            name = VarName(name);
            string value;
            if (vars.TryGetValue(name, out value)) return value;
            int colon = name.IndexOf(':');
            if (colon > 0)
            {
                value = Profiles.Value(name.Substring(0, colon), name.Substring(colon + 1));
                if (value != null) return value;
            }
            return Fail("can't read \"" + name + "\": no such variable");
        }

        internal string this[string name]
        {
            get { string v; return vars.TryGetValue(name, out v) ? v : ""; }
            set { vars[name] = value; }
        }

        internal static string Num(double value)
        {
            return value.ToString("0.######", CultureInfo.InvariantCulture);
        }

        internal static double Dbl(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        #endregion

        #region running commands

        /// <summary>
        /// Runs one command line as an entry point does: the reply goes into result, an error
        /// into lastErrorMsg (Insight) or the reply (Spdq, Admin).
        /// </summary>
        internal void Do(string command, StringBuilder result, int capacity)
        {
            string reply;
            try
            {
                reply = Eval(command);
            }
            catch (EngineError e)
            {
                if (name == "Insight")
                {
                    vars["lastErrorMsg"] = e.Report;
                    reply = "";
                }
                else reply = "error: " + e.Message;
            }
            Put(reply, result, capacity);
        }

        internal static void Put(string text, StringBuilder result, int capacity)
        {
            if (result == null) return;
            result.Length = 0;
            result.Append(capacity > 0 && text.Length >= capacity ? text.Substring(0, capacity - 1) : text);
        }

        internal string Eval(string command)
        {
            List<string> words = Words(command);
            if (words.Count == 0) return "";
            Func<string[], string> handler;
            if (!commands.TryGetValue(words[0], out handler))
                return Fail("invalid command name \"" + words[0] + "\"");
            return handler(words.ToArray()) ?? "";
        }

        internal static string Fail(string message)
        {
            throw new EngineError(message, "Error||" + message + "||engine||0");
        }

        internal static string FileFail(string message, string file)
        {
            throw new EngineError(message, "FileError||" + message + "||engine||0||" + file);
        }

        /// <summary>
        /// Reports progress through the registered callback; false once the running command is
        /// interrupted (interruptShow/interruptSpdq/interruptAdmin, or the interrupt callback).
        /// </summary>
        internal bool Report(int percentage, string message)
        {
            if (Progress != null) Progress(percentage, message);
            if (InterruptedCallback != null && InterruptedCallback()) interrupted = true;
            return !interrupted;
        }

        internal void Interrupt()
        {
            interrupted = true;
        }

        internal void ClearInterrupt()
        {
            interrupted = false;
        }

        #endregion

        #region parsing

        private List<string> Words(string text)
        {
            var words = new List<string>();
            int i = 0;
            while (true)
            {
                while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                if (i >= text.Length) return words;
                if (text[i] == '{')
                {
                    int depth = 0, start = i;
                    for (; i < text.Length; i++)
                    {
                        if (text[i] == '{') depth++;
                        else if (text[i] == '}' && --depth == 0) break;
                    }
                    words.Add(text.Substring(start + 1, Math.Max(0, i - start - 1)));
                    i++;
                }
                else if (text[i] == '"')
                {
                    i++;
                    words.Add(Substitute(text, ref i, '"'));
                    i++;
                }
                else words.Add(Substitute(text, ref i, ' '));
            }
        }

        /// <summary>
        /// Reads up to the end character (a space ends at any white space), replacing variables,
        /// nested commands and escapes.
        /// </summary>
        private string Substitute(string text, ref int i, char end)
        {
            var sb = new StringBuilder();
            while (i < text.Length && !(end == ' ' ? char.IsWhiteSpace(text[i]) : text[i] == end))
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    sb.Append(text[i + 1]);
                    i += 2;
                }
                else if (c == '[')
                {
                    int depth = 0, start = i;
                    for (; i < text.Length; i++)
                    {
                        if (text[i] == '[') depth++;
                        else if (text[i] == ']' && --depth == 0) break;
                    }
                    sb.Append(Eval(text.Substring(start + 1, i - start - 1)));
                    i++;
                }
                else if (c == '$')
                {
                    int start = ++i;
                    if (text.IndexOf("::", i, StringComparison.Ordinal) == i) i += 2;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_')) i++;
                    sb.Append(Get(text.Substring(start, i - start)));
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            return sb.ToString();
        }

        #endregion
    }

    internal class EngineError : Exception
    {
        internal EngineError(string message, string report) : base(message)
        {
            Report = report;
        }

        internal string Report { get; private set; }
    }
}
