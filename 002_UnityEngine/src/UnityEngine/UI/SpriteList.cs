using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Shows a list of sprites as a row of child Images, one per sprite, in list order. Children are
    /// reused by index and spare ones deactivated, as ArtNumber does with its digits.
    /// </summary>
    public class SpriteList : UIBehaviour
    {
        public void SetSpriteList(List<Sprite> list)
        {
            int count = list != null ? list.Count : 0;
            var root = transform;
            for (int i = 0; i < count; ++i)
            {
                Transform item;
                if (i < root.childCount)
                {
                    item = root.GetChild(i);
                }
                else
                {
                    item = new GameObject("item_" + i).AddComponent<RectTransform>();
                    item.SetParent(root, false);
                }

                var img = item.GetComponent<Image>();
                if (img == null)
                {
                    img = item.gameObject.AddComponent<Image>();
                    img.IsSpriteOverride = true;
                }
                item.gameObject.SetActive(true);
                img.sprite = list[i];
            }

            for (int i = count; i < root.childCount; ++i)
            {
                root.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
