// Stand-in for the Microsoft Script Control (MSScriptControl): a small interpreter for the JScript and VBScript subsets that ScriptEngine hands the control
// (functions, variables, if/else, loops, return, arithmetic, comparison, logic, string functions, Math, regular expressions). No objects, no COM, no full language.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace MSScriptControl
{
    internal class ScriptError : Exception
    {
        public int Number, Line, Column;
        public ScriptError(int number, string message, int line = 0, int col = 0) : base(message) { Number = number; Line = line; Column = col; }
    }

    internal class Tok
    {
        public char K; // n number, s string, i identifier, o operator, r regex, l line end (VB), e end
        public string S, Flags;
        public double N;
        public int Line, Col;
        public override string ToString() => K == 'e' ? "end of script" : S;
    }

    internal class Node
    {
        public string T; // node kind
        public string S; // operator or name
        public object V; // literal value
        public Node A, B, C, D;
        public List<Node> L;
        public List<string> P;
        public int Line;
    }

    internal class JsRegex : Regex
    {
        public readonly bool Global;
        public JsRegex(string pattern, string flags)
            : base(pattern, RegexOptions.ECMAScript | (flags.Contains("i") ? RegexOptions.IgnoreCase : 0) | (flags.Contains("m") ? RegexOptions.Multiline : 0))
        { Global = flags.Contains("g"); }
    }

    internal class Undefined { public static readonly Undefined It = new Undefined(); public override string ToString() => "undefined"; }

    internal class Interpreter
    {
        public readonly bool Vb;
        private readonly StringComparer _cmp;
        private readonly Dictionary<string, Node> _funcs;
        private readonly Dictionary<string, object> _globals;
        private DateTime _deadline;
        private int _steps;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public Interpreter(bool vb)
        {
            Vb = vb;
            _cmp = vb ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
            _funcs = new Dictionary<string, Node>(_cmp);
            _globals = new Dictionary<string, object>(_cmp);
        }

        public void AddCode(string code, DateTime deadline)
        {
            _deadline = deadline;
            List<Node> prog = new Parser(code, Vb).Program();
            foreach (Node n in prog) if (n.T == "func") _funcs[n.S] = n;
            var scope = new Scope(null, _globals);
            foreach (Node n in prog) if (n.T != "func") Exec(n, scope);
        }

        public object Eval(string expr, DateTime deadline)
        {
            _deadline = deadline;
            Node n = new Parser(expr, Vb).ExpressionOnly();
            return Out(Ev(n, new Scope(null, _globals)));
        }

        public object Call(string name, object[] args, DateTime deadline)
        {
            _deadline = deadline;
            if (!_funcs.TryGetValue(name, out Node f)) throw new ScriptError(13, "Type mismatch: '" + name + "'");
            var vals = new List<object>();
            foreach (object a in args) vals.Add(In(a));
            return Out(Invoke(f, vals));
        }

        // Values leave the interpreter as the control hands them over: whole numbers as int, others as double.
        private static object Out(object v)
        {
            if (v is Undefined) return null;
            if (v is double d && d == Math.Floor(d) && d >= int.MinValue && d <= int.MaxValue && !(d == 0 && double.IsNegativeInfinity(1 / d))) return (int)d;
            // A script array leaves here as object[]. The real control hands a JScript array over
            // as a COM dispatch object, not as an array.
            if (v is List<object> l) return l.ToArray();
            return v;
        }

        private static object In(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is string || v is bool || v is double) return v;
            // A DateTime argument becomes its ToString text here. The real control passes it into
            // the script as a Date value.
            if (v is IConvertible && !(v is char) && !(v is DateTime)) { try { return Convert.ToDouble(v, Inv); } catch { } }
            return v.ToString();
        }

        private class Scope
        {
            public readonly Scope Up;
            public readonly Dictionary<string, object> Vars;
            public Scope(Scope up, Dictionary<string, object> vars) { Up = up; Vars = vars; }
        }

        private class Signal : Exception { public string Kind; public object Value; }

        private void Tick()
        {
            if (++_steps % 1000 == 0 && DateTime.UtcNow > _deadline) throw new ScriptError(1, "Script timeout");
        }

        // ---------------- statements ----------------
        private void ExecBlock(List<Node> l, Scope s) { foreach (Node n in l) Exec(n, s); }

        private void Exec(Node n, Scope s)
        {
            Tick();
            switch (n.T)
            {
                case "block": ExecBlock(n.L, s); break;
                case "expr": Ev(n.A, s); break;
                case "var":
                    foreach (Node d in n.L) s.Vars[d.S] = d.A == null ? (Vb ? null : (object)Undefined.It) : Ev(d.A, s);
                    break;
                case "func": _funcs[n.S] = n; break;
                case "return": throw new Signal { Kind = "return", Value = n.A == null ? Undefined.It : Ev(n.A, s) };
                case "break": throw new Signal { Kind = "break" };
                case "continue": throw new Signal { Kind = "continue" };
                case "exitfunc": throw new Signal { Kind = "return", Value = null };
                case "if":
                    if (Truth(Ev(n.A, s))) Exec(n.B, s);
                    else if (n.C != null) Exec(n.C, s);
                    break;
                case "while": // A cond, B body, S: "pre", "post", "until-pre", "until-post"
                    {
                        bool until = n.S.StartsWith("until"), post = n.S.EndsWith("post");
                        while (true)
                        {
                            if (!post && n.A != null && Truth(Ev(n.A, s)) == until) break;
                            if (!Loop(n.B, s)) break;
                            if (post && n.A != null && Truth(Ev(n.A, s)) == until) break;
                            Tick();
                        }
                        break;
                    }
                case "for":
                    if (n.A != null) Exec(n.A, s);
                    while (n.B == null || Truth(Ev(n.B, s)))
                    {
                        if (!Loop(n.D, s)) break;
                        if (n.C != null) Ev(n.C, s);
                        Tick();
                    }
                    break;
                case "forto":
                    {
                        double from = Num(Ev(n.A, s)), to = Num(Ev(n.B, s)), step = n.C == null ? 1 : Num(Ev(n.C, s));
                        Assign(n.S, from, s);
                        while (step >= 0 ? Num(Get(n.S, s)) <= to : Num(Get(n.S, s)) >= to)
                        {
                            if (!Loop(n.D, s)) break;
                            Assign(n.S, Num(Get(n.S, s)) + step, s);
                            Tick();
                        }
                        break;
                    }
                case "switch":
                    {
                        object v = Ev(n.A, s);
                        int from = -1;
                        for (int i = 0; i < n.L.Count && from < 0; i++)
                            if (n.L[i].L != null)
                                foreach (Node e in n.L[i].L) if (Vb ? Compare(v, Ev(e, s)) == 0 : StrictEq(v, Ev(e, s))) { from = i; break; }
                        if (from < 0) from = n.L.FindIndex(c => c.L == null);
                        try
                        {
                            for (int i = Math.Max(0, from); from >= 0 && i < n.L.Count; i++)
                            {
                                ExecBlock(n.L[i].A.L, s);
                                if (Vb) break;
                            }
                        }
                        catch (Signal g) when (g.Kind == "break") { }
                        break;
                    }
                default: throw new ScriptError(1002, "Syntax error", n.Line);
            }
        }

        private bool Loop(Node body, Scope s)
        {
            try { Exec(body, s); return true; }
            catch (Signal g) when (g.Kind == "break") { return false; }
            catch (Signal g) when (g.Kind == "continue") { return true; }
        }

        private object Invoke(Node f, List<object> args)
        {
            var vars = new Dictionary<string, object>(_cmp);
            for (int i = 0; i < f.P.Count; i++) vars[f.P[i]] = i < args.Count ? args[i] : (Vb ? null : (object)Undefined.It);
            if (Vb) vars[f.S] = null;
            else foreach (Node n in f.L) Hoist(n, vars);
            var scope = new Scope(new Scope(null, _globals), vars);
            try { ExecBlock(f.L, scope); }
            catch (Signal g) when (g.Kind == "return") { if (!Vb) return g.Value; }
            return Vb ? vars[f.S] : Undefined.It;
        }

        // JScript declares every var of a function at its start, as undefined.
        private static void Hoist(Node n, Dictionary<string, object> vars)
        {
            if (n == null || n.T == "func") return;
            if (n.T == "var") foreach (Node d in n.L) if (!vars.ContainsKey(d.S)) vars[d.S] = Undefined.It;
            if (n.L != null && n.T != "call" && n.T != "array") foreach (Node c in n.L) Hoist(c, vars);
            if (n.T == "switch") foreach (Node c in n.L) Hoist(c.A, vars);
            Hoist(n.A, vars); Hoist(n.B, vars); Hoist(n.C, vars); Hoist(n.D, vars);
        }

        private object Get(string name, Scope s)
        {
            for (Scope c = s; c != null; c = c.Up) if (c.Vars.TryGetValue(name, out object v)) return v;
            if (_globals.TryGetValue(name, out object g)) return g;
            if (Vb) return null;
            if (name == "Math" || name == "String" || name == "Number") return new Builtin(name);
            throw new ScriptError(5009, "'" + name + "' is undefined");
        }

        private void Assign(string name, object v, Scope s)
        {
            for (Scope c = s; c != null; c = c.Up) if (c.Vars.ContainsKey(name)) { c.Vars[name] = v; return; }
            (Vb && s.Up != null ? s.Vars : _globals)[name] = v;
        }

        private class Builtin { public string Name; public Builtin(string n) { Name = n; } }

        // ---------------- expressions ----------------
        private object Ev(Node n, Scope s)
        {
            switch (n.T)
            {
                case "lit": return n.V;
                case "regex": return new JsRegex((string)n.V, n.S);
                case "array": { var l = new List<object>(); foreach (Node e in n.L) l.Add(Ev(e, s)); return l; }
                case "name": return Get(n.S, s);
                case "cond": return Truth(Ev(n.A, s)) ? Ev(n.B, s) : Ev(n.C, s);
                case "and": { object a = Ev(n.A, s); if (Vb) return Logic("and", a, Ev(n.B, s)); return Truth(a) ? Ev(n.B, s) : a; }
                case "or": { object a = Ev(n.A, s); if (Vb) return Logic("or", a, Ev(n.B, s)); return Truth(a) ? a : Ev(n.B, s); }
                case "unary":
                    {
                        // typeof reaches Get first, so a function name or a name never declared
                        // throws "is undefined" here. JScript gives "function" and "undefined" for
                        // these.
                        object a = Ev(n.A, s);
                        switch (n.S)
                        {
                            case "!": return !Truth(a);
                            case "not": return a is bool b ? !b : (object)(double)~(long)Num(a);
                            case "-": return -Num(a);
                            case "+": return Num(a);
                            case "typeof": return a is string ? "string" : a is double ? "number" : a is bool ? "boolean" : a is Undefined ? "undefined" : "object";
                        }
                        break;
                    }
                case "bin": return Binary(n.S, Ev(n.A, s), Ev(n.B, s));
                case "assign":
                    {
                        object v = Ev(n.B, s);
                        if (n.S != "=") v = Binary(n.S.Substring(0, n.S.Length - 1), Ev(n.A, s), v);
                        if (n.A.T != "name") throw new ScriptError(5008, "Illegal assignment");
                        Assign(n.A.S, v, s);
                        return v;
                    }
                case "incdec":
                    {
                        double old = Num(Get(n.A.S, s));
                        Assign(n.A.S, old + (n.S[0] == '+' ? 1 : -1), s);
                        return n.V is bool pre && pre ? old + (n.S[0] == '+' ? 1 : -1) : old;
                    }
                case "member": return Member(Ev(n.A, s), n.S, null);
                case "index":
                    {
                        object o = Ev(n.A, s), i = Ev(n.B, s);
                        if (o is List<object> l) { int k = (int)Num(i); return k >= 0 && k < l.Count ? l[k] : Undefined.It; }
                        if (o is string str) { int k = (int)Num(i); return k >= 0 && k < str.Length ? str[k].ToString() : (object)Undefined.It; }
                        return Undefined.It;
                    }
                case "call":
                    {
                        var args = new List<object>();
                        foreach (Node a in n.L) args.Add(Ev(a, s));
                        if (n.A.T == "member") return Member(Ev(n.A.A, s), n.A.S, args);
                        if (n.A.T == "name")
                        {
                            if (_funcs.TryGetValue(n.A.S, out Node f)) return Invoke(f, args);
                            if (Vb)
                            {
                                object v = null;
                                bool isVar = false;
                                for (Scope c = s; c != null && !isVar; c = c.Up) isVar = c.Vars.TryGetValue(n.A.S, out v);
                                if (isVar && v is List<object> arr && args.Count == 1) return arr[(int)Num(args[0])];
                                if (isVar && args.Count == 0) return v;
                            }
                            return Functions(n.A.S, args);
                        }
                        throw new ScriptError(5002, "Function expected");
                    }
                case "new":
                    {
                        var args = new List<object>();
                        foreach (Node a in n.L) args.Add(Ev(a, s));
                        if (n.S == "RegExp") return new JsRegex(Str(args.Count > 0 ? args[0] : ""), args.Count > 1 ? Str(args[1]) : "");
                        // new Array(n) ignores its arguments and gives an empty list. JScript
                        // makes an array of length n, or one holding the given elements.
                        if (n.S == "Array") return new List<object>();
                        // new Date() yields a plain number of milliseconds since 1970 in UTC here.
                        // JScript gives a Date object with methods such as getTime.
                        if (n.S == "Date") return (double)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
                        throw new ScriptError(5007, "Object expected: " + n.S);
                    }
            }
            throw new ScriptError(1002, "Syntax error", n.Line);
        }

        private object Logic(string op, object a, object b)
        {
            if ((a is bool || a == null) && (b is bool || b == null)) return op == "and" ? Truth(a) && Truth(b) : Truth(a) || Truth(b);
            long x = (long)Num(a), y = (long)Num(b);
            return (double)(op == "and" ? x & y : x | y);
        }

        private object Binary(string op, object a, object b)
        {
            switch (op)
            {
                case "+":
                    if (Vb) return a is string && b is string ? (object)((string)a + (string)b) : Num(a) + Num(b);
                    if (a is string || b is string || a is List<object> || b is List<object>) return Str(a) + Str(b);
                    return Num(a) + Num(b);
                // JScript bitwise operators work on 32-bit integers, but here & and | use 64-bit
                // long. So 0xFFFFFFFF | 0 gives 4294967295 here and -1 in JScript.
                case "&": return Vb ? Str(a) + Str(b) : (object)(double)((long)Num(a) & (long)Num(b));
                case "|": return (double)((long)Num(a) | (long)Num(b));
                case "-": return Num(a) - Num(b);
                case "*": return Num(a) * Num(b);
                case "/": return Num(a) / Num(b);
                case "\\": { double d = Math.Round(Num(b)); if (d == 0) throw new ScriptError(11, "Division by zero"); return Math.Truncate(Math.Round(Num(a)) / d); }
                case "%":
                case "mod":
                    if (Vb) { double d = Math.Round(Num(b)); if (d == 0) throw new ScriptError(11, "Division by zero"); return Math.Round(Num(a)) % d; }
                    return Num(a) % Num(b);
                case "^": return Math.Pow(Num(a), Num(b));
                case "xor": return Truth(a) ^ Truth(b);
                case "==": return LooseEq(a, b);
                case "!=": return !LooseEq(a, b);
                case "===": return StrictEq(a, b);
                case "!==": return !StrictEq(a, b);
                case "=": return Compare(a, b) == 0;
                case "<>": return Compare(a, b) != 0;
                case "<": return Compare(a, b) < 0;
                case ">": return Compare(a, b) > 0;
                case "<=": { int c = Compare(a, b); return c <= 0 && c != 2; }
                case ">=": { int c = Compare(a, b); return c >= 0 && c != 2; }
            }
            throw new ScriptError(1002, "Syntax error: " + op);
        }

        // Returns -1, 0, 1, or 2 when the values do not compare (NaN).
        private int Compare(object a, object b)
        {
            if (a is string x && b is string y) return Math.Sign(string.CompareOrdinal(x, y));
            if (Vb && (a is string || b is string) && !(IsNumeric(a) && IsNumeric(b))) return Math.Sign(string.CompareOrdinal(Str(a), Str(b)));
            double p = Num(a), q = Num(b);
            if (double.IsNaN(p) || double.IsNaN(q)) return 2;
            return p.CompareTo(q);
        }

        private bool LooseEq(object a, object b)
        {
            bool na = a == null || a is Undefined, nb = b == null || b is Undefined;
            if (na || nb) return na && nb;
            if (a is string x && b is string y) return x == y;
            if (a is bool && b is bool) return (bool)a == (bool)b;
            // Two arrays compare by their numbers here, so [1] == [1] is true. JScript compares
            // objects by identity and gives false.
            return Num(a) == Num(b);
        }

        private static bool StrictEq(object a, object b)
        {
            if (a == null || b == null || a is Undefined || b is Undefined) return a == b || (a is Undefined && b is Undefined);
            if (a.GetType() != b.GetType()) return false;
            if (a is double d) return d == (double)b;
            return a.Equals(b);
        }

        private bool Truth(object v)
        {
            switch (v)
            {
                case null: return false;
                case Undefined _: return false;
                case bool b: return b;
                case double d: return d != 0 && !double.IsNaN(d);
                case string s:
                    if (!Vb) return s.Length > 0;
                    if (string.Equals(s, "true", StringComparison.OrdinalIgnoreCase)) return true;
                    if (string.Equals(s, "false", StringComparison.OrdinalIgnoreCase)) return false;
                    if (double.TryParse(s, NumberStyles.Float, Inv, out double n)) return n != 0;
                    throw new ScriptError(13, "Type mismatch: '" + s + "'");
                default: return true;
            }
        }

        private double Num(object v)
        {
            switch (v)
            {
                case null: return 0;
                case Undefined _: return double.NaN;
                case double d: return d;
                case bool b: return b ? (Vb ? -1 : 1) : 0;
                case string s:
                    s = s.Trim();
                    if (s.Length == 0) { if (Vb) throw new ScriptError(13, "Type mismatch: '[string: \"\"]'"); return 0; }
                    if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && long.TryParse(s.Substring(2), NumberStyles.HexNumber, Inv, out long h)) return h;
                    if (double.TryParse(s, NumberStyles.Float, Inv, out double n)) return n;
                    if (Vb) throw new ScriptError(13, "Type mismatch: '" + s + "'");
                    return double.NaN;
                case List<object> l: return l.Count == 0 ? 0 : l.Count == 1 ? Num(l[0]) : double.NaN;
            }
            return double.NaN;
        }

        private string Str(object v)
        {
            switch (v)
            {
                case null: return Vb ? "" : "null";
                case string s: return s;
                case bool b: return Vb ? (b ? "True" : "False") : (b ? "true" : "false");
                case double d:
                    if (double.IsNaN(d)) return "NaN";
                    if (double.IsInfinity(d)) return d > 0 ? "Infinity" : "-Infinity";
                    // Numbers print in .NET round-trip form, so 1e21 gives "1E+21" and 0.0000001
                    // gives "1E-07". That matches VBScript, but JScript writes "1e+21" and "1e-7".
                    return d.ToString("R", Inv);
                case List<object> l: { var sb = new StringBuilder(); for (int i = 0; i < l.Count; i++) { if (i > 0) sb.Append(','); sb.Append(l[i] == null || l[i] is Undefined ? "" : Str(l[i])); } return sb.ToString(); }
            }
            return v.ToString();
        }

        private bool IsNumeric(object v) => v is double || v is bool || (v is string s && double.TryParse(s.Trim(), NumberStyles.Float, Inv, out _));

        private object Arg(List<object> a, int i) => a != null && i < a.Count ? a[i] : (Vb ? null : (object)Undefined.It);

        // ---------------- builtins ----------------
        private object Functions(string name, List<object> a)
        {
            string n = name.ToLowerInvariant();
            if (!Vb)
            {
                switch (name)
                {
                    case "parseInt":
                        {
                            // Only radix 16 is honoured, and a "0x" prefix without that radix
                            // stops at the 0. So parseInt("11", 2) gives 11 and parseInt("0x1F")
                            // gives 0, where JScript gives 3 and 31.
                            var m = Regex.Match(Str(Arg(a, 0)).Trim(), a.Count > 1 && Num(a[1]) == 16 ? "^[-+]?(0x)?[0-9a-fA-F]+" : "^[-+]?\\d+");
                            if (!m.Success) return double.NaN;
                            string t = m.Value.Replace("0x", "").Replace("0X", "");
                            return a.Count > 1 && Num(a[1]) == 16 ? (double)Convert.ToInt64(t, 16) : double.Parse(t, Inv);
                        }
                    case "parseFloat":
                        {
                            var m = Regex.Match(Str(Arg(a, 0)).Trim(), "^[-+]?(\\d+\\.?\\d*|\\.\\d+)([eE][-+]?\\d+)?");
                            return m.Success ? double.Parse(m.Value, Inv) : double.NaN;
                        }
                    case "isNaN": return double.IsNaN(Num(Arg(a, 0)));
                    case "isFinite": { double d = Num(Arg(a, 0)); return !double.IsNaN(d) && !double.IsInfinity(d); }
                    case "Number": return a.Count == 0 ? 0.0 : Num(a[0]);
                    case "String": return a.Count == 0 ? "" : Str(a[0]);
                    case "Boolean": return Truth(Arg(a, 0));
                    case "RegExp": return new JsRegex(Str(Arg(a, 0)), a.Count > 1 ? Str(a[1]) : "");
                }
                throw new ScriptError(5009, "'" + name + "' is undefined");
            }
            string s0 = a.Count > 0 ? Str(a[0]) : "";
            switch (n)
            {
                // Empty and Null are both null here, so Len of Empty gives Null. VBScript gives 0
                // for an Empty value.
                case "len": return a[0] == null ? null : (object)(double)s0.Length;
                case "left": return s0.Substring(0, Math.Min(s0.Length, (int)Num(a[1])));
                case "right": { int k = Math.Min(s0.Length, (int)Num(a[1])); return s0.Substring(s0.Length - k); }
                case "mid":
                    {
                        int st = (int)Num(a[1]) - 1;
                        if (st >= s0.Length) return "";
                        int len = a.Count > 2 ? (int)Num(a[2]) : s0.Length - st;
                        return s0.Substring(st, Math.Min(len, s0.Length - st));
                    }
                case "ucase": return s0.ToUpperInvariant();
                case "lcase": return s0.ToLowerInvariant();
                case "trim": return s0.Trim(' ');
                case "ltrim": return s0.TrimStart(' ');
                case "rtrim": return s0.TrimEnd(' ');
                case "space": return new string(' ', (int)Num(a[0]));
                case "strreverse": { var c = s0.ToCharArray(); Array.Reverse(c); return new string(c); }
                case "instr":
                    {
                        // The compare argument of InStr is ignored, as are the start and compare
                        // arguments of InStrRev. Matching is always binary and case-sensitive
                        // here.
                        if (a.Count >= 3 && (a[0] is double)) { int st = (int)Num(a[0]) - 1; return (double)(Str(a[1]).IndexOf(Str(a[2]), Math.Min(st, Str(a[1]).Length), StringComparison.Ordinal) + 1); }
                        return (double)(s0.IndexOf(Str(a[1]), StringComparison.Ordinal) + 1);
                    }
                case "instrrev": return (double)(s0.LastIndexOf(Str(a[1]), StringComparison.Ordinal) + 1);
                // Only the first three arguments count here. Start, count and compare are ignored,
                // so every occurrence is replaced case-sensitively.
                case "replace": return Str(a[1]).Length == 0 ? s0 : s0.Replace(Str(a[1]), Str(a[2]));
                case "strcomp": return (double)Math.Sign(a.Count > 2 && Num(a[2]) == 1 ? string.Compare(s0, Str(a[1]), StringComparison.OrdinalIgnoreCase) : string.CompareOrdinal(s0, Str(a[1])));
                case "cstr": return s0;
                case "cint":
                // There is no Overflow check, so CInt(40000) gives 40000 here. VBScript raises
                // error 6 when CInt goes outside -32768 to 32767 or CLng goes outside the 32-bit
                // range.
                case "clng": return Math.Round(Num(a[0]), MidpointRounding.ToEven);
                case "cdbl":
                case "csng":
                case "ccur": return Num(a[0]);
                case "cbool": return Truth(a[0]);
                case "int": return Math.Floor(Num(a[0]));
                case "fix": return Math.Truncate(Num(a[0]));
                case "abs": return Math.Abs(Num(a[0]));
                case "sgn": return (double)Math.Sign(Num(a[0]));
                case "sqr": return Math.Sqrt(Num(a[0]));
                case "round": return Math.Round(Num(a[0]), a.Count > 1 ? (int)Num(a[1]) : 0, MidpointRounding.ToEven);
                case "isnumeric": return a[0] != null && IsNumeric(a[0]);
                // IsEmpty and IsNull both test for null, so each is True for Empty and for Null
                // alike. VBScript keeps the two apart, and IsEmpty(Null) is False there.
                case "isempty": return a[0] == null;
                case "isnull": return a[0] == null;
                case "chr":
                case "chrw": return ((char)(int)Num(a[0])).ToString();
                case "asc":
                // Asc returns the UTF-16 code here, just as AscW does. VBScript's Asc returns the
                // code in the system ANSI code page, which differs for characters outside ASCII.
                case "ascw": return s0.Length == 0 ? throw new ScriptError(5, "Invalid procedure call or argument") : (object)(double)s0[0];
                // Split("") gives a list holding one empty string here, while VBScript returns an
                // empty array with UBound -1. The count and compare arguments are ignored.
                case "split": { var l = new List<object>(); foreach (string p in s0.Split(new[] { a.Count > 1 ? Str(a[1]) : " " }, StringSplitOptions.None)) l.Add(p); return l; }
                case "ubound": return (double)(((List<object>)a[0]).Count - 1);
                case "lbound": return 0.0;
                case "array": return new List<object>(a);
                case "join": return string.Join(a.Count > 1 ? Str(a[1]) : " ", ((List<object>)a[0]).ConvertAll(Str));
                // Negative numbers print at 64-bit width here, so Hex(-1) gives
                // "FFFFFFFFFFFFFFFF". VBScript uses the Integer or Long width of the value and
                // gives "FFFF" for -1.
                case "hex": return ((long)Num(a[0])).ToString("X");
                // A number as the second argument is read as its text, so String(3, 65) gives
                // "666" here. VBScript takes 65 as a character code and gives "AAA".
                case "string": return new string(Str(a[1]).Length > 0 ? Str(a[1])[0] : ' ', (int)Num(a[0]));
            }
            // Any other VBScript function, such as Now, TypeName or IsArray, ends here in error
            // 13.
            throw new ScriptError(13, "Type mismatch: '" + name + "'");
        }

        private object Member(object o, string name, List<object> a)
        {
            if (o is Builtin b)
            {
                if (b.Name == "Math")
                {
                    switch (name)
                    {
                        case "PI": return Math.PI;
                        case "E": return Math.E;
                        case "abs": return Math.Abs(Num(Arg(a, 0)));
                        case "floor": return Math.Floor(Num(Arg(a, 0)));
                        case "ceil": return Math.Ceiling(Num(Arg(a, 0)));
                        case "round": return Math.Floor(Num(Arg(a, 0)) + 0.5);
                        case "sqrt": return Math.Sqrt(Num(Arg(a, 0)));
                        case "pow": return Math.Pow(Num(Arg(a, 0)), Num(Arg(a, 1)));
                        case "log": return Math.Log(Num(Arg(a, 0)));
                        case "exp": return Math.Exp(Num(Arg(a, 0)));
                        case "sin": return Math.Sin(Num(Arg(a, 0)));
                        case "cos": return Math.Cos(Num(Arg(a, 0)));
                        case "tan": return Math.Tan(Num(Arg(a, 0)));
                        case "atan": return Math.Atan(Num(Arg(a, 0)));
                        case "random": return new Random().NextDouble();
                        case "max": { double m = double.NegativeInfinity; foreach (var x in a) m = Math.Max(m, Num(x)); return m; }
                        case "min": { double m = double.PositiveInfinity; foreach (var x in a) m = Math.Min(m, Num(x)); return m; }
                    }
                }
                if (b.Name == "String" && name == "fromCharCode") { var sb = new StringBuilder(); foreach (var x in a) sb.Append((char)(int)Num(x)); return sb.ToString(); }
                // Math has no asin, acos or atan2 here, and Number has no members such as
                // MAX_VALUE. Both throw error 438 here, unlike JScript.
                throw new ScriptError(438, "Object doesn't support this property or method: " + b.Name + "." + name);
            }
            if (o is Regex re)
            {
                if (name == "test") return re.IsMatch(Str(Arg(a, 0)));
                // exec always searches from the start of the string. A global regex does not
                // advance lastIndex between calls as in JScript, and the result carries no index
                // or input property.
                if (name == "exec") { var m = re.Match(Str(Arg(a, 0))); if (!m.Success) return null; var l = new List<object>(); foreach (Group g in m.Groups) l.Add(g.Success ? g.Value : (object)Undefined.It); return l; }
                if (name == "source") return re.ToString();
            }
            if (o is List<object> arr)
            {
                switch (name)
                {
                    case "length": return (double)arr.Count;
                    case "join": return string.Join(a != null && a.Count > 0 ? Str(a[0]) : ",", arr.ConvertAll(x => x == null || x is Undefined ? "" : Str(x)));
                    case "push": arr.AddRange(a); return (double)arr.Count;
                    case "indexOf": for (int i = 0; i < arr.Count; i++) if (StrictEq(arr[i], Arg(a, 0))) return (double)i; return -1.0;
                    case "toString": return Str(arr);
                }
            }
            if (o == null || o is Undefined) throw new ScriptError(5007, "Object expected");
            string s = o is string str ? str : Str(o);
            switch (name)
            {
                case "length": return (double)s.Length;
                case "toString": return s;
                case "toUpperCase": return s.ToUpperInvariant();
                case "toLowerCase": return s.ToLowerInvariant();
                case "trim": return s.Trim();
                case "charAt": { int i = (int)Num(Arg(a, 0)); return i >= 0 && i < s.Length ? s[i].ToString() : ""; }
                case "charCodeAt": { int i = a.Count > 0 ? (int)Num(a[0]) : 0; return i >= 0 && i < s.Length ? (double)s[i] : double.NaN; }
                // A negative start makes String.IndexOf throw ArgumentOutOfRangeException here,
                // where JScript treats it as 0. lastIndexOf ignores its start argument.
                case "indexOf": return (double)s.IndexOf(Str(Arg(a, 0)), a.Count > 1 ? Math.Min((int)Num(a[1]), s.Length) : 0, StringComparison.Ordinal);
                case "lastIndexOf": return (double)s.LastIndexOf(Str(Arg(a, 0)), StringComparison.Ordinal);
                case "substring":
                    {
                        int x = Clamp(Num(Arg(a, 0)), s.Length), y = a.Count > 1 && !(a[1] is Undefined) ? Clamp(Num(a[1]), s.Length) : s.Length;
                        if (x > y) { int t = x; x = y; y = t; }
                        return s.Substring(x, y - x);
                    }
                case "substr":
                    {
                        // A negative start counts back from the end here, so "abc".substr(-1)
                        // gives "c". The control's JScript treats a negative start as 0 and gives
                        // "abc".
                        int x = (int)Num(Arg(a, 0)); if (x < 0) x = Math.Max(0, s.Length + x); x = Math.Min(x, s.Length);
                        int len = a.Count > 1 && !(a[1] is Undefined) ? (int)Num(a[1]) : s.Length - x;
                        return s.Substring(x, Math.Max(0, Math.Min(len, s.Length - x)));
                    }
                case "slice":
                    {
                        int x = (int)Num(Arg(a, 0)), y = a.Count > 1 && !(a[1] is Undefined) ? (int)Num(a[1]) : s.Length;
                        if (x < 0) x += s.Length; if (y < 0) y += s.Length;
                        x = Math.Max(0, Math.Min(x, s.Length)); y = Math.Max(0, Math.Min(y, s.Length));
                        return y > x ? s.Substring(x, y - x) : "";
                    }
                case "concat": { var sb = new StringBuilder(s); foreach (var x in a) sb.Append(Str(x)); return sb.ToString(); }
                case "split":
                    {
                        var l = new List<object>();
                        object sep = Arg(a, 0);
                        if (sep is Regex rs) foreach (string p in rs.Split(s)) l.Add(p);
                        else if (sep is Undefined) l.Add(s);
                        else if (Str(sep).Length == 0) foreach (char c in s) l.Add(c.ToString());
                        else foreach (string p in s.Split(new[] { Str(sep) }, StringSplitOptions.None)) l.Add(p);
                        return l;
                    }
                case "replace":
                    {
                        object pat = Arg(a, 0);
                        string with = Str(Arg(a, 1));
                        // With a string pattern the replacement text goes in literally here.
                        // JScript expands $& and $$ in it for string patterns too.
                        if (pat is Regex rp) return rp.Replace(s, with.Replace("$&", "$0"), rp is JsRegex jr && jr.Global ? -1 : 1);
                        string p = Str(pat); int k = s.IndexOf(p, StringComparison.Ordinal);
                        return k < 0 ? s : s.Substring(0, k) + with + s.Substring(k + p.Length);
                    }
                case "match":
                    {
                        // A global regex still yields only the first match and its groups here.
                        // JScript returns every match instead.
                        var r = Arg(a, 0) as Regex ?? new Regex(Str(Arg(a, 0)), RegexOptions.ECMAScript);
                        var m = r.Match(s);
                        if (!m.Success) return null;
                        var l = new List<object>(); foreach (Group g in m.Groups) l.Add(g.Value); return l;
                    }
                case "search": { var r = Arg(a, 0) as Regex ?? new Regex(Str(Arg(a, 0)), RegexOptions.ECMAScript); var m = r.Match(s); return m.Success ? (double)m.Index : -1.0; }
                case "toFixed": return Num(o).ToString("F" + (a.Count > 0 ? (int)Num(a[0]) : 0), Inv);
            }
            throw new ScriptError(438, "Object doesn't support this property or method: " + name);
        }

        private static int Clamp(double d, int len) => double.IsNaN(d) ? 0 : (int)Math.Max(0, Math.Min(d, len));

        // ---------------- parser ----------------
        private class Parser
        {
            private readonly List<Tok> _t;
            private readonly bool _vb;
            private int _p;

            public Parser(string code, bool vb) { _vb = vb; _t = new Lexer(code ?? "", vb).All(); }

            private Tok Cur => _t[_p];
            private Tok Next() => _t[_p++];
            private bool Is(string s) => (Cur.K == 'o' || Cur.K == 'i') && (_vb ? string.Equals(Cur.S, s, StringComparison.OrdinalIgnoreCase) : Cur.S == s);
            private bool IsAt(int k, string s) => _p + k < _t.Count && (_t[_p + k].K == 'o' || _t[_p + k].K == 'i') && string.Equals(_t[_p + k].S, s, _vb ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            private bool Eat(string s) { if (Is(s)) { _p++; return true; } return false; }
            private ScriptError Err(string what = null) => new ScriptError(1002, what ?? ("Syntax error near '" + Cur + "'"), Cur.Line, Cur.Col);
            private void Want(string s) { if (!Eat(s)) throw new ScriptError(1002, "Expected '" + s + "'", Cur.Line, Cur.Col); }
            private string Ident() { if (Cur.K != 'i') throw new ScriptError(1010, "Expected identifier", Cur.Line, Cur.Col); return Next().S; }
            private Node N(string t) => new Node { T = t, Line = Cur.Line };

            public List<Node> Program()
            {
                var l = new List<Node>();
                while (true)
                {
                    SkipEnds();
                    if (Cur.K == 'e') break;
                    l.Add(_vb ? VbStmt() : JsStmt());
                }
                return l;
            }

            public Node ExpressionOnly()
            {
                SkipEnds();
                Node e = Expr();
                SkipEnds();
                if (!_vb) Eat(";");
                SkipEnds();
                if (Cur.K != 'e') throw Err();
                return e;
            }

            private void SkipEnds() { while (Cur.K == 'l') _p++; }

            // ----- JScript statements -----
            private Node JsStmt()
            {
                Node n;
                if (Eat(";")) return N("block").With(new List<Node>());
                if (Is("{")) return JsBlock();
                if (Eat("function"))
                {
                    n = N("func"); n.S = Ident(); n.P = new List<string>();
                    Want("(");
                    if (!Is(")")) do n.P.Add(Ident()); while (Eat(","));
                    Want(")");
                    n.L = JsBlock().L;
                    return n;
                }
                if (Is("var") || Is("let") || Is("const")) { _p++; n = VarList(); Eat(";"); return n; }
                if (Eat("return"))
                {
                    n = N("return");
                    if (!Is(";") && !Is("}") && Cur.K != 'e' && !NewLineBefore()) n.A = Expr();
                    Eat(";");
                    return n;
                }
                if (Eat("if"))
                {
                    n = N("if"); Want("("); n.A = Expr(); Want(")"); n.B = JsStmt();
                    if (Eat("else")) n.C = JsStmt();
                    return n;
                }
                if (Eat("while")) { n = N("while"); n.S = "pre"; Want("("); n.A = Expr(); Want(")"); n.B = JsStmt(); return n; }
                if (Eat("do")) { n = N("while"); n.S = "post"; n.B = JsStmt(); Want("while"); Want("("); n.A = Expr(); Want(")"); Eat(";"); return n; }
                if (Eat("for"))
                {
                    n = N("for"); Want("(");
                    if (!Is(";")) n.A = Is("var") || Is("let") ? (Next() != null ? VarList() : null) : N("expr").WithA(Expr());
                    Want(";");
                    if (!Is(";")) n.B = Expr();
                    Want(";");
                    if (!Is(")")) n.C = Expr();
                    Want(")");
                    n.D = JsStmt();
                    return n;
                }
                if (Eat("break")) { Eat(";"); return N("break"); }
                if (Eat("continue")) { Eat(";"); return N("continue"); }
                if (Eat("switch"))
                {
                    n = N("switch"); Want("("); n.A = Expr(); Want(")"); Want("{");
                    n.L = new List<Node>();
                    while (!Eat("}"))
                    {
                        var c = N("case");
                        if (Eat("default")) c.L = null;
                        else { Want("case"); c.L = new List<Node> { Expr() }; }
                        Want(":");
                        c.A = N("block").With(new List<Node>());
                        while (!Is("case") && !Is("default") && !Is("}")) c.A.L.Add(JsStmt());
                        n.L.Add(c);
                    }
                    return n;
                }
                n = N("expr"); n.A = Expr(); Eat(";");
                return n;
            }

            private bool NewLineBefore() => _p > 0 && _t[_p - 1].Line < Cur.Line;

            private Node JsBlock()
            {
                Want("{");
                var b = N("block").With(new List<Node>());
                while (!Eat("}")) { if (Cur.K == 'e') throw Err("Expected '}'"); b.L.Add(JsStmt()); }
                return b;
            }

            private Node VarList()
            {
                var n = N("var").With(new List<Node>());
                do
                {
                    var d = N("decl"); d.S = Ident();
                    if (Eat("=")) d.A = Assignment();
                    n.L.Add(d);
                } while (Eat(","));
                return n;
            }

            // ----- VBScript statements -----
            private List<Node> VbBlock(params string[] enders)
            {
                var l = new List<Node>();
                while (true)
                {
                    SkipEnds();
                    if (Cur.K == 'e') throw Err("Expected '" + enders[0] + "'");
                    foreach (string e in enders)
                    {
                        string[] w = e.Split(' ');
                        bool ok = true;
                        for (int k = 0; k < w.Length && ok; k++) ok = IsAt(k, w[k]);
                        if (ok) return l;
                    }
                    l.Add(VbStmt());
                }
            }

            private Node VbStmt()
            {
                Node n;
                if (Is("function") || Is("sub") || ((Is("public") || Is("private")) && (IsAt(1, "function") || IsAt(1, "sub"))))
                {
                    if (Is("public") || Is("private")) _p++;
                    string kind = Next().S.ToLowerInvariant();
                    n = N("func"); n.S = Ident(); n.P = new List<string>();
                    if (Eat("("))
                    {
                        if (!Is(")")) do { Eat("byval"); Eat("byref"); n.P.Add(Ident()); } while (Eat(","));
                        Want(")");
                    }
                    n.L = VbBlock("end " + kind);
                    _p += 2;
                    return n;
                }
                if (Eat("dim") || Eat("const") || (Is("private") || Is("public")) && Next() != null)
                {
                    n = N("var").With(new List<Node>());
                    do
                    {
                        var d = N("decl"); d.S = Ident();
                        // Dim a(5) skips its bounds and gives an empty list. VBScript gives an
                        // array of six Empty elements, indexes 0 to 5.
                        if (Eat("(")) { while (!Eat(")")) _p++; d.A = new Node { T = "array", L = new List<Node>() }; }
                        if (Eat("=")) d.A = Expr();
                        n.L.Add(d);
                    } while (Eat(","));
                    return n;
                }
                // On Error Resume Next is dropped, so errors still stop the script here. In
                // VBScript they are skipped after that statement.
                if (Eat("on")) { while (Cur.K != 'l' && Cur.K != 'e') _p++; return N("block").With(new List<Node>()); }
                // Option Explicit is dropped, so undeclared names stay allowed here. VBScript
                // raises an error for them once that option is set.
                if (Eat("option")) { while (Cur.K != 'l' && Cur.K != 'e') _p++; return N("block").With(new List<Node>()); }
                if (Eat("exit"))
                {
                    string what = Ident().ToLowerInvariant();
                    return N(what == "function" || what == "sub" ? "exitfunc" : "break");
                }
                if (Eat("if"))
                {
                    n = N("if"); n.A = Expr(); Want("then");
                    if (Cur.K != 'l')
                    {
                        n.B = VbStmt();
                        if (Eat("else")) n.C = VbStmt();
                        return n;
                    }
                    n.B = N("block").With(VbBlock("elseif", "else", "end if"));
                    Node tail = n;
                    while (Eat("elseif"))
                    {
                        var e = N("if"); e.A = Expr(); Want("then");
                        e.B = N("block").With(VbBlock("elseif", "else", "end if"));
                        tail.C = e; tail = e;
                    }
                    if (Eat("else")) tail.C = N("block").With(VbBlock("end if"));
                    Want("end"); Want("if");
                    return n;
                }
                if (Eat("for"))
                {
                    n = N("forto"); n.S = Ident(); Want("="); n.A = Expr(); Want("to"); n.B = Expr();
                    if (Eat("step")) n.C = Expr();
                    n.D = N("block").With(VbBlock("next"));
                    Want("next"); if (Cur.K == 'i') _p++;
                    return n;
                }
                if (Eat("do"))
                {
                    n = N("while"); n.S = "pre";
                    if (Eat("while")) n.A = Expr();
                    else if (Eat("until")) { n.A = Expr(); n.S = "until-pre"; }
                    n.B = N("block").With(VbBlock("loop"));
                    Want("loop");
                    if (Eat("while")) { n.A = Expr(); n.S = "post"; }
                    else if (Eat("until")) { n.A = Expr(); n.S = "until-post"; }
                    return n;
                }
                if (Eat("while"))
                {
                    n = N("while"); n.S = "pre"; n.A = Expr();
                    n.B = N("block").With(VbBlock("wend"));
                    Want("wend");
                    return n;
                }
                if (Eat("select"))
                {
                    Want("case");
                    n = N("switch"); n.A = Expr(); n.L = new List<Node>();
                    SkipEnds();
                    while (Eat("case"))
                    {
                        var c = N("case");
                        if (Eat("else")) c.L = null;
                        else { c.L = new List<Node>(); do c.L.Add(Expr()); while (Eat(",")); }
                        c.A = N("block").With(VbBlock("case", "end select"));
                        n.L.Add(c);
                    }
                    Want("end"); Want("select");
                    return n;
                }
                Eat("call"); Eat("set");
                n = N("expr");
                string name = Ident();
                var target = new Node { T = "name", S = name, Line = n.Line };
                if (Eat("=")) { n.A = new Node { T = "assign", S = "=", A = target, B = Expr() }; return n; }
                var call = new Node { T = "call", A = target, L = new List<Node>() };
                if (Is("(") ) { _p++; if (!Is(")")) do call.L.Add(Expr()); while (Eat(",")); Want(")"); }
                else if (Cur.K != 'l' && Cur.K != 'e' && !Is("else")) do call.L.Add(Expr()); while (Eat(","));
                n.A = call;
                return n;
            }

            // ----- expressions -----
            private Node Expr()
            {
                if (_vb) return VbOr();
                Node e = Assignment();
                while (Eat(",")) e = Assignment();
                return e;
            }

            private Node Assignment()
            {
                Node l = Conditional();
                if (Cur.K == 'o' && (Cur.S == "=" || Cur.S == "+=" || Cur.S == "-=" || Cur.S == "*=" || Cur.S == "/=" || Cur.S == "%="))
                {
                    string op = Next().S;
                    return new Node { T = "assign", S = op, A = l, B = Assignment(), Line = l.Line };
                }
                return l;
            }

            private Node Conditional()
            {
                Node c = Bin(0);
                if (Eat("?")) { Node a = Assignment(); Want(":"); Node b = Assignment(); return new Node { T = "cond", A = c, B = a, C = b }; }
                return c;
            }

            private static readonly string[][] JsLevels =
            {
                new[] { "||" }, new[] { "&&" }, new[] { "|" }, new[] { "&" },
                new[] { "===", "!==", "==", "!=" }, new[] { "<=", ">=", "<", ">" },
                new[] { "+", "-" }, new[] { "*", "/", "%" }
            };

            private Node Bin(int level)
            {
                if (level == JsLevels.Length) return Unary();
                Node l = Bin(level + 1);
                while (Cur.K == 'o' && Array.IndexOf(JsLevels[level], Cur.S) >= 0)
                {
                    string op = Next().S;
                    Node r = Bin(level + 1);
                    l = op == "||" ? new Node { T = "or", A = l, B = r } : op == "&&" ? new Node { T = "and", A = l, B = r } : new Node { T = "bin", S = op, A = l, B = r };
                }
                return l;
            }

            private Node Unary()
            {
                if (Cur.K == 'o' && (Cur.S == "!" || Cur.S == "-" || Cur.S == "+")) { string op = Next().S; return new Node { T = "unary", S = op, A = Unary() }; }
                if (Is("typeof")) { _p++; return new Node { T = "unary", S = "typeof", A = Unary() }; }
                if (Cur.K == 'o' && (Cur.S == "++" || Cur.S == "--")) { string op = Next().S; return new Node { T = "incdec", S = op, A = Unary(), V = true }; }
                Node e = Postfix();
                if (Cur.K == 'o' && (Cur.S == "++" || Cur.S == "--") && !NewLineBefore()) return new Node { T = "incdec", S = Next().S, A = e, V = false };
                return e;
            }

            private Node Postfix()
            {
                Node e = Primary();
                while (true)
                {
                    if (Eat(".")) e = new Node { T = "member", A = e, S = Ident() };
                    else if (Is("(")) { _p++; var c = new Node { T = "call", A = e, L = new List<Node>() }; if (!Is(")")) do c.L.Add(_vb ? Expr() : Assignment()); while (Eat(",")); Want(")"); e = c; }
                    else if (!_vb && Is("[")) { _p++; e = new Node { T = "index", A = e, B = Expr() }; Want("]"); }
                    else return e;
                }
            }

            private Node Primary()
            {
                Tok t = Cur;
                switch (t.K)
                {
                    case 'n': _p++; return new Node { T = "lit", V = t.N };
                    case 's': _p++; return new Node { T = "lit", V = t.S };
                    case 'r': _p++; return new Node { T = "regex", V = t.S, S = t.Flags ?? "", Line = t.Line };
                }
                if (Eat("(")) { Node e = Expr(); Want(")"); return e; }
                if (!_vb && Eat("["))
                {
                    var a = new Node { T = "array", L = new List<Node>() };
                    if (!Is("]")) do a.L.Add(Assignment()); while (Eat(","));
                    Want("]");
                    return a;
                }
                if (t.K == 'i')
                {
                    string w = _vb ? t.S.ToLowerInvariant() : t.S;
                    switch (w)
                    {
                        case "true": _p++; return new Node { T = "lit", V = true };
                        case "false": _p++; return new Node { T = "lit", V = false };
                        case "null": _p++; return new Node { T = "lit", V = null };
                        case "nothing":
                        case "empty": if (_vb) { _p++; return new Node { T = "lit", V = null }; } break;
                        case "undefined": if (!_vb) { _p++; return new Node { T = "lit", V = Undefined.It }; } break;
                        case "new":
                            {
                                _p++;
                                var n = new Node { T = "new", S = Ident(), L = new List<Node>() };
                                if (Eat("(")) { if (!Is(")")) do n.L.Add(Assignment()); while (Eat(",")); Want(")"); }
                                return n;
                            }
                    }
                    _p++;
                    return new Node { T = "name", S = t.S, Line = t.Line };
                }
                throw Err();
            }

            // VBScript precedence: Or/Xor, And, Not, comparison, &, + -, Mod, \, * /, unary -, ^
            private Node VbOr()
            {
                Node l = VbAnd();
                while (Is("or") || Is("xor"))
                {
                    string op = Next().S.ToLowerInvariant();
                    Node r = VbAnd();
                    l = op == "or" ? new Node { T = "or", A = l, B = r } : new Node { T = "bin", S = "xor", A = l, B = r };
                }
                return l;
            }

            private Node VbAnd()
            {
                Node l = VbNot();
                while (Eat("and")) l = new Node { T = "and", A = l, B = VbNot() };
                return l;
            }

            private Node VbNot() => Eat("not") ? new Node { T = "unary", S = "not", A = VbNot() } : VbCmp();

            private Node VbCmp()
            {
                Node l = VbConcat();
                while (Cur.K == 'o' && (Cur.S == "=" || Cur.S == "<>" || Cur.S == "<" || Cur.S == ">" || Cur.S == "<=" || Cur.S == ">="))
                {
                    string op = Next().S;
                    l = new Node { T = "bin", S = op, A = l, B = VbConcat() };
                }
                return l;
            }

            private Node VbConcat()
            {
                Node l = VbAdd();
                while (Eat("&")) l = new Node { T = "bin", S = "&", A = l, B = VbAdd() };
                return l;
            }

            private Node VbAdd()
            {
                Node l = VbMod();
                while (Cur.K == 'o' && (Cur.S == "+" || Cur.S == "-")) { string op = Next().S; l = new Node { T = "bin", S = op, A = l, B = VbMod() }; }
                return l;
            }

            private Node VbMod()
            {
                Node l = VbIntDiv();
                while (Eat("mod")) l = new Node { T = "bin", S = "mod", A = l, B = VbIntDiv() };
                return l;
            }

            private Node VbIntDiv()
            {
                Node l = VbMul();
                while (Eat("\\")) l = new Node { T = "bin", S = "\\", A = l, B = VbMul() };
                return l;
            }

            private Node VbMul()
            {
                Node l = VbNeg();
                while (Cur.K == 'o' && (Cur.S == "*" || Cur.S == "/")) { string op = Next().S; l = new Node { T = "bin", S = op, A = l, B = VbNeg() }; }
                return l;
            }

            private Node VbNeg()
            {
                if (Cur.K == 'o' && (Cur.S == "-" || Cur.S == "+")) { string op = Next().S; return new Node { T = "unary", S = op, A = VbNeg() }; }
                return VbPow();
            }

            private Node VbPow()
            {
                Node l = Postfix();
                while (Eat("^")) l = new Node { T = "bin", S = "^", A = l, B = Postfix() };
                return l;
            }
        }

        // ---------------- lexer ----------------
        private class Lexer
        {
            private readonly string _s;
            private readonly bool _vb;
            private int _i, _line = 1, _lineStart;
            private readonly List<Tok> _out = new List<Tok>();

            private static readonly string[] JsOps = { "===", "!==", "==", "!=", "<=", ">=", "&&", "||", "++", "--", "+=", "-=", "*=", "/=", "%=" };
            private static readonly string[] VbOps = { "<>", "<=", ">=" };

            public Lexer(string s, bool vb) { _s = s; _vb = vb; }

            private Tok Make(char k, string s, double n = 0) => new Tok { K = k, S = s, N = n, Line = _line, Col = _i - _lineStart + 1 };

            public List<Tok> All()
            {
                while (_i < _s.Length)
                {
                    char c = _s[_i];
                    if (c == '\n')
                    {
                        if (_vb) _out.Add(Make('l', "\n"));
                        _i++; _line++; _lineStart = _i; continue;
                    }
                    if (char.IsWhiteSpace(c)) { _i++; continue; }
                    if (_vb && c == '_' && RestOfLineBlank(_i + 1)) { while (_i < _s.Length && _s[_i] != '\n') _i++; _i++; _line++; _lineStart = _i; continue; }
                    if (_vb && (c == '\'' || (IsWord("rem") && (_i + 3 >= _s.Length || !char.IsLetterOrDigit(_s[_i + 3]))))) { while (_i < _s.Length && _s[_i] != '\n') _i++; continue; }
                    if (!_vb && c == '/' && Peek(1) == '/') { while (_i < _s.Length && _s[_i] != '\n') _i++; continue; }
                    if (!_vb && c == '/' && Peek(1) == '*')
                    {
                        int end = _s.IndexOf("*/", _i + 2, StringComparison.Ordinal);
                        end = end < 0 ? _s.Length : end + 2;
                        for (int k = _i; k < end; k++) if (_s[k] == '\n') { _line++; _lineStart = k + 1; }
                        _i = end; continue;
                    }
                    if (_vb && c == ':') { _out.Add(Make('l', ":")); _i++; continue; }
                    if (char.IsDigit(c) || (c == '.' && char.IsDigit(Peek(1)))) { Number(); continue; }
                    if (_vb && c == '&' && (Peek(1) == 'H' || Peek(1) == 'h'))
                    {
                        int st = _i; _i += 2;
                        while (_i < _s.Length && Uri.IsHexDigit(_s[_i])) _i++;
                        // &HFFFF gives 65535 here. VBScript reads an &H literal of up to four
                        // digits as an Integer, so &HFFFF is -1 there.
                        _out.Add(Make('n', _s.Substring(st, _i - st), Convert.ToInt64(_s.Substring(st + 2, _i - st - 2), 16)));
                        continue;
                    }
                    if (c == '"' || (!_vb && c == '\'')) { String(c); continue; }
                    if (char.IsLetter(c) || c == '_' || c == '$')
                    {
                        int st = _i;
                        while (_i < _s.Length && (char.IsLetterOrDigit(_s[_i]) || _s[_i] == '_' || _s[_i] == '$')) _i++;
                        _out.Add(Make('i', _s.Substring(st, _i - st)));
                        continue;
                    }
                    if (!_vb && c == '/' && RegexAllowed()) { Regex(); continue; }
                    string op = null;
                    foreach (string o in _vb ? VbOps : JsOps) if (string.CompareOrdinal(_s, _i, o, 0, o.Length) == 0) { op = o; break; }
                    op = op ?? c.ToString();
                    _out.Add(Make('o', op));
                    _i += op.Length;
                }
                _out.Add(Make('e', ""));
                return _out;
            }

            private char Peek(int k) => _i + k < _s.Length ? _s[_i + k] : '\0';
            private bool IsWord(string w) => string.Compare(_s, _i, w, 0, w.Length, StringComparison.OrdinalIgnoreCase) == 0 && (_i == 0 || !char.IsLetterOrDigit(_s[_i - 1]));

            private bool RestOfLineBlank(int k)
            {
                for (; k < _s.Length && _s[k] != '\n'; k++) if (!char.IsWhiteSpace(_s[k])) return false;
                return true;
            }

            private bool RegexAllowed()
            {
                if (_out.Count == 0) return true;
                Tok p = _out[_out.Count - 1];
                if (p.K == 'n' || p.K == 's' || p.K == 'r') return false;
                if (p.K == 'i') return p.S == "return" || p.S == "typeof";
                return p.S != ")" && p.S != "]" && p.S != "}";
            }

            private void Number()
            {
                int st = _i;
                if (_s[_i] == '0' && (Peek(1) == 'x' || Peek(1) == 'X'))
                {
                    _i += 2;
                    while (_i < _s.Length && Uri.IsHexDigit(_s[_i])) _i++;
                    _out.Add(Make('n', _s.Substring(st, _i - st), Convert.ToInt64(_s.Substring(st + 2, _i - st - 2), 16)));
                    return;
                }
                while (_i < _s.Length && (char.IsDigit(_s[_i]) || _s[_i] == '.')) _i++;
                if (_i < _s.Length && (_s[_i] == 'e' || _s[_i] == 'E') && (char.IsDigit(Peek(1)) || ((Peek(1) == '-' || Peek(1) == '+') && char.IsDigit(Peek(2)))))
                {
                    _i += 2;
                    while (_i < _s.Length && char.IsDigit(_s[_i])) _i++;
                }
                string t = _s.Substring(st, _i - st);
                _out.Add(Make('n', t, double.Parse(t, NumberStyles.Float, Inv)));
            }

            private void String(char q)
            {
                var sb = new StringBuilder();
                Tok tok = Make('s', "");
                _i++;
                while (true)
                {
                    if (_i >= _s.Length || _s[_i] == '\n') throw new ScriptError(1015, "Unterminated string constant", tok.Line, tok.Col);
                    char c = _s[_i++];
                    if (c == q)
                    {
                        if (_vb && Peek(0) == q) { sb.Append(q); _i++; continue; }
                        break;
                    }
                    if (!_vb && c == '\\' && _i < _s.Length)
                    {
                        char e = _s[_i++];
                        switch (e)
                        {
                            case 'n': sb.Append('\n'); break;
                            case 't': sb.Append('\t'); break;
                            case 'r': sb.Append('\r'); break;
                            case 'b': sb.Append('\b'); break;
                            case 'f': sb.Append('\f'); break;
                            case 'v': sb.Append('\v'); break;
                            case '0': sb.Append('\0'); break;
                            case 'u': sb.Append((char)Convert.ToInt32(_s.Substring(_i, 4), 16)); _i += 4; break;
                            case 'x': sb.Append((char)Convert.ToInt32(_s.Substring(_i, 2), 16)); _i += 2; break;
                            default: sb.Append(e); break;
                        }
                        continue;
                    }
                    sb.Append(c);
                }
                tok.S = sb.ToString();
                _out.Add(tok);
            }

            private void Regex()
            {
                Tok tok = Make('r', "");
                var sb = new StringBuilder();
                _i++;
                bool cls = false;
                while (true)
                {
                    if (_i >= _s.Length || _s[_i] == '\n') throw new ScriptError(1015, "Unterminated regular expression", tok.Line, tok.Col);
                    char c = _s[_i++];
                    if (c == '\\') { sb.Append(c).Append(_s[_i++]); continue; }
                    if (c == '[') cls = true; else if (c == ']') cls = false;
                    else if (c == '/' && !cls) break;
                    sb.Append(c);
                }
                int st = _i;
                while (_i < _s.Length && char.IsLetter(_s[_i])) _i++;
                tok.S = sb.ToString();
                tok.Flags = _s.Substring(st, _i - st);
                _out.Add(tok);
            }
        }
    }

    internal static class NodeExt
    {
        public static Node With(this Node n, List<Node> l) { n.L = l; return n; }
        public static Node WithA(this Node n, Node a) { n.A = a; return n; }
    }
}
