// Stand-in for the maker's intro window: one page, with a title, a picture and a text.
using System.Windows.Media;

namespace IntroWindow.ViewModels
{
    public class IntroPageViewModel
    {
        public IntroPageViewModel(string title, ImageSource image, string text)
        {
            Title = title;
            Image = image;
            Text = text;
        }

        public string Title { get; }
        public ImageSource Image { get; }
        public string Text { get; }
    }
}
