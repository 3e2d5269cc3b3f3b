/*
 * An immutable name and sort value for a group of drive items.
 */
namespace MainApp.ViewModels
{
    class GroupViewModel
    {
        public GroupViewModel(string name, int sort)
        {
            this.Name = name;
            this.Sort = sort;
        }

        public string Name { get; }

        public int Sort { get; }
    }
}
