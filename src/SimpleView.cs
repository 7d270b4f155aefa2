using UnityEngine;

//simple script to show a forward transition on a set of ui elements.
class SimpleView : MonoBehaviour
{
    public string[] elements;

    void Start()
    {
        //remove this object on intantiation so it doesnt show up in the scene.
        gameObject.name = string.Empty;
        // Destroy is deferred until the end of the frame, so this can still be converted to a View
        // and pushed below.
        Destroy(gameObject);
        ViewStack.Push(this);
    }

    public static implicit operator View(SimpleView view)
    {
        return View.FromElements(view.elements);
    }
}
