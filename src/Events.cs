using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class allows any object to subscribe to an event generated
/// by another, completely unrelated class without generating
/// tight dependencies. This helps keep class models clean and simple
/// as well as help prevent memory leaks.
/// </summary>
public static class Events
// Remember, 'static' on a class means:
// * It can only have other static members or variables
// * It is never instantiating, and cannot be inherited.
{
    /// <summary>
    /// Subscribes a callback from class A to an event of class B
    /// </summary>
    /// <param name="callback">Callback.</param>
    public static void Subscribe<TEvent>(Action<TEvent> callback)
    {
        Listeners<TEvent>.Subscribe(callback);
    }

    /// <summary>
    /// Unsubscribes a callback from an event of type TEvent.
    /// </summary>
    public static void Unsubscribe<TEvent>(Action<TEvent> callback)
    {
        Listeners<TEvent>.Unsubscribe(callback);
    }

    /// <summary>
    /// Raise the specified event of type TEvent.
    /// </summary>
    /// <param name="data">Data.</param>
    public static void Raise<TEvent>(TEvent data)
    {
        Listeners<TEvent>.Call(data);
    }

    /// <summary>
    /// Keeps track of all subscriber.
    /// </summary>
    /// <typeparam name="T">Data type.</typeparam>
    private class Listeners<T>
    {
        /// <summary>
        /// A list containing all our callbacks.
        /// </summary>
        static List<Action<T>> _callbacks;

        /// <summary>
        /// Subscribe the specified callback being of type T.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void Subscribe(Action<T> callback)
        {
            if (_callbacks == null) _callbacks = new List<Action<T>>();
            _callbacks.Add(callback);
        }

        /// <summary>
        /// Unsubscribe the specified callback of type T.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void Unsubscribe(Action<T> callback)
        {
            if (_callbacks != null) _callbacks.Remove(callback);
        }

        /// <summary>
        /// Raise the specified event of type T.
        /// </summary>
        /// <param name="data">Data.</param>
        public static void Call(T data)
        {
            if (_callbacks != null)
            {
                for (int i = 0; i < _callbacks.Count; ++i)
                {
                    try
                    {
                        _callbacks[i].Invoke(data);
                    }
                    catch (Exception e)
                    {
                        // If we have a problem with an event, catch the error here
                        // so it is more informative as to what it cause.
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
