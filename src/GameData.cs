/*
 * Holds a named string value tagged with a storage type and a primary storage, plus a text format
 * for saving lists of them. Each entry writes as '|' name '_' value '_' storageType '_'
 * primaryStorage, with the enums as ints. A list is the concatenation of its entries, and the byte
 * form is its ASCII encoding. Parsing splits on '|' and then '_' and rebuilds the entries. Any
 * malformed entry makes the whole result null. The typed readers parse the stored string on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public class GameData
{
    public readonly string name;
    public readonly DataStorageType storageType;
    public readonly DataPrimaryStorage primaryStorage;
    
    /// <summary>
    /// Parsing splits on these separators without escaping, and empty fields are dropped. A value
    /// of "" therefore loses a field: "|n__1_1" splits to three parts and is rejected. A name or
    /// value containing either separator also parses into different fields.
    /// </summary>
    private const char insideSeparator = '_';
    private const char outsideSeparator = '|';
    
    private string data = "null";

    public GameData(string name, string data, DataStorageType storageType, DataPrimaryStorage primaryStorage)
    {
        this.name = name;
        this.data = data;
        this.storageType = storageType;
        this.primaryStorage = primaryStorage;
    }

    public int ReadIntData()
    {
        int value = 0;
        // TryParse leaves 0 on failure, so a value like "abc" reads as 0.
        Int32.TryParse(data, out value);
        return value;
    }
    
    public byte ReadByteData()
    {
        byte value = 0;
        // Text outside 0–255, such as "300", fails to parse and reads as 0.
        byte.TryParse(data, out value);
        return value;
    }
    
    public float ReadFloatData()
    {
        float value = 0;
        // This TryParse overload uses the current culture's number format.
        float.TryParse(data, out value);
        return value;
    }

    public string ReadStringData()
    {
        return data;
    }

    public bool ReadBoolData()
    {
        // Only text that parses to the integer 1 counts as true; "true" reads as 0 and gives
        // false.
        return ReadIntData() == 1;
    }
    
    public void UpdateData(string value)
    {
        data = value;
    }

    public string ConvertToString()
    {
        // The enums are written as their underlying ints, and the parser maps them back through
        // GetStorageType and GetPrimaryStorage. A round trip therefore needs those ints to match
        // the ids in the switches. Example: name "coins", data "25", ids 1 and 2 give
        // "|coins_25_1_2".
        return outsideSeparator + name +
            insideSeparator + data +
            insideSeparator + (int)storageType +
            insideSeparator + (int)primaryStorage;
    }
    
    public byte[] ConvertToBytes()
    {
        return Encoding.ASCII.GetBytes(ConvertToString());
    }
    
    public static byte[] ConvertDataListToBytes(List<GameData> dataList)
    {
        // A null or empty list gives null, not an empty array.
        if (dataList == null || dataList.Count == 0) return null;
        string stringData = String.Empty;
        for (int i = 0; i < dataList.Count; i++)
        {
            GameData gameData = dataList[i];
            stringData = stringData + gameData.ConvertToString();
        }
        byte[] bytes = Encoding.ASCII.GetBytes(stringData);
        return bytes;
    }
    
    public static string ConvertDataListToString(List<GameData> dataList)
    {
        if (dataList == null || dataList.Count == 0) return null;
        string stringData = String.Empty;
        for (int i = 0; i < dataList.Count; i++)
        {
            GameData gameData = dataList[i];
            stringData = stringData + gameData.ConvertToString();
        }
        return stringData;
    }
    
    /// <summary>
    /// Throws on null bytes, since Encoding.GetString rejects null. Fields beyond the fourth are
    /// ignored.
    /// </summary>
    public static List<GameData> ConvertToDataList(byte[] bytes)
    {
        List<GameData> dataList = new List<GameData>();
        string output = Encoding.ASCII.GetString(bytes);
        foreach (string s in output.Split(new char[] { outsideSeparator }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] subStringsData = s.Split(new char[] { insideSeparator }, StringSplitOptions.RemoveEmptyEntries);
            if (subStringsData.Length < 4)
            {
                Debug.Log("ERROR READING GAME DATA: incorrect subStringsData length: " + subStringsData.Length);
                // Entries already parsed are discarded; one bad entry voids the whole list.
                return null;
            }

            string name = subStringsData[0];
            string data = subStringsData[1];
            int storageTypeInt = 0;
            int primaryStorageInt = 0;
            if (!Int32.TryParse(subStringsData[2], out storageTypeInt)) {
                Debug.Log("ERROR READING GAME DATA: _storageType parse error value: " + subStringsData[2]);
                return null;
            }
            if (!Int32.TryParse(subStringsData[3], out primaryStorageInt)) {
                Debug.Log("ERROR READING GAME DATA: _primaryStorage parse error value: " + subStringsData[3]);
                return null;
            }
            DataStorageType storageType = GetStorageType(storageTypeInt);
            DataPrimaryStorage primaryStorage = GetPrimaryStorage(primaryStorageInt);
            // Ids outside the mapped ranges come back as Unknown and are rejected here.
            if (storageType == DataStorageType.Unknown || primaryStorage == DataPrimaryStorage.Unknown) {
                Debug.Log("ERROR READING GAME DATA: unknown DataStorageType or DataPrimaryStorage");
                return null;
            }
            GameData loadedData = new GameData(name, data, storageType, primaryStorage);
            dataList.Add(loadedData);
        }
        return dataList;
    }
    
    /// <summary>
    /// Same as the byte version. An empty string yields an empty list, because splitting with
    /// RemoveEmptyEntries leaves no entries.
    /// </summary>
    public static List<GameData> ConvertToDataList(string stringAllData)
    {
        List<GameData> dataList = new List<GameData>();
        foreach (string s in stringAllData.Split(new char[] { outsideSeparator }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] subStringsData = s.Split(new char[] { insideSeparator }, StringSplitOptions.RemoveEmptyEntries);
            if (subStringsData.Length < 4)
            {
                Debug.Log("ERROR READING GAME DATA: incorrect subStringsData length: " + subStringsData.Length);
                return null;
            }
            string name = subStringsData[0];
            string data = subStringsData[1];
            int storageTypeInt = 0;
            int primaryStorageInt = 0;
            if (!Int32.TryParse(subStringsData[2], out storageTypeInt)) {
                Debug.Log("ERROR READING GAME DATA: _storageType parse error value: " + subStringsData[2]);
                return null;
            }
            if (!Int32.TryParse(subStringsData[3], out primaryStorageInt)) {
                Debug.Log("ERROR READING GAME DATA: _primaryStorage parse error value: " + subStringsData[3]);
                return null;
            }
            DataStorageType storageType = GetStorageType(storageTypeInt);
            DataPrimaryStorage primaryStorage = GetPrimaryStorage(primaryStorageInt);
            if (storageType == DataStorageType.Unknown || primaryStorage == DataPrimaryStorage.Unknown) {
                Debug.Log("ERROR READING GAME DATA: unknown DataStorageType or DataPrimaryStorage");
                return null;
            }
            GameData loadedData = new GameData(name, data, storageType, primaryStorage);
            dataList.Add(loadedData);
        }
        return dataList;
    }

    /// <summary>
    /// Returns the first entry whose name matches exactly; a null list throws.
    /// </summary>
    public static GameData FindByName(List<GameData> dataList, string dataName)
    {
        foreach (var gameData in dataList)
        {
            if (gameData.name == dataName) return gameData;
        }
        return null;
    }

    /// <summary>
    /// 1 maps to Local, 2 to Cloud and 3 to Both; anything else, e.g. 0, maps to Unknown.
    /// </summary>
    public static DataStorageType GetStorageType(int id)
    {
        switch (id)
        {
            case 1: return DataStorageType.Local;
            case 2: return DataStorageType.Cloud;
            case 3: return DataStorageType.Both;
            default: return DataStorageType.Unknown;
        }
    }
    
    public static DataPrimaryStorage GetPrimaryStorage(int id)
    {
        switch (id)
        {
            // There is no Both here, so 3 maps to Unknown.
            case 1: return DataPrimaryStorage.Local;
            case 2: return DataPrimaryStorage.Cloud;
            default: return DataPrimaryStorage.Unknown;
        }
    }
}
