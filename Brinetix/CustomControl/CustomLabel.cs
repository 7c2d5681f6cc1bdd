/*
 * Label with a bindable IsUnderline flag whose change callback sets TextDecorations to Underline
 * when it is true and None when it is false.
 */
using Xamarin.Forms;

namespace Brinetix.CustomControl
{
    /// <summary>
    /// Label whose IsUnderline underlines its text.
    /// </summary>
    public class CustomLabel : Label
    {
        /// <summary>
        /// A label that never sets the flag gets no callback and keeps its own TextDecorations.
        /// </summary>
        public static readonly BindableProperty IsUnderlineProperty =
            BindableProperty.Create(nameof(IsUnderline), typeof(bool), typeof(CustomLabel), false,
                propertyChanged: (b, o, n) => ((CustomLabel)b).TextDecorations = (bool)n ? TextDecorations.Underline : TextDecorations.None);

        public bool IsUnderline { get { return (bool)GetValue(IsUnderlineProperty); } set { SetValue(IsUnderlineProperty, value); } }
    }
}
