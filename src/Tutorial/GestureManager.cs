/*
 * Keeps at most one tutorial gesture prefab instance as a child of this object. Creating a gesture
 * removes the previous one, and IsGestureOnScene reports whether an instance is still alive.
 */
using UnityEngine;

namespace Tutorial
{
    public class GestureManager : MonoBehaviour
    {
        [SerializeField] private GameObject _swipeGesturePref;
        [SerializeField] private GameObject _moveGesturePref;
        [SerializeField] private GameObject _buttonGesturePref;
        private GameObject _actualGesture;

        /// <summary>
        /// The new instance is placed at localPosition in this object's space.
        /// </summary>
        public void CreateGesture(GestureType type, Vector3 localPosition)
        {
            DeleteGesture();

            switch (type)
            {
                case GestureType.Swipe:
                    _actualGesture = Instantiate(_swipeGesturePref);
                    break;
                case GestureType.Move:
                    _actualGesture = Instantiate(_moveGesturePref);
                    break;
                case GestureType.Button:
                    _actualGesture = Instantiate(_buttonGesturePref);
                    break;
            }

            _actualGesture.transform.SetParent(transform);
            _actualGesture.transform.localPosition = localPosition;
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame and the field is not cleared, so
        /// IsGestureOnScene still returns true until then. After that, Unity's null check on the
        /// destroyed object makes it return false.
        /// </summary>
        public void DeleteGesture()
        {
            if (_actualGesture != null)
            {
                Destroy(_actualGesture);
            }
        }

        public bool IsGestureOnScene()
        {
            return _actualGesture != null;
        }

        public enum GestureType
        {
            Swipe,
            Move,
            Button
        }
    }
}
