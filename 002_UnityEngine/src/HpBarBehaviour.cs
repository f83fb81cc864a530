/*
 * Shows a layered health bar whose float value packs a layer index in its integer part and the top
 * layer's fill in its fraction, drawn by four child Image/ClipSlider pairs. SetValue and OnEnable
 * go through PlayAnim, which either snaps the shown value to the target or, on a drop, lets
 * LateUpdate drain it toward the target. Each redraw fills the shared s_bar_values via
 * CalculateBarValues and applies it in UpdateUI.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.IO;

/// <summary>
/// Hpͼ<,ӶͿ
/// </summary>
public class HpBarBehaviour : UIBehaviour, IResourceOwner
{
    /// <summary>
    /// Target value, clamped to zero or more; 2.3 means layer 2 filled to 0.3 over a full layer 1.
    /// </summary>
    [SerializeField]
    private float _value;
    [SerializeField]
    private Sprite _bar_anim;
    [SerializeField]
    private Sprite[] _bar_list;
    [SerializeField]
    [HideInInspector]
    string _bar_anim_id;
    [SerializeField]
    [HideInInspector]
    string[] _bar_list_id;
    [System.NonSerialized]
    private int _state;
    private Image[] _image_list;
    private ClipSlider[] _slider_list;
    private float _start_value;
    /// <summary>
    /// Value on screen, trailing _value during a drop; -1 makes the first PlayAnim snap.
    /// </summary>
    private float _cur_value = -1;
    private float _time_start;
    private int _aoi_id = 0;

    public float duration = 0.2f;
    public float delay = 0.2f;

    private struct BarValue
    {
        public int index;
        public float left;
        public float right;
        public void Set(int index, float left, float right)
        {
            this.index = index;
            this.left = left;
            this.right = right;
        }
        public void Clear()
        {
            index = -1;
        }
        public bool Valid
        {
            get
            {
                return index >= 0 && right > left;
            }
        }
    }
    /// <summary>
    /// Shared scratch slots: 0 and 1 hold the settled layers, 2 and 3 the draining part; they are
    /// filled and read within one UpdateUI call.
    /// </summary>
    static private BarValue[] s_bar_values = new BarValue[4];

    /// <summary>
    /// Caches the lookup result in _state; images and sliders are paired by their order, so exactly
    /// four of each are needed.
    /// </summary>
    private bool InitComponents()
    {
        if (_state == 0)
        {
            _image_list = GetComponentsInChildren<Image>();
            _slider_list = GetComponentsInChildren<ClipSlider>();
            if (_image_list.Length != 4 || _slider_list.Length != 4)
            {
                _state = 2;
            }
            else
            {
                _state = 1;
            }
        }
        return _state == 1;
    }

    public void SetValue(int aoi_id, float value)
    {
        bool play_anim = true;
        // A new id means a new owner, so its value shows at once instead of animating.
        if (_aoi_id != aoi_id)
        {
            _aoi_id = aoi_id;
            play_anim = false;
        }
        if (_value != value)
        {
            _value = value;
            PlayAnim(play_anim);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        PlayAnim(false);
    }

    private void PlayAnim(bool play_anim)
    {
        if (_value < 0)
        {
            _value = 0;
        }
        // Rises always snap; only a drop is animated.
        if (_cur_value < _value)
        {
            play_anim = false;
        }
        if (play_anim)
        {
            // A hit during a drain restarts from the partial value after a fresh delay.
            _start_value = _cur_value;
            _time_start = Time.time + delay;
        }
        else
        {
            _cur_value = _value;
        }
        UpdateUI();
    }

    void LateUpdate()
    {
        if (_cur_value == _value)
        {
            return;
        }

        float time = Time.time;
        // With duration 0.2, 0.1s after the delay the rate is 0.5 and the bar is halfway down; at
        // rate 1 Lerp returns _value exactly, which stops further updates.
        if (time > _time_start)
        {
            float dt = time - _time_start;
            float rate = Mathf.Clamp01(dt / duration);
            _cur_value = Mathf.Lerp(_start_value, _value, rate);
            UpdateUI();
        }
    }

    private void UpdateUI()
    {
        if (!InitComponents())
        {
            return;
        }

        CalculateBarValues(_value, _cur_value);

        var bar_values = s_bar_values;
        // 0
        for (int i = 0; i < 4; ++i)
        {
            var bar_value = bar_values[i];
            var image = _image_list[i];
            var slider = _slider_list[i];
            if (!bar_value.Valid)
            {
                image.enabled = false;
                continue;
            }

            // Slots 2 and 3 use the drain sprite; the settled layers cycle through _bar_list, so
            // with 5 sprites layer 6 reuses the sprite at index 1.
            Sprite sprite = i >= 2 ? _bar_anim : _bar_list[bar_value.index%_bar_list.Length];
            image.enabled = true;
            image.sprite = sprite;
            slider.SetValues(bar_value.left, bar_value.right);
        }
    }

    /// <summary>
    /// Example: target 2.3 shown as 3.5 gives slot 3 layer 3 at 0..0.5, slot 2 layer 2 at 0.3..1,
    /// slot 1 layer 2 at 0..0.3 and slot 0 the full layer 1.
    /// </summary>
    private static void CalculateBarValues(float value, float ani_value)
    {
        BarValue[] bar_values = s_bar_values;

        float ani_val = ani_value;
        int ani_val_floor = Mathf.FloorToInt(ani_val);
        float ani_val_floor_ratio = ani_val - ani_val_floor;
        
        float val = value;
        int val_floor = Mathf.FloorToInt(val);
        float val_floor_ratio = val - val_floor;

        if (ani_value > value)
        {
            if (ani_val_floor > val_floor)
            {
                // ֲֵͬ
                bar_values[3].Set(ani_val_floor, 0, ani_val_floor_ratio);
            }
            else if (ani_val_floor == val_floor)
            {
                bar_values[3].Set(ani_val_floor, val_floor_ratio, ani_val_floor_ratio);
            }

            int index = ani_val_floor - 1;
            if (index > val_floor)
            {
                bar_values[2].Set(index, 0, 1);
            }
            else if (index == val_floor)
            {
                bar_values[2].Set(index, val_floor_ratio, 1);
            }
            else
            {
                bar_values[2].Clear();
            }
        }
        else
        {
            bar_values[3].Clear();
            bar_values[2].Clear();
        }

        bar_values[1].Set(val_floor, 0, val_floor_ratio);

        // Below 1 this is -1, so slot 0 is hidden.
        int val_floor_prev = val_floor - 1;
        bar_values[0].Set(val_floor_prev, 0, 1);
    }

    /// <summary>
    /// Ids are taken before the references may be nulled, so LoadResource can rebuild them.
    /// </summary>
    public void ClearResource(IResourceSaver saver)
    {
        _bar_anim_id = saver.SpriteToId(_bar_anim);
        _bar_list_id = new string[_bar_list.Length];
        for (int i = 0; i < _bar_list.Length; ++i)
        {
            _bar_list_id[i] = saver.SpriteToId(_bar_list[i]);
        }

        if (saver.IsDoClear)
        {
            _bar_anim = null;
            for (int i = 0; i < _bar_list.Length; ++i)
            {
                _bar_list[i] = null;
            }
        }
    }

    public void LoadResource(IResourceLoader loader)
    {
        _bar_anim = loader.SpriteFromId(this, _bar_anim_id);
        _bar_list = new Sprite[_bar_list_id.Length];
        for (int i = 0; i < _bar_list_id.Length; ++i)
        {
            _bar_list[i] = loader.SpriteFromId(this, _bar_list_id[i]);
        }
    }

    /// <summary>
    /// Load reads these in the same order.
    /// </summary>
    public override void Save(IResourceSaverEx saver, BinaryWriter bw)
    {
        base.Save(saver, bw);
        saver.WriteSprite(_bar_anim);
        WriteSpriteList(saver, bw, _bar_list);
        bw.Write(duration);
        bw.Write(delay);
    }

    public override void Load(IResourceLoaderEx loader, BinaryReader br)
    {
        base.Load(loader, br);
        _bar_anim = loader.ReadSprite();
        _bar_list = ReadSpriteList(loader, br);
        duration = br.ReadSingle();
        delay = br.ReadSingle();
    }

    /// <summary>
    /// _state 0 forces a new child lookup, and _cur_value -1 makes the next PlayAnim snap.
    /// </summary>
    public override void Clear()
    {
        base.Clear();
        _state = 0;
        _image_list = null;
        _slider_list = null;
        _start_value = 0;
        _cur_value = -1;
        _time_start = 0;
        _aoi_id = 0;
    }
}
