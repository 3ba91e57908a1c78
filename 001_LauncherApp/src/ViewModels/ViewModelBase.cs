using CommunityToolkit.Mvvm.ComponentModel;

namespace Launcher.App.ViewModels;

/// <summary>
/// Base of every view model; the view locator shows <c>XView</c> for <c>XViewModel</c>.
/// </summary>
public abstract class ViewModelBase : ObservableObject;
