using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Launcher.Core.Api
{
    public sealed partial class LauncherJsonContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// This lists constructor parameters for a type with Code, Name, an int StringsCount and a
        /// nullable UpdatedAt. Only UpdatedAt may be null.
        /// </summary>
        private static JsonParameterInfoValues[] LanguageDtoCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                Name = "Code",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Name",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "StringsCount",
                ParameterType = typeof(int),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "UpdatedAt",
                ParameterType = typeof(global::System.DateTimeOffset?),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            }
        };
        public JsonTypeInfo<LanguagePackDto> LanguagePackDto
        {
            // The type info is fetched once through Options and then cached. Later reads return
            // the same instance, which avoids rebuilding the metadata on each call.
            get => _LanguagePackDto ??= (JsonTypeInfo<LanguagePackDto>)Options.GetTypeInfo(typeof(global::Launcher.Core.Api.LanguagePackDto));
        }
        
        /// <summary>
        /// This builds the metadata for a language pack. The lazy property above calls it through
        /// the options the first time the type is needed.
        /// </summary>
        private JsonTypeInfo<global::Launcher.Core.Api.LanguagePackDto> Create_LanguagePackDto(JsonSerializerOptions options)
        {
            // A converter registered at runtime for this type takes precedence. In that case none
            // of the metadata below is built and only the originating resolver is set.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Launcher.Core.Api.LanguagePackDto>(options, out JsonTypeInfo<global::Launcher.Core.Api.LanguagePackDto> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Launcher.Core.Api.LanguagePackDto> objectInfo = new JsonObjectInfoValues<global::Launcher.Core.Api.LanguagePackDto>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Launcher.Core.Api.LanguagePackDto((string)args[0], (string)args[1], (global::System.Collections.Generic.Dictionary<string, string>)args[2], (global::System.Nullable<global::System.DateTimeOffset>)args[3]),
                    PropertyMetadataInitializer = _ => LanguagePackDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = LanguagePackDtoCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.LanguagePackDto).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[]{typeof(string), typeof(string), typeof(global::System.Collections.Generic.Dictionary<string, string>), typeof(global::System.Nullable<global::System.DateTimeOffset>)}, null),
                    NumberHandling = default,
                    SerializeHandler = LanguagePackDtoSerializeHandler
                };
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Launcher.Core.Api.LanguagePackDto>(options, objectInfo);
                // Number handling stays at the default, so numbers inside this type are never read
                // from quoted strings.
                jsonTypeInfo.NumberHandling = default;
            }
            
            // The resolver is stamped on every path, including the runtime-converter path, so the
            // options can tell this info came from this context.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        
        private static JsonPropertyInfo[] LanguagePackDtoPropInit(JsonSerializerOptions options)
        {
            // There are four entries here: Code, Name, Strings and UpdatedAt.
            JsonPropertyInfo[] properties = new JsonPropertyInfo[4];
            // The setter throws because Code is init-only. Values reach the object only through
            // the constructor, so this path must never be hit while reading.
            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Api.LanguagePackDto),
                Converter = null,
                Getter = static obj => ((global::Launcher.Core.Api.LanguagePackDto)obj).Code,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Code",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.LanguagePackDto).GetProperty("Code", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            // Code and Name are marked non-nullable for both get and set. When nullable-annotation
            // checking is on in the options, a null from JSON or from the getter is then rejected
            // instead of accepted.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;
            
            var info1 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Api.LanguagePackDto),
                Converter = null,
                Getter = static obj => ((global::Launcher.Core.Api.LanguagePackDto)obj).Name,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Name",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.LanguagePackDto).GetProperty("Name", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;
            
            var info2 = new JsonPropertyInfoValues<global::System.Collections.Generic.Dictionary<string, string>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Api.LanguagePackDto),
                Converter = null,
                Getter = static obj => ((global::Launcher.Core.Api.LanguagePackDto)obj).Strings,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Strings",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.LanguagePackDto).GetProperty("Strings", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.Dictionary<string, string>), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.Dictionary<string, string>>(options, info2);
            // Strings is non-nullable in the same way, so a pack must always carry a dictionary.
            // An empty object {} gives an empty dictionary, not null.
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;
            
            var info3 = new JsonPropertyInfoValues<global::System.Nullable<global::System.DateTimeOffset>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Api.LanguagePackDto),
                Converter = null,
                Getter = static obj => ((global::Launcher.Core.Api.LanguagePackDto)obj).UpdatedAt,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "UpdatedAt",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.LanguagePackDto).GetProperty("UpdatedAt", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Nullable<global::System.DateTimeOffset>), global::System.Array.Empty<global::System.Type>(), null)
            };
            // UpdatedAt sets no nullability flags, because it is a Nullable<DateTimeOffset> and a
            // null value is allowed.
            properties[3] = JsonMetadataServices.CreatePropertyInfo<global::System.Nullable<global::System.DateTimeOffset>>(options, info3);
            return properties;
        }
        
        /// <summary>
        /// Writing goes straight to the Utf8JsonWriter without walking the metadata. Any property
        /// added to the type must also be added here, or it will be silently missing from the
        /// output.
        /// </summary>
        private void LanguagePackDtoSerializeHandler(Utf8JsonWriter writer, global::Launcher.Core.Api.LanguagePackDto? value)
        {
            // A null DTO is written as a JSON null, not as an empty object.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            
            writer.WriteStartObject();
            
            string? valueCode = value.Code;
            // A null string property leaves out its key rather than writing a null. This matches
            // the context rule that nulls are skipped on write, so the reader must treat a missing
            // key and a null the same way.
            if (valueCode != null)
            {
                // PropName_code holds the snake_case name "code". Renaming the C# property without
                // changing that constant keeps the wire name as it is.
                writer.WriteString(PropName_code, valueCode);
            }
            
            string? valueName = value.Name;
            if (valueName != null)
            {
                writer.WriteString(PropName_name, valueName);
            }
            
            global::System.Collections.Generic.Dictionary<string, string>? valueStrings = value.Strings;
            if (valueStrings != null)
            {
                // The key is written first and the dictionary body second. Reversing these steps
                // would leave the writer in an invalid state and it would throw.
                writer.WritePropertyName(PropName_strings);
                // Entries go out through the shared string-to-string handler, so keys are written
                // as they stand in the dictionary and are not converted to snake_case.
                DictionaryStringStringSerializeHandler(writer, valueStrings);
            }
            
            global::System.Nullable<global::System.DateTimeOffset> valueUpdatedAt = value.UpdatedAt;
            // A null UpdatedAt leaves the "updated_at" key out entirely instead of writing a JSON
            // null, so a reader sees a missing key for a pack with no known update time. When the
            // value is present it goes through the NullableDateTimeOffset metadata, which keeps
            // date formatting the same as everywhere else in this context.
            if (valueUpdatedAt != null)
            {
                writer.WritePropertyName(PropName_updated_at);
                JsonSerializer.Serialize(writer, valueUpdatedAt, NullableDateTimeOffset);
            }
            
            writer.WriteEndObject();
        }
        
        /// <summary>
        /// Position and ParameterType must match the constructor signature used in
        /// ConstructorAttributeProviderFactory. Matching JSON keys to parameters is done by Name,
        /// under the snake_case naming policy.
        /// </summary>
        private static JsonParameterInfoValues[] LanguagePackDtoCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                Name = "Code",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Name",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Strings",
                ParameterType = typeof(global::System.Collections.Generic.Dictionary<string, string>),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "UpdatedAt",
                ParameterType = typeof(global::System.DateTimeOffset?),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            }
        };
        public JsonTypeInfo<LauncherVersionDto> LauncherVersionDto
        {
            get => _LauncherVersionDto ??= (JsonTypeInfo<LauncherVersionDto>)Options.GetTypeInfo(typeof(global::Launcher.Core.Api.LauncherVersionDto));
        }
        
        /// <summary>
        /// This builds the metadata for the version check response. The lazy property above calls
        /// it through the options the first time the type is needed.
        /// </summary>
        private JsonTypeInfo<global::Launcher.Core.Api.LauncherVersionDto> Create_LauncherVersionDto(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Launcher.Core.Api.LauncherVersionDto>(options, out JsonTypeInfo<global::Launcher.Core.Api.LauncherVersionDto> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Launcher.Core.Api.LauncherVersionDto> objectInfo = new JsonObjectInfoValues<global::Launcher.Core.Api.LauncherVersionDto>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Launcher.Core.Api.LauncherVersionDto((string)args[0], (string)args[1], (string)args[2]),
                    PropertyMetadataInitializer = _ => LauncherVersionDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = LauncherVersionDtoCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.LauncherVersionDto).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[]{typeof(string), typeof(string), typeof(string)}, null),
                    NumberHandling = default,
                    SerializeHandler = LauncherVersionDtoSerializeHandler
                };
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Launcher.Core.Api.LauncherVersionDto>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        
        private static JsonPropertyInfo[] LauncherVersionDtoPropInit(JsonSerializerOptions options)
        {
            // The array size must equal the number of properties filled in below. A larger size
            // would leave null entries in the array.
            JsonPropertyInfo[] properties = new JsonPropertyInfo[3];
            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Api.LauncherVersionDto),
                Converter = null,
                Getter = static obj => ((global::Launcher.Core.Api.LauncherVersionDto)obj).Latest,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Latest",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.LauncherVersionDto).GetProperty("Latest", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            // Latest and Minimum are required and non-null. A version check response without them
            // is rejected when nullable annotations are enforced.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;
            
            var info1 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Api.LauncherVersionDto),
                Converter = null,
                Getter = static obj => ((global::Launcher.Core.Api.LauncherVersionDto)obj).Minimum,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Minimum",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.LauncherVersionDto).GetProperty("Minimum", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;
            
            var info2 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Api.LauncherVersionDto),
                Converter = null,
                Getter = static obj => ((global::Launcher.Core.Api.LauncherVersionDto)obj).DownloadUrl,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "DownloadUrl",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.LauncherVersionDto).GetProperty("DownloadUrl", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            // DownloadUrl sets no nullability flags, which matches its constructor parameter being
            // marked nullable. A response may leave out the link.
            properties[2] = JsonMetadataServices.CreatePropertyInfo<string>(options, info2);
            return properties;
        }
        
        /// <summary>
        /// Fields are written in a fixed order: latest, minimum, download_url. Readers must not
        /// depend on that order.
        /// </summary>
        private void LauncherVersionDtoSerializeHandler(Utf8JsonWriter writer, global::Launcher.Core.Api.LauncherVersionDto? value)
        {
            if (value == null)
            {
                // A null DTO is written as a JSON null, not as an empty object, in the same way as
                // for language packs.
                writer.WriteNullValue();
                return;
            }
            
            writer.WriteStartObject();
            
            string? valueLatest = value.Latest;
            if (valueLatest != null)
            {
                writer.WriteString(PropName_latest, valueLatest);
            }
            
            string? valueMinimum = value.Minimum;
            if (valueMinimum != null)
            {
                writer.WriteString(PropName_minimum, valueMinimum);
            }
            
            string? valueDownloadUrl = value.DownloadUrl;
            // A missing link is left out of the output rather than written as null.
            if (valueDownloadUrl != null)
            {
                writer.WriteString(PropName_download_url, valueDownloadUrl);
            }
            
            writer.WriteEndObject();
        }
        
        private static JsonParameterInfoValues[] LauncherVersionDtoCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                Name = "Latest",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Minimum",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "DownloadUrl",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            }
        };
        public JsonTypeInfo<LoginRequestDto> LoginRequestDto
        {
            // The type info is fetched once through Options and cached for later use, in the same
            // way as for the other DTOs.
            get => _LoginRequestDto ??= (JsonTypeInfo<LoginRequestDto>)Options.GetTypeInfo(typeof(global::Launcher.Core.Api.LoginRequestDto));
        }
        
        private JsonTypeInfo<global::Launcher.Core.Api.LoginRequestDto> Create_LoginRequestDto(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Launcher.Core.Api.LoginRequestDto>(options, out JsonTypeInfo<global::Launcher.Core.Api.LoginRequestDto> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Launcher.Core.Api.LoginRequestDto> objectInfo = new JsonObjectInfoValues<global::Launcher.Core.Api.LoginRequestDto>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Launcher.Core.Api.LoginRequestDto((string)args[0], (string)args[1], (string)args[2], (string)args[3]),
                    PropertyMetadataInitializer = _ => LoginRequestDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = LoginRequestDtoCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.LoginRequestDto).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[]{typeof(string), typeof(string), typeof(string), typeof(string)}, null),
                    NumberHandling = default,
                    SerializeHandler = LoginRequestDtoSerializeHandler
                };
                // Object info is created only when no runtime converter has claimed the type.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Launcher.Core.Api.LoginRequestDto>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            
            // The resolver is set on both paths, just as it is for the other DTOs.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
