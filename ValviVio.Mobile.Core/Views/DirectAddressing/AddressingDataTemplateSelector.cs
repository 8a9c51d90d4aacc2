/*
 * Picks the Xamarin.Forms template for each bound item by its runtime type, returning one of two
 * templates that are assigned through the properties.
 */
using ValviVio.Mobile.Core.ViewModels.DirectAddressing;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.DirectAddressing
{
    public class AddressingDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Both templates are returned as stored, with no null check.
        /// </summary>
        public DataTemplate MainTitleTemplate { get; set; }
        public DataTemplate SecondaryTitleTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (item)
            {
                case BAESAdressingItemViewModel _:
                    return MainTitleTemplate;

                case GroupBAESAddressingViewModel _:
                    return SecondaryTitleTemplate;

                // Null items and any other type fall back to MainTitleTemplate.
                default:
                    return MainTitleTemplate;
            }
        }
    }
}
