using UnityEngine;

/// <summary>
/// Editor context-menu helper that points p_progressEffect on every active ProductProgress here or
/// below at one effect Transform.
/// </summary>
public class Temp_attachEffecToProductProgress : MonoBehaviour {

	public Transform p_effect;

    [ContextMenu("Attach Effect to all children ProductProgress")]
    void init()
    {
        ProductProgress[] pp = GetComponentsInChildren<ProductProgress>();
        
        foreach(ProductProgress prp in pp)
        {
            prp.p_progressEffect = p_effect;
        }
    }
}
