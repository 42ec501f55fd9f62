/*
 * Code-behind for the main shell window; its constructor loads the XAML layout.
 */
using IDEA.TestExecutive.App.Window;

namespace iDEA.TestExecutive.Example.Views;
public partial class MainWindow : TesterMetroWindow
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
