/*
 * Shows one save slot row. Every frame it reads the slot's save time, showing "<empty>" and hiding
 * the load button when the slot has no save. Save writes the current player data as JSON into the
 * slot; Load reads it back and raises the reload event that closes the cheat panel.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Game = Torrobex.Game;

public class UICheatSave : MonoBehaviour
{
    [SerializeField] Text text;
    [SerializeField] Button loadBtn;
    /// <summary>
    /// Slot index set by Fill; it is 0 until Fill is called.
    /// </summary>
    int saveNum;
    
    public void Fill(int num)
    {
        saveNum = num;
    }

    void Update() {
        DateTime saveTime = Game.SaveMgr.CheatSaveTime(saveNum);
        // DateTime.MinValue marks a slot with no save.
        bool isEmpty = saveTime == DateTime.MinValue;
        if (text != null) {
            text.text = isEmpty ? "<empty>" : saveTime.ToString(CultureInfo.InvariantCulture);
        }

        if (loadBtn != null) {
            loadBtn.gameObject.SetActive(!isEmpty);
        }
    }

    public void Save()
    {
        Game.SaveMgr.CheatSave(PlayerData.Instance.ToJson(), saveNum);
    }

    public void Load()
    {
        PlayerData.Instance.LoadCheat(saveNum);
        EventBus bus = EventBus.Instance;
        if (bus != null)
            bus.PlayerDataReloaded();
    }
}
