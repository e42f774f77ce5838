/*
 * Places a marker for each forwarded cable under this panel, using a separate prefab for left,
 * right and down. Left and right markers sit at the given x with a random y inside the panel's
 * height minus the margin. Down markers sit just below the bottom edge. Start clears any children
 * already present.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForwardedController : MonoBehaviour
{
    public SocketSpriteHelper socketSpriteHelper;
    public GameObject leftPrefab;
    public GameObject rightPrefab;
    public GameObject downPrefab;

    public float margin = 50;

    void Start() => ClearChildren();

    public void Insert(EDirection direction, float positionX, PlugType plug)
    {
        switch (direction)
        {
            // Directions other than Left, Right and Down create nothing.
            default: return;
            case EDirection.Left: InsertLeft(positionX, plug); break;
            case EDirection.Right: InsertRight(positionX, plug); break;
            case EDirection.Down: InsertDown(positionX, plug); break;
        }
    }

    private void InsertLeft(float x, PlugType plug)
    {
        var ui = Instantiate(leftPrefab, transform);
        ui.transform.localPosition = new Vector3(x, getY(), 0);
    }

    private void InsertRight(float x, PlugType plug)
    {
        var ui = Instantiate(rightPrefab, transform);
        ui.transform.localPosition = new Vector3(x, getY(), 0);
    }

    private void InsertDown(float x, PlugType plug)
    {
        var ui = Instantiate(downPrefab, transform);
        // With a height of 400 and a margin of 50, y is -250, which is 50 below the bottom edge.
        ui.transform.localPosition = new Vector3(x, -getHeight() / 2 - margin, 0);
    }

    private float getHeight() => GetComponent<RectTransform>().rect.height;
    private float getY() 
    {
        // With a height of 400 and a margin of 50, max is 150, so y falls in -150 to 150.
        var max = getHeight() / 2 - margin;
        return Random.Range(-max, max );
    }

    private void ClearChildren()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }
}
