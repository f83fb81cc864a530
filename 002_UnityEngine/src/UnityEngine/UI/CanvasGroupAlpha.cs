/*
 * Fades a CanvasGroup in or out at a constant rate. PlayEffect sets the target alpha, activates
 * the object when showing, and enables this component only when animating. Update then moves alpha
 * toward the target each frame. Once the target is reached, it disables itself and deactivates the
 * object if alpha ended at 0.
 */
using UnityEngine;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasGroup))]
	public class CanvasGroupAlpha : MonoBehaviour
	{
		CanvasGroup _group;

		float _cur_alpha;

		float _want_alpha;

		float _speed;

		void Awake()
		{
			CheckGroup();
		}

		void CheckGroup()
		{
			if (_group == null)
			{
				_group = this.gameObject.GetComponent<CanvasGroup>();
				_cur_alpha = _group.alpha;
			}
		}
		void Update()
		{
			if (_cur_alpha != _want_alpha)
			{
				// Example: speed 8 at 60 fps steps about 0.13 per frame, so a full fade takes
				// about 8 frames. The clamps below stop overshoot.
				float delta = Time.deltaTime * _speed;
				if (_want_alpha > _cur_alpha)
				{
					_cur_alpha += delta;
					if (_cur_alpha > _want_alpha)
					{
						_cur_alpha = _want_alpha;
					}
				}
				else
				{
					_cur_alpha -= delta;
					if (_cur_alpha < _want_alpha)
					{
						_cur_alpha = _want_alpha;
					}
				}
				_group.alpha = _cur_alpha;
			}
			else
			{
				this.enabled = false;
				_group.alpha = _cur_alpha;
				if (_cur_alpha == 0)
				{
					this.gameObject.SetActive(false);
				}
			}
		}

		public void PlayEffect(bool active, bool play_anim, float speed = 8.0f)
		{
			CheckGroup();

			bool anim = false;
			_speed = speed;

			if (active)
			{
				_want_alpha = 1;
				this.gameObject.SetActive(true);
				// When animating in, _cur_alpha keeps its previous value, for example 0 after a
				// hide, so the fade starts from there.
				if (play_anim)
				{
					gameObject.SetActive(true);
					anim = true;
				}
				else
				{
					gameObject.SetActive(true);
				}
			}
			else
			{
				_want_alpha = 0;
				if (play_anim && gameObject.activeInHierarchy)
				{
					anim = true;
				}
				else
				{
					gameObject.SetActive(false);
				}
			}

			if (!anim)
			{
				// Without animation, alpha jumps straight to the target.
				_group.alpha = _cur_alpha = _want_alpha;
			}
			this.enabled = anim;
		}
	}
}
