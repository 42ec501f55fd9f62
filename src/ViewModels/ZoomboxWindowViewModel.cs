/*
 * Empty bindable view model with no state or behavior of its own.
 */
using Prism.Mvvm;

namespace iDEA.TestExecutive.Example.ViewModels;
public class ZoomboxWindowViewModel : BindableBase
{
    public ZoomboxWindowViewModel()
    {
    }
}
