/*
 * Holds a player code and a keep_alive number for one player record.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PlayerOutput
{
    public string player_code;

    public float keep_alive;
}
