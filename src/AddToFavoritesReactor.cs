/*
 * Concrete component with no members of its own; AddToFavoritesReactorImpl supplies all its
 * behavior.
 */
using UnityEngine;

public class AddToFavoritesReactor : AddToFavoritesReactorImpl, iCoreBehavior {}
