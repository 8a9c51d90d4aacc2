// Stands in for FFImageLoading.Forms' CachedImage (the package is not served here): a plain
// Xamarin.Forms Image with the properties the pages set. Nothing is cached or drawn here, so the
// retry delay and the transformations are only kept.
using System.Collections.Generic;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty RetryDelayProperty =
            BindableProperty.Create(nameof(RetryDelay), typeof(int), typeof(CachedImage), 250);

        /// <summary>Milliseconds to wait before loading the source again after a failure.</summary>
        public int RetryDelay
        {
            get => (int)GetValue(RetryDelayProperty);
            set => SetValue(RetryDelayProperty, value);
        }

        /// <summary>Transformations applied to the picture, in order, when it is drawn.</summary>
        public List<TintTransformation> TransformPlugins { get; } = new List<TintTransformation>();
    }
}
