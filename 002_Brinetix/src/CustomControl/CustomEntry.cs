using Xamarin.Forms;

namespace Brinetix.CustomControl
{
    /// <summary>
    /// Distinct subclass of Entry so platform renderers can target it separately; adds no behavior
    /// itself.
    /// </summary>
    public class CustomEntry : Entry
    {
        public CustomEntry() : base()
        {
        }
    }
}
