/*
 * Declares a string key-value store with put, get, enumeration of all pairs and a change event.
 */
using System.Collections.Generic;

namespace Paratext.PTLive
{
    public interface SyncKVP
    {
        void PutKVP(string key, string value);
        string GetKVP(string key);

        IEnumerable<KeyValuePair<string, string>> GetKVPs();

        event System.EventHandler KVPsChanged;
    }
}
