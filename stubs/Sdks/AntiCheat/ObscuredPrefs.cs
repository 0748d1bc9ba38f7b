// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs: PlayerPrefs with the key and the value encrypted
// (XOR with a crypto key, Base64) and the value tagged with its type and a hash, so an edited or foreign entry reads
// as missing.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        private const string CryptoKey = "e806f6";
        private const byte IntType = 5;
        private const byte StringType = 15;

        public static void SetInt(string key, int value)
        {
            Set(key, IntType, BitConverter.GetBytes(value));
        }

        public static int GetInt(string key, int defaultValue)
        {
            byte[] data = Get(key, IntType);
            return data != null && data.Length == 4 ? BitConverter.ToInt32(data, 0) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, StringType, Encoding.UTF8.GetBytes(value ?? string.Empty));
        }

        public static string GetString(string key, string defaultValue)
        {
            byte[] data = Get(key, StringType);
            return data != null ? Encoding.UTF8.GetString(data) : defaultValue;
        }

        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        private static void Set(string key, byte type, byte[] data)
        {
            byte[] record = new byte[data.Length + 5];
            Array.Copy(data, record, data.Length);
            record[data.Length] = type;
            BitConverter.GetBytes(Hash(data)).CopyTo(record, data.Length + 1);
            PlayerPrefs.SetString(EncryptKey(key), Convert.ToBase64String(Xor(record, key + CryptoKey)));
        }

        private static byte[] Get(string key, byte type)
        {
            string stored = PlayerPrefs.GetString(EncryptKey(key), null);
            if (string.IsNullOrEmpty(stored))
            {
                return null;
            }
            byte[] record;
            try
            {
                record = Xor(Convert.FromBase64String(stored), key + CryptoKey);
            }
            catch (FormatException)
            {
                return null;
            }
            if (record.Length < 5 || record[record.Length - 5] != type)
            {
                return null;
            }
            byte[] data = new byte[record.Length - 5];
            Array.Copy(record, data, data.Length);
            if (BitConverter.ToUInt32(record, data.Length + 1) != Hash(data))
            {
                // This stub only logs a warning and returns null, so GetInt or GetString gives the
                // caller's default; the toolkit's ObscuredPrefs also reports altered data through
                // an event that the game can listen to, which this stub lacks.
                Debug.LogWarning("[anticheat] ObscuredPrefs: the value of " + key + " was altered");
                return null;
            }
            return data;
        }

        private static string EncryptKey(string key)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(key), CryptoKey));
        }

        private static byte[] Xor(byte[] data, string secret)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(secret);
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ keyBytes[i % keyBytes.Length]);
            }
            return result;
        }

        // FNV-1a over the value bytes.
        private static uint Hash(byte[] data)
        {
            uint hash = 2166136261;
            foreach (byte b in data)
            {
                hash = (hash ^ b) * 16777619;
            }
            return hash;
        }
    }
}
