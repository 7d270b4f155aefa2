/*
 * Concrete component with an empty body over DragAndDropReactorImpl.
 */
using UnityEngine;

public class DragAndDropReactor : DragAndDropReactorImpl, iCoreBehavior {}
