/*
 * Rearranges the glyph quads a Text component produces, mostly by shifting their x positions.
 * OnEnable registers this component with its Text, which passes its vertex array, four vertices
 * per character, to ModifyVertices. AvgSpace spreads visible characters evenly across the rect.
 * SameTabSize treats tab, '|' and line break as column separators: it lines up each column's end
 * across rows, then places each cell's characters according to m_ColumnInfos. The static buffers
 * are scratch space shared by all instances and reused on every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Text))]
    [AddComponentMenu("UI/Layout/Text Align Modifier")]
    public class TextAlignModifier : BaseVertexEffect
    {
        /// <summary>
        /// AvgSpace places gaps only between characters, while AvgSpaceEdge also puts gaps before
        /// the first and after the last. SameTabSize aligns columns instead.
        /// </summary>
        public enum TextAlignMode
        {
            AvgSpace,
            AvgSpaceEdge,
            SameTabSize,
        }

        /// <summary>
        /// A width above zero fixes the column's extent instead of taking the widest row.
        /// </summary>
        [Serializable]
        public class ColumnInfo
        {
            public int width;
            public ColumnAlignMode align = ColumnAlignMode.Left;
        }

        public enum ColumnAlignMode
        {
            Left,
            Center,
            Right,
            AvgSpace,
            AvgSpaceEdge,
        }

        [SerializeField]
        TextAlignMode m_TextAlignMode = TextAlignMode.AvgSpace;
        public TextAlignMode textAlignMode { get { return m_TextAlignMode; } set { if (SetPropertyUtility.SetStruct(ref m_TextAlignMode, value)) SetGraphicVerticesDirty(); } }

        [SerializeField]
        ColumnInfo[] m_ColumnInfos;
        /// <summary>
        /// Extra offset per column index, applied in AlignColumun: column n moves right by n times
        /// this value.
        /// </summary>
        [SerializeField]
        float m_TabSpace = 2;

        /// <summary>
        /// Initial sizes of the scratch buffers, which grow past these when a text needs more.
        /// </summary>
        const int MAX_ROW = 256;
        const int MAX_COL = 32;

        /// <summary>
        /// Per-character widths from the last CalculateCharSize call. s_num_visible_char is written
        /// by that same call and read right after it by AlignAvgSpace.
        /// </summary>
        static float[] s_charSizeArr = new float[MAX_ROW];
        static char[] s_charArr = new char[MAX_ROW];
        /// <summary>
        /// Holds the left x of each separator, by row and column, for the text currently being
        /// aligned.
        /// </summary>
        static float[,] s_tabPos = new float[MAX_ROW, MAX_COL];
        static int s_num_visible_char;

        public override int order
        {
            get { return -1; }
        }

        public override void ModifyVertices(VertexBuff verts)
        {
            // 现在使用手写的ModifyVertices
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            GetComponent<Text>().SetModifier(this);
        }

        /// <summary>
        /// The last quad in the array is left out of the character count, and SameTabSize treats it
        /// as the closing line break. With fewer than two quads, the vertices stay unchanged.
        /// </summary>
        public void ModifyVertices(UIVertex[] verts)
        {
            if (!enabled)
                return;

            int len = verts.Length;
            int num_char = len / 4 - 1;
            if (num_char <= 0)
                return;

            switch (m_TextAlignMode)
            {
                case TextAlignMode.AvgSpace:
                    AlignAvgSpace(verts, num_char, false);
                    break;

                case TextAlignMode.AvgSpaceEdge:
                    AlignAvgSpace(verts, num_char, true);
                    break;

                case TextAlignMode.SameTabSize:
                    AlignSameTabSize(verts, num_char);
                    break;
            }
        }

        void AlignAvgSpace(UIVertex[] verts, int num_char, bool has_edge)
        {
            var rt = state.rectTransform;
            Rect rc = rt.rect;
            AlignAvgSpace(verts, has_edge, 0, num_char, rc.xMin, rc.xMax);
        }

        /// <summary>
        /// Spreads the visible characters of [idx1, idx2) from left to right with equal gaps,
        /// moving each whole quad. Nothing moves when the characters already fill or overflow the
        /// width. For width 100 and three visible characters totalling 40, without edges the two
        /// gaps are 30 and the first character sits at left. With edges, the four gaps are 15 and
        /// the first character starts at left + 15.
        /// </summary>
        void AlignAvgSpace(UIVertex[] verts, bool has_edge, int idx1, int idx2, float left, float right)
        {
            float rc_width = right - left;
            // Must run first, since it fills s_charSizeArr and s_num_visible_char, which are used
            // below.
            float num_char_width = CalculateCharSize(verts, idx1, idx2);
            float sum_space_width = rc_width - num_char_width;   //所有的可用空间
            if (sum_space_width <= 0)
                return;

            int num_visible_char = s_num_visible_char;
            if (num_visible_char <= 0)
                return;

            // A lone character would have zero gaps between characters, so it gets one gap on each
            // side instead, which centres it.
            if (num_visible_char == 1)    //只有一个有效字符
                has_edge = true;

            int num_flow;
            float flow_width;
            float x = left;
            if (has_edge)
            {
                num_flow = num_visible_char + 1;
                flow_width = sum_space_width / num_flow;
                x += flow_width;
            }
            else
            {
                num_flow = num_visible_char - 1;
                flow_width = sum_space_width / num_flow;
            }

            for (int i = idx1; i < idx2; ++i)
            {
                float char_width = s_charSizeArr[i - idx1];
                // Zero-width characters are neither moved nor counted, so their quads stay where
                // the Text put them.
                if (char_width > 0)     // 无效字符
                {
                    SetCharPos(verts, i, x);
                    x += char_width + flow_width;
                }
            }
        }

        void AlignSameTabSize(UIVertex[] verts, int num_char)
        {
            Text text = graphic as Text;
            string str = text.DisplayText;
            // The Text's DisplayText must have one character per counted quad. Otherwise an error
            // is logged and the vertices are left as generated.
            if (num_char != str.Length)
            {
                Log.LogError("num char != text_len , num_char:" + num_char + ", str_len:" + str.Length + ", str:" + str + ", path:" + ugui_ext.GetPath(gameObject));
                return;
            }

            // 要拉取末尾的特殊字符（\n）
            ++num_char;
            // s_charArr grows to the next power of two only when the text plus its added line
            // break does not fit.
            if (num_char > s_charArr.Length)
            {
                int len = Mathf.NextPowerOfTwo(num_char);
                s_charArr = new char[len];
            }
            str.CopyTo(0, s_charArr, 0, num_char - 1);
            s_charArr[num_char - 1] = '\n';     //末尾添加换行符，方便以后处理

            // The table starts at MAX_ROW by MAX_COL and grows to the text's rows and columns; every
            // cell is reset so earlier text leaves nothing behind.
            int num_row = 0, num_col = 0;
            // Counts rows as line breaks and columns as the most separators on any one row, which
            // sizes s_tabPos.
            for (int i = 0, n = 0; i < num_char; ++i)
            {
                char ch = s_charArr[i];
                if (ch == '\t' || ch == '|' || ch == '\n')
                    num_col = Math.Max(num_col, ++n);
                if (ch == '\n')
                {
                    n = 0;
                    ++num_row;
                }
            }
            if (num_row > s_tabPos.GetLength(0) || num_col > s_tabPos.GetLength(1))
                s_tabPos = new float[Math.Max(num_row, MAX_ROW), Math.Max(num_col, MAX_COL)];
            for (int i = 0; i < s_tabPos.GetLength(0); ++i)
            {
                for (int j = 0; j < s_tabPos.GetLength(1); ++j)
                    s_tabPos[i, j] = float.MinValue;
            }
            int len_col = 0;           //记录列的个数
            int len_row = 0;          //记录行的个数
            // Records the left x of each separator quad. Rows with fewer separators keep
            // float.MinValue in their remaining cells.
            for (int i = 0, len_line = 0; i < num_char; ++i)
            {
                char ch = s_charArr[i];
                if (ch == '\t' || ch == '|' || ch == '\n')
                {
                    float left = verts[i * 4].position.x;
                    s_tabPos[len_row, len_line] = left;

                    ++len_line;
                    if (len_line > len_col)
                        len_col = len_line;

                    if (ch == '\n')
                    {
                        len_line = 0;
                        ++len_row;
                    }
                }
            }

            // 每一列中统一最长的那个长度
            var rt = state.rectTransform;
            Rect rc = rt.rect;
            float pos = rc.xMin;
            // For each column, finds one x for its separator on every row: either the previous
            // column's end plus the configured width, or that column's furthest separator across
            // rows. Moving a row's separator also shifts all of that row's later separators by the
            // same delta, so they keep their distance. For column-0 separators at 40 and 55,
            // new_pos is 55 and the first row's separators shift right by 15.
            for (int col = 0; col < len_col; ++col)
            {
                float new_pos = pos;

                ColumnInfo col_info = ArrayUtils.SafeGet(m_ColumnInfos, col);
                if (col_info != null && col_info.width > 0)           //有最小列的请求
                {
                    new_pos = pos + col_info.width;
                }
                else    // 没有最小列的请求
                {
                    for (int row = 0; row < len_row; ++row)
                    {
                        float tmp_pos = s_tabPos[row, col];
                        if (tmp_pos > new_pos)
                            new_pos = tmp_pos;
                    }
                }

                for (int row = 0; row < len_row; ++row)
                {
                    float old_pos = s_tabPos[row, col];
                    float delta = new_pos - old_pos;                 // 缩小统一长度，让左右文字靠齐
                    // A row with fewer columns has no cell here to move.
                    if (delta != 0 && old_pos != float.MinValue)
                    {
                        for (int i = col; i < len_col; ++i)
                            s_tabPos[row, i] += delta;
                    }
                }

                // A column never ends left of the previous one, since new_pos starts at pos and a
                // configured width must be positive to be used.
                pos = new_pos;
            }

            {
                int idx1 = 0;
                pos = rc.xMin;
                // Walks the text again and aligns each cell, the characters between two
                // separators. Each cell goes within the span from the previous separator's new
                // position to this one's; j is the row and col the column.
                for (int i = 0, col = 0, j = 0; i < num_char; ++i)
                {
                    char ch = s_charArr[i];
                    if (ch == '\t' || ch == '|' || ch == '\n')
                    {
                        float max_right = s_tabPos[j, col];

                        AlignColumun(verts, j, col, idx1, i, pos, max_right); // 因为i是\t，所以不需要加1

                        idx1 = i + 1;
                        pos = max_right;

                        ++col;                  // 下一列
                                                // 是换行符，需要再换到下一行
                        if (ch == '\n')
                        {
                            col = 0;
                            pos = rc.xMin;
                            ++j;
                        }
                        else if (ch == '|')   //分隔符
                        {
                            // Copies vertex 0 over the other three vertices of the '|' quad, so
                            // the quad has no area and draws nothing.
                            int i4 = i * 4;
                            UIVertex uiv = verts[i4];
                            for (int k = 1; k < 4; ++k)
                            {//除第一个四边形外，其余的顶点设置为当前字符的位置，便于该区域单击响应
                                verts[i4 + k] = uiv;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Column settings come from m_ColumnInfos by column index, with Left alignment for columns
        /// that have no entry. Both bounds move right by m_TabSpace times the column index: with
        /// m_TabSpace 2, column 3 shifts by 6.
        /// </summary>
        void AlignColumun(UIVertex[] verts, int line_id, int tab_idx, int idx1, int idx2, float left, float right)
        {
            if (idx1 >= idx2)   // 没有任何字符
                return;

            ColumnAlignMode align_mode = ColumnAlignMode.Left;
            ColumnInfo col_info = ArrayUtils.SafeGet(m_ColumnInfos, tab_idx);
            if (col_info != null)
                align_mode = col_info.align;

            float delta = m_TabSpace * tab_idx;         // tab列之间的间距
            left += delta;
            right += delta;
            switch (align_mode)
            {
                case ColumnAlignMode.Left:
                    AlignColumun(verts, idx1, idx2, left, right, 0);
                    break;

                case ColumnAlignMode.Center:
                    AlignColumun(verts, idx1, idx2, left, right, 0.5f);
                    break;

                case ColumnAlignMode.Right:
                    AlignColumun(verts, idx1, idx2, left, right, 1);
                    break;

                case ColumnAlignMode.AvgSpace:
                    AlignAvgSpace(verts, false, idx1, idx2, left, right);
                    break;

                case ColumnAlignMode.AvgSpaceEdge:
                    AlignAvgSpace(verts, true, idx1, idx2, left, right);
                    break;
            }
        }

        /// <summary>
        /// skip_rate 0, 0.5 and 1 put the cell's free space all on the right, split evenly, or all
        /// on the left. The cell's quads move together by one delta. For a cell 30 wide in the span
        /// 100 to 160, centring gives free space 30 and a left edge at 115. If the cell is wider
        /// than the span, its left edge goes to left.
        /// </summary>
        void AlignColumun(UIVertex[] verts, int idx1, int idx2, float left, float right, float skip_rate)
        {
            float rc_width = right - left;

            float border_size = CalculateBorderSize(verts, idx1, idx2);
            float sum_space_width = rc_width - border_size;        //所有的可用空间
            if (sum_space_width < 0)
                sum_space_width = 0;

            float skip_width = sum_space_width * skip_rate;
            float expect_left = left + skip_width;
            float left_cur = verts[idx1 * 4].position.x;
            float delta = expect_left - left_cur;

            int i1 = idx1 * 4;
            int i2 = idx2 * 4;
            for (int i = i1; i < i2; ++i)
                verts[i].position.x += delta;
        }

        /// <summary>
        /// Measures from vertex 0 (the left edge) of the first character to vertex 1 (the right
        /// edge) of the last character in [idx1, idx2).
        /// </summary>
        static float CalculateBorderSize(UIVertex[] verts, int idx1, int idx2)
        {
            float left = verts[idx1 * 4].position.x;
            float right = verts[idx2 * 4 - 3].position.x;
            return right - left;
        }

        /// <returns>所有字符的总宽度</returns>
        static float CalculateCharSize(UIVertex[] verts, int idx1, int idx2)
        {
            // Each width is vertex 1 x minus vertex 0 x. The buffer grows to the next power of two
            // when the range is longer than it.
            int len = idx2 - idx1;
            if (len > s_charSizeArr.Length)
            {
                int tmp_len = Mathf.NextPowerOfTwo(len);
                s_charSizeArr = new float[tmp_len];
            }

            // 获取每一个有效字符的宽度
            s_num_visible_char = 0;

            float num_char_width = 0;
            for (int i = idx1; i < idx2; ++i)
            {
                int idx = i * 4;

                float left = verts[idx].position.x;
                float right = verts[idx + 1].position.x;
                float width = right - left;
                s_charSizeArr[i - idx1] = width;
                num_char_width += width;
                if (width > 0)
                    ++s_num_visible_char;
            }

            return num_char_width;
        }

        /// <summary>
        /// Moves one character's four vertices so its left edge sits at pos, keeping its width.
        /// </summary>
        static void SetCharPos(UIVertex[] verts, int idx, float pos)
        {
            int i1 = idx * 4;
            int i2 = i1 + 4;

            float delta = pos - verts[i1].position.x;
            for (int i = i1; i < i2; ++i)
                verts[i].position.x += delta;
        }

        /// <summary>
        /// Layout: a mode byte, a column-count byte, then per column an align byte and a UInt16
        /// width, then the tab space as a float. Load reads the same order.
        /// </summary>
        public override void Save(IResourceSaverEx saver, BinaryWriter bw)
        {
            base.Save(saver, bw);

            bw.Write((byte)m_TextAlignMode);
            int len = (m_ColumnInfos != null) ? m_ColumnInfos.Length : 0;
            bw.Write((byte)len);
            for (int i = 0; i < len; ++i)
            {
                var col_info = m_ColumnInfos[i];
                bw.Write((byte)col_info.align);
                bw.Write((UInt16)col_info.width);
            }

            bw.Write(m_TabSpace);
        }

        public override void Load(IResourceLoaderEx loader, BinaryReader br)
        {
            base.Load(loader, br);

            m_TextAlignMode = (TextAlignMode)br.ReadByte();
            byte len = br.ReadByte();
            // A new array is allocated even when the count is zero, so m_ColumnInfos is non-null
            // after loading.
            m_ColumnInfos = new ColumnInfo[len];
            for (int i = 0; i < len; ++i)
            {
                m_ColumnInfos[i] = new ColumnInfo
                {
                    align = (ColumnAlignMode)br.ReadByte(),
                    width = br.ReadUInt16(),
                };
            }

            m_TabSpace = br.ReadSingle();
        }

        public override void Clear()
        {
            base.Clear();
        }
    }
}
