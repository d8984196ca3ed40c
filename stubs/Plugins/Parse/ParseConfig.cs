// Stands in for the Parse SDK's remote config (Parse.ParseConfig): GetAsync reads the config from the local
// JSON file named by the env var PARSE_CONFIG_FILE (an object of keys, or the server's {"params": {...}}).
// No such file makes the fetch fail, as an offline fetch does. The last fetched config is kept on disk (CurrentConfig), as
// the SDK keeps it between launches.
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
    public class ParseConfig
    {
        private readonly JObject _params;
        private static ParseConfig _current;

        private ParseConfig(JObject parameters)
        {
            _params = parameters;
        }

        static string CachePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "parse-config.json"); } }

        /// <summary>The last fetched config, from this or an earlier launch; an empty one before any fetch.</summary>
        public static ParseConfig CurrentConfig
        {
            get
            {
                if (_current == null && File.Exists(CachePath)) _current = new ParseConfig(JObject.Parse(File.ReadAllText(CachePath)));
                return _current ?? new ParseConfig(new JObject());
            }
        }

        public static Task<ParseConfig> GetAsync()
        {
            return Task.Run(() =>
            {
                var file = Environment.GetEnvironmentVariable("PARSE_CONFIG_FILE");
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                    throw new IOException("Parse config could not be fetched: no file in PARSE_CONFIG_FILE");
                var root = JObject.Parse(File.ReadAllText(file));
                _current = new ParseConfig(root["params"] as JObject ?? root);
                File.WriteAllText(CachePath, _current._params.ToString());
                return _current;
            });
        }

        public bool TryGetValue<T>(string key, out T result)
        {
            result = default(T);
            JToken token;
            if (!_params.TryGetValue(key, out token))
                return false;
            try
            {
                result = token.ToObject<T>();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
