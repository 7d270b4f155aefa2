using System.Collections.Generic;

class ViewStack
{
    static readonly Stack<View> view_stack = new Stack<View>();

    public static View Peek()
    {
        return view_stack.Count > 0 ? view_stack.Peek() : null;
    }

    public static void Push(View view)
    {
        // The view is pushed before the transition is prepared. Prepare reads the active view, not
        // the stack.
        view_stack.Push(view);

        var transition = ViewTransition.Prepare(view, ViewTransition.Intent.Forward);
        transition.Begin();
        transition.Play(false);
    }

    public static void Pop()
    {
        // With an empty stack the target is null, and every element of the active view is outroed.
        if (view_stack.Count > 0)
            view_stack.Pop();
        var view = Peek();

        // The view beneath the popped one is transitioned to, so Back restores the previous view.
        var transition = ViewTransition.Prepare(view, ViewTransition.Intent.Back);
        transition.Begin();
        transition.Play(false);
    }
}
