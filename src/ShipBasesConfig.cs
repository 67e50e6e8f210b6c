/*
 * Lists the available ship base definitions as a Resources singleton. The first entry serves as
 * the default, and any base can be found by id.
 */
using Torrobex;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/ShipBasesConfig", menuName = "Holy Ship Configs/Global Ship Bases Config")]
[Serializable]
public class ShipBasesConfig : ScriptableObject
{
    public List<ShipBaseInfo> bases;

    public static ShipBasesConfig GetInstance()
    {
        if (instance == null)
            instance = Resources.Load<ShipBasesConfig>("Data/Common/ShipBasesConfig");

        return instance;
    }

    /// <summary>
    /// Returns null when the list is missing or empty, and otherwise the first entry.
    /// </summary>
    public ShipBaseInfo GetDefault()
    {
        ShipBaseInfo defaultBase = null;
        if(bases != null && bases.Count > 0)
        {
            defaultBase = bases[0];
        }

        return defaultBase;
    }

    public ShipBaseInfo GetInfo(string infoId)
    {
        // Returns the first base with a matching id, or null if none matches.
        return bases.Find(x => x.id == infoId);
    }

    static ShipBasesConfig instance = null;
}
