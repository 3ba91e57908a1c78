namespace Launcher.Core.Patching;

/// <summary>Error tipado de la actualización. <see cref="Kind"/> y <see cref="FilePath"/> son inmutables; el resto de campos
/// adicionales son init-only y opcionales.</summary>
public sealed class PatchException : Exception
{
    public PatchException(PatchErrorKind kind, string? filePath = null, Exception? innerException = null)
        : base(filePath is null ? kind.ToString() : $"{kind}: {filePath}", innerException)
    {
        Kind = kind;
        FilePath = filePath;
    }

    /// <summary>Clase de error. Solo se fija por constructor.</summary>
    public PatchErrorKind Kind { get; }

    /// <summary>Ruta (lógica) del fichero implicado, cuando aplique.</summary>
    public string? FilePath { get; }

    /// <summary>HTTP status de origen, cuando aplique.</summary>
    public int? StatusCode { get; init; }

    /// <summary>Nº de ficheros que no pasaron (para <see cref="PatchErrorKind.HashMismatch"/>).</summary>
    public int FailedFiles { get; init; }

    /// <summary>Bytes requeridos vs libres para <see cref="PatchErrorKind.InsufficientSpace"/>.</summary>
    public long RequiredBytes { get; init; }
}
