/*
 * Describes a cable as a plug type plus an id; two cables match only when both the plug and the id
 * agree.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Cable
{
    public PlugType plug;
    public string cable_id;

    public bool IsEqualTo(Cable other) => plug.IsEqualTo(other.plug) && this.cable_id == other.cable_id;
}
