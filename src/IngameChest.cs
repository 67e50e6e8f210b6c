using System;

/// <summary>
/// A chest rolled in the level from a spawn preset. It lies in the world until it is opened on the
/// spot or taken to the stash as a PlayerChest.
/// </summary>
[Serializable]
public class IngameChest : PlayerChest
{
}
