/*
 * Menu entry with a category, an availability check and a view factory, comparable for equality.
 */
using System;
using UnityEngine;

public interface IMenuOption : IEquatable<IMenuOption>
{
    string Category { get; }

    bool IsAvailable();
    GameObject CreateView();
}
