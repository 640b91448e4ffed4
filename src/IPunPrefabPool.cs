using UnityEngine;

/// <summary>
/// A pool supplies both calls: creating an object from a prefab id at a pose, and taking it back.
/// </summary>
public interface IPunPrefabPool
{
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
    void Destroy(GameObject gameObject);
}
