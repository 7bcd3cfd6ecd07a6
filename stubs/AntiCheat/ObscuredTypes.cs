// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes (ObscuredInt, ObscuredBool, ObscuredPrefs).
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    // The value is held XOR-ed with a random key, never plain.
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        [SerializeField] private int _key;
        [SerializeField] private int _hidden;

        private ObscuredInt(int value)
        {
            _key = System.Random.Shared.Next(int.MinValue, int.MaxValue);
            _hidden = value ^ _key;
        }

        private int Value => _hidden ^ _key;

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.Value;

        public bool Equals(ObscuredInt other) => Value == other.Value;
        public override bool Equals(object obj) => obj is ObscuredInt o && Equals(o);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
        public string ToString(string format) => Value.ToString(format);
    }

    [Serializable]
    public struct ObscuredBool
    {
        [SerializeField] private int _key;
        [SerializeField] private int _hidden;

        private ObscuredBool(bool value)
        {
            _key = System.Random.Shared.Next(int.MinValue, int.MaxValue);
            _hidden = (value ? 1 : 0) ^ _key;
        }

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool value) => (value._hidden ^ value._key) != 0;
    }

    // Values live in PlayerPrefs under the same key; byte arrays as base64 strings.
    public static class ObscuredPrefs
    {
        /// <summary>
        /// Values are stored in PlayerPrefs as they are in this stub, unlike Anti-Cheat Toolkit's
        /// ObscuredPrefs, which keeps them encrypted.
        /// </summary>
        public static int GetInt(string key, int defaultValue) => PlayerPrefs.GetInt(key, defaultValue);
        public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);
        public static string GetString(string key, string defaultValue = "") => PlayerPrefs.GetString(key, defaultValue);
        public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);
        public static void DeleteKey(string key) => PlayerPrefs.DeleteKey(key);

        public static byte[] GetByteArray(string key)
        {
            var text = PlayerPrefs.GetString(key, "");
            return string.IsNullOrEmpty(text) ? new byte[0] : Convert.FromBase64String(text);
        }

        public static void SetByteArray(string key, byte[] value)
        {
            PlayerPrefs.SetString(key, Convert.ToBase64String(value ?? new byte[0]));
        }
    }
}
