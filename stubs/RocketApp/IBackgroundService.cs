// Stand-in for the maker's RocketApp framework: a service that the start creates and starts.
namespace RocketApp
{
    public interface IBackgroundService
    {
        void Start();
    }
}
