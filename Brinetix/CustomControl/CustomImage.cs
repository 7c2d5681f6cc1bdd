/*
 * Turns an Xamarin.Forms image into a tappable control: a single-tap recognizer added in the
 * constructor raises ImageClicked.
 */
using System;
using Xamarin.Forms;

namespace Brinetix.CustomControl
{
    public class CustomImage : Xamarin.Forms.Image
    {
        public event EventHandler ImageClicked;
        public CustomImage()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.NumberOfTapsRequired = 1;
            tapGestureRecognizer.Tapped += ImageOn_Clicked;
            this.GestureRecognizers.Add(tapGestureRecognizer);
        }

        protected virtual void ImageOn_Clicked(object sender, EventArgs e)
        {
            // Forwards the recognizer as sender; does nothing when no handler is subscribed.
            this.ImageClicked?.Invoke(sender, e);

        }
    }
}
