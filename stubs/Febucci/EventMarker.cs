// Stand-in for Febucci Text Animator's parsing (Febucci.UI.Core.Parsing): event tags written in a text as
// <?name> or <?name=a,b> are taken out of the text and kept as markers at the visible-character index where
// they stood; other <...> tags stay for TextMeshPro and count as no visible character.
using System.Collections.Generic;
using System.Text;

namespace Febucci.UI.Core.Parsing
{
    public class EventMarker
    {
        public string name;
        public string[] parameters;
        public int index;

        public EventMarker(string name, string[] parameters, int index)
        {
            this.name = name;
            this.parameters = parameters;
            this.index = index;
        }

        public override string ToString()
        {
            return name + (parameters.Length > 0 ? "=" + string.Join(",", parameters) : string.Empty) + " @" + index;
        }
    }

    internal static class EventParser
    {
        // Returns the text without its event tags, fills events (in order) and gives the visible characters.
        public static string Parse(string text, List<EventMarker> events, out string visible)
        {
            StringBuilder result = new StringBuilder();
            StringBuilder shown = new StringBuilder();
            visible = string.Empty;
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                int close = c == '<' ? text.IndexOf('>', i + 1) : -1;
                if (close < 0)
                {
                    result.Append(c);
                    shown.Append(c);
                    i++;
                    continue;
                }
                string tag = text.Substring(i + 1, close - i - 1);
                if (tag.StartsWith("?"))
                {
                    string body = tag.Substring(1);
                    int eq = body.IndexOf('=');
                    string name = eq < 0 ? body : body.Substring(0, eq);
                    string[] args = eq < 0 ? new string[0] : body.Substring(eq + 1).Split(',');
                    events.Add(new EventMarker(name, args, shown.Length));
                }
                else
                {
                    result.Append(text, i, close - i + 1);
                }
                i = close + 1;
            }
            visible = shown.ToString();
            return result.ToString();
        }
    }
}
