/*
 * Keeps a stack of open dialogs and a shared mask panel. Only the top dialog keeps its colliders
 * enabled, so only it takes input. ShowDialog pushes a dialog with a depth that grows with stack
 * size and raises the mask to just above the previous top; CloseDialog pops the top, gives input
 * back to the one below and moves the mask down or hides it when the stack is empty. HideDialog
 * only hides the top dialog and leaves it on the stack, so CloseDialog must still be called to pop
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindowManager : Singleton<WindowManager>
{
	public GameObject uiMaskPrefab;
	private GameObject uiMask;
	private Stack<UIDialogBox> dialogStack = new Stack<UIDialogBox>();
	private static readonly int BASE_DIALOG_DEPTH = 100;

	public void ShowDialog(UIDialogBox dialog)
	{
		Logger.Log("Showing dialog " + dialog.GetType());
		if (IsDialogTop(dialog))
		{
			return;
		}
		// A dialog already on the stack below the top should not be pushed a second time.
		Logger.Assert(!IsDialogInStack(dialog), "Dialog " + dialog.name + " can't be shown because it's already in the screen stack!");
		UIDialogBox foregroundDialog = GetForegroundDialog();
		if (foregroundDialog)
		{
			DisableColliders(foregroundDialog);
			// A MustBeOnTop dialog is popped and hidden rather than covered, so its colliders stay
			// disabled.
			if (foregroundDialog.MustBeOnTop())
			{
				dialogStack.Pop();
				foregroundDialog.Hide();
			}
		}
		// Read after the possible pop, so the mask sits above whichever dialog now lies below the
		// new one, or at 101 when none does.
		int topDepth = GetTopDepth();
		dialogStack.Push(dialog);
		dialog.Show();
		// Example: with one dialog on the stack the new one is brought to depth 100 + 2 × 10 =
		// 120.
		dialog.BringToFront(BASE_DIALOG_DEPTH + dialogStack.Count * 10);
		EnableColliders(dialog);
		ShowMask(topDepth + 1);
		Analytics.LogEvent("Dialog:" + dialog.gameObject.name);
	}

	public void HideDialog(UIDialogBox dialog)
	{
		Logger.Log("Hiding dialog " + dialog.GetType());
		if (IsDialogTop(dialog))
		{
			DisableColliders(dialog);
			dialog.Hide();
		}
	}

	public void CloseDialog(UIDialogBox dialog)
	{
		Logger.Log("Closing dialog " + dialog.GetType());
		if (!IsDialogTop(dialog))
		{
			return;
		}
		dialogStack.Pop();
		UIDialogBox foregroundDialog = GetForegroundDialog();
		if (foregroundDialog)
		{
			EnableColliders(foregroundDialog);
		}
		if (dialogStack.Count == 0)
		{
			HideMask();
			return;
		}
		// ToArray lists the stack from the top, so index 1 is the dialog just below the new top;
		// the mask is placed one above it, or at 100 when only one dialog remains.
		int depth = BASE_DIALOG_DEPTH;
		if (dialogStack.Count > 1)
		{
			UIDialogBox[] array = dialogStack.ToArray();
			depth = array[1].MaxPanelDepth + 1;
		}
		ShowMask(depth);
	}

	public bool IsDialogTop(UIDialogBox dialog)
	{
		return GetForegroundDialog() == dialog;
	}

	public bool AnyDialogShowing()
	{
		return GetForegroundDialog() != null;
	}

	private UIDialogBox GetForegroundDialog()
	{
		UIDialogBox result = null;
		if (dialogStack.Count > 0)
		{
			result = dialogStack.Peek();
		}
		return result;
	}

	private void DisableColliders(UIDialogBox dialog)
	{
		Collider[] colliders = dialog.GetComponentsInChildren<Collider>(includeInactive: true);
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = false;
		}
	}

	private void EnableColliders(UIDialogBox dialog)
	{
		Collider[] colliders = dialog.GetComponentsInChildren<Collider>(includeInactive: true);
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = true;
		}
	}

	private bool IsDialogInStack(UIDialogBox dialog)
	{
		bool result = false;
		foreach (UIDialogBox item in dialogStack)
		{
			if (item == dialog)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	private int GetTopDepth()
	{
		int result = BASE_DIALOG_DEPTH;
		UIDialogBox foregroundDialog = GetForegroundDialog();
		if (foregroundDialog)
		{
			result = foregroundDialog.MaxPanelDepth;
		}
		return result;
	}

	private void ShowMask(int depth)
	{
		if (uiMask == null)
		{
			// The mask is made on first use under a root named "Mask", then reused.
			GameObject maskRoot = Singleton<UIManager>.Instance.CreateNamedRoot("Mask");
			uiMask = NGUITools.AddChild(maskRoot, uiMaskPrefab);
		}
		uiMask.SetActive(true);
		uiMask.GetComponent<UIPanel>().depth = depth;
	}

	private void HideMask()
	{
		if (uiMask)
		{
			uiMask.SetActive(false);
		}
	}
}
