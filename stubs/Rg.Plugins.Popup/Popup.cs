// Stand-in for the Rg.Plugins.Popup package (not served by NuGet): only the members this app
// calls. Popups are kept on a real stack; no platform window draws them (see README.md).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>Holds what the XAML sets; nothing here animates.</summary>
    public class ScaleAnimation
    {
        public Enums.MoveAnimationOptions PositionIn { get; set; }
        public Enums.MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
        public ScaleAnimation Animation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        private readonly List<Pages.PopupPage> _stack = new List<Pages.PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>The shown popups, the top one last.</summary>
        public IReadOnlyList<Pages.PopupPage> PopupStack => _stack.ToArray();

        public Task PushAsync(Pages.PopupPage page, bool animate = true)
        {
            if (_stack.Contains(page))
                throw new InvalidOperationException("The popup is already shown.");
            _stack.Add(page);
            return Task.CompletedTask;
        }

        public Task RemovePageAsync(Pages.PopupPage page, bool animate = true)
        {
            if (!_stack.Remove(page))
                throw new InvalidOperationException("The popup is not shown.");
            return Task.CompletedTask;
        }
    }
}
