namespace RaltaRo.ListContent
{
    /// <summary>A pen size, as kept in customStrengths.json.</summary>
    public class StrokeStrength
    {
        /// <summary>
        /// Width and height of the pen tip.
        /// </summary>
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
