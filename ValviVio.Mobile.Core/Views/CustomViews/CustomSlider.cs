using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.CustomViews
{
    /// <summary>
    /// A slider from 0 to Max whose position is Progress, kept in step both ways.
    /// </summary>
    public class CustomSlider : Slider
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double),
            typeof(CustomSlider), 0d, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Slider)b).Value = (double)n);

        public CustomSlider()
        {
            ValueChanged += (s, e) => Progress = e.NewValue;
        }

        public double Max
        {
            get => Maximum;
            set => Maximum = value;
        }

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }
    }
}
