/*
 * Rewrites Access (Jet) SQL text as SQLite SQL, and also splits an outer select list and finds a
 * Windows-style path on a case-sensitive file system. ToSqlite first hides quoted literals,
 * bracketed names and #date# literals behind numbered markers. It then applies keyword regexes,
 * rewrites function calls by matching their parentheses, moves TOP to LIMIT, turns SELECT INTO
 * into CREATE TABLE AS, and puts the literals back last. Because literals stay hidden until then,
 * no step changes text inside a string or a bracketed name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Valralia.ADF.MIS.DB
{
    /// <summary>
    /// Turns the Access (Jet) SQL the program sends into SQLite SQL: TOP n, iif/isnull/len/left/right/mid,
    /// delete * from, identity/counter columns, LIKE with * and ?, #date# literals, "strings", &amp;, SELECT INTO,
    /// and Oracle's to_date('value','format') as the quoted value.
    /// </summary>
    public static class AccessSql
    {
        const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        const string AutoId = "INTEGER PRIMARY KEY AUTOINCREMENT";

        // The translation uses about twenty patterns; keep them all in the regex cache.
        static AccessSql() { if (Regex.CacheSize < 64) Regex.CacheSize = 64; }

        public static string ToSqlite(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            var lits = new List<string>();
            // From here on, commas, parentheses, & and keywords inside literals are invisible to
            // every step below; lits holds each hidden value by its marker number.
            string s = Protect(sql, lits);

            s = Regex.Replace(s, @"\bdelete\s+\*\s*from\b", "DELETE FROM", I);
            s = Regex.Replace(s, @"\bdistinctrow\b", "DISTINCT", I);
            s = Regex.Replace(s, @"\b(integer|int|long|counter|autoincrement)\s+identity\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+not\s+null)?(\s+primary\s+key)?", "\u0003", I);
            s = Regex.Replace(s, @"\bidentity\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+not\s+null)?(\s+primary\s+key)?", "\u0003", I);
            // For example, "ID counter primary key" ends as "ID INTEGER PRIMARY KEY
            // AUTOINCREMENT".
            s = Regex.Replace(s, @"\b(counter|autoincrement)\b(\s*\(\s*\d+\s*,\s*\d+\s*\))?(\s+not\s+null)?(\s+primary\s+key)?", "\u0003", I);
            s = s.Replace("\u0003", AutoId);
            s = Regex.Replace(s, @"\bnow\s*\(\s*\)", "datetime('now','localtime')", I);
            // The look-behind skips names preceded by a letter, digit, underscore or dot, such as
            // t.date() or mydate(); the renames below use the same guard.
            s = Regex.Replace(s, @"(?<![\w.])date\s*\(\s*\)", "date('now','localtime')", I);
            s = Regex.Replace(s, @"(?<![\w.])len\s*\(", "length(", I);
            s = Regex.Replace(s, @"(?<![\w.])ucase\s*\(", "upper(", I);
            s = Regex.Replace(s, @"(?<![\w.])lcase\s*\(", "lower(", I);
            s = Regex.Replace(s, @"(?<![\w.])mid\s*\(", "substr(", I);
            s = Regex.Replace(s, @"(?<![\w.])nz\s*\(", "ifnull(", I);
            // Every & left outside literals becomes the SQLite concatenation operator, with one
            // space on each side.
            s = Regex.Replace(s, @"\s*&\s*", " || ");
            // nz( is already ifnull( by now. isnull(a) with one argument becomes ((a) IS NULL),
            // and with two arguments it becomes ifnull.
            s = RewriteCall(s, "isnull", a => a.Count == 1 ? "((" + a[0] + ") IS NULL)" : "ifnull(" + string.Join(",", a) + ")");
            s = RewriteCall(s, "left", a => a.Count == 2 ? "substr(" + a[0] + ",1," + a[1] + ")" : null);
            // A negative substr start counts from the end: right(name,2) becomes
            // substr(name,-(2)), the last two characters.
            s = RewriteCall(s, "right", a => a.Count == 2 ? "substr(" + a[0] + ",-(" + a[1] + "))" : null);
            s = RewriteCall(s, "to_date", a => a.Count == 2 ? a[0] : null); // Oracle to_date('v','fmt'): the quoted value
            s = RewriteCall(s, "cstr", a => a.Count == 1 ? "CAST(" + a[0] + " AS TEXT)" : null);
            s = RewriteCall(s, "clng", a => a.Count == 1 ? "CAST(" + a[0] + " AS INTEGER)" : null);
            s = RewriteCall(s, "cint", a => a.Count == 1 ? "CAST(" + a[0] + " AS INTEGER)" : null);
            s = RewriteCall(s, "cdbl", a => a.Count == 1 ? "CAST(" + a[0] + " AS REAL)" : null);
            s = RewriteCall(s, "val", a => a.Count == 1 ? "CAST(" + a[0] + " AS REAL)" : null);
            s = Top(s);
            // The match must start the statement, and the table name may be a bracket marker:
            // select a into [t] from u ends as CREATE TABLE [t] AS SELECT a from u.
            var into = Regex.Match(s, @"^\s*select\s+(.*?)\s+into\s+([\w\[\]\u0001\u0002]+)\s+(from\b.*)$", I | RegexOptions.Singleline);
            if (into.Success)
                s = "CREATE TABLE " + into.Groups[2].Value + " AS SELECT " + into.Groups[1].Value + " " + into.Groups[3].Value;

            return Restore(s, lits);
        }

        // Replaces '..', ".." and #..# literals and [..] names with markers \u0001n\u0002.
        static string Protect(string sql, List<string> lits)
        {
            var sb = new StringBuilder();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                // A doubled quote inside is kept as one quote character; an unclosed quote takes
                // the rest of the text.
                if (c == '\'' || c == '"')
                {
                    int j = i + 1; var v = new StringBuilder();
                    while (j < sql.Length)
                    {
                        if (sql[j] == c) { if (j + 1 < sql.Length && sql[j + 1] == c) { v.Append(c); j += 2; continue; } break; }
                        v.Append(sql[j]); j++;
                    }
                    // The S or B prefix tells Restore whether to re-quote the value or put it back
                    // verbatim.
                    lits.Add("S" + v.ToString());
                    sb.Append('\u0001').Append(lits.Count - 1).Append('\u0002');
                    i = j + 1;
                }
                else if (c == '[')
                {
                    int j = sql.IndexOf(']', i);
                    if (j < 0) j = sql.Length - 1;
                    lits.Add("B" + sql.Substring(i, j - i + 1));
                    sb.Append('\u0001').Append(lits.Count - 1).Append('\u0002');
                    i = j + 1;
                }
                else if (c == '#')
                {
                    int j = sql.IndexOf('#', i + 1);
                    DateTime d;
                    // A # that does not open a readable date, including one with no closing #, is
                    // copied as an ordinary character.
                    if (j > i && TryDate(sql.Substring(i + 1, j - i - 1), out d))
                    {
                        // The date becomes a text value in a fixed sortable form, which Restore
                        // single-quotes like any string.
                        lits.Add("S" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                        sb.Append('\u0001').Append(lits.Count - 1).Append('\u0002');
                        i = j + 1;
                    }
                    else { sb.Append(c); i++; }
                }
                else { sb.Append(c); i++; }
            }
            return sb.ToString();
        }

        static bool TryDate(string s, out DateTime d)
        {
            string[] f = { "yyyy-M-d", "yyyy-M-d H:m:s", "yyyy/M/d", "yyyy/M/d H:m:s", "M/d/yyyy", "M/d/yyyy H:m:s", "M/d/yyyy h:m:s tt", "yyyy-M-d H:m", "yyyy/M/d H:m" };
            return DateTime.TryParseExact(s.Trim(), f, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
                || DateTime.TryParse(s.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
        }

        static string Restore(string s, List<string> lits)
        {
            return Regex.Replace(s, "\u0001(\\d+)\u0002", m =>
            {
                string v = lits[int.Parse(m.Groups[1].Value)];
                // Bracketed names go back exactly as written, brackets included.
                if (v[0] == 'B') return v.Substring(1);
                v = v.Substring(1);
                string before = s.Substring(0, m.Index);
                // Match indexes refer to the marker text, so the check sees the SQL right before
                // this literal. After LIKE, Access wildcards change: name like 'ab*' becomes name
                // like 'ab%', and ? becomes _.
                if (Regex.IsMatch(before, @"\blike\s*$", I)) v = v.Replace('*', '%').Replace('?', '_');
                // Single quotes inside are doubled, so a value from a double-quoted string stays
                // one literal.
                return "'" + v.Replace("'", "''") + "'";
            });
        }

        // TOP n [PERCENT] after SELECT [DISTINCT] becomes LIMIT n at the end of that select.
        static string Top(string s)
        {
            // The last match is rewritten first, so inner selects are done before outer ones and
            // earlier match positions stay valid.
            var ms = Regex.Matches(s, @"\bselect(\s+distinct)?\s+top\s+(\d+)(\s+percent)?\s+", I);
            for (int k = ms.Count - 1; k >= 0; k--)
            {
                Match m = ms[k];
                int depth = 0, end = s.Length;
                // The select ends at a ')' closing a parenthesis opened before it, at a ';'
                // outside parentheses, or at the end of the text. For example, x in (select top 1
                // id from u) becomes x in (SELECT id from u LIMIT 1).
                for (int j = m.Index + m.Length; j < s.Length; j++)
                {
                    if (s[j] == '(') depth++;
                    else if (s[j] == ')') { if (depth == 0) { end = j; break; } depth--; }
                    else if (s[j] == ';' && depth == 0) { end = j; break; }
                }
                string body = s.Substring(m.Index + m.Length, end - m.Index - m.Length);
                // With PERCENT no LIMIT is added, so the row cap is dropped.
                string limit = m.Groups[3].Success ? "" : " LIMIT " + m.Groups[2].Value;
                s = s.Substring(0, m.Index) + "SELECT" + m.Groups[1].Value + " " + body.TrimEnd() + limit + s.Substring(end);
            }
            return s;
        }

        // Rewrites name(args) calls, innermost/last first; f returns null to leave a call as it is.
        static string RewriteCall(string s, string name, Func<List<string>, string> f)
        {
            // The look-behind keeps names such as t.left( or myleft( from matching.
            var ms = Regex.Matches(s, @"(?<![\w.])" + name + @"\s*\(", I);
            // Going from the last match to the first rewrites nested calls of the same name
            // inside-out, and outer match positions stay valid. For example, left(left(a,2),1)
            // gives substr(substr(a,1,2),1,1).
            for (int k = ms.Count - 1; k >= 0; k--)
            {
                Match m = ms[k];
                int open = m.Index + m.Length - 1, depth = 0, close = -1;
                var args = new List<string>(); int argStart = open + 1;
                // The scan starts on the opening parenthesis, so depth 1 is the argument level;
                // commas inside nested calls do not split arguments.
                for (int j = open; j < s.Length; j++)
                {
                    if (s[j] == '(') depth++;
                    else if (s[j] == ')') { depth--; if (depth == 0) { close = j; break; } }
                    else if (s[j] == ',' && depth == 1) { args.Add(s.Substring(argStart, j - argStart).Trim()); argStart = j + 1; }
                }
                // Unbalanced parentheses leave this call unchanged.
                if (close < 0) continue;
                args.Add(s.Substring(argStart, close - argStart).Trim());
                string r = f(args);
                if (r != null) s = s.Substring(0, m.Index) + r + s.Substring(close + 1);
            }
            return s;
        }

        /// <summary>Expressions of the outer select list, in order (null when the list has a *).</summary>
        public static List<string> SelectList(string sql)
        {
            var lits = new List<string>();
            string s = Protect(sql, lits);
            var m = Regex.Match(s, @"^\s*select\s+(distinct\s+)?", I);
            if (!m.Success) return null;
            int depth = 0, start = m.Length; var list = new List<string>();
            for (int j = start; j < s.Length; j++)
            {
                char c = s[j];
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (depth == 0 && c == ',') { list.Add(s.Substring(start, j - start).Trim()); start = j + 1; }
                else if (depth == 0 && (j == 0 || !char.IsLetterOrDigit(s[j - 1])) && string.Compare(s, j, "from", 0, 4, true, CultureInfo.InvariantCulture) == 0
                    && (j + 4 >= s.Length || !char.IsLetterOrDigit(s[j + 4])))
                { list.Add(s.Substring(start, j - start).Trim()); return list.Exists(x => x == "*" || x.EndsWith(".*")) ? null : list; }
            }
            list.Add(s.Substring(start).Trim());
            return list.Exists(x => x == "*" || x.EndsWith(".*")) ? null : list;
        }

        /// <summary>Windows path (backslashes, any case) as a path of this machine.</summary>
        public static string LocalPath(string path)
        {
            if (string.IsNullOrEmpty(path) || Path.DirectorySeparatorChar == '\\') return path;
            string p = path.Replace('\\', '/');
            if (File.Exists(p) || Directory.Exists(p)) return p;
            string[] parts = p.Split('/');
            string cur = p.StartsWith("/") ? "/" : ".";
            // A segment that does not exist with its given case is looked up case-insensitively in
            // the folder built so far; a segment with no match is kept as written. For example,
            // Data\Tasks.MDB, with data/tasks.mdb present in the working folder, gives
            // data/tasks.mdb.
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length == 0) continue;
                string next = Path.Combine(cur, parts[i]);
                if (!File.Exists(next) && !Directory.Exists(next) && Directory.Exists(cur))
                {
                    foreach (string e in Directory.GetFileSystemEntries(cur))
                        if (string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase)) { next = e; break; }
                }
                cur = next;
            }
            // A relative result drops the ./ the walk started from.
            return p.StartsWith("/") ? cur : (cur.StartsWith("./") ? cur.Substring(2) : cur);
        }
    }
}
