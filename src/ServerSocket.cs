using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One socket on the host's board. Deploy sends a cable for it to a random phone, and ChangeStatus
/// marks it plugged once a phone has plugged that cable in.
/// </summary>
[RequireComponent(typeof(Image))]
public class ServerSocket : MonoBehaviour
{
    public PlugType Plug;
    public bool PluggedIn;
    public bool Deployed;

    public void ResetSocket(PlugType plug)
    {
        Plug = plug;
        PluggedIn = false;
        Deployed = false;
        GetComponent<Image>().sprite = ServerManager.Instance.SpriteHelper.GetSprite(plug).SocketSprite;
    }

    public void Deploy()
    {
        Deployed = true;
        ServerManager.Instance.SendCableToRandomPlayer(new Cable()
        {
            plug = Plug,
            cable_id = Guid.NewGuid().ToString(),
        });
    }

    public void ChangeStatus(bool pluggedIn)
    {
        PluggedIn = pluggedIn;
        if (pluggedIn)
        {
            GetComponent<Image>().sprite = ServerManager.Instance.SpriteHelper.GetSprite(Plug).connectedSprite;
        }
    }
}
