/*
 * Loads a tree's nodes from a serialized text asset in Start, registers with the scene's
 * BehaviorTreeController, and then forwards per-frame Update and LateUpdate calls to its behavior
 * nodes while alive. It also keeps a list of Unity object references keyed by node id, plus a list
 * of removed entries. RemoveUnsavedObjectsFromObjectReferenceDataList uses that second list to
 * restore entries whose asset nodes are still in the tree data.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base Behavior Tree Class
/// </summary>
public abstract class BehaviorTreeBase : MonoBehaviour, iExperienceHandlerSubscriber {
    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    public int priority = 1;

    /// <summary>
    /// A data file containing all the information about the tree.
    /// </summary>
    public TextAsset treeDataFile;

    /// <summary>
    /// Filled in Start with only the loaded nodes that are BehaviorNodes. Update, LateUpdate, Reset
    /// and destroy calls go only to these.
    /// </summary>
    private List<BehaviorNode> behaviorNodes = new List<BehaviorNode>();

    /// <summary>
    /// Stays false when RegisterTree refuses (no controller instance yet, or tree already listed),
    /// so a later Register call tries again.
    /// </summary>
    private bool registered = false;

    public IExperienceServicer handler;
    public BehaviorTreeData data;
    private bool alive = false;
    /// <summary>
    /// The setter only stores the flag. Nodes receive the value once, in Start, and are not updated
    /// by later changes.
    /// </summary>
    public bool Alive {
        get { return alive; }
        set { alive = value; }
    }

    private TreeCommunicator treeComm;

    [System.Serializable]
    public class ObjectReferenceData {
        [SerializeField]
        public Object objectReference;
        [SerializeField]
        private string nodeID;
        public ObjectReferenceData(string id, Object obj) {
            nodeID = id;
            objectReference = obj;
        }
        public string GetNodeID() { return nodeID; }
    }
    /// <summary>
    /// Each entry pairs a node id with an object reference. The delete method removes the first
    /// matching id; the lookup and replace methods match by id.
    /// </summary>
    public List<ObjectReferenceData> objectReferenceDataList = new List<ObjectReferenceData>();
    /// <summary>
    /// Holds entries taken out by RemoveObjectFromGameObjectReferenceDataList until
    /// RemoveUnsavedObjectsFromObjectReferenceDataList either restores them or clears the list.
    /// </summary>
    public List<ObjectReferenceData> objectReferenceDataRemovedList = new List<ObjectReferenceData>();
    private void Start() {
        if(treeDataFile == null) {
            Debug.LogError("treeDataFile is not set in Behavior Tree " + this.name);
            return;
        }

        // Registering before the nodes are loaded lets the controller set Alive to true first. The
        // loop below then copies that value to each behavior node.
        Register();

        data = NodeSerializer.Load(treeDataFile);

        if (data != null) {
            foreach (BehaviorTreeNode node in data.nodes) {
                node.Init(this);

                if (node is BehaviorNode) {
                    behaviorNodes.Add(node as BehaviorNode);
                }
            }
            // Runs only after every node has been initialised, so links are wired between nodes
            // that already hold this tree.
            data.UpdateReferences();

            foreach (BehaviorNode b in behaviorNodes) {
                b.Alive = alive;
            }

            if (handler != null) {
                handler.GatherSubscribers();
            }
        }   
    }

    /// <summary>
    /// Each behavior node gets its OnDestroy call before the tree unregisters. Unregistering also
    /// sets Alive to false.
    /// </summary>
    private void OnDestroy() {
        foreach (BehaviorNode node in behaviorNodes) {
            node.OnDestroy();
        }
        behaviorNodes.Clear();

        BehaviorTreeController.UnregisterTree(this);
    }

    /// <summary>
    /// Update the nodes
    /// </summary>
    public void UpdateBehaviors() {
        if(!alive) {
            return;
        }

        // The whole tree is skipped while not alive. Within a live tree, each node is checked on
        // its own Alive flag.
        foreach(BehaviorNode node in behaviorNodes) {
            if(node.Alive) {
                node.Update();
            }
        }
    }

    /// <summary>
    /// the function to allow nodes to call late update
    /// </summary>
    public void LateUpdateBehaviors() {
        if (!alive) {
            return;
        }

        foreach (BehaviorNode node in behaviorNodes) {
            if (node.Alive) {
                node.LateUpdate();
            }
        }
    }

    public void Reset() {
        foreach (BehaviorNode node in behaviorNodes) {
            node.Reset();
        }
    }

    /// <summary>
    /// Register this tree with the behavior tree controller
    /// </summary>
    protected void Register() {
        if (!registered) {
            registered = BehaviorTreeController.RegisterTree(this);
        }
    }

    public TreeCommunicator GetTreeCommunicator() {
        if(treeComm == null) {
            // Once found, the result is cached. If none exists, the field stays null and the
            // search repeats on each call.
            treeComm = FindObjectOfType<TreeCommunicator>();
        }

        return treeComm;
    }

    public bool ValidateThenAddToObjectReferenceDataList(AssetNode addObject) {
        // Duplicates are detected by object reference, not by node id. An asset already stored
        // under any id makes the method return false and add nothing.
        foreach (ObjectReferenceData data in this.objectReferenceDataList) {
            if (data.objectReference == addObject.GetAssetReference()) {
                return false;
            }
        }
        this.objectReferenceDataList.Add(new ObjectReferenceData(addObject.GetNodeID(), addObject.GetAssetReference()));
        return true;
    }
    public void ReplaceAssetInsideOfObjectReferenceDataList(string id, Object replaceObject) {
        // There is no break, so every entry with this id gets the new object.
        foreach (ObjectReferenceData data in this.objectReferenceDataList) {
            if (data.GetNodeID() == id) {
                data.objectReference = replaceObject;
            }
        }
    }
    public void RemoveObjectFromGameObjectReferenceDataList(AssetNode removeObject) {
        string id = removeObject.GetNodeID();
        foreach (ObjectReferenceData currData in this.objectReferenceDataList) {
            if (currData.GetNodeID() == id) {
                this.objectReferenceDataRemovedList.Add(currData);
                // The break right after Remove leaves the foreach before it advances over the
                // changed list, which would otherwise throw.
                this.objectReferenceDataList.Remove(currData);
                this.objectReferenceDataList.TrimExcess();
                break;
            }
        }
    }

    public Object GetObjectFromNodeID(string id) {
        foreach (ObjectReferenceData data in this.objectReferenceDataList) {
            if (data.GetNodeID() == id) {
                return data.objectReference;
            }
        }
        return null;
    }

    /// <summary>
    /// Needs data to be loaded. For example, with the list holding A and B, the removed list
    /// holding C, and tree nodes A and C (an AssetNode), B is dropped and C is restored, leaving A
    /// and C.
    /// </summary>
    public void RemoveUnsavedObjectsFromObjectReferenceDataList() {
        List<ObjectReferenceData> toRemove = new List<ObjectReferenceData>();
        List<string> savedIDs = new List<string>();
        List<ObjectReferenceData> undoList = new List<ObjectReferenceData>();
        foreach (BehaviorTreeNode bNode in this.data.nodes) {
            savedIDs.Add(bNode.GetNodeID());
        }

        for (int i = 0; i < this.objectReferenceDataList.Count; i++) {
            if (!savedIDs.Contains(this.objectReferenceDataList[i].GetNodeID())) {
                toRemove.Add(this.objectReferenceDataList[i]);
            }
        }

        for (int j = 0; j < this.objectReferenceDataRemovedList.Count; j++) {
            if (savedIDs.Contains(this.objectReferenceDataRemovedList[j].GetNodeID())) {
                foreach (BehaviorTreeNode bNode in this.data.nodes) {
                    if (bNode is AssetNode && bNode.GetNodeID() == this.objectReferenceDataRemovedList[j].GetNodeID()) {
                        undoList.Add(this.objectReferenceDataRemovedList[j]);
                        break;
                    }
                }   

            }
        }

        // Removal happens after both scans, so the loops above never iterate over a list being
        // changed.
        foreach (ObjectReferenceData savedData in toRemove) {
            this.objectReferenceDataList.Remove(savedData);
        }

        this.objectReferenceDataList.TrimExcess();

        foreach (ObjectReferenceData undodata in undoList) {
            this.objectReferenceDataList.Add(undodata);
        }

        this.ClearObjectReferenceDataRemovedList();
    }

    /// <summary>
    /// Returns true when a null placeholder is added or the existing entry for this id has no
    /// object. Returns false when that entry already holds one.
    /// </summary>
    public bool AddEmptyAssetReferenceToObjectReferenceDataList(AssetNode aNode) {
        string id = aNode.GetNodeID();
        foreach (ObjectReferenceData data in this.objectReferenceDataList) {
            if (data.GetNodeID() == id) {
                return data.objectReference == null;
            }
        }
        objectReferenceDataList.Add(new ObjectReferenceData(id, null));
        return true;
    }

    public void ClearObjectReferenceDataRemovedList() {
        this.objectReferenceDataRemovedList.Clear();
        this.objectReferenceDataRemovedList.TrimExcess();
    }    

    public void SetExperienceHandler(System.Object obj) {
        // The `as` cast yields null when obj does not implement IExperienceServicer, which clears
        // any earlier handler.
        handler = obj as IExperienceServicer;
    }
}
