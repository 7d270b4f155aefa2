/*
 * Wraps a list of Unity objects. Add and Remove forward straight to the public list, which accepts
 * duplicates, and Remove drops only the first matching entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectList<T> where T : Object {

	public List<T> listOfObjects = new List<T>();

    public void Add(T item)
    {
        listOfObjects.Add(item);
    }

    public void Remove(T item)
    {
        listOfObjects.Remove(item);
    }

    public Object ObjectListAsObject
    {
        get
        {
            return (object)listOfObjects as Object;
        }
    }
}
