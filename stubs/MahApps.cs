// Stand-in for MahApps.Metro, which no registry serves here, in plain .NET so that the view model
// runs without WPF: the icons carry their kind, and the progress dialog only keeps whether it is
// open.
using MahApps.Metro.Controls.Dialogs;

namespace MahApps.Metro.IconPacks
{
    public enum PackIconCodiconsKind
    {
        Add,
        ClearAll,
        SaveAll
    }

    public class PackIconCodicons
    {
        public PackIconCodiconsKind Kind { get; set; }
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    public class MetroDialogSettings
    {
        public string? NegativeButtonText { get; set; }
    }

    public class ProgressDialogController
    {
        public bool IsOpen { get; private set; } = true;

        public void SetIndeterminate()
        {
        }

        public void SetMessage(string message)
        {
        }

        public Task CloseAsync()
        {
            IsOpen = false;
            return Task.CompletedTask;
        }
    }

    public interface IDialogCoordinator
    {
        Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message,
            bool isCancelable = false, MetroDialogSettings? settings = null);
    }

    public class DialogCoordinator : IDialogCoordinator
    {
        public static IDialogCoordinator Instance { get; } = new DialogCoordinator();

        public Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message,
            bool isCancelable = false, MetroDialogSettings? settings = null) =>
            Task.FromResult(new ProgressDialogController());
    }
}
