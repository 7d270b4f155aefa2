/// <summary>
/// Record of one connection that names the out node and hook and the in node and hook by string.
/// Two links are equal when all four strings match. Hashing uses the same four fields, so links can
/// serve as dictionary keys or set members.
/// </summary>
public class NodeLink {
    public string outNodeID;
    public string outHookName;
    public string inNodeID;
    public string inHookName;

    public NodeLink() { }
    public NodeLink(string outNodeID, string outHookName, string inNodeID, string inHookName) {
        this.outNodeID = outNodeID;
        this.outHookName = outHookName;
        this.inNodeID = inNodeID;
        this.inHookName = inHookName;
    }

    /// <summary>
    /// Copies the four strings from another link.
    /// </summary>
    public NodeLink(NodeLink link) {
        this.outNodeID = link.outNodeID;
        this.outHookName = link.outHookName;
        this.inNodeID = link.inNodeID;
        this.inHookName = link.inHookName;
    }

    public override bool Equals(object obj) {
        NodeLink link = obj as NodeLink;

        if (link == null) {
            return false;
        }

        // Strings compare by value, and a null field equals only null.
        if (inNodeID != link.inNodeID) {
            return false;
        }

        if (outNodeID != link.outNodeID) {
            return false;
        }

        if (inHookName != link.inHookName) {
            return false;
        }

        if (outHookName != link.outHookName) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Returns a hash built from all four fields, so two equal links hash alike.
    /// </summary>
    public override int GetHashCode() {
        unchecked {
            // With all four fields null the result is 17 * 31^4 = 15699857. The unchecked block
            // lets larger values wrap instead of throwing.
            int hash = 17;
            hash = hash * 31 + (outNodeID == null ? 0 : outNodeID.GetHashCode());
            hash = hash * 31 + (outHookName == null ? 0 : outHookName.GetHashCode());
            hash = hash * 31 + (inNodeID == null ? 0 : inNodeID.GetHashCode());
            hash = hash * 31 + (inHookName == null ? 0 : inHookName.GetHashCode());
            return hash;
        }
    }
}
