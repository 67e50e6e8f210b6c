/*
 * Serializable entry linking one currency type to its sprites, flying texture, sound and
 * localization key.
 */
using System;
using UnityEngine;

[Serializable]
public class CurrencyConfig
{
	public CcyType type;
    public Sprite uiImage;
	public Sprite uiImageBig;
    public Texture currencyTexture;
    public string prefabPullName;
    public Torrobex.Game.InfoClip sound;
	public string nameLoc;
}
