/*
 * Turns a laid-out Text vertex array into the extra geometry for inline faces and underlines.
 * Build stores the parser and manager and copies four positions per character into _pos_list,
 * shifted by toLocal, with face quads reshaped into squares. It then resets the underline list.
 * UpdateRender later reads those positions and the parser's tags, puts face quads and any
 * underline vertices into _render_vbo, and hands them to a renderer. Both stages index by
 * character, so character i owns entries 4i to 4i+3 of _pos_list. The static _cur_color and
 * _cur_uv are shared by every builder.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine.Sprites;

namespace UnityEngine.UI
{
    // 创建图文混排渲染所用数据
    public class RT_Builder {
        /// <summary>
        /// Set by Build. It is false when there is no tag list, no manager or no vertex, and in
        /// that case nothing else was rebuilt.
        /// </summary>
        bool _valid;
        RT_Parser _parser;
        IRichTextManager _mgr;

        EditorLogMini _log;
        List<Vector3> _pos_list;  //@ 保存VBO顶点位置列表, 每顶点对应一个Vector3
        List<UIVertex> _under_lines;  //@ 下划线顶点列表

        // 渲染缓冲
        List<UIVertex> _render_vbo;

        public RT_Builder() {
        }

        #region 外部访问接口
        public bool Valid { get { return _valid; } }
        public List<Vector3> PosList { get { return _pos_list; } }
        #endregion

        #region 内部接口
        // 输出调试信息
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void Dump (StringBuilder sb) {
            // Because of the Conditional attribute, calls to this method are kept only in builds
            // that define UNITY_EDITOR.
            sb.AppendFormat("RT_Builder, _valid:{0}\n", _valid);
            if (_under_lines != null) sb.AppendFormat("  _under_lines:{0}\n", _under_lines.Count);
            if (_render_vbo != null) sb.AppendFormat("  _render_vbo:{0}\n", _render_vbo.Count);
        }

        // 清空数据
        public void Clear () {
            // Empties the buffers but keeps them allocated for reuse; _valid, _parser and _mgr are
            // left as they were.
            if (_pos_list != null) _pos_list.Clear();
            if (_under_lines != null) _under_lines.Clear();
            if (_render_vbo != null) _render_vbo.Clear();
        }

        // 构建VBO
        public void Build (Text text, IRichTextManager mgr, Vector3 toLocal,
            RT_Parser parser, UIVertex[] vbo, EditorLogMini log) {
            
            List<RT_TagInfo> tag_list = parser.TagList;
            int cnt = vbo.Length;
            _log = log;
            // When this check fails, the previous _parser and _mgr are kept and PosList still
            // holds the previous build's positions.
            _valid = tag_list != null && tag_list.Count >= 0 && mgr != null && cnt > 0;
            if (!_valid) return;
            // _parser must be stored before GenPosList runs, because GenPosList reads the tag list
            // through it.
            _parser = parser;
            _mgr = mgr;
            GenPosList(vbo, toLocal);
            GenUnderLine(vbo);
            // The log is held only for the duration of one build.
            _log = null;
        }


        // 生成坐标列表
        private void GenPosList(UIVertex[] vbo, Vector3 toLocal) {
            // Copies the Text quads, four vertices per character, into _pos_list, then reshapes
            // the quads of face tags. The vbo length is expected to be a multiple of four.
            int cnt = vbo.Length;
            // 预先填充坐标
            if (_pos_list == null) {
                _pos_list = new List<Vector3>(cnt);
            } else {
                _pos_list.Clear();
                // Capacity only ever grows, so a reused list keeps its larger buffer.
                if (_pos_list.Capacity < cnt) _pos_list.Capacity = cnt;
            }

            for (int n = 0; n < cnt; n += 4) {
                Vector3 p0 = vbo[n].position;
                Vector3 p1 = vbo[n + 1].position;

                // 过滤不生效字符
                if (p0.x == p1.x) {
                    // A quad whose first two corners share x has zero width. All four of its slots
                    // get the untranslated p0, so every later character keeps its 4i index.
                    vbo[n].color.a = 0; //render_invisible
                    _pos_list.Add(p0);
                    _pos_list.Add(p0);
                    _pos_list.Add(p0);
                    _pos_list.Add(p0);
                } else {
                    // Visible corners are offset by toLocal before they are stored.
                    _pos_list.Add(p0 + toLocal);
                    _pos_list.Add(p1 + toLocal);
                    _pos_list.Add(vbo[n + 2].position + toLocal);
                    _pos_list.Add(vbo[n + 3].position + toLocal);

                }
            }

            List<RT_TagInfo> tag_list = _parser.TagList;
            // last_r holds the right edge of the previous face quad, so the pieces of a
            // multi-character face can be joined.
            float last_r = 0f;
            for (int iTag = 0; iTag < tag_list.Count; ++iTag) {
                RT_TagInfo info = tag_list[iTag];
                if (info.type == RT_TagType.Face) {
                    // A tag's character index times four gives its first vertex; for example,
                    // index 3 uses entries 12 to 15.
                    int p0 = info.index * 4;
                    // A face tag past the end of the vertices ends processing of every remaining
                    // tag.
                    if (p0 >= vbo.Length) return;

                    // This marks the placeholder glyph's quad with the same alpha-zero flag that
                    // hidden characters get.
                    vbo[p0].color.a = 0;  // render_invisible

                    // ++左上，右上，右下，左下
                    Vector3 tl = _pos_list[p0];

                    Vector3 tr = _pos_list[p0 + 1];
                    Vector3 br = _pos_list[p0 + 2];
                    Vector3 bl = _pos_list[p0 + 3];
                    // For a later piece of a split face (sub id above 0) that starts right of the
                    // previous piece, the left edge is pulled back to last_r so the two pieces
                    // touch.
                    if (info.face_sub_id > 0 && tl.x > last_r) {
                        tl.x = bl.x = last_r;
                    }
                    // The quad becomes a square as wide as the glyph. Its bottom drops by an
                    // eighth of that width and its top is set one width above the new bottom. For
                    // example, width 16 and bottom -20 give bottom -22 and top -6.
                    float face_w = tr.x - tl.x;
                    float h2 = face_w / 8f;

                    br.y = bl.y = br.y - h2;
                    tl.y = tr.y = br.y + face_w;
                    last_r = tr.x;

                    _pos_list[p0] = tl;
                    _pos_list[p0 + 1] = tr;
                    _pos_list[p0 + 2] = br;
                    _pos_list[p0 + 3] = bl;

                }
            }
        }

        /// <summary>
        /// Allocates the underline list on first use and empties it on later builds; UpdateRender
        /// appends whatever it holds.
        /// </summary>
        private void GenUnderLine(UIVertex[] vbo) {
            if (_under_lines == null) {
                _under_lines= new List<UIVertex>();
            } else {
                _under_lines.Clear();
            }
        }

        private void AddUnderLine(List<UIVertex> vbo, RT_TagInfo tag) {
            int p0 = tag.index;
            int p1 = tag.index + tag.display_text.Length;

            // 从p0-p1中查找不同行的文本位置
            for ( int i = p0; i < p1;  ) {               
                float x0 = _pos_list[i * 4].x;
                int ii = i+1;
                for ( ; ii < p1; ++ii) {
                    float x1 = _pos_list[ii * 4].x;
                    float right_x = _pos_list[ii * 4+1].x;
                    // 空格是可能跳过的
                    if (right_x == x1) continue;

                    if (x1 < x0) {
                        break;
                    }
                }
                AddUnderLine(vbo, i, ii - 1);  //从此行开始应用
                i = ii;
            }
        }

        // 添加一个下划线
        private void AddUnderLine(List<UIVertex> vbo, int id1, int id2) {
            int vert_id0 = id1 * 4;  // 四个顶点
            int vert_id1 = id2 * 4;

            float xx0 = _pos_list[vert_id0].x;   //for x
            float xx1 = _pos_list[vert_id1 + 1].x;  //右下脚

            float h = float.MaxValue;
            for (int n = vert_id0; n <= vert_id1; n += 4) {
                float t = _pos_list[n].y;
                float b = _pos_list[n + 3].y;   //我暂时直接让本字符最低行去下划线了
                if (b < t) {
                    if (b < h) h = b;
                }
            }

            float yy0 = h - 1;  //for y
            float yy1 = yy0 - 1;  //高度1

            UIVertex vert = UIVertex.simpleVert;
            Vector4 uv = _cur_uv;
            vert.color = _cur_color;
            // 左上
            vert.position = new Vector3(xx0, yy1, 0f);
            vert.uv0 = new Vector2(uv.x, uv.y);
            vbo.Add(vert);

            // 左下
            vert.position = new Vector3(xx0, yy0, 0f);
            vert.uv0 = new Vector2(uv.x, uv.w);
            vbo.Add(vert);
            
            // 右下
            vert.position = new Vector3(xx1, yy0, 0f);
            vert.uv0 = new Vector2(uv.z, uv.w);
            vbo.Add(vert);
           
            // 右上
            vert.position = new Vector3(xx1, yy1, 0f);
            vert.uv0 = new Vector2(uv.z, uv.y);
            vbo.Add(vert);
        }
        #endregion

        #region 渲染接口

        /// <summary>
        /// Builds a debug string of the builder's references. The lists print through their own
        /// ToString, so the output shows their types rather than their contents.
        /// </summary>
        public string DumpUpdateRender () {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("_parser:{0}", _parser);
            sb.AppendFormat("_mgr:{0}", _mgr);
            sb.AppendFormat("_under_lines:{0}", _under_lines);

            if (_parser != null) {
                List<RT_TagInfo> tag_list = _parser.TagList;
                sb.AppendFormat(", tag_list:{0}", tag_list);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds the render vertex list from the current tags and hands it to cr2 when present,
        /// otherwise to cr. It needs a prior valid Build, since it reads _parser, _mgr and
        /// _pos_list set there.
        /// </summary>
        public void UpdateRender (CanvasRenderer cr, IUIRenderer cr2, Material mat, EditorLogMini log) {
                if ( _render_vbo == null ) {
                    _render_vbo = new List<UIVertex>();
                } else {
                    _render_vbo.Clear();
                }

                List<RT_TagInfo> tag_list = _parser.TagList;
                float timeStart = _parser.TimeStart;

                Sprite sprite = null;
                // _cur_color is static, so this reset to white applies to every builder's next
                // fill.
                _cur_color = Color.white;
                for ( int n = 0; n < tag_list.Count; ++n ) {
                    RT_TagInfo info = tag_list[n];
                    if ( info.type == RT_TagType.Face ) {
                        Sprite s = _mgr.GetSprite(info.face_id, timeStart);
                        // A face whose sprite the manager cannot supply is skipped and gets no
                        // quad.
                        if (s == null) continue;

                        // Only the last sprite found is kept. Its texture is bound for the whole
                        // batch, so every face and underline quad is drawn from that one texture.
                        sprite = s;
                        FillTagToVBO(_render_vbo, info, s);
                    }
                }

                if ( _under_lines != null && _under_lines.Count > 0 ) {
                    _render_vbo.AddRange(_under_lines);

                    // The underline sprite is fetched only when no face supplied a texture.
                    if ( sprite == null )
                        sprite = _mgr.GetUnderLineSprite(_parser.HasAnim);  //@ 索引下划线图片
                }

                // With no sprite at all, the renderer is cleared instead of being given vertices.
                if (sprite != null) {
                        if (cr2 != null) {
                            cr2.SetMaterial(mat, sprite.texture);
                            cr2.SetVertices(_render_vbo);
                        } else {
                            cr.SetMaterial(mat, sprite.texture);
                            cr.SetVertices(_render_vbo);
                        }
                } else {
                    if (cr2!= null) {
                        cr2.Clear();
                    } else {
                        cr.Clear();
                    }
                }
        }


        /// <summary>
        /// Colour applied to each vertex that FillTagToVBO emits; it is static, so all builders
        /// share it.
        /// </summary>
        static Color32 _cur_color;
        static Vector4 _cur_uv;
        private void FillTagToVBO(List<UIVertex> vbo, RT_TagInfo tag, Sprite sprite) {
            UIVertex vert = UIVertex.simpleVert;
            // GetOuterUV gives the sprite's rectangle on its texture as (xMin, yMin, xMax, yMax).
            Vector4 uv = DataUtility.GetOuterUV(sprite);

            int p0 = tag.index * 4;  // 从此索引取顶点坐标
            int max = _pos_list.Count;
            // A tag whose quad lies beyond the stored positions emits nothing.
            if (p0 + 3 >= max) return;

            float L = uv.x;
            float T = uv.y;
            float R = uv.z;
            float B = uv.w;
            // A face that spans several characters draws one equal-width horizontal slice of the
            // sprite per character. For example, L 0, R 1, four characters and sub id 2 give v
            // 0.25 and the slice 0.5 to 0.75.
            if ( tag.face_char_num > 1 ) {
                // 做一个lerp
                float v = (R - L) / tag.face_char_num;
                L += tag.face_sub_id * v;
                R = L + v;
            }

            vert.color = _cur_color;
            // 填充左下顶点
            vert.position = _pos_list[p0 + 3];
            vert.uv0 = new Vector2(L, T);
            vbo.Add(vert);

            // 填充左上顶点
            vert.position = _pos_list[p0];
            vert.uv0 = new Vector2(L, B);
            vbo.Add(vert);

            // 填充右上顶点
            vert.position = _pos_list[p0 + 1];
            vert.uv0 = new Vector2(R, B);
            vbo.Add(vert);

            // 填充右下顶点
            vert.position = _pos_list[p0 + 2];
            vert.uv0 = new Vector2(R, T);
            vbo.Add(vert);
        }

        // 接口
        public static void ClearHiddenChars(UIVertex[] vbo) {
            // Applies the same zero-width test as GenPosList to any vertex array, without building
            // positions.
            for (int n = 0; n < vbo.Length; n += 4) {
                if (vbo[n].position.x == vbo[n + 1].position.x) { 
                    vbo[n].color.a = 0; //render_invisible
                }
            }
        }

        #endregion
    }



    /// <summary>
    /// Describes one parsed tag. index is the character whose quad the tag uses. For faces,
    /// face_char_num and face_sub_id choose which slice of the sprite this character draws.
    /// </summary>
    public class RT_TagInfo {
        // 类型
        public RT_TagType type;

        // 文本内容
        public string text;

        // 以下为表情类型使用
        public int face_id;   // 表情id
        public byte face_sub_id;  // 表情动画序列id
        public byte face_char_num;   // 占用字符数
       
        // link专有数据
        public string link_id;
        public string display_text;

        // 布局专用数据
        public int face_size; // 表情尺寸

        // 添加一个处理文本数据的位置
        public int index;  // 字符索引
    }
}
