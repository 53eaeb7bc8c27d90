using System;
using Belmera.Common.Localization;
using Belmera.Common.Triggers;
using Belmera.Game.Level;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Level.Tutorial
{
    /// <summary>
    /// A tutorial step, shown when its condition counts. While it is open only RestrictedTasks
    /// are allowed and ProhibitedTasks are refused; CloseTrigger (if any) closes it. An empty
    /// Text shows arrows only, at the objects the TagCollection names.
    /// </summary>
    [Serializable]
    public class Tutorial : LevelCondition
    {
        [SerializeField] [LocalizationKey] private string _text;
        [SerializeField] private Sprite _image;
        [SerializeField] private Task[] _restrictedTasks;
        [SerializeField] private Task[] _prohibitedTasks;
        [SerializeField] private BaseTrigger _closeTrigger;
        [SerializeField] private TagCollection _tagCollection = new TagCollection();

        public string Text => _text;
        public Sprite Image => _image;
        public Task[] RestrictedTasks => _restrictedTasks;
        public Task[] ProhibitedTasks => _prohibitedTasks;
        public BaseTrigger CloseTrigger => _closeTrigger;
        public TagCollection TagCollection => _tagCollection;
    }
}
