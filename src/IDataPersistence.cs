using System.Collections.Generic;

/// <summary>
/// Something whose state goes into the in-game save: SaveData hands back the entries to store and
/// LoadData receives the whole saved table.
/// </summary>
public interface IDataPersistence
{
    Dictionary<string, object> SaveData();
    void LoadData(Dictionary<string, object> data);
}
