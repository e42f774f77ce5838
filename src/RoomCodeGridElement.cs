/*
 * A grid tile holding one code character. A click toggles it between active, at full opacity, and
 * inactive, at 0.3 alpha, unless clicking has been disabled. Start resets it to inactive.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RoomCodeGridElement : MonoBehaviour, IPointerClickHandler
{
    public Image CodeSprite;
    [HideInInspector] public char Code;
    [HideInInspector] public bool Active;
    
    private bool _disabled;

    public void Start()
    {
        Activate(false);
    }

    public void DisableClick(bool disable)
    {
        _disabled = disable;
    }
    
    public void Activate(bool activate)
    {
        Active = activate;
        var c = CodeSprite.color;
        c.a = Active ? 1.0f : 0.3f;
        CodeSprite.color = c;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_disabled)
        {
            return;
        }
        Activate(!Active);
    }
}
