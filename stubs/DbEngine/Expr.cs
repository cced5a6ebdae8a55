// Part of the DBF database engine stand-in (see DbfTable.cs): xBase expressions for index keys,
// filters and Locate conditions.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DbEngine
{
    /// <summary>What an expression reads: field values by name (or ALIAS->NAME) and the deleted flag.</summary>
    public interface IRecordSource
    {
        object Field(string name);
        bool Deleted();
    }

    public class Expr
    {
        private readonly Func<IRecordSource, object> m_Eval;
        private Expr(Func<IRecordSource, object> eval) { m_Eval = eval; }

        public object Evaluate(IRecordSource rec) { return m_Eval(rec); }

        public bool IsTrue(IRecordSource rec) { return m_Eval(rec) is bool b && b; }

        public static Expr Parse(string text)
        {
            var p = new Parser(text);
            Func<IRecordSource, object> e = p.ParseOr();
            p.SkipSpace();
            if (p.Pos < text.Length) throw new FormatException("Unexpected '" + text.Substring(p.Pos) + "' in expression " + text);
            return new Expr(e);
        }

        /// <summary>The sortable text of a key value.</summary>
        public static string ToKey(object v)
        {
            if (v is double d) return (d + 1e15).ToString("0000000000000000.000000", CultureInfo.InvariantCulture);
            if (v is DateTime dt) return dt == DateTime.MinValue ? "        " : dt.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            if (v is bool b) return b ? "T" : "F";
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>xBase string '=': the left side is cut to the right side's length, trailing blanks ignored.</summary>
        public static bool LooseEquals(string left, string right)
        {
            right = right.TrimEnd();
            if (left.Length > right.Length) left = left.Substring(0, right.Length);
            return left.TrimEnd() == right;
        }

        private static int Compare(object a, object b)
        {
            if (a is string sa && b is string sb) return string.CompareOrdinal(sa.TrimEnd(), sb.TrimEnd());
            if (a is bool ba && b is bool bb) return ba.CompareTo(bb);
            if (a is DateTime da && b is DateTime db) return da.CompareTo(db);
            return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
        }

        private class Parser
        {
            private readonly string m_Text;
            public int Pos;
            public Parser(string text) { m_Text = text; }

            public void SkipSpace() { while (Pos < m_Text.Length && char.IsWhiteSpace(m_Text[Pos])) Pos++; }

            private bool Take(string token)
            {
                SkipSpace();
                if (string.Compare(m_Text, Pos, token, 0, token.Length, StringComparison.OrdinalIgnoreCase) != 0) return false;
                if (char.IsLetter(token[token.Length - 1]) && Pos + token.Length < m_Text.Length && (char.IsLetterOrDigit(m_Text[Pos + token.Length]) || m_Text[Pos + token.Length] == '_')) return false;
                Pos += token.Length;
                return true;
            }

            public Func<IRecordSource, object> ParseOr()
            {
                var left = ParseAnd();
                while (Take(".OR."))
                {
                    var l = left; var r = ParseAnd();
                    left = rec => (bool)l(rec) || (bool)r(rec);
                }
                return left;
            }

            private Func<IRecordSource, object> ParseAnd()
            {
                var left = ParseNot();
                while (Take(".AND."))
                {
                    var l = left; var r = ParseNot();
                    left = rec => (bool)l(rec) && (bool)r(rec);
                }
                return left;
            }

            private Func<IRecordSource, object> ParseNot()
            {
                if (Take(".NOT."))
                {
                    var e = ParseNot();
                    return rec => !(bool)e(rec);
                }
                return ParseCompare();
            }

            private Func<IRecordSource, object> ParseCompare()
            {
                var l = ParseAdd();
                foreach (string op in new[] { "==", "<>", "<=", ">=", "=", "#", "<", ">" })
                {
                    if (!Take(op)) continue;
                    var r = ParseAdd();
                    switch (op)
                    {
                        case "==": return rec => Compare(l(rec), r(rec)) == 0;
                        case "=":
                            return rec =>
                            {
                                object a = l(rec), b = r(rec);
                                return a is string sa && b is string sb ? LooseEquals(sa, sb) : Compare(a, b) == 0;
                            };
                        case "<>": case "#":
                            return rec =>
                            {
                                object a = l(rec), b = r(rec);
                                return a is string sa && b is string sb ? !LooseEquals(sa, sb) : Compare(a, b) != 0;
                            };
                        case "<": return rec => Compare(l(rec), r(rec)) < 0;
                        case ">": return rec => Compare(l(rec), r(rec)) > 0;
                        case "<=": return rec => Compare(l(rec), r(rec)) <= 0;
                        default: return rec => Compare(l(rec), r(rec)) >= 0;
                    }
                }
                return l;
            }

            private Func<IRecordSource, object> ParseAdd()
            {
                var left = ParsePrimary();
                while (Take("+"))
                {
                    var l = left; var r = ParsePrimary();
                    left = rec =>
                    {
                        object a = l(rec), b = r(rec);
                        if (a is string sa) return sa + Convert.ToString(b, CultureInfo.InvariantCulture);
                        return Convert.ToDouble(a) + Convert.ToDouble(b);
                    };
                }
                return left;
            }

            private Func<IRecordSource, object> ParsePrimary()
            {
                SkipSpace();
                if (Pos >= m_Text.Length) throw new FormatException("Unexpected end of expression " + m_Text);
                char c = m_Text[Pos];
                if (c == '(')
                {
                    Pos++;
                    var e = ParseOr();
                    if (!Take(")")) throw new FormatException("Missing ) in " + m_Text);
                    return e;
                }
                if (c == '\'' || c == '"')
                {
                    int end = m_Text.IndexOf(c, Pos + 1);
                    if (end < 0) throw new FormatException("Unclosed string in " + m_Text);
                    string s = m_Text.Substring(Pos + 1, end - Pos - 1);
                    Pos = end + 1;
                    return rec => s;
                }
                if (char.IsDigit(c) || c == '.' && Pos + 1 < m_Text.Length && char.IsDigit(m_Text[Pos + 1]))
                {
                    int start = Pos;
                    while (Pos < m_Text.Length && (char.IsDigit(m_Text[Pos]) || m_Text[Pos] == '.')) Pos++;
                    double d = double.Parse(m_Text.Substring(start, Pos - start), CultureInfo.InvariantCulture);
                    return rec => d;
                }
                if (Take(".T.") || Take("TRUE")) return rec => true;
                if (Take(".F.") || Take("FALSE")) return rec => false;
                if (!char.IsLetter(c) && c != '_') throw new FormatException("Unexpected '" + c + "' in " + m_Text);
                string name = Ident();
                if (Take("->")) name = name + "->" + Ident();
                if (Take("("))
                {
                    var args = new List<Func<IRecordSource, object>>();
                    if (!Take(")"))
                    {
                        do { args.Add(ParseOr()); } while (Take(","));
                        if (!Take(")")) throw new FormatException("Missing ) in " + m_Text);
                    }
                    return Function(name.ToUpperInvariant(), args);
                }
                return rec => rec.Field(name);
            }

            private string Ident()
            {
                SkipSpace();
                int start = Pos;
                while (Pos < m_Text.Length && (char.IsLetterOrDigit(m_Text[Pos]) || m_Text[Pos] == '_')) Pos++;
                return m_Text.Substring(start, Pos - start);
            }

            /// <summary>
            /// Only UPPER, DELETED, IIF, SPACE and CHR are known here. Any other name throws a
            /// FormatException when the expression is parsed, including common xBase functions such
            /// as STR, DTOS, SUBSTR and TRIM.
            /// </summary>
            private static Func<IRecordSource, object> Function(string name, List<Func<IRecordSource, object>> a)
            {
                switch (name)
                {
                    case "UPPER": return rec => ((string)a[0](rec)).ToUpperInvariant();
                    case "DELETED": return rec => rec.Deleted();
                    case "IIF": return rec => (bool)a[0](rec) ? a[1](rec) : a[2](rec);
                    case "SPACE": return rec => new string(' ', Convert.ToInt32(a[0](rec)));
                    case "CHR": return rec => ((char)Convert.ToInt32(a[0](rec))).ToString();
                    default: throw new FormatException("Unknown function " + name);
                }
            }
        }
    }
}
