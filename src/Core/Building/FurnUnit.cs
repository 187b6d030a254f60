using System;
using UnityEngine;

namespace Core.Building
{
    /// <summary>
    /// A furniture placed in the world; placing one is told to the tutorial.
    /// </summary>
    public class FurnUnit : MonoBehaviour
    {
        public static Action OnTutorBuild = delegate { };

        private void Start()
        {
            OnTutorBuild();
        }
    }
}
