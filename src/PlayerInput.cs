/*
 * Holds the per-player data HandlePlayerInput reads: socket plug types, cables and neighbour
 * player names. Each is a string-keyed dictionary that starts out empty rather than null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PlayerInput
{
    public SerializableDictionary<string, PlugType> sockets = new SerializableDictionary<string, PlugType>();
    public SerializableDictionary<string, Cable> cables = new SerializableDictionary<string, Cable>();
    public SerializableDictionary<string, string> neighbourPlayers = new SerializableDictionary<string, string>();
}
