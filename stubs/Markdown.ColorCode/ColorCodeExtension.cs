// Stand-in for the Markdown.ColorCode package (not served here): UseColorCode() adds a Markdig extension that
// renders fenced code blocks with a known language through ColorCode.HTML's formatter.
using System.Linq;
using ColorCode;
using Markdig;
using Markdig.Renderers;
using Markdig.Renderers.Html;
using Markdig.Syntax;

namespace Markdown.ColorCode
{
    public static class MarkdownPipelineBuilderExtensions
    {
        public static MarkdownPipelineBuilder UseColorCode(this MarkdownPipelineBuilder pipeline)
        {
            pipeline.Extensions.AddIfNotAlready(new ColorCodeExtension());
            return pipeline;
        }
    }

    public class ColorCodeExtension : IMarkdownExtension
    {
        public void Setup(MarkdownPipelineBuilder pipeline) { }

        public void Setup(MarkdownPipeline pipeline, IMarkdownRenderer renderer)
        {
            if (renderer is not HtmlRenderer html) return;
            var plain = html.ObjectRenderers.FindExact<CodeBlockRenderer>();
            if (plain == null) return;
            html.ObjectRenderers.Replace<CodeBlockRenderer>(new ColorCodeBlockRenderer(plain));
        }
    }

    public class ColorCodeBlockRenderer(CodeBlockRenderer plain) : HtmlObjectRenderer<CodeBlock>
    {
        protected override void Write(HtmlRenderer renderer, CodeBlock block)
        {
            var language = block is FencedCodeBlock fenced && !string.IsNullOrEmpty(fenced.Info)
                ? Languages.FindById(fenced.Info)
                : null;
            if (language == null)
            {
                plain.Write(renderer, block);
                return;
            }

            string code = string.Join("\n", block.Lines.Lines.Take(block.Lines.Count).Select(l => l.Slice.ToString()));
            renderer.Write(new HtmlFormatter().GetHtmlString(code, language));
        }
    }
}
