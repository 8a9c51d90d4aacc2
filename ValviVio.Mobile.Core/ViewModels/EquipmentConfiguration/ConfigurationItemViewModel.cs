/*
 * Abstract base for rows of a configuration list: each subclass supplies OnSelected, and the row
 * carries a parameter name, help icon, info command and an Order value.
 */
using System.Threading.Tasks;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration
{
    public abstract class ConfigurationItemViewModel : ViewModelBase
    {
        protected ConfigurationItemViewModel()
        {
            
        }

        public abstract Task OnSelected();
      
        public string ParameterName { get; set; }

        public FormattedString HelpIcon { get; set; }

        public Command InfoCmd { get; set; }

        private bool _haveDescriptoin;
        /// <summary>
        /// Goes through SetProperty and raises change notification, unlike the plain
        /// auto-properties here, so bindings follow later changes.
        /// </summary>
        public bool HaveDescription
        {
            get
            {
                return _haveDescriptoin;
            }
            set
            {
                SetProperty(ref _haveDescriptoin, value);
            }
        }

        public int Order { get; set; }

    }
}
