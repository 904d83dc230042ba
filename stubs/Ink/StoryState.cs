// Stand-in for inkle's Ink.Runtime (no ink runtime is served here): the story's state, saved and loaded as JSON (see Story.cs).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Ink.Runtime
{
    /// <summary>
    /// The story's state: variables, visit counts, once-only choices taken and where the flow is.
    /// ToJson() and LoadJson() save and restore it, for the same story text.
    /// </summary>
    public class StoryState
    {
        private readonly Story m_story;

        internal StoryState(Story story)
        {
            m_story = story;
        }

        /// <summary>The knot the flow is in (also while its choices wait), or null when there is none.</summary>
        public string currentPathString => m_story.CurrentKnot();

        public int VisitCountAtPathString(string pathString)
        {
            return m_story.VisitCount(pathString);
        }

        /// <summary>
        /// This stub writes a JSON object of its own (variables, visit counts, once-only choices
        /// taken, knot, position and choice instruction indexes), not ink's save format with its
        /// call stack and output stream, so a state saved by the real ink runtime can't be loaded
        /// here.
        /// </summary>
        public string ToJson()
        {
            return m_story.StateToJson();
        }

        /// <summary>Restores a state saved by ToJson() (observers are not called); throws StoryException when it doesn't fit.</summary>
        public void LoadJson(string json)
        {
            m_story.StateLoadJson(json);
        }
    }

    public partial class Story
    {
        // {"variables":{"gold":3,"speed":1.0},"visitCounts":{"market":2},"onceChosen":["market.1"],
        //  "currentKnot":"market","position":-1,"choices":[12,13]}   (a float is always written with a '.')
        internal string StateToJson()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
                {
                    writer.WriteStartObject();
                    writer.WriteStartObject("variables");
                    foreach (string name in m_varNames)
                    {
                        writer.WritePropertyName(name);
                        object value = m_flow.vars[name];
                        string real = value is float f && float.IsFinite(f) ? f.ToString("R", CultureInfo.InvariantCulture) : "0";
                        if (value is float)
                        {
                            writer.WriteRawValue(real.IndexOfAny(new[] { '.', 'E' }) < 0 ? real + ".0" : real);
                        }
                        else
                        {
                            JsonSerializer.Serialize(writer, value);
                        }
                    }
                    writer.WriteEndObject();
                    writer.WritePropertyName("visitCounts");
                    JsonSerializer.Serialize(writer, m_flow.visits);
                    writer.WritePropertyName("onceChosen");
                    JsonSerializer.Serialize(writer, m_flow.onceChosen);
                    writer.WriteString("currentKnot", m_flow.knot);
                    writer.WriteNumber("position", m_flow.pc);
                    writer.WritePropertyName("choices");
                    JsonSerializer.Serialize(writer, m_flow.choices.Select(choice => choice.instruction));
                    writer.WriteEndObject();
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        internal void StateLoadJson(string json)
        {
            Flow flow = new Flow { vars = new Dictionary<string, object>(m_flow.vars) };
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    JsonElement root = document.RootElement;
                    foreach (JsonProperty variable in root.GetProperty("variables").EnumerateObject().Where(v => flow.vars.ContainsKey(v.Name)))
                    {
                        JsonElement value = variable.Value;
                        bool real = value.ValueKind == JsonValueKind.Number && value.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) >= 0;
                        flow.vars[variable.Name] = value.ValueKind switch
                        {
                            JsonValueKind.True => true,
                            JsonValueKind.False => false,
                            JsonValueKind.String => value.GetString(),
                            JsonValueKind.Number => real ? (object)value.GetSingle() : value.GetInt32(),
                            _ => throw new FormatException("a variable has the value " + value.GetRawText()),
                        };
                    }
                    flow.visits = JsonSerializer.Deserialize<Dictionary<string, int>>(root.GetProperty("visitCounts").GetRawText());
                    flow.onceChosen = JsonSerializer.Deserialize<HashSet<string>>(root.GetProperty("onceChosen").GetRawText());
                    flow.knot = root.GetProperty("currentKnot").GetString();
                    flow.pc = root.GetProperty("position").GetInt32();
                    foreach (JsonElement index in root.GetProperty("choices").EnumerateArray())
                    {
                        flow.choices.Add(new Choice { instruction = index.GetInt32(), index = flow.choices.Count });
                    }
                }
            }
            catch (Exception e)
            {
                throw new StoryException("Cannot load the story state: " + e.Message, e);
            }
            bool fits = flow.pc >= -1 && flow.pc < m_code.Count && (flow.knot == null || m_knots.ContainsKey(flow.knot))
                && flow.choices.All(c => c.instruction >= 0 && c.instruction < m_code.Count && m_code[c.instruction].op == Op.Choice);
            if (!fits)
            {
                throw new StoryException("Cannot load the story state: it was saved from another story");
            }
            m_flow = flow;
            currentErrors.Clear();
            foreach (Choice choice in flow.choices)
            {
                // Choice texts are evaluated again from the loaded variables, so they can differ
                // from the texts shown when the state was saved, unlike ink, which stores each
                // choice's text in the save.
                choice.text = CleanText(m_code[choice.instruction].text());
            }
        }
    }
}
