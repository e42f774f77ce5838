/*
 * Lays out one socket button per plug type, spread evenly across the frame's width. Clicking a
 * socket reports its plug type to socketSelectedCallbacks. Confirm replaces matching sockets with
 * a connected marker in the same place. Activate and Block pass down to every socket button.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SocketFrameController : MonoBehaviour
{
    public float margin = 10f;
    public SocketSpriteHelper socketSpriteHelper;
    public GameObject socketPrefab;
    public GameObject connectedPrefab;
    public delegate void SocketSelected(PlugType plug);
    public SocketSelected socketSelectedCallbacks;

    public void Activate()
    {
        foreach (Transform child in transform)
        {
            // Children without a SocketButtonController, such as connected markers, are skipped.
            child.GetComponent<SocketButtonController>()?.Activate();
        }
    }

    public void Block()
    {
        foreach (Transform child in transform)
        {
            var controller = child.GetComponent<SocketButtonController>();
            if (controller != null)
            {
                controller.Block();
            }
        }
    }

    public void Confirm(PlugType plug)
    {
        foreach (Transform child in transform)
        {
            var controller = child.GetComponent<SocketButtonController>();
            // Every socket with an equal plug type is replaced, not just the first one found.
            if (controller != null && plug.IsEqualTo(controller.plug))
            {
                var ui = Instantiate(connectedPrefab, transform);
                ui.transform.position = child.position;
                Destroy(child.gameObject);
            }
        }
    }

    public void SetSockets(List<PlugType> sockets)
    {
        ClearChildren();

        for(int i=0; i<sockets.Count; i++)
        {
            // Copying into a variable declared inside the loop gives each click handler its own
            // plug type.
            var current_socket = sockets[i];
            var ui = Instantiate(socketPrefab, transform);
            ui.transform.localPosition = GetPosition(i, sockets.Count);
            ui.GetComponent<SocketButtonController>().SetPlug(current_socket, socketSpriteHelper);
            ui.GetComponent<Button>().onClick.AddListener(()=>SocketClicked(current_socket));
        }
    }

    private void SocketClicked(PlugType plug)
    {
        socketSelectedCallbacks?.Invoke(plug);
    }

    private Vector3 GetPosition(float i, int total)
    {
        if (total == 0) return new Vector3(0, 0);
        var width = GetComponent<Image>().rectTransform.rect.width;
        // With a width of 600, a margin of 10 and 4 sockets, offset is 145. x runs from -217.5 to
        // 217.5 in steps of 145, so the outer edges land at ±290.
        var offset = Mathf.Abs( 2*margin - width) / total;
        return new Vector3( margin - width/2 + offset/2 + offset*i, 0, 0);
    }

    private void ClearChildren()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }
}
