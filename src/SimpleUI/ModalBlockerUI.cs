/*
 * Places a highlighted hole over a chosen RectTransform and feeds the blocker's material the
 * circle it should leave visible. Awake caches the Image material, the parent canvas scale factor
 * and the hole's original size, so it must run before ActivateHole. The hole object is moved and
 * scaled in canvas space. Its position is then converted to pixels relative to the screen centre
 * for the shader.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class ModalBlockerUI : MonoBehaviour
    {
        [SerializeField]
        private GameObject _hole;
        private Rect _holeRect;
        private RectTransform _holeRectTransform;
        private float _defaultRadius;

        [SerializeField]
        private Material _mat;
        private float _scaleFactor;

        
        private void Awake()
        {
            _mat = GetComponent<Image>().material;
            _scaleFactor = GetComponentInParent<Canvas>().scaleFactor;
            _holeRectTransform = _hole.GetComponent<RectTransform>();
            _holeRect = _hole.GetComponent<RectTransform>().rect;
            // Reference size for the hole's scale; for example, a 100x100 hole gives 100.
            _defaultRadius = Mathf.Max(_holeRect.width, _holeRect.height);
        }

        public void ActivateHole(RectTransform rectTransform, float modalblockKoeff=1.0f)
        {
            // The hole is scaled by the target's smaller side, while the shader radius uses its
            // larger side. For example, a 200x80 target over a 100x100 hole gives scale 0.8 and,
            // with koeff 1, a _Radius of 200.
            ActivateHole(rectTransform, GetRectCenterWorldSpace(rectTransform), Mathf.Min(rectTransform.rect.width, rectTransform.rect.height), modalblockKoeff);
        }

        void ActivateHole(RectTransform rectTr, Vector3 pos, float radius, float modalBlockKoeff)
        {
            _hole.SetActive(true);
            _hole.transform.position = pos;
            _hole.transform.localScale = Vector3.one * radius / _defaultRadius;

            _mat.SetFloat("_Radius", Mathf.Max(rectTr.rect.width, rectTr.rect.height) * modalBlockKoeff);
            _mat.SetFloat("_ToAlphaLength", Mathf.Max(rectTr.rect.width, rectTr.rect.height) * modalBlockKoeff);
            // Must come after the position change above, because the centre is read back from the
            // moved hole.
            _mat.SetVector("_CenterPos", RectTransformToScreenSpace(_holeRectTransform));
        }

        public void DeactivateHole()
        {
            _hole.SetActive(false);
        }

        public Vector3 GetRectCenterWorldSpace(RectTransform rectTransform)
        {
            return rectTransform.transform.position + (Vector3)rectTransform.rect.center * _scaleFactor;
        }

        /// <summary>
        /// Example: on a 1920x1080 screen with scale factor 2, a position of (1160, 540) becomes
        /// (100, 0).
        /// </summary>
        public Vector2 RectTransformToScreenSpace(RectTransform rectTransform)
        {
            Vector2 pos = rectTransform.position;
            pos.x -= Screen.width/2f;
            pos.y -= Screen.height/2f;
            pos /= _scaleFactor;
            return pos;
        }
        
        /// <summary>
        /// Computes the same value as RectTransformToScreenSpace.
        /// </summary>
        public Vector2 GetRectCenterWorldSpace2(RectTransform rectTransform)
        {
            Vector2 pos = rectTransform.transform.position;
            pos.x -= Screen.width/2f;
            pos.y -= Screen.height/2f;
            pos /= _scaleFactor;
            return pos;
        }
        
    }
}
