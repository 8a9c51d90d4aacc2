/*
 * Provides the shared paging logic for calibration wizards: a zero-based Position bounded by
 * Count, a "current/total" progress label, and Next and Previous commands. The commands are
 * created lazily and bound to the virtual Next and Previous, so derived wizards run their own step
 * logic and then call the base methods to move. Derived classes must set Count to their page
 * count, because the bounds and the label read it.
 */
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.LightsCalibrations
{
    public class CalibrationViewModelBase : ViewModelBase
    {
        private readonly IBleMessagingService _bleMessagingService;

        private int _position;
        private FormattedString _progression;
        private bool _isNextVisible;
        private bool _isPreviousVisible;

        private Command _previousCommand;
        private Command _nextCommand;
        
        public CalibrationViewModelBase(IBleMessagingService bleMessagingService, IResourceService resourceService)
        {
            _bleMessagingService = bleMessagingService;
            ResourceService = resourceService;
        }

        public IResourceService ResourceService { get; }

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

        public bool IsNextVisible
        {
            get => _isNextVisible;
            set => SetProperty(ref _isNextVisible, value);
        }

        public bool IsPreviousVisible
        {
            get => _isPreviousVisible;
            set => SetProperty(ref _isPreviousVisible, value);
        }

        public int Count { get; set; }

        /// <summary>
        /// Because Previous and Next are virtual, the commands run the derived overrides.
        /// </summary>
        public Command PreviousCmd => _previousCommand ?? (_previousCommand = new Command(Previous));
        public Command NextCmd => _nextCommand ?? (_nextCommand = new Command(Next));

        /// <summary>
        /// Draws the progress label for the current page and turns the laser on when the page is
        /// shown.
        /// </summary>
        public override Task OnNavigatedTo(object navigationData)
        {
            SetProgression();
            SendLaserMessage(Laser.LaserOn);

            return Task.FromResult(true);
        }

        public void SendLaserMessage(Laser laserState)
        {
            _bleMessagingService.SendLaserMessage(laserState);
        }
        protected virtual void Next(object obj)
        {
            // Does nothing on the last page; with Count 0, 0 >= -1 also stops it.
            if (Position >= Count - 1) return;
            Position++;
            SetProgression();
        }

        protected virtual void Previous(object obj)
        {
            // Does nothing on the first page, so Position never goes below 0.
            if (Position <= 0) return;
            Position--;
            SetProgression();
        }

        /// <summary>
        /// For Position 2 and Count 4 the label reads a bold "3" followed by "/4". Previous is
        /// hidden only on the first page, and Next is always visible.
        /// </summary>
        private void SetProgression()
        {
            Progression = new FormattedString();
            Progression.Spans.Add(new Span { FontSize = 20, FontAttributes = FontAttributes.Bold, Text = (Position + 1).ToString() });
            Progression.Spans.Add(new Span { FontSize = 20, Text = $"/{Count}" });

            IsPreviousVisible = (Position != 0);
            IsNextVisible = true;
        }

    }
}
