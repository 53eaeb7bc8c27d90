/*
 * Adds editor buttons that move this object one place up or down among its siblings, using the
 * index refreshed in OnGUI.
 */
using EasyButtons;
using UnityEngine;

public class SiblingIndex : MonoBehaviour
{
    [SerializeField]
    private int index;

    private void OnGUI()
    {
        index = transform.GetSiblingIndex();
    }

    [Button]
    public void UpIndex()
    {
        transform.SetSiblingIndex(index+1);
    }
    [Button]
    public void DownIndex()
    {
        transform.SetSiblingIndex(index-1);
    }
}
