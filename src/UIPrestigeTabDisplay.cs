/*
 * Switches a tab between its active and inactive visuals, so that exactly one of the two roots is
 * shown when both are assigned.
 */
using UnityEngine;

public class UIPrestigeTabDisplay : MonoBehaviour
{
    [SerializeField] public GameObject activeRoot;
    [SerializeField] public GameObject inactiveRoot;
    [SerializeField] public GameObject notifSet;

    public void OnEnabled(bool enable)
    {
        if(activeRoot != null)
        {
            activeRoot.SetActive(enable);
        }

        if (inactiveRoot != null)
        {
            inactiveRoot.SetActive(!enable);
        }
    }
}
