using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanvoTo.CommonPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AutoUpdateView : ContentPage
    {
        public AutoUpdateView()
        {
            // Builds the page from compiled XAML; its x:Class must name this class.
            InitializeComponent();
        }
    }
}
