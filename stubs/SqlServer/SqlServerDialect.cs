// Stand-in: rewrites the SQL Server (T-SQL) forms that the module's SQL uses into MariaDB SQL, because MariaDB stands in for SQL Server here.
//
// Token based: string literals, [bracketed] / `quoted` / "quoted" names, comments and '?' markers are
// recognised, and text inside literals is never changed. The '?' markers are numbered @p1..@pn first;
// every later rewrite works on a tree of tokens (parentheses form groups), so a marker that is moved or
// repeated keeps its @pN name. Statements that use none of the forms below come back unchanged apart
// from the marker numbering.
//
// Rewritten forms: SELECT TOP n -> LIMIT n; CONVERT / CAST -> MariaDB CAST or DATE_FORMAT forms;
// ISNULL -> IFNULL; 'alias' = expr -> expr AS `alias`; string '+' -> CONCAT; [x] -> `x`; dbo. removed;
// DELETE t WHERE -> DELETE FROM t WHERE; statements separated only by white space get ';';
// IF [NOT] EXISTS / DECLARE / BEGIN..END batches -> INSERT .. SELECT .. FROM DUAL WHERE [NOT] EXISTS, or
// one BEGIN NOT ATOMIC .. END compound statement; SQL Server type names in CREATE TABLE / ALTER TABLE.
// No user variables are used, so the connection string needs no "Allow User Variables".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn
{
    public static class SqlServerDialect
    {
        /// <summary>
        /// Numbers the positional '?' markers (outside string literals, comments, [brackets]) as @p1..@pn in order
        /// of appearance FIRST, then rewrites. The caller binds its i-th parameter (0-based) under the name
        /// "@p" + (i+1). Named markers already in the text (@FEmpID) are left as they are.
        /// </summary>
        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            int markers = 0;
            List<Node> top = Tree(Lex(sql, ref markers));
            var parser = new BatchParser(top);
            List<Statement> stmts = parser.ParseAll();
            string tail = Flat(parser.Tail);
            if (stmts.Count == 0) return Flat(top);

            bool simpleOnly = true;
            foreach (Statement s in stmts) if (s.Type != StatementKind.Simple) simpleOnly = false;
            var sb = new StringBuilder();
            if (simpleOnly)
            {
                for (int i = 0; i < stmts.Count; i++)
                {
                    Fix(stmts[i].Body);
                    sb.Append(Flat(stmts[i].Lead)).Append(Flat(stmts[i].Body));
                    if (stmts[i].Term != null) sb.Append(stmts[i].Term);
                    else if (i < stmts.Count - 1) sb.Append(';');
                }
                return sb.Append(tail).ToString();
            }

            string flat = stmts.Count == 1 ? FlatIfInsert(stmts[0]) : null;
            if (flat != null) return Flat(stmts[0].Lead) + flat + tail;

            // anything else becomes one compound statement; T-SQL @variables become its local variables
            var vars = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var decls = new StringBuilder();
            foreach (Statement s in stmts) CollectDeclares(s, vars, decls);
            var body = new StringBuilder();
            foreach (Statement s in stmts) EmitCompound(s, vars, body);
            sb.Append(Flat(stmts[0].Lead)).Append("BEGIN NOT ATOMIC\n").Append(decls).Append(body).Append("END");
            return sb.Append(tail).ToString();
        }

        // ------------------------------------------------------------------ tokens and tree

        enum TokenKind { Ws, Comment, Str, Ident, Word, Num, Var, Punct, Group }

        sealed class Node
        {
            public TokenKind Kind;
            public string Text;
            public List<Node> Kids;     // Group only: the nodes between "(" and ")"
            public bool Closed;         // Group only: the ")" was there
        }

        static readonly string[] TwoCharOps = { "<>", "!=", "<=", ">=", "||", "!<", "!>" };

        static bool IsWordChar(char c) { return char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#'; }

        static List<Node> Lex(string s, ref int marker)
        {
            var r = new List<Node>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                int st = i;
                TokenKind k;
                if (char.IsWhiteSpace(c)) { while (i < n && char.IsWhiteSpace(s[i])) i++; k = TokenKind.Ws; }
                else if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n' && s[i] != '\r') i++; k = TokenKind.Comment; }
                else if (c == '/' && i + 1 < n && s[i + 1] == '*') { i = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = i < 0 ? n : i + 2; k = TokenKind.Comment; }
                else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'')) { i = Quoted(s, c == '\'' ? i : i + 1, '\''); k = TokenKind.Str; }
                else if (c == '[') { i = Quoted(s, i, ']'); k = TokenKind.Ident; }
                else if (c == '"' || c == '`') { i = Quoted(s, i, c); k = TokenKind.Ident; }
                else if (c == '?') { i++; r.Add(new Node { Kind = TokenKind.Var, Text = "@p" + (++marker).ToString(CultureInfo.InvariantCulture) }); continue; }
                else if (c == '@') { i++; while (i < n && (s[i] == '@' || IsWordChar(s[i]))) i++; k = TokenKind.Var; }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '.' || s[i] == '_'))
                    {
                        i++;
                        if ((s[i - 1] == 'e' || s[i - 1] == 'E') && i + 1 < n && (s[i] == '+' || s[i] == '-') && char.IsDigit(s[i + 1])) i++;
                    }
                    k = TokenKind.Num;
                }
                else if (IsWordChar(c)) { while (i < n && IsWordChar(s[i])) i++; k = TokenKind.Word; }
                else { i += i + 1 < n && Array.IndexOf(TwoCharOps, s.Substring(st, 2)) >= 0 ? 2 : 1; k = TokenKind.Punct; }
                r.Add(new Node { Kind = k, Text = s.Substring(st, i - st) });
            }
            return r;
        }

        // i is at the opening quote; returns the index after the closing one (a doubled quote is an escape)
        static int Quoted(string s, int i, char close)
        {
            for (i++; i < s.Length; i++)
            {
                if (s[i] != close) continue;
                if (i + 1 < s.Length && s[i + 1] == close) { i++; continue; }
                return i + 1;
            }
            return s.Length;
        }

        static List<Node> Tree(List<Node> toks)
        {
            var root = new List<Node>();
            var lists = new Stack<List<Node>>();
            var groups = new Stack<Node>();
            List<Node> cur = root;
            foreach (Node t in toks)
            {
                if (t.Kind == TokenKind.Punct && t.Text == "(") { var g = new Node { Kind = TokenKind.Group, Text = "(", Kids = new List<Node>() }; cur.Add(g); lists.Push(cur); groups.Push(g); cur = g.Kids; }
                else if (t.Kind == TokenKind.Punct && t.Text == ")" && groups.Count > 0) { groups.Pop().Closed = true; cur = lists.Pop(); }
                else cur.Add(t);
            }
            return root;
        }

        static List<Node> Parse(string text) { int m = 0; return Tree(Lex(text, ref m)); }
        static string Flat(List<Node> l) { return Flat(l, 0, l.Count - 1); }

        static string Flat(List<Node> l, int a, int b)
        {
            var sb = new StringBuilder();
            for (int i = Math.Max(a, 0); i <= b && i < l.Count; i++)
            {
                if (l[i].Kind != TokenKind.Group) { sb.Append(l[i].Text); continue; }
                sb.Append('(').Append(Flat(l[i].Kids));
                if (l[i].Closed) sb.Append(')');
            }
            return sb.ToString();
        }

        static bool IsSignificant(Node n) { return n.Kind != TokenKind.Ws && n.Kind != TokenKind.Comment; }
        static int Next(List<Node> l, int i) { for (i++; i >= 0 && i < l.Count; i++) if (IsSignificant(l[i])) return i; return -1; }
        static int Prev(List<Node> l, int i) { for (i--; i >= 0 && i < l.Count; i--) if (IsSignificant(l[i])) return i; return -1; }
        // first significant index in [a,b], or -1
        static int First(List<Node> l, int a, int b) { int f = Next(l, a - 1); return f >= 0 && f <= b ? f : -1; }

        static bool IsWord(List<Node> l, int i, params string[] words)
        {
            if (i < 0 || i >= l.Count || l[i].Kind != TokenKind.Word) return false;
            foreach (string w in words) if (string.Equals(l[i].Text, w, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        static bool IsPunct(List<Node> l, int i, string p) { return i >= 0 && i < l.Count && l[i].Kind == TokenKind.Punct && l[i].Text == p; }
        static Node Grp(List<Node> kids) { return new Node { Kind = TokenKind.Group, Text = "(", Kids = kids, Closed = true }; }
        static void Replace(List<Node> l, int a, int b, List<Node> with) { l.RemoveRange(a, b - a + 1); l.InsertRange(a, with); }

        // the [start,end] ranges between the top-level commas of l[a..b]
        static List<int[]> Items(List<Node> l, int a, int b)
        {
            var r = new List<int[]>();
            int s = a;
            for (int i = a; i <= b; i++) if (IsPunct(l, i, ",")) { r.Add(new[] { s, i - 1 }); s = i + 1; }
            r.Add(new[] { s, b });
            return r;
        }

        // ------------------------------------------------------------------ rewrites within one statement

        static void Fix(List<Node> l)
        {
            Tokens(l);
            Concat(l);
            Converts(l);
            Aliases(l);
            Top(l, false);
            StatementFix(l);
        }

        // [x] -> `x`; dbo. removed; ISNULL( -> IFNULL(; "--comment" -> "-- comment" (MariaDB wants the space);
        // Condition, a column name in SQL Server and a reserved word in MariaDB -> `Condition`;
        // a date literal in SQL Server's default month/day/year form ('3/5/2024 [1:02:03 PM]') -> ISO form
        static readonly string[] UsDates = { "M/d/yyyy", "M/d/yyyy H:mm:ss", "M/d/yyyy h:mm:ss tt", "M/d/yyyy H:mm", "M/d/yyyy h:mm tt" };

        static void Tokens(List<Node> l)
        {
            for (int i = 0; i < l.Count; i++)
            {
                Node n = l[i];
                if (n.Kind == TokenKind.Group) { Tokens(n.Kids); continue; }
                if (n.Kind == TokenKind.Comment && n.Text.Length > 2 && n.Text[0] == '-' && !char.IsWhiteSpace(n.Text[2])) n.Text = "-- " + n.Text.Substring(2);
                if (n.Kind == TokenKind.Ident && n.Text[0] == '[')
                {
                    string inner = n.Text.Substring(1, n.Text.Length - (n.Text.EndsWith("]", StringComparison.Ordinal) ? 2 : 1)).Replace("]]", "]");
                    n.Text = "`" + inner.Replace("`", "``") + "`";
                }
                if (n.Kind == TokenKind.Word && n.Text.Equals("Condition", StringComparison.OrdinalIgnoreCase)) n.Text = "`" + n.Text + "`";
                DateTime date;
                if (n.Kind == TokenKind.Str && n.Text[0] == '\'' && n.Text.IndexOf('/') > 0 && DateTime.TryParseExact(n.Text.Substring(1, n.Text.Length - 2), UsDates, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    n.Text = "'" + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                bool dbo = (n.Kind == TokenKind.Word && n.Text.Equals("dbo", StringComparison.OrdinalIgnoreCase)) || (n.Kind == TokenKind.Ident && n.Text.Equals("`dbo`", StringComparison.OrdinalIgnoreCase));
                if (dbo && IsPunct(l, i + 1, ".") && i + 2 < l.Count && (l[i + 2].Kind == TokenKind.Word || l[i + 2].Kind == TokenKind.Ident)) { l.RemoveRange(i, 2); i--; continue; }
                int g = Next(l, i);
                // SQL Server's ISNULL gives its result the type and length of its first argument,
                // so ISNULL of a char(2) column that is null with 'abcdef' yields 'ab'; MariaDB's
                // IFNULL takes a type that fits both arguments, so here the whole second value
                // comes back.
                if (IsWord(l, i, "ISNULL") && g >= 0 && l[g].Kind == TokenKind.Group) { n.Text = "IFNULL"; l.RemoveRange(i + 1, g - i - 1); }
            }
        }

        // ---- '+' between strings -> CONCAT(...)

        static readonly HashSet<string> NotOperand = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "LIKE", "AS", "ON", "JOIN", "INNER", "LEFT", "RIGHT", "OUTER",
            "FULL", "CROSS", "WHEN", "THEN", "ELSE", "END", "IN", "IS", "BETWEEN", "UNION", "ALL", "DISTINCT", "TOP",
            "ORDER", "GROUP", "BY", "HAVING", "ASC", "DESC", "INTO", "VALUES", "SET", "UPDATE", "DELETE", "INSERT",
            "EXISTS", "ESCAPE", "IF", "BEGIN", "DECLARE", "LIMIT", "EXCEPT", "INTERSECT", "COLLATE", "ANY", "SOME"
        };

        // A chain a + b + ... (only '+') becomes CONCAT when one operand is a string: a string literal, a CONVERT or
        // CAST to a char type, or a parenthesised string. Chains with other operators or no string stay numeric.
        static void Concat(List<Node> l)
        {
            foreach (Node g in l) if (g.Kind == TokenKind.Group) Concat(g.Kids);
            for (int i = 0; i < l.Count; i++)
            {
                bool str = false, s2 = false, plusOnly = true;
                int end = IsSignificant(l[i]) ? Operand(l, i, out str) : -1;
                if (end < 0) continue;
                var ops = new List<int[]> { new[] { i, end } };
                for (int o = Next(l, end); o >= 0 && l[o].Kind == TokenKind.Punct && l[o].Text.Length == 1 && "+-*/%".IndexOf(l[o].Text[0]) >= 0; o = Next(l, end))
                {
                    int p = Next(l, o), pe = p < 0 ? -1 : Operand(l, p, out s2);
                    if (pe < 0) break;
                    plusOnly &= l[o].Text == "+";
                    str |= s2;
                    ops.Add(new[] { p, pe });
                    end = pe;
                }
                // The operand types come only from the text. Two columns or variables joined by
                // '+', with no string literal, CONCAT or char CONVERT / CAST among them, stay '+'.
                // MariaDB evaluates that as numeric addition, where SQL Server concatenates two
                // character columns.
                if (ops.Count > 1 && plusOnly && str)
                {
                    var args = new List<Node>();
                    for (int k = 0; k < ops.Count; k++)
                    {
                        if (k > 0) args.Add(new Node { Kind = TokenKind.Punct, Text = ", " });
                        args.AddRange(l.GetRange(ops[k][0], ops[k][1] - ops[k][0] + 1));
                    }
                    Node grp = Grp(args);
                    Concat(grp.Kids);   // CASE .. END operands hold tokens not yet looked at
                    Replace(l, i, end, new List<Node> { new Node { Kind = TokenKind.Word, Text = "CONCAT" }, grp });
                }
                else if (!IsWord(l, i, "CASE")) i = end;
            }
        }

        // The operand of an arithmetic chain that starts at i: its last index, or -1. str: it is a string.
        static int Operand(List<Node> l, int i, out bool str)
        {
            str = false;
            Node n = l[i];
            if (n.Kind == TokenKind.Str) { str = true; return i; }
            if (n.Kind == TokenKind.Num || n.Kind == TokenKind.Var) return i;
            if (n.Kind == TokenKind.Group)
            {
                int f = Next(n.Kids, -1), e = f < 0 ? -1 : Operand(n.Kids, f, out str);
                str &= e >= 0 && Next(n.Kids, e) < 0;
                return i;
            }
            if (n.Kind != TokenKind.Word && n.Kind != TokenKind.Ident) return -1;
            if (IsWord(l, i, "CASE"))
            {
                for (int j = i, depth = 0; j < l.Count; j++)
                    if (IsWord(l, j, "CASE")) depth++;
                    else if (IsWord(l, j, "END") && --depth == 0) return j;
                return -1;
            }
            if (n.Kind == TokenKind.Word && NotOperand.Contains(n.Text)) return -1;
            int last = i, d, m;
            while (IsPunct(l, d = Next(l, last), ".") && (m = Next(l, d)) >= 0 && (l[m].Kind == TokenKind.Word || l[m].Kind == TokenKind.Ident || IsPunct(l, m, "*"))) last = m;
            int g = Next(l, last);
            if (last != i || n.Kind != TokenKind.Word || g < 0 || l[g].Kind != TokenKind.Group) return last;
            // a function call: CONCAT, or CONVERT / CAST to a char type, gives a string
            string type, len;
            List<Node> a = l[g].Kids;
            if (IsWord(l, i, "CONCAT")) str = true;
            else if (IsWord(l, i, "CONVERT"))
            {
                List<int[]> args = Items(a, 0, a.Count - 1);
                str = args.Count >= 2 && TypeOf(a, args[0][0], args[0][1], out type, out len) && IsCharType(type);
            }
            else if (IsWord(l, i, "CAST"))
            {
                int asAt = LastAs(a);
                str = asAt >= 0 && TypeOf(a, asAt + 1, a.Count - 1, out type, out len) && IsCharType(type);
            }
            return g;
        }

        // ---- CONVERT(type, x[, style]) and CAST(x AS type)

        static void Converts(List<Node> l)
        {
            foreach (Node g in l) if (g.Kind == TokenKind.Group) Converts(g.Kids);
            for (int i = 0; i < l.Count; i++)
            {
                int gi = Next(l, i);
                if (!IsWord(l, i, "CONVERT", "CAST") || gi < 0 || l[gi].Kind != TokenKind.Group) continue;
                List<Node> a = l[gi].Kids;
                string type, len, rep = null;
                if (IsWord(l, i, "CAST"))
                {
                    int asAt = LastAs(a);
                    if (asAt >= 0 && TypeOf(a, asAt + 1, a.Count - 1, out type, out len)) rep = CastTo(a, 0, asAt - 1, type, len, null);
                }
                else
                {
                    List<int[]> args = Items(a, 0, a.Count - 1);
                    int style = -1;
                    if (args.Count == 3 && !int.TryParse(Flat(a, args[2][0], args[2][1]).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out style)) continue;
                    if (args.Count >= 2 && args.Count <= 3 && TypeOf(a, args[0][0], args[0][1], out type, out len))
                        rep = CastTo(a, args[1][0], args[1][1], type, len, args.Count == 3 ? (int?)style : null);
                }
                // Where rep stays null, the T-SQL call is left as written, although MariaDB's
                // CONVERT takes the value first and the type second. That happens for a style that
                // is no integer literal, a type CastTo does not map (such as bit or text), or a
                // char length that is no number.
                if (rep != null) Replace(l, i, gi, Parse(rep));
            }
        }

        static int LastAs(List<Node> l) { for (int i = l.Count - 1; i >= 0; i--) if (IsWord(l, i, "AS")) return i; return -1; }

        // a type written as: word [(len)], within [a,b]
        static bool TypeOf(List<Node> l, int a, int b, out string type, out string len)
        {
            type = len = null;
            int t = First(l, a, b), g = t < 0 ? -1 : Next(l, t);
            if (t < 0 || l[t].Kind != TokenKind.Word) return false;
            type = l[t].Text.ToLowerInvariant();
            if (g < 0 || g > b) return true;
            if (l[g].Kind != TokenKind.Group || First(l, g + 1, b) >= 0) return false;
            len = Flat(l[g].Kids).Trim().ToLowerInvariant();
            return true;
        }

        /// <summary>
        /// Every integer type becomes SIGNED, a 64-bit integer. So CAST(300 AS tinyint), an
        /// overflow error in SQL Server, gives 300 here. uniqueidentifier becomes CHAR(36) with no
        /// check that the text has the GUID form, a check SQL Server's conversion makes.
        /// </summary>
        static readonly Dictionary<string, string> CastTypes = new Dictionary<string, string>
        {
            { "int", "SIGNED" }, { "integer", "SIGNED" }, { "bigint", "SIGNED" }, { "smallint", "SIGNED" }, { "tinyint", "SIGNED" },
            { "money", "DECIMAL(19,4)" }, { "smallmoney", "DECIMAL(10,4)" }, { "float", "DOUBLE" }, { "real", "DOUBLE" }, { "date", "DATE" },
            { "datetime", "DATETIME(3)" }, { "smalldatetime", "DATETIME" }, { "datetime2", "DATETIME(6)" }, { "time", "TIME" },
            { "uniqueidentifier", "CHAR(36)" }
        };

        static bool IsCharType(string t) { return t == "char" || t == "nchar" || t == "varchar" || t == "nvarchar"; }

        // The MariaDB form of converting l[a..b] to a SQL Server type (style: CONVERT's third argument)
        static string CastTo(List<Node> l, int a, int b, string type, string len, int? style)
        {
            string x = Flat(l, a, b).Trim(), target;
            if (IsCharType(type))
            {
                int n = 30, fixedLen;   // 30: SQL Server's length when none is written
                if (len == "max") n = -1;
                else if (len != null && !int.TryParse(len, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) return null;
                string d = DateFormat(x, style ?? (IsDateName(l, a, b) ? 0 : -1), out fixedLen);
                if (d == null) return "CAST(" + x + " AS CHAR" + (n < 0 ? "" : "(" + n + ")") + ")";
                if (n >= 0 && n <= fixedLen) return "LEFT(" + d + ", " + n + ")";
                if (d.EndsWith(".%f')", StringComparison.Ordinal)) d = "LEFT(" + d + ", " + fixedLen + ")";
                return n > fixedLen && (type == "char" || type == "nchar") ? "RPAD(" + d + ", " + n + ", ' ')" : d;
            }
            if (type == "decimal" || type == "numeric") target = "DECIMAL(" + (len ?? "18,0") + ")";
            else if (!CastTypes.TryGetValue(type, out target)) return null;
            return "CAST(" + x + " AS " + target + ")";
        }

        // CONVERT(char, x) without a style formats a datetime with style 0. The type of x is not known here, so a
        // plain column whose name ends in "date" or "time" (h.Entrydate, h.IndueDate) is taken to be a datetime.
        static bool IsDateName(List<Node> l, int a, int b)
        {
            int last = -1;
            for (int i = First(l, a, b); i >= 0 && i <= b; i = Next(l, i))
            {
                if (IsPunct(l, i, ".")) continue;
                if ((l[i].Kind != TokenKind.Word && l[i].Kind != TokenKind.Ident) || (last >= 0 && !IsPunct(l, Prev(l, i), "."))) return false;
                last = i;
            }
            string name = last < 0 ? "" : l[last].Text.Trim('`', '"').ToLowerInvariant();
            return name.EndsWith("date", StringComparison.Ordinal) || name.EndsWith("time", StringComparison.Ordinal);
        }

        // SQL Server's date styles as DATE_FORMAT patterns (%f has 6 digits where SQL Server has 3)
        static readonly Dictionary<int, string> Styles = new Dictionary<int, string>
        {
            { 20, "%Y-%m-%d %H:%i:%s" }, { 120, "%Y-%m-%d %H:%i:%s" }, { 21, "%Y-%m-%d %H:%i:%s.%f" }, { 121, "%Y-%m-%d %H:%i:%s.%f" },
            { 25, "%Y-%m-%d %H:%i:%s.%f" }, { 23, "%Y-%m-%d" }, { 1, "%m/%d/%y" }, { 101, "%m/%d/%Y" }, { 2, "%y.%m.%d" }, { 102, "%Y.%m.%d" },
            { 3, "%d/%m/%y" }, { 103, "%d/%m/%Y" }, { 8, "%H:%i:%s" }, { 108, "%H:%i:%s" }, { 11, "%y/%m/%d" }, { 111, "%Y/%m/%d" },
            { 12, "%y%m%d" }, { 112, "%Y%m%d" }
        };

        // a date style as a MariaDB expression (null: style not handled); len: the length of SQL Server's text
        static string DateFormat(string x, int style, out int len)
        {
            string f;
            len = 19;
            if (style == 0 || style == 100)   // "Mar  5 2024  1:04PM": day and hour padded with a space
                return "CONCAT(DATE_FORMAT(" + x + ", '%b '), LPAD(DAY(" + x + "), 2, ' '), DATE_FORMAT(" + x + ", ' %Y '), LPAD(DATE_FORMAT("
                       + x + ", '%l'), 2, ' '), DATE_FORMAT(" + x + ", ':%i%p'))";
            if (!Styles.TryGetValue(style, out f)) return null;
            len = f.Length + (f.Length - f.Replace("%Y", "").Length) + (f.Contains("%f") ? 1 : 0);   // %Y: 4 characters, %f: 3
            return "DATE_FORMAT(" + x + ", '" + f + "')";
        }

        // ---- 'alias' = expr in a select list -> expr AS `alias`

        static readonly string[] SelectListEnd = { "FROM", "INTO", "WHERE", "GROUP", "HAVING", "ORDER", "UNION", "EXCEPT", "INTERSECT", "LIMIT", "FOR", "OPTION" };

        static void Aliases(List<Node> l)
        {
            foreach (Node g in l) if (g.Kind == TokenKind.Group) Aliases(g.Kids);
            for (int i = 0, a, b; i < l.Count; i++)
            {
                if (!SelectList(l, i, out a, out b)) continue;
                List<int[]> items = Items(l, a, b);
                for (int k = items.Count - 1; k >= 0; k--)
                {
                    int f = First(l, items[k][0], items[k][1]), eq = f < 0 ? -1 : Next(l, f), x = eq < 0 ? -1 : Next(l, eq);
                    if (f < 0 || l[f].Kind != TokenKind.Str || l[f].Text[0] != '\'' || !IsPunct(l, eq, "=") || x < 0 || x > items[k][1]) continue;
                    string alias = l[f].Text.Substring(1, l[f].Text.Length - 2).Replace("''", "'");
                    l.InsertRange(Prev(l, items[k][1] + 1) + 1, Parse(" AS `" + alias.Replace("`", "``") + "`"));
                    l.RemoveRange(f, x - f);
                }
            }
        }

        // when l[i] is SELECT: the range [a,b] of its select list (after DISTINCT / TOP n)
        static bool SelectList(List<Node> l, int i, out int a, out int b)
        {
            a = b = -1;
            int j = Next(l, i);
            if (!IsWord(l, i, "SELECT")) return false;
            if (IsWord(l, j, "DISTINCT", "ALL")) j = Next(l, j);
            if (IsWord(l, j, "TOP")) j = Next(l, Next(l, j));
            if (j < 0) return false;
            a = j;
            b = l.Count - 1;
            for (int k = j; k < l.Count; k++) if (IsWord(l, k, SelectListEnd) || IsPunct(l, k, ";")) { b = k - 1; break; }
            return true;
        }

        // ---- SELECT TOP n -> LIMIT n at the end of that SELECT

        static void Top(List<Node> l, bool inPredicate)
        {
            for (int i = 0; i < l.Count; i++) if (l[i].Kind == TokenKind.Group) Top(l[i].Kids, IsWord(l, Prev(l, i), "IN", "ANY", "SOME", "ALL"));
            for (int i = 0; i < l.Count; i++)
            {
                int t = Next(l, i);
                if (IsWord(l, t, "DISTINCT", "ALL")) t = Next(l, t);
                int v = IsWord(l, i, "SELECT") && IsWord(l, t, "TOP") ? Next(l, t) : -1;
                if (v < 0) continue;
                string n = l[v].Kind == TokenKind.Num ? l[v].Text : l[v].Kind == TokenKind.Group ? Flat(l[v].Kids).Trim() : null;
                int after = Next(l, v);
                // TOP n PERCENT and TOP n WITH TIES are not rewritten. The TOP stays in the text,
                // which SQL Server runs but MariaDB has no syntax for.
                if (n == null || IsWord(l, after, "PERCENT", "WITH")) continue;
                l.RemoveRange(t, (after < 0 ? l.Count : after) - t);

                bool setOp = false;
                for (int k = 0; k < l.Count; k++) setOp |= IsWord(l, k, "UNION", "EXCEPT", "INTERSECT");
                int end = l.Count;
                for (int k = i + 1; k < l.Count && end == l.Count; k++)
                    if (IsWord(l, k, "UNION", "EXCEPT", "INTERSECT") || (setOp && IsWord(l, k, "ORDER"))) end = k;
                int last = Prev(l, end);
                List<Node> limit = Parse(" LIMIT " + n);
                if (setOp)
                {
                    // one branch of a UNION: (SELECT ... LIMIT n) UNION ...; a final ORDER BY belongs to the UNION
                    var kids = l.GetRange(i, last - i + 1);
                    kids.AddRange(limit);
                    Replace(l, i, last, new List<Node> { Grp(kids) });
                    continue;
                }
                l.InsertRange(last + 1, limit);
                if (!inPredicate) continue;
                // MariaDB has no LIMIT in IN/ANY/ALL subqueries, but has it in a derived table
                string text = Flat(l).Trim();
                l.Clear();
                l.AddRange(Parse("SELECT * FROM (" + text + ") AS top_sub"));
                return;
            }
        }

        // ---- DELETE t WHERE, and SQL Server type names in CREATE TABLE / ALTER TABLE

        static void StatementFix(List<Node> l)
        {
            int f = Next(l, -1), j = Next(l, f), a = Next(l, QualifiedEnd(l, Next(l, j)));
            if (IsWord(l, f, "DELETE") && j >= 0 && (l[j].Kind == TokenKind.Ident || (l[j].Kind == TokenKind.Word && !IsWord(l, j, "FROM", "TOP"))))
            {
                int k = Next(l, QualifiedEnd(l, j));
                if (k < 0 || IsWord(l, k, "WHERE")) l.InsertRange(f + 1, Parse(" FROM"));
            }
            else if (IsWord(l, f, "CREATE") && IsWord(l, j, "TABLE") && a >= 0 && l[a].Kind == TokenKind.Group)
            {
                List<int[]> items = Items(l[a].Kids, 0, l[a].Kids.Count - 1);
                for (int k = items.Count - 1; k >= 0; k--) MapColumn(l[a].Kids, items[k][0], items[k][1]);
            }
            else if (IsWord(l, f, "ALTER") && IsWord(l, j, "TABLE") && IsWord(l, a, "ALTER") && IsWord(l, Next(l, a), "COLUMN"))
            {
                l[a].Text = "MODIFY";
                MapColumn(l, Next(l, Next(l, a)), l.Count - 1);
            }
            else if (IsWord(l, f, "ALTER") && IsWord(l, j, "TABLE") && IsWord(l, a, "ADD"))
            {
                int s = IsWord(l, Next(l, a), "COLUMN") ? Next(l, Next(l, a)) : Next(l, a);
                List<int[]> items = s < 0 ? new List<int[]>() : Items(l, s, l.Count - 1);
                for (int k = items.Count - 1; k >= 0; k--) MapColumn(l, items[k][0], items[k][1]);
            }
        }

        static int QualifiedEnd(List<Node> l, int i)
        {
            while (i >= 0 && IsPunct(l, Next(l, i), ".") && Next(l, Next(l, i)) >= 0) i = Next(l, Next(l, i));
            return i;
        }

        // "name type[(len)] ..." within [a,b]: the type becomes its MariaDB form
        static void MapColumn(List<Node> l, int a, int b)
        {
            int c = First(l, a, b), t = c < 0 ? -1 : Next(l, c), g = t < 0 ? -1 : Next(l, t);
            if (c < 0 || IsWord(l, c, "CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "INDEX", "KEY") || t < 0 || t > b || l[t].Kind != TokenKind.Word) return;
            bool hasLen = g >= 0 && g <= b && l[g].Kind == TokenKind.Group;
            string mapped = DdlType(l[t].Text.ToLowerInvariant(), hasLen ? Flat(l[g].Kids).Trim().ToLowerInvariant() : null);
            if (mapped != null) Replace(l, t, hasLen ? g : t, Parse(mapped));
        }

        /// <summary>
        /// bit becomes TINYINT(1), which stores any value from -128 to 127, whereas SQL Server's
        /// bit turns every nonzero value into 1. Setting such a column to 5 stores 1 in SQL Server
        /// and 5 here.
        /// </summary>
        static readonly Dictionary<string, string> DdlTypes = new Dictionary<string, string>
        {
            { "uniqueidentifier", "CHAR(36)" }, { "ntext", "LONGTEXT" }, { "text", "LONGTEXT" }, { "datetime", "DATETIME(3)" },
            { "smalldatetime", "DATETIME" }, { "datetime2", "DATETIME(6)" }, { "bit", "TINYINT(1)" }, { "bool", "TINYINT(1)" },
            { "boolean", "TINYINT(1)" }, { "tinyint", "TINYINT UNSIGNED" }, { "money", "DECIMAL(19,4)" }, { "smallmoney", "DECIMAL(10,4)" },
            { "image", "LONGBLOB" }, { "real", "FLOAT" }
        };

        // a SQL Server column type as MariaDB's (null: the same in both)
        static string DdlType(string type, string len)
        {
            string t;
            if (type == "nvarchar" || type == "varchar") return len == "max" ? "LONGTEXT" : "VARCHAR(" + (len ?? "1") + ")";
            if (type == "nchar") return "CHAR(" + (len ?? "1") + ")";
            if (type == "varbinary") return len == "max" ? "LONGBLOB" : null;
            return DdlTypes.TryGetValue(type, out t) ? t : null;
        }

        // ------------------------------------------------------------------ batches: IF / BEGIN..END / DECLARE

        enum StatementKind { Simple, If, Block, Declare }

        sealed class Statement
        {
            public StatementKind Type;
            public List<Node> Lead = new List<Node>();   // white space, comments and stray ';' before the statement
            public List<Node> Body = new List<Node>();   // Simple: the statement; If: the condition; Declare: the declarations
            public string Term;                          // ";" when the statement ended with one
            public Statement Then, Else;
            public List<Statement> Kids;                 // Block
        }

        sealed class BatchParser
        {
            static readonly string[] Starts =
            {
                "INSERT", "UPDATE", "DELETE", "SELECT", "SET", "IF", "BEGIN", "DECLARE", "EXEC", "EXECUTE",
                "RETURN", "PRINT", "WHILE", "CREATE", "ALTER", "DROP", "TRUNCATE"
            };

            readonly List<Node> nodes;
            int pos;
            public List<Node> Tail = new List<Node>();

            public BatchParser(List<Node> l) { nodes = l; }

            public List<Statement> ParseAll()
            {
                var r = new List<Statement>();
                for (Statement s; (s = ParseStmt(false)) != null; ) r.Add(s);
                Tail = nodes.GetRange(pos, nodes.Count - pos);
                return r;
            }

            List<Node> Trivia()
            {
                var r = new List<Node>();
                while (pos < nodes.Count && (!IsSignificant(nodes[pos]) || IsPunct(nodes, pos, ";"))) r.Add(nodes[pos++]);
                return r;
            }

            List<Node> UpToStatement()
            {
                int c = pos;
                while (pos < nodes.Count && !IsWord(nodes, pos, Starts) && !IsPunct(nodes, pos, ";")) pos++;
                return nodes.GetRange(c, pos - c);
            }

            Statement ParseStmt(bool inBlock)
            {
                int start = pos;
                var st = new Statement { Lead = Trivia() };
                if (pos >= nodes.Count || (inBlock && IsWord(nodes, pos, "END"))) { pos = start; return null; }
                if (IsWord(nodes, pos, "IF"))
                {
                    st.Type = StatementKind.If;
                    pos++;
                    st.Body = UpToStatement();
                    st.Then = ParseStmt(inBlock);
                    int save = pos;
                    Trivia();
                    if (IsWord(nodes, pos, "ELSE")) { pos++; st.Else = ParseStmt(inBlock); }
                    else pos = save;
                }
                else if (IsWord(nodes, pos, "BEGIN"))
                {
                    st.Type = StatementKind.Block;
                    st.Kids = new List<Statement>();
                    pos++;
                    for (Statement s; (s = ParseStmt(true)) != null; ) st.Kids.Add(s);
                    Trivia();
                    if (IsWord(nodes, pos, "END")) pos++;
                }
                else if (IsWord(nodes, pos, "DECLARE")) { st.Type = StatementKind.Declare; pos++; st.Body = UpToStatement(); }
                else ParseSimple(st);
                return st;
            }

            // a statement ends at ';' or where the next one starts (T-SQL needs no ';' between statements)
            void ParseSimple(Statement st)
            {
                string kind = nodes[pos].Kind == TokenKind.Word ? nodes[pos].Text.ToUpperInvariant() : "";
                bool ddl = kind == "CREATE" || kind == "ALTER" || kind == "DROP", hasSource = false;
                int c = pos, caseDepth = 0, lastSig = pos;
                for (pos++; pos < nodes.Count; pos++)
                {
                    if (IsPunct(nodes, pos, ";")) { st.Term = ";"; st.Body = nodes.GetRange(c, pos - c); pos++; return; }
                    if (!IsSignificant(nodes[pos])) continue;
                    if (!ddl && nodes[pos].Kind == TokenKind.Word && StartsNext(kind, ref caseDepth, ref hasSource, lastSig)) break;
                    lastSig = pos;
                }
                st.Body = nodes.GetRange(c, lastSig - c + 1);
                pos = lastSig + 1;
            }

            bool StartsNext(string kind, ref int caseDepth, ref bool hasSource, int prevSig)
            {
                string w = nodes[pos].Text.ToUpperInvariant();
                switch (w)
                {
                    case "CASE": caseDepth++; return false;
                    case "END": if (caseDepth == 0) return true; caseDepth--; return false;
                    case "ELSE": return caseDepth == 0;
                    case "SET": return kind != "UPDATE";
                    case "VALUES": hasSource = true; return false;
                    case "SELECT":
                        if (IsWord(nodes, prevSig, "UNION", "ALL", "EXCEPT", "INTERSECT")) return false;
                        if (kind != "INSERT") return true;
                        bool had = hasSource;   // INSERT .. SELECT continues the INSERT
                        hasSource = true;
                        return had;
                    default: return Array.IndexOf(Starts, w) >= 0;
                }
            }
        }

        // IF [NOT] EXISTS (q) INSERT ... VALUES (v)  ->  INSERT ... SELECT v FROM DUAL WHERE [NOT] EXISTS (q)
        static string FlatIfInsert(Statement s)
        {
            if (s.Type != StatementKind.If || s.Else != null || s.Then == null || s.Then.Type != StatementKind.Simple) return null;
            List<Node> cond = s.Body, ins = s.Then.Body;
            int e = IsWord(cond, Next(cond, -1), "NOT") ? Next(cond, Next(cond, -1)) : Next(cond, -1), q = Next(cond, e);
            if (!IsWord(cond, e, "EXISTS") || q < 0 || cond[q].Kind != TokenKind.Group || Next(cond, q) >= 0 || !IsWord(ins, Next(ins, -1), "INSERT")) return null;
            int v = ins.FindIndex(n => n.Kind == TokenKind.Word && n.Text.Equals("VALUES", StringComparison.OrdinalIgnoreCase)), g = Next(ins, v);
            if (v < 0 || g < 0 || ins[g].Kind != TokenKind.Group || Next(ins, g) >= 0) return null;
            Fix(cond);
            Fix(ins);
            v = ins.FindIndex(n => n.Kind == TokenKind.Word && n.Text.Equals("VALUES", StringComparison.OrdinalIgnoreCase));
            g = Next(ins, v);
            return Flat(ins, 0, v - 1) + "SELECT " + Flat(ins[g].Kids).Trim() + " FROM DUAL WHERE " + Flat(cond).Trim() + (s.Then.Term ?? "");
        }

        // DECLARE @v type: a local variable named `@v` (quoted, so no column can clash), declared at the top
        static void CollectDeclares(Statement s, Dictionary<string, string> vars, StringBuilder decls)
        {
            if (s == null) return;
            if (s.Type == StatementKind.If) { CollectDeclares(s.Then, vars, decls); CollectDeclares(s.Else, vars, decls); }
            if (s.Type == StatementKind.Block) foreach (Statement k in s.Kids) CollectDeclares(k, vars, decls);
            if (s.Type != StatementKind.Declare) return;
            List<Node> l = s.Body;
            foreach (int[] it in Items(l, 0, l.Count - 1))
            {
                int v = First(l, it[0], it[1]), t = IsWord(l, Next(l, v), "AS") ? Next(l, Next(l, v)) : Next(l, v), g = Next(l, t);
                if (v < 0 || l[v].Kind != TokenKind.Var || t < 0 || t > it[1] || l[t].Kind != TokenKind.Word) continue;
                bool hasLen = g >= 0 && g <= it[1] && l[g].Kind == TokenKind.Group;
                string type = DdlType(l[t].Text.ToLowerInvariant(), hasLen ? Flat(l[g].Kids).Trim().ToLowerInvariant() : null) ?? Flat(l, t, hasLen ? g : t);
                int eq = l.FindIndex(t, it[1] - t + 1, n => n.Kind == TokenKind.Punct && n.Text == "=");   // DECLARE @v type = value
                List<Node> init = eq < 0 ? Parse("NULL") : l.GetRange(eq + 1, it[1] - eq);
                Fix(init);
                Rename(init, vars);
                vars[l[v].Text] = "`" + l[v].Text + "`";
                // All declarations are hoisted to the head of the compound statement, and MariaDB
                // evaluates each DEFAULT there, before any other statement runs. T-SQL's DECLARE
                // @v type = value is evaluated where it stands. So an initializer that reads a
                // table an earlier statement changed sees the table as it was before that change.
                decls.Append("DECLARE ").Append(vars[l[v].Text]).Append(' ').Append(type).Append(" DEFAULT ").Append(Flat(init).Trim()).Append(";\n");
            }
        }

        static void EmitCompound(Statement s, Dictionary<string, string> vars, StringBuilder sb)
        {
            if (s == null) return;
            if (s.Type == StatementKind.Block) foreach (Statement k in s.Kids) EmitCompound(k, vars, sb);
            if (s.Type == StatementKind.Simple)
            {
                Fix(s.Body);
                SelectAssign(s.Body, vars);
                Rename(s.Body, vars);
                string text = Flat(s.Body).Trim();
                if (text.Length > 0) sb.Append(text).Append(";\n");
            }
            if (s.Type == StatementKind.If)
            {
                Fix(s.Body);
                Rename(s.Body, vars);
                sb.Append("IF ").Append(Flat(s.Body).Trim()).Append(" THEN\n");
                EmitCompound(s.Then, vars, sb);
                if (s.Else != null) { sb.Append("ELSE\n"); EmitCompound(s.Else, vars, sb); }
                sb.Append("END IF;\n");
            }
        }

        // SELECT @v = expr, ... FROM ...  ->  SELECT expr, ... INTO `@v`, ... FROM ... LIMIT 1
        // (T-SQL keeps the last row's value and leaves @v as it was when no row comes back; SELECT .. INTO
        // leaves it as it was too, and LIMIT 1 keeps it from failing on several rows.)
        static void SelectAssign(List<Node> l, Dictionary<string, string> vars)
        {
            int a, b;
            if (!SelectList(l, Next(l, -1), out a, out b)) return;
            List<int[]> items = Items(l, a, b);
            foreach (int[] it in items)
            {
                int v = First(l, it[0], it[1]), eq = v < 0 ? -1 : Next(l, v), x = eq < 0 ? -1 : Next(l, eq);
                if (v < 0 || l[v].Kind != TokenKind.Var || !vars.ContainsKey(l[v].Text) || !IsPunct(l, eq, "=") || x < 0 || x > it[1]) return;
            }
            var targets = new List<string>();
            for (int k = items.Count - 1; k >= 0; k--)
            {
                int v = First(l, items[k][0], items[k][1]), x = Next(l, Next(l, v));
                targets.Insert(0, vars[l[v].Text]);
                l.RemoveRange(v, x - v);
                b -= x - v;
            }
            l.InsertRange(b + 1, Parse(" INTO " + string.Join(", ", targets.ToArray()) + " "));
            // With several rows, the value kept is from the first row MariaDB returns, not the
            // last as in SQL Server. When the statement already holds a LIMIT at its top level, no
            // LIMIT 1 is added. A LIMIT above 1 there still lets SELECT .. INTO fail on several
            // rows, where SQL Server just assigns.
            if (!l.Exists(n => n.Kind == TokenKind.Word && n.Text.Equals("LIMIT", StringComparison.OrdinalIgnoreCase))) l.AddRange(Parse(" LIMIT 1"));
        }

        static void Rename(List<Node> l, Dictionary<string, string> vars)
        {
            string local;
            foreach (Node n in l)
                if (n.Kind == TokenKind.Group) Rename(n.Kids, vars);
                else if (n.Kind == TokenKind.Var && vars.TryGetValue(n.Text, out local)) { n.Kind = TokenKind.Ident; n.Text = local; }
        }
    }
}
