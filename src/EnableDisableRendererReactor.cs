/*
 * Concrete component with an empty body over EnableDisableRendererReactorImpl.
 */
using UnityEngine;

public class EnableDisableRendererReactor : EnableDisableRendererReactorImpl, iCoreBehavior {}
