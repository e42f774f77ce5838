/*
 * Keeps one PlayerDisplay per connected player by comparing the player codes in each ClientsState
 * with the Ids of the existing displays.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayerDisplayGrid : MonoBehaviour
{
    public PlayerDisplay PlayerDisplayPrefab;
    public GridLayoutGroup Grid;

    private List<PlayerDisplay> _playerDisplays = new List<PlayerDisplay>();
    
    public void UpdatePlayers(ClientsState clients)
    {
        if (clients == null) return;

        var playerCount = clients.Values.Count;
        // Reconciles only when the counts differ. With displays a,b and players a,b,c it adds c,
        // but swapping b for c at equal count changes nothing.
        if (playerCount > _playerDisplays.Count)
        {
            // ToList fixes the selection before AddPlayer or RemovePlayer changes the list that
            // the filter reads.
            foreach (var player in clients.Values.Where(p => _playerDisplays.All(d => d.Id != p.output.player_code)).ToList())
            {
                AddPlayer(player);
            }
        }
        else if (playerCount < _playerDisplays.Count)
        {
            foreach (var display in _playerDisplays.Where(d => clients.Values.All(p => p.output.player_code != d.Id)).ToList())
            {
                RemovePlayer(display.Id);
            }
        }
    }

    private void AddPlayer(Player player)
    {
        var display = Instantiate(PlayerDisplayPrefab, Grid.transform);
        display.SetOnline(player);
        _playerDisplays.Add(display);
    }
    
    private void RemovePlayer(string id)
    {
        var display = _playerDisplays.FirstOrDefault(p => p.Id == id);
        if (display != null)
        {
            _playerDisplays.Remove(display);
            Destroy(display.gameObject);
        }
    }
}
