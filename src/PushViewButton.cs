/*
 * Clicking pushes a view of these elements, added onto the top view when additive.
 */
using UnityEngine;

class PushViewButton : MonoBehaviour
{
    public bool additive;
    public string[] elements;

    void OnClick()
    {
        var view = !additive ? View.FromElements(elements) : View.FromViewElements(ViewStack.Peek(), elements);
        ViewStack.Push(view);
    }
}
