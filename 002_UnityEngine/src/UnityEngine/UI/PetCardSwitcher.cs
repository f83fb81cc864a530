/*
 * Cross-fades between two PetCardRender children named "card 0" and "card 1". Each new texture
 * goes onto the card that was behind, which becomes the front card. The front card fades to alpha
 * 1 and the other fades to 0, at which point PetCardRender drops its texture. Awake must run
 * before the setters, since they use _front and _back.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    public class PetCardSwitcher : UIBehaviour
    {
        [SerializeField] float m_Speed = 1.0f;
        PetCardRender _front;
        PetCardRender _back;

        protected override void Awake()
        {
            base.Awake();
            var card1 = InitCard("card 0");
            var card2 = InitCard("card 1");
            // The later sibling is drawn on top, so it starts as the front card.
            if (card1.transform.GetSiblingIndex() < card2.transform.GetSiblingIndex())
            {
                _back = card1;
                _front = card2;
            }
            else
            {
                _back = card2;
                _front = card1;
            }
        }

        PetCardRender InitCard(string name)
        {
            var card = gameObject.GetOrCreateComponentInChild<PetCardRender>(name);
            // Each card is stretched to fill this object, so the two cards overlap exactly.
            card.AlignFullSize();
            var go = card.gameObject;
            if (!go.activeInHierarchy)
            {
                go.SetActive(true);
            }
            return card;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateAlphas();
        }

        public Texture texutre
        {
            get
            {
                return _front != null ? _front.texture : null;
            }
        }

        public void SetDynTexture(IDynTexture tex)
        {
            if (_front == null)
            {
                return;
            }
            // A texture with the same res_id as the one shown is ignored, so the fade does not
            // restart.
            if (_front.DynTexture != null && tex != null && _front.DynTexture.res_id == tex.res_id)
            {
                return;
            }
            SwapCards();
            _front.DynTexture = tex;
            UpdateAlphas();
        }

        public void SetTexture(Texture tex)
        {
            SwapCards();
            // SetTexture has no null check, so it needs Awake to have set the cards.
            _front.texture = tex;
            UpdateAlphas();
        }

        void UpdateAlphas()
        {
            _front.SetTargetAlpha(1, m_Speed);
            _back.SetTargetAlpha(0, m_Speed);
        }
        void SwapCards()
        {
            var temp = _back;
            _back = _front;
            _front = temp;
            // The old front moves to the first sibling, so it is drawn beneath the new front while
            // it fades out.
            _back.transform.SetAsFirstSibling();
        }
    }
}
