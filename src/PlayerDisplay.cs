/*
 * Shows one player's connection state in the grid as an LED sprite, taken from ServerManager's
 * shared sprites, and a text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerDisplay : MonoBehaviour
{
    public Image LedIcon;
    public Text TextLabel;

    [HideInInspector]
    public string Id;
    
    public void SetOnline(Player player)
    {
        LedIcon.sprite = ServerManager.Instance.LedOn;
        Id = player.output.player_code;
        TextLabel.text = player.output.player_code; 
    }

    public void SetOffline()
    {
        LedIcon.sprite = ServerManager.Instance.LedOff;
        // Id is left unchanged.
        TextLabel.text = "No Player";
    }
}
