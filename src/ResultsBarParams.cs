/*
 * Animates one results row. Appear colors the labels for success or failure, spawns a coin effect
 * on success, and counts the payout up while a looping sound plays. OnDisable stops that sound and
 * removes the effect if the row is hidden mid-count.
 */
using UnityEngine;
using System.Collections;

public class ResultsBarParams : MonoBehaviour
{
	public UILabel descriptionLabel;
	public UILabel priceLabel;
	public UISprite coinIcon;
	public GameObject coinFX;
	public AudioClip coinCounterLoopSFX;
	public float delayBetweenCoins;

	private GameObject spawnedCoinFX = null;

	public IEnumerator Appear(string description, int payout, bool succeeded)
	{
		descriptionLabel.text = description;

		if(succeeded)
		{
			descriptionLabel.gameObject.GetComponent<ColorSelector>().SelectedColor = ColorSwatch.ColorName.ResultsBonusText;
			priceLabel.gameObject.GetComponent<ColorSelector>().SelectedColor = ColorSwatch.ColorName.ResultsBonusPayout;

			Camera uiCamera = UICamera.mainCamera;
			if(uiCamera)
			{
				spawnedCoinFX = NGUITools.AddChild(Singleton<UIManager>.Instance.GetRoot(), coinFX);

				// Spawned under the UI root, then moved onto the coin icon and zeroed so the
				// effect sits centered on it.
				spawnedCoinFX.transform.parent = coinIcon.transform;
				spawnedCoinFX.transform.localPosition = new Vector3(0, 0, 0);
			}
		}
		else
		{
			descriptionLabel.gameObject.GetComponent<ColorSelector>().SelectedColor = ColorSwatch.ColorName.ResultsBonusTextFailed;
			priceLabel.gameObject.GetComponent<ColorSelector>().SelectedColor = ColorSwatch.ColorName.ResultsBonusPayoutFailed;
		}

		int increment = 1;

		Singleton<AudioManager>.Instance.PlayLooping(coinCounterLoopSFX);

		// Count the payout up on the label
		for(int x = 0; x <= payout; x += increment)
		{
			priceLabel.text = "+ " + Utils.FormatNumber(x);

			yield return StartCoroutine(Utils.WaitForSecondsRealTime(delayBetweenCoins));
		}

		Singleton<AudioManager>.Instance.StopLooping(coinCounterLoopSFX);

		priceLabel.text = "+ " + Utils.FormatNumber(payout);
	}

	public void OnDisable()
	{
		Singleton<AudioManager>.Instance.StopLooping(coinCounterLoopSFX);

		if(spawnedCoinFX)
		{
			Destroy(spawnedCoinFX);
		}
	}
}
