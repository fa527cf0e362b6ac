using System.Windows;

namespace WlzActivityAssistant
{
    public partial class App : Application
    {
    }
}
