#pragma warning disable CS0162, CS8632

namespace Launcher.Core.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;

    /// <summary>
    /// The attributes ask for indented output and camelCase names, with LauncherSettings as the one
    /// root type. The contracts for the other five types follow from its property types, and
    /// s_defaultOptions repeats the same two settings.
    /// </summary>
    [JsonSourceGenerationOptions(WriteIndented = true, PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
    [JsonSerializable(typeof(global::Launcher.Core.Settings.LauncherSettings))]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.15.504")]
    internal sealed class SettingsJsonContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Passes no options to the base class. This differs from Default, which passes its own
        /// copy of s_defaultOptions.
        /// </summary>
        public SettingsJsonContext() : base(null)
        {
        }

        /// <summary>
        /// The given options become the ones this context resolves against. Default uses this
        /// constructor with a fresh copy of s_defaultOptions, so the shared s_defaultOptions
        /// instance itself is never bound to a context.
        /// </summary>
        public SettingsJsonContext(JsonSerializerOptions options) : base(options)
        {
        }

        /// <inheritdoc cref="JsonSerializerContext.GeneratedSerializerOptions" />
        protected override JsonSerializerOptions? GeneratedSerializerOptions { get; } = s_defaultOptions;

        /// <summary>
        /// Must stay above Default. Static initializers run in textual order and Default copies
        /// this instance, so moving it below would hand null to the JsonSerializerOptions copy
        /// constructor. It also backs GeneratedSerializerOptions.
        /// </summary>
        private static readonly global::System.Text.Json.JsonSerializerOptions s_defaultOptions = new global::System.Text.Json.JsonSerializerOptions()
        {
            // CamelCase turns a property name such as InstallDirectory into installDirectory, the
            // same spelling as the PropName_ constants that the write handler uses.
            PropertyNamingPolicy = global::System.Text.Json.JsonNamingPolicy.CamelCase,
            WriteIndented = true,
        };

        /// <summary>
        /// The default <see cref="JsonSerializerContext" /> associated with a default <see cref="JsonSerializerOptions" /> instance.
        /// </summary>
        public static SettingsJsonContext Default { get; } = new SettingsJsonContext(new JsonSerializerOptions(s_defaultOptions));

        #region IJsonTypeInfoResolver implementation

        /// <inheritdoc/>
        JsonTypeInfo? IJsonTypeInfoResolver.GetTypeInfo(Type type, JsonSerializerOptions options)
        {
            // Matches by exact type equality, so a type derived from one of these six gets no
            // contract here. Each branch builds a new contract on every call, and caching is left
            // to the options and to the lazy properties below.
            if (type == typeof(global::System.Boolean))
            {
                // bool is needed for the WelcomeCompleted property.
                return Create_Boolean(options);
            }
            if (type == typeof(global::Launcher.Core.Settings.LauncherSettings))
            {
                // The root type. Its contract refers to the string, dictionary, long? and bool
                // contracts through its property metadata.
                return Create_LauncherSettings(options);
            }
            if (type == typeof(global::System.Collections.Generic.Dictionary<string, string>))
            {
                // Shared by the GameClientDirectories and GameLocales properties.
                return Create_DictionaryStringString(options);
            }
            if (type == typeof(global::System.Int64))
            {
                // long is listed as the underlying type of DownloadNodeId, whose nullable
                // converter is built from the long converter.
                return Create_Int64(options);
            }
            if (type == typeof(global::System.Nullable<long>))
            {
                return Create_NullableInt64(options);
            }
            if (type == typeof(global::System.String))
            {
                return Create_String(options);
            }
            // Null means this context cannot describe the type, so the options have nothing from
            // it for any type outside the six above.
            return null;
        }

        /// <inheritdoc/>
        public override JsonTypeInfo? GetTypeInfo(Type type)
        {
            // Goes through Options rather than calling a Create_ method directly. The options
            // cache a contract per type and reuse it, and TryGetTypeInfo returns false with a null
            // contract for an unknown type instead of throwing.
            Options.TryGetTypeInfo(type, out JsonTypeInfo? typeInfo);
            return typeInfo;
        }
        #endregion

        /// <summary>
        /// Used only by the AttributeProviderFactory lambdas. They look up the constructor and
        /// properties through reflection, including non-public ones, only when the contract's
        /// attributes are asked for.
        /// </summary>
        private const global::System.Reflection.BindingFlags InstanceMemberBindingFlags =
            global::System.Reflection.BindingFlags.Instance |
            global::System.Reflection.BindingFlags.Public |
            global::System.Reflection.BindingFlags.NonPublic;
        
        /// <summary>
        /// Filled on first read of Boolean by ??=. The cast holds because Options returns what
        /// Create_Boolean built for typeof(bool), either the built-in contract or a
        /// custom-converter wrapper, and both are JsonTypeInfo&lt;bool&gt;.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool>? _Boolean;

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> Boolean => _Boolean  ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool>)Options.GetTypeInfo(typeof(global::System.Boolean));
        
        /// <summary>
        /// Uses a converter registered in the options if one can convert bool, and the built-in
        /// BooleanConverter otherwise.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> Create_Boolean(global::System.Text.Json.JsonSerializerOptions options)
        {
                if (!TryGetTypeInfoForRuntimeCustomConverter<bool>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> jsonTypeInfo))
                {
                    jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<bool>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.BooleanConverter);
                }
                // Marks the contract as produced by this context, whichever branch built it.
                jsonTypeInfo.OriginatingResolver = this;
                return jsonTypeInfo;
        }
        
        /// <summary>
        /// Lazy cache behind the LauncherSettings property, filled the same way as _Boolean.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Settings.LauncherSettings>? _LauncherSettings;
        
        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Settings.LauncherSettings> LauncherSettings => _LauncherSettings  ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Settings.LauncherSettings>)Options.GetTypeInfo(typeof(global::Launcher.Core.Settings.LauncherSettings));
        
        /// <summary>
        /// These property names are encoded once, so the write handler outputs them without
        /// escaping them again on each call. They are fixed strings, so renaming a LauncherSettings
        /// property also requires updating the matching name here and in
        /// LauncherSettingsSerializeHandler.
        /// </summary>
        private static readonly global::System.Text.Json.JsonEncodedText PropName_language = global::System.Text.Json.JsonEncodedText.Encode("language");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_installDirectory = global::System.Text.Json.JsonEncodedText.Encode("installDirectory");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_gameClient = global::System.Text.Json.JsonEncodedText.Encode("gameClient");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_primaryGameClient = global::System.Text.Json.JsonEncodedText.Encode("primaryGameClient");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_gameClientDirectories = global::System.Text.Json.JsonEncodedText.Encode("gameClientDirectories");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_gameLocales = global::System.Text.Json.JsonEncodedText.Encode("gameLocales");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_downloadNodeId = global::System.Text.Json.JsonEncodedText.Encode("downloadNodeId");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_welcomeCompleted = global::System.Text.Json.JsonEncodedText.Encode("welcomeCompleted");
        /// <summary>
        /// When no custom converter claims LauncherSettings, builds an object contract. Reading
        /// creates the object with the parameterless constructor and fills it through the property
        /// setters, so a property absent from the JSON keeps the value the constructor gave it.
        /// Writing uses LauncherSettingsSerializeHandler.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Settings.LauncherSettings> Create_LauncherSettings(global::System.Text.Json.JsonSerializerOptions options)
        {
                if (!TryGetTypeInfoForRuntimeCustomConverter<global::Launcher.Core.Settings.LauncherSettings>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Launcher.Core.Settings.LauncherSettings> jsonTypeInfo))
                {
                    // The PropertyMetadataInitializer lambda ignores its argument and uses the
                    // captured options. The property list is therefore built only when the object
                    // contract asks for it.
                    global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Launcher.Core.Settings.LauncherSettings> objectInfo = new()
                    {
                        ObjectCreator = static () => new global::Launcher.Core.Settings.LauncherSettings(),
                        ObjectWithParameterizedConstructorCreator = null,
                        PropertyMetadataInitializer = (_) => LauncherSettingsPropInit(options),
                        ConstructorParameterMetadataInitializer = null,
                        ConstructorAttributeProviderFactory = static () => typeof(global::Launcher.Core.Settings.LauncherSettings).GetConstructor(InstanceMemberBindingFlags, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                        SerializeHandler = LauncherSettingsSerializeHandler
                    };
                    
                    // Combines the creator, the property initializer and the write handler with
                    // the options into one contract.
                    jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Launcher.Core.Settings.LauncherSettings>(options, objectInfo);
                    // Null leaves number handling to the options instead of setting it for this
                    // type.
                    jsonTypeInfo.NumberHandling = null;
                }
                jsonTypeInfo.OriginatingResolver = this;
                return jsonTypeInfo;
        }
        /// <summary>
        /// Builds the eight property contracts in the same order in which
        /// LauncherSettingsSerializeHandler writes them. Each entry gives the CLR name in
        /// PropertyName and leaves JsonPropertyName null, so the naming policy in the options
        /// derives the JSON name. Each entry also supplies getter and setter lambdas that cast the
        /// object to LauncherSettings.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] LauncherSettingsPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The size has to equal the number of infoN blocks below. A property added to
            // LauncherSettings needs a slot here, an entry below and a line in the write handler.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[8];

            // Language is a string that may be null. The ! in the setter only silences a warning,
            // so a JSON null is assigned to Language as it stands.
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Settings.LauncherSettings),
                Converter = null,
                Getter = static (obj) => ((global::Launcher.Core.Settings.LauncherSettings)obj).Language,
                Setter = static (obj, value) => ((global::Launcher.Core.Settings.LauncherSettings)obj).Language = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Language",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Settings.LauncherSettings).GetProperty("Language", InstanceMemberBindingFlags, binder: null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // CreatePropertyInfo binds these values to the options, which resolve the string
            // contract for the property's converter.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.String>(
                options,
                info0);
            // InstallDirectory follows the same pattern as Language: a string setter that accepts
            // a JSON null unchanged.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Settings.LauncherSettings),
                Converter = null,
                Getter = static (obj) => ((global::Launcher.Core.Settings.LauncherSettings)obj).InstallDirectory,
                Setter = static (obj, value) => ((global::Launcher.Core.Settings.LauncherSettings)obj).InstallDirectory = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "InstallDirectory",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Settings.LauncherSettings).GetProperty("InstallDirectory", InstanceMemberBindingFlags, binder: null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.String>(
                options,
                info1);
            // GameClient is another plain string property, handled exactly like Language.
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Settings.LauncherSettings),
                Converter = null,
                Getter = static (obj) => ((global::Launcher.Core.Settings.LauncherSettings)obj).GameClient,
                Setter = static (obj, value) => ((global::Launcher.Core.Settings.LauncherSettings)obj).GameClient = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "GameClient",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Settings.LauncherSettings).GetProperty("GameClient", InstanceMemberBindingFlags, binder: null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.String>(
                options,
                info2);
            // PrimaryGameClient is another plain string property, handled exactly like Language.
            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Settings.LauncherSettings),
                Converter = null,
                Getter = static (obj) => ((global::Launcher.Core.Settings.LauncherSettings)obj).PrimaryGameClient,
                Setter = static (obj, value) => ((global::Launcher.Core.Settings.LauncherSettings)obj).PrimaryGameClient = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PrimaryGameClient",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Settings.LauncherSettings).GetProperty("PrimaryGameClient", InstanceMemberBindingFlags, binder: null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.String>(
                options,
                info3);
            // GameClientDirectories is read and written through the Dictionary<string, string>
            // contract from Create_DictionaryStringString.
            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.Dictionary<string, string>>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Settings.LauncherSettings),
                Converter = null,
                Getter = static (obj) => ((global::Launcher.Core.Settings.LauncherSettings)obj).GameClientDirectories,
                Setter = static (obj, value) => ((global::Launcher.Core.Settings.LauncherSettings)obj).GameClientDirectories = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "GameClientDirectories",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Settings.LauncherSettings).GetProperty("GameClientDirectories", InstanceMemberBindingFlags, binder: null, typeof(global::System.Collections.Generic.Dictionary<string, string>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.Dictionary<string, string>>(
                options,
                info4);
            // These two flags mark the dictionary property as non-nullable on get and set. When
            // the options have RespectNullableAnnotations turned on, a null value here makes
            // serialization or deserialization fail. With that option off, these flags change
            // nothing.
            properties[4].IsGetNullable = false;
            properties[4].IsSetNullable = false;
            // GameLocales is another dictionary property, set up like GameClientDirectories,
            // including the non-nullable flags below.
            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.Dictionary<string, string>>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Settings.LauncherSettings),
                Converter = null,
                Getter = static (obj) => ((global::Launcher.Core.Settings.LauncherSettings)obj).GameLocales,
                Setter = static (obj, value) => ((global::Launcher.Core.Settings.LauncherSettings)obj).GameLocales = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "GameLocales",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Settings.LauncherSettings).GetProperty("GameLocales", InstanceMemberBindingFlags, binder: null, typeof(global::System.Collections.Generic.Dictionary<string, string>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.Dictionary<string, string>>(
                options,
                info5);
            // Same non-nullable marking as for GameClientDirectories, under the same condition on
            // RespectNullableAnnotations.
            properties[5].IsGetNullable = false;
            properties[5].IsSetNullable = false;
            // DownloadNodeId is a long? property. A JSON null sets it to null, and a number such
            // as 42 sets it to 42.
            var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Int64?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Settings.LauncherSettings),
                Converter = null,
                Getter = static (obj) => ((global::Launcher.Core.Settings.LauncherSettings)obj).DownloadNodeId,
                Setter = static (obj, value) => ((global::Launcher.Core.Settings.LauncherSettings)obj).DownloadNodeId = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DownloadNodeId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Settings.LauncherSettings).GetProperty("DownloadNodeId", InstanceMemberBindingFlags, binder: null, typeof(global::System.Nullable<long>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // The property uses the Nullable<long> contract, so a converter registered for long?
            // or for long also applies when this property is read.
            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Nullable<long>>(
                options,
                info6);
            // WelcomeCompleted is a bool, read through the bool contract, so the JSON must hold
            // true or false.
            var info7 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Boolean>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Launcher.Core.Settings.LauncherSettings),
                Converter = null,
                Getter = static (obj) => ((global::Launcher.Core.Settings.LauncherSettings)obj).WelcomeCompleted,
                Setter = static (obj, value) => ((global::Launcher.Core.Settings.LauncherSettings)obj).WelcomeCompleted = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "WelcomeCompleted",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Launcher.Core.Settings.LauncherSettings).GetProperty("WelcomeCompleted", InstanceMemberBindingFlags, binder: null, typeof(global::System.Boolean), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[7] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Boolean>(
                options,
                info7);
            // The array goes back to the object contract, which calls LauncherSettingsPropInit
            // through PropertyMetadataInitializer.
            return properties;
        }
        /// <summary>
        /// Writes LauncherSettings directly, without going through the property contracts. A null
        /// settings object becomes JSON null. Otherwise the handler writes one object with all
        /// eight properties in a fixed order; for example, a Language of "en" and a
        /// WelcomeCompleted of true come out as "language": "en" … "welcomeCompleted": true.
        /// </summary>
        private void LauncherSettingsSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Launcher.Core.Settings.LauncherSettings? value)
        {
            if (value == null)
            {
                // Returns right after the null literal, so no object braces are opened for a null
                // value.
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // Utf8JsonWriter.WriteString writes JSON null when the string is null. A null Language
            // therefore becomes "language": null rather than being left out, and the same holds
            // for the next three strings.
            writer.WriteString(PropName_language, value.Language);
            writer.WriteString(PropName_installDirectory, value.InstallDirectory);
            writer.WriteString(PropName_gameClient, value.GameClient);
            writer.WriteString(PropName_primaryGameClient, value.PrimaryGameClient);
            // The name is written first and the value is then produced by the dictionary handler,
            // so a null dictionary comes out as "gameClientDirectories": null.
            writer.WritePropertyName(PropName_gameClientDirectories);
            DictionaryStringStringSerializeHandler(writer, value.GameClientDirectories);
            writer.WritePropertyName(PropName_gameLocales);
            DictionaryStringStringSerializeHandler(writer, value.GameLocales);
            writer.WritePropertyName(PropName_downloadNodeId);
            // Serializing through the NullableInt64 contract writes null for an empty value and
            // the number otherwise. It also honours any converter registered for long? or long,
            // which a direct WriteNumber call would bypass.
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.DownloadNodeId, NullableInt64);
            // The bool is written directly as true or false; no custom converter is consulted on
            // this path.
            writer.WriteBoolean(PropName_welcomeCompleted, value.WelcomeCompleted);
            writer.WriteEndObject();
        }
        
        /// <summary>
        /// Lazy cache behind the DictionaryStringString property, filled the same way as _Boolean.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, string>>? _DictionaryStringString;
        
        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, string>> DictionaryStringString => _DictionaryStringString  ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, string>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.Dictionary<string, string>));
        
        /// <summary>
        /// When no custom converter claims Dictionary&lt;string, string&gt;, builds a dictionary
        /// contract. Reading starts from an empty dictionary and adds each JSON property as a
        /// string key and string value. Writing uses DictionaryStringStringSerializeHandler.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, string>> Create_DictionaryStringString(global::System.Text.Json.JsonSerializerOptions options)
        {
                if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.Dictionary<string, string>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, string>> jsonTypeInfo))
                {
                    global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.Dictionary<string, string>> objectInfo = new()
                    {
                        ObjectCreator = static () => new global::System.Collections.Generic.Dictionary<string, string>(),
                        SerializeHandler = DictionaryStringStringSerializeHandler
                    };
                    
                    jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateDictionaryInfo<global::System.Collections.Generic.Dictionary<string, string>, global::System.String, global::System.String>(options, objectInfo);
                    // Null leaves number handling to the options, as for LauncherSettings.
                    jsonTypeInfo.NumberHandling = null;
                }
                jsonTypeInfo.OriginatingResolver = this;
                return jsonTypeInfo;
        }
        
        /// <summary>
        /// Writes a null dictionary as JSON null. Otherwise each entry becomes one string property,
        /// in the dictionary's enumeration order. The key is written exactly as stored, because no
        /// naming policy is applied: an entry "PrimaryClient" → "C:\Games" comes out as
        /// "PrimaryClient": "C:\\Games", with the backslash escaped by the writer.
        /// </summary>
        private void DictionaryStringStringSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.Dictionary<string, string>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            foreach (var entry in value)
            {
                // Keys of a Dictionary are never null, and a null value is written as JSON null by
                // WriteString.
                writer.WriteString(entry.Key, entry.Value);
            }
            writer.WriteEndObject();
        }
        
        /// <summary>
        /// Lazy cache behind the Int64 property, filled the same way as _Boolean.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Int64>? _Int64;
        
        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Int64> Int64 => _Int64  ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Int64>)Options.GetTypeInfo(typeof(global::System.Int64));
        
        /// <summary>
        /// Uses a converter registered for long if there is one, and the built-in Int64Converter
        /// otherwise.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Int64> Create_Int64(global::System.Text.Json.JsonSerializerOptions options)
        {
                if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Int64>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Int64> jsonTypeInfo))
                {
                    jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::System.Int64>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.Int64Converter);
                }
                jsonTypeInfo.OriginatingResolver = this;
                return jsonTypeInfo;
        }
        
        /// <summary>
        /// Lazy cache behind the NullableInt64 property. LauncherSettingsSerializeHandler reads it,
        /// so the first write of a settings object fills it.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Nullable<long>>? _NullableInt64;
        
        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Nullable<long>> NullableInt64 => _NullableInt64  ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Nullable<long>>)Options.GetTypeInfo(typeof(global::System.Nullable<long>));
        
        /// <summary>
        /// First checks for a converter registered directly for long?.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Nullable<long>> Create_NullableInt64(global::System.Text.Json.JsonSerializerOptions options)
        {
                if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Nullable<long>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Nullable<long>> jsonTypeInfo))
                {
                    // Wraps the long converter that the options resolve in a nullable converter. A
                    // converter registered only for long therefore also shapes non-null long?
                    // values.
                    var valueConverter = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetNullableConverter<global::System.Int64>(options);
                    jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::System.Nullable<long>>(options, valueConverter);
                }
                jsonTypeInfo.OriginatingResolver = this;
                return jsonTypeInfo;
        }
        
        /// <summary>
        /// Lazy cache behind the String property, filled the same way as _Boolean.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.String>? _String;
        
        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.String> String => _String  ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.String>)Options.GetTypeInfo(typeof(global::System.String));
        
        /// <summary>
        /// Uses a converter registered for string if there is one, and the built-in StringConverter
        /// otherwise.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.String> Create_String(global::System.Text.Json.JsonSerializerOptions options)
        {
                if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.String>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.String> jsonTypeInfo))
                {
                    jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::System.String>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.StringConverter);
                }
                jsonTypeInfo.OriginatingResolver = this;
                return jsonTypeInfo;
        }
        
        /// <summary>
        /// Serves every Create_ method. If the options hold a converter for the type, it returns a
        /// value contract that wraps that converter and reports true. For LauncherSettings or the
        /// dictionary, this replaces the object or dictionary contract entirely, so neither the
        /// property list nor the write handlers above are used.
        /// </summary>
        private static bool TryGetTypeInfoForRuntimeCustomConverter<TJsonMetadataType>(JsonSerializerOptions options, out JsonTypeInfo<TJsonMetadataType> jsonTypeInfo)
        {
            JsonConverter? converter = GetRuntimeConverterForType(typeof(TJsonMetadataType), options);
            if (converter != null)
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<TJsonMetadataType>(options, converter);
                return true;
            }

            // Null with false tells the caller to build its own built-in contract.
            jsonTypeInfo = null;
            return false;
        }

        /// <summary>
        /// Scans the registered converters in list order and the first one whose CanConvert accepts
        /// the type wins. For example, with [A handling long only, B handling any type] and type
        /// long, A is returned and B is never asked. Null entries are skipped by the ?. check.
        /// </summary>
        private static JsonConverter? GetRuntimeConverterForType(Type type, JsonSerializerOptions options)
        {
            for (int i = 0; i < options.Converters.Count; i++)
            {
                JsonConverter? converter = options.Converters[i];
                if (converter?.CanConvert(type) == true)
                {
                    // CanConvert was just checked, so validation is switched off to avoid asking
                    // the converter twice.
                    return ExpandConverter(type, converter, options, validateCanConvert: false);
                }
            }

            // No registered converter accepts the type, so the caller falls back to its built-in
            // contract.
            return null;
        }

        /// <summary>
        /// Turns a converter into one usable for the type. A factory is asked to create the
        /// concrete converter, and the result must be neither null nor another factory. Both of
        /// those cases throw InvalidOperationException, as does a failed CanConvert check when
        /// validation is on.
        /// </summary>
        private static JsonConverter ExpandConverter(Type type, JsonConverter converter, JsonSerializerOptions options, bool validateCanConvert = true)
        {
            if (validateCanConvert && !converter.CanConvert(type))
            {
                throw new InvalidOperationException(string.Format("The converter '{0}' is not compatible with the type '{1}'.", converter.GetType(), type));
            }

            if (converter is JsonConverterFactory factory)
            {
                // The factory receives the same options, so it can look up converters for any
                // types it depends on.
                converter = factory.CreateConverter(type, options);
                if (converter is null || converter is JsonConverterFactory)
                {
                    throw new InvalidOperationException(string.Format("The converter '{0}' cannot return null or a JsonConverterFactory instance.", factory.GetType()));
                }
            }

            // A plain converter is returned unchanged, and a factory is replaced by the converter
            // it produced.
            return converter;
        }
    }
}
