using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Services.Storage;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Windows.Input;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.Tutoriel
{
    /// <summary>
    /// First-run tutorial: one picture per page, Previous/Next, and a "never show again" box kept
    /// in storage when the tutorial is closed.
    /// </summary>
    public class TutorielViewModel : ViewModelBase
    {
        private const int Count = 3;

        private readonly INavigationService _navigationService;
        private readonly IStorageService _storageService;

        private int _position;
        private bool _isSelected;
        private FormattedString _progression;

        public TutorielViewModel(INavigationService navigationService, IStorageService storageService)
        {
            _navigationService = navigationService;
            _storageService = storageService;

            CheckPic = FormattedText.ImageWithText(20, '\ue92c', "calberixV1");
            CheckCmd = new Command(() => IsSelected = !IsSelected);
            PreviousCmd = new Command(() => Move(-1));
            NextCmd = new Command(() => Move(1));
            CloseCmd = new Command(Close);
            Move(0);
        }

        public ICommand CheckCmd { get; }

        public ICommand PreviousCmd { get; }

        public ICommand NextCmd { get; }

        public ICommand CloseCmd { get; }

        public FormattedString CheckPic { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public int Position
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        public FormattedString Progression
        {
            get => _progression;
            set => SetProperty(ref _progression, value);
        }

        /// <summary>
        /// The pictures are the platform images Tutoriel1.png to Tutoriel3.png.
        /// </summary>
        public ImageSource Image => ImageSource.FromFile($"Tutoriel{Position + 1}.png");

        public bool IsPreviousVisible => Position > 0;

        public bool NextIsEnabled => Position < Count - 1;

        public bool IsNextVisible => NextIsEnabled;

        private void Move(int step)
        {
            if (Position + step < 0 || Position + step >= Count) return;
            Position += step;
            // Shows the 1-based page, e.g. a bold "2" followed by "/3".
            Progression = new FormattedString();
            Progression.Spans.Add(new Span { FontSize = 20, FontAttributes = FontAttributes.Bold, Text = (Position + 1).ToString() });
            Progression.Spans.Add(new Span { FontSize = 20, Text = $"/{Count}" });
            OnPropertyChanged(nameof(Image));
            OnPropertyChanged(nameof(IsPreviousVisible));
            OnPropertyChanged(nameof(NextIsEnabled));
            OnPropertyChanged(nameof(IsNextVisible));
        }

        private void Close()
        {
            _storageService.AddOrUpdateProperty(StorageKey.NeverShowAgain, IsSelected);
            _navigationService.NavigateToAsync<ConnectionViewModel>(true);
        }
    }
}
