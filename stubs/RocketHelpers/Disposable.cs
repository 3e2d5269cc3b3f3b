// Stand-in for the maker's RocketHelpers library: the dispose pattern, with the work left to Dispose(bool).
using System;

namespace RocketHelpers
{
    public abstract class Disposable : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void Dispose(bool disposing);
    }
}
