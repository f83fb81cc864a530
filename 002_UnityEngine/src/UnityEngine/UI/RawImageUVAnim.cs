/*
 * Plays a sprite-sheet flipbook on a RawImage by moving its uvRect over a horz_count by vert_count
 * grid, in edit mode too. Each LateUpdate derives a frame from Time.time: frames play for
 * play_time, then a zero rect is shown for hide_time. The rect is written only when the frame
 * changes. Settings are clamped and cached lazily in CheckInit, which runs again after SetDirty or
 * Load.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.IO;

namespace UnityEngine.UI
{
    /// <summary>
    /// UV֡动画控制
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(RawImage))]
    public class RawImageUVAnim : UIBehaviour
    {
        public int horz_count = 3;
        public int vert_count = 3;
        public int frame_count = 9;
        public float play_time = 1.0f;
        public float hide_time = 0;

        private bool _has_init;
        private RawImage _img;
        private float _uv_width;
        private float _uv_height;
        private float _cycle_time;
        private int _last_frame_id;

        /// <summary>
        /// base on time
        /// </summary>
        private int CalculateFrameId()
        {
            // Example: play_time 1, hide_time 0.5, frame_count 9: at 1.95s the cycle time is 0.45,
            // giving frame 4; at 2.5s it is 1.0, so rate 1 returns -1.
            int frame_index = -1;

            float time = Time.time % _cycle_time;
            float rate = time / play_time;
            if (rate < 1)
            {
                frame_index = (int)(rate * frame_count);
            }
            return frame_index;
        }

        public void SetDirty()
        {
            _has_init = false;
        }

        void CheckInit()
        {
            if (_has_init)
            {
                return;
            }
            _has_init = true;

            if (horz_count < 1)
            {
                horz_count = 1;
            }
            if (vert_count < 1)
            {
                vert_count = 1;
            }
            if (play_time < 0.1f)
            {
                play_time = 0.1f;
            }

            _img = GetComponent<RawImage>();
            _uv_width = 1.0f / horz_count;
            _uv_height = 1.0f / vert_count;
            _cycle_time = play_time + hide_time;
            // -2 matches no frame, including the hidden -1, so the first LateUpdate always writes
            // the rect.
            _last_frame_id = -2;
        }


        void LateUpdate()
        {
            CheckInit();

            int id = CalculateFrameId();
            if (id == _last_frame_id)
            {
                return;
            }

            _last_frame_id = id;

            Rect rect;
            if (id >= 0)
            {
                // 从左上角开始
                int horz_id = id % horz_count;
                int vert_id = id / horz_count;
                // UV y runs upward, so rows counted from the top are flipped: in a 3x3 sheet frame
                // 0 maps to (0, 2/3) and frame 4 to (1/3, 1/3).
                vert_id = vert_count - vert_id - 1;

                float xMin = _uv_width * horz_id;
                float yMin = _uv_height * vert_id;
                rect = new Rect(xMin, yMin, _uv_width, _uv_height);
            }
            else
            {
                rect = new Rect(0, 0, 0, 0);
            }

            _img.uvRect = rect;
        }

        public override void Load(IResourceLoaderEx loader, BinaryReader br)
        {
            base.Load(loader, br);
            horz_count = br.ReadInt32();
            vert_count = br.ReadInt32();
            frame_count = br.ReadInt32();
            play_time = br.ReadSingle();
            hide_time = br.ReadSingle();
            // Makes CheckInit recompute with the loaded values.
            _has_init = false;
        }

        public override void Save(IResourceSaverEx saver, BinaryWriter bw)
        {
            base.Save(saver, bw);
            bw.Write(horz_count);
            bw.Write(vert_count);
            bw.Write(frame_count);
            bw.Write(play_time);
            bw.Write(hide_time);
        }

        public override void Clear()
        {
            base.Clear();
            _img = null;
        }
    }
}
