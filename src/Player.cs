/*
 * Pairs a player's input and output records. ClientsState maps string keys to Player values in a
 * serializable dictionary.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Player
{
    public PlayerInput input;
    public PlayerOutput output;
}

[Serializable]
public class ClientsState : SerializableDictionary<string, Player> { }
