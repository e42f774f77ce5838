// Stand-in for the SimpleFirebaseUnity client and the realtime database service behind it, which can't
// be had here: one in-memory JSON tree per host, shared by every reference in the process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SimpleFirebaseUnity
{
    public class Firebase
    {
        private static readonly Dictionary<string, JObject> databases = new Dictionary<string, JObject>();
        private static long pushCount;

        // The root's value is held under the key "/" of this object.
        private readonly JObject holder;
        private readonly string[] keys;

        public Action<Firebase, DataSnapshot> OnGetSuccess;

        private Firebase(JObject holder, string[] keys)
        {
            this.holder = holder;
            this.keys = keys;
        }

        public static Firebase CreateNew(string host)
        {
            if (!databases.TryGetValue(host, out var holder))
            {
                holder = new JObject();
                databases[host] = holder;
            }
            return new Firebase(holder, new[] { "/" });
        }

        public Firebase Child(string key) => new Firebase(holder, keys.Append(key).ToArray());

        public void GetValue() => OnGetSuccess?.Invoke(this, new DataSnapshot(Read()));

        /// <summary>
        /// Replaces the node's value. As in the service, null and empty objects are not stored, so
        /// they remove the node, and a parent left empty goes with it.
        /// </summary>
        public void SetValue(string json)
        {
            var value = string.IsNullOrEmpty(json) ? null : JToken.Parse(json);
            var node = holder;
            foreach (var key in keys.Take(keys.Length - 1))
            {
                if (!(node[key] is JObject next))
                {
                    next = new JObject();
                    node[key] = next;
                }
                node = next;
            }
            node[keys.Last()] = value ?? JValue.CreateNull();
            Prune(holder);
        }

        /// <summary>
        /// Stores the value under a new key that sorts after the earlier ones.
        /// </summary>
        public void Push(string json) => Child("-" + (++pushCount).ToString("D12")).SetValue(json);

        /// <summary>
        /// The node's JSON, or the literal null where it holds nothing.
        /// </summary>
        internal string Read()
        {
            JToken node = holder;
            foreach (var key in keys)
            {
                node = (node as JObject)?[key];
            }
            return node == null ? "null" : node.ToString(Formatting.None);
        }

        private static JToken Prune(JToken token)
        {
            if (token is JObject obj)
            {
                foreach (var property in obj.Properties().ToList())
                {
                    if (Prune(property.Value) == null)
                    {
                        property.Remove();
                    }
                }
                return obj.Count == 0 ? null : obj;
            }
            return token.Type == JTokenType.Null ? null : token;
        }
    }

    public class DataSnapshot
    {
        public DataSnapshot(string json)
        {
            RawJson = json;
        }

        public string RawJson { get; }
    }

    /// <summary>
    /// Reads its node when started, then again every interval of game time, and raises OnChange when
    /// the JSON differs from the read before.
    /// </summary>
    public class FirebaseObserver
    {
        private readonly Firebase node;
        private readonly float interval;

        public Action<Firebase, DataSnapshot> OnChange;

        public FirebaseObserver(Firebase firebase, float seconds)
        {
            node = firebase;
            interval = seconds;
        }

        public void Start() => new GameObject("FirebaseObserver").AddComponent<Poller>().StartCoroutine(Poll());

        private IEnumerator Poll()
        {
            var last = node.Read();
            while (true)
            {
                yield return new WaitForSeconds(interval);
                var json = node.Read();
                if (json != last)
                {
                    last = json;
                    OnChange?.Invoke(node, new DataSnapshot(json));
                }
            }
        }

        private class Poller : MonoBehaviour
        {
        }
    }
}
