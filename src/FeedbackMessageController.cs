/*
 * Shows a message in the attached Text and blanks it 0.7 seconds after the most recent ShowMessage
 * call.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FeedbackMessageController : MonoBehaviour
{
    float expiration = 0.7f;
    float hideTime;
    Text text;

    public void ShowMessage(string message)
    {
        text.text = message;
        hideTime = Time.time + expiration;
    }

    void Start()
    {
        text = GetComponent<Text>();
    }

    void Update()
    {
        // A new message before expiry pushes hideTime later.
        if(hideTime < Time.time)
        {
            text.text = "";
        }
    }
}
