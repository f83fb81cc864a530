/*
 * Bobs the object's local position along offset on a sine wave with a period of cycle seconds,
 * around the position captured by Reset when the component is enabled. Save and Load stream the
 * three settings in matching order.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// 简单抖动类
/// </summary>
public class PosShakeAnim : MonoBehaviour, IFastComp
{
    public Vector3 offset = new Vector3(0, 10, 0);
    /// <summary>
    /// 秒
    /// </summary>
    public float cycle = 1;
    /// <summary>
    /// 使用时间是否使用真实时间
    /// </summary>
    public bool use_real_time = true;

    private Transform _my_t;
    private Vector3 _init_pos;
    private float _time_start;

    void OnEnable()
    {
        _my_t = transform;
        _time_start = GetTime();
        Reset();
    }

    /// <summary>
    /// Call this after moving the object so the shake centres on its new position.
    /// </summary>
    public void Reset()
    {
        _init_pos = _my_t.localPosition;
    }

    void LateUpdate()
    {
        if (cycle <= 0)
        {
            return;
        }

        // Example: cycle 1 and 0.25s elapsed give rate 0.25 and sin(pi/2) = 1, so the object sits
        // at the base plus the full offset; at 0.75s it sits at the base minus the offset.
        float rate = (GetTime() - _time_start) % cycle / cycle;
        Vector3 pos = _init_pos + Mathf.Sin(rate * Mathf.PI * 2) * offset;
        _my_t.localPosition = pos;
    }

    private float GetTime()
    {
        return use_real_time ? Time.realtimeSinceStartup : Time.time;
    }

    #region IFastComp Members

    public void Save(IResourceSaverEx saver, BinaryWriter bw)
    {
        BinaryIOUtils.Write(bw, offset);
        bw.Write(cycle);
        bw.Write(use_real_time);
    }

    public void Load(IResourceLoaderEx loader, BinaryReader br)
    {
        offset = BinaryIOUtils.Read_Vector3(br);
        cycle = br.ReadSingle();
        use_real_time = br.ReadBoolean();
    }

    public void PostLoad() { }
    public void Clear() { }

    #endregion
}
