// Stand-in for the maker's MVVM framework (NS.Common.Xamarin.Forms, not served): a data template built by code.
using System;
using global::Xamarin.Forms;

namespace NS.Common.Xamarin.Forms.Controls
{
    public class NSDataTemplate : DataTemplate
    {
        public NSDataTemplate(Func<object> loadTemplate) : base(loadTemplate)
        {
        }
    }
}
