/*
 * Shows up to three arrow buttons (left, right, bottom), binds each to a neighbour's player id,
 * and passes clicks to subscribers of playerSelectedCallbacks. SetNeighbours hides every button
 * first, then reactivates one per neighbour in left, right, bottom order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArrowsController : MonoBehaviour
{
    public GameObject left;
    public GameObject right;
    public GameObject bottom;
    public delegate void PlayerSelected(string player, EDirection direction);
    public PlayerSelected playerSelectedCallbacks;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ShowFor(Cable cable)
    {
        gameObject.SetActive(true);
    }

    public void SetNeighbours(List<string> neighbours)
    {
        ClearChildren();
        var buttons = AllButtons();
        // With two neighbours, left and right are shown and bottom stays hidden; a fourth
        // neighbour and beyond get no button.
        for (int i = 0; i < Mathf.Min(neighbours.Count, buttons.Count); i += 1)
        {
            var player_id = neighbours[i];
            var button = buttons[i];
            button.SetActive(true);
            var arrow = button.GetComponent<ArrowController>();
            arrow.player = player_id;
            var buttonComponent = button.GetComponent<Button>();
            // Clearing earlier listeners stops a reused button from also reporting the neighbour
            // it was bound to before.
            buttonComponent.onClick.RemoveAllListeners();
            buttonComponent.onClick.AddListener(() =>
            {
                // The direction is read from the arrow when clicked, not when bound.
                ArrowClicked(player_id, arrow.direction);
            });
        }
    }

    void ArrowClicked(string player, EDirection direction)
    {
        // With no subscribers, clicks are dropped.
        if(playerSelectedCallbacks != null) {
            playerSelectedCallbacks(player, direction);
        }
    }

    void ClearChildren()
    {
        foreach (var button in AllButtons())
        {
            button.SetActive(false);
        }
    }

    List<GameObject> AllButtons()
    {
        var allButtons = new List<GameObject>();
        allButtons.Add(left);
        allButtons.Add(right);
        allButtons.Add(bottom);
        return allButtons;
    }
}
