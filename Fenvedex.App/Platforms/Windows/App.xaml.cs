using Microsoft.UI.Xaml;

namespace Fenvedex.App.WinUI
{
    /// <summary>
    /// Der Start unter Windows: MAUIs Windows-Host ruft CreateMauiApp.
    /// </summary>
    public partial class App : MauiWinUIApplication
    {
        public App()
        {
            this.InitializeComponent();
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
