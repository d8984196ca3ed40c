/*
 * Holds gameplay tuning values with built-in defaults, each mapped to a snake_case JSON key, plus
 * one process-wide current configuration. DefaultConfiguration lazily creates a default instance,
 * and UpdateConfigurationWithVariant replaces it with one built from a JSON variant.
 * IsVariantValid lets callers check a variant before applying it: the variant must share at least
 * one key with the mapped fields and must convert without error. UpdateConfigurationWithVariant
 * does no such check itself, so conversion exceptions reach its caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Parse;
using UnityEngine;
using Debug = UnityEngine.Debug;


public sealed class Configuration
{
    
    /// <summary>
    /// Stays null until the first read of DefaultConfiguration or until a variant is applied.
    /// </summary>
    private static Configuration _DefaultConfiguration;

    public enum Mode
    {
        Normal,
        Vanilla,
        NextPiece,
        ThreePiece
    }

    [JsonProperty("gameplay_coin_reward")]
    public int gameplayCoinReward = 1;

    [JsonProperty("chain_multiplier")]
    public int chainMultiplier = 1;

    [JsonProperty("booster_initial_price")]
    public int boosterInitialPrice = 250;
    
    [JsonProperty("booster_price_multiplier")]
    public int boosterPriceMultiplier = 2;
    
    [JsonProperty("is_booster_available")]
    public bool isBoosterAvailable = true;

    [JsonProperty("show_level_popup")]
    public bool showLevelPopup = true;

    [JsonProperty("experience_multiplier")]
    public int experienceMultiplier = 1;

    [JsonProperty("level_base_multiplier")]
    public float levelBaseMultiplier = 1.2f;

    [JsonProperty("level_base_experience")]
    public int levelBaseExperience = 100;

    [JsonProperty("level_coin_reward")]
    public int levelCoinReward = 250;

    [JsonProperty("piece_score")]
    public Dictionary<string, int> pieceScore;

    [JsonProperty("enable_basic_chain_multiplier")]
    public bool enableBasicChainMultiplier = false;

    [JsonProperty("enable_rewarded_video_mediation")]
    public bool enableRewardedVideoMediation = false;

    /// <summary>
    /// Has no default, so it stays null unless the variant supplies piece_weights.
    /// </summary>
    [JsonProperty("piece_weights")]
    public Dictionary<string, int> pieceWeights;

    /// <summary>
    /// The converter reads and writes the enum by name, such as "NextPiece"; with no initializer it
    /// defaults to Normal.
    /// </summary>
    [JsonProperty("game_mode"), JsonConverter(typeof(StringEnumConverter))]
    public Mode gameMode;

    [JsonConstructor]
    public Configuration()
    {
        pieceScore = new Dictionary<string, int>
        {
            { "One", 1 },
            { "Two", 2 },
            { "Three", 3 },
            { "Four", 4 },
            { "Five", 5 },
            { "Six", 6 },
            { "M", 7 }
        };
    }

    /// <summary>
    /// The first read creates the default instance, and later reads return that same instance until
    /// a variant replaces it.
    /// </summary>
    public static Configuration DefaultConfiguration {
        get {
            if (_DefaultConfiguration == null)
            {
                _DefaultConfiguration = new Configuration();
            }
            return _DefaultConfiguration;
        }
    }

    public static void UpdateConfigurationWithVariant(JObject variant)
    {
        _DefaultConfiguration = ConvertVariantToConfiguration(variant);
    }

    public static bool IsVariantValid(JObject variant)
    {
        var fields = typeof(Configuration).GetFields();

        // Gathers the JSON key names of public fields that carry JsonProperty, such as
        // "gameplay_coin_reward".
        var variantProperties = from field in fields 
                                where field.GetCustomAttributes(typeof(JsonPropertyAttribute), false).Length > 0
                                from attrObj in field.GetCustomAttributes(typeof(JsonPropertyAttribute), false)
                                let attr = (JsonPropertyAttribute) attrObj
                                select attr.PropertyName;
        
        // Compares only top-level names. For example, {"chain_multiplier": 3, "foo": 1} yields one
        // shared name and passes this step, but it then fails conversion because "foo" maps to no
        // member.
        var intersection = variantProperties.Intersect(from jprop in variant.Properties()
                                            select jprop.Name);

        if (intersection.Count() == 0)
        {
            Debug.Log("[CONFIG] There are no relevant fields in the json");
            return false;
        }

        try
        {
            // The result is discarded; only whether the conversion throws matters here.
            ConvertVariantToConfiguration(variant);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[CONFIG] Invalid JSON: {e}");
            return false;
        }

    }

    public static Configuration ConvertVariantToConfiguration(JObject variant)
    {
        // MissingMemberHandling.Error makes any key without a matching member throw, so unknown or
        // misspelled keys are rejected rather than ignored.
        var jsonSerializer =
            JsonSerializer.Create(new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Error });

        return variant.ToObject<Configuration>(jsonSerializer);
    }
}
