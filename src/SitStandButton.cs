/*
 * Shows a sit or stand icon that matches the player's movement style and switches that style when
 * the Sit button is released. The player's FirstPersonControl is found by tag in a coroutine, and
 * Update does nothing until that lookup succeeds.
 */
using UnityEngine;
using System.Collections;
using Core.Character.FirstPersonHands;

public class SitStandButton : MonoBehaviour
{
    [SerializeField] private GameObject _sit;
    [SerializeField] private GameObject _stand;

    private FirstPersonControl _firstPersonControl;

    /// <summary>
    /// Polls once per frame, starting the frame after it begins, until a tagged player with a
    /// FirstPersonControl is found.
    /// </summary>
    private IEnumerator FindPlayer()
    {
        while (_firstPersonControl == null)
        {
            yield return null;

            GameObject playerObj = GameObject.FindGameObjectWithTag(Tags.Player);
            if (playerObj != null)
            {
                _firstPersonControl = playerObj.GetComponent<FirstPersonControl>();
            }
        }
    }

    /// <summary>
    /// Restarts the search each time this is enabled, until a player has been found.
    /// </summary>
    private void OnEnable()
    {
        if (_firstPersonControl == null)
        {
            StartCoroutine(FindPlayer());
        }
    }

    private void Update()
    {
        if (_firstPersonControl == null)
        {
            return;
        }

        // Releasing Sit while walking or crouching switches to Run, and releasing it while running
        // switches to Crouch. Other styles are left unchanged.
        if (CustomInput.CustomButton.AllButtons["Sit"].GetButtonUp() == true)
        {
            switch (_firstPersonControl.CurrentMoveStyle)
            {
                case FirstPersonControl.MoveStyle.Walk:
                case FirstPersonControl.MoveStyle.Crouch:
                    _firstPersonControl.SetMoveStyle(FirstPersonControl.MoveStyle.Run);
                    break;
                case FirstPersonControl.MoveStyle.Run:
                    _firstPersonControl.SetMoveStyle(FirstPersonControl.MoveStyle.Crouch);
                    break;
            }
        }         

        // The sit icon shows only while running, and the stand icon shows while crouching or
        // walking. For any other style both icons stay as they were.
        switch (_firstPersonControl.CurrentMoveStyle)
        {
            case FirstPersonControl.MoveStyle.Crouch:
            case FirstPersonControl.MoveStyle.Walk:
                _sit.SetActive(false);
                _stand.SetActive(true);
                break;
            case FirstPersonControl.MoveStyle.Run:
                _sit.SetActive(true);
                _stand.SetActive(false);
                break;
        }

    }
}
