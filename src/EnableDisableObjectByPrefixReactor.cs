/*
 * Concrete component with an empty body over EnableDisableObjectByPrefixReactorImpl.
 */
using UnityEngine;

public class EnableDisableObjectByPrefixReactor : EnableDisableObjectByPrefixReactorImpl, iCoreBehavior {}
