/*
 * Serializable level condition describing one dialog line. It holds a screen position,
 * localization keys for the text and the speaker name, and an optional portrait sprite.
 */
using System;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using UnityEngine;

namespace Level.Dialogs
{
    [Serializable]
    public class Dialog : LevelCondition
    {
        [SerializeField] private Position _position;
        [SerializeField] [LocalizationKey] private string _text;
        [SerializeField] [LocalizationKey] private string nameUnit;
        [SerializeField, Header("Heads for dialogs")] private Sprite _image;

        public string Text => _text;
        public string NameUnit => nameUnit;
        public Sprite Image => _image;

        /// <summary>
        /// DialogsUI reads this position to pick the portrait slot.
        /// </summary>
        public Position Position
        {
            get => _position;
            set => _position = value;
        }
    }
}
