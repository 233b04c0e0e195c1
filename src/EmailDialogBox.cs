/*
 * Fills its labels and attachment from an email record and passes the close value on to a callback
 * stored by SetUp.
 */
using UnityEngine;

public class EmailDialogBox : UIDialogBox {

    public UILabel subjectLabel;

    public UILabel fromLabel;

    public UILabel toLabel;

    public UILabel bodyLabel;

    public GameObject attachmentGameObject;

    public UITexture attachmentTexture;

    private System.Action<int> acceptDelegate;

    public void SetUp(EmailManager.EmailInfo latestEmail, System.Action<int> acceptCallback)
    {
        // On a null email the labels stay as they were and the callback is not stored.
        if(latestEmail != null)
        {
            fromLabel.text = Localization.Localize(latestEmail.from);
            subjectLabel.text = Localization.Localize(latestEmail.subject);
            bodyLabel.text = Localization.Localize(latestEmail.body);
            attachmentTexture.mainTexture = latestEmail.attachmentTexture;
            // The attachment area shows only when the email has a texture.
            attachmentGameObject.SetActive(latestEmail.attachmentTexture != null);
            acceptDelegate = acceptCallback;

        }

    }

    protected override void CloseWithValue(int value)
    {
        base.CloseWithValue(value);
        if(acceptDelegate != null)
        {
            acceptDelegate(value);
        }
    }

}
