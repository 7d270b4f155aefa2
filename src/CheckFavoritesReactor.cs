/*
 * Concrete component with an empty body over CheckFavoritesReactorImpl.
 */
using UnityEngine;

public class CheckFavoritesReactor : CheckFavoritesReactorImpl, iCoreBehavior {}
