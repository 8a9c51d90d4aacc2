// Stands in for FFImageLoading.Transformations' TintTransformation (the package is not served
// here): the colour a CachedImage's picture is tinted with, solid or blended.
namespace FFImageLoading.Transformations
{
    public class TintTransformation
    {
        public bool EnableSolidColor { get; set; }

        /// <summary>The tint as "#RRGGBB" or "#AARRGGBB".</summary>
        public string HexColor { get; set; }
    }
}
