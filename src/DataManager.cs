/*
 * Keeps save slots as Easy Save files named GameSaveData plus the slot index. Each file holds two
 * keys, one for the out-of-game data and one for a merged dictionary of in-game data. Registered
 * IDataPersistence objects fill that dictionary in SaveInGameData and read it back in
 * LoadInGameData. currentInGameSaveData caches the dictionary between these calls. The current
 * slot comes from OutGameData.SaveDataIndex, so LoadOutGameData picks the file that every later
 * in-game load and save uses. The class also keeps a keyed registry of timeline binding providers.
 */
using System.Collections.Generic;
using DG.Tweening.Core;

public class DataManager
{
    public OutGameData OutGameData = new OutGameData(0);

    private const string DataPath = "GameSaveData";
    
    private const string InGameDataKey = "InGameData";

    private const string OutGameDataKey = "OutGameData";
    
    private readonly List<IDataPersistence> DataPersistences = new();
    private readonly Dictionary<string, TimelineBindingProvider> timelineBindingProviders = new();

    /// <summary>
    /// Merged in-game data for the current slot; it is emptied whenever that slot is switched or
    /// deleted.
    /// </summary>
    private Dictionary<string, object> currentInGameSaveData = new Dictionary<string, object>();

    /// <summary>
    /// Example: SaveDataIndex 2 gives the file name GameSaveData2.
    /// </summary>
    private string SaveDataPath => DataPath + OutGameData.SaveDataIndex;

    public void AddPersistenceData(IDataPersistence dataPersistence)
    {
        DataPersistences.Add(dataPersistence);
    }

    public void RemovePersistenceData(IDataPersistence dataPersistence)
    {
        DataPersistences.Remove(dataPersistence);
    }

    public void ClearPersistenceData()
    {
        DataPersistences.Clear();
    }

    public void DeleteSaveDataFile()
    {
        if (ES3.FileExists(SaveDataPath))
        {
            ES3.DeleteFile(SaveDataPath);
        }

        // The cache is cleared as well, so a later partial load reads nothing from the deleted
        // slot.
        currentInGameSaveData.Clear();
    }
    
    public void DeleteSaveDataFile(int index)
    {
        string filePath = DataPath + index;

        if (ES3.FileExists(filePath))
        {
            ES3.DeleteFile(filePath);
        }

        if (index == OutGameData.SaveDataIndex)
        {
            currentInGameSaveData.Clear();
        }
    }

    public bool HasSaveDataFile(int index)
    {
        string filePath = DataPath + index;
        return ES3.FileExists(filePath); ;
    }

    public bool IsExistSaveDataFile()
    {
        // Only slots 0 to 3 are checked.
        for(int i = 0; i < 4; i++)
        {
            if (HasSaveDataFile(i))
            {
                return true;
            }
        }

        return false;
    }
    
    public void LoadInGameData()
    {
        // With no file or key, the cache and the registered objects are left untouched.
        if (ES3.FileExists(SaveDataPath) && ES3.KeyExists(InGameDataKey, SaveDataPath))
        {
            currentInGameSaveData =
                ES3.Load<Dictionary<string, object>>(InGameDataKey, SaveDataPath, currentInGameSaveData);

            foreach (IDataPersistence dataPersistence in DataPersistences)
            {
                // Each registered object receives the whole dictionary and picks out its own keys.
                dataPersistence.LoadData(currentInGameSaveData);
            }
        }
    }

    public Dictionary<string, object> LoadInGameDataPartial(string key)
    {
        // The file is read only when the cache is empty, so values saved in memory take priority
        // over the file.
        if (currentInGameSaveData.Count <= 0 && ES3.FileExists(SaveDataPath) && ES3.KeyExists(InGameDataKey, SaveDataPath))
        {
            currentInGameSaveData =
                ES3.Load<Dictionary<string, object>>(InGameDataKey, SaveDataPath, currentInGameSaveData);
        }

        if (currentInGameSaveData.ContainsKey(key))
        {
            // Returns a new one-entry dictionary with the requested key, or null when the key is
            // absent.
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add(key, currentInGameSaveData[key]);
            return data;
        }
        
        return null;
    }

    public void SaveInGameData()
    {
        foreach (IDataPersistence dataPersistence in DataPersistences)
        {
            Dictionary<string, object> data = dataPersistence.SaveData();

            if (data != null)
            {
                // Keys are merged into the cache: a later object overwrites the same key from an
                // earlier one, and keys no object returns keep their old values.
                foreach (KeyValuePair<string, object> pair in data)
                {
                    if (currentInGameSaveData.ContainsKey(pair.Key))
                    {
                        currentInGameSaveData[pair.Key] = pair.Value;
                        continue;
                    }

                    currentInGameSaveData.Add(pair.Key, pair.Value);
                }
            }
        }

        // The whole cache is written, not only the keys gathered in this call.
        ES3.Save(InGameDataKey, currentInGameSaveData, SaveDataPath);
    }
    public void SaveInGameDataPartial(Dictionary<string, object> data)
    {
        foreach (KeyValuePair<string, object> pair in data)
        {
            if (currentInGameSaveData.ContainsKey(pair.Key))
            {
                currentInGameSaveData[pair.Key] = pair.Value;
                continue;
            }

            currentInGameSaveData.Add(pair.Key, pair.Value);
        }

        ES3.Save(InGameDataKey, currentInGameSaveData, SaveDataPath);
    }

    public void LoadOutGameData(int index)
    {
        // Cleared first so that in-game data from the previous slot is never merged into the new
        // one.
        currentInGameSaveData.Clear();

        var previousData = OutGameData;

        OutGameData = new OutGameData(index);

        // SaveDataPath is read after the replacement above, so this checks the file of the newly
        // created object's index.
        if (ES3.FileExists(SaveDataPath) && ES3.KeyExists(OutGameDataKey, SaveDataPath))
        {
            OutGameData = ES3.Load<OutGameData>(OutGameDataKey, SaveDataPath);
        }

        if (previousData != null)
        {
            // Presenters are carried over from the previous object rather than taken from the
            // loaded data.
            OutGameData.Presenters = previousData.Presenters;
        }
        else
        {
            OutGameData.Presenters = new List<IPresenter>();
        }

        OutGameData.OnEvent(ModelEventType.Init);
    }

    public void GetOutGameData(int index, out OutGameData outGameData)
    {
        // Reads any slot into a separate object without changing OutGameData or the cache, and
        // returns defaults when the slot has no data.
        outGameData = new OutGameData(index);

        string loadPath = DataPath + index;

        // 기존 Save 파일이 존재하는 경우, 로드.
        if (ES3.FileExists(loadPath) && ES3.KeyExists(OutGameDataKey, loadPath))
        {
            outGameData = ES3.Load<OutGameData>(OutGameDataKey, loadPath);
        }
    }

    public void SaveOutGameData()
    {
        ES3.Save(OutGameDataKey, OutGameData, SaveDataPath);
    }

    public void RegisterTimelineProvider(string key, TimelineBindingProvider value)
    {
        // Registering an existing key replaces its provider.
        if (timelineBindingProviders.ContainsKey(key))
        {
            timelineBindingProviders[key] = value;
            return;
        }
        timelineBindingProviders.Add(key, value);
    }

    public void UnregisterTimelineProvider(string key)
    {
        if (timelineBindingProviders.ContainsKey(key))
        {
            timelineBindingProviders.Remove(key);
        }
    }

    public bool GetTimelineProvider(string key, out TimelineBindingProvider value)
    {
        return timelineBindingProviders.TryGetValue(key, out value);
    }
}
