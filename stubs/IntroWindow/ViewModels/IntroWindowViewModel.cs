// Stand-in for the maker's intro window: pages through the pages, and closes with true after the last.
using System.Threading.Tasks;
using Caliburn.Micro;

namespace IntroWindow.ViewModels
{
    public class IntroWindowViewModel : Screen
    {
        readonly IntroPageViewModel[] _pages;
        int _pageIndex;

        public IntroWindowViewModel(string title, IntroPageViewModel[] pages)
        {
            DisplayName = title;
            _pages = pages;
        }

        public IntroPageViewModel CurrentPage => _pages[_pageIndex];
        public bool CanGoBack => _pageIndex > 0;
        public string NextText => _pageIndex < _pages.Length - 1 ? "Next" : "Done";

        public void GoBack()
        {
            _pageIndex--;
            Refresh();
        }

        public async Task Next()
        {
            if ( _pageIndex == _pages.Length - 1 ) {
                await TryCloseAsync(true);
                return;
            }
            _pageIndex++;
            Refresh();
        }
    }
}
