/*
 * Once the game is running, sets the flow controller's time scale to timeScale a single time. It
 * remembers the previous scale so that Shutdown can restore it.
 */
using UnityEngine;

public class ItemTimeScale : MonoBehaviour
{
	GameFlowController flowController;
	bool flippedTime;
	public float timeScale = 1.0f;
	float originalTimeScale = 1.0f;
	
	void Update()
	{
		if(!flippedTime && GameProgression.Instance.IsGameRunning())
		{
			GameObject flowControllerObject = GameObject.FindWithTag("GameFlowController");
			if(flowControllerObject)
			{
				flowController = flowControllerObject.GetComponent<GameFlowController>();
				if(flowController)
				{
					originalTimeScale = flowController.TimeScale;
					flowController.TimeScale = timeScale;
					// Set only on success, so the controller lookup is retried every frame until
					// it is found.
					flippedTime = true;
				}
			}	
		}
	}
	
	void Shutdown()
	{
		if(flowController)
		{
			flowController.TimeScale = originalTimeScale;
		}
	}
}
