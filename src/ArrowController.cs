/*
 * Holds two small UI components: a panel that shows its child objects for a short time after
 * ShowMe and then hides them, and a button tag holding a player name and a direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccessDeniedController : MonoBehaviour
{
    float timeout = 0.7f;
    float hideTime = 0f;

    public void ShowMe()
    {
        ShowChildren();
        hideTime = Time.time + timeout;
    }

    private void Update()
    {
        // Because hideTime starts at 0, the children are hidden on the first frame, and after each
        // ShowMe they stay visible for 0.7 seconds.
        if(hideTime < Time.time)
        {
            HideChildren();
        }
    }

    private void ShowChildren()
    {
        foreach (Transform child in this.transform)
        {
            child.gameObject.SetActive(true);
        }
    }

    private void HideChildren()
    {
        foreach (Transform child in this.transform)
        {
            child.gameObject.SetActive(false);
        }
    }
}

[RequireComponent(typeof(Button))]
public class ArrowController : MonoBehaviour
{
    public string player;
    public EDirection direction;
}
