using System;
using System.Collections.Generic;

/// <summary>
/// The dictionary of the data classes; Json.NET reads and writes it as a JSON object.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue> { }
