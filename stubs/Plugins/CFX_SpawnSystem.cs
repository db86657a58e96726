// Stand-in for the effects spawn pool: one pool of clones per prefab, reused once inactive.
using System.Collections.Generic;
using UnityEngine;

public class CFX_SpawnSystem : MonoBehaviour
{
    static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    static List<GameObject> Pool(GameObject prefab)
    {
        if (!pools.TryGetValue(prefab, out var list)) pools[prefab] = list = new List<GameObject>();
        list.RemoveAll(o => o == null);
        return list;
    }

    static GameObject MakeInactive(GameObject prefab)
    {
        bool wasActive = prefab.activeSelf;
        prefab.SetActive(false);
        var clone = (GameObject)Instantiate(prefab);
        prefab.SetActive(wasActive);
        Pool(prefab).Add(clone);
        return clone;
    }

    public static void PreloadObject(GameObject prefab, int count)
    {
        if (prefab == null) return;
        for (int i = 0; i < count; i++) MakeInactive(prefab);
    }

    public static GameObject GetNextObject(GameObject prefab, bool activateObject = true)
    {
        if (prefab == null) return null;
        var obj = Pool(prefab).Find(o => !o.activeSelf) ?? MakeInactive(prefab);
        if (activateObject) obj.SetActive(true);
        return obj;
    }
}
