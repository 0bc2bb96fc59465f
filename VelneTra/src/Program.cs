/*
 * Custom entry point that shows a splash screen, then creates and runs the WPF application.
 */
using System;
using System.Data.SqlServerCe;
using System.Windows;
using log4net;
using log4net.Config;

namespace VelneTra
{

    public partial class App
    {
        [STAThread]
        public static void Main()
        {
            SplashScreen splashScreen = new SplashScreen("images/splashscreen.jpg");
            // Passing true lets the splash close by itself once the application has loaded.
            splashScreen.Show(true);

            var app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
