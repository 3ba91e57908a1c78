#nullable enable
namespace Launcher.Core.Api
{
    /// <summary>
    /// Source-generated JSON serializer context for AOT compatibility and Native AOT support.
    /// Eliminates reflection-based serialization and enables trimming.
    /// </summary>
    public sealed partial class LauncherJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] DataEnvelopeListGameClientDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>>),
                Converter = null,
                Getter = static obj => ((global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>>)obj).Data,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Data",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>>).GetProperty("Data", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>), global::System.Array.Empty<global::System.Type>(), null)!,
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            return properties;
        }

        private void DataEnvelopeListGameClientDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>? valueDataEnvelopeJsonTypeInfoEnumerableString0 = value.Data;
            if (valueDataEnvelopeJsonTypeInfoEnumerableString0 != null)
            {
                writer.WritePropertyName(PropName_data);
                ListGameClientDtoSerializeHandler(writer, valueDataEnvelopeJsonTypeInfoEnumerableString0);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] DataEnvelopeListGameClientDtoCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Data",
                ParameterType = typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract for <see cref = "global::Launcher.Core.Api.DataEnvelope{T}" /> for types <see cref = "global::Launcher.Core.Api.DataEnvelope{T}" />, <see cref = "global::System.Collections.Generic.List{T}" />, <see cref = "global::Launcher.Core.Api.LanguageDto" />.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>> DataEnvelopeListLanguageDto => _DataEnvelopeListLanguageDto ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>>)Options.GetTypeInfo(typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>> Create_DataEnvelopeListLanguageDto(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>((global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>)args[0]),
                    PropertyMetadataInitializer = _ => DataEnvelopeListLanguageDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = DataEnvelopeListLanguageDtoCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[]{typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>)}, null)!,
                    SerializeHandler = DataEnvelopeListLanguageDtoSerializeHandler
                };


                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] DataEnvelopeListLanguageDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>),
                Converter = null,
                Getter = static obj => ((global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>)obj).Data,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Data",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>).GetProperty("Data", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>), global::System.Array.Empty<global::System.Type>(), null)!,
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            return properties;
        }

        private void DataEnvelopeListLanguageDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>? valueDataEnvelopeJsonTypeInfoEnumerableString0 = value.Data;
            if (valueDataEnvelopeJsonTypeInfoEnumerableString0 != null)
            {
                writer.WritePropertyName(PropName_data);
                ListLanguageDtoSerializeHandler(writer, valueDataEnvelopeJsonTypeInfoEnumerableString0);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] DataEnvelopeListLanguageDtoCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Data",
                ParameterType = typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract for <see cref = "global::Launcher.Core.Api.DataEnvelope{T}" /> for types <see cref = "global::Launcher.Core.Api.DataEnvelope{T}" />, <see cref = "global::System.Collections.Generic.List{T}" />, <see cref = "global::Launcher.Core.Api.NewsCategoryDto" />.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>> DataEnvelopeListNewsCategoryDto => _DataEnvelopeListNewsCategoryDto ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>>)Options.GetTypeInfo(typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>> Create_DataEnvelopeListNewsCategoryDto(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>((global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>)args[0]),
                    PropertyMetadataInitializer = _ => DataEnvelopeListNewsCategoryDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = DataEnvelopeListNewsCategoryDtoCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[]{typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>)}, null)!,
                    SerializeHandler = DataEnvelopeListNewsCategoryDtoSerializeHandler
                };


                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] DataEnvelopeListNewsCategoryDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>),
                Converter = null,
                Getter = static obj => ((global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>)obj).Data,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Data",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>).GetProperty("Data", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>), global::System.Array.Empty<global::System.Type>(), null)!,
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            return properties;
        }

        private void DataEnvelopeListNewsCategoryDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>? valueDataEnvelopeJsonTypeInfoEnumerableString0 = value.Data;
            if (valueDataEnvelopeJsonTypeInfoEnumerableString0 != null)
            {
                writer.WritePropertyName(PropName_data);
                ListNewsCategoryDtoSerializeHandler(writer, valueDataEnvelopeJsonTypeInfoEnumerableString0);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] DataEnvelopeListNewsCategoryDtoCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Data",
                ParameterType = typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract for <see cref = "global::Launcher.Core.Api.DownloadNodeDto" />.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DownloadNodeDto> DownloadNodeDto => _DownloadNodeDto ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DownloadNodeDto>)Options.GetTypeInfo(typeof(global::Launcher.Core.Api.DownloadNodeDto));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DownloadNodeDto> Create_DownloadNodeDto(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Launcher.Core.Api.DownloadNodeDto>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DownloadNodeDto> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Launcher.Core.Api.DownloadNodeDto>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Launcher.Core.Api.DownloadNodeDto((global::System.Int64)args[0], (global::System.String)args[1], (global::System.String?)args[2], (global::System.String)args[3], (global::System.String)args[4], (global::System.Boolean)args[5]),
                    PropertyMetadataInitializer = _ => DownloadNodeDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = DownloadNodeDtoCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DownloadNodeDto).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[]{typeof(global::System.Int64), typeof(global::System.String), typeof(global::System.String), typeof(global::System.String), typeof(global::System.String), typeof(global::System.Boolean)}, null)!,
                    SerializeHandler = DownloadNodeDtoSerializeHandler
                };


                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Launcher.Core.Api.DownloadNodeDto>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

    }
}
