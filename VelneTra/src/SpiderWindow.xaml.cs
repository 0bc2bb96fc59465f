/*
 * Declares a WPF window whose only behavior is building its XAML-defined content when constructed.
 */
using System.Data.SqlServerCe;
using System.Security.Cryptography;
using System.Windows;
using log4net;
using VelneTra.Localization;
using VelneTra.Models;
using Microsoft.Win32;

namespace VelneTra
{
    /// <summary>
    /// 蜘蛛窗体对象。
    /// </summary>
    public partial class SpiderWindow : Window
    {
        public SpiderWindow()
        {
            // Loads the paired XAML markup and creates the window's elements before anything can
            // use them.
            InitializeComponent();
        }
    }
}
