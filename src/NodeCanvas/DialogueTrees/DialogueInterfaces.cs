/*
 * Defines what a dialogue participant exposes (name, portrait, color, position, transform) and
 * what a statement carries: text, an audio clip and a meta string.
 */
using UnityEngine;

namespace NodeCanvas.DialogueTrees
{
    public interface IDialogueActor
    {
        string name { get; }
        Texture2D portrait { get; }
        Sprite portraitSprite { get; }
        Color dialogueColor { get; }
        Vector3 dialoguePosition { get; }
        Transform transform { get; }
    }

    public interface IStatement
    {
        string text { get; }
        AudioClip audio { get; }
        string meta { get; }
    }
}
