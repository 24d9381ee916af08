/*
 * Page whose layout comes entirely from its XAML markup.
 */
using MivaRel.Components;

namespace MivaRel
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            // Named XAML controls exist only after this call.
            InitializeComponent();
        }
    }
}
