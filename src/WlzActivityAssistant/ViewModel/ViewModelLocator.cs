/*
 * Hands the view a MainViewModel; each read of Main builds a new one, which reloads every resource
 * file.
 */
using GalaSoft.MvvmLight;

namespace WlzActivityAssistant.ViewModel
{
    public class ViewModelLocator
    {
        public MainViewModel Main
        {
            get
            {
                return new MainViewModel();
            }
        }
    }
}
