using UnityEngine;

/// <summary>
/// One point of a SplineBuilder path. is_key marks the input transforms; on a key, dist is the curve
/// length to the next key.
/// </summary>
public class SplineNode
{
  public Vector3 pos;
  public Quaternion rot;
  public bool is_key;
  public float dist;
}
