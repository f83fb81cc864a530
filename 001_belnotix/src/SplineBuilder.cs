/*
 * Turns a list of transforms into a Catmull-Rom path with slerped rotations. Build copies each
 * transform into a key node, and UpdateDistance stores a length for each segment. GetPath walks
 * those segments in steps of speed, yielding a key node and then interpolated nodes from GetNode.
 * The static helpers sort a GameObject's children by name, then either collect a fixed-step sample
 * list or return an enumerator that advances by speed times deltaTime on each MoveNext.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SplineBuilder
{
  private SplineNode[] _list;
  private bool _loop;

  public SplineBuilder()
  {
  }

  public bool Build(List<Transform> t_list, bool loop)
  {
    // Fewer than two points leaves _list unset, so Valid stays false on a new builder and the
    // static helpers return null.
    if (t_list.Count < 2)
      return false;
    _list = new SplineNode[t_list.Count];
    for (int index = 0; index < t_list.Count; ++index)
    {
      Transform transform = t_list[index];
      _list[index] = new SplineNode() {pos = transform.position, rot = transform.rotation, is_key = true};
    }
    _loop = loop;
    UpdateDistance();
    return true;
  }

  private void UpdateDistance()
  {
    // The first pass uses straight chord lengths, with the last node wrapping to the first, so
    // that GetPath has a nonzero dist to step through.
    for (int index = 0; index < _list.Length; ++index)
    {
      int next = index + 1;
      if (next >= _list.Length)
        next = 0;
      SplineNode from = _list[index];
      SplineNode to = _list[next];
      from.dist = Vector3.Distance(from.pos, to.pos);
    }
    float speed = 1f;
    // The second pass walks the curve in unit steps and sums the gaps between samples. When the
    // next key node appears, the sum becomes the previous key's dist, so each key holds an
    // approximate arc length instead of its chord. GetNode does not set is_key, so only segment
    // starts count as keys.
    IEnumerator<SplineNode> path = GetPath(speed, false);
    float segmentDist = 0.0f;
    SplineNode lastKey = null;
    SplineNode lastNode = null;
    while (path.MoveNext())
    {
      SplineNode current = path.Current;
      if (lastNode != null)
      {
        segmentDist += Vector3.Distance(current.pos, lastNode.pos);
      }
      lastNode = current;
      if (current.is_key)
      {
        if (lastKey != null)
        {
          lastKey.dist = segmentDist;
          segmentDist = 0.0f;
        }
        lastKey = current;
      }
    }
    // No later key follows the final segment, so its sum is assigned here.
    if (lastKey != null)
    {
      lastKey.dist = segmentDist;
      segmentDist = 0.0f;
    }
  }

  public bool Valid => _list != null;

  public IEnumerator<SplineNode> GetPath(float speed, bool use_time)
  {
    if (_list != null)
    {
      int length = _list.Length;
      int last_n = length - 1;
      // An open path has length-1 segments. A looped path has length segments, the extra one
      // running from the last node back to node 0; with four nodes, i = 3 gives prev 2, start 3,
      // end 0 and next 1.
      int last_i = _loop ? length - 1 : length - 2;
      float prev_line_dist = 0.0f;
      for (int i = 0; i <= last_i; ++i)
      {
        int prev;
        int start;
        int end;
        int next;
        if (_loop)
        {
          prev = i - 1;
          if (prev < 0)
            prev = last_n;
          start = i;
          end = i + 1;
          if (end > last_n)
            end -= length;
          next = i + 2;
          if (next > last_n)
            next -= length;
        }
        else
        {
          // Open ends reuse the endpoint as its own neighbour: with four nodes, i = 0 gives prev
          // 0, and i = 2 gives next 3.
          prev = i - 1;
          if (prev < 0)
            prev = 0;
          start = i;
          end = i + 1;
          next = i + 2;
          if (next > last_n)
            next = last_n;
        }
        SplineNode t_prev = _list[prev];
        SplineNode t_start = _list[start];
        SplineNode t_end = _list[end];
        SplineNode t_next = _list[next];
        float dist = t_start.dist;
        float line_moved = prev_line_dist;
        SplineNode node = t_start;
        if (line_moved > 0.0f)
          node = GetNode(t_prev, t_start, t_end, t_next, line_moved);
        yield return node;
        // The step that passes dist is clamped to t = 1 in GetNode, so each segment ends exactly
        // on its end key.
        while (line_moved < dist)
        {
          if (use_time)
            line_moved += speed * Time.deltaTime;
          else
            line_moved += speed;
          node = GetNode(t_prev, t_start, t_end, t_next, line_moved);
          yield return node;
        }
        // In timed mode, the overshoot past dist carries into the next segment to keep an even
        // pace. In fixed-step mode, each segment restarts at its key node.
        if (use_time)
          prev_line_dist = line_moved - dist;
      }
    }
  }

  private SplineNode GetNode(SplineNode t_prev, SplineNode t_start, SplineNode t_end, SplineNode t_next, float line_moved)
  {
    float t = Mathf.Clamp01(line_moved / t_start.dist);
    Quaternion rot = Quaternion.Slerp(t_start.rot, t_end.rot, t);
    Vector3 pos = CatmullRom(t_prev.pos, t_start.pos, t_end.pos, t_next.pos, t);
    return new SplineNode() {pos = pos, rot = rot};
  }

  public static List<SplineNode> BuildAll(GameObject target, float speed, bool loop)
  {
    SplineBuilder splineBuilder = new SplineBuilder();
    splineBuilder.Build(GetAllNodes(target), loop);
    if (!splineBuilder.Valid)
      return null;
    List<SplineNode> splineNodeList = new List<SplineNode>();
    IEnumerator<SplineNode> path = splineBuilder.GetPath(speed, false);
    while (path.MoveNext())
      splineNodeList.Add(path.Current);
    return splineNodeList;
  }

  public static IEnumerator<SplineNode> BuildPath(GameObject target, float speed, bool loop)
  {
    SplineBuilder splineBuilder = new SplineBuilder();
    splineBuilder.Build(GetAllNodes(target), loop);
    if (!splineBuilder.Valid)
      return null;
    return splineBuilder.GetPath(speed, true);
  }

  public static IEnumerator<SplineNode> BuildPath(List<Transform> t_list, float speed, bool loop)
  {
    SplineBuilder splineBuilder = new SplineBuilder();
    splineBuilder.Build(t_list, loop);
    if (!splineBuilder.Valid)
      return null;
    return splineBuilder.GetPath(speed, true);
  }

  public static List<Transform> GetAllNodes(GameObject target)
  {
    List<Transform> transformList = new List<Transform>();
    foreach (Transform transform in target.transform)
      transformList.Add(transform);
    // string.Compare is culture-sensitive and not numeric, so a child named 10 sorts before one
    // named 2.
    transformList.Sort(CompareByName);
    return transformList;
  }

  private static int CompareByName(Transform a, Transform b) => string.Compare(a.name, b.name);

  /// <summary>
  /// Uniform Catmull-Rom weights: t = 0 returns p1, t = 1 returns p2, and t = 0.5 gives weights
  /// -0.0625, 0.5625, 0.5625 and -0.0625.
  /// </summary>
  private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
  {
    float t2 = t * t;
    float t3 = t2 * t;
    float c0 = -0.5f * t3 + t2 - 0.5f * t;
    float c1 = 1.5f * t3 - 2.5f * t2 + 1f;
    float c2 = -1.5f * t3 + 2f * t2 + 0.5f * t;
    float c3 = 0.5f * t3 - 0.5f * t2;
    return c0 * p0 + c1 * p1 + c2 * p2 + c3 * p3;
  }
}
