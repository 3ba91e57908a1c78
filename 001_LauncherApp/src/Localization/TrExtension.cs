using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;

namespace Launcher.App.Localization;

/// <summary>
/// Atajo XAML para un texto localizado: <c>{loc:Tr Clave}</c>.
/// Devuelve un enlace a <see cref="Localizer.Instance"/> por la ruta de la
/// clave, de modo que el texto se actualiza al cambiar el idioma.
/// </summary>
public sealed class TrExtension : MarkupExtension
{
    public TrExtension(string key) => Key = key;

    public string Key { get; }

    /// <summary>
    /// A reflection binding to the indexer path [Key] on the shared instance. Text changes whenever
    /// Localizer notifies.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider) =>
        new ReflectionBindingExtension($"[{Key}]")
        {
            Source = Localizer.Instance,
            Mode = BindingMode.OneWay
        }.ProvideValue(serviceProvider);
}
