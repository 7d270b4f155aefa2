/*
 * Concrete component with an empty body over HTTPRequestsReactorImpl.
 */
using UnityEngine;

public class HTTPRequestsReactor : HTTPRequestsReactorImpl, iCoreBehavior {}
