/*
 * Resets the UIScrollView on this GameObject to its start position on Start and, when
 * resetOnEnable is set, on every enable.
 */
using UnityEngine;

public class ScrollToTop : MonoBehaviour {
	
	public bool resetOnEnable = false;
	
	void Start()
	{
		ResetTable();
	}
	
	void OnEnable()
	{
		if (resetOnEnable) ResetTable();
	}
	
	void ResetTable()
	{
		UIScrollView scrollView = gameObject.GetComponent<UIScrollView>();
		if (scrollView != null)
		{
			scrollView.ResetPosition();
		}		
	}
}
