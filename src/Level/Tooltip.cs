using System.Collections;
using System.Linq;
using Belmera.Game.LevelObject;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;

namespace Level
{
    /// <summary>
    /// A text near a UI anchor or, without one, above a level object. Hover tooltips pass
    /// hideByTime = false and are hidden by their caller; others hide after a while.
    /// </summary>
    public class Tooltip : SceneSingleton<Tooltip>
    {
        [SerializeField] private GameObject _panel;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private float _showTime = 2f;

        protected override void Init()
        {
            _panel.SetActive(false);
        }

        /// <param name="time">Seconds before hiding when hideByTime; below zero, the default.</param>
        public void Show(LevelObject target, string text, Transform anchor = null, int time = -1, bool hideByTime = true)
        {
            StopAllCoroutines();
            _text.SetText(text);
            _panel.SetActive(true);

            if (anchor != null)
            {
                _panel.transform.position = anchor.position + Vector3.up * 100f;
            }
            else if (target != null)
            {
                _panel.transform.position = Camera.main.WorldToScreenPoint(target.transform.position + Vector3.up);
            }

            if (hideByTime)
            {
                StartCoroutine(HideAfter(time < 0 ? _showTime : time));
            }
        }

        /// <summary>
        /// The task's costs for the target, e.g. "2 <sprite="Wood" index=0>".
        /// </summary>
        public void Show(LevelObject target, Task task, Transform anchor, bool hideByTime)
        {
            string costs = string.Join("  ", task.GetCurrentCosts(target)
                .Select(cost => cost.ResourceCount + " <sprite=\"" + cost.Resource.name + "\" index=0>"));
            Show(target, costs, anchor, -1, hideByTime);
        }

        public void Hide()
        {
            StopAllCoroutines();
            _panel.SetActive(false);
        }

        private IEnumerator HideAfter(float seconds)
        {
            yield return new WaitForSecondsRealtime(seconds);
            _panel.SetActive(false);
        }
    }
}
