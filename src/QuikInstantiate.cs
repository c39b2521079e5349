/*
 * Rebuilds a square grid of prefab instances when instanceCount2D changes. Update compares it to
 * prevInstanceCount and calls QuikInst, which destroys the old instances, resizes the grid cells
 * and creates count × count new ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuikInstantiate : MonoBehaviour
{
    public GameObject prefab;
    public GridLayoutGroup gridLayout;
    public Vector2 sizeOfPrefab;
    public int instanceCount2D;
    List<GameObject> handles;
    int prevInstanceCount;

    public void QuikInst()
    {
        for (int i = 0; i < handles.Count; i++)
            Destroy(handles[i]);

        // Destroy takes effect at the end of the frame, so the references are cleared here to
        // leave only the new instances in the list.
        handles.RemoveRange(0, handles.Count);

        prevInstanceCount = instanceCount2D;
        // For example, sizeOfPrefab (200,200) with a count of 4 gives 50×50 cells, 16 instances
        // and a scale of 0.25.
        gridLayout.cellSize = sizeOfPrefab / instanceCount2D;

        for (int i = 0; i < instanceCount2D * instanceCount2D; i++)
        {
            GameObject inst = Instantiate(prefab, gridLayout.transform);
            inst.transform.localScale = new Vector3(1.0f / instanceCount2D, 1.0f / instanceCount2D, 1.0f);
            handles.Add(inst);
        }
    }

    void Awake()
    {
        handles = new List<GameObject>();
        // The grid is built only once the count differs from this value, or when QuikInst is
        // called directly.
        prevInstanceCount = instanceCount2D;
    }

    void Update()
    {
        if (prevInstanceCount != instanceCount2D)
        {
            QuikInst();
        }
    }
}
