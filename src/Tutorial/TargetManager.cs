using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// The scene's objects that the tutorial's steps act on, found by name.
    /// </summary>
    public class TargetManager : MonoBehaviour
    {
        [SerializeField] private string[] _targetNames;

        public GameObject GetTargetObj(string targetName)
        {
            return GameObject.Find(targetName);
        }

        public void DeleteAllTargets()
        {
            foreach (var targetName in _targetNames)
            {
                var target = GetTargetObj(targetName);
                if (target != null)
                {
                    Destroy(target);
                }
            }
        }
    }
}
