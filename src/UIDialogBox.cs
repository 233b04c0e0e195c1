using UnityEngine;
using System.Collections.Generic;

#region Using NGUI

#endregion

/// <summary>
/// Show records panel depths, BringToFront raises them, and Close restores them.
/// </summary>
public class UIDialogBox : MonoBehaviour
{
	public UITweener showDialogTween	= null;	//!< ENTER
	public UITweener hideDialogTween	= null;	//!< EXIT
	
	
	int maxDepth=0;
	Dictionary<UIPanel, int> panelDepths = new Dictionary<UIPanel, int>();
	private int lastAcceptValue=-1;
	public int MaxPanelDepth{
		get{ return maxDepth; }
	}
	
	/// <summary>
	/// Tweens stay off until Show or Hide plays them. Their finish callbacks are bound by method
	/// name, so renaming those methods breaks them.
	/// </summary>
	void Awake()
	{
		if (showDialogTween)
		{
			showDialogTween.enabled = false;
			EventDelegate finished = new EventDelegate();	
			finished.target = this;
			finished.methodName = "ShowTransitionComplete";
			showDialogTween.onFinished.Add(finished);
		}

		if (hideDialogTween)
		{
			hideDialogTween.enabled = false;
			EventDelegate finished = new EventDelegate();	
			finished.target = this;
			finished.methodName = "HideTransitionComplete";
			hideDialogTween.onFinished.Add(finished);
		}
	}
	
	public void Show()
	{
		gameObject.SetActive(true);
		
		panelDepths.Clear();
		// store original depths for restore during Close
		UIPanel[] panels = GetComponentsInChildren<UIPanel>(true);
		for (int i = 0; i < panels.Length; ++i)
		{
			panelDepths[panels[i]] = panels[i].depth;
		}
		
		if (showDialogTween != null)
		{
			showDialogTween.ResetToBeginning();
			showDialogTween.Play(true);
		}
		// Reset so a value from an earlier showing never reaches CloseWithValue.
		lastAcceptValue = -1;
	}
	
	public void Hide()
	{
		if (hideDialogTween != null)
		{
			hideDialogTween.ResetToBeginning();
			hideDialogTween.Play(true);
		}
		else
		{
			// With no hide tween, the base HideTransitionComplete does nothing and Close runs
			// right away.
			HideTransitionComplete();
			Close();
		}
	}
	
	/// <summary>
	/// Adds baseDepth to every panel. Depths 0 and 2 with base 10 become 10 and 12, and
	/// MaxPanelDepth is 12.
	/// </summary>
	public void BringToFront(int baseDepth)
	{
		UIPanel[] panels = GetComponentsInChildren<UIPanel>(true);
		maxDepth = 0;
		for (int i = 0; i < panels.Length; ++i)
		{
			UIPanel panel = panels[i];
			panel.depth += baseDepth;
			maxDepth = Mathf.Max(maxDepth, panel.depth);
		}
		
		if (panels.Length == 0)
		{
			Logger.Log("Couldn't find a UIPanel for dialog " + gameObject.name + ", that's probably bad.");
		}
	}
	
	public virtual void Accept(int value)
	{
		lastAcceptValue=value;
		Singleton<WindowManager>.Instance.HideDialog(this);
	}
	
	public virtual void Cancel()
	{
		lastAcceptValue=-1;
		Singleton<WindowManager>.Instance.HideDialog(this);
	}
	
	public virtual bool MustBeOnTop()
	{
		return false;
	}
	
	//called predominantly by the WindowManager to close dialogs
	//could be called by other dialogs that need to close additional dialogs, but maybe we shouldn't allow for that
	protected virtual void CloseWithValue(int value)
	{
	}
	
	//we don't want dialogs to call this, WindowManager should be in charge of closing dialogs
	protected virtual void Close()
	{
		Singleton<WindowManager>.Instance.CloseDialog(this);
		
		// restore original depths
		UIPanel[] panels = GetComponentsInChildren<UIPanel>(true);
		for (int i = 0; i < panels.Length; ++i)
		{
			// Every panel must have existed when Show ran. A panel added later has no stored
			// depth, and the lookup throws.
			panels[i].depth = panelDepths[panels[i]];
		}
			
		gameObject.SetActive(false);
		// Only values of 0 or more reach CloseWithValue. Cancel's -1 never does.
		if(lastAcceptValue>-1){
			CloseWithValue(lastAcceptValue);
		}
	}
	
	protected virtual void ShowTransitionComplete()
	{
	}
	
	protected virtual void HideTransitionComplete()
	{
		if (hideDialogTween)
		{
			// just close the dialog since we're done transitioning
			Close();
		}
	}
	
}
