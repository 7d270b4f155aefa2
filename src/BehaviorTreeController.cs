/*
 * Keeps the scene's single static controller instance, set in Awake, and a list of registered
 * trees. While alive, it drives each tree's UpdateBehaviors and LateUpdateBehaviors every frame.
 * Its Alive flag is copied to every tree whenever it changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controller for all the Behavior Trees in the Scene
/// </summary>
public class BehaviorTreeController : MonoBehaviour {
    private static BehaviorTreeController instance;

    private bool alive = true;
    public static bool Alive {
        get {
            // Reads as false when no controller has woken yet.
            if (instance == null) {
                return false;
            }
            return instance.alive;
        }
        set { instance.SetAlive(value); }
    }

    private void SetAlive(bool value) {
        // Acts only on a real change, then pushes the same flag to every registered tree.
        if (alive != value) {
            alive = value;

            if (alive) {
                foreach (BehaviorTreeBase tree in trees) {
                    tree.Alive = true;
                }
            }
            else {
                foreach (BehaviorTreeBase tree in trees) {
                    tree.Alive = false;
                }
            }
        }        
    }

    private List<BehaviorTreeBase> trees = new List<BehaviorTreeBase>();

    private void Awake() {
        instance = this;
    }

    private void Update() {
        if (!alive) {
            return;
        }

        foreach (BehaviorTreeBase tree in trees) {
            tree.UpdateBehaviors();
        }
    }

    private void LateUpdate() {
        if (!alive) {
            return;
        }

        foreach (BehaviorTreeBase tree in trees) {
            tree.LateUpdateBehaviors();
        }
    }

    private void ResetAll() {
        foreach (BehaviorTreeBase tree in trees) {
            tree.Reset();
        }
    }

    public static void ResetChildren(GameObject obj) {
        if (obj == null) {
            Debug.LogWarning("BehaviorController: ResetChildren: Was told to reset a null gameObject.");
            return;
        }

        if (obj.transform == null) {
            Debug.LogWarning("BehaviorController: ResetChildren: Was told to reset a gameObject with a null transform.");
            return;
        }
    }

    public static bool RegisterTree(BehaviorTreeBase tree) {
        // Refused when no instance exists yet, for example when a tree's Start runs before the
        // controller's Awake, or when the tree is already listed. A new tree is made alive only
        // while the controller is alive.
        if(instance != null && !instance.trees.Contains(tree)) {
            instance.trees.Add(tree);
            if (instance.alive) {
                tree.Alive = true;
            }
            return true;
        }

        return false;
    }

    public static bool UnregisterTree(BehaviorTreeBase tree) {
        if (instance != null && instance.trees.Contains(tree)) {
            instance.trees.Remove(tree);
            // Dropping a tree also stops its own updates, even if it is driven elsewhere.
            tree.Alive = false;
            return true;
        }

        return false;
    }
}
