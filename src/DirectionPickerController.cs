/*
 * On a mouse press or a single touch, casts a 2D ray at the pointer's world point and, on a hit,
 * logs the name of the object and tints this object's sprite red. A mouse press acts at once. A
 * touch records the object hit when the touch begins and acts when the touch ends or is cancelled.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class DirectionPickerController : MonoBehaviour
{
    private SpriteRenderer sprite;
    private bool moving = false;
    private GameObject go;
    void Start()
    {
        go = gameObject;
        sprite = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // This local go hides the field of the same name, so the mouse path never changes the
            // remembered object.
            var go = GetClickedObject(Input.mousePosition);
            if (go != null)
            {
                OnClick(go);
            }
        }
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                var clicked = GetClickedObject(Input.GetTouch(0).position);
                if (clicked != null)
                {
                    this.go = clicked;
                    moving = true;
                }
            }

            if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
                // Here go is the field, which Start set to this object. So a touch that ends acts
                // on this object even if nothing was hit when it began.
                if (go != null)
                {
                    moving = false;
                    OnClick(go);
                }
            }
        }
    }

    GameObject GetClickedObject(Vector2 position)
    {
        var worldPoint = Camera.main.ScreenToWorldPoint(position);

        // A zero direction only tests colliders lying under the point itself.
        var hit = Physics2D.Raycast(new Vector2(worldPoint.x, worldPoint.y), Vector2.zero);
        if (hit.collider != null)
        {
            return hit.collider.gameObject;
        }
        return null;
    }

    void OnClick(GameObject clicked)
    {
        Debug.Log("Touch Released from : " + clicked.name);
        // The tint is red whatever object was clicked, and nothing here restores the colour.
        sprite.color = Color.red;
    }
}
