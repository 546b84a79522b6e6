// Stand-in for the anti-cheat package's obscured types (CodeStage.AntiCheat.ObscuredTypes): a small
// working replacement with only the members that the game calls.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes {
    /// <summary>An int kept in memory XOR'd with a random key.</summary>
    public struct ObscuredInt {
        readonly int key;
        readonly int hiddenValue;

        ObscuredInt(int value) {
            key = (int)(Random.value * int.MaxValue);
            hiddenValue = value ^ key;
        }

        public static implicit operator ObscuredInt(int value) {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value) {
            return value.hiddenValue ^ value.key;
        }

        public string ToString(string format) {
            return ((int)this).ToString(format);
        }

        public override string ToString() {
            return ((int)this).ToString();
        }
    }

    /// <summary>A bool kept in memory XOR'd with a random key.</summary>
    public struct ObscuredBool {
        readonly int key;
        readonly int hiddenValue;

        ObscuredBool(bool value) {
            key = (int)(Random.value * int.MaxValue);
            hiddenValue = (value ? 1 : 0) ^ key;
        }

        public static implicit operator ObscuredBool(bool value) {
            return new ObscuredBool(value);
        }

        public static implicit operator bool(ObscuredBool value) {
            return (value.hiddenValue ^ value.key) != 0;
        }
    }

    /// <summary>Prefs stored through PlayerPrefs under their own keys, values XOR'd with a fixed mask.</summary>
    public static class ObscuredPrefs {
        const string PREFIX = "ObscuredPrefs.";
        const int MASK = 0x5A3C96E1;

        public static int GetInt(string key, int defaultValue = 0) {
            return PlayerPrefs.GetInt(PREFIX + key, defaultValue ^ MASK) ^ MASK;
        }

        public static void SetInt(string key, int value) {
            PlayerPrefs.SetInt(PREFIX + key, value ^ MASK);
        }

        public static bool GetBool(string key, bool defaultValue = false) {
            return GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value) {
            SetInt(key, value ? 1 : 0);
        }

        public static void Save() {
            PlayerPrefs.Save();
        }
    }
}
