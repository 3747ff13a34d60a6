/*
 * Keeps game save slots in Unity PlayerPrefs and in mirrored text files under
 * PlatformTool.DataPath. Each numbered slot has a metadata entry and a body. The metadata is a
 * SaveItem with the game date and school name, kept under "Save"+ident. The body is the game data,
 * encrypted with Rijndael in ECB mode and Base64-encoded, kept under "Data"+ident and written to
 * Save<ident>.txt. A single auto-save slot uses AutoSaveKey, AutoSaveData and AutoSave.txt
 * instead. Parsed metadata and decrypted bodies are cached in dictionaries, and the current slot
 * number is shared state: Load and LoadAuto set it, and Save and SaveAuto write to whichever slot
 * it names.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;

public class DataManager
{
    /// <summary>
    /// Slot that Save and SaveAuto write to; -1 means no slot is chosen, and both of them then
    /// return without writing.
    /// </summary>
    private int _save_ident;
    private string _data_path;
    private SaveItem _auto_item;
    /// <summary>
    /// Parsed metadata per slot, filled by Get and Save.
    /// </summary>
    private Dictionary<int, SaveItem> _save_dict;
    /// <summary>
    /// Decrypted body per slot, filled by Load and Save; the auto-save body is never cached here.
    /// </summary>
    private Dictionary<int, string> _data_dict;

    public static string AutoSaveKey = "AutoSave";
    public static string AutoSaveData = "AutoData";

    public DataManager()
    {
        _save_ident = -1;
        _auto_item = null;

        _data_path = PlatformTool.DataPath;

        _data_dict = new Dictionary<int, string>();
        _save_dict = new Dictionary<int, SaveItem>();
    }

    public int GetIdent()
    {
        return _save_ident;
    }

    public void SetIdent(int ident)
    {
        _save_ident = ident;
    }

    /// <summary>
    /// Removes the slot's cached metadata and both of its PlayerPrefs keys, then flushes
    /// PlayerPrefs to disk.
    /// </summary>
    public void Del(int ident)
    {
        _save_dict.Remove(ident);
        PlayerPrefs.DeleteKey("Save" + ident);
        PlayerPrefs.DeleteKey("Data" + ident);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the slot's metadata from the cache, else parses the "Save"+ident PlayerPrefs string.
    /// A missing key returns null, and a parse that throws is logged and also returns null. Only
    /// non-null results are cached, so a slot that failed is read again on the next call.
    /// </summary>
    public SaveItem Get(int ident)
    {
        if (_save_dict.ContainsKey(ident))
        {
            return _save_dict[ident];
        }

        string key = "Save" + ident;
        if (!PlayerPrefs.HasKey(key))
        {
            return null;
        }

        SaveItem item = null;
        try
        {
            string value = PlayerPrefs.GetString(key);
            item = SaveItem.Parse(value);
            if (item != null)
            {
                _save_dict[ident] = item;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }

        return item;
    }

    /// <summary>
    /// Same lookup as Get for the single auto-save entry, cached in _auto_item; a null result
    /// leaves the cache empty, so the next call reads PlayerPrefs again.
    /// </summary>
    public SaveItem GetAuto()
    {
        if (_auto_item != null)
        {
            return _auto_item;
        }

        if (!PlayerPrefs.HasKey(AutoSaveKey))
        {
            return null;
        }

        try
        {
            string value = PlayerPrefs.GetString(AutoSaveKey);
            _auto_item = SaveItem.Parse(value);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }
    
        return _auto_item;
    }

    /// <summary>
    /// The slot is selected before the cache check, so even a cached load makes later Save calls
    /// target this slot.
    /// </summary>
    public string Load(int ident)
    {
        _save_ident = ident;

        if (_data_dict.ContainsKey(_save_ident))
        {
            return _data_dict[_save_ident];
        }

        string data = string.Empty;
        // PlayerPrefs wins over the file: for ident 3 the key is "Data3" and the fallback file is
        // Save3.txt, and File.OpenText throws when that file is absent.
        if (PlayerPrefs.HasKey("Data" + _save_ident))
        {
            data = PlayerPrefs.GetString("Data" + _save_ident);
        }
        else
        {
            string path = _data_path + "Save" + _save_ident + ".txt";
            StreamReader sr = File.OpenText(path);
            data = sr.ReadToEnd();
            sr.Close();
        }
            
        // Stored bodies are Base64 ciphertext, so only the decrypted text goes into the cache and
        // is returned.
        data = RijndaelDecrypt(data, "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");

        _data_dict[_save_ident] = data;
        return data;
    }

    /// <summary>
    /// Reads the auto-save body from PlayerPrefs or AutoSave.txt in the form SaveAuto writes: the
    /// slot number, one space, then the Base64 ciphertext; nothing is cached.
    /// </summary>
    public string LoadAuto()
    {
        string data = string.Empty;
        if (PlayerPrefs.HasKey(AutoSaveData))
        {
            data = PlayerPrefs.GetString(AutoSaveData);
        }
        else
        {
            string path = _data_path + AutoSaveKey + ".txt";
            StreamReader sr = File.OpenText(path);
            data = sr.ReadToEnd();
            sr.Close();
        }

        // Base64 contains no spaces, so the split yields exactly those two parts; a stored "2",
        // space and ciphertext makes slot 2 current, so a later Save goes to slot 2.
        string[] vals = data.Split(' ');
        _save_ident = int.Parse(vals[0]);
        data = vals[1];

        data = RijndaelDecrypt(data, "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");

        return data;
    }

    /// <summary>
    /// Writes the current slot. Metadata is created if absent, stamped with the game date and
    /// school name from StageManager, then stored under "Save"+ident.
    /// </summary>
    public void Save(string data)
    {
        if (_save_ident < 0)
        {
            return;
        }

        if (!_save_dict.ContainsKey(_save_ident))
        {
            _save_dict[_save_ident] = new SaveItem(_save_ident, 0, 0, 0, string.Empty);
        }

        SaveItem item = _save_dict[_save_ident];
        TimeManager time_mgr = StageManager.Instance.TimeManager;
        item.Year = time_mgr.CurrentYear;
        item.Month = time_mgr.CurrentMonth;
        item.Day = time_mgr.CurrentDay;
        item.Name = StageManager.Instance.SchoolInfo.Name;

        PlayerPrefs.SetString("Save" + _save_ident, item.ToString());
        PlayerPrefs.Save();

        // The plaintext is cached before encryption, so a following Load of this slot returns it
        // without decrypting.
        _data_dict[_save_ident] = data;
        data = RijndaelEncrypt(data, "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");
        // The same ciphertext goes to PlayerPrefs and to Save<ident>.txt; Load prefers the
        // PlayerPrefs copy.
        PlayerPrefs.SetString("Data" + _save_ident, data);
        PlayerPrefs.Save();
        string path = _data_path + "Save" + _save_ident + ".txt";
        StreamWriter sw = File.CreateText(path);
        sw.Write(data);
        sw.Flush();
        sw.Close();
        sw.Dispose();
    }

    /// <summary>
    /// Auto-save counterpart of Save. _auto_item is created once with the slot current at that
    /// moment, and afterwards only its date and name change.
    /// </summary>
    public void SaveAuto(string data)
    {
        if (_save_ident < 0)
        {
            return;
        }

        if (_auto_item == null)
        {
            _auto_item = new SaveItem(_save_ident, 0, 0, 0, string.Empty);
        }

        _auto_item.Year = StageManager.Instance.TimeManager.CurrentYear;
        _auto_item.Month = StageManager.Instance.TimeManager.CurrentMonth;
        _auto_item.Day = StageManager.Instance.TimeManager.CurrentDay;
        _auto_item.Name = StageManager.Instance.SchoolInfo.Name;

        PlayerPrefs.SetString(AutoSaveKey, _auto_item.ToString());
        PlayerPrefs.Save();

        data = RijndaelEncrypt(data, "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");
        // Prefixing the slot number lets LoadAuto restore which slot the auto-save belongs to.
        data = string.Format("{0} {1}", _save_ident, data);
        PlayerPrefs.SetString(AutoSaveData, data);
        PlayerPrefs.Save();

        string path = _data_path + AutoSaveKey + ".txt";
        StreamWriter sw = File.CreateText(path);
        sw.Write(data);
        sw.Flush();
        sw.Close();
        sw.Dispose();
    }

    //Ecnrypt string. 
    private string RijndaelEncrypt(string data, string key)
    {
        // The key's UTF-8 bytes become the Rijndael key, so their length must be one Rijndael
        // accepts (16, 24 or 32) or setting Key throws. ECB uses no IV, and PKCS7 pads to the
        // 16-byte block: 5 input bytes give 16 ciphertext bytes and 24 Base64 characters, while 16
        // input bytes give 32 because a full padding block is added.
        byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);
        byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(data);
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = rDel.CreateEncryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return System.Convert.ToBase64String(resultArray, 0, resultArray.Length);

    }
    //Dcrypt string
    private string RijndaelDecrypt(string data, string key)
    {
        
        // Reverses RijndaelEncrypt. Text that is not valid Base64 makes FromBase64String throw
        // FormatException, and ciphertext made with another key usually fails the PKCS7 padding
        // check with a CryptographicException.
        byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);
        byte[] toEncryptArray = System.Convert.FromBase64String(data);
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = rDel.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return System.Text.Encoding.UTF8.GetString(resultArray);


    }
}
