// Advanced C# Messenger stand-in (working replacement): an event bus of named events with one argument.

using System;
using System.Collections.Generic;

public delegate void Callback<T>(T arg1);

public static class Messenger {
    static Dictionary<string, Delegate> listeners = new Dictionary<string, Delegate>();
    static HashSet<string> permanentEvents = new HashSet<string>();

    public static void AddListener<T>(string eventType, Callback<T> handler) {
        listeners.TryGetValue(eventType, out Delegate current);
        listeners[eventType] = Delegate.Combine(current, handler);
    }

    public static void RemoveListener<T>(string eventType, Callback<T> handler) {
        if (listeners.TryGetValue(eventType, out Delegate current)) {
            listeners[eventType] = Delegate.Remove(current, handler);
        }
    }

    /// <summary>Calls every listener of that event.</summary>
    public static void Broadcast<T>(string eventType, T arg1) {
        if (listeners.TryGetValue(eventType, out Delegate current)) {
            ((Callback<T>)current)?.Invoke(arg1);
        }
    }

    /// <summary>The event keeps its listeners through Cleanup.</summary>
    public static void MarkAsPermanent(string eventType) {
        permanentEvents.Add(eventType);
    }

    /// <summary>Drops every listener of the events not marked permanent.</summary>
    public static void Cleanup() {
        foreach (string eventType in new List<string>(listeners.Keys)) {
            if (!permanentEvents.Contains(eventType)) {
                listeners.Remove(eventType);
            }
        }
    }
}
