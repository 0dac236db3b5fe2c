using UnityEngine;

namespace ZalbeVex.DesignPattern
{
    /// <summary>
    /// Base of the scene's single controllers. Instance is the live T of the scene, found on first use
    /// and found again once that one is destroyed.
    /// </summary>
    public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }

        public virtual void OnDestroy()
        {
        }
    }
}
