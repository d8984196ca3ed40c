using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Backend
{
    /// <summary>
    /// A key/value file under persistentDataPath, read when made and written by Write. The values
    /// are kept as one JSON line; with a key (text, 16/24/32 bytes) and an IV (text, 16 bytes) the
    /// line is encrypted as EncryptedLocalWriter does, with an empty key it is plain. A missing or
    /// unreadable file counts as empty.
    /// </summary>
    public class DictionaryFile
    {
        private readonly string _path;
        private readonly string _key;
        private readonly string _iv;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public DictionaryFile(string fileName, string key, string iv)
        {
            _path = Path.Combine(Application.persistentDataPath, fileName);
            _key = key;
            _iv = iv;

            try
            {
                string json = Read();
                if (!string.IsNullOrEmpty(json))
                {
                    _values = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("[DictionaryFile] Could not read " + _path + ": " + e.Message);
            }
        }

        public void Write()
        {
            string json = JsonConvert.SerializeObject(_values);
            if (string.IsNullOrEmpty(_key))
            {
                File.WriteAllText(_path, json);
                return;
            }

            EncryptedLocalWriter writer = new EncryptedLocalWriter(_path, _key, Encoding.UTF8.GetBytes(_iv));
            try
            {
                writer.WriteLine(json);
            }
            finally
            {
                writer.Close();
            }
        }

        public int GetInt(string key, int defaultValue)
        {
            int value;
            return _values.ContainsKey(key) && int.TryParse(_values[key], out value) ? value : defaultValue;
        }

        public string GetString(string key, string defaultValue)
        {
            return _values.ContainsKey(key) ? _values[key] : defaultValue;
        }

        private string Read()
        {
            if (!File.Exists(_path))
            {
                return null;
            }
            if (string.IsNullOrEmpty(_key))
            {
                return File.ReadAllText(_path);
            }

            EncryptedLocalReader reader = new EncryptedLocalReader(_path, _key, Encoding.UTF8.GetBytes(_iv));
            try
            {
                return reader.ReadLine();
            }
            finally
            {
                reader.Close();
            }
        }
    }
}
