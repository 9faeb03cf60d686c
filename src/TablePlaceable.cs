using UnityEngine;

/// <summary>
/// Something that can be put on a Table (Product); the table reparents it and destroys it on removal.
/// </summary>
public interface TablePlaceable {
	Transform getTransform();
	void destroy();
}
