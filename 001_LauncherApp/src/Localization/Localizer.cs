using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Launcher.App.Localization;

/// <summary>
/// Resuelve los textos de la UI a partir de los <c>.resx</c> embebidos
/// (<see cref="ResourceManager"/>) y notifica a los enlaces XAML
/// (<c>Source={x:Static loc:Localizer.Instance}, Path=[Clave]</c>) cuando cambia
/// el idioma. Además guarda un «overlay» opcional con textos adicionales que
/// se superpone a los recursos locales, que siguen siendo el valor de respaldo.
/// </summary>
public sealed class Localizer : INotifyPropertyChanged
{
    private static readonly ResourceManager Resources =
        new("Launcher.App.Localization.Strings", typeof(Localizer).Assembly);

    public static Localizer Instance { get; } = new();

    private CultureInfo _culture = CultureInfo.GetCultureInfo("en");
    private IReadOnlyDictionary<string, string> _overrides =
        new Dictionary<string, string>();

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>Cultura de interfaz activa (p. ej. «es» o «en»).</summary>
    public CultureInfo Culture => _culture;

    /// <summary>
    /// Texto de la clave <paramref name="key"/> para el idioma activo. Si no
    /// existe, devuelve la propia clave (visibilizando el hueco).
    /// </summary>
    public string this[string key]
    {
        // An override wins, then the resx entry for _culture, then the key itself. The key makes a
        // missing text visible.
        get => _overrides.TryGetValue(key, out var overridden)
            ? overridden
            : Resources.GetString(key, _culture) ?? key;
    }

    /// <summary>Texto compuesto de la clave, con <see cref="string.Format"/>.</summary>
    public string Format(string key, params object[] arguments)
    {
        try
        {
            // An override whose placeholders do not fit the arguments throws FormatException. The
            // resx text is then used instead.
            return string.Format(_culture, this[key], arguments);
        }
        catch (FormatException)
        {
            var fallback = Resources.GetString(key, _culture) ?? key;
            // This can still throw if the resx text itself does not fit the arguments.
            return string.Format(_culture, fallback, arguments);
        }
    }

    /// <summary>
    /// Cambia el idioma activo. Un código desconocido cae al inglés. Los
    /// overlays guardados se descartan: vinieron con el idioma anterior.
    /// </summary>
    public void SetLanguage(string language)
    {
        CultureInfo culture;
        try
        {
            // A code that is not a valid culture falls back to "en".
            culture = CultureInfo.GetCultureInfo(language);
        }
        catch (CultureNotFoundException)
        {
            culture = CultureInfo.GetCultureInfo("en");
        }

        // Same culture: the overrides stay and no change is raised.
        if (Equals(culture, _culture))
        {
            return;
        }

        _culture = culture;
        // Overrides are cleared before notifying, so bindings never show texts from the old
        // language.
        _overrides = new Dictionary<string, string>();
        CultureInfo.CurrentUICulture = culture;
        // Also sets the default for threads started later, so their resource lookups use the new
        // language.
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        NotifyChanged();
    }

    /// <summary>
    /// Aplica textos que prevalecen sobre los de respaldo locales.
    /// </summary>
    public void SetOverrides(IReadOnlyDictionary<string, string> overrides)
    {
        // The caller's dictionary is stored as given, not copied.
        _overrides = overrides;
        NotifyChanged();
    }

    private void NotifyChanged()
    {
        // "Item" and "Item[]" are both raised so indexer bindings refresh under either property
        // name.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item"));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Culture"));
    }
}
