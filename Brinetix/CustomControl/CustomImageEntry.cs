using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace Brinetix.CustomControl
{
    /// <summary>
    /// Distinct subclass of Entry so platform renderers can target it separately; they draw its
    /// LineColor and AccentColor. Mask ("XX-XX-XXXX": each X a typed character, the rest
    /// separators) puts the separators into the typed text.
    /// </summary>
    public class CustomImageEntry : Entry
    {
        public static readonly BindableProperty LineColorProperty =
            BindableProperty.Create(nameof(LineColor), typeof(Color), typeof(CustomImageEntry), Color.Default);
        public static readonly BindableProperty AccentColorProperty =
            BindableProperty.Create(nameof(AccentColor), typeof(Color), typeof(CustomImageEntry), Color.Default);
        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create(nameof(Mask), typeof(string), typeof(CustomImageEntry));

        public CustomImageEntry() : base()
        {
            // An emptied entry (the renderer sets "") keeps a null text, as the pages read an empty field.
            TextChanged += (sender, e) => { if (Text == string.Empty) Text = null; else ApplyMask(); };
        }

        public Color LineColor { get { return (Color)GetValue(LineColorProperty); } set { SetValue(LineColorProperty, value); } }
        public Color AccentColor { get { return (Color)GetValue(AccentColorProperty); } set { SetValue(AccentColorProperty, value); } }
        public string Mask { get { return (string)GetValue(MaskProperty); } set { SetValue(MaskProperty, value); } }

        private void ApplyMask()
        {
            if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(Text))
                return;

            // Separators already in the text are dropped and put back at the mask's places, so
            // text already in the mask's form stays as it is.
            var typed = new Queue<char>(Text.Where(c => c == 'X' || Mask.IndexOf(c) < 0));
            var masked = new StringBuilder();
            foreach (char m in Mask)
            {
                if (typed.Count == 0)
                    break;
                masked.Append(m == 'X' ? typed.Dequeue() : m);
            }

            if (masked.ToString() != Text)
                Text = masked.ToString();
        }
    }
}
