/*
 * Slides a UI panel between a hide and a show anchored position along a three-point curve and
 * fades an optional background tint with it. ShowWindow and DisableWindow only set the state and
 * reset the timer. Update then moves the timer forward each frame until it passes _estimatedTime,
 * and places the panel with GetPoint over the forward or reversed points. Start builds both point
 * arrays and puts the panel at HidePos. When a hide reaches HidePos, the object is deactivated or
 * destroyed according to the settings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopUp : MonoBehaviour
{
    [SerializeField] PoUpSettings _popUpSettings;
    private Vector2[] _points;
    private Vector2[] _reversePoints;
    /// <summary>
    /// Length of one show or hide in seconds; GetPoint and the tint both use _time divided by this
    /// as the blend factor.
    /// </summary>
    private float _estimatedTime = 0.2f;
    /// <summary>
    /// Starts above _estimatedTime, so Update does nothing until ShowWindow or DisableWindow sets
    /// it to zero.
    /// </summary>
    private float _time = 0.5f;
    private PopUpState _state = PopUpState.Hide;

    [Serializable]
    class PoUpSettings
    {
        public RectTransform PanelToMove;
        public Image BackgroundImage;
        public bool DestroyAtEnd;
        public bool DisableAtEnd;
        public Vector2 ShowPos;
        public Vector2 HidePos;
        public Vector2 BetweenPos;
    }

    enum PopUpState
    {
        Show,
        Hide
    }

    /// <summary>
    /// With both flags cleared, the end of a hide leaves the object active and alive.
    /// </summary>
    public void DontDestroyOrDisable()
    {
        _popUpSettings.DestroyAtEnd = false;
        _popUpSettings.DisableAtEnd = false;
    }

    protected virtual void Start()
    {
        if (_popUpSettings.PanelToMove == null)
        {
            Debug.LogError($"Panel To PopUp menu name {transform.name} do not set");
            return;
        }
        _points = new Vector2[]
        {
            _popUpSettings.HidePos,
            _popUpSettings.BetweenPos,
            _popUpSettings.ShowPos,
        };

        // The same points in reverse order, so a hide plays the show curve backwards and ends at
        // HidePos.
        _reversePoints = new Vector2[]
        {
            _points[2], _points[1], _points[0]
        };

        _popUpSettings.PanelToMove.anchoredPosition = _popUpSettings.HidePos;
    }

    public void ShowWindow()
    {
        // A repeated show call is ignored, so a running animation does not restart.
        if (_state == PopUpState.Show) return;
        // The object is activated first because Update does not run on an inactive object.
        gameObject.SetActive(true);
        _state = PopUpState.Show;
        _time = 0;
    }

    public void DisableWindow()
    {
        if (_state == PopUpState.Hide) return;
        _state = PopUpState.Hide;
        _time = 0;
    }

    public void Update()
    {
        if (_popUpSettings.PanelToMove == null) { return; }
        // For example, with deltaTime 0.05 the frames see 0.05, 0.10, 0.15, 0.20 and 0.25.
        // Vector2.Lerp clamps the factor to 1, so the last frame lands exactly on the end point,
        // and later frames return here.
        if (_time > _estimatedTime) { return; }
        _time += Time.deltaTime;
        switch (_state)
        {
            case PopUpState.Hide:
                _popUpSettings.PanelToMove.anchoredPosition = GetPoint(_reversePoints, _time);

                if (_popUpSettings.PanelToMove.anchoredPosition == _reversePoints[2])
                {
                    // Stays active unless DisableAtEnd is set.
                    gameObject.SetActive(!_popUpSettings.DisableAtEnd);
                    if (_popUpSettings.DestroyAtEnd)
                        Destroy(gameObject);
                }

                if (_popUpSettings.BackgroundImage != null)
                    _popUpSettings.BackgroundImage.color = 
                        Color.Lerp(new Color(0f, 0f, 0f, .75f), 
                        Color.clear, _time / _estimatedTime);
                break;
            case PopUpState.Show:
                _popUpSettings.PanelToMove.anchoredPosition = GetPoint(_points, _time);

                if (_popUpSettings.BackgroundImage != null)
                    _popUpSettings.BackgroundImage.color =
                        Color.Lerp(Color.clear, new Color(0f, 0f, 0f, .75f), 
                        _time / _estimatedTime);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Repeatedly blends neighbouring points until one remains. For example, with Hide (0,0),
    /// Between (0,100), Show (100,100) and a factor of 0.5, the first pass gives (0,50) and
    /// (50,100), and the second pass gives (25,75).
    /// </summary>
    private Vector2 GetPoint(Vector2[] points, float time)
    {
        var vector2s = points;
        for (int i = 0; i < points.Length - 1; i++)
        {
            var lerpingPoints = new Vector2[vector2s.Length - 1];
            for (int j = 0; j < lerpingPoints.Length; j++)
            {
                lerpingPoints[j] = Vector2.Lerp(vector2s[j],
                    vector2s[j + 1], time / _estimatedTime);
            }

            vector2s = lerpingPoints;
        }

        return vector2s[0];
    }
}
