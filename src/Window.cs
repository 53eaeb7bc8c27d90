/*
 * Scale-animated popup windows kept on one static stack shared by all windows. Showing a window
 * while another is current pushes and hides the current one; closing a window shrinks it, then
 * pops and reshows the previous one. The BlackRect backdrop appears when the first window opens
 * and hides when a window closes with nothing stacked, except in the Map scenes.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Window : MonoBehaviour
{


    private static Stack<Window> _windowsStack;
    public static Window CurrentWindow;
    [SerializeField] protected GameObject _window;

    protected bool _showBlackRect = true;
    
    private bool _animationComplete = false;
    
    void OnEnable()
    {
        if(new string []{"Map", "Map_Collectors"}.Contains(SceneManager.GetActiveScene().name))
            _showBlackRect = false;
    }
    
    public virtual void Show()
    {
        if (CurrentWindow != null)
        {
            _windowsStack ??= new Stack<Window>();
            _windowsStack.Push(CurrentWindow);
            // Passing false keeps this hide from popping the stack, since the hidden window has
            // just been pushed.
            CurrentWindow.AnimatedHide(false);
        }
        else if (_showBlackRect)
        {
            Belmera.Utils.Singleton.SceneSingleton<BlackRect>.Instance.Show();
        }

        CurrentWindow = this;
        AnimatedShow();
    }

    private void OnDestroy()
    {
        // Destroying the current window drops the whole stack, so hidden windows are not reshown.
        if (CurrentWindow != this)
            return;
        _windowsStack?.Clear();
        CurrentWindow = null;
    }

    public virtual void Close()
    {
        AnimatedHide(true);
        // The stack is checked when closing starts, before the pop in the hide callback, so
        // closing B over A leaves the backdrop on.
        if (_windowsStack == null || _windowsStack.Count <= 0)
            if (_showBlackRect)
            {
                Belmera.Utils.Singleton.SceneSingleton<BlackRect>.Instance.Hide();
            }
    }

    private void AnimatedShow()
    {
        _animationComplete = false;
        _window.SetActive(true);
        Sequence scaleSequence = DOTween.Sequence(); 
        _window.transform.localScale = Vector3.zero;
        scaleSequence.Append(_window.transform.DOScale(1.0f, 0.1f));
        scaleSequence.AppendCallback((() => { _animationComplete = true; }));
        scaleSequence.Play();
    }
    
    private void AnimatedHide(bool nextFromStack)
    {
        Sequence scaleSequence = DOTween.Sequence();
        scaleSequence.Append(_window.transform.DOScale(0.0f, 0.1f));
        scaleSequence.AppendCallback((() =>
        {
            _window.SetActive(false);
            if (!nextFromStack)
                return;
            CurrentWindow = null;
            if (_windowsStack == null || _windowsStack.Count <= 0) return;
            CurrentWindow = _windowsStack.Pop();
            CurrentWindow.AnimatedShow();
        }));
        scaleSequence.Play();
    }

    void Update()
    {
        if (_window.activeInHierarchy)
        {
            // Escape closes only after the show animation ends, so a key press during the scale-up
            // is ignored.
            if (_animationComplete && Input.GetKeyUp(KeyCode.Escape))
            {
                Close();
            }
        }
    }
}
