/*
 * Turns text into hex MD5 digests or a 32-byte XOR fold, choosing the scheme from three local
 * settings read once through PluginManager. GenerateFastUniqueHash does the choosing: it hashes
 * the text alone, appends a fixed suffix, or mixes in the per-vendor device id, so its result can
 * differ between devices; GenerateFastHash always gives the plain MD5.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;

public class FastHash : MonoBehaviour
{
    public static string GenerateFastUniqueHash(string text)
    {
        // Before PluginManager reports ready, the plain MD5 is returned and no setting is read or
        // cached.
        if (!PM.Utils.PluginManager.IsPluginManagerReady)
        {
            return Md5Sum(text);
        }
        // Each setting is fetched once and kept in a static field; null means not yet read.
        if(updateVersionBelow1913 == null)
        {
            updateVersionBelow1913 = PM.Utils.PluginManager.GetLocalParameter("USE_ID_FOR_VENDOR");
        }
        if (updateVersionBelow14 == null)
        {
            updateVersionBelow14 = PM.Utils.PluginManager.GetLocalParameter("UPDATE_VERSION_BELOW_1_4");
        }
        if(useUdidToHash == null)
        {
            useUdidToHash = PM.Utils.PluginManager.GetLocalParameter("USE_UDID_TO_HASH");
        }

        // Matches are exact and case-sensitive: only USE_ID_FOR_VENDOR equal to "FALSE" leaves out
        // the vendor id; any other value, including empty, mixes it in.
        if (updateVersionBelow1913 == "FALSE")
        {
            if (updateVersionBelow14 == "TRUE")
            {
                return UniqueFastHash(text);
            }
            if(useUdidToHash == "TRUE")
            {
                text += "ABBA";
            }
            return Md5Sum(text);
        }
        else
        {
            // The text also serves as a parameter key: if a local value exists, that value is
            // hashed instead of the text.
            string id = PM.Utils.PluginManager.GetLocalParameter(text);

            if (id != string.Empty)
            {
                return Md5Sum(id + PM.Utils.PMNativeUtils.GetIdForVendor());
            }
            else
            {
                return Md5Sum(text + PM.Utils.PMNativeUtils.GetIdForVendor());
            }
    }
    }

    public static string GenerateFastHash(string text)
    {
        return Md5Sum(text);
    }

    /// <summary>
    /// Copies raw UTF-16 code units, two bytes per char, so "ABBA" becomes 8 bytes.
    /// </summary>
    private static byte[] GetBytes(String str)
    {
        byte[] bytes = new byte[str.Length * sizeof(char)];
        System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }

    private static string UniqueFastHash(string text)
    {
        string helper = "ABBA";
        byte[] hlpArray = GetBytes(helper);

        byte[] textArray = GetBytes(text);

        int textLength = textArray.Length;
        if (hlpArray.Length > textLength)
        {
            textLength = hlpArray.Length;
        }

        int hlpCounter = 0;
        int textCounter = 0;
        int hashCounter = 0;

        byte[] hash = new byte[hashCount];

        // Runs max(text bytes, 8) steps, cycling both inputs; the first 32 steps write hash bytes
        // and later ones XOR into them from index 0 again. "hi" gives 4 bytes and 8 steps, bytes 8
        // to 31 stay zero, and the 32 bytes Base64-encode to 44 characters.
        for (int i = 0; i != textLength; i++)
        {
            if (hlpCounter >= hlpArray.Length)
            {
                hlpCounter = 0;
            }
            if (textCounter >= textArray.Length)
            {
                textCounter = 0;
            }
            if (hashCounter >= hashCount)
            {
                hashCounter = 0;
            }
            if (i >= hashCount)
            {
                hash[hashCounter] ^= (byte)(hlpArray[hlpCounter] ^ textArray[textCounter]);
            }
            else
            {
                hash[hashCounter] = (byte)(hlpArray[hlpCounter] ^ textArray[textCounter]);
            }

            hlpCounter++;
            textCounter++;
            hashCounter++;
        }

        return Convert.ToBase64String(hash);
    }


    public static string Md5Sum(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);
        md5.Clear();

        // Convert the hashed bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Base 16 gives lowercase digits without a leading zero, so 0x0A becomes "a" and is
            // padded to "0a"; the 16 MD5 bytes give 32 characters.
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }

    /// <summary>
    /// Output length in bytes of UniqueFastHash.
    /// </summary>
    private static int hashCount = 32;
    private static string updateVersionBelow1913;
    private static string updateVersionBelow14;
    private static string useUdidToHash;
}
