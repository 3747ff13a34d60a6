/*
 * Derives a six-digit code for the device, keeps it in PlayerPrefs, and checks activation strings
 * against a hash computed from that code. Awake runs LoadKey, which reads or creates the code and
 * then compares any stored activation string with Encode. Active compares a caller's string with
 * Encode and stores it only on a match, so the next LoadKey restores the active state. Encode
 * reads _random_key, so it must run after LoadKey has set it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class CodeControl : MonoBehaviour
{
    string _random_key = string.Empty;
    public string RandomKey { get { return _random_key; } }
    bool _is_active;

    const int RandomSize = 6;
    const string SecretKey = "SALT_PLACEHOLDER";
    const string RandomName = "RandomCode";
    const string ActiveName = "ActiveCode";
    /// <summary>
    /// FixedKey skips any character that is not in this table.
    /// </summary>
    static Dictionary<string, string> CharToInt = new Dictionary<string, string>()
    {
        { "q", "0" }, { "w", "1" }, { "e", "2" }, { "r", "3" }, { "t", "4" }, { "y", "5" }, { "u", "6" }, { "i", "7" }, { "o", "8" }, { "p", "9" },
		{ "a", "0" }, { "s", "1" }, { "d", "2" }, { "f", "3" }, { "g", "4" }, { "h", "5" }, { "j", "6" }, { "k", "7" }, { "l", "8" }, { "z", "9" },
		{ "x", "0" }, { "c", "1" }, { "v", "2" }, { "b", "3" }, { "n", "4" }, { "m", "5" },
	};
    void Awake()
    {
        _is_active = false;
        LoadKey();
    }
    /// <summary>
    /// Takes the identifier's digits in order first, then fills the remaining places with mapped
    /// letters. For example, "a1b2c3d4" gives "1234", then a→0 and b→3, for "123403". Returns null
    /// if fewer than six usable characters exist.
    /// </summary>
    string FixedKey()
    {
        string ret = string.Empty;
        string key = SystemInfo.deviceUniqueIdentifier.ToLower();
        List<string> chars = new List<string>();
        List<string> ints = new List<string>();
        int n;
        string text;
        for (int i = 0; i < key.Length; i++)
        {
            text = key[i].ToString();
            if (int.TryParse(text, out n))
                ints.Add(text);
            else
                chars.Add(text);
        }
        if (ints.Count > 0)
        {
            for (int i = 0; i < ints.Count; i++)
            {
                ret += ints[i];
                if (ret.Length == RandomSize)
                    return ret;
            }
        }
        if (ret.Length < RandomSize)
        {
            for (int i = 0; i < chars.Count; i++)
            {
                text = chars[i];
                if (CharToInt.ContainsKey(text))
                {
                    ret += CharToInt[text];
                    if (ret.Length == RandomSize)
                        return ret;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// This is the fallback when FixedKey returns null. Range(0, 10) with ints excludes 10, so each
    /// place is a digit from 0 to 9.
    /// </summary>
    string RandKey()
    {
        int n;
        string ret = string.Empty;
        for (int i = 0; i < RandomSize; i++)
        {
            n = UnityEngine.Random.Range(0, 10);
            ret += n;
        }
        return ret;
    }
    void LoadKey()
    {
        // GetString returns an empty string for a missing key, so this branch also covers a first
        // run.
        string key = PlayerPrefs.GetString(RandomName);
        if (key == string.Empty)
        {
            key = FixedKey();
            if (key == null)
                key = RandKey();
            // Saving the code keeps it fixed across runs, which matters for the random fallback,
            // because a stored activation string matches only the code it was made from.
            PlayerPrefs.SetString(RandomName, key);
            PlayerPrefs.Save();
        }
        _random_key = key;
        // ActiveName数据读出来后再次Encode得到的验证码是否相等
        _is_active = PlayerPrefs.GetString(ActiveName) == Encode();
    }
    /// <summary>
    /// Interleaves the code with SecretKey one character at a time and appends the rest of
    /// SecretKey. It then encrypts with AES in ECB mode under a fixed key, Base64-encodes the
    /// result, and returns the lowercase hex MD5 of that text. For example, code "123456" with
    /// secret "ABCDEFGH" mixes to "1A2B3C4D5E6FGH".
    /// </summary>
    string Encode()
    {
        int i;
        StringBuilder builder = new StringBuilder();
        // 拼接key_salt
        for (i = 0; i < _random_key.Length; i++)
        {
            builder.Append(_random_key[i]);
            if (SecretKey.Length > i)
                builder.Append(SecretKey[i]);
        }
        // i carries over from the first loop, so only the unused tail of SecretKey is appended.
        for (; i < SecretKey.Length; i++)
            builder.Append(SecretKey[i]);

        // AES加密
        byte[] keyArray = Encoding.UTF8.GetBytes("zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz");
        byte[] toEncryptArray = Encoding.UTF8.GetBytes(builder.ToString());
        RijndaelManaged aes = new RijndaelManaged();
        aes.Key = keyArray;
        aes.Mode = CipherMode.ECB;
        aes.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = aes.CreateEncryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        string base64_result = Convert.ToBase64String(resultArray, 0, resultArray.Length);

        // 加密key的MD5
        MD5 md5 = MD5.Create();
        byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(base64_result));
        builder = new StringBuilder();
        for (i = 0; i < hash.Length; i++)
            builder.Append(hash[i].ToString("x2"));
        return builder.ToString();
    }
    public bool IsActive()
    {
        return _is_active;
    }
    public bool Active(string key)
    {
        // The match is exact and case-sensitive, so the key must be lowercase hex. A failed call
        // also clears any earlier active state for this session.
        _is_active = key == Encode();
        if (_is_active)
        {
            PlayerPrefs.SetString(ActiveName, key);
            PlayerPrefs.Save();
            return true;
        }
        return false;
    }
}
