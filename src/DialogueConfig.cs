/*
 * Dialogue asset loaded by name from the Resources Data/Dialogues folder. It holds an ordered list
 * of entries, each setting the layout, portrait, localized name and message keys, vertical
 * position, overlay and how the step is dismissed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Data/Dialogues/NewDialogueConfig", menuName = "Holy Ship Configs/Dialogue Config")]
public class DialogueConfig : ScriptableObject
{
    public static DialogueConfig Load(string name)
    {
        return Resources.Load<DialogueConfig>(string.Format("Data/Dialogues/{0}", name));
    }

    [Serializable]
    public class Entry
    {
        public enum Layout
        {
            Left,
            Right,
            NoDialogue,
        }

        public enum DismissStyle
        {
            ClickAnywhere,
            ClickButton,
            None
        }

        public Layout layout;
        public Sprite portraitSprite;
        public string nameLoc;
        public string messageLoc;
        public float yPosition;
        /// <summary>
        /// The overlay is on unless turned off in the asset.
        /// </summary>
        public bool hasOverlay = true;
        public DismissStyle dismissStyle;
        [HideInInspector]
        public string buttonPath;
    }

    public List<Entry> entries;
}
