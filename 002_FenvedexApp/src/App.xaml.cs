namespace Fenvedex.App
{
    public partial class App : global::Microsoft.Maui.Controls.Application
    {
        public App()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Each window gets its own new MainPage and cannot shrink below 420 by 560.
        /// </summary>
        protected override global::Microsoft.Maui.Controls.Window CreateWindow(global::Microsoft.Maui.IActivationState activationState) =>
            new global::Microsoft.Maui.Controls.Window(new global::Fenvedex.App.MainPage())
            {
                Title = "Fenvedex",
                MinimumWidth = 420,
                MinimumHeight = 560,
            };
    }
}
