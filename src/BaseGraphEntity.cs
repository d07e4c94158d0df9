/*
 * Registers each graph object with DataManager.GraphData on Awake, stamping BornTime from
 * Time.time, and unregisters it on OnDestroy.
 */
using UnityEngine;

public class BaseGraphEntity : MonoBehaviour
{
    public string ID;
    public float BornTime { get; private set; }

    protected virtual void Awake()
    {
        DataManager.GraphData.AddEntity(this);
        BornTime = Time.time;
    }

    protected virtual void OnDestroy()
    {
        DataManager.GraphData.RemoveEntity(this);
    }

    public virtual void Dispose()
    {
    }
}
