using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the player's chests: its icon, whether it is locked or opening, and the time left to
/// open. Tapping a ready chest opens it; tapping an opening one offers to finish it now.
/// </summary>
public class UIPlayerChestDisplay : MonoBehaviour
{
    [SerializeField]
    Image icon = null;

    [SerializeField]
    Text timeLeftTxt = null;

    [SerializeField]
    GameObject openingRoot = null;

    [SerializeField]
    GameObject lockedRoot = null;

    [SerializeField]
    Button button = null;

    private PlayerChest chest = null;

    public PlayerChest Chest
    {
        get { return chest; }
    }

    //_____________________________________________________________________________________________
    void OnEnable()
    {
        // Polling restarts on each enable, since a hidden display stops its coroutine.
        StartCoroutine(UpdateCR());
    }

    //_____________________________________________________________________________________________
    public void Fill(PlayerChest playerChest)
    {
        chest = playerChest;
        if (chest == null)
        {
            return;
        }

        if (icon != null)
        {
            icon.sprite = chest.Icon;
        }

        UpdateUI();
    }

    //_____________________________________________________________________________________________
    public void Enable(bool enable)
    {
        if (button != null)
        {
            button.interactable = enable;
        }
    }

    //_____________________________________________________________________________________________
    void UpdateUI()
    {
        if (chest == null)
        {
            return;
        }

        if (openingRoot != null)
        {
            openingRoot.SetActive(chest.IsOpening);
        }

        if (lockedRoot != null)
        {
            lockedRoot.SetActive(chest.IsLocked);
        }

        if (timeLeftTxt != null)
        {
            timeLeftTxt.gameObject.SetActive(chest.IsOpening);
            timeLeftTxt.text = Torrobex.Game.Util.FormatTime(chest.TimeLeft);
        }
    }

    //_____________________________________________________________________________________________
    IEnumerator UpdateCR()
    {
        while (true)
        {
            UpdateUI();

            // Realtime poll so the countdown keeps running when timeScale is zero.
            yield return new WaitForSecondsRealtime(0.5f);
        }
    }

    //_____________________________________________________________________________________________
    public void OnClick()
    {
        if (chest == null)
        {
            return;
        }

        if (!chest.IsLocked)
        {
            // The slot holding the chest empties itself on this event.
            EventBus.Instance.StashChestOpen(chest, ChestFlow.Loot);
        }
        else if (chest.IsOpening)
        {
            UIStashBusy.Open(chest);
        }
    }
}
