/*
 * Converts a WPF FlowDocument into Markdown by walking its blocks in order, with each block
 * producing one string that Convert joins with blank lines. Paragraphs go through Inlines and
 * Styled, lists go through ListText (which recurses for nested lists with deeper indentation), and
 * sections are flattened into their child blocks. Every path shares the caller's dropped list,
 * where Drop records one label for each kind of formatting lost. Heading level is inferred from
 * font size rather than from any style name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace RaltaRo.Controller
{
    /// <summary>
    /// Turns whatever the editor holds into Markdown text: headings, lists,
    /// emphasis and links are kept, and formatting without a Markdown equivalent
    /// is reported in the dropped list.
    /// </summary>
    public static class FlowDocumentMarkdown
    {
        /// <summary>
        /// dropped is only ever appended to, so a caller that reuses one list across calls also
        /// keeps labels from earlier conversions.
        /// </summary>
        public static string Convert(FlowDocument document, List<string> dropped)
        {
            var blocks = new List<string>();
            foreach (Block block in document.Blocks)
                AddBlock(block, blocks, dropped);

            // Zero-length block strings are removed so they don't add runs of extra blank lines,
            // and the final Trim strips whitespace at the two ends.
            return string.Join("\n\n", blocks.Where(b => b.Length > 0)).Trim();
        }

        private static void AddBlock(Block block, List<string> blocks, List<string> dropped)
        {
            switch (block)
            {
                case Paragraph paragraph:
                {
                    // Only an alignment set directly on the paragraph is reported. An inherited
                    // alignment, or an explicit Left, passes silently.
                    if (IsLocal(paragraph, Block.TextAlignmentProperty)
                        && paragraph.TextAlignment != TextAlignment.Left)
                        Drop(dropped, "text alignment");

                    string inlines = Inlines(paragraph.Inlines, dropped).Trim();
                    // Example: a paragraph whose text is all size 20 with text "Intro" becomes "##
                    // Intro".
                    blocks.Add(HeadingPrefix(paragraph) + inlines);
                    break;
                }

                case List list:
                    blocks.Add(ListText(list, 0, dropped));
                    break;

                case Section section:
                    foreach (Block inner in section.Blocks)
                        AddBlock(inner, blocks, dropped);
                    break;

                default:
                    // Tables and embedded content have no Markdown equivalent here.
                    Drop(dropped, "tables and embedded content");
                    // The drop is recorded, but the block's plain text is still kept, escaped, so
                    // no words are lost.
                    blocks.Add(Escape(new TextRange(block.ContentStart, block.ContentEnd).Text.Trim()));
                    break;
            }
        }

        /// <summary>ATX heading marker for the paragraph's text size, or none for body text.</summary>
        private static string HeadingPrefix(Paragraph paragraph)
        {
            // FontSizeOf returns 0 when the size can't be settled, which falls through to body
            // text. A size of 18 gives "### ", and 14 gives no prefix.
            double size = FontSizeOf(paragraph);
            if (size >= 24) return "# ";
            if (size >= 19) return "## ";
            if (size >= 16) return "### ";
            return "";
        }

        /// <summary>
        /// Heading level comes from how large the paragraph's text was, because that
        /// is what the heading actually was inside the application.
        /// </summary>
        private static double FontSizeOf(Paragraph paragraph)
        {
            // A size set on the paragraph itself wins; otherwise all non-blank runs
            // must agree on one size.
            if (IsLocal(paragraph, TextElement.FontSizeProperty)) return paragraph.FontSize;

            // Blank runs are ignored so that a space in another size doesn't block detection. For
            // example, runs at 24 plus a space at 12 still give 24, and so "# ".
            var runs = Runs(paragraph.Inlines).Where(r => r.Text.Trim().Length > 0).ToList();
            if (runs.Count > 0 && runs.All(r => r.FontSize == runs[0].FontSize)) return runs[0].FontSize;
            return 0;
        }

        /// <summary>
        /// Yields runs depth-first, descending into every Span subtype such as Bold or Hyperlink.
        /// LineBreak and InlineUIContainer contribute nothing to the size check.
        /// </summary>
        private static IEnumerable<Run> Runs(InlineCollection inlines)
        {
            foreach (Inline inline in inlines)
            {
                switch (inline)
                {
                    case Run run: yield return run; break;
                    case Span span:
                        foreach (Run run in Runs(span.Inlines)) yield return run;
                        break;
                }
            }
        }

        private static string ListText(List list, int depth, List<string> dropped)
        {
            var sb = new StringBuilder();
            int ordinal = list.StartIndex;

            foreach (ListItem item in list.ListItems)
            {
                // Markdown has only numbered ordered lists, so roman and lettered styles are
                // written as decimals. For example, StartIndex 3 gives "3. " then "4. ". Every
                // other marker style becomes "- ".
                string prefix = list.MarkerStyle
                    is TextMarkerStyle.Decimal or TextMarkerStyle.UpperRoman or TextMarkerStyle.LowerRoman
                    or TextMarkerStyle.UpperLatin or TextMarkerStyle.LowerLatin
                        ? $"{ordinal++}. "
                        : "- ";

                bool first = true;
                foreach (Block block in item.Blocks)
                {
                    if (block is List nested)
                    {
                        sb.Append(ListText(nested, depth + 1, dropped)).Append('\n');
                        continue;
                    }

                    string text = block is Paragraph paragraph
                        ? Inlines(paragraph.Inlines, dropped).Trim()
                        : Escape(new TextRange(block.ContentStart, block.ContentEnd).Text.Trim());

                    // Each nesting level indents by two spaces. Only the item's first non-list
                    // block gets the marker; later blocks are indented by the marker's width, e.g.
                    // two spaces for "- ", so they stay inside the item.
                    sb.Append(new string(' ', depth * 2)).Append(first ? prefix : new string(' ', prefix.Length)).Append(text).Append('\n');
                    first = false;
                }
            }

            // The last newline is trimmed because Convert supplies the separators between blocks.
            return sb.ToString().TrimEnd('\n');
        }

        private static string Inlines(InlineCollection inlines, List<string> dropped)
        {
            var sb = new StringBuilder();

            foreach (Inline inline in inlines)
            {
                switch (inline)
                {
                    case Run run:
                    {
                        // Escaping happens before Styled, so the markers Styled adds are not
                        // themselves escaped.
                        sb.Append(Styled(run, Escape(run.Text), dropped));
                        break;
                    }
                    case LineBreak:
                        // Two trailing spaces followed by a newline is Markdown's hard line break.
                        sb.Append("  \n");
                        break;
                    // This case must come before Span, because Hyperlink derives from Span and
                    // would otherwise lose its target.
                    case Hyperlink link:
                    {
                        string text = Inlines(link.Inlines, dropped);
                        // A link with no NavigateUri keeps only its converted text.
                        sb.Append(link.NavigateUri != null ? $"[{text}]({link.NavigateUri})" : text);
                        break;
                    }
                    case Span span:
                        sb.Append(Inlines(span.Inlines, dropped));
                        break;
                    case InlineUIContainer:
                        Drop(dropped, "embedded content");
                        break;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Editor formatting that has a Markdown equivalent, applied around the text.
        /// Leading and trailing spaces stay outside the markers, otherwise a run ending
        /// in a space renders as literal asterisks.
        /// </summary>
        private static string Styled(Run run, string text, List<string> dropped)
        {
            // Whitespace-only text is returned unstyled and records no drops, so markers never
            // wrap nothing.
            if (text.Trim().Length == 0) return text;

            // Only values set locally on the run are reported; colors or fonts inherited from
            // ancestors aren't checked here.
            if (IsLocal(run, TextElement.ForegroundProperty) || IsLocal(run, TextElement.BackgroundProperty))
                Drop(dropped, "text color");
            if (IsLocal(run, TextElement.FontFamilyProperty))
                Drop(dropped, "font");

            // Decorations also collects those of enclosing spans, so underline from an enclosing
            // Underline element is detected too.
            var decorations = Decorations(run);
            if (decorations.Any(d => d.Location == TextDecorationLocation.Underline))
                Drop(dropped, "underline");

            // Example: " bold " splits into leading " ", body "bold" and trailing " ", giving "
            // **bold** ".
            string leading = text[..(text.Length - text.TrimStart().Length)];
            string trailing = text[(text.TrimEnd().Length)..];
            string body = text.Trim();

            // The wrappers nest in a fixed order: strikethrough innermost, then italic, then bold.
            // So bold italic "x" becomes "***x***".
            if (decorations.Any(d => d.Location == TextDecorationLocation.Strikethrough)) body = $"~~{body}~~";
            if (run.FontStyle == FontStyles.Italic || run.FontStyle == FontStyles.Oblique) body = $"*{body}*";
            // SemiBold (600) and heavier count as bold; Medium (500) does not.
            if (run.FontWeight.ToOpenTypeWeight() >= FontWeights.SemiBold.ToOpenTypeWeight()) body = $"**{body}**";

            return leading + body + trailing;
        }

        private static List<TextDecoration> Decorations(Inline inline)
        {
            var found = new List<TextDecoration>();
            // Walks up through Parent while it is still an Inline, stopping at the first
            // non-inline ancestor such as the containing Paragraph.
            for (DependencyObject? o = inline; o is Inline current; o = current.Parent)
                if (current.TextDecorations != null)
                    found.AddRange(current.TextDecorations);
            return found;
        }

        /// <summary>
        /// Escapes Markdown markers in body text so the author's words are not
        /// rewritten, plus a leading heading or quote marker. Apostrophes and
        /// ordinary punctuation are left alone.
        /// </summary>
        private static string Escape(string text)
        {
            var sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                // For example, "a*b [c]" becomes "a\*b \[c\]".
                if (c is '\\' or '*' or '_' or '`' or '~' or '[' or ']')
                    sb.Append('\\');
                sb.Append(c);
            }

            string escaped = sb.ToString();
            // Only the first character is checked: "# x" becomes "\# x", so the line isn't read as
            // a heading or quote.
            if (escaped.Length > 0 && escaped[0] is '#' or '>') escaped = @"\" + escaped;
            return escaped;
        }

        /// <summary>
        /// Values that come from styles, inheritance or defaults leave the local value unset and
        /// count as not local.
        /// </summary>
        private static bool IsLocal(DependencyObject element, DependencyProperty property)
            => element.ReadLocalValue(property) != DependencyProperty.UnsetValue;

        private static void Drop(List<string> dropped, string what)
        {
            // Keeps each label once, in the order it was first seen.
            if (!dropped.Contains(what)) dropped.Add(what);
        }
    }
}
