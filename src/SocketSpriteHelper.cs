/*
 * An asset listing sprite sets, one per plug type. GetSprite returns the first entry whose Type
 * equals the given plug, so with duplicate entries the earliest one wins, or null when no entry
 * matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "SocketSpriteHelper", menuName = "ScriptableObjects/SocketSpriteHelper")]
public class SocketSpriteHelper : ScriptableObject
{
    [System.Serializable]
    public class SpriteData
    {
        public PlugType Type;
        public Sprite PlugSprite;
        public Sprite SocketSprite;
        public Sprite forwardedDownSprite;
        public Sprite forwardedCornerSprite;
        public Sprite connectedSprite;
    }

    public List<SpriteData> SocketSprites = new List<SpriteData>();

    public SpriteData GetSprite(PlugType plug)
    {
        if (!SocketSprites.Any(s => s.Type.IsEqualTo(plug))) return null;
        return SocketSprites.First(s => s.Type.IsEqualTo(plug));
    }
}
