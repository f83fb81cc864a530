/*
 * Holds one set of scene lighting, sky, fog and effect settings, tagged with a weather type and an
 * hour, and serializable so Unity can edit and save it. CopyFrom fills an existing instance from
 * another, giving it its own SunLightTexItem and its own extension arrays rather than sharing the
 * seed's.
 */
using UnityEngine;

namespace belnotix
{
    [System.Serializable]
    public class SceneWeatherItem
    {
        public WeatherType type;

        /// <summary>
        /// The Range attributes here and below only bound the Inspector slider; values assigned
        /// from code are not clamped, so hour can still hold a number outside 0 to 23.
        /// </summary>
        [Range(0, 23)]
        public int hour;

        // light
        public Color ambient_light;

        public Color direct_light;

        [Range(0, 8)]
        public float direct_intensity;

        // sky
        public bool sky_has_star;

        public Color sky_color_above;

        public Color sky_color_below;

        public Color sky_cloud_color;

        [Range(0, 1)]
        public float sky_speed = 0;

        [Range(0, 1)]
        public float sky_emptiness = 0;

        [Range(0, 1)]
        public float sky_sharpness = 0;

        // fog
        public bool fog_open = true;

        public Color fog_color;

        public FogMode fog_mode = FogMode.Linear;

        public float fog_start_dist;

        public float fog_end_dist;

        // far hill
        public Color far_hill_color;

        // world的光照纹理采样半径
        public float point_tex_range = 1;

        // 是否具有窗户灯光
        public bool has_window_light;

        // 是否具有point点光源
        public bool has_point_light;

        // 是否具有树木灯光
        public bool has_tree_light;

        // 是否具有月亮
        public bool has_moon;

        // 物件光照贴图中，每个队伍占据的长宽大小范围，若火堆数过度超出，则按照缩放比来计算
        public float bonfire_tex_range = 1;

        // 火堆物件的光照贴图颜色和世界色的混合色
        public Color bonfiretex_mix_color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        // 阳光的光照的映射求交
        public SunLightTexItem sun_light_tex;

        // 扩展参数，后续在color列表中补偿颜色种类
        public Color[] ext_colors;

        // 扩展参数，后续在float列表中补偿参数种类
        public float[] ext_floats;

        /// <summary>
        /// Copies all fields from seed; seed and both of its extension arrays must be non-null,
        /// because their Length is read.
        /// </summary>
        public void CopyFrom(SceneWeatherItem seed)
        {
            this.type = seed.type;
            this.hour = seed.hour;

            this.ambient_light = seed.ambient_light;
            this.direct_light = seed.direct_light;
            this.direct_intensity = seed.direct_intensity;

            this.sky_has_star = seed.sky_has_star;
            this.sky_color_above = seed.sky_color_above;
            this.sky_color_below = seed.sky_color_below;
            this.sky_cloud_color = seed.sky_cloud_color;
            this.sky_speed = seed.sky_speed;
            this.sky_emptiness = seed.sky_emptiness;
            this.sky_sharpness = seed.sky_sharpness;

            this.fog_open = seed.fog_open;
            this.fog_color = seed.fog_color;
            this.fog_mode = seed.fog_mode;
            this.fog_start_dist = seed.fog_start_dist;
            this.fog_end_dist = seed.fog_end_dist;
            this.far_hill_color = seed.far_hill_color;

            this.has_window_light = seed.has_window_light;
            this.has_point_light = seed.has_point_light;
            this.has_tree_light = seed.has_tree_light;
            this.has_moon = seed.has_moon;

            // A fresh SunLightTexItem is created and filled instead of assigning the seed's
            // reference, so this item does not share that object with seed.
            this.sun_light_tex = new SunLightTexItem();
            this.sun_light_tex.CopyFrom(seed.sun_light_tex);

            this.point_tex_range = seed.point_tex_range;
            this.bonfire_tex_range = seed.bonfire_tex_range;
            this.bonfiretex_mix_color = seed.bonfiretex_mix_color;

            // The array is replaced with one of the seed's length, so a seed with 3 colors leaves
            // exactly 3 here whatever length was present before; Color is a struct, so each
            // element is copied by value.
            this.ext_colors = new Color[seed.ext_colors.Length];
            for(int i = 0;i < seed.ext_colors.Length;i++)
            {
                this.ext_colors[i] = seed.ext_colors[i];
            }

            // Same per-element copy for the floats; an empty seed array yields an empty, non-null
            // array here.
            this.ext_floats = new float[seed.ext_floats.Length];
            for(int i = 0;i < seed.ext_floats.Length;i++)
            {
                this.ext_floats[i] = seed.ext_floats[i];
            }
        }
    }
}
