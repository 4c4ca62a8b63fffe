namespace Fenvedex.App;

public partial class MainPage : global::Microsoft.Maui.Controls.ContentPage
{
    public MainPage()
    {
        // Loads index.html and renders Routes into its #app element.
        InitializeComponent();
    }
}
