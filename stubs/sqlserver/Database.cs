// Stand-in for Microsoft SQL Server: the SQLite database behind it, and the translation of the SQL Server
// constructs that the site's own statements use (Top, Getdate also as a column's default, Datediff, DatePart, Patindex,
// Select ... into #t, several statements in one batch, date literals as DateTime.ToString() writes them).
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

enum ColumnType { Int, BigInt, Bit, Float, DateTime, Text, LongText }

class Column
{
	public string Name;
	public ColumnType Type;
}

class Result
{
	public List<Column> Columns;
	public List<object[]> Rows;
	public ushort Command;
	public long Affected;
}

class Database
{
	readonly SqliteConnection connection;
	static readonly Regex UsDate = new Regex(@"^(\d{1,2})/(\d{1,2})/(\d{4})(?: (\d{1,2}):(\d{2})(?::(\d{2}))?(?: ?([AP]M))?)?$", RegexOptions.IgnoreCase);
	static readonly Regex YearFirstDate = new Regex(@"^(\d{4})[/-](\d{1,2})[/-](\d{1,2})(?:[ T](\d{1,2}):(\d{2})(?::(\d{2}))?(?:\.\d+)?(?: ?([AP]M))?)?$", RegexOptions.IgnoreCase);
	static readonly HashSet<string> StatementStart = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "select", "insert", "update", "delete", "drop", "create" };

	public Database(string schema)
	{
		// One in-memory database on one connection serves every client. Temp tables made by
		// Select-into therefore outlive the request and are visible to all clients. In SQL Server,
		// a #table belongs to its session and is dropped when the session ends.
		connection = new SqliteConnection("Data Source=:memory:");
		connection.Open();
		// getdate here returns text to whole seconds, while SQL Server's GETDATE returns a
		// datetime that keeps fractions of a second.
		connection.CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
		connection.CreateFunction("datediff", (string unit, string a, string b) => DateDiff(unit, a, b));
		connection.CreateFunction("datepart", (string unit, string d) => DatePart(unit, d));
		connection.CreateFunction("patindex", (string pattern, string s) => PatIndex(pattern, s));
		Execute(schema, new Dictionary<string, object>(), out string error);
		if (error != null) throw new InvalidOperationException("schema: " + error);
	}

	public List<Result> Execute(string sql, Dictionary<string, object> parameters, out string error)
	{
		var results = new List<Result>();
		error = null;
		lock (connection)
		{
			foreach (string statement in Translate(sql))
			{
				try
				{
					results.Add(Run(statement, parameters));
				}
				catch (Exception e) when (e is SqliteException || e is FormatException || e is InvalidOperationException)
				{
					error = e.Message;
					Console.WriteLine("error: " + e.Message + " in: " + statement);
					break;
				}
			}
		}
		return results;
	}

	Result Run(string statement, Dictionary<string, object> parameters)
	{
		using var command = connection.CreateCommand();
		command.CommandText = statement;
		foreach (var p in parameters)
			if (statement.Contains(p.Key, StringComparison.OrdinalIgnoreCase))
				command.Parameters.AddWithValue(p.Key, p.Value is string s ? DateLiteral(s) ?? s : p.Value ?? DBNull.Value);
		using var reader = command.ExecuteReader();
		if (reader.FieldCount == 0)
		{
			string verb = statement.TrimStart().Split(' ')[0].ToLowerInvariant();
			ushort code = verb switch { "insert" => 0xC3, "update" => 0xC5, "delete" => 0xC4, _ => 0 };
			return new Result { Command = code, Affected = reader.RecordsAffected };
		}
		var result = new Result { Columns = new List<Column>(), Rows = new List<object[]>() };
		var declared = new string[reader.FieldCount];
		for (int i = 0; i < reader.FieldCount; i++)
		{
			result.Columns.Add(new Column { Name = reader.GetName(i) });
			declared[i] = Declared(reader, i);
		}
		while (reader.Read())
		{
			var row = new object[reader.FieldCount];
			for (int i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
			result.Rows.Add(row);
		}
		for (int i = 0; i < result.Columns.Count; i++)
			result.Columns[i].Type = TypeOf(declared[i], result.Rows.Select(r => r[i]).Where(v => v != null).ToList());
		foreach (var row in result.Rows)
			for (int i = 0; i < row.Length; i++)
				if (result.Columns[i].Type == ColumnType.DateTime && row[i] != null)
					row[i] = DateTime.TryParse(Convert.ToString(row[i]), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
		return result;
	}

	// The declared type of a table column, or null for an expression.
	static string Declared(SqliteDataReader reader, int i)
	{
		try
		{
			string name = reader.GetDataTypeName(i);
			return name is "INTEGER" or "REAL" or "TEXT" or "BLOB" or "" ? null : name.ToLowerInvariant();
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// For an expression column, the type is guessed from the returned values. An expression with
	/// no rows or only nulls therefore comes back as text, whereas SQL Server reports the
	/// expression's own type.
	/// </summary>
	static ColumnType TypeOf(string declared, List<object> values)
	{
		bool fitsInt = values.All(v => v is not long l || (l >= int.MinValue && l <= int.MaxValue));
		bool longText = values.Any(v => v is string s && s.Length > 4000);
		if (declared != null)
		{
			if (declared.Contains("bigint")) return ColumnType.BigInt;
			if (declared.Contains("bit")) return ColumnType.Bit;
			if (declared.Contains("int")) return fitsInt ? ColumnType.Int : ColumnType.BigInt;
			if (declared.Contains("date") || declared.Contains("time")) return ColumnType.DateTime;
			if (declared.Contains("float") || declared.Contains("real") || declared.Contains("decimal") || declared.Contains("numeric") || declared.Contains("money")) return ColumnType.Float;
			return longText ? ColumnType.LongText : ColumnType.Text;
		}
		if (values.Count > 0 && values.All(v => v is long)) return fitsInt ? ColumnType.Int : ColumnType.BigInt;
		if (values.Count > 0 && values.All(v => v is long || v is double)) return ColumnType.Float;
		return longText ? ColumnType.LongText : ColumnType.Text;
	}

	#region Translation
	// Splits a batch into statements and rewrites each for SQLite.
	public static List<string> Translate(string sql)
	{
		var tokens = Tokenize(sql);
		for (int i = 0; i < tokens.Count; i++)
		{
			string t = tokens[i];
			if (t == "N" && i + 1 < tokens.Count && tokens[i + 1].StartsWith("'"))
				tokens[i] = "";
			else if (t.StartsWith("'") && DateLiteral(Unquote(t)) is string iso)
				tokens[i] = "'" + iso + "'";
			else if (t.StartsWith("#"))
				tokens[i] = "tmp_" + t.Substring(1);
			else if (t.StartsWith("["))
				tokens[i] = "\"" + t.Substring(1, t.Length - 2) + "\"";
			else if ((Is(t, "datediff") || Is(t, "datepart")) && Next(tokens, i) is int open && tokens[open] == "(" && Next(tokens, open) is int unit)
				tokens[unit] = "'" + tokens[unit].ToLowerInvariant() + "'";
		}
		var statements = new List<string>();
		foreach (var statement in Split(tokens))
		{
			LimitTop(statement);
			SelectInto(statement);
			string text = string.Concat(statement).Trim();
			if (text.StartsWith("create table", StringComparison.OrdinalIgnoreCase))
			{
				text = Regex.Replace(text, @"\bint\s+identity\s*\(\s*\d+\s*,\s*\d+\s*\)\s+primary\s+key", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
				// SQLite's NOCASE folds only ASCII letters, unlike a case-insensitive SQL Server
				// collation, which also folds accented and other non-ASCII letters.
				text = Regex.Replace(text, @"\b(n?varchar|n?char|n?text)\b(\s*\(\s*(\d+|max)\s*\))?", "$0 COLLATE NOCASE", RegexOptions.IgnoreCase);
				text = Regex.Replace(text, @"\bdefault\s+getdate\s*\(\s*\)", "DEFAULT (getdate())", RegexOptions.IgnoreCase);
			}
			if (text.Length > 0) statements.Add(text);
		}
		return statements;
	}

	static List<string> Tokenize(string sql)
	{
		var tokens = new List<string>();
		int i = 0;
		while (i < sql.Length)
		{
			int start = i;
			char c = sql[i];
			if (c == '\'')
			{
				i++;
				while (i < sql.Length && !(sql[i] == '\'' && (i + 1 >= sql.Length || sql[i + 1] != '\''))) i += sql[i] == '\'' ? 2 : 1;
				i++;
			}
			else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
				while (i < sql.Length && sql[i] != '\n') i++;
			else if (c == '[')
				while (i < sql.Length && sql[i++] != ']') { }
			else if (char.IsWhiteSpace(c))
				while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
			else if (char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#')
			{
				i++;
				while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '.' && char.IsDigit(c))) i++;
			}
			else
				i++;
			string token = sql.Substring(start, Math.Min(i, sql.Length) - start);
			tokens.Add(token.StartsWith("--") ? " " : token);
		}
		return tokens;
	}

	static bool Is(string token, string word) => string.Equals(token, word, StringComparison.OrdinalIgnoreCase);

	static bool Blank(string token) => token.Length == 0 || string.IsNullOrWhiteSpace(token);

	static int? Next(List<string> tokens, int i)
	{
		for (int j = i + 1; j < tokens.Count; j++) if (!Blank(tokens[j])) return j;
		return null;
	}

	static string Unquote(string literal) => literal.Length >= 2 ? literal.Substring(1, literal.Length - 2).Replace("''", "'") : literal;

	// Statements follow one another with no semicolon: a new one starts at Select, Insert, Update,
	// Delete, Drop or Create outside parentheses, unless a Union joins the selects or an Insert takes them.
	static List<List<string>> Split(List<string> tokens)
	{
		var statements = new List<List<string>> { new List<string>() };
		int depth = 0;
		string previous = null;
		foreach (string t in tokens)
		{
			var current = statements[^1];
			if (t == "(") depth++;
			if (t == ")") depth--;
			if (t == ";") { statements.Add(new List<string>()); previous = null; continue; }
			if (depth == 0 && StatementStart.Contains(t) && previous != null
				&& !(Is(previous, "union") || Is(previous, "all") || Is(previous, "except") || Is(previous, "intersect"))
				&& !(Is(t, "select") && current.FirstOrDefault(x => !Blank(x)) is string first && Is(first, "insert")))
			{
				statements.Add(current = new List<string>());
			}
			current.Add(t);
			if (!Blank(t)) previous = t;
		}
		return statements;
	}

	// Select Top n ... becomes Select ... LIMIT n at the end of the same parenthesis level.
	static void LimitTop(List<string> tokens)
	{
		for (int i = 0; i < tokens.Count; i++)
		{
			if (!Is(tokens[i], "top")) continue;
			int? before = null;
			for (int j = i - 1; j >= 0; j--) if (!Blank(tokens[j])) { before = j; break; }
			if (before == null || !(Is(tokens[before.Value], "select") || Is(tokens[before.Value], "distinct"))) continue;
			int? count = Next(tokens, i);
			if (count == null || !long.TryParse(tokens[count.Value], out long n)) continue;
			tokens[i] = ""; tokens[count.Value] = "";
			int depth = 0, end = tokens.Count;
			for (int j = count.Value + 1; j < tokens.Count; j++)
			{
				if (tokens[j] == "(") depth++;
				if (tokens[j] == ")" && --depth < 0) { end = j; break; }
			}
			tokens.Insert(end, " LIMIT " + n + " ");
		}
	}

	// Select ... into #t From ... becomes Create Temp Table tmp_t As Select ... From ...
	static void SelectInto(List<string> tokens)
	{
		int? first = Next(tokens, -1);
		if (first == null || !Is(tokens[first.Value], "select")) return;
		int depth = 0;
		for (int i = first.Value; i < tokens.Count; i++)
		{
			if (tokens[i] == "(") depth++;
			if (tokens[i] == ")") depth--;
			if (depth == 0 && Is(tokens[i], "into") && Next(tokens, i) is int name)
			{
				string table = tokens[name];
				tokens[i] = ""; tokens[name] = "";
				tokens.Insert(first.Value, "CREATE TEMP TABLE " + table + " AS ");
				return;
			}
		}
	}

	// A date as DateTime.ToString() writes it (12/13/2026 8:48:11 PM, 12/13/2026, 2026/12/13 20:48:11)
	// becomes yyyy-MM-dd HH:mm:ss, so that dates store, compare and count as dates.
	static string DateLiteral(string s)
	{
		var m = UsDate.Match(s);
		int year, month, day;
		if (m.Success) { month = int.Parse(m.Groups[1].Value); day = int.Parse(m.Groups[2].Value); year = int.Parse(m.Groups[3].Value); }
		else if ((m = YearFirstDate.Match(s)).Success) { year = int.Parse(m.Groups[1].Value); month = int.Parse(m.Groups[2].Value); day = int.Parse(m.Groups[3].Value); }
		else return null;
		int hour = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 0;
		int minute = m.Groups[5].Success ? int.Parse(m.Groups[5].Value) : 0;
		int second = m.Groups[6].Success ? int.Parse(m.Groups[6].Value) : 0;
		if (m.Groups[7].Success) hour = hour % 12 + (m.Groups[7].Value.ToUpperInvariant() == "PM" ? 12 : 0);
		if (month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month) || hour > 23 || minute > 59 || second > 59) return null;
		return new DateTime(year, month, day, hour, minute, second).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
	}
	#endregion

	#region Functions
	static DateTime? ParseDate(string s)
	{
		if (s == null) return null;
		string iso = DateLiteral(s) ?? s;
		return DateTime.TryParse(iso, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
	}

	// SQL Server's Datediff counts the unit boundaries crossed between a and b.
	static long? DateDiff(string unit, string a, string b)
	{
		if (ParseDate(a) is not DateTime x || ParseDate(b) is not DateTime y) return null;
		switch (unit)
		{
			case "year": case "yy": case "yyyy": return y.Year - x.Year;
			case "month": case "mm": case "m": return (y.Year - x.Year) * 12 + y.Month - x.Month;
			case "day": case "dd": case "d": return (y.Date - x.Date).Days;
			case "hour": case "hh": return (long)(Floor(y, TimeSpan.TicksPerHour) - Floor(x, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour;
			case "minute": case "mi": case "n": return (long)(Floor(y, TimeSpan.TicksPerMinute) - Floor(x, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute;
			case "second": case "ss": case "s": return (long)(Floor(y, TimeSpan.TicksPerSecond) - Floor(x, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond;
			// Units outside year through second, such as week, quarter or millisecond, raise an
			// error here; SQL Server's DATEDIFF accepts them.
			default: throw new FormatException("datediff: unknown unit " + unit);
		}
	}

	static long Floor(DateTime d, long ticks) => d.Ticks / ticks * ticks;

	static long? DatePart(string unit, string d)
	{
		if (ParseDate(d) is not DateTime x) return null;
		switch (unit)
		{
			case "year": case "yy": case "yyyy": return x.Year;
			case "month": case "mm": case "m": return x.Month;
			case "day": case "dd": case "d": return x.Day;
			case "hour": case "hh": return x.Hour;
			case "minute": case "mi": case "n": return x.Minute;
			case "second": case "ss": case "s": return x.Second;
			// As in DateDiff, units such as week, quarter or weekday are rejected here, though SQL
			// Server's DATEPART accepts them.
			default: throw new FormatException("datepart: unknown unit " + unit);
		}
	}

	// Patindex: 1-based start of the first match of a LIKE pattern (% any run, _ one character), 0 if none.
	static long? PatIndex(string pattern, string s)
	{
		if (pattern == null || s == null) return null;
		bool anchored = !pattern.StartsWith("%");
		var regex = new StringBuilder(anchored ? "^" : "");
		foreach (char c in pattern.Trim('%'))
			regex.Append(c == '%' ? ".*?" : c == '_' ? "." : Regex.Escape(c.ToString()));
		if (!pattern.EndsWith("%")) regex.Append('$');
		var m = Regex.Match(s, regex.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
		return m.Success ? m.Index + 1 : 0;
	}
	#endregion
}
