// Stand-in for inkle's Ink.Runtime (no ink runtime is served here): expressions of the story format described in Story.cs.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Ink.Runtime
{
    public partial class Story
    {
        /// <summary>
        /// Ink's list operators are not read here, though the ink compiler accepts them: '?' and
        /// '^' match no token, so they are reported as unexpected text, and has or hasnt after an
        /// operand is reported as an unexpected token.
        /// </summary>
        private static readonly Regex TokenRegex = new Regex(@"\s*(""(?:[^""\\]|\\.)*""|[\d.]+|\w+|==|!=|>=|<=|&&|\|\||[-+*/%<>!(),])");

        private static readonly Dictionary<string, int> Precedence = new Dictionary<string, int>
        {
            { "or", 1 }, { "||", 1 }, { "and", 2 }, { "&&", 2 },
            { "==", 3 }, { "!=", 3 }, { ">", 3 }, { "<", 3 }, { ">=", 3 }, { "<=", 3 },
            { "+", 4 }, { "-", 4 }, { "*", 5 }, { "/", 5 }, { "%", 5 },
        };

        // The expression being read (while reading the story text).
        private List<string> m_tokens;
        private int m_pos;
        private int m_exprLine;

        private string Peek => m_pos < m_tokens.Count ? m_tokens[m_pos] : null;

        // Reads an expression into a function that evaluates it.
        private Func<object> CompileExpression(string s, int line)
        {
            m_tokens = new List<string>();
            m_pos = 0;
            m_exprLine = line;
            int end = 0;
            for (Match m = TokenRegex.Match(s); m.Success && m.Index == end; m = m.NextMatch())
            {
                m_tokens.Add(m.Groups[1].Value);
                end += m.Length;
            }
            string rest = s.Substring(end).Trim();
            if (rest.Length > 0)
            {
                throw Error(line, "unexpected '" + rest + "' in an expression" + (rest[0] == '=' ? " (compare with ==)" : ""));
            }
            Func<object> result = ReadBinary(1);
            return Peek == null ? result : throw Error(line, "unexpected '" + Peek + "' in an expression");
        }

        private Func<object> ReadBinary(int minPrecedence)
        {
            Func<object> left = ReadUnary();
            while (Peek != null && Precedence.TryGetValue(Peek, out int precedence) && precedence >= minPrecedence)
            {
                string op = m_tokens[m_pos++];
                Func<object> a = left;
                Func<object> b = ReadBinary(precedence + 1);
                int line = m_exprLine;
                left = () => Binary(op, a, b, line);
            }
            return left;
        }

        private Func<object> ReadUnary()
        {
            string op = Peek;
            if (op != "-" && op != "not" && op != "!")
            {
                return ReadPrimary();
            }
            m_pos++;
            Func<object> operand = ReadUnary();
            Func<object> zero = () => 0;
            int line = m_exprLine;
            return op == "-" ? () => Binary("-", zero, operand, line) : () => !Truthy(operand());
        }

        private Func<object> ReadPrimary()
        {
            string token = Peek ?? throw Error(m_exprLine, "an expression is missing or ends too early");
            int line = m_exprLine;
            m_pos++;
            if (token == "(")
            {
                Func<object> inner = ReadBinary(1);
                Expect(")");
                return inner;
            }
            if (token[0] == '"' || char.IsDigit(token[0]) || token[0] == '.' || token == "true" || token == "false")
            {
                object value = Literal(token, line);
                return () => value;
            }
            if (!NameRegex.IsMatch(token) || Precedence.ContainsKey(token) || token == "not")
            {
                throw Error(line, "unexpected '" + token + "' in an expression");
            }
            if (Peek != "(")
            {
                m_names.Add((token, line, false));
                return () => ReadIdentifier(token, line);
            }
            m_pos++;
            List<Func<object>> args = new List<Func<object>>();
            while (Peek != ")")
            {
                if (args.Count > 0)
                {
                    Expect(",");
                }
                args.Add(ReadBinary(1));
            }
            m_pos++;
            return () => CallExternal(token, args.Select(arg => arg()).ToArray(), line);
        }

        private void Expect(string token)
        {
            if (Peek != token)
            {
                throw Error(m_exprLine, "expected '" + token + "' in an expression");
            }
            m_pos++;
        }

        private static object Literal(string token, int line)
        {
            if (token == "true" || token == "false")
            {
                return token == "true";
            }
            if (token[0] == '"')
            {
                return Regex.Replace(token.Substring(1, token.Length - 2), @"\\(.)", "$1");
            }
            if (int.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int number))
            {
                return number;
            }
            NumberStyles styles = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;
            return float.TryParse(token, styles, CultureInfo.InvariantCulture, out float real) ? real : throw Error(line, "'" + token + "' is not a number");
        }

        // Mixed types work as in ink: string > float > int > bool (bools count as 1 and 0).
        private static object Binary(string op, Func<object> left, Func<object> right, int line)
        {
            if (op == "and" || op == "&&" || op == "or" || op == "||")
            {
                bool and = op == "and" || op == "&&";
                return Truthy(left()) == and ? Truthy(right()) : !and;
            }
            object a = left();
            object b = right();
            if (a == null || b == null)
            {
                throw new StoryException("Line " + line + ": a value is missing (a function that returns nothing, used in an expression?)");
            }
            if (a is string || b is string)
            {
                return op switch
                {
                    "+" => (object)(ToText(a) + ToText(b)),
                    "==" => ToText(a) == ToText(b),
                    "!=" => ToText(a) != ToText(b),
                    _ => throw new StoryException("Line " + line + ": '" + op + "' can't be used on the text \"" + ToText(a) + "\" and \"" + ToText(b) + "\""),
                };
            }
            if (a is float || b is float)
            {
                float x = Convert.ToSingle(a);
                float y = Convert.ToSingle(b);
                return op switch
                {
                    "+" => x + y,
                    "-" => x - y,
                    "*" => x * y,
                    "/" => x / y,
                    "%" => x % y,
                    _ => Compare(op, x.CompareTo(y)),
                };
            }
            int i = Convert.ToInt32(a);
            int j = Convert.ToInt32(b);
            return op switch
            {
                "+" => i + j,
                "-" => i - j,
                "*" => i * j,
                "/" or "%" when j == 0 => throw new StoryException("Line " + line + ": division by zero"),
                "/" => i / j,
                "%" => i % j,
                _ => Compare(op, i.CompareTo(j)),
            };
        }

        private static object Compare(string op, int order)
        {
            return op switch
            {
                "==" => order == 0,
                "!=" => order != 0,
                ">" => order > 0,
                "<" => order < 0,
                ">=" => order >= 0,
                _ => order <= 0,
            };
        }

        private static bool Truthy(object value)
        {
            return value switch
            {
                bool b => b,
                int i => i != 0,
                float f => f != 0,
                string s => s.Length > 0,
                _ => false,
            };
        }

        private static string ToText(object value)
        {
            return value switch
            {
                null => "",
                bool b => b ? "true" : "false",
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString(),
            };
        }
    }
}
