// Stand-in for TextMeshPro's text layout, worked out plainly: rich-text tags take no room, every character is
// fontSize x 0.5 wide, every line fontSize x 1.2 tall, and lines wrap at spaces to fit a width.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TMPro
{
    internal static class TextMetrics
    {
        public const float CharWidth = 0.5f;
        public const float LineHeight = 1.2f;

        // The visible lines of a text; wrapWidth <= 0 means no wrapping.
        public static List<string> Lines(string text, bool richText, float fontSize, float wrapWidth)
        {
            string visible = richText ? StripTags(text ?? string.Empty) : text ?? string.Empty;
            int maxChars = wrapWidth > 0f && fontSize > 0f ? Mathf.FloorToInt(wrapWidth / (fontSize * CharWidth) + 0.001f) : 0;
            List<string> lines = new List<string>();
            foreach (string paragraph in visible.Split('\n'))
            {
                if (maxChars <= 0 || paragraph.Length <= maxChars)
                {
                    lines.Add(paragraph);
                    continue;
                }
                string line = string.Empty;
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (candidate.Length <= maxChars)
                    {
                        line = candidate;
                        continue;
                    }
                    if (line.Length > 0)
                    {
                        lines.Add(line);
                    }
                    line = word;
                    while (line.Length > maxChars)
                    {
                        lines.Add(line.Substring(0, maxChars));
                        line = line.Substring(maxChars);
                    }
                }
                lines.Add(line);
            }
            return lines;
        }

        // Width of the longest line and height of all lines; maxCharacters >= 0 counts only that many characters.
        public static Vector2 Measure(string text, bool richText, float fontSize, float wrapWidth, int maxCharacters)
        {
            List<string> lines = Lines(text, richText, fontSize, wrapWidth);
            int longest = 0;
            int lineCount = 0;
            int left = maxCharacters < 0 ? int.MaxValue : maxCharacters;
            foreach (string line in lines)
            {
                if (left <= 0 && lineCount > 0)
                {
                    break;
                }
                int shown = Mathf.Min(line.Length, left);
                longest = Mathf.Max(longest, shown);
                left -= shown;
                lineCount++;
            }
            if (string.IsNullOrEmpty(text))
            {
                lineCount = 0;
            }
            return new Vector2(longest * fontSize * CharWidth, lineCount * fontSize * LineHeight);
        }

        public static string StripTags(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            int i = 0;
            while (i < text.Length)
            {
                // Any '<' that has a later '>' is dropped together with everything up to that '>',
                // whatever lies between. TextMeshPro hides only the tags it recognizes and shows
                // unknown ones as plain text.
                int close = text[i] == '<' ? text.IndexOf('>', i + 1) : -1;
                if (close < 0)
                {
                    sb.Append(text[i]);
                    i++;
                }
                else
                {
                    i = close + 1;
                }
            }
            return sb.ToString();
        }
    }
}
