/*
 * Code-behind of the main WPF window; its constructor only loads the content declared in XAML.
 */
using System.Windows;

namespace WlzActivityAssistant.View
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
