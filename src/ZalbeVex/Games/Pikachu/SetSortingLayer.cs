#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

namespace ZalbeVex.Games.Pikachu
{
    [ExecuteInEditMode]
    public class SetSortingLayer : MonoBehaviour {

        #region Publics

        public Renderer MyRenderer;
        public string MySortingLayer;
        public int MySortingOrderInLayer;

        #endregion

        #region MonoBehaviour

        private void Start()
        {
            if (MyRenderer == null)
            {
                MyRenderer = GetComponent<Renderer>();
            }
        }

        private void Update()
        {
            if (MyRenderer == null)
            {
                MyRenderer = GetComponent<Renderer>();
            }
            MyRenderer.sortingLayerName = MySortingLayer;
            MyRenderer.sortingOrder = MySortingOrderInLayer;
        }

        #endregion

    }
}
