/*
 * Code-behind for the main page; it only builds the XAML-defined content.
 */
using Microsoft.Maui.Controls;

namespace Fenvedex.App;

public partial class MainPage : ContentPage
{
    public MainPage()
    {
        InitializeComponent();
    }
}
