/*
 * Reads behavior-tree data from a JSON TextAsset, and writes a tree's data back to a JSON string.
 * Both methods log any exception and return null instead of throwing.
 */
using System;
using Newtonsoft.Json;
using PathologicalGames;
using UnityEngine;

public static class NodeSerializer {
    /// <summary>
    /// One handler shared by every Serialize call.
    /// </summary>
    private static SerializationHandler serializationHandler = new SerializationHandler();

    public static BehaviorTreeData Load(TextAsset jsonFile) {
        BehaviorTreeData data = null;
        if (jsonFile != null) {
            JSONSerializer ser = new JSONSerializer();
            try {
                data = ser.Deserialize<BehaviorTreeData>(jsonFile.text);
            } catch (Exception e) {
                // A parse failure logs its message and yields null, the same as a missing file.
                Debug.LogError(e.Message);
                return null;
            }

            return data;
        }
        return null;
    }
    
    public static string Serialize(BehaviorTreeBase tree) {
        string jsonText = null;
        // A null tree, or a failure while serializing, gives null.
        if (tree != null) {
            try {
                jsonText = serializationHandler.Serialize(tree.data, false);
            } catch (Exception e) {
                Debug.LogError(e.Message);
            }
        }

        return jsonText;
    }
}
