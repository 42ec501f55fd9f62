using System.Windows;

namespace iDEA.TestExecutive.Example.Views;

/// <summary>
/// Interaction logic for ZoomboxWindow.xaml
/// </summary>
public partial class ZoomboxWindow : Window
{
    /// <summary>
    /// The code-behind only loads ZoomboxWindow.xaml and assigns no view model.
    /// </summary>
    public ZoomboxWindow()
    {
        InitializeComponent();
    }
}
