using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message box with a single OK button; the texts and the OK action are handed over statically
/// before the box opens.
/// </summary>
public class UIMsgBoxOK : MonoBehaviour
{
    public static string uiName = "UIMsgBoxOK";

    /// <summary>
    /// Tone of the box; each type shows its own header look.
    /// </summary>
    public enum Type
    {
        POSITIVE
    }

    static string message = null;
    static string title = null;
    static Type type = Type.POSITIVE;
    static System.Action onOK = null;

    [SerializeField]
    Text messageTxt = null;

    [SerializeField]
    Text titleTxt = null;

    [SerializeField]
    GameObject positiveRoot = null;

    //_____________________________________________________________________________________________
    /// <summary>
    /// A null title hides the title text; a null action just closes the box.
    /// </summary>
    public static void Open(string msg, string msgTitle = null, Type msgType = Type.POSITIVE, System.Action onOKAct = null)
    {
        message = msg;
        title = msgTitle;
        type = msgType;
        onOK = onOKAct;
        Torrobex.Game.UIMgr.Open(uiName);
    }

    //_____________________________________________________________________________________________
    void Start()
    {
        if (messageTxt != null)
        {
            messageTxt.text = message;
        }

        if (titleTxt != null)
        {
            titleTxt.gameObject.SetActive(!string.IsNullOrEmpty(title));
            titleTxt.text = title;
        }

        if (positiveRoot != null)
        {
            positiveRoot.SetActive(type == Type.POSITIVE);
        }
    }

    //_____________________________________________________________________________________________
    public void OnOKBtn()
    {
        // The box closes before the action runs, so a box the action opens is not closed with it.
        var act = onOK;
        onOK = null;
        Torrobex.Game.UIMgr.Close(uiName);

        if (act != null)
        {
            act();
        }
    }
}
