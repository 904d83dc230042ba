// Stand-in for inkle's Ink.Runtime (no ink runtime is served here): reads the story format described in Story.cs.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Ink.Runtime
{
    public partial class Story
    {
        // A knot (or the top content) being read: its lines (with its choices), then each choice's own lines.
        private sealed class Block
        {
            public string name;
            public List<Instruction> main = new List<Instruction>();
            public List<(Instruction ins, int indent, List<Instruction> body, string divert)> choices =
                new List<(Instruction, int, List<Instruction>, string)>();
        }

        private static readonly Regex NameRegex = new Regex(@"^[A-Za-z_]\w*$");
        private static readonly Regex VarRegex = new Regex(@"^(?:VAR|CONST)\s+([A-Za-z_]\w*)\s*=\s*(-?\d+|-?\d*\.\d+|""(?:[^""\\]|\\.)*""|true|false)$");
        private static readonly Regex KnotRegex = new Regex(@"^={2,}\s*([A-Za-z_]\w*)\s*=*$");
        private static readonly Regex StitchRegex = new Regex(@"^=\s*([A-Za-z_]\w*)\s*$");
        private static readonly Regex TargetRegex = new Regex(@"^[A-Za-z_]\w*(\.[A-Za-z_]\w*)?$");
        private static readonly Regex AssignRegex = new Regex(@"^([A-Za-z_]\w*)\s*(?:(\+\+|--)|(\+|-)?=(?!=)\s*(.+))$");

        // Names used (read or assigned) with their line, checked once all VARs and knots are known.
        private List<(string name, int line, bool assigned)> m_names = new List<(string, int, bool)>();

        private static StoryException Error(int line, string message)
        {
            return new StoryException("Story error at line " + line + ": " + message);
        }

        /// <summary>
        /// Reads ink source text, whereas the real Ink.Runtime.Story is built from the JSON that
        /// the ink compiler outputs and reads no source.
        /// </summary>
        private void Parse(string storyText)
        {
            string[] lines = (storyText ?? "").Replace("\r\n", "\n").Split('\n', '\r');
            Block block = new Block();
            string knot = null;
            for (int i = 0; i < lines.Length; i++)
            {
                int line = i + 1;
                string raw = RemoveComment(lines[i]);
                string t = raw.Trim();
                int indent = raw.Length - raw.TrimStart().Length;
                var open = block.choices.LastOrDefault();
                if (t.Length == 0 || t.StartsWith("EXTERNAL "))
                {
                    continue;
                }
                if (t.StartsWith("VAR ") || t.StartsWith("CONST "))
                {
                    // CONST is stored as a plain variable, like VAR, so a later assignment to it
                    // passes here; the ink compiler rejects an assignment to a constant.
                    DeclareVariable(t, line);
                }
                else if (StitchRegex.IsMatch(t) && knot != null)
                {
                    Flush(block);
                    block = new Block { name = ReadStitchHeader(knot, t, line) };
                }
                else if (t.StartsWith("="))
                {
                    Flush(block);
                    block = new Block { name = ReadKnotHeader(t, line) };
                    knot = block.name;
                }
                else if (open.ins != null && indent > open.indent)
                {
                    ReadContentLine(t, line, open.body);
                }
                else if (t[0] == '*' || t[0] == '+')
                {
                    block.choices.Add(ReadChoice(t, indent, line, block));
                }
                else if (open.ins == null)
                {
                    ReadContentLine(t, line, block.main);
                }
                else
                {
                    throw Error(line, "only choices may follow a choice at the knot's level: indent this line to put it under the choice above");
                }
            }
            Flush(block);
            foreach ((string name, int line, bool assigned) in m_names)
            {
                if (!m_flow.vars.ContainsKey(name) && (assigned || !m_knots.ContainsKey(name)))
                {
                    throw Error(line, "unknown variable '" + name + "' (declare it with VAR)");
                }
            }
            m_names = null;
        }

        // Lays the block out: its lines and choices, an End, then for each choice its lines, its divert and an End.
        private void Flush(Block block)
        {
            if (block.name != null)
            {
                m_knots[block.name] = m_code.Count;
            }
            m_code.AddRange(block.main);
            m_code.Add(new Instruction { op = Op.End });
            foreach (var choice in block.choices)
            {
                choice.ins.body = m_code.Count;
                m_code.AddRange(choice.body);
                if (choice.divert != null)
                {
                    m_code.Add(new Instruction { op = Op.Divert, line = choice.ins.line, name = choice.divert });
                }
                m_code.Add(new Instruction { op = Op.End });
            }
        }

        private void DeclareVariable(string t, int line)
        {
            Match m = VarRegex.Match(t);
            if (!m.Success || m_flow.vars.ContainsKey(m.Groups[1].Value))
            {
                throw Error(line, m.Success ? "variable declared twice" : "a declaration reads: VAR name = 5 (or 1.5, \"text\", true, false)");
            }
            m_varNames.Add(m.Groups[1].Value);
            m_flow.vars[m.Groups[1].Value] = Literal(m.Groups[2].Value, line);
        }

        private string ReadKnotHeader(string t, int line)
        {
            Match m = KnotRegex.Match(t);
            if (!m.Success || m_knots.ContainsKey(m.Groups[1].Value) || m.Groups[1].Value == "END" || m.Groups[1].Value == "DONE")
            {
                // Ink lets a knot take parameters and lets '=== function name(...) ===' define a
                // function; this header takes only a bare name, so both are errors here.
                throw Error(line, m.Success ? "knot defined twice, or named END or DONE" : "a knot starts with: === knot_name === (no parameters), a stitch in a knot with: = stitch_name");
            }
            return m.Groups[1].Value;
        }

        // A stitch is laid out as a knot of its own, named by its path "knot.stitch".
        private string ReadStitchHeader(string knot, string t, int line)
        {
            string name = knot + "." + StitchRegex.Match(t).Groups[1].Value;
            if (m_knots.ContainsKey(name))
            {
                throw Error(line, "stitch defined twice in its knot");
            }
            return name;
        }

        private (Instruction, int, List<Instruction>, string) ReadChoice(string t, int indent, int line, Block block)
        {
            string rest = t.Substring(1).TrimStart();
            Func<object> condition = null;
            while (rest.StartsWith("{"))
            {
                int close = Find(rest, 0, '}', line);
                Func<object> previous = condition;
                Func<object> next = CompileExpression(rest.Substring(1, close - 1), line);
                condition = previous == null ? next : () => Truthy(previous()) && Truthy(next());
                rest = rest.Substring(close + 1).TrimStart();
            }
            List<Instruction> body = new List<Instruction>();
            string divert = null;
            int arrow = rest.LastIndexOf("->", StringComparison.Ordinal);
            if (arrow >= 0)
            {
                divert = ReadTarget(rest.Substring(arrow + 2), line);
                rest = rest.Substring(0, arrow);
            }
            int open = rest.IndexOf('[');
            int shut = rest.IndexOf(']');
            if (open >= 0 != shut > open || rest.StartsWith("*") || rest.StartsWith("+"))
            {
                throw Error(line, "a choice reads: * [Choice text] -> knot_name (no nested choices)");
            }
            string offered = open < 0 ? rest : rest.Substring(0, shut).Remove(open, 1);
            string printed = open < 0 ? rest : rest.Remove(open, shut - open + 1);
            if (offered.Trim().Length == 0)
            {
                throw Error(line, "a choice needs text, as in: * [Say hello] -> knot_name");
            }
            if (printed.Trim().Length > 0)
            {
                body.Add(new Instruction { op = Op.Text, line = line, text = CompileText(printed, line) });
            }
            Instruction choice = new Instruction
            {
                op = Op.Choice,
                line = line,
                name = (block.name ?? "(top)") + "." + (block.choices.Count + 1),
                sticky = t[0] == '+',
                expr = condition,
                text = CompileText(offered, line),
            };
            block.main.Add(choice);
            return (choice, indent, body, divert);
        }

        private void ReadContentLine(string t, int line, List<Instruction> into)
        {
            if (t.StartsWith("*") || t.StartsWith("+") || (t.StartsWith("-") && !t.StartsWith("->")))
            {
                // Ink supports nested choices (** and deeper) and gathers, but this stub rejects
                // both.
                throw Error(line, "nested choices and gathers ('-') are not supported");
            }
            if (t.StartsWith("~"))
            {
                into.Add(ReadLogic(t.Substring(1).Trim(), line));
            }
            else
            {
                int arrow = t.LastIndexOf("->", StringComparison.Ordinal);
                bool divert = arrow >= 0 && t.IndexOfAny(new[] { '{', '}' }, arrow) < 0;
                if (!divert || arrow > 0)
                {
                    into.Add(new Instruction { op = Op.Text, line = line, text = CompileText(divert ? t.Substring(0, arrow) : t, line) });
                }
                if (divert)
                {
                    into.Add(new Instruction { op = Op.Divert, line = line, name = ReadTarget(t.Substring(arrow + 2), line) });
                }
            }
        }

        private Instruction ReadLogic(string s, int line)
        {
            Match m = AssignRegex.Match(s);
            if (!m.Success)
            {
                return new Instruction { op = Op.Eval, line = line, expr = CompileExpression(s, line) };
            }
            object one = 1;
            string name = m.Groups[1].Value;
            m_names.Add((name, line, true));
            return new Instruction
            {
                op = Op.Assign,
                line = line,
                name = name,
                assignOp = m.Groups[2].Success ? m.Groups[2].Value.Substring(1) : m.Groups[3].Success ? m.Groups[3].Value : "=",
                expr = m.Groups[2].Success ? () => one : CompileExpression(m.Groups[4].Value, line),
            };
        }

        private static string ReadTarget(string s, int line)
        {
            return TargetRegex.IsMatch(s.Trim()) ? s.Trim() : throw Error(line, "a divert reads: -> knot_name, -> knot_name.stitch_name (or -> END, -> DONE)");
        }

        // Text with {expression}, {condition: text} and {condition: text|else text} parts.
        private Func<string> CompileText(string s, int line)
        {
            List<Func<string>> parts = new List<Func<string>>();
            StringBuilder literal = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '{')
                {
                    int close = Find(s, i, '}', line);
                    string before = literal.ToString();
                    parts.Add(() => before);
                    parts.Add(CompileInline(s.Substring(i + 1, close - i - 1), line));
                    literal.Clear();
                    i = close;
                }
                else if (s[i] == '}')
                {
                    throw Error(line, "'}' without '{'");
                }
                else
                {
                    literal.Append(s[i] == '\\' && i + 1 < s.Length ? s[++i] : s[i]);
                }
            }
            string after = literal.ToString();
            parts.Add(() => after);
            return () => string.Concat(parts.Select(part => part()));
        }

        private Func<string> CompileInline(string inner, int line)
        {
            int colon = Find(inner, 0, ':', -1);
            if (colon < 0)
            {
                Func<object> value = CompileExpression(inner, line);
                return () => ToText(value());
            }
            Func<object> condition = CompileExpression(inner.Substring(0, colon), line);
            string branches = inner.Substring(colon + 1);
            int bar = Find(branches, 0, '|', -1);
            Func<string> yes = CompileText(bar < 0 ? branches : branches.Substring(0, bar), line);
            Func<string> no = bar < 0 ? (() => "") : CompileText(branches.Substring(bar + 1), line);
            return () => Truthy(condition()) ? yes() : no();
        }

        // The index of the first 'wanted' from 'start' outside braces opened after start and outside "strings".
        // When missing: -1, or a StoryException when a line number is given.
        private static int Find(string s, int start, char wanted, int line)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = start; i < s.Length; i++)
            {
                if (s[i] == '\\')
                {
                    i++;
                    continue;
                }
                quoted ^= s[i] == '"';
                depth += quoted ? 0 : s[i] == '{' ? 1 : s[i] == '}' ? -1 : 0;
                if (!quoted && depth == 0 && s[i] == wanted)
                {
                    return i;
                }
            }
            return line < 0 ? -1 : throw Error(line, "'" + s[start] + "' without '" + wanted + "'");
        }

        private static string RemoveComment(string line)
        {
            for (int i = Find(line, 0, '/', -1); i >= 0 && i + 1 < line.Length; i = Find(line, i + 1, '/', -1))
            {
                if (line[i + 1] == '/')
                {
                    return line.Substring(0, i);
                }
            }
            return line;
        }
    }
}
