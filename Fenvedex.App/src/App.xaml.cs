/*
 * Application root that loads its XAML resources and opens a window hosting MainPage.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Fenvedex.App
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window gets a fixed title and a minimum size of 420 by 560.
        /// </summary>
        protected override Window CreateWindow(IActivationState activationState) =>
            new Window(new MainPage())
            {
                Title = "Fenvedex",
                MinimumWidth = 420,
                MinimumHeight = 560,
            };
    }
}
