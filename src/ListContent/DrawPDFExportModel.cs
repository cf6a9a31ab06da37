namespace RaltaRo.ListContent
{
    /// <summary>A drawing page rendered for the PDF export: its picture and size.</summary>
    public class DrawPDFExportModel
    {
        /// <summary>
        /// The page's rendered picture; Width and Height give its size in the PDF.
        /// </summary>
        public string FilePath { get; set; } = "";
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
