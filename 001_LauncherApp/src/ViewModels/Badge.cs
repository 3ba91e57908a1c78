/*
 * Builds the coloured news badges: four shared palettes are created once, each with a translucent
 * background and border in its base colour and opaque text, and callers get a copy of one palette
 * with their text upper-cased.
 */
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace Launcher.App.ViewModels;

/// <summary>
/// Insignia de color de una noticia: fondo y borde translúcidos del color del estado, texto sólido.
/// </summary>
public sealed record Badge(string Text, IBrush Background, IBrush BorderBrush, IBrush Foreground)
{
    private static readonly Badge Primary = Create(0xFBBF24u, 0xFBBF24u, 0.15, 0.30);
    private static readonly Badge Accent = Create(0x00E5FFu, 0x00E5FFu, 0.12, 0.25);
    private static readonly Badge Green = Create(0x22C55Eu, 0x4ADE80u, 0.15, 0.30);
    private static readonly Badge Yellow = Create(0xEAB308u, 0xFACC15u, 0.15, 0.30);

    /// <summary>
    /// Unknown slugs fall back to the Primary palette, and `with` copies the shared badge, so the
    /// static instances keep their empty text.
    /// </summary>
    public static Badge ForCategory(string slug, string name) => (slug switch
    {
        "actualizacion" => Green,
        "evento" => Primary,
        "comunidad" => Accent,
        "mantenimiento" => Yellow,
        _ => Primary,
    }) with
    {
        Text = name.ToUpperInvariant(),
    };

    public static Badge Featured(string text) => Accent with { Text = text.ToUpperInvariant() };

    /// <summary>
    /// Background and border share the base colour at different alphas, while the text may use a
    /// separate colour.
    /// </summary>
    private static Badge Create(uint baseRgb, uint textRgb, double backgroundAlpha, double borderAlpha) =>
        new(string.Empty, Brush(baseRgb, backgroundAlpha), Brush(baseRgb, borderAlpha), Brush(textRgb, 1.0));

    /// <summary>
    /// Alpha is scaled to 0–255 and rounded, so 0.15 gives 38; shifts and byte casts split the
    /// channels, so 0x112233 gives 0x11, 0x22 and 0x33.
    /// </summary>
    private static ImmutableSolidColorBrush Brush(uint rgb, double alpha) =>
        new(Color.FromArgb(
            (byte)Math.Round(alpha * 255),
            (byte)(rgb >> 16),
            (byte)(rgb >> 8),
            (byte)rgb));
}
