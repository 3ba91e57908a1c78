using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Launcher.Core.Api
{
    // Contexto de serialización generado en compilación para los DTOs de contrato de la API.
    // Los nombres JSON se derivan en snake_case mediante
    // JsonSourceGenerationOptions.PropertyNamingPolicy (SnakeCaseLower), y las propiedades
    // nulas se omiten al escribir.
    [JsonSourceGenerationOptions(
        PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
    // Peticiones
    [JsonSerializable(typeof(LoginRequestDto))]
    [JsonSerializable(typeof(UpdateProfileRequestDto))]
    [JsonSerializable(typeof(ChangePasswordRequestDto))]
    // Respuestas / contratos de sesión que el cliente consume inmediatamente.
    [JsonSerializable(typeof(LoginResponseDto))]
    [JsonSerializable(typeof(DataEnvelope<UserDto>))]
    // Datos públicos del gateway: noticias, categorías, update y error común.
    [JsonSerializable(typeof(DataEnvelope<NewsItemDto>))]
    [JsonSerializable(typeof(DataEnvelope<List<NewsCategoryDto>>))]
    [JsonSerializable(typeof(NewsPageDto))]
    [JsonSerializable(typeof(LauncherVersionDto))]
    [JsonSerializable(typeof(ApiErrorDto))]
    // Vista agregada del launcher y catálogo de addons/mods + clientes del juego.
    [JsonSerializable(typeof(HomeDto))]
    [JsonSerializable(typeof(List<NewsItemDto>))]
    [JsonSerializable(typeof(List<AnnouncementDto>))]
    [JsonSerializable(typeof(List<ShortcutDto>))]
    [JsonSerializable(typeof(List<AddonDto>))]
    [JsonSerializable(typeof(DataEnvelope<AddonHighlightsDto>))]
    [JsonSerializable(typeof(DataEnvelope<AddonDto>))]
    [JsonSerializable(typeof(AddonPageDto))]
    [JsonSerializable(typeof(AddonDownloadDto))]
    [JsonSerializable(typeof(DataEnvelope<List<DownloadNodeDto>>))]
    // Clientes del juego y manifest de instalación.
    [JsonSerializable(typeof(DataEnvelope<List<GameClientDto>>))]
    [JsonSerializable(typeof(GameManifestDto))]
    // Idiomas del launcher: lista y paquetes de traducción.
    [JsonSerializable(typeof(DataEnvelope<List<LanguageDto>>))]
    [JsonSerializable(typeof(DataEnvelope<LanguagePackDto>))]
    public sealed partial class LauncherJsonContext : JsonSerializerContext
    {
    }
}
