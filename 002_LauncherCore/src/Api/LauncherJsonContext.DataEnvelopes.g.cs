namespace Launcher.Core.Api
{
    public sealed partial class LauncherJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.LanguagePackDto>> Create_DataEnvelopeLanguagePackDto(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.LanguagePackDto>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.LanguagePackDto>>? jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.LanguagePackDto>> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.LanguagePackDto>((global::Launcher.Core.Api.LanguagePackDto?)args[0]),
                    PropertyMetadataInitializer = _ => DataEnvelopeLanguagePackDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = DataEnvelopeLanguagePackDtoCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.LanguagePackDto>).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[]{typeof(global::Launcher.Core.Api.LanguagePackDto)}, null)!,
                    SerializeHandler = DataEnvelopeLanguagePackDtoSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] DataEnvelopeLanguagePackDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Launcher.Core.Api.LanguagePackDto>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.LanguagePackDto>),
                Converter = null,
                Getter = static obj => ((global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.LanguagePackDto>)obj).Data,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Data",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.LanguagePackDto>).GetProperty("Data", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Launcher.Core.Api.LanguagePackDto), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Launcher.Core.Api.LanguagePackDto>(options, info0);

            return properties;
        }

        private void DataEnvelopeLanguagePackDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.LanguagePackDto>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            var __value_Data = value.Data;
            if (__value_Data != null)
            {
                writer.WritePropertyName(PropName_data);
                LanguagePackDtoSerializeHandler(writer, __value_Data);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] DataEnvelopeLanguagePackDtoCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Data",
                ParameterType = typeof(global::Launcher.Core.Api.LanguagePackDto),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
        };

        /// <summary>
        /// The JsonTypeInfo for global::Launcher.Core.Api.DataEnvelope&lt;global::Launcher.Core.Api.NewsItemDto&gt;.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.NewsItemDto>> DataEnvelopeNewsItemDto => _DataEnvelopeNewsItemDto ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.NewsItemDto>>)Options.GetTypeInfo(typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.NewsItemDto>));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.NewsItemDto>> Create_DataEnvelopeNewsItemDto(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.NewsItemDto>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.NewsItemDto>>? jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.NewsItemDto>> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.NewsItemDto>((global::Launcher.Core.Api.NewsItemDto?)args[0]),
                    PropertyMetadataInitializer = _ => DataEnvelopeNewsItemDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = DataEnvelopeNewsItemDtoCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.NewsItemDto>).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[]{typeof(global::Launcher.Core.Api.NewsItemDto)}, null)!,
                    SerializeHandler = DataEnvelopeNewsItemDtoSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] DataEnvelopeNewsItemDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Launcher.Core.Api.NewsItemDto>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.NewsItemDto>),
                Converter = null,
                Getter = static obj => ((global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.NewsItemDto>)obj).Data,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Data",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.NewsItemDto>).GetProperty("Data", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Launcher.Core.Api.NewsItemDto), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Launcher.Core.Api.NewsItemDto>(options, info0);

            return properties;
        }

        private void DataEnvelopeNewsItemDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.NewsItemDto>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            var __value_Data = value.Data;
            if (__value_Data != null)
            {
                writer.WritePropertyName(PropName_data);
                NewsItemDtoSerializeHandler(writer, __value_Data);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] DataEnvelopeNewsItemDtoCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Data",
                ParameterType = typeof(global::Launcher.Core.Api.NewsItemDto),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
        };

        /// <summary>
        /// The JsonTypeInfo for global::Launcher.Core.Api.DataEnvelope&lt;global::Launcher.Core.Api.UserDto&gt;.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.UserDto>> DataEnvelopeUserDto => _DataEnvelopeUserDto ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.UserDto>>)Options.GetTypeInfo(typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.UserDto>));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.UserDto>> Create_DataEnvelopeUserDto(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.UserDto>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.UserDto>>? jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.UserDto>> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.UserDto>((global::Launcher.Core.Api.UserDto?)args[0]),
                    PropertyMetadataInitializer = _ => DataEnvelopeUserDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = DataEnvelopeUserDtoCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.UserDto>).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[]{typeof(global::Launcher.Core.Api.UserDto)}, null)!,
                    SerializeHandler = DataEnvelopeUserDtoSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] DataEnvelopeUserDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Launcher.Core.Api.UserDto>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.UserDto>),
                Converter = null,
                Getter = static obj => ((global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.UserDto>)obj).Data,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Data",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.UserDto>).GetProperty("Data", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Launcher.Core.Api.UserDto), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Launcher.Core.Api.UserDto>(options, info0);

            return properties;
        }

        private void DataEnvelopeUserDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.UserDto>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            var __value_Data = value.Data;
            if (__value_Data != null)
            {
                writer.WritePropertyName(PropName_data);
                UserDtoSerializeHandler(writer, __value_Data);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] DataEnvelopeUserDtoCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Data",
                ParameterType = typeof(global::Launcher.Core.Api.UserDto),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
        };

        /// <summary>
        /// The JsonTypeInfo for global::Launcher.Core.Api.DataEnvelope&lt;global::System.Collections.Generic.List&lt;global::Launcher.Core.Api.DownloadNodeDto&gt;&gt;.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>> DataEnvelopeListDownloadNodeDto => _DataEnvelopeListDownloadNodeDto ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>>)Options.GetTypeInfo(typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>> Create_DataEnvelopeListDownloadNodeDto(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>>? jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>((global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>?)args[0]),
                    PropertyMetadataInitializer = _ => DataEnvelopeListDownloadNodeDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = DataEnvelopeListDownloadNodeDtoCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[]{typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>)}, null)!,
                    SerializeHandler = DataEnvelopeListDownloadNodeDtoSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] DataEnvelopeListDownloadNodeDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>),
                Converter = null,
                Getter = static obj => ((global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>)obj).Data,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Data",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>).GetProperty("Data", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>(options, info0);

            return properties;
        }

        private void DataEnvelopeListDownloadNodeDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            var __value_Data = value.Data;
            if (__value_Data != null)
            {
                writer.WritePropertyName(PropName_data);
                ListDownloadNodeDtoSerializeHandler(writer, __value_Data);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] DataEnvelopeListDownloadNodeDtoCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Data",
                ParameterType = typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
        };

        /// <summary>
        /// The JsonTypeInfo for global::Launcher.Core.Api.DataEnvelope&lt;global::System.Collections.Generic.List&lt;global::Launcher.Core.Api.GameClientDto&gt;&gt;.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>>> DataEnvelopeListGameClientDto => _DataEnvelopeListGameClientDto ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>>>)Options.GetTypeInfo(typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>>));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>>> Create_DataEnvelopeListGameClientDto(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>>>? jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>>> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>>((global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>?)args[0]),
                    PropertyMetadataInitializer = _ => DataEnvelopeListGameClientDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = DataEnvelopeListGameClientDtoCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>>).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[]{typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>)}, null)!,
                    SerializeHandler = DataEnvelopeListGameClientDtoSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
