using Avalonia.Data.Converters;

namespace Launcher.App.ViewModels;

/// <summary>
/// Convertidores de anchura de tarjeta: la sección de eventos ocupa 2 columnas, el resto 1.
/// </summary>
public static class Converters
{
    /// <summary>
    /// The bound value says whether the card is the events section; true gives 2 columns, false
    /// gives 1.
    /// </summary>
    public static readonly IValueConverter EventsColumns = new FuncValueConverter<bool, int>(isEvents => isEvents ? 2 : 1);
}
