// Stand-in for SQL Server (not the real product): the T-SQL that the project sends, said again for MariaDB.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

public sealed record Step(string Sql, string Condition);

public static class TSql
{
    enum T { Space, Str, Ident, Quoted, Num, Punct }

    sealed record Tok(T Kind, string Text)
    {
        public bool Is(string word) => (Kind == T.Ident || Kind == T.Punct) && Text.Equals(word, StringComparison.OrdinalIgnoreCase);
    }

    static List<Tok> Tokenize(string sql)
    {
        var list = new List<Tok>();
        int i = 0;
        while (i < sql.Length)
        {
            char c = sql[i];
            int start = i;
            if (char.IsWhiteSpace(c)) { while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++; list.Add(new Tok(T.Space, sql[start..i])); }
            else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-') { while (i < sql.Length && sql[i] != '\n') i++; list.Add(new Tok(T.Space, " ")); }
            else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*') { int e = sql.IndexOf("*/", i + 2); i = e < 0 ? sql.Length : e + 2; list.Add(new Tok(T.Space, " ")); }
            else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
            {
                i = c == '\'' ? i + 1 : i + 2;
                while (i < sql.Length) { if (sql[i] == '\'') { if (i + 1 < sql.Length && sql[i + 1] == '\'') i += 2; else break; } else i++; }
                i++;
                list.Add(new Tok(T.Str, sql[start..Math.Min(i, sql.Length)]));
            }
            else if (c == '[') { int e = sql.IndexOf(']', i); i = e < 0 ? sql.Length : e + 1; list.Add(new Tok(T.Quoted, "`" + sql[(start + 1)..(i - 1)].Replace("`", "``") + "`")); }
            else if (c == '`') { int e = sql.IndexOf('`', i + 1); i = e < 0 ? sql.Length : e + 1; list.Add(new Tok(T.Quoted, sql[start..i])); }
            else if (char.IsDigit(c)) { while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++; list.Add(new Tok(T.Num, sql[start..i])); }
            else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#') { while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++; list.Add(new Tok(T.Ident, sql[start..i])); }
            else if ((c == '<' || c == '>' || c == '!') && i + 1 < sql.Length && (sql[i + 1] == '=' || sql[i + 1] == '>')) { i += 2; list.Add(new Tok(T.Punct, sql[start..i])); }
            else { i++; list.Add(new Tok(T.Punct, c.ToString())); }
        }
        return list;
    }

    static string Join(IEnumerable<Tok> tokens) => string.Concat(tokens.Select(t => t.Text));

    /// <summary>The statements of a batch, split at semicolons outside literals.</summary>
    public static List<string> Split(string sql)
    {
        var result = new List<string>();
        var current = new List<Tok>();
        foreach (var t in Tokenize(sql).Append(new Tok(T.Punct, ";")))
        {
            if (t.Is(";"))
            {
                if (current.Any(x => x.Kind != T.Space)) result.Add(Join(current).Trim());
                current.Clear();
            }
            else current.Add(t);
        }
        return result;
    }

    static int Next(List<Tok> t, int i) { i++; while (i < t.Count && t[i].Kind == T.Space) i++; return i; }
    static int Prev(List<Tok> t, int i) { i--; while (i >= 0 && t[i].Kind == T.Space) i--; return i; }

    static int Close(List<Tok> t, int open)
    {
        int depth = 0;
        for (int i = open; i < t.Count; i++)
        {
            if (t[i].Is("(")) depth++;
            else if (t[i].Is(")") && --depth == 0) return i;
        }
        return t.Count - 1;
    }

    static int Open(List<Tok> t, int close)
    {
        int depth = 0;
        for (int i = close; i >= 0; i--)
        {
            if (t[i].Is(")")) depth++;
            else if (t[i].Is("(") && --depth == 0) return i;
        }
        return 0;
    }

    static List<string> Args(List<Tok> t, int open, int close)
    {
        var args = new List<string>();
        int depth = 0, start = open + 1;
        for (int i = open + 1; i < close; i++)
        {
            if (t[i].Is("(")) depth++;
            else if (t[i].Is(")")) depth--;
            else if (t[i].Is(",") && depth == 0) { args.Add(Join(t.GetRange(start, i - start)).Trim()); start = i + 1; }
        }
        args.Add(Join(t.GetRange(start, close - start)).Trim());
        return args;
    }

    static string Replace(List<Tok> t, int from, int to, string text) =>
        Join(t.Take(from)) + text + Join(t.Skip(to + 1));

    static readonly Dictionary<string, string> Views = new(StringComparer.OrdinalIgnoreCase)
    {
        ["columns"] = "(SELECT * FROM information_schema.`COLUMNS` WHERE TABLE_SCHEMA=DATABASE())",
        ["key_column_usage"] = "(SELECT * FROM information_schema.`KEY_COLUMN_USAGE` WHERE TABLE_SCHEMA=DATABASE())",
        ["table_constraints"] = "(SELECT * FROM information_schema.`TABLE_CONSTRAINTS` WHERE TABLE_SCHEMA=DATABASE())",
        ["databases"] = "(SELECT SCHEMA_NAME AS name FROM information_schema.`SCHEMATA`)",
        ["server_principals"] = "(SELECT DISTINCT `User` AS name FROM mysql.`user`)",
        ["database_principals"] = "(SELECT DISTINCT `User` AS name FROM mysql.`db` WHERE `Db`=DATABASE())",
    };

    static readonly HashSet<string> Clauses = new(StringComparer.OrdinalIgnoreCase) { "WHERE", "ORDER", "GROUP", "INNER", "LEFT", "RIGHT", "JOIN", "ON", "UNION" };

    static readonly HashSet<string> Reserved = new(StringComparer.OrdinalIgnoreCase) { "Keys" };

    // One rewrite at the first place that needs it; null when the text is MariaDB's already.
    static string RewriteOnce(string sql)
    {
        var t = Tokenize(sql);
        for (int i = 0; i < t.Count; i++)
        {
            var tok = t[i];
            if (tok.Kind != T.Ident) continue;
            int n = Next(t, i);
            bool call = n < t.Count && t[n].Is("(");
            string word = tok.Text.ToUpperInvariant();

            if (Reserved.Contains(tok.Text) && !call) return Replace(t, i, i, "`" + tok.Text + "`");
            if (call && word == "GETDATE") return Replace(t, i, Close(t, n), "NOW()");
            if (call && word == "IDENT_CURRENT")
            {
                int c = Close(t, n);
                return Replace(t, i, c, "(SELECT AUTO_INCREMENT-1 FROM information_schema.`TABLES` WHERE TABLE_SCHEMA=DATABASE() AND TABLE_NAME=" + Args(t, n, c)[0] + ")");
            }
            if (call && word == "SCOPE_IDENTITY") return Replace(t, i, Close(t, n), "LAST_INSERT_ID()");
            // Only the day unit becomes a TO_DAYS difference; SQL Server's DATEDIFF accepts other
            // units too, and those are passed on to MariaDB unchanged.
            if (call && word == "DATEDIFF")
            {
                int c = Close(t, n);
                var a = Args(t, n, c);
                if (a.Count == 3 && a[0].Equals("day", StringComparison.OrdinalIgnoreCase))
                    return Replace(t, i, c, $"(TO_DAYS({a[2]})-TO_DAYS({a[1]}))");
            }
            // Only style 102 is mapped, to yyyy.mm.dd as SQL Server formats it; any other style is
            // passed on as written.
            if (call && word == "CONVERT")
            {
                int c = Close(t, n);
                var a = Args(t, n, c);
                if (a.Count == 3 && a[2] == "102") return Replace(t, i, c, $"DATE_FORMAT({a[1]},'%Y.%m.%d')");
            }
            if (call && word == "IDENTITY") return Replace(t, i, Close(t, n), "AUTO_INCREMENT");
            if ((word == "INFORMATION_SCHEMA" || word == "SYS") && n < t.Count && t[n].Is("."))
            {
                int v = Next(t, n);
                if (v < t.Count && Views.TryGetValue(t[v].Text, out string view))
                {
                    int a = Next(t, v);
                    bool aliased = a < t.Count && t[a].Kind == T.Ident && !Clauses.Contains(t[a].Text);
                    return Replace(t, i, v, aliased ? view : view + " AS `" + t[v].Text + "`");
                }
            }
            if (word == "SELECT" && n < t.Count && t[n].Is("TOP"))
            {
                int c = Next(t, n), end = c;
                string count = t[c].Text;
                if (t[c].Is("(")) { end = Close(t, c); count = Join(t.GetRange(c + 1, end - c - 1)); }
                int depth = 0, stop = end + 1;
                for (; stop < t.Count; stop++)
                {
                    if (t[stop].Is("(")) depth++;
                    else if (t[stop].Is(")") && --depth < 0) break;
                }
                return Join(t.Take(n)) + Join(t.Skip(end + 1).Take(stop - end - 1)).TrimEnd() + " LIMIT " + count.Trim() + " " + Join(t.Skip(stop));
            }
        }
        // '+' joining strings: a chain of operands with a string literal among them.
        for (int i = 0; i < t.Count; i++)
        {
            if (!t[i].Is("+")) continue;
            int first = i, last = i;
            var operands = new List<(int From, int To)>();
            int p = i;
            while (true)
            {
                int e = Prev(t, p), s = e;
                if (e < 0) break;
                if (t[e].Is(")")) { s = Open(t, e); int f = Prev(t, s); if (f >= 0 && t[f].Kind == T.Ident) s = f; }
                while (s >= 2 && t[s - 1].Is(".") && (t[s - 2].Kind == T.Ident || t[s - 2].Kind == T.Quoted)) s -= 2;
                operands.Insert(0, (s, e));
                first = s;
                int before = Prev(t, s);
                if (before >= 0 && t[before].Is("+")) p = before; else break;
            }
            p = i;
            while (true)
            {
                int s = Next(t, p), e = s;
                if (s >= t.Count) break;
                if (t[s].Kind == T.Ident && Next(t, s) < t.Count && t[Next(t, s)].Is("(")) e = Close(t, Next(t, s));
                else if (t[s].Is("(")) e = Close(t, s);
                while (e + 2 < t.Count && t[e + 1].Is(".") && (t[e + 2].Kind == T.Ident || t[e + 2].Kind == T.Quoted)) e += 2;
                operands.Add((s, e));
                last = e;
                int after = Next(t, e);
                if (after < t.Count && t[after].Is("+")) p = after; else break;
            }
            if (operands.Any(o => o.From == o.To && t[o.From].Kind == T.Str))
                return Replace(t, first, last, "CONCAT(" + string.Join(",", operands.Select(o => Join(t.GetRange(o.From, o.To - o.From + 1)).Trim())) + ")");
        }
        return null;
    }

    public static string Expression(string sql)
    {
        for (string next; (next = RewriteOnce(sql)) != null;) sql = next;
        return sql;
    }

    static string Name(string quoted) => quoted.Trim().Trim('`').Replace("'", "''");

    /// <summary>One T-SQL statement as MariaDB statements; a step with a Condition runs the rest only when it is not 0.</summary>
    public static List<Step> Translate(string statement)
    {
        var steps = new List<Step>();
        var t = Tokenize(statement);
        int first = t.FindIndex(x => x.Kind != T.Space);
        if (first >= 0 && t[first].Is("IF"))
        {
            int n = Next(t, first);
            if (t[n].Is("EXISTS"))
            {
                int open = Next(t, n), close = Close(t, open);
                steps.Add(new Step(null, "SELECT EXISTS" + Expression(Join(t.GetRange(open, close - open + 1)))));
                statement = Join(t.Skip(close + 1)).Trim();
            }
        }
        string sql = Expression(statement);
        Match m;
        // Logins and users both become MariaDB accounts at host '%', unlike SQL Server, where a
        // login and a database user are separate objects. DROP USER here only revokes privileges
        // and keeps the account. CREATE USER FOR LOGIN only grants USAGE. sp_addrolemember ignores
        // the role named in its first argument and grants ALL PRIVILEGES.
        if ((m = Regex.Match(sql, @"^\s*CREATE\s+LOGIN\s+(\S+)\s+WITH\s+PASSWORD\s*=\s*N?'((?:[^']|'')*)'", RegexOptions.IgnoreCase)).Success)
            sql = $"CREATE USER '{Name(m.Groups[1].Value)}'@'%' IDENTIFIED BY '{m.Groups[2].Value}'";
        else if ((m = Regex.Match(sql, @"^\s*DROP\s+LOGIN\s+(\S+)\s*$", RegexOptions.IgnoreCase)).Success)
            sql = $"DROP USER '{Name(m.Groups[1].Value)}'@'%'";
        else if ((m = Regex.Match(sql, @"^\s*DROP\s+USER\s+(\S+)\s*$", RegexOptions.IgnoreCase)).Success)
            sql = $"REVOKE ALL PRIVILEGES ON * FROM '{Name(m.Groups[1].Value)}'@'%'";
        else if ((m = Regex.Match(sql, @"^\s*CREATE\s+USER\s+(\S+)\s+FOR\s+LOGIN\s+(\S+)\s*$", RegexOptions.IgnoreCase)).Success)
            sql = $"GRANT USAGE ON * TO '{Name(m.Groups[2].Value)}'@'%'";
        else if ((m = Regex.Match(sql, @"^\s*EXEC(?:UTE)?\s+sp_addrolemember\s+N?'([^']*)'\s*,\s*N?'((?:[^']|'')*)'\s*$", RegexOptions.IgnoreCase)).Success)
            sql = $"GRANT ALL PRIVILEGES ON * TO '{m.Groups[2].Value}'@'%'";
        steps.Add(new Step(sql, null));
        return steps;
    }
}
