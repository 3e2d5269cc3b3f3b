// Stand-in for Caliburn.Micro's WPF half, which no registry serves: shows a view model in a window.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);

        Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }
}
