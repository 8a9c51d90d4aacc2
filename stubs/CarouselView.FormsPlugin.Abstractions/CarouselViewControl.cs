// Stands in for CarouselView.FormsPlugin's CarouselViewControl (the package is not served here):
// a plain ContentView whose content is the item at Position, built through ItemTemplate (a
// DataTemplateSelector picks the template per item). Pages change only when Position or the items
// change; there is no swiping or animation to run, so those settings are only kept.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum CarouselViewOrientation
    {
        Horizontal,
        Vertical
    }

    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IEnumerable), typeof(CarouselViewControl), propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position),
            typeof(int), typeof(CarouselViewControl), 0, propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowCurrent());

        private DataTemplate _itemTemplate;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => _itemTemplate;
            set { _itemTemplate = value; ShowCurrent(); }
        }

        public bool IsSwipeEnabled { get; set; } = true;

        public bool AnimateTransition { get; set; } = true;

        public int InterPageSpacing { get; set; }

        public CarouselViewOrientation Orientation { get; set; }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var carousel = (CarouselViewControl)bindable;
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= carousel.OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += carousel.OnItemsChanged;
            carousel.ShowCurrent();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowCurrent();

        private void ShowCurrent()
        {
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(Position);
            var template = item == null || ItemTemplate == null ? null
                : ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var content = template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view != null)
                view.BindingContext = item;
            Content = view;
        }
    }
}
