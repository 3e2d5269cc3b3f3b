/*
 * Adds nothing to Screen; MainContentViewModel shows it when no supported volumes exist.
 */
using RocketApp.Attributes;
using Caliburn.Micro;

namespace MainApp.ViewModels
{
    class NoDrivesViewModel : Screen
    {
    }
}
