/*
 * Wraps one DaliGroup as a selectable list row, copying its name into GroupName once at
 * construction and exposing a Selected flag that GroupDaliForSlaveViewModel toggles to highlight
 * the chosen row.
 */
namespace ValviVio.Mobile.Core.ViewModels
{
    using ValviVio.Mobile.Services.Models.Dali;

    using NS.Common.Xamarin.Forms.ViewModels;

    using System.Threading.Tasks;

    public class DaliGroupViewModel : ViewModelBase
    {
        #region Fields
        private DaliGroup _daliGroup;
        private bool _selected;
        #endregion

        #region Constructors

        public DaliGroupViewModel(DaliGroup daliGroup)
        {
            _daliGroup = daliGroup;

            // GroupName is read only here, so later changes to the wrapped group's Name are not
            // reflected, and a null daliGroup throws NullReferenceException on this line.
            GroupName = _daliGroup.Name;
        }
        #endregion

        #region Properties

        public string GroupName { get; private set; }
        public DaliGroup DaliGroup
        {
            get { return _daliGroup; }
        }

        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }
        #endregion

        #region INavigable Methods
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }
        #endregion

    }
}
