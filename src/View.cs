/*
 * Describes a set of UI elements by name, optionally with the GameObjects themselves, for view
 * transitions to act on. A view can be built from element names, from an existing view plus more
 * names, or from GameObjects whose names become the element list. Implicit conversions let string
 * and GameObject arrays be passed wherever a View is expected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UI.AppMenu.StandardMenu;

using UnityEngine;

public class View
{
	public List<string> elements;
	public List<GameObject> gameobjects;
	public Dictionary<string,ViewElement> element_instances;

	public readonly HashSet<string> tags = new HashSet<string>();

	/// <summary>
	/// This static map is shared by all views, and nothing shown here fills it.
	/// </summary>
	public static Dictionary<string,View> activeViews = new Dictionary<string,View>();

	public string Dump()
	{
		StringBuilder sb = new StringBuilder();
		
		sb.Append("View: [");
		sb.Append(string.Join(", ", elements.ToArray()));
		sb.Append("]");
		
		return sb.ToString();
	}
	
	public static View FromElements(params string[] elements)
	{
		View res = new View
		{
			elements = new List<string>(elements),
			element_instances = new Dictionary<string, ViewElement>(elements.Length),
		};
	
		return res;
	}
	
	public static View FromViewElements(View other_view, params string[] elements)
	{
		// A null base view yields a view of just the given names.
		if(other_view == null)
			return FromElements(elements);

		View res = new View
		{
			elements = new List<string>(other_view.elements.Count + elements.Length),
			element_instances = new Dictionary<string, ViewElement>(elements.Length),
			};
		
		// The base view's element names come first, followed by the new names; its tags, instances
		// and objects are not carried over.
		res.elements.AddRange(other_view.elements);
		res.elements.AddRange(elements);
		
		return res;

	}

    public static View FromObjects(params GameObject[] objects) {
        View res = new View();
		res.elements = new List<string>();
		res.element_instances = new Dictionary<string, ViewElement>();

        GameObject[] _objects = objects;

        // Null input gives an empty view instead of throwing.
        if( objects == null ) {
            _objects = new GameObject[] {};
        }

        foreach (GameObject item in _objects) {
			res.elements.Add(item.name);
		}
		
        // Only FromObjects fills gameobjects, and in views built from names it stays null.
        res.gameobjects = new List<GameObject>(_objects);
		
		return res;
	}


	public static implicit operator View( string[] elements ) {
		return View.FromElements( elements );
	}

	public static implicit operator View( GameObject[] objects ) {
		return View.FromObjects( objects );
	}
}
