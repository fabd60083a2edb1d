/*
 * Parses dialogue text with inline angle-bracket tags into text segments, tag events and an
 * estimated display time, and renders those segments back as plain or colour-marked text. The
 * parser walks the input one position at a time and tries an event tag, then an opening tag, then
 * a closing tag at that exact position. Any other character is added to the pending text. Closing
 * a tag labels the segments gathered since it opened. The renderer then wraps the labelled
 * segments whose tag has a colour in the config.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class Segment
{
    public string Content { get; }
    /// <summary>
    /// Null for text outside any closed tag.
    /// </summary>
    public string TagName { get; }
    public string TagParam { get; }
    public Segment(string content, string tagName, string tagParam = null)
    {
        Content = content;
        TagName = tagName;
        TagParam = tagParam;
    }
}

public class DialogueEvent
{
    public string TagName { get; }
    public string Param { get; }

    public DialogueEvent(string tagName, string param)
    {
        TagName = tagName;
        Param = param;
    }

    /// <summary>
    /// Uses the invariant culture, so "0.5" parses the same in every locale.
    /// </summary>
    public bool TryGetFloat(out float value) =>
        float.TryParse(Param,
            NumberStyles.Float,
            CultureInfo.InvariantCulture,
            out value);
}

public class DialogueDocument
{
    public string RawText { get; }
    public IReadOnlyList<Segment> Segments { get; }
    public IReadOnlyList<DialogueEvent> Events { get; }
    /// <summary>
    /// Seconds: per-character delay summed with every waitfor pause.
    /// </summary>
    public float DisplayTime { get; }

    public DialogueDocument(
        string rawText,
        List<Segment> segments,
        List<DialogueEvent> events,
        float displayTime)
    {
        RawText = rawText;
        Segments = segments;
        Events = events;
        DisplayTime = displayTime;
    }
}

public static class DialogueRenderer
{
    public static string ToRichText(DialogueDocument doc, KeywordColorConfig cfg)
    {
        var dict = cfg.Map;
        var sb = new StringBuilder();

        foreach (var seg in doc.Segments)
        {
            // Tag names are lowercased by the parser, so the config keys must be lowercase to
            // match. Tagged segments without a colour keep their text and lose the tag.
            if (seg.TagName != null && dict.TryGetValue(seg.TagName, out var color))
            {
                sb.Append("<color=#")
                  .Append(ColorUtility.ToHtmlStringRGB(color))
                  .Append('>')
                  .Append(seg.Content)
                  .Append("</color>");
            }
            else
            {
                sb.Append(seg.Content);
            }
        }
        return sb.ToString();
    }
    public static string ToPlainText(DialogueDocument doc)
    {
        var sb = new StringBuilder();
        foreach (var seg in doc.Segments)
        {
            sb.Append(seg.Content);
        }
        return sb.ToString();
    }
}


public static class DialogueParser
{

    private static readonly Regex TagOpen =
        new Regex(@"<(?i:[a-z]+)(?:=[^>]+)?>");
    private static readonly Regex TagClose =
        new Regex(@"</(?i:[a-z]+)(?:=[^>]+)?>");

    /// <summary>
    /// Matches only tags that carry =value; opening tags with a value have the same form.
    /// </summary>
    private static readonly Regex TagEvent =
        new Regex(@"<(?i:[a-z]+)=([^>]+)>");

    public static DialogueDocument Parse(string input)
    {
        float speed = 1f;
        float extraDelay = 0f;

        var segs = new List<Segment>();
        var events = new List<DialogueEvent>();
        var stack = new Stack<(string tag, string arg, int fromIndex)>();
        var sb = new StringBuilder();

        void PushAccumulated()
        {
            if (sb.Length == 0) return;
            segs.Add(new Segment(sb.ToString(), null));
            sb.Clear();
        }

        int i = 0;
        while (i < input.Length)
        {
            var mEvent = TagEvent.Match(input, i);
            // Match searches from i onward, so the Index check keeps only a tag that starts
            // exactly at the current character.
            if (mEvent.Success && mEvent.Index == i)
            {
                PushAccumulated();

                string tagBlock = mEvent.Value.Trim('<', '>');
                int split = tagBlock.IndexOf('=');
                string tag = tagBlock.Substring(0, split).ToLower();
                string arg = tagBlock.Substring(split + 1);

                events.Add(new DialogueEvent(tag, arg));

                // A tag whose value is not a number is still recorded as an event but does not
                // change the timing.
                if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
                {
                    switch (tag)
                    {
                        case "speed": 
                            // Speed sets the delay for the characters that follow: at speed 1 each
                            // costs 1/33 s, and at speed 2 each costs 1/66 s.
                            speed = v; 
                            break;
                        case "waitfor": 
                            extraDelay += v; 
                            break;
                    }
                }

                i += mEvent.Length;
                continue;
            }

            var mOpen = TagOpen.Match(input, i);
            if (mOpen.Success && mOpen.Index == i)
            {
                PushAccumulated();

                string tagBlock = mOpen.Value.Trim('<', '>');
                string tag, arg;
                int split = tagBlock.IndexOf('=');
                if (split >= 0)
                {
                    tag  = tagBlock.Substring(0, split).ToLower();
                    arg  = tagBlock.Substring(split + 1);
                }
                else
                {
                    tag  = tagBlock.ToLower();
                    arg  = null;
                }

                // Remembers how many segments existed at this point, so the closing tag knows
                // where this tag's text begins.
                stack.Push((tag, arg, segs.Count));
                i += mOpen.Length;
                continue;
            }

            var mClose = TagClose.Match(input, i);
            if (mClose.Success && mClose.Index == i)
            {
                PushAccumulated();

                if (stack.Count > 0)
                {
                    // The most recent open tag is closed, whatever name the closing tag gives.
                    var (tag, arg, from) = stack.Pop();
                    for (int j = from; j < segs.Count; j++)
                    {
                        // Only unlabelled segments are labelled, so inner tags win: in
                        // <a>x<b>y</b>z</a>, y keeps b, while x and z get a.
                        if (segs[j].TagName == null)
                        {
                            segs[j] = new Segment(segs[j].Content, tag, arg);
                        }
                    }
                }

                i += mClose.Length;
                continue;
            }

            // Example: ten characters at speed 1 plus <waitfor=0.5> give 10/33 + 0.5 ≈ 0.803
            // seconds.
            extraDelay += 1f / (33f * speed);
            sb.Append(input[i]);
            i++;
        }

        // Text after the last tag is flushed here; segments under a tag that is never closed stay
        // unlabelled.
        PushAccumulated();
        return new DialogueDocument(input, segs, events, extraDelay);
    }
}
