/*
 * Places the active children of this object on a circle each time a context menu is shown,
 * starting at the top and going clockwise.
 */
using System.Collections.Generic;
using Level.ContextMenu;
using UnityEngine;

public class CircleLayoutGroup : MonoBehaviour
{
    [SerializeField]
    private float distanceFromCenter = 120;

    private List<Transform> buttons;
    private int childrensCount;

    private void Init()
    {
        buttons = new List<Transform>();
        childrensCount = transform.childCount;
        for (int i = 0; i < childrensCount; i++)
        {
            buttons.Add(transform.GetChild(i));
        }
    }

    private void OnEnable()
    {
        Level.ContextMenu.ContextMenu.OnMenuShow += ShowMenu;
    }

    private void OnDisable()
    {
        Level.ContextMenu.ContextMenu.OnMenuShow -= ShowMenu;
    }

    void ShowMenu(int visibleButtons)
    {
        // Re-reads the children on every show, so buttons added or removed since the last show are
        // picked up.
        Init();
        int shownBtnsCount = 0;
        foreach (var btn in buttons)
        {
            if (btn.gameObject.activeSelf)
            {
                // Spacing uses the count that was passed in, not the number of active children
                // found. With 4 the angles are 90, 0, 270 and 180 degrees: top, right, bottom,
                // left.
                Vector3 position = 
                    Quaternion.AngleAxis(360 - shownBtnsCount * (360f / visibleButtons) + 90, Vector3.forward) * Vector3.right;
                position.z = 0;
                btn.localPosition = position * distanceFromCenter;
                shownBtnsCount++;
            }
        }
    }
}
