using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Launcher.App.ViewModels;

namespace Launcher.App;

/// <summary>
/// Shows <c>Launcher.App.Views.XView</c> for <c>Launcher.App.ViewModels.XViewModel</c>.
/// </summary>
public sealed class ViewLocator : IDataTemplate
{
    public bool Match(object? data) => data is ViewModelBase;

    public Control? Build(object? data)
    {
        var name = data!.GetType().FullName!.Replace(".ViewModels.", ".Views.", StringComparison.Ordinal)
            .Replace("ViewModel", "View", StringComparison.Ordinal);
        return Type.GetType(name) is { } type
            ? (Control)Activator.CreateInstance(type)!
            : new TextBlock { Text = name };
    }
}
