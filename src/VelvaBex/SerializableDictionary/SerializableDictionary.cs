using System;
using System.Collections.Generic;

namespace VelvaBex.SerializableDictionary
{
    /// <summary>
    /// A dictionary that can stand as an inspector field; it is a Dictionary, so it is passed
    /// wherever one is expected.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
