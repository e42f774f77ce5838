/*
 * Controls one plug in the tray. It stores its cable, shows that plug type's sprite, and switches
 * between an active look and a look for when a destination is being chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlugController : MonoBehaviour
{
    public Image plugImage;
    public Button button;
    public Cable cable;
    public GameObject clickPrompt;

    // Start is called before the first frame update
    void Start() { }

    public void SetCable(Cable cable, SocketSpriteHelper socketSpriteHelper)
    {
        this.cable = cable;
        // Needs an entry for the cable's plug type in SocketSpriteHelper, because GetSprite
        // returns null when no entry matches.
        plugImage.sprite = socketSpriteHelper.GetSprite(cable.plug).PlugSprite;
    }

    public void Activate()
    {
        button.enabled = true;
        clickPrompt.SetActive(true);
        SetAlpha(1f);
    }

    public void BlockFor(Cable cable)
    {
        button.enabled = true;
        // Cables are matched here by id alone. The chosen plug stays opaque and the others dim to
        // 0.2 alpha, while the button stays enabled either way.
        if (cable.cable_id == this.cable.cable_id)
        {
            SetAlpha(1f);
        }
        else
            SetAlpha(0.2f);

        clickPrompt.SetActive(false);
    }

    private void SetAlpha(float a)
    {
        plugImage.color = new Color(1, 1, 1, a);
    }
}
