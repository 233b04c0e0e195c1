/*
 * Shows a localized tutorial hint: setting Topic stores the topic and at once rewrites the label
 * with the localized text for that topic.
 */
using UnityEngine;

public class HUDTutorial : MonoBehaviour
{
	public UILabel label;
	
	private TutorialController.Topic topic;

	public TutorialController.Topic Topic {
		set {
			topic = value;
			Refresh ();
	   }
	}


	void Refresh() {
		// A topic with no case here leaves the label's current text as it is, and label must be
		// assigned for any topic that does have a case.
		switch (topic) {
		case TutorialController.Topic.Jump:
			label.text = Localization.Localize("TutorialJump");		
			break;
		case TutorialController.Topic.WallJump:
			label.text = Localization.Localize("TutorialWallJump");		
			break;
		case TutorialController.Topic.DoubleJump:
			label.text = Localization.Localize("TutorialDoubleJump");
			break;
		case TutorialController.Topic.Sword:
			label.text = Localization.Localize("TutorialSword");
			break;
		case TutorialController.Topic.Slide:
			label.text = Localization.Localize("TutorialSlide");					
			break;
		case TutorialController.Topic.Shield:
			label.text = Localization.Localize("TutorialShield");				
			break;
		}
	}


	
}
