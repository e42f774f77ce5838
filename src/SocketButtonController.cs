/*
 * A socket button that holds a plug type and shows that type's sprite. Activate and Block both
 * keep the button enabled and differ only in opacity, 1 versus 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SocketButtonController : MonoBehaviour
{
    public PlugType plug;
    private Button button;

    private void Start()
    {
        button = gameObject.GetComponent<Button>();
        // button is cached only here, so Activate and Block do nothing on an object whose Start
        // has not yet run.
        Block();
    }

    public void SetPlug(PlugType plug, SocketSpriteHelper socketSpriteHelper)
    {
        this.plug = plug;
        // Fetches the Button directly rather than through the cached field, so SetPlug works even
        // before Start.
        gameObject.GetComponent<Button>().image.sprite = socketSpriteHelper.GetSprite(plug).PlugSprite;
    }

    public void Activate()
    {
        if (button != null)
        {
            button.enabled = true;
            SetAlpha(1f);
        }
    }

    public void Block()
    {
        if (button != null)
        {
            button.enabled = true;
            SetAlpha(0.5f);
        }
    }

    private void SetAlpha(float a)
    {
        button.image.color = new Color(1, 1, 1, a);
    }
}
