using UnityEngine;
using System.Collections.Generic;


// This functions as a struct for holding planner and node information.
// Usually when we care about nodes, we care about this information.
public class NodePathPair {
    public string plannerID;
    public int nodeIndex;
    
    public NodePathPair(string plannerID, int nodeIndex) {
        this.plannerID = plannerID;
        this.nodeIndex = nodeIndex;
    }
}

public class WorldPresetData {
    // These public members allow for 'presetting' the world state prior to level
    // load.  This allows for people to use the editor to build up a scenario and
    // test it, and us to later run this scenario by loading up those editor settings
    //
    // THIS IS NOT SET BY THE EDITOR - YOU MUST PLACE THIS INFORMATION IN DURING
    // START-UP SEQUENCE WITH CODE

    // Here, we take a string representing the planner's GUID and a dictionary that 
    // maps from planner GUID to node index in the hex map's node dictionary.
    public static Dictionary<string, List<NodePathPair>> ForcedOpenNodesMap = new Dictionary<string, List<NodePathPair>>();
    public WorldPresetData() {
    }

    public static void Reset() {
        // A new dictionary replaces the old one, so any reference held to the old map keeps its
        // entries.
        ForcedOpenNodesMap = new Dictionary<string, List<NodePathPair>>();
    }

    // add the node to the forced open map for the given planner string
    public static void AddForcedOpenNode(NodePathPair npp) {
        if (!ForcedOpenNodesMap.ContainsKey(npp.plannerID)) {
            ForcedOpenNodesMap[npp.plannerID] = new List<NodePathPair>();
        }

        // Nothing is deduplicated. Adding the same node twice stores two entries.
        ForcedOpenNodesMap[npp.plannerID].Add(npp);
    }

    // remove the forced nodes from the map
    public static void RemoveForcedOpenNodes(string plannerID) {
        // An unknown planner ID is simply ignored.
        if (ForcedOpenNodesMap.ContainsKey(plannerID)) {
            ForcedOpenNodesMap.Remove(plannerID);
        }
    }

    public static bool IsNodeForcedOpen(string plannerID, int nodeIndex) {
        //1st make sure that we won't be one of the forced open nodes from the preset data.  If we are, don't
        //proceed with the rest of the function
        if (plannerID != null && ForcedOpenNodesMap.ContainsKey(plannerID)) {
            foreach (NodePathPair npp in ForcedOpenNodesMap[plannerID]) {
                if (npp.nodeIndex == nodeIndex) {
                    return true;
                }
            }
            return false;
        }
        return false;
    }
}
