/*
 * Event data for the UI: axis movement, a general UI event payload whose Reset clears every field,
 * drag offsets normalized to an item's size, and a position paired with an input flag.
 */
namespace UnityEngine.EventSystems
{
	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem eventSystem) : base(eventSystem)
		{
			//The raw (digital) value calculated from the Horizontal and Vertical axis.
			moveVector = Vector2.zero;
			//The direction calculated from the Horizontal and Vertical axis.
			moveDir = MoveDirection.None;
		}

		public Vector2 moveVector{ get; set; }

		public MoveDirection moveDir{ get; set; }
	}

    public class UIEventData : BaseEventData
    {
        public UIBehaviour item;
        public bool canceled;
        public PointerEventData pointerEventData;
        public string str1;
        public GameObject go1;
        public DragEventData drag_data;
        public object data; // custom data

        public UIEventData():base(null)
        {
        }

        /// <summary>
        /// Clears every added field after the base reset, so a reused instance keeps nothing from
        /// its previous event.
        /// </summary>
        public override void Reset()
        {
 	         base.Reset();
             item = null;
             canceled = false;
             pointerEventData = null;
             str1 = null;
             go1 = null;
             drag_data = null;
             data = null;
        }  
    }

    // for drag event
    public class DragEventData
    {
        public Vector2 size; // item size
        public Vector2 start_pos;
        public Vector2 cur_pos;
        public Vector2 delta;

        // get float [-1, -1, 1, 1] ,differ from width and height
        public Vector2 GetTotalDragRate()
        {
            return GetDragRate(cur_pos - start_pos);
        }

        public Vector2 GetDeltaDragRate()
        {
            return GetDragRate(delta);
        }

        /// <summary>
        /// Divides the offset by half the size, so dragging half the width or height gives 1. For
        /// example, size (200, 100) and offset (50, -50) give (0.5, -1). Results are not clamped,
        /// and a zero or negative size gives zero.
        /// </summary>
        private Vector2 GetDragRate(Vector2 offset)
        {
            if (size.x > 0 && size.y > 0 )
            {
                float x = offset.x / (size.x / 2);
                float y = offset.y / (size.y / 2);
                return new Vector2(x, y);
            }
            return Vector2.zero;
        }
    }

    // for panel drag bg
    public class CheckInputInfo
    {
        public Vector2 pos;
        public bool can_input;
    }
}
